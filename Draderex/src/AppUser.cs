/*
 * Models an application user on top of the User base, with login state, a validity window,
 * credential-saving flags and cloud status. Every constructor runs setDefault, so a new user
 * starts logged out, enabled and an Administrator, valid from now until DateTime.MaxValue, with an
 * empty account id, password and email. AcceptUser commits the temporary name and password held on
 * App.CurrentUser, not on this instance, and gives that user a new GUID account id if it has none.
 * Clone copies members one by one into a fresh default user, and IsEqual compares only a few
 * identity fields.
 */
using System;
namespace Draderex {
public class AppUser : User {
    bool islogged = false;
    bool savecredendials;

    public AppUser() : base("","") {
        setDefault();

        }

    public AppUser(string name) : base(name, "") {
        setDefault();
        Name = name;
        }

    public AppUser(string name, string avatar) : base( name, avatar) {
        setDefault();
        }

    void setDefault() {
        IsLogged = false;
        Enabled = true;
        
        IDAccount = "";
        pwd = "";
        Usertype = Typeusr.Administrator;
        Email = "";
        CloudEnabled = true;
        EmailConfirmed = false;
        EndValidation = DateTime.MaxValue;
        RequestUpdate = true;
        MatchCloudPwd = false;
        MatchLocalPwd = false;
        StartValidation = DateTime.Now;
        }

    /// <summary>
    /// Any exception is swallowed, so changes already made to App.CurrentUser before a failure stay
    /// in place.
    /// </summary>
    public void AcceptUser()
        {
        try {
            // An empty account id is replaced with a new GUID string; an existing id is kept.
            if (App.CurrentUser.IDAccount == "")
                App.CurrentUser.IDAccount = Guid.NewGuid().ToString();
            App.CurrentUser.IsLogged = true;
            App.CurrentUser.Name = App.CurrentUser.tempUserName;
            App.CurrentUser.pwd = App.CurrentUser.tempPwd;
            } catch (Exception e) {

            }
        }

    public enum Typeusr
        {
        Administrator,
        Standard,
        Limited,
        Owner,
        Master,
        Local,
        Premium,
        Demo,
        Single,
        Free
        }



    /// <summary>
    /// The copy starts from a default user, so any member not copied keeps its setDefault value. A
    /// failure while copying is swallowed, and the partly filled clone is still returned.
    /// </summary>
    public AppUser Clone()
        {
        AppUser cls=new AppUser();
        try {
            cls.Avatar = Avatar;
            cls.CloudEnabled = CloudEnabled;
            cls.CLoudIcon = CLoudIcon;

            cls.Email = Email;
            cls.EmailConfirmed = EmailConfirmed;
            cls.Enabled = Enabled;
            cls.EndValidation = EndValidation;
            cls.Icon = Icon;
            cls.IDAccount = IDAccount;
            // Copies the raw field rather than IsLogged, so the stored flag carries over even when
            // the validity check would report false.
            cls.islogged = islogged;
            cls.LocalExists = LocalExists;
            cls.MatchCloudPwd = MatchCloudPwd;
            cls.MatchLocalPwd = MatchLocalPwd;
            cls.Name = Name;
            cls.NetworkPermission = NetworkPermission;
            cls.pwd = pwd;
            cls.RemoteExists = RemoteExists;
            cls.RequestUpdate = RequestUpdate;
            cls.SaveCredentials = SaveCredentials;
            cls.rememberme = rememberme;
            cls.tempPwd = tempPwd;
            cls.tempUserName = tempUserName;
            cls.Usertype = Usertype;
            cls.StartValidation = StartValidation;
            } catch {

            }
        return cls;
        }

    // Are these credentials are saved on local store
    bool rememberme = false;


    /// <summary>
    /// The getter returns the stored flag only while the user is enabled, EndValidation is later
    /// than today's midnight and StartValidation's date is not after today. For example,
    /// EndValidation equal to DateTime.Today gives false. The setter stores the value unchecked.
    /// </summary>
    public bool IsLogged {
        get {
            if (EndValidation > DateTime.Today && Enabled) {
                if (StartValidation.Date <= DateTime.Today)
                    return islogged;
                else return false;
                }
            else
                return false;
            }
        set { islogged = value; }
        }

    public bool MatchLocalPwd { get; set; }
    public bool MatchCloudPwd { get; set; }




    public string IDAccount { get; set; }

    public string pwd { get; set; }
    public string Email { get; set; }

    /// <summary>
    /// Only users whose NetworkPermission is Owner are protected from deletion.
    /// </summary>
    public bool isCanDeleted {
        get {
            if (NetworkPermission == Typeusr.Owner)
                return false;

            return true;
            }
        }

    /// <summary>
    /// Remember-me forces true; otherwise the separately set flag is returned.
    /// </summary>
    public bool SaveCredentials {
        get {
            if (rememberme)
                return true;
            else
                return savecredendials;
            }
        set { savecredendials = value; }
        }


    public bool IsValid {
        get {
            if (Name != "" && pwd != "")
                return true;
            return false;
            }
        }


    /// <summary>
    /// Turning remember-me off also clears the saved-credentials flag, so SaveCredentials then
    /// reads false; turning it on leaves that flag unchanged.
    /// </summary>
    public void RememberMe(bool value) {
        rememberme = value;
        if (!value) SaveCredentials = false;
        }




    public bool LocalExists { get; set; }
    public bool RemoteExists { get; set; }

    /// <summary>
    /// True only when the user exists neither locally nor remotely.
    /// </summary>
    public bool UserUnknown {
        get {
            if (LocalExists || RemoteExists)
                return false;
            else
                return true;
            }
        }







    public string tempUserName { get; set; }
    public string tempPwd { get; set; }



    public DateTime StartValidation { get; set; }
    public DateTime EndValidation { get; set; }
    public bool Enabled { get; set; }
    public bool EmailConfirmed { get; set; }

    public Typeusr Usertype { get; set; }
    public bool CloudEnabled { get; set; }


    public bool RequestUpdate { get; set; }
    /// <summary>
    /// Derived from CloudEnabled and RequestUpdate: empty when cloud is off, otherwise one of two
    /// glyph strings. The setter ignores assigned values.
    /// </summary>
    public string CLoudIcon {
        get {
            if (!CloudEnabled) return "";
            if (RequestUpdate) return "\ue910";
            else return "\ue86c";
            }
        set { }
        }

    string _icon = "user_white.png";
    public string  Icon {
        get {
            return _icon ;
            }
        set {
            _icon = value; 
            }
        }



    public Typeusr NetworkPermission { get; set; }

    /// <summary>
    /// Name, password, email and validity dates are not compared, so two users with the same
    /// account id, cloud flag, enabled flag and type count as equal.
    /// </summary>
    public bool IsEqual(AppUser usertochek) {
        if (usertochek.IDAccount == IDAccount && usertochek.CloudEnabled == CloudEnabled && usertochek.Enabled == Enabled && usertochek.Usertype == Usertype)
            return true;
        return false;
        }

    }
}
