/*
 * Holds one lighting network's metadata and converts its configuration between the XML text in
 * ConfigurationString and an in-memory model of keys, group name slots, lamps, drivers, scenes,
 * EnOcean settings and circadian cycles. SetNetworkFromCurrentConfig reads the string into the
 * model, while SetConfigFormCurrentNetwork and UpdateConfigurationString rebuild the string from
 * it, so group and lamp edits reach the string only after a writer runs. Groups are name slots
 * addressed by one character, '1' to '9' and 'A' to 'F', which is also the first character of each
 * driver's four group ids. Several members touch shared App state, and most methods swallow
 * exceptions and return a neutral value.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using Xamarin.Forms;

namespace Draderex
{
    /// <summary>
    /// This class is used to manage a single network info. Some data are loaded directly from the cloud (like profile) and others from the BLL. 
    /// </summary>
    public class NetworkInfo
    {
        /// <summary>
        /// Permission level of the present user on this network. The members take the implicit
        /// values 0 to 4 in the order listed. SetDefault starts every instance at Default, IsOwner
        /// is true for Owner alone, and IsVisibleOnProfilation is derived from IsOwner, so only the
        /// Owner value changes what those two properties report.
        /// </summary>
        public enum Typeusr : int { Administrator, Standard, Limited, Owner, Default };

        /// <summary>
        /// Parsed model of ConfigurationString: the sixteen keys, the group name slots, the
        /// broadcast flag and the lamp list with drivers and scenes. SetNetworkFromCurrentConfig
        /// fills it from the string, and both writer methods rebuild the string from it. The
        /// constructor creates it before any parsing. Clone relies on that, so the copy parses into
        /// its own instance and its lamp and driver objects are built fresh from the text instead
        /// of being taken over from the source.
        /// </summary>
        public BllNetworkDetails AppBllNetworkDetails;
        public Scheduler NetworkScheduler;
        /// <summary>
        /// Circadian cycles read from cloud:circadian elements. SetNetworkFromCurrentConfig clears
        /// and refills the list on every parse. UpdateConfigurationString writes it back but
        /// SetConfigFormCurrentNetwork does not, so after a round trip through the latter the list
        /// comes back empty.
        /// </summary>
        public List<CircadianCycle> ListCircadianCycles;

        /// <summary>
        /// Request update network from cloud
        /// </summary>
        public bool RequestUpdate { get; set; }
        /// <summary>
        /// Indicate if cloud backup is enabled
        /// </summary>
        public bool CloudEnabled { get; set; }

        /// <summary>
        /// Request a network upload process
        /// </summary>
        public void CheckForCloudRefresh()
        {
            // The three fields are set before the call to App.Networks.SetNetworkInfo, so whatever
            // that call stores already carries the new flags and timestamp. With RequestUpdate and
            // CloudEnabled both true, CLoudIcon reports the upload glyph from then on, unless
            // ConfigurationString is null or empty, which still gives the download glyph.
            RequestUpdate = true;
            // DateTime.Now is local time, so LastModified holds a local timestamp, while
            // SetDefault leaves it at DateTime.MinValue until the first refresh request.
            LastModified = DateTime.Now;
            CloudEnabled = true;
            App.Networks.SetNetworkInfo(this);
        }

        /// <summary>
        /// Network cloud icon
        /// </summary>
        public String CLoudIcon
        {
            // The checks run in a fixed priority. A null or empty configuration wins over
            // everything, so a network with nothing downloaded shows the download glyph even when
            // CloudEnabled is false. Otherwise a disabled cloud gives an empty string and so no
            // icon. An enabled cloud shows the upload glyph while RequestUpdate is set and the
            // plain cloud glyph otherwise. Example: configuration present, CloudEnabled true and
            // RequestUpdate false give the plain cloud glyph.
            get
            {
                if (ConfigurationString == null | ConfigurationString == "")
                    return "\uE897";    //Download cloud icon
                if (CloudEnabled == false)
                    return "";
                if (RequestUpdate == true)
                    return "\uE910";    //Upload to the cloud icon
                else
                    return "\uE86C";    //Cloud icon
            }
            // The setter discards its value. The icon is always computed from ConfigurationString,
            // CloudEnabled and RequestUpdate on each read, so assigning CLoudIcon has no effect on
            // what it returns.
            set
            {

            }

        }

        /// <summary>
        /// Selector icon
        /// </summary>
        public String SelectionIcon
        {
            get
            {
                // A constant glyph code, identical for every network and independent of selection,
                // permission or cloud state.
                return "\uE315";
            }
        }

        /// <summary>
        /// Copy icon
        /// </summary>
        public String CopyIcon
        {
            get
            {
                // Also constant; every instance returns the same glyph code.
                return "\uE14D";
            }
        }

        /// <summary>
        /// Network id used for cloud storing
        /// </summary>
        public String IDNetwork { get; set; }
        /// <summary>
        /// Network name
        /// </summary>
        public String NetworkName { get; set; }
        /// <summary>
        /// Cloud SQL version number
        /// </summary>
        public String Version { get; set; }
        /// <summary>
        /// Date when this network is created
        /// </summary>
        public DateTime StartValidation { get; set; }
        /// <summary>
        /// DAte when this network was modified
        /// </summary>
        public DateTime LastModified { get; set; }
        /// <summary>
        /// Date when server was contacted
        /// </summary>
        public DateTime LastServerDate { get; set; }
        /// <summary>
        /// Validation endd date
        /// </summary>
        public DateTime EndValidation { get; set; }
        /// <summary>
        /// Id network of the parent
        /// </summary>
        public String IDParent { get; set; }
        /// <summary>
        /// Owner, Administrator, Standard, limited, Default
        /// </summary>
        public Typeusr PermissionType { get; set; }
        /// <summary>
        /// Indicate if the presen user is the owner
        /// </summary>
        public bool IsOwner
        {
            get
            {
                // True only for Typeusr.Owner. Administrator, Standard, Limited and the initial
                // Default all give false.
                if (PermissionType == Typeusr.Owner)
                    return true;
                else
                    return false;
            }
        }
        /// <summary>
        /// Indicate is available to export configuration
        /// </summary>
        public bool IsVisibleOnProfilation
        {
            get
            {
                // Exact inverse of IsOwner: owners get false, and every other permission level,
                // including the Default that SetDefault assigns, gets true.
                return !IsOwner;
            }
        }
        /// <summary>
        /// Indicate if this is the current network
        /// </summary>
        public bool IsCurrent
        {
            get
            {
                // With no configuration loaded in the app there is nothing to compare against, so
                // no network reports itself as current.
                if (App.CurrentConfiguration == null)
                    return false;
                // Ordinal string equality on IDNetwork. Two networks still holding the empty id
                // that SetDefault assigns would both report true against a current configuration
                // whose id is also empty.
                if (this.IDNetwork == App.CurrentConfiguration.IDNetwork)
                    return true;
                else
                    return false;
            }
        }
        /// <summary>
        /// Devices and configuration string. It contains the complete configuration of the network
        /// </summary>
        public String ConfigurationString { get; set; }
        /// <summary>
        /// Background color of the network
        /// </summary>
        public Color BackgroundColor { get; set; }
        /// <summary>
        /// Background image of the network
        /// </summary>
        public String BackgroundImage { get; set; }
        /// <summary>
        /// Configuration attachment with URL
        /// </summary>
        public Attachment ConfigurationAttachment { get; set; }
        /// <summary>
        /// Network image attachment url
        /// </summary>
        public Attachment ImageAttachment { get; set; }
        /// <summary>
        /// Icon of the network
        /// </summary>
        public String Icon { get; set; }
        /// <summary>
        /// Badge (not used)
        /// </summary>
        public int Badge { get; set; }

        /// <summary>
        /// Background color depending on whether this network is selected
        /// </summary>
        public Color BackgroundColorSelected
        {
            get
            {
                // Selected rows get light gray and others white. The colour is recomputed from
                // IsSelected on every read and is not stored.
                if (IsSelected)
                    return Color.FromHex("#C0C0C0");
                else
                    return Color.FromHex("#FFFFFF");
            }
        }
        /// <summary>
        /// Indicate if this network is selected, if yes the background of the network is gray
        /// </summary>
        public bool IsSelected { get; set; } = false;

        /// <summary>
        /// Profilation
        /// </summary>
        public UsersInfo Users { get; set; }

        public bool IsBinVisible { get; set; }

        /// <summary>
        /// Set by SetNetworkFromCurrentConfig when a cloud:alexa element holds a parsable boolean.
        /// Only UpdateConfigurationString writes it back, as True or False. SetDefault starts it at
        /// false.
        /// </summary>
        public bool IsAlexaConfigured { get; set; }

        /// <summary>
        /// Clone network
        /// </summary>
        /// <returns></returns>
        public NetworkInfo Clone()
        {
            // The plain metadata, including ConfigurationString, is copied first, because the
            // SetNetworkFromCurrentConfig call that follows parses that string to rebuild lamps,
            // groups and circadian cycles for the copy. The two attachments, IsSelected and
            // NetworkScheduler are not copied, so the clone keeps what its constructor and the
            // language defaults gave them.
            NetworkInfo network = new NetworkInfo
            {
                IDNetwork = this.IDNetwork,
                NetworkName = this.NetworkName,
                Version = this.Version,
                StartValidation = this.StartValidation,
                LastModified = this.LastModified,
                PermissionType = this.PermissionType,
                BackgroundColor = this.BackgroundColor,
                BackgroundImage = this.BackgroundImage,
                Icon = this.Icon,
                Badge = this.Badge,
                ConfigurationString = this.ConfigurationString,
                CloudEnabled = this.CloudEnabled,
                RequestUpdate = this.RequestUpdate
            };
            // Parsing rebuilds the copy's lamps and drivers as new objects from the text, so the
            // copy does not share them with the source. Its boolean result is not checked: if
            // parsing throws, the clone keeps what was read before the failure. Parsing also
            // writes gateway addresses into App.Settings when the string holds them, so cloning
            // has that side effect as well.
            network.SetNetworkFromCurrentConfig();
            network.EndValidation = this.EndValidation;
            network.LastServerDate = this.LastServerDate;
            network.IDParent = this.IDParent;
            network.IsBinVisible = this.IsBinVisible;
            // Assigned after parsing on purpose. Parsing may already have set IsAlexaConfigured
            // from cloud:alexa, and this line replaces that with the source's current value, which
            // may differ if the flag was changed after the string was last written.
            network.IsAlexaConfigured = IsAlexaConfigured;
            return network;
        }

        /// <summary>
        /// Defaults come first, then the three containers that the parsing and group methods use. A
        /// new instance therefore has an empty ConfigurationString, an empty lamp list and no
        /// cycles until a string is assigned and parsed.
        /// </summary>
        public NetworkInfo()
        {
            SetDefault();
            // SetDefault does not touch these three objects. They are created only here, so a
            // later parse reuses and clears the same instances rather than replacing them.
            AppBllNetworkDetails = new BllNetworkDetails();
            NetworkScheduler = new Scheduler();
            ListCircadianCycles = new List<CircadianCycle>();
        }

        /// <summary>
        /// Resets metadata to empty or placeholder values. DateTime.MinValue is what the four dates
        /// hold until real values are assigned. PermissionType Default makes IsOwner false and
        /// IsVisibleOnProfilation true.
        /// </summary>
        private void SetDefault()
        {
            IDNetwork = "";
            NetworkName = "";
            Version = "";
            StartValidation = DateTime.MinValue;
            LastModified = DateTime.MinValue;
            PermissionType = Typeusr.Default;
            // An empty ConfigurationString makes CLoudIcon show the download glyph and makes
            // SetNetworkFromCurrentConfig skip parsing and return true.
            ConfigurationString = "";
            Icon = "Network.png";
            BackgroundColor = Color.FromHex("#2AB200");
            // Users gets a fresh UsersInfo here. Clone does not copy it, so a clone carries a new
            // UsersInfo of its own rather than the source's.
            Users = new UsersInfo();
            EndValidation = DateTime.MinValue;
            LastServerDate = DateTime.MinValue;
            IDParent = "";
            IsAlexaConfigured = false;
        }

        /// <summary>
        /// Set BLL network details to porper clas from Configuration string
        /// </summary>
        /// <returns></returns>
        public bool SetNetworkFromCurrentConfig()
        {
            // Parses ConfigurationString with a forward-only XmlReader and one switch on each
            // start element's qualified name. Because matching uses reader.Name, the prefixes must
            // be exactly bll and cloud as the writers emit them, and namespace URIs are not
            // checked. Wrapper elements such as cloud:network, cloud:lamps or bll:bllscene need no
            // case because elements are found at any depth. Returns true when the string was empty
            // or fully processed, and false on any exception, leaving whatever had been read
            // before the failure.
            try
            {
                // Lp and LpDriv are the lamp and driver being filled. Each tag is applied to
                // whatever these hold at that moment, so each lamp's fields must follow its
                // cloud:lamp element and each driver's fields its cloud:lampdriver element. The
                // two instances created here only absorb tags that come before the first such
                // element, and they are never added to any list.
                LampDetails Lp = new LampDetails();
                LampDriverDetails LpDriv = new LampDriverDetails();
                int TagLampCounter = 0;
                int TagLampDriverCounter = 0;


                TagLampCounter = 0;
                TagLampDriverCounter = 0;
                // Only the lamp and circadian lists are reset before parsing. Keys, group names,
                // the broadcast flag and IsAlexaConfigured are overwritten only by tags present in
                // the string, so a tag missing from it leaves the earlier value in place.
                AppBllNetworkDetails.ListNwkLamps.Clear();
                ListCircadianCycles.Clear();



                // A null, empty or single-space string skips parsing and returns true, with the
                // lamp and circadian lists already emptied. Any other whitespace-only text reaches
                // XmlReader, which finds no root element and throws, so the method returns false.
                if (this.ConfigurationString != null && this.ConfigurationString != "" && this.ConfigurationString != " ")
                {
                    // The reader is disposed when the using block exits, on the normal path and
                    // also when an exception leaves it for the catch below.
                    using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create(new System.IO.StringReader(this.ConfigurationString)))
                    {
                        // IsStartElement first moves past whitespace and other non-content nodes,
                        // so only element starts reach the switch. End tags and text nodes met by
                        // this loop are skipped.
                        while (reader.Read())
                        {
                            // Only detect start elements.
                            if (reader.IsStartElement())
                            {
                                //Gets the element name
                                String tagName = reader.Name;
                                // Element names without a case fall through with no effect, which
                                // is how wrappers and unknown tags are passed over. Value cases
                                // share one pattern: Read moves to the next node and its trimmed
                                // Value is stored. For an element written as an opening and a
                                // closing tag with nothing between, as the writers produce for
                                // empty fields, that next node is the end tag, whose Value is
                                // empty, so the field becomes an empty string.
                                switch (tagName)
                                {
                                    case "root":
                                        // Reads the version attribute of root. If the attribute is
                                        // missing, the indexer returns null and BllVersion becomes
                                        // null, which the writers then concatenate as an empty
                                        // attribute value.
                                        AppBllNetworkDetails.BllVersion = reader["version"];
                                        break;
                                    case "cloud:networkname":
                                        // Trim removes surrounding whitespace, so leading or
                                        // trailing spaces in a network name do not survive a write
                                        // and a later read.
                                        if (reader.Read())
                                            AppBllNetworkDetails.NwkName = reader.Value.Trim();
                                        break;

                                    //Cloud:network v3
                                    case "bll:bllkey1":
                                        // Key element n fills BllKey_n for n from 1 to 16. A key
                                        // element with no text inside sets that key to an empty
                                        // string rather than leaving its earlier value.
                                        if (reader.Read())
                                            AppBllNetworkDetails.BllKey_1 = reader.Value.Trim();
                                        break;
                                    case "bll:bllkey2":
                                        if (reader.Read())
                                            AppBllNetworkDetails.BllKey_2 = reader.Value.Trim();
                                        break;
                                    case "bll:bllkey3":
                                        if (reader.Read())
                                            AppBllNetworkDetails.BllKey_3 = reader.Value.Trim();
                                        break;
                                    case "bll:bllkey4":
                                        if (reader.Read())
                                            AppBllNetworkDetails.BllKey_4 = reader.Value.Trim();
                                        break;
                                    case "bll:bllkey5":
                                        if (reader.Read())
                                            AppBllNetworkDetails.BllKey_5 = reader.Value.Trim();
                                        break;
                                    case "bll:bllkey6":
                                        if (reader.Read())
                                            AppBllNetworkDetails.BllKey_6 = reader.Value.Trim();
                                        break;
                                    case "bll:bllkey7":
                                        if (reader.Read())
                                            AppBllNetworkDetails.BllKey_7 = reader.Value.Trim();
                                        break;
                                    case "bll:bllkey8":
                                        if (reader.Read())
                                            AppBllNetworkDetails.BllKey_8 = reader.Value.Trim();
                                        break;
                                    case "bll:bllkey9":
                                        if (reader.Read())
                                            AppBllNetworkDetails.BllKey_9 = reader.Value.Trim();
                                        break;
                                    case "bll:bllkey10":
                                        if (reader.Read())
                                            AppBllNetworkDetails.BllKey_10 = reader.Value.Trim();
                                        break;
                                    case "bll:bllkey11":
                                        if (reader.Read())
                                            AppBllNetworkDetails.BllKey_11 = reader.Value.Trim();
                                        break;
                                    case "bll:bllkey12":
                                        if (reader.Read())
                                            AppBllNetworkDetails.BllKey_12 = reader.Value.Trim();
                                        break;
                                    case "bll:bllkey13":
                                        if (reader.Read())
                                            AppBllNetworkDetails.BllKey_13 = reader.Value.Trim();
                                        break;
                                    case "bll:bllkey14":
                                        if (reader.Read())
                                            AppBllNetworkDetails.BllKey_14 = reader.Value.Trim();
                                        break;
                                    case "bll:bllkey15":
                                        if (reader.Read())
                                            AppBllNetworkDetails.BllKey_15 = reader.Value.Trim();
                                        break;
                                    case "bll:bllkey16":
                                        if (reader.Read())
                                            AppBllNetworkDetails.BllKey_16 = reader.Value.Trim();
                                        break;
                                    case "cloud:groupname0":
                                        // Group name tags 0 to 9 and a to f fill GroupName_0 to
                                        // GroupName_F. The tag uses a lower-case letter while the
                                        // property and the one-character ids of the group methods
                                        // use upper case: cloud:groupnameb fills GroupName_B,
                                        // which InsertNewGroup and GetGroupId call group 'B'.
                                        if (reader.Read())
                                            AppBllNetworkDetails.GroupName_0 = reader.Value.Trim();
                                        break;
                                    case "cloud:groupname1":
                                        if (reader.Read())
                                            AppBllNetworkDetails.GroupName_1 = reader.Value.Trim();
                                        break;
                                    case "cloud:groupname2":
                                        if (reader.Read())
                                            AppBllNetworkDetails.GroupName_2 = reader.Value.Trim();
                                        break;
                                    case "cloud:groupname3":
                                        if (reader.Read())
                                            AppBllNetworkDetails.GroupName_3 = reader.Value.Trim();
                                        break;
                                    case "cloud:groupname4":
                                        if (reader.Read())
                                            AppBllNetworkDetails.GroupName_4 = reader.Value.Trim();
                                        break;
                                    case "cloud:groupname5":
                                        if (reader.Read())
                                            AppBllNetworkDetails.GroupName_5 = reader.Value.Trim();
                                        break;
                                    case "cloud:groupname6":
                                        if (reader.Read())
                                            AppBllNetworkDetails.GroupName_6 = reader.Value.Trim();
                                        break;
                                    case "cloud:groupname7":
                                        if (reader.Read())
                                            AppBllNetworkDetails.GroupName_7 = reader.Value.Trim();
                                        break;
                                    case "cloud:groupname8":
                                        if (reader.Read())
                                            AppBllNetworkDetails.GroupName_8 = reader.Value.Trim();
                                        break;
                                    case "cloud:groupname9":
                                        if (reader.Read())
                                            AppBllNetworkDetails.GroupName_9 = reader.Value.Trim();
                                        break;
                                    case "cloud:groupnamea":
                                        if (reader.Read())
                                            AppBllNetworkDetails.GroupName_A = reader.Value.Trim();
                                        break;
                                    case "cloud:groupnameb":
                                        if (reader.Read())
                                            AppBllNetworkDetails.GroupName_B = reader.Value.Trim();
                                        break;
                                    case "cloud:groupnamec":
                                        if (reader.Read())
                                            AppBllNetworkDetails.GroupName_C = reader.Value.Trim();
                                        break;
                                    case "cloud:groupnamed":
                                        if (reader.Read())
                                            AppBllNetworkDetails.GroupName_D = reader.Value.Trim();
                                        break;
                                    case "cloud:groupnamee":
                                        if (reader.Read())
                                            AppBllNetworkDetails.GroupName_E = reader.Value.Trim();
                                        break;
                                    case "cloud:groupnamef":
                                        if (reader.Read())
                                            AppBllNetworkDetails.GroupName_F = reader.Value.Trim();
                                        break;
                                    case "cloud:usebroadcast":
                                        // UseCmdBroadcast keeps the raw trimmed text. It is not
                                        // converted to a boolean here, and the writers copy it
                                        // back as it stands.
                                        if (reader.Read())
                                            AppBllNetworkDetails.UseCmdBroadcast = reader.Value.Trim();
                                        break;
                                    case "cloud:alexa":
                                        // Boolean.TryParse accepts True or False in any letter
                                        // case, matching the literals UpdateConfigurationString
                                        // writes. Text that does not parse leaves
                                        // IsAlexaConfigured at its earlier value rather than
                                        // resetting it to false.
                                        if (reader.Read())
                                            if (Boolean.TryParse(reader.Value.Trim(), out Boolean isEnabled))
                                                this.IsAlexaConfigured = isEnabled;
                                        break;

                                    //Circadian cycle
                                    case "cloud:circadian":
                                        if (reader.Read())
                                        {
                                            CircadianCycle ccycle = new CircadianCycle();
                                            // The text is split on '#' into name, id and enabled,
                                            // the layout UpdateConfigurationString writes. Fewer
                                            // than three fields raise IndexOutOfRangeException,
                                            // and a third field that is not a boolean word makes
                                            // Convert.ToBoolean throw; either ends the parse with
                                            // false. Example: text Evening#7#True gives name
                                            // Evening, id 7 and enabled true. Fields after the
                                            // third are ignored.
                                            String[] readString = reader.Value.Trim().Split('#');
                                            ccycle.CircadianName = readString[0];
                                            ccycle.IDCircardian = readString[1];
                                            ccycle.IsEnabled = Convert.ToBoolean(readString[2]);
                                            this.ListCircadianCycles.Add(ccycle);
                                        }
                                        break;

                                    //Lamps configuration  
                                    case "cloud:lamp":
                                        // Starts a new lamp. The object is not yet in
                                        // ListNwkLamps; it is added only when its cloud:lampid
                                        // element is read, so a lamp block without that element is
                                        // parsed and then dropped.
                                        Lp = new LampDetails();
                                        TagLampCounter += 1;
                                        TagLampDriverCounter = 0;
                                        break;

                                    //Lamo general details
                                    case "cloud:lampname":
                                        if (reader.Read())
                                        {
                                            // Besides the name, the display fields get fixed
                                            // values, because the XML carries no element for them.
                                            // Setting Icon to empty here is what lets the
                                            // bll:bllsname case later choose a device icon when
                                            // cloud:lampicon is 0 or missing.
                                            Lp.LampName = reader.Value.Trim();
                                            Lp.Title = Lp.LampName;
                                            Lp.Body = "";
                                            Lp.Avatar = "";
                                            Lp.BackgroundColor = "#33FFFFFF";
                                            Lp.ShowBackgroundColor = true;
                                            Lp.IsNotification = false;
                                            Lp.BackgroundImage = "";
                                            Lp.Icon = "";
                                            Lp.Badge = 0;
                                        }
                                        break;
                                    case "cloud:lampmasteruserid":
                                        if (reader.Read())
                                            Lp.IdLampMasterUser = reader.Value.Trim();
                                        break;
                                    case "cloud:lampid":
                                        if (reader.Read())
                                        {
                                            Lp.IdLamp = reader.Value.Trim();
                                            // The lamp joins the network list here by reference.
                                            // Tags that follow, such as its icon and its drivers,
                                            // still change this same object and so show up in the
                                            // listed lamp. The writers emit lampname and
                                            // lampmasteruserid before lampid, so those are already
                                            // set when the lamp is added.
                                            AppBllNetworkDetails.ListNwkLamps.Add(Lp);
                                        }

                                        break;
                                    case "cloud:lampicon":
                                        // A value of 0 means the lamp uses its device's default
                                        // icon (see GetLampIconId), so nothing is set and Icon
                                        // stays empty for the bll:bllsname case to fill. Any other
                                        // value is looked up in App.BrandIcons for both the icon
                                        // and the dashboard image. Convert.ToInt16 throws on
                                        // non-numeric text or on values outside -32768 to 32767,
                                        // which ends the whole parse with false.
                                        if (reader.Read() && reader.Value.Trim() != "0")
                                        {
                                            Lp.Icon = App.BrandIcons.GetIconFromCatalog(Convert.ToInt16(reader.Value));
                                            Lp.BackgroundImage = App.BrandIcons.GetDashboardIconFromCatalog(Convert.ToInt16(reader.Value));
                                        }
                                        break;

                                    //Lamp driver details
                                    case "cloud:lampdriver":
                                        // Starts a new driver for the current lamp. Like the lamp,
                                        // it is attached to its parent only later, when
                                        // bll:bllcommandtype is read, so a driver block without
                                        // that element is never attached.
                                        LpDriv = new LampDriverDetails();
                                        TagLampDriverCounter += 1;
                                        break;
                                    case "bll:bllcompanyname":
                                        if (reader.Read())
                                            LpDriv.BllCompanyName = reader.Value.Trim();
                                        break;
                                    case "bll:blldevicemodel":
                                        if (reader.Read())
                                            LpDriv.BllDeviceModel = reader.Value.Trim();
                                        break;
                                    case "bll:blldevicetype":
                                        if (reader.Read())
                                            LpDriv.BllDeviceType = reader.Value.Trim();
                                        break;
                                    case "bll:bllfirmwareversion":
                                        if (reader.Read())
                                            LpDriv.BllFwVersion = reader.Value.Trim();
                                        break;
                                    case "bll:bllmeshversion":
                                        if (reader.Read())
                                            LpDriv.BllMeshVersion = reader.Value.Trim();
                                        break;
                                    case "bll:bllunitid":
                                        if (reader.Read())
                                            LpDriv.BllUnitId = reader.Value.Trim();
                                        break;
                                    case "bll:bllhardwarepassword":
                                        if (reader.Read())
                                            LpDriv.BllHwPassword = reader.Value.Trim();
                                        break;
                                    case "bll:bllfirstgroupid":
                                        if (reader.Read())
                                            LpDriv.BllFirstGroupId = reader.Value.Trim();
                                        break;
                                    case "bll:bllsecondgroupid":
                                        if (reader.Read())
                                            LpDriv.BllSecondGroupId = reader.Value.Trim();
                                        break;
                                    case "bll:bllthirdgroupid":
                                        if (reader.Read())
                                            LpDriv.BllThirdGroupId = reader.Value.Trim();
                                        break;
                                    case "bll:bllfourthgroupid":
                                        if (reader.Read())
                                            LpDriv.BllFourthGroupId = reader.Value.Trim();
                                        break;
                                    case "bll:bllmac":
                                        if (reader.Read())
                                            LpDriv.BllMac = reader.Value.Trim();
                                        break;
                                    case "bll:blladdress":
                                        if (reader.Read())
                                            LpDriv.BllAddress = reader.Value.Trim();
                                        break;
                                    case "bll:bllsname":
                                        if (reader.Read())
                                        {
                                            LpDriv.BllSName = reader.Value.Trim();
                                            // The first driver that arrives while the lamp's Icon
                                            // is still empty chooses it from App.BrandDevices by
                                            // its short name; once Icon is non-empty, later
                                            // drivers of the same lamp leave it alone. The two
                                            // branches differ only in the background image: for
                                            // the short name BLL DALI it is derived from the
                                            // chosen icon, and for every other name it is looked
                                            // up by short name.
                                            if (Lp.Icon == "")
                                            {
                                                if (LpDriv.BllSName == "BLL DALI")
                                                {
                                                    Lp.Icon = App.BrandDevices.GetIconFromCatalog(LpDriv.BllSName);
                                                    Lp.BackgroundImage = App.BrandDevices.GetDashboardIconFromIcon(Lp.Icon);
                                                }
                                                else
                                                {
                                                    Lp.Icon = App.BrandDevices.GetIconFromCatalog(LpDriv.BllSName);
                                                    Lp.BackgroundImage = App.BrandDevices.GetDashboardIconFromCatalog(LpDriv.BllSName);
                                                }
                                            }
                                        }
                                        break;
                                    case "bll:bllcommandtype":
                                        if (reader.Read())
                                        {
                                            LpDriv.BllCmdType = reader.Value.Trim();
                                            // Attaches the driver to the current lamp. The writers
                                            // put bllcommandtype after all identity fields, so
                                            // those are set by now. Scene, power-on and EnOcean
                                            // elements that come after it still reach this driver
                                            // through LpDriv, because the list holds the same
                                            // object.
                                            Lp.ListLampDrivers.Add(LpDriv);
                                        }
                                        break;
                                    case "bll:bllssid":
                                        // The SSID and both IP addresses are stored on the lamp,
                                        // not the driver, even though they appear inside a driver
                                        // block. The writers emit them only for drivers whose
                                        // short name contains MGW.
                                        if (reader.Read())
                                            Lp.SSID = reader.Value.Trim();
                                        break;
                                    case "bll:blldhcpipaddress":
                                        if (reader.Read())
                                        {
                                            Lp.DCHPIpAddress = reader.Value.Trim();
                                            // Besides the lamp field, the DHCP address is copied
                                            // into the shared App.Settings, so parsing any
                                            // network, including inside Clone, changes that
                                            // setting. With several such lamps the last one read
                                            // wins. The bll:bllzerotieripaddress case below treats
                                            // its address the same way.
                                            App.Settings.IPAddressNewGateway = Lp.DCHPIpAddress;
                                        }
                                        break;
                                    case "bll:bllzerotieripaddress":
                                        if (reader.Read())
                                        {
                                            Lp.ZeroTierIpAddress = reader.Value.Trim();
                                            App.Settings.IPAddressZeroTier = Lp.ZeroTierIpAddress;
                                        }
                                        break;

                                    //Scene static Data
                                    case "bll:bllidscene1":
                                        if (reader.Read())
                                        {
                                            // Static scene elements are numbered 1 to 20, and the
                                            // number goes to StaticScene together with the trimmed
                                            // text, which the writers lay out as
                                            // name#white#red#green#blue. Scenes are appended to
                                            // the current driver in document order; a numbered
                                            // element above 20 has no case and is skipped.
                                            StaticScene Scene = new StaticScene(1, reader.Value.Trim());
                                            LpDriv.ListDriverScenes.Add(Scene);
                                        }
                                        break;
                                    case "bll:bllidscene2":
                                        if (reader.Read())
                                        {
                                            StaticScene Scene = new StaticScene(2, reader.Value.Trim());
                                            LpDriv.ListDriverScenes.Add(Scene);
                                        }
                                        break;
                                    case "bll:bllidscene3":
                                        if (reader.Read())
                                        {
                                            StaticScene Scene = new StaticScene(3, reader.Value.Trim());
                                            LpDriv.ListDriverScenes.Add(Scene);
                                        }
                                        break;
                                    case "bll:bllidscene4":
                                        if (reader.Read())
                                        {
                                            StaticScene Scene = new StaticScene(4, reader.Value.Trim());
                                            LpDriv.ListDriverScenes.Add(Scene);
                                        }
                                        break;
                                    case "bll:bllidscene5":
                                        if (reader.Read())
                                        {
                                            StaticScene Scene = new StaticScene(5, reader.Value.Trim());
                                            LpDriv.ListDriverScenes.Add(Scene);
                                        }
                                        break;
                                    case "bll:bllidscene6":
                                        if (reader.Read())
                                        {
                                            StaticScene Scene = new StaticScene(6, reader.Value.Trim());
                                            LpDriv.ListDriverScenes.Add(Scene);
                                        }
                                        break;
                                    case "bll:bllidscene7":
                                        if (reader.Read())
                                        {
                                            StaticScene Scene = new StaticScene(7, reader.Value.Trim());
                                            LpDriv.ListDriverScenes.Add(Scene);
                                        }
                                        break;
                                    case "bll:bllidscene8":
                                        if (reader.Read())
                                        {
                                            StaticScene Scene = new StaticScene(8, reader.Value.Trim());
                                            LpDriv.ListDriverScenes.Add(Scene);
                                        }
                                        break;
                                    case "bll:bllidscene9":
                                        if (reader.Read())
                                        {
                                            StaticScene Scene = new StaticScene(9, reader.Value.Trim());
                                            LpDriv.ListDriverScenes.Add(Scene);
                                        }
                                        break;
                                    case "bll:bllidscene10":
                                        if (reader.Read())
                                        {
                                            StaticScene Scene = new StaticScene(10, reader.Value.Trim());
                                            LpDriv.ListDriverScenes.Add(Scene);
                                        }
                                        break;
                                    case "bll:bllidscene11":
                                        if (reader.Read())
                                        {
                                            StaticScene Scene = new StaticScene(11, reader.Value.Trim());
                                            LpDriv.ListDriverScenes.Add(Scene);
                                        }
                                        break;
                                    case "bll:bllidscene12":
                                        if (reader.Read())
                                        {
                                            StaticScene Scene = new StaticScene(12, reader.Value.Trim());
                                            LpDriv.ListDriverScenes.Add(Scene);
                                        }
                                        break;
                                    case "bll:bllidscene13":
                                        if (reader.Read())
                                        {
                                            StaticScene Scene = new StaticScene(13, reader.Value.Trim());
                                            LpDriv.ListDriverScenes.Add(Scene);
                                        }
                                        break;
                                    case "bll:bllidscene14":
                                        if (reader.Read())
                                        {
                                            StaticScene Scene = new StaticScene(14, reader.Value.Trim());
                                            LpDriv.ListDriverScenes.Add(Scene);
                                        }
                                        break;
                                    case "bll:bllidscene15":
                                        if (reader.Read())
                                        {
                                            StaticScene Scene = new StaticScene(15, reader.Value.Trim());
                                            LpDriv.ListDriverScenes.Add(Scene);
                                        }
                                        break;
                                    case "bll:bllidscene16":
                                        if (reader.Read())
                                        {
                                            StaticScene Scene = new StaticScene(16, reader.Value.Trim());
                                            LpDriv.ListDriverScenes.Add(Scene);
                                        }
                                        break;
                                    case "bll:bllidscene17":
                                        if (reader.Read())
                                        {
                                            StaticScene Scene = new StaticScene(17, reader.Value.Trim());
                                            LpDriv.ListDriverScenes.Add(Scene);
                                        }
                                        break;
                                    case "bll:bllidscene18":
                                        if (reader.Read())
                                        {
                                            StaticScene Scene = new StaticScene(18, reader.Value.Trim());
                                            LpDriv.ListDriverScenes.Add(Scene);
                                        }
                                        break;
                                    case "bll:bllidscene19":
                                        if (reader.Read())
                                        {
                                            StaticScene Scene = new StaticScene(19, reader.Value.Trim());
                                            LpDriv.ListDriverScenes.Add(Scene);
                                        }
                                        break;
                                    case "bll:bllidscene20":
                                        if (reader.Read())
                                        {
                                            StaticScene Scene = new StaticScene(20, reader.Value.Trim());
                                            LpDriv.ListDriverScenes.Add(Scene);
                                        }
                                        break;

                                    //Scene dynumaic data 
                                    case "bll:blliddynamicscene1":
                                        if (reader.Read())
                                        {
                                            // Dynamic scenes work like static ones, but only
                                            // numbers 1 to 10 have a case. The text the writers
                                            // produce has nine '#'-separated values: name, start
                                            // scene, end scene, loop, time, fade time,
                                            // destination, master address and master name. The
                                            // whole trimmed text is handed to DynamicScene.
                                            DynamicScene dScene = new DynamicScene(1, reader.Value.Trim());
                                            LpDriv.ListDriverDynamicScenes.Add(dScene);
                                        }
                                        break;
                                    case "bll:blliddynamicscene2":
                                        if (reader.Read())
                                        {
                                            DynamicScene dScene = new DynamicScene(2, reader.Value.Trim());
                                            LpDriv.ListDriverDynamicScenes.Add(dScene);
                                        }
                                        break;
                                    case "bll:blliddynamicscene3":
                                        if (reader.Read())
                                        {
                                            DynamicScene dScene = new DynamicScene(3, reader.Value.Trim());
                                            LpDriv.ListDriverDynamicScenes.Add(dScene);
                                        }
                                        break;
                                    case "bll:blliddynamicscene4":
                                        if (reader.Read())
                                        {
                                            DynamicScene dScene = new DynamicScene(4, reader.Value.Trim());
                                            LpDriv.ListDriverDynamicScenes.Add(dScene);
                                        }
                                        break;
                                    case "bll:blliddynamicscene5":
                                        if (reader.Read())
                                        {
                                            DynamicScene dScene = new DynamicScene(5, reader.Value.Trim());
                                            LpDriv.ListDriverDynamicScenes.Add(dScene);
                                        }
                                        break;
                                    case "bll:blliddynamicscene6":
                                        if (reader.Read())
                                        {
                                            DynamicScene dScene = new DynamicScene(6, reader.Value.Trim());
                                            LpDriv.ListDriverDynamicScenes.Add(dScene);
                                        }
                                        break;
                                    case "bll:blliddynamicscene7":
                                        if (reader.Read())
                                        {
                                            DynamicScene dScene = new DynamicScene(7, reader.Value.Trim());
                                            LpDriv.ListDriverDynamicScenes.Add(dScene);
                                        }
                                        break;
                                    case "bll:blliddynamicscene8":
                                        if (reader.Read())
                                        {
                                            DynamicScene dScene = new DynamicScene(8, reader.Value.Trim());
                                            LpDriv.ListDriverDynamicScenes.Add(dScene);
                                        }
                                        break;
                                    case "bll:blliddynamicscene9":
                                        if (reader.Read())
                                        {
                                            DynamicScene dScene = new DynamicScene(9, reader.Value.Trim());
                                            LpDriv.ListDriverDynamicScenes.Add(dScene);
                                        }
                                        break;
                                    case "bll:blliddynamicscene10":
                                        if (reader.Read())
                                        {
                                            DynamicScene dScene = new DynamicScene(10, reader.Value.Trim());
                                            LpDriv.ListDriverDynamicScenes.Add(dScene);
                                        }
                                        break;
                                    case "bll:bllalexamanagement":
                                        // The flag lands on the lamp, although
                                        // UpdateConfigurationString writes it inside each driver
                                        // block, so a lamp with several drivers carries it once
                                        // per driver and any of them sets it. Only True is ever
                                        // written; when the element is absent the lamp keeps the
                                        // value a new LampDetails starts with.
                                        if (reader.Read())
                                            if (Boolean.TryParse(reader.Value.Trim(), out Boolean isEnabled))
                                                Lp.IsAlexaManagement = isEnabled;
                                        break;

                                    //Paired power on tx commands
                                    case "bll:bllidpowerontxcommand1":
                                        if (reader.Read())
                                        {
                                            // Only power-on command number 1 has a case here.
                                            // Elements with any other number fall through the
                                            // switch, so the driver ends up with at most one
                                            // power-on command from each such element.
                                            PowerOnTxCommand Po = new PowerOnTxCommand(1, reader.Value.Trim());
                                            LpDriv.ListDriverPowerOnTxCommands.Add(Po);
                                        }
                                        break;

                                    //EnOcean configuration
                                    case "bll:bllidenocean1":
                                        if (reader.Read())
                                        {
                                            EnOceanConfiguration EnOcean = new EnOceanConfiguration(1, reader.Value.Trim());
                                            // The first EnOcean element of a driver becomes its
                                            // whole configuration, including the settings shared
                                            // by all entries such as mode, destination and master.
                                            // That first case is recognised by MasterSname and
                                            // BackgroundColor both being empty strings. Each later
                                            // element adds only the first entry of its own list.
                                            // Example: elements 1 and 2 give the configuration of
                                            // element 1 with an EnOceanList holding element 1's
                                            // entry followed by element 2's. Numbers above 3 have
                                            // no case.
                                            if (LpDriv.EnOceansConfiguration.MasterSname == "" && LpDriv.EnOceansConfiguration.BackgroundColor == "")
                                                LpDriv.EnOceansConfiguration = EnOcean;
                                            else
                                                LpDriv.EnOceansConfiguration.EnOceanList.Add(EnOcean.EnOceanList[0]);
                                        }
                                        break;
                                    case "bll:bllidenocean2":
                                        if (reader.Read())
                                        {
                                            EnOceanConfiguration EnOcean = new EnOceanConfiguration(2, reader.Value.Trim());
                                            if (LpDriv.EnOceansConfiguration.MasterSname == "" && LpDriv.EnOceansConfiguration.BackgroundColor == "")
                                                LpDriv.EnOceansConfiguration = EnOcean;
                                            else
                                                LpDriv.EnOceansConfiguration.EnOceanList.Add(EnOcean.EnOceanList[0]);
                                        }
                                        break;
                                    case "bll:bllidenocean3":
                                        if (reader.Read())
                                        {
                                            EnOceanConfiguration EnOcean = new EnOceanConfiguration(3, reader.Value.Trim());
                                            if (LpDriv.EnOceansConfiguration.MasterSname == "" && LpDriv.EnOceansConfiguration.BackgroundColor == "")
                                                LpDriv.EnOceansConfiguration = EnOcean;
                                            else
                                                LpDriv.EnOceansConfiguration.EnOceanList.Add(EnOcean.EnOceanList[0]);
                                        }
                                        break;
                                }
                            }
                        }
                    }

                }
                // Reached when the string was empty or when every element was processed without an
                // exception.
                return true;
            }
            catch (Exception)
            {
                // Any exception, such as malformed XML, a bad number or a short '#' field list,
                // ends parsing here. The lamp and circadian lists were cleared at the start, so
                // the model now holds a partial configuration rather than the previous one.
                return false;
            }
        }

        /// <summary>
        /// Retrieve all lamps in network
        /// </summary>
        /// <returns></returns>
        public List<LampDetails> GetLampsInNetwork()
        {
            // A lamp counts when at least one of its drivers reports IsLamp; the break adds it
            // once even if several drivers qualify. Order follows ListNwkLamps. If anything
            // throws, the lamps collected so far are returned.
            List<LampDetails> ListDev = new List<LampDetails>();
            try
            {
                foreach (LampDetails item in AppBllNetworkDetails.ListNwkLamps)
                {
                    foreach (LampDriverDetails ldriv in item.ListLampDrivers)
                    {
                        if (ldriv.IsLamp)
                        {
                            ListDev.Add(item);
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return ListDev;
        }

        /// <summary>
        /// Get groups has at least one device in the set
        /// </summary>
        /// <returns></returns>
        public int GetGroupCount()
        {
            // Counts slots 1 to 9 and A to E that have a name and at least one lamp. Names come
            // from this instance but membership from App.CurrentConfiguration.GetLampsInGroup, so
            // the count applies this network's names to the current network's lamps; for the
            // current network the two coincide. Example: slot 1 Kitchen with two lamps, slot 2
            // empty and slot 3 Hall with none give 1.
            try
            {
                Group Grp;
                int groupCount = 0;
                // GetGroupId returns the first slot holding this name. InsertNewGroup and
                // RenameGroup refuse duplicate names, so normally that is this very slot; if a
                // loaded string gave two slots the same name, both resolve to the first.
                if (AppBllNetworkDetails.GroupName_1 != "")
                {
                    Grp = new Group();
                    Grp.Name = AppBllNetworkDetails.GroupName_1;
                    Grp.Id = GetGroupId(Grp.Name);
                    Grp.DevicesInGroup = App.CurrentConfiguration.GetLampsInGroup(Grp.Id);
                    if (Grp.DevicesInGroup.Count > 0)
                        groupCount++;
                }

                if (AppBllNetworkDetails.GroupName_2 != "")
                {
                    Grp = new Group();
                    Grp.Name = AppBllNetworkDetails.GroupName_2;
                    Grp.Id = GetGroupId(Grp.Name);
                    Grp.DevicesInGroup = App.CurrentConfiguration.GetLampsInGroup(Grp.Id);
                    if (Grp.DevicesInGroup.Count > 0)
                        groupCount++;
                }

                if (AppBllNetworkDetails.GroupName_3 != "")
                {
                    Grp = new Group();
                    Grp.Name = AppBllNetworkDetails.GroupName_3;
                    Grp.Id = GetGroupId(Grp.Name);
                    Grp.DevicesInGroup = App.CurrentConfiguration.GetLampsInGroup(Grp.Id);
                    if (Grp.DevicesInGroup.Count > 0)
                        groupCount++;
                }

                if (AppBllNetworkDetails.GroupName_4 != "")
                {
                    Grp = new Group();
                    Grp.Name = AppBllNetworkDetails.GroupName_4;
                    Grp.Id = GetGroupId(Grp.Name);
                    Grp.DevicesInGroup = App.CurrentConfiguration.GetLampsInGroup(Grp.Id);
                    if (Grp.DevicesInGroup.Count > 0)
                        groupCount++;
                }

                if (AppBllNetworkDetails.GroupName_5 != "")
                {
                    Grp = new Group();
                    Grp.Name = AppBllNetworkDetails.GroupName_5;
                    Grp.Id = GetGroupId(Grp.Name);
                    Grp.DevicesInGroup = App.CurrentConfiguration.GetLampsInGroup(Grp.Id);
                    if (Grp.DevicesInGroup.Count > 0)
                        groupCount++;
                }

                if (AppBllNetworkDetails.GroupName_6 != "")
                {
                    Grp = new Group();
                    Grp.Name = AppBllNetworkDetails.GroupName_6;
                    Grp.Id = GetGroupId(Grp.Name);
                    Grp.DevicesInGroup = App.CurrentConfiguration.GetLampsInGroup(Grp.Id);
                    if (Grp.DevicesInGroup.Count > 0)
                        groupCount++;
                }

                if (AppBllNetworkDetails.GroupName_7 != "")
                {
                    Grp = new Group();
                    Grp.Name = AppBllNetworkDetails.GroupName_7;
                    Grp.Id = GetGroupId(Grp.Name);
                    Grp.DevicesInGroup = App.CurrentConfiguration.GetLampsInGroup(Grp.Id);
                    if (Grp.DevicesInGroup.Count > 0)
                        groupCount++;
                }

                if (AppBllNetworkDetails.GroupName_8 != "")
                {
                    Grp = new Group();
                    Grp.Name = AppBllNetworkDetails.GroupName_8;
                    Grp.Id = GetGroupId(Grp.Name);
                    Grp.DevicesInGroup = App.CurrentConfiguration.GetLampsInGroup(Grp.Id);
                    if (Grp.DevicesInGroup.Count > 0)
                        groupCount++;
                }

                if (AppBllNetworkDetails.GroupName_9 != "")
                {
                    Grp = new Group();
                    Grp.Name = AppBllNetworkDetails.GroupName_9;
                    Grp.Id = GetGroupId(Grp.Name);
                    Grp.DevicesInGroup = App.CurrentConfiguration.GetLampsInGroup(Grp.Id);
                    if (Grp.DevicesInGroup.Count > 0)
                        groupCount++;
                }

                if (AppBllNetworkDetails.GroupName_A != "")
                {
                    Grp = new Group();
                    Grp.Name = AppBllNetworkDetails.GroupName_A;
                    Grp.Id = GetGroupId(Grp.Name);
                    Grp.DevicesInGroup = App.CurrentConfiguration.GetLampsInGroup(Grp.Id);
                    if (Grp.DevicesInGroup.Count > 0)
                        groupCount++;
                }

                if (AppBllNetworkDetails.GroupName_B != "")
                {
                    Grp = new Group();
                    Grp.Name = AppBllNetworkDetails.GroupName_B;
                    Grp.Id = GetGroupId(Grp.Name);
                    Grp.DevicesInGroup = App.CurrentConfiguration.GetLampsInGroup(Grp.Id);
                    if (Grp.DevicesInGroup.Count > 0)
                        groupCount++;
                }

                if (AppBllNetworkDetails.GroupName_C != "")
                {
                    Grp = new Group();
                    Grp.Name = AppBllNetworkDetails.GroupName_C;
                    Grp.Id = GetGroupId(Grp.Name);
                    Grp.DevicesInGroup = App.CurrentConfiguration.GetLampsInGroup(Grp.Id);
                    if (Grp.DevicesInGroup.Count > 0)
                        groupCount++;
                }

                if (AppBllNetworkDetails.GroupName_D != "")
                {
                    Grp = new Group();
                    Grp.Name = AppBllNetworkDetails.GroupName_D;
                    Grp.Id = GetGroupId(Grp.Name);
                    Grp.DevicesInGroup = App.CurrentConfiguration.GetLampsInGroup(Grp.Id);
                    if (Grp.DevicesInGroup.Count > 0)
                        groupCount++;
                }

                if (AppBllNetworkDetails.GroupName_E != "")
                {
                    Grp = new Group();
                    Grp.Name = AppBllNetworkDetails.GroupName_E;
                    Grp.Id = GetGroupId(Grp.Name);
                    Grp.DevicesInGroup = App.CurrentConfiguration.GetLampsInGroup(Grp.Id);
                    if (Grp.DevicesInGroup.Count > 0)
                        groupCount++;
                }
                return groupCount;
            }
            catch (Exception)
            {
                // 0 is also what a failure returns, for example when App.CurrentConfiguration is
                // null, so a zero count alone does not prove that no group holds lamps.
                return 0;
            }
        }

        /// <summary>
        /// Set current BLL network details to config string
        /// </summary>
        /// <returns></returns>
        public bool SetConfigFormCurrentNetwork()
        {
            // Writes the XML that SetNetworkFromCurrentConfig reads. Unlike
            // UpdateConfigurationString, it writes no cloud:alexa, cloud:circadian,
            // bll:bllalexamanagement or EnOcean elements. Those settings are therefore absent when
            // this string is read back.
            try
            {
                // The XML is built by string concatenation, so the element order written here is
                // the order the parser depends on: lampid after lampname, bllcommandtype after the
                // identity fields, and scenes and power-on commands after bllcommandtype. Names
                // and group names pass through xmlLib.CorrectXmlOnCreate; keys, ids and driver
                // fields are inserted as they are.
                XmlParse xmlLib = new XmlParse();
                // The root declares the bll and cloud prefixes. The parser matches these literal
                // prefixes in element names, so renaming a prefix here would leave every element
                // unrecognised when the string is read back.
                String XmlData = "" +
                "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                "<root version =\"" + AppBllNetworkDetails.BllVersion + "\" xmlns:bll=\"www.meshlink.example/\" xmlns:cloud=\"www.srv.lightingcloud.example\">" +
                "<cloud:network>" +
                "<cloud:networkname>" + xmlLib.CorrectXmlOnCreate(AppBllNetworkDetails.NwkName) + "</cloud:networkname>" +
                "<bll:bllkey1>" + AppBllNetworkDetails.BllKey_1 + "</bll:bllkey1>" +
                "<bll:bllkey2>" + AppBllNetworkDetails.BllKey_2 + "</bll:bllkey2>" +
                "<bll:bllkey3>" + AppBllNetworkDetails.BllKey_3 + "</bll:bllkey3>" +
                "<bll:bllkey4>" + AppBllNetworkDetails.BllKey_4 + "</bll:bllkey4>" +
                "<bll:bllkey5>" + AppBllNetworkDetails.BllKey_5 + "</bll:bllkey5>" +
                "<bll:bllkey6>" + AppBllNetworkDetails.BllKey_6 + "</bll:bllkey6>" +
                "<bll:bllkey7>" + AppBllNetworkDetails.BllKey_7 + "</bll:bllkey7>" +
                "<bll:bllkey8>" + AppBllNetworkDetails.BllKey_8 + "</bll:bllkey8>" +
                "<bll:bllkey9>" + AppBllNetworkDetails.BllKey_9 + "</bll:bllkey9>" +
                "<bll:bllkey10>" + AppBllNetworkDetails.BllKey_10 + "</bll:bllkey10>" +
                "<bll:bllkey11>" + AppBllNetworkDetails.BllKey_11 + "</bll:bllkey11>" +
                "<bll:bllkey12>" + AppBllNetworkDetails.BllKey_12 + "</bll:bllkey12>" +
                "<bll:bllkey13>" + AppBllNetworkDetails.BllKey_13 + "</bll:bllkey13>" +
                "<bll:bllkey14>" + AppBllNetworkDetails.BllKey_14 + "</bll:bllkey14>" +
                "<bll:bllkey15>" + AppBllNetworkDetails.BllKey_15 + "</bll:bllkey15>" +
                "<bll:bllkey16>" + AppBllNetworkDetails.BllKey_16 + "</bll:bllkey16>" +
                "<cloud:groupname0>" + xmlLib.CorrectXmlOnCreate(AppBllNetworkDetails.GroupName_0) + "</cloud:groupname0>" +
                "<cloud:groupname1>" + xmlLib.CorrectXmlOnCreate(AppBllNetworkDetails.GroupName_1) + "</cloud:groupname1>" +
                "<cloud:groupname2>" + xmlLib.CorrectXmlOnCreate(AppBllNetworkDetails.GroupName_2) + "</cloud:groupname2>" +
                "<cloud:groupname3>" + xmlLib.CorrectXmlOnCreate(AppBllNetworkDetails.GroupName_3) + "</cloud:groupname3>" +
                "<cloud:groupname4>" + xmlLib.CorrectXmlOnCreate(AppBllNetworkDetails.GroupName_4) + "</cloud:groupname4>" +
                "<cloud:groupname5>" + xmlLib.CorrectXmlOnCreate(AppBllNetworkDetails.GroupName_5) + "</cloud:groupname5>" +
                "<cloud:groupname6>" + xmlLib.CorrectXmlOnCreate(AppBllNetworkDetails.GroupName_6) + "</cloud:groupname6>" +
                "<cloud:groupname7>" + xmlLib.CorrectXmlOnCreate(AppBllNetworkDetails.GroupName_7) + "</cloud:groupname7>" +
                "<cloud:groupname8>" + xmlLib.CorrectXmlOnCreate(AppBllNetworkDetails.GroupName_8) + "</cloud:groupname8>" +
                "<cloud:groupname9>" + xmlLib.CorrectXmlOnCreate(AppBllNetworkDetails.GroupName_9) + "</cloud:groupname9>" +
                "<cloud:groupnamea>" + xmlLib.CorrectXmlOnCreate(AppBllNetworkDetails.GroupName_A) + "</cloud:groupnamea>" +
                "<cloud:groupnameb>" + xmlLib.CorrectXmlOnCreate(AppBllNetworkDetails.GroupName_B) + "</cloud:groupnameb>" +
                "<cloud:groupnamec>" + xmlLib.CorrectXmlOnCreate(AppBllNetworkDetails.GroupName_C) + "</cloud:groupnamec>" +
                "<cloud:groupnamed>" + xmlLib.CorrectXmlOnCreate(AppBllNetworkDetails.GroupName_D) + "</cloud:groupnamed>" +
                "<cloud:groupnamee>" + xmlLib.CorrectXmlOnCreate(AppBllNetworkDetails.GroupName_E) + "</cloud:groupnamee>" +
                "<cloud:groupnamef>" + xmlLib.CorrectXmlOnCreate(AppBllNetworkDetails.GroupName_F) + "</cloud:groupnamef>" +
                "<cloud:usebroadcast>" + AppBllNetworkDetails.UseCmdBroadcast + "</cloud:usebroadcast>" +
                "</cloud:network>" +
                "<cloud:lamps>";

                // Lamps with a null IdLamp are skipped and so vanish from the string. Every
                // written lamp must have at least one driver, because ListLampDrivers[0] supplies
                // the short name for GetLampIconId; an empty driver list throws and sends the
                // method to its catch.
                foreach (LampDetails item in AppBllNetworkDetails.ListNwkLamps)
                {
                    if (item.IdLamp != null)
                    {
                        // cloud:lampicon holds 0 when the lamp shows the default device icon of
                        // its first driver, and the brand icon id otherwise; the parser maps a
                        // non-zero id back through App.BrandIcons.
                        XmlData +=
                        "<cloud:lamp>" +
                            "<cloud:lampname>" + xmlLib.CorrectXmlOnCreate(item.LampName) + "</cloud:lampname>" +
                            "<cloud:lampmasteruserid>" + item.IdLampMasterUser + "</cloud:lampmasteruserid>" +
                            "<cloud:lampid>" + item.IdLamp + "</cloud:lampid>" +
                            "<cloud:lampicon>" + GetLampIconId(item.ListLampDrivers[0].BllSName, item.Icon).ToString() + "</cloud:lampicon>";

                        XmlData +=
                        "<cloud:lampdrivers>";
                        //Lamp Driver Details
                        foreach (LampDriverDetails lamdrivItem in item.ListLampDrivers)
                        {
                            // Each driver is written with the same field order as the parser's bll
                            // cases. The parser attaches a driver to its lamp when it meets
                            // bllcommandtype, so that element comes after every identity field.
                            XmlData +=
                            "<cloud:lampdriver>" +

                            "<bll:bllcompanyname>" + lamdrivItem.BllCompanyName + "</bll:bllcompanyname>" +
                            "<bll:blldevicemodel>" + lamdrivItem.BllDeviceModel + "</bll:blldevicemodel>" +
                            "<bll:blldevicetype>" + lamdrivItem.BllDeviceType + "</bll:blldevicetype>" +
                            "<bll:bllfirmwareversion>" + lamdrivItem.BllFwVersion + "</bll:bllfirmwareversion>" +
                            "<bll:bllmeshversion>" + lamdrivItem.BllMeshVersion + "</bll:bllmeshversion>" +
                            "<bll:bllunitid>" + lamdrivItem.BllUnitId + "</bll:bllunitid>" +
                            "<bll:bllhardwarepassword>" + lamdrivItem.BllHwPassword + "</bll:bllhardwarepassword>" +
                            "<bll:bllfirstgroupid>" + lamdrivItem.BllFirstGroupId + "</bll:bllfirstgroupid>" +
                            "<bll:bllsecondgroupid>" + lamdrivItem.BllSecondGroupId + "</bll:bllsecondgroupid>" +
                            "<bll:bllthirdgroupid>" + lamdrivItem.BllThirdGroupId + "</bll:bllthirdgroupid>" +
                            "<bll:bllfourthgroupid>" + lamdrivItem.BllFourthGroupId + "</bll:bllfourthgroupid>" +
                            "<bll:bllmac>" + lamdrivItem.BllMac + "</bll:bllmac>" +
                            "<bll:blladdress>" + lamdrivItem.BllAddress + "</bll:blladdress>" +
                            "<bll:bllsname>" + lamdrivItem.BllSName + "</bll:bllsname>" +
                            "<bll:bllcommandtype>" + lamdrivItem.BllCmdType + "</bll:bllcommandtype>";
                            // BllSName must not be null here, because Contains is called on it.
                            // Only drivers whose short name contains MGW get the SSID and address
                            // elements, and each of those is written only when the lamp's value is
                            // non-empty.
                            if (lamdrivItem.BllSName.Contains("MGW"))
                            {
                                if (item.SSID != "" && item.SSID != null)
                                {
                                    XmlData += "<bll:bllssid>" + item.SSID + "</bll:bllssid>";
                                }
                                if (item.DCHPIpAddress != "" && item.DCHPIpAddress != null)
                                {
                                    XmlData += "<bll:blldhcpipaddress>" + item.DCHPIpAddress + "</bll:blldhcpipaddress>";
                                }
                                if (item.ZeroTierIpAddress != "" && item.ZeroTierIpAddress != null)
                                {
                                    XmlData += "<bll:bllzerotieripaddress>" + item.ZeroTierIpAddress + "</bll:bllzerotieripaddress>";
                                }
                            }
                            //Save lamp driver scenes
                            if (lamdrivItem.ListDriverScenes.Count > 0)
                                XmlData += "<bll:bllscene>";
                            // The bll:bllscene wrapper is written only around a non-empty list,
                            // and the parser has no case for it. Each element name carries the
                            // scene number: scene 3 named Relax with white 200 and red, green and
                            // blue 0 becomes element bll:bllidscene3 with text Relax#200#0#0#0.
                            foreach (StaticScene dItem in lamdrivItem.ListDriverScenes)
                            {
                                XmlData +=
                                "<bll:bllidscene" + dItem.BllIdScene.ToString() + ">" + xmlLib.CorrectXmlOnCreate(dItem.BllNameScene) + "#" +
                                dItem.BllWhiteSceneValue.ToString() + "#" + dItem.BllRedSceneValue.ToString() + "#" +
                                dItem.BllGreenSceneValue.ToString() + "#" + dItem.BllBlueSceneValue.ToString() +
                                "</bll:bllidscene" + dItem.BllIdScene.ToString() + ">";
                            }
                            if (lamdrivItem.ListDriverScenes.Count > 0)
                                XmlData += "</bll:bllscene>";

                            /*---------------------------------------------------------------------------------------*/

                            //Save Dynamic lamp driver scenes
                            if (lamdrivItem.ListDriverDynamicScenes.Count > 0)
                                XmlData += "<bll:blldynamicscene>";
                            // Same wrapper rule as for static scenes. Each element joins nine
                            // values with '#' in the order described for the parser; the master
                            // address and master name are appended as they are, without
                            // CorrectXmlOnCreate.
                            foreach (DynamicScene dItem in lamdrivItem.ListDriverDynamicScenes)
                            {
                                XmlData +=
                                "<bll:blliddynamicscene" + dItem.BllIdScene.ToString() + ">" + xmlLib.CorrectXmlOnCreate(dItem.BllNameScene) + "#" +
                                dItem.BllIdSceneStart.ToString() + "#" + dItem.BllIdSceneEnd.ToString() + "#" +
                                dItem.BllSceneLoop.ToString() + "#" + dItem.BllSceneTime.ToString() + "#" +
                                dItem.BllSceneFadeTime.ToString() + "#" + dItem.BllSceneDestionation.ToString() + "#" +
                                dItem.BllMasterAddress + "#" + dItem.BllMasterName +
                                 "</bll:blliddynamicscene" + dItem.BllIdScene.ToString() + ">";
                            }
                            if (lamdrivItem.ListDriverDynamicScenes.Count > 0)
                                XmlData += "</bll:blldynamicscene>";
                            //Save lamp driver paired tx commands
                            if (lamdrivItem.ListDriverPowerOnTxCommands.Count > 0)
                                XmlData += "<bll:bllpowerontxcommands>";
                            foreach (PowerOnTxCommand pItem in lamdrivItem.ListDriverPowerOnTxCommands)
                            {
                                // Four fields, delay#effect#destination#master, as every reader
                                // (new PowerOnTxCommand) and UpdateConfigurationString expect.
                                XmlData +=
                                "<bll:bllidpowerontxcommand" + pItem.IDPowerOnTxCommand.ToString() + ">" + pItem.DelayTime.ToString() + "#" +
                                pItem.Effect + "#" + pItem.Destination + "#" + pItem.Master + "</bll:bllidpowerontxcommand" + pItem.IDPowerOnTxCommand.ToString() + ">";
                            }
                            if (lamdrivItem.ListDriverPowerOnTxCommands.Count > 0)
                                XmlData += "</bll:bllpowerontxcommands>";

                            XmlData += "</cloud:lampdriver>";
                        }
                        // Closes the drivers wrapper and the lamp. The parser acts only on start
                        // elements, so these end tags carry no meaning on reading.
                        XmlData += "</cloud:lampdrivers>" + "</cloud:lamp>";
                    }

                }
                XmlData += "</cloud:lamps>" + "</root>";
                // ConfigurationString is replaced only after the whole text is built; on any
                // exception the catch returns false and the previous string stays in place.
                this.ConfigurationString = XmlData;
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Set current BLL network details to config string
        /// </summary>
        /// <returns></returns>
        public void UpdateConfigurationString()
        {
            // Builds the same XML as SetConfigFormCurrentNetwork and adds cloud:alexa, the
            // circadian cycles, the per-driver Alexa flag and the EnOcean configurations, then
            // assigns it to ConfigurationString. It returns nothing and swallows every exception,
            // so a failure shows only as an unchanged ConfigurationString.
            try
            {
                XmlParse xmlLib = new XmlParse();
                String XmlData = "" +
                "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                "<root version =\"" + AppBllNetworkDetails.BllVersion + "\" xmlns:bll=\"www.meshlink.example/\" xmlns:cloud=\"www.srv.lightingcloud.example\">" +
                "<cloud:network>" +
                "<cloud:networkname>" + xmlLib.CorrectXmlOnCreate(AppBllNetworkDetails.NwkName) + "</cloud:networkname>" +
                "<bll:bllkey1>" + AppBllNetworkDetails.BllKey_1 + "</bll:bllkey1>" +
                "<bll:bllkey2>" + AppBllNetworkDetails.BllKey_2 + "</bll:bllkey2>" +
                "<bll:bllkey3>" + AppBllNetworkDetails.BllKey_3 + "</bll:bllkey3>" +
                "<bll:bllkey4>" + AppBllNetworkDetails.BllKey_4 + "</bll:bllkey4>" +
                "<bll:bllkey5>" + AppBllNetworkDetails.BllKey_5 + "</bll:bllkey5>" +
                "<bll:bllkey6>" + AppBllNetworkDetails.BllKey_6 + "</bll:bllkey6>" +
                "<bll:bllkey7>" + AppBllNetworkDetails.BllKey_7 + "</bll:bllkey7>" +
                "<bll:bllkey8>" + AppBllNetworkDetails.BllKey_8 + "</bll:bllkey8>" +
                "<bll:bllkey9>" + AppBllNetworkDetails.BllKey_9 + "</bll:bllkey9>" +
                "<bll:bllkey10>" + AppBllNetworkDetails.BllKey_10 + "</bll:bllkey10>" +
                "<bll:bllkey11>" + AppBllNetworkDetails.BllKey_11 + "</bll:bllkey11>" +
                "<bll:bllkey12>" + AppBllNetworkDetails.BllKey_12 + "</bll:bllkey12>" +
                "<bll:bllkey13>" + AppBllNetworkDetails.BllKey_13 + "</bll:bllkey13>" +
                "<bll:bllkey14>" + AppBllNetworkDetails.BllKey_14 + "</bll:bllkey14>" +
                "<bll:bllkey15>" + AppBllNetworkDetails.BllKey_15 + "</bll:bllkey15>" +
                "<bll:bllkey16>" + AppBllNetworkDetails.BllKey_16 + "</bll:bllkey16>" +
                "<cloud:groupname0>" + xmlLib.CorrectXmlOnCreate(AppBllNetworkDetails.GroupName_0) + "</cloud:groupname0>" +
                "<cloud:groupname1>" + xmlLib.CorrectXmlOnCreate(AppBllNetworkDetails.GroupName_1) + "</cloud:groupname1>" +
                "<cloud:groupname2>" + xmlLib.CorrectXmlOnCreate(AppBllNetworkDetails.GroupName_2) + "</cloud:groupname2>" +
                "<cloud:groupname3>" + xmlLib.CorrectXmlOnCreate(AppBllNetworkDetails.GroupName_3) + "</cloud:groupname3>" +
                "<cloud:groupname4>" + xmlLib.CorrectXmlOnCreate(AppBllNetworkDetails.GroupName_4) + "</cloud:groupname4>" +
                "<cloud:groupname5>" + xmlLib.CorrectXmlOnCreate(AppBllNetworkDetails.GroupName_5) + "</cloud:groupname5>" +
                "<cloud:groupname6>" + xmlLib.CorrectXmlOnCreate(AppBllNetworkDetails.GroupName_6) + "</cloud:groupname6>" +
                "<cloud:groupname7>" + xmlLib.CorrectXmlOnCreate(AppBllNetworkDetails.GroupName_7) + "</cloud:groupname7>" +
                "<cloud:groupname8>" + xmlLib.CorrectXmlOnCreate(AppBllNetworkDetails.GroupName_8) + "</cloud:groupname8>" +
                "<cloud:groupname9>" + xmlLib.CorrectXmlOnCreate(AppBllNetworkDetails.GroupName_9) + "</cloud:groupname9>" +
                "<cloud:groupnamea>" + xmlLib.CorrectXmlOnCreate(AppBllNetworkDetails.GroupName_A) + "</cloud:groupnamea>" +
                "<cloud:groupnameb>" + xmlLib.CorrectXmlOnCreate(AppBllNetworkDetails.GroupName_B) + "</cloud:groupnameb>" +
                "<cloud:groupnamec>" + xmlLib.CorrectXmlOnCreate(AppBllNetworkDetails.GroupName_C) + "</cloud:groupnamec>" +
                "<cloud:groupnamed>" + xmlLib.CorrectXmlOnCreate(AppBllNetworkDetails.GroupName_D) + "</cloud:groupnamed>" +
                "<cloud:groupnamee>" + xmlLib.CorrectXmlOnCreate(AppBllNetworkDetails.GroupName_E) + "</cloud:groupnamee>" +
                "<cloud:groupnamef>" + xmlLib.CorrectXmlOnCreate(AppBllNetworkDetails.GroupName_F) + "</cloud:groupnamef>" +
                "<cloud:usebroadcast>" + AppBllNetworkDetails.UseCmdBroadcast + "</cloud:usebroadcast>" +
                "</cloud:network>";

                //Save BLL cloud data
                if (IsAlexaConfigured)
                {
                    // The element is always written, as the literal True or False, which the
                    // parser reads back with Boolean.TryParse into IsAlexaConfigured.
                    XmlData += "<cloud:alexa>True</cloud:alexa>";
                }
                else
                {
                    XmlData += "<cloud:alexa>False</cloud:alexa>";
                }
                //Save circadian cycle
                if (this.ListCircadianCycles.Count > 0)
                {
                    // Each cycle becomes one cloud:circadian element with name#id#enabled;
                    // IsEnabled.ToString() gives True or False, which Convert.ToBoolean accepts on
                    // reading. The cycles sit between cloud:network and cloud:lamps, outside every
                    // lamp block, so on reading they never touch the current lamp or driver.
                    foreach (var ccItem in this.ListCircadianCycles)
                    {
                        XmlData +=
                        "<cloud:circadian>" + xmlLib.CorrectXmlOnCreate(ccItem.CircadianName) + "#" + ccItem.IDCircardian + "#" +
                         ccItem.IsEnabled.ToString() +
                        "</cloud:circadian>";
                    }
                }

                XmlData += "<cloud:lamps>";

                // Lamp handling matches SetConfigFormCurrentNetwork: a null IdLamp skips the lamp,
                // and a lamp without drivers throws at ListLampDrivers[0], which abandons the
                // whole build.
                foreach (LampDetails item in AppBllNetworkDetails.ListNwkLamps)
                {
                    if (item.IdLamp != null)
                    {
                        XmlData +=
                        "<cloud:lamp>" +
                            "<cloud:lampname>" + xmlLib.CorrectXmlOnCreate(item.LampName) + "</cloud:lampname>" +
                            "<cloud:lampmasteruserid>" + item.IdLampMasterUser + "</cloud:lampmasteruserid>" +
                            "<cloud:lampid>" + item.IdLamp + "</cloud:lampid>" +
                            "<cloud:lampicon>" + GetLampIconId(item.ListLampDrivers[0].BllSName, item.Icon).ToString() + "</cloud:lampicon>";

                        XmlData +=
                        "<cloud:lampdrivers>";
                        //Lamp Driver Details
                        foreach (LampDriverDetails lamdrivItem in item.ListLampDrivers)
                        {
                            XmlData +=
                            "<cloud:lampdriver>" +

                            "<bll:bllcompanyname>" + lamdrivItem.BllCompanyName + "</bll:bllcompanyname>" +
                            "<bll:blldevicemodel>" + lamdrivItem.BllDeviceModel + "</bll:blldevicemodel>" +
                            "<bll:blldevicetype>" + lamdrivItem.BllDeviceType + "</bll:blldevicetype>" +
                            "<bll:bllfirmwareversion>" + lamdrivItem.BllFwVersion + "</bll:bllfirmwareversion>" +
                            "<bll:bllmeshversion>" + lamdrivItem.BllMeshVersion + "</bll:bllmeshversion>" +
                            "<bll:bllunitid>" + lamdrivItem.BllUnitId + "</bll:bllunitid>" +
                            "<bll:bllhardwarepassword>" + lamdrivItem.BllHwPassword + "</bll:bllhardwarepassword>" +
                            "<bll:bllfirstgroupid>" + lamdrivItem.BllFirstGroupId + "</bll:bllfirstgroupid>" +
                            "<bll:bllsecondgroupid>" + lamdrivItem.BllSecondGroupId + "</bll:bllsecondgroupid>" +
                            "<bll:bllthirdgroupid>" + lamdrivItem.BllThirdGroupId + "</bll:bllthirdgroupid>" +
                            "<bll:bllfourthgroupid>" + lamdrivItem.BllFourthGroupId + "</bll:bllfourthgroupid>" +
                            "<bll:bllmac>" + lamdrivItem.BllMac + "</bll:bllmac>" +
                            "<bll:blladdress>" + lamdrivItem.BllAddress + "</bll:blladdress>" +
                            "<bll:bllsname>" + lamdrivItem.BllSName + "</bll:bllsname>" +
                            "<bll:bllcommandtype>" + lamdrivItem.BllCmdType + "</bll:bllcommandtype>";

                            if (lamdrivItem.BllSName.Contains("MGW"))
                            {
                                if (item.SSID != "" && item.SSID != null)
                                {
                                    XmlData += "<bll:bllssid>" + item.SSID + "</bll:bllssid>";
                                }
                                if (item.DCHPIpAddress != "" && item.DCHPIpAddress != null)
                                {
                                    XmlData += "<bll:blldhcpipaddress>" + item.DCHPIpAddress + "</bll:blldhcpipaddress>";
                                }
                                if (item.ZeroTierIpAddress != "" && item.ZeroTierIpAddress != null)
                                {
                                    XmlData += "<bll:bllzerotieripaddress>" + item.ZeroTierIpAddress + "</bll:bllzerotieripaddress>";
                                }
                            }

                            //Save lamp driver scenes
                            if (lamdrivItem.ListDriverScenes.Count > 0)
                                XmlData += "<bll:bllscene>";
                            foreach (StaticScene dItem in lamdrivItem.ListDriverScenes)
                            {
                                XmlData +=
                                "<bll:bllidscene" + dItem.BllIdScene.ToString() + ">" + xmlLib.CorrectXmlOnCreate(dItem.BllNameScene) + "#" +
                                dItem.BllWhiteSceneValue.ToString() + "#" + dItem.BllRedSceneValue.ToString() + "#" +
                                dItem.BllGreenSceneValue.ToString() + "#" + dItem.BllBlueSceneValue.ToString() +
                                "</bll:bllidscene" + dItem.BllIdScene.ToString() + ">";
                            }
                            if (lamdrivItem.ListDriverScenes.Count > 0)
                                XmlData += "</bll:bllscene>";

                            /*---------------------------------------------------------------------------------------*/

                            //Save Dynamic lamp driver scenes
                            if (lamdrivItem.ListDriverDynamicScenes.Count > 0)
                                XmlData += "<bll:blldynamicscene>";
                            foreach (DynamicScene dItem in lamdrivItem.ListDriverDynamicScenes)
                            {
                                XmlData +=
                                "<bll:blliddynamicscene" + dItem.BllIdScene.ToString() + ">" + xmlLib.CorrectXmlOnCreate(dItem.BllNameScene) + "#" +
                                dItem.BllIdSceneStart.ToString() + "#" + dItem.BllIdSceneEnd.ToString() + "#" +
                                dItem.BllSceneLoop.ToString() + "#" + dItem.BllSceneTime.ToString() + "#" +
                                dItem.BllSceneFadeTime.ToString() + "#" + dItem.BllSceneDestionation.ToString() + "#" +
                                dItem.BllMasterAddress + "#" + dItem.BllMasterName +
                                 "</bll:blliddynamicscene" + dItem.BllIdScene.ToString() + ">";
                            }
                            if (lamdrivItem.ListDriverDynamicScenes.Count > 0)
                                XmlData += "</bll:blldynamicscene>";
                            // The lamp-level flag is written inside every driver block of that
                            // lamp, after the dynamic scenes, and only when true.
                            if (item.IsAlexaManagement)
                            {
                                XmlData += "<bll:bllalexamanagement>True</bll:bllalexamanagement>";
                            }
                            //Save lamp driver paired tx commands
                            if (lamdrivItem.ListDriverPowerOnTxCommands.Count > 0)
                                XmlData += "<bll:bllpowerontxcommands>";
                            foreach (PowerOnTxCommand pItem in lamdrivItem.ListDriverPowerOnTxCommands)
                            {
                                XmlData +=
                                "<bll:bllidpowerontxcommand" + pItem.IDPowerOnTxCommand.ToString() + ">" + pItem.DelayTime.ToString() + "#" +
                                pItem.Effect + "#" + pItem.Destination + "#" + pItem.Master + "</bll:bllidpowerontxcommand" + pItem.IDPowerOnTxCommand.ToString() + ">";
                            }
                            if (lamdrivItem.ListDriverPowerOnTxCommands.Count > 0)
                                XmlData += "</bll:bllpowerontxcommands>";

                            //Save EnOcean Configuration
                            if (lamdrivItem.EnOceansConfiguration.EnOceanList.Count > 0)
                                XmlData += "<bll:bllenoceansconf>";
                            // One numbered element is written per entry in EnOceanList, inside a
                            // bll:bllenoceansconf wrapper that exists only when the list is
                            // non-empty. Every element repeats the configuration-wide values
                            // (IsEnabled, Mode, Destination, MasterSname), because on reading only
                            // the first element supplies them. Mode 2 writes eleven fields with
                            // the four button values after the mode; any other mode writes seven
                            // fields: enabled, mode, destination, master, key, name and button
                            // count.
                            foreach (EnOcean enItem in lamdrivItem.EnOceansConfiguration.EnOceanList)
                            {
                                // Mode 1 and the final else give identical text. Example for mode
                                // 2: IsEnabled true, buttons S1 to S4, destination D, master M,
                                // and entry 1 with key K, name N and 4 buttons give element
                                // bll:bllidenocean1 with text True#2#S1#S2#S3#S4#D#M#K#N#4.
                                if (lamdrivItem.EnOceansConfiguration.Mode == 1)
                                    XmlData +=
                                    "<bll:bllidenocean" + enItem.IDEnOcean.ToString() + ">" +
                                    lamdrivItem.EnOceansConfiguration.IsEnabled.ToString() + "#" + /*x is Enabled*/
                                    lamdrivItem.EnOceansConfiguration.Mode.ToString() + "#" +
                                    lamdrivItem.EnOceansConfiguration.Destination + "#" + //x specialDestination
                                    lamdrivItem.EnOceansConfiguration.MasterSname + "#" +  //x SnameMaster
                                    enItem.ConfigurationKey + "#" +                 //*Code
                                    enItem.EnOceanName + "#" +                      //*Name
                                    enItem.NumberOfButtonsOnEnOcean.ToString() +    //X No. of Buttons 
                                    "</bll:bllidenocean" + enItem.IDEnOcean.ToString() + ">";
                                else if (lamdrivItem.EnOceansConfiguration.Mode == 2)
                                    XmlData +=
                                    "<bll:bllidenocean" + enItem.IDEnOcean.ToString() + ">" +
                                    lamdrivItem.EnOceansConfiguration.IsEnabled.ToString() + "#" + /*x is Enabled*/
                                    lamdrivItem.EnOceansConfiguration.Mode.ToString() + "#" +
                                    lamdrivItem.EnOceansConfiguration.ButtonsConfig.Button1 + "#" + //x EScene 1
                                    lamdrivItem.EnOceansConfiguration.ButtonsConfig.Button2 + "#" + //x EScene 2
                                    lamdrivItem.EnOceansConfiguration.ButtonsConfig.Button3 + "#" + //x EScene 3
                                    lamdrivItem.EnOceansConfiguration.ButtonsConfig.Button4 + "#" + //x EScene 4
                                    lamdrivItem.EnOceansConfiguration.Destination + "#" + //x specialDestination
                                    lamdrivItem.EnOceansConfiguration.MasterSname + "#" + //x SnameMASTER
                                    enItem.ConfigurationKey + "#" +                 //*Code
                                    enItem.EnOceanName + "#" +                      //*Name
                                    enItem.NumberOfButtonsOnEnOcean.ToString() +    //X No. of Buttons 
                                    "</bll:bllidenocean" + enItem.IDEnOcean.ToString() + ">";


                                else
                                    XmlData +=
                                    "<bll:bllidenocean" + enItem.IDEnOcean.ToString() + ">" +
                                    lamdrivItem.EnOceansConfiguration.IsEnabled.ToString() + "#" + /*x is Enabled*/
                                    lamdrivItem.EnOceansConfiguration.Mode.ToString() + "#" +
                                    lamdrivItem.EnOceansConfiguration.Destination + "#" + //x specialDestination
                                    lamdrivItem.EnOceansConfiguration.MasterSname + "#" + //x SnameMaster
                                    enItem.ConfigurationKey + "#" +                 //*Code
                                    enItem.EnOceanName + "#" +                      //*Name
                                    enItem.NumberOfButtonsOnEnOcean.ToString() +    //X No. of Buttons 
                                    "</bll:bllidenocean" + enItem.IDEnOcean.ToString() + ">";
                            }
                            if (lamdrivItem.EnOceansConfiguration.EnOceanList.Count > 0)
                                XmlData += "</bll:bllenoceansconf>";

                            XmlData += "</cloud:lampdriver>";
                        }
                        XmlData += "</cloud:lampdrivers>" + "</cloud:lamp>";
                    }

                }
                XmlData += "</cloud:lamps>" + "</root>";
                // As in the other writer, the string is replaced only once the full text has been
                // built.
                this.ConfigurationString = XmlData;
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Retrieve lamp icon id
        /// </summary>
        /// <param name="SName"></param>
        /// <param name="strIcon"></param>
        /// <returns></returns>
        public int GetLampIconId(string SName, string strIcon)
        {

            // Returns 0 when strIcon is exactly the icon App.BrandDevices gives for this short
            // name, and otherwise the id App.BrandIcons holds for that icon. Storing 0 lets the
            // parser skip cloud:lampicon and recompute the icon from the short name, so such a
            // lamp follows the device catalog rather than a fixed id. Any exception also yields 0.
            try
            {
                if (App.BrandDevices.GetIconFromCatalog(SName) == strIcon)
                    return 0;
                else
                    return App.BrandIcons.GetIconIdFromCatalog(strIcon);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Insert a new group in the configuration
        /// </summary>
        /// <param name="Name"></param>
        /// <returns></returns>
        public char InsertNewGroup(String Name)
        {
            // Returns the one-character id of the slot that received the name, or a space when the
            // name is empty, already used, or no slot is free. Only ConfigurationString's model is
            // changed; a writer must run afterwards for the string to include the new group.
            try
            {
                if (Name == "")
                    return (' ');
                // The duplicate test covers slots 1 to F with ordinal equality, so Hall and hall
                // count as different names, and slot 0 is not compared.
                if (AppBllNetworkDetails.GroupName_1 != Name && AppBllNetworkDetails.GroupName_2 != Name && AppBllNetworkDetails.GroupName_3 != Name &&
                AppBllNetworkDetails.GroupName_4 != Name && AppBllNetworkDetails.GroupName_5 != Name && AppBllNetworkDetails.GroupName_6 != Name &&
                AppBllNetworkDetails.GroupName_7 != Name && AppBllNetworkDetails.GroupName_8 != Name && AppBllNetworkDetails.GroupName_9 != Name &&
                AppBllNetworkDetails.GroupName_A != Name && AppBllNetworkDetails.GroupName_B != Name && AppBllNetworkDetails.GroupName_C != Name &&
                AppBllNetworkDetails.GroupName_D != Name && AppBllNetworkDetails.GroupName_E != Name && AppBllNetworkDetails.GroupName_F != Name)
                {
                    // Free slots are searched in the order 1 to 9, then A to E, and the first
                    // empty one is filled. Example: slots 1 and 2 named and slot 3 empty give
                    // GroupName_3 = Name and the result '3'. Slot F is never filled here.
                    if (AppBllNetworkDetails.GroupName_1 == "")
                    {
                        AppBllNetworkDetails.GroupName_1 = Name;
                        return ('1');
                    }
                    else if (AppBllNetworkDetails.GroupName_2 == "")
                    {
                        AppBllNetworkDetails.GroupName_2 = Name;
                        return ('2');
                    }
                    else if (AppBllNetworkDetails.GroupName_3 == "")
                    {
                        AppBllNetworkDetails.GroupName_3 = Name;
                        return ('3');
                    }
                    else if (AppBllNetworkDetails.GroupName_4 == "")
                    {
                        AppBllNetworkDetails.GroupName_4 = Name;
                        return ('4');
                    }
                    else if (AppBllNetworkDetails.GroupName_5 == "")
                    {
                        AppBllNetworkDetails.GroupName_5 = Name;
                        return ('5');
                    }
                    else if (AppBllNetworkDetails.GroupName_6 == "")
                    {
                        AppBllNetworkDetails.GroupName_6 = Name;
                        return ('6');
                    }
                    else if (AppBllNetworkDetails.GroupName_7 == "")
                    {
                        AppBllNetworkDetails.GroupName_7 = Name;
                        return ('7');
                    }
                    else if (AppBllNetworkDetails.GroupName_8 == "")
                    {
                        AppBllNetworkDetails.GroupName_8 = Name;
                        return ('8');
                    }
                    else if (AppBllNetworkDetails.GroupName_9 == "")
                    {
                        AppBllNetworkDetails.GroupName_9 = Name;
                        return ('9');
                    }
                    else if (AppBllNetworkDetails.GroupName_A == "")
                    {
                        AppBllNetworkDetails.GroupName_A = Name;
                        return ('A');
                    }
                    else if (AppBllNetworkDetails.GroupName_B == "")
                    {
                        AppBllNetworkDetails.GroupName_B = Name;
                        return ('B');
                    }
                    else if (AppBllNetworkDetails.GroupName_C == "")
                    {
                        AppBllNetworkDetails.GroupName_C = Name;
                        return ('C');
                    }
                    else if (AppBllNetworkDetails.GroupName_D == "")
                    {
                        AppBllNetworkDetails.GroupName_D = Name;
                        return ('D');
                    }
                    else if (AppBllNetworkDetails.GroupName_E == "")
                    {
                        AppBllNetworkDetails.GroupName_E = Name;
                        return ('E');
                    }
                }
                // Reached when the name is already in use or slots 1 to E are all taken; both give
                // the same space, so the result alone does not say which.
                return (' ');
            }
            catch (Exception)
            {
                return (' ');
            }
        }

        /// <summary>
        /// Rename a grup
        /// </summary>
        /// <param name="IdGroup"></param>
        /// <param name="NewName"></param>
        /// <returns></returns>
        public bool RenameGroup(char IdGroup, String NewName)
        {
            try
            {
                // An empty new name is refused before any slot is touched.
                if (NewName == "")
                { return (false); }
                // The name must be unused in every slot 1 to F, including the slot being renamed,
                // so renaming a group to its current name returns false. Lamps reference groups by
                // id, not by name, so they stay in the renamed group.
                if (AppBllNetworkDetails.GroupName_1 != NewName && AppBllNetworkDetails.GroupName_2 != NewName && AppBllNetworkDetails.GroupName_3 != NewName &&
                AppBllNetworkDetails.GroupName_4 != NewName && AppBllNetworkDetails.GroupName_5 != NewName && AppBllNetworkDetails.GroupName_6 != NewName &&
                AppBllNetworkDetails.GroupName_7 != NewName && AppBllNetworkDetails.GroupName_8 != NewName && AppBllNetworkDetails.GroupName_9 != NewName &&
                AppBllNetworkDetails.GroupName_A != NewName && AppBllNetworkDetails.GroupName_B != NewName && AppBllNetworkDetails.GroupName_C != NewName &&
                AppBllNetworkDetails.GroupName_D != NewName && AppBllNetworkDetails.GroupName_E != NewName && AppBllNetworkDetails.GroupName_F != NewName)
                {
                    // An id outside '1' to '9' and 'A' to 'E' matches no case, so nothing is
                    // renamed and the method still returns true.
                    switch (IdGroup)
                    {
                        case '1':
                            AppBllNetworkDetails.GroupName_1 = NewName;
                            break;
                        case '2':
                            AppBllNetworkDetails.GroupName_2 = NewName;
                            break;
                        case '3':
                            AppBllNetworkDetails.GroupName_3 = NewName;
                            break;
                        case '4':
                            AppBllNetworkDetails.GroupName_4 = NewName;
                            break;
                        case '5':
                            AppBllNetworkDetails.GroupName_5 = NewName;
                            break;
                        case '6':
                            AppBllNetworkDetails.GroupName_6 = NewName;
                            break;
                        case '7':
                            AppBllNetworkDetails.GroupName_7 = NewName;
                            break;
                        case '8':
                            AppBllNetworkDetails.GroupName_8 = NewName;
                            break;
                        case '9':
                            AppBllNetworkDetails.GroupName_9 = NewName;
                            break;
                        case 'A':
                            AppBllNetworkDetails.GroupName_A = NewName;
                            break;
                        case 'B':
                            AppBllNetworkDetails.GroupName_B = NewName;
                            break;
                        case 'C':
                            AppBllNetworkDetails.GroupName_C = NewName;
                            break;
                        case 'D':
                            AppBllNetworkDetails.GroupName_D = NewName;
                            break;
                        case 'E':
                            AppBllNetworkDetails.GroupName_E = NewName;
                            break;
                    }
                    return (true);
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Get group ID from name
        /// </summary>
        /// <param name="Name"></param>
        /// <returns></returns>
        public char GetGroupId(string Name)
        {
            // Scans slots 1 to 9, then A to E, and returns the first whose name equals Name by
            // ordinal comparison; a space means empty input or no match, and slot F is not
            // searched. GetAllGroup and the other group walkers use this to turn a slot's name
            // back into its id, which equals the slot while names are unique.
            try
            {
                if (Name == "")
                    return (' ');
                if (AppBllNetworkDetails.GroupName_1 == Name)
                {
                    return ('1');
                }
                else if (AppBllNetworkDetails.GroupName_2 == Name)
                {
                    return ('2');
                }
                else if (AppBllNetworkDetails.GroupName_3 == Name)
                {
                    return ('3');
                }
                else if (AppBllNetworkDetails.GroupName_4 == Name)
                {
                    return ('4');
                }
                else if (AppBllNetworkDetails.GroupName_5 == Name)
                {
                    return ('5');
                }
                else if (AppBllNetworkDetails.GroupName_6 == Name)
                {
                    return ('6');
                }
                else if (AppBllNetworkDetails.GroupName_7 == Name)
                {
                    return ('7');
                }
                else if (AppBllNetworkDetails.GroupName_8 == Name)
                {
                    return ('8');
                }
                else if (AppBllNetworkDetails.GroupName_9 == Name)
                {
                    return ('9');
                }
                else if (AppBllNetworkDetails.GroupName_A == Name)
                {
                    return ('A');
                }
                else if (AppBllNetworkDetails.GroupName_B == Name)
                {
                    return ('B');
                }
                else if (AppBllNetworkDetails.GroupName_C == Name)
                {
                    return ('C');
                }
                else if (AppBllNetworkDetails.GroupName_D == Name)
                {
                    return ('D');
                }
                else if (AppBllNetworkDetails.GroupName_E == Name)
                {
                    return ('E');
                }
                return (' ');
            }
            catch (Exception)
            {
                return (' ');
            }
        }

        /// <summary>
        /// Retrive group id by name
        /// </summary>
        /// <param name="Name"></param>
        /// <returns></returns>
        public int GetGroupIdDec(string Name)
        {
            // Same search as GetGroupId, but the slot comes back as a number: 1 to 9, then A to E
            // as 10 to 14, so a name in slot C gives 12. 0 means empty input or no match.
            try
            {
                if (Name == "")
                    return (0);
                if (AppBllNetworkDetails.GroupName_1 == Name)
                {
                    return (1);
                }
                else if (AppBllNetworkDetails.GroupName_2 == Name)
                {
                    return (2);
                }
                else if (AppBllNetworkDetails.GroupName_3 == Name)
                {
                    return (3);
                }
                else if (AppBllNetworkDetails.GroupName_4 == Name)
                {
                    return (4);
                }
                else if (AppBllNetworkDetails.GroupName_5 == Name)
                {
                    return (5);
                }
                else if (AppBllNetworkDetails.GroupName_6 == Name)
                {
                    return (6);
                }
                else if (AppBllNetworkDetails.GroupName_7 == Name)
                {
                    return (7);
                }
                else if (AppBllNetworkDetails.GroupName_8 == Name)
                {
                    return (8);
                }
                else if (AppBllNetworkDetails.GroupName_9 == Name)
                {
                    return (9);
                }
                else if (AppBllNetworkDetails.GroupName_A == Name)
                {
                    return (10);
                }
                else if (AppBllNetworkDetails.GroupName_B == Name)
                {
                    return (11);
                }
                else if (AppBllNetworkDetails.GroupName_C == Name)
                {
                    return (12);
                }
                else if (AppBllNetworkDetails.GroupName_D == Name)
                {
                    return (13);
                }
                else if (AppBllNetworkDetails.GroupName_E == Name)
                {
                    return (14);
                }
                return (0);
            }
            catch (Exception)
            {
                return (0);
            }
        }

        /// <summary>
        /// Retrieve first group that has a minimum one device
        /// </summary>
        /// <returns></returns>
        public string GetFirstGroupId()
        {
            // Returns, as a one-character string, the first slot in the order 1 to 9, A to E that
            // has a name and at least one lamp in App.CurrentConfiguration. Example: slot 1 named
            // but without lamps and slot 2 named with a lamp give 2.
            try
            {
                Group Grp;
                if (AppBllNetworkDetails.GroupName_1 != "")
                {
                    Grp = new Group();
                    Grp.Name = AppBllNetworkDetails.GroupName_1;
                    Grp.Id = GetGroupId(Grp.Name);
                    Grp.DevicesInGroup = App.CurrentConfiguration.GetLampsInGroup(Grp.Id);
                    if (Grp.DevicesInGroup.Count > 0)
                        return "1";
                }

                if (AppBllNetworkDetails.GroupName_2 != "")
                {
                    Grp = new Group();
                    Grp.Name = AppBllNetworkDetails.GroupName_2;
                    Grp.Id = GetGroupId(Grp.Name);
                    Grp.DevicesInGroup = App.CurrentConfiguration.GetLampsInGroup(Grp.Id);
                    if (Grp.DevicesInGroup.Count > 0)
                        return "2";
                }

                if (AppBllNetworkDetails.GroupName_3 != "")
                {
                    Grp = new Group();
                    Grp.Name = AppBllNetworkDetails.GroupName_3;
                    Grp.Id = GetGroupId(Grp.Name);
                    Grp.DevicesInGroup = App.CurrentConfiguration.GetLampsInGroup(Grp.Id);
                    if (Grp.DevicesInGroup.Count > 0)
                        return "3";
                }

                if (AppBllNetworkDetails.GroupName_4 != "")
                {
                    Grp = new Group();
                    Grp.Name = AppBllNetworkDetails.GroupName_4;
                    Grp.Id = GetGroupId(Grp.Name);
                    Grp.DevicesInGroup = App.CurrentConfiguration.GetLampsInGroup(Grp.Id);
                    if (Grp.DevicesInGroup.Count > 0)
                        return "4";
                }

                if (AppBllNetworkDetails.GroupName_5 != "")
                {
                    Grp = new Group();
                    Grp.Name = AppBllNetworkDetails.GroupName_5;
                    Grp.Id = GetGroupId(Grp.Name);
                    Grp.DevicesInGroup = App.CurrentConfiguration.GetLampsInGroup(Grp.Id);
                    if (Grp.DevicesInGroup.Count > 0)
                        return "5";
                }

                if (AppBllNetworkDetails.GroupName_6 != "")
                {
                    Grp = new Group();
                    Grp.Name = AppBllNetworkDetails.GroupName_6;
                    Grp.Id = GetGroupId(Grp.Name);
                    Grp.DevicesInGroup = App.CurrentConfiguration.GetLampsInGroup(Grp.Id);
                    if (Grp.DevicesInGroup.Count > 0)
                        return "6";
                }

                if (AppBllNetworkDetails.GroupName_7 != "")
                {
                    Grp = new Group();
                    Grp.Name = AppBllNetworkDetails.GroupName_7;
                    Grp.Id = GetGroupId(Grp.Name);
                    Grp.DevicesInGroup = App.CurrentConfiguration.GetLampsInGroup(Grp.Id);
                    if (Grp.DevicesInGroup.Count > 0)
                        return "7";
                }

                if (AppBllNetworkDetails.GroupName_8 != "")
                {
                    Grp = new Group();
                    Grp.Name = AppBllNetworkDetails.GroupName_8;
                    Grp.Id = GetGroupId(Grp.Name);
                    Grp.DevicesInGroup = App.CurrentConfiguration.GetLampsInGroup(Grp.Id);
                    if (Grp.DevicesInGroup.Count > 0)
                        return "8";
                }

                if (AppBllNetworkDetails.GroupName_9 != "")
                {
                    Grp = new Group();
                    Grp.Name = AppBllNetworkDetails.GroupName_9;
                    Grp.Id = GetGroupId(Grp.Name);
                    Grp.DevicesInGroup = App.CurrentConfiguration.GetLampsInGroup(Grp.Id);
                    if (Grp.DevicesInGroup.Count > 0)
                        return "9";
                }

                if (AppBllNetworkDetails.GroupName_A != "")
                {
                    Grp = new Group();
                    Grp.Name = AppBllNetworkDetails.GroupName_A;
                    Grp.Id = GetGroupId(Grp.Name);
                    Grp.DevicesInGroup = App.CurrentConfiguration.GetLampsInGroup(Grp.Id);
                    if (Grp.DevicesInGroup.Count > 0)
                        return "A";
                }

                if (AppBllNetworkDetails.GroupName_B != "")
                {
                    Grp = new Group();
                    Grp.Name = AppBllNetworkDetails.GroupName_B;
                    Grp.Id = GetGroupId(Grp.Name);
                    Grp.DevicesInGroup = App.CurrentConfiguration.GetLampsInGroup(Grp.Id);
                    if (Grp.DevicesInGroup.Count > 0)
                        return "B";
                }

                if (AppBllNetworkDetails.GroupName_C != "")
                {
                    Grp = new Group();
                    Grp.Name = AppBllNetworkDetails.GroupName_C;
                    Grp.Id = GetGroupId(Grp.Name);
                    Grp.DevicesInGroup = App.CurrentConfiguration.GetLampsInGroup(Grp.Id);
                    if (Grp.DevicesInGroup.Count > 0)
                        return "C";
                }

                if (AppBllNetworkDetails.GroupName_D != "")
                {
                    Grp = new Group();
                    Grp.Name = AppBllNetworkDetails.GroupName_D;
                    Grp.Id = GetGroupId(Grp.Name);
                    Grp.DevicesInGroup = App.CurrentConfiguration.GetLampsInGroup(Grp.Id);
                    if (Grp.DevicesInGroup.Count > 0)
                        return "D";
                }

                if (AppBllNetworkDetails.GroupName_E != "")
                {
                    Grp = new Group();
                    Grp.Name = AppBllNetworkDetails.GroupName_E;
                    Grp.Id = GetGroupId(Grp.Name);
                    Grp.DevicesInGroup = App.CurrentConfiguration.GetLampsInGroup(Grp.Id);
                    if (Grp.DevicesInGroup.Count > 0)
                        return "E";
                }
                // String.Empty covers both no qualifying slot and, through the catch, a failed
                // lookup such as a null App.CurrentConfiguration.
                return String.Empty;

            }
            catch (Exception)
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Retrieve group name by id
        /// </summary>
        /// <param name="IdGroup"></param>
        /// <returns></returns>
        public string GetGroupName(char IdGroup)
        {
            // Inverse of GetGroupId for ids '1' to '9' and 'A' to 'E'. Any other character,
            // including the space that lookups return for no match and 'F', gives an empty string,
            // the same value a free slot holds.
            try
            {
                string Name = "";
                switch (IdGroup)
                {
                    case '1':
                        Name = AppBllNetworkDetails.GroupName_1;
                        break;
                    case '2':
                        Name = AppBllNetworkDetails.GroupName_2;
                        break;
                    case '3':
                        Name = AppBllNetworkDetails.GroupName_3;
                        break;
                    case '4':
                        Name = AppBllNetworkDetails.GroupName_4;
                        break;
                    case '5':
                        Name = AppBllNetworkDetails.GroupName_5;
                        break;
                    case '6':
                        Name = AppBllNetworkDetails.GroupName_6;
                        break;
                    case '7':
                        Name = AppBllNetworkDetails.GroupName_7;
                        break;
                    case '8':
                        Name = AppBllNetworkDetails.GroupName_8;
                        break;
                    case '9':
                        Name = AppBllNetworkDetails.GroupName_9;
                        break;
                    case 'A':
                        Name = AppBllNetworkDetails.GroupName_A;
                        break;
                    case 'B':
                        Name = AppBllNetworkDetails.GroupName_B;
                        break;
                    case 'C':
                        Name = AppBllNetworkDetails.GroupName_C;
                        break;
                    case 'D':
                        Name = AppBllNetworkDetails.GroupName_D;
                        break;
                    case 'E':
                        Name = AppBllNetworkDetails.GroupName_E;
                        break;
                }
                return Name;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Retrieve group name
        /// </summary>
        /// <param name="IdGroup"></param>
        /// <returns></returns>
        public string GetGroupName(int IdGroup)
        {
            // Same mapping for the numbers GetGroupIdDec produces, 1 to 14 with 10 to 14 standing
            // for A to E; any other number, including 0, gives an empty string.
            try
            {
                string Name = "";
                switch (IdGroup)
                {
                    case 1:
                        Name = AppBllNetworkDetails.GroupName_1;
                        break;
                    case 2:
                        Name = AppBllNetworkDetails.GroupName_2;
                        break;
                    case 3:
                        Name = AppBllNetworkDetails.GroupName_3;
                        break;
                    case 4:
                        Name = AppBllNetworkDetails.GroupName_4;
                        break;
                    case 5:
                        Name = AppBllNetworkDetails.GroupName_5;
                        break;
                    case 6:
                        Name = AppBllNetworkDetails.GroupName_6;
                        break;
                    case 7:
                        Name = AppBllNetworkDetails.GroupName_7;
                        break;
                    case 8:
                        Name = AppBllNetworkDetails.GroupName_8;
                        break;
                    case 9:
                        Name = AppBllNetworkDetails.GroupName_9;
                        break;
                    case 10:
                        Name = AppBllNetworkDetails.GroupName_A;
                        break;
                    case 11:
                        Name = AppBllNetworkDetails.GroupName_B;
                        break;
                    case 12:
                        Name = AppBllNetworkDetails.GroupName_C;
                        break;
                    case 13:
                        Name = AppBllNetworkDetails.GroupName_D;
                        break;
                    case 14:
                        Name = AppBllNetworkDetails.GroupName_E;
                        break;
                }
                return Name;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Remove group from network
        /// </summary>
        /// <param name="IdGroup"></param>
        /// <param name="RemoveAlsoLamps"></param>
        public void RemoveGroupFromNet(char IdGroup, bool RemoveAlsoLamps = false)
        {
            // The lamps come from this network's own GetLampsInGroup, which builds a separate
            // list, so RemoveLamp can change ListNwkLamps while this loop walks it. Only lamps
            // whose IsLamp is true are collected. There is no try/catch here: an exception, such
            // as one from an empty group id string, reaches the caller and leaves the slot name in
            // place.
            List<LampDetails> lamps = GetLampsInGroup(IdGroup);
            for (int i = 0; i < lamps.Count; i++)
            {
                if (RemoveAlsoLamps)
                {
                    // Removes the whole lamp, with all its drivers, from the network by its id
                    // instead of unassigning it from the group.
                    AppBllNetworkDetails.RemoveLamp(lamps[i].IdLamp);
                }
                else
                {
                    foreach (var ll in lamps[i].ListLampDrivers)
                    {
                        // Each of the driver's four group id strings is compared by its first
                        // character, and any that holds this group becomes 0. Example: first id B
                        // and third id B with group 'B' removed set both to 0 and leave the second
                        // and fourth unchanged. A lamp assigned to the group through several
                        // drivers is cleared on all of them.
                        if (ll.BllFirstGroupId[0] == IdGroup)
                        {
                            ll.BllFirstGroupId = "0";
                        }
                        if (ll.BllSecondGroupId[0] == IdGroup)
                        {
                            ll.BllSecondGroupId = "0";
                        }
                        if (ll.BllThirdGroupId[0] == IdGroup)
                        {
                            ll.BllThirdGroupId = "0";
                        }
                        if (ll.BllFourthGroupId[0] == IdGroup)
                        {
                            ll.BllFourthGroupId = "0";
                        }
                    }
                }
            }

            // The name slot is cleared after the lamps are handled, which frees it for
            // InsertNewGroup. This switch also covers 'F'. A writer must run afterwards for
            // ConfigurationString to reflect the removal.
            switch (IdGroup)
            {
                case '1':
                    AppBllNetworkDetails.GroupName_1 = "";
                    break;
                case '2':
                    AppBllNetworkDetails.GroupName_2 = "";
                    break;
                case '3':
                    AppBllNetworkDetails.GroupName_3 = "";
                    break;
                case '4':
                    AppBllNetworkDetails.GroupName_4 = "";
                    break;
                case '5':
                    AppBllNetworkDetails.GroupName_5 = "";
                    break;
                case '6':
                    AppBllNetworkDetails.GroupName_6 = "";
                    break;
                case '7':
                    AppBllNetworkDetails.GroupName_7 = "";
                    break;
                case '8':
                    AppBllNetworkDetails.GroupName_8 = "";
                    break;
                case '9':
                    AppBllNetworkDetails.GroupName_9 = "";
                    break;
                case 'A':
                    AppBllNetworkDetails.GroupName_A = "";
                    break;
                case 'B':
                    AppBllNetworkDetails.GroupName_B = "";
                    break;
                case 'C':
                    AppBllNetworkDetails.GroupName_C = "";
                    break;
                case 'D':
                    AppBllNetworkDetails.GroupName_D = "";
                    break;
                case 'E':
                    AppBllNetworkDetails.GroupName_E = "";
                    break;
                case 'F':
                    AppBllNetworkDetails.GroupName_F = "";
                    break;
            }
        }

        /// <summary>
        /// Retrieve all lamp in group
        /// </summary>
        /// <param name="IdGroup"></param>
        /// <returns></returns>
        public List<LampDetails> GetLampsInGroup(char IdGroup)
        {
            List<LampDetails> ListDev = new List<LampDetails>();
            try
            {
                // Lamps whose IsLamp is false are left out, even when their drivers carry this
                // group id.
                foreach (LampDetails item in AppBllNetworkDetails.ListNwkLamps)
                {
                    if (item.IsLamp)
                    {
                        foreach (LampDriverDetails ldriv in item.ListLampDrivers)
                        {
                            // A driver matches when any of its four group ids starts with IdGroup,
                            // and the break adds the lamp once even when several drivers match. An
                            // empty group id string throws here, and the catch then returns the
                            // lamps found so far.
                            if (ldriv.BllFirstGroupId[0] == IdGroup || ldriv.BllSecondGroupId[0] == IdGroup || ldriv.BllThirdGroupId[0] == IdGroup || ldriv.BllFourthGroupId[0] == IdGroup)
                            {
                                ListDev.Add(item);
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return ListDev;
        }

        /// <summary>
        /// Retrieve group by id
        /// </summary>
        /// <param name="IdGroup"></param>
        /// <returns></returns>
        public Group GetGroup(char IdGroup)
        {
            // Works like GetLampsInGroup without the IsLamp filter, so any device assigned to the
            // group is included, wrapped in a Group whose Id is set but whose Name stays unset.
            // Any exception returns null rather than a partial group.
            try
            {
                Group Grp = new Group();
                Grp.Id = IdGroup;
                foreach (LampDetails item in AppBllNetworkDetails.ListNwkLamps)
                {
                    foreach (LampDriverDetails ldriv in item.ListLampDrivers)
                    {
                        if (ldriv.BllFirstGroupId[0] == IdGroup || ldriv.BllSecondGroupId[0] == IdGroup || ldriv.BllThirdGroupId[0] == IdGroup || ldriv.BllFourthGroupId[0] == IdGroup)
                        {
                            Grp.DevicesInGroup.Add(item);
                            break;
                        }
                    }
                }
                return Grp;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Retrieve all groups in network
        /// </summary>
        /// <returns></returns>
        public List<Group> GetAllGroup()
        {
            // Builds one Group per named slot 1 to 9, A to E, in that order, including groups
            // without lamps. Id comes from the name through GetGroupId and members from
            // App.CurrentConfiguration, so, as in GetGroupCount, the lamp lists describe the
            // current network. Any exception returns null rather than an empty list.
            try
            {
                Group Grp;
                List<Group> ListGrp = new List<Group>();

                if (AppBllNetworkDetails.GroupName_1 != "")
                {
                    Grp = new Group();
                    Grp.Name = AppBllNetworkDetails.GroupName_1;
                    Grp.Id = GetGroupId(Grp.Name);
                    Grp.DevicesInGroup = App.CurrentConfiguration.GetLampsInGroup(Grp.Id);
                    ListGrp.Add(Grp);
                }

                if (AppBllNetworkDetails.GroupName_2 != "")
                {
                    Grp = new Group();
                    Grp.Name = AppBllNetworkDetails.GroupName_2;
                    Grp.Id = GetGroupId(Grp.Name);
                    Grp.DevicesInGroup = App.CurrentConfiguration.GetLampsInGroup(Grp.Id);
                    ListGrp.Add(Grp);
                }

                if (AppBllNetworkDetails.GroupName_3 != "")
                {
                    Grp = new Group();
                    Grp.Name = AppBllNetworkDetails.GroupName_3;
                    Grp.Id = GetGroupId(Grp.Name);
                    Grp.DevicesInGroup = App.CurrentConfiguration.GetLampsInGroup(Grp.Id);
                    ListGrp.Add(Grp);
                }

                if (AppBllNetworkDetails.GroupName_4 != "")
                {
                    Grp = new Group();
                    Grp.Name = AppBllNetworkDetails.GroupName_4;
                    Grp.Id = GetGroupId(Grp.Name);
                    Grp.DevicesInGroup = App.CurrentConfiguration.GetLampsInGroup(Grp.Id);
                    ListGrp.Add(Grp);
                }

                if (AppBllNetworkDetails.GroupName_5 != "")
                {
                    Grp = new Group();
                    Grp.Name = AppBllNetworkDetails.GroupName_5;
                    Grp.Id = GetGroupId(Grp.Name);
                    Grp.DevicesInGroup = App.CurrentConfiguration.GetLampsInGroup(Grp.Id);
                    ListGrp.Add(Grp);
                }

                if (AppBllNetworkDetails.GroupName_6 != "")
                {
                    Grp = new Group();
                    Grp.Name = AppBllNetworkDetails.GroupName_6;
                    Grp.Id = GetGroupId(Grp.Name);
                    Grp.DevicesInGroup = App.CurrentConfiguration.GetLampsInGroup(Grp.Id);
                    ListGrp.Add(Grp);
                }

                if (AppBllNetworkDetails.GroupName_7 != "")
                {
                    Grp = new Group();
                    Grp.Name = AppBllNetworkDetails.GroupName_7;
                    Grp.Id = GetGroupId(Grp.Name);
                    Grp.DevicesInGroup = App.CurrentConfiguration.GetLampsInGroup(Grp.Id);
                    ListGrp.Add(Grp);
                }

                if (AppBllNetworkDetails.GroupName_8 != "")
                {
                    Grp = new Group();
                    Grp.Name = AppBllNetworkDetails.GroupName_8;
                    Grp.Id = GetGroupId(Grp.Name);
                    Grp.DevicesInGroup = App.CurrentConfiguration.GetLampsInGroup(Grp.Id);
                    ListGrp.Add(Grp);
                }

                if (AppBllNetworkDetails.GroupName_9 != "")
                {
                    Grp = new Group();
                    Grp.Name = AppBllNetworkDetails.GroupName_9;
                    Grp.Id = GetGroupId(Grp.Name);
                    Grp.DevicesInGroup = App.CurrentConfiguration.GetLampsInGroup(Grp.Id);
                    ListGrp.Add(Grp);
                }

                if (AppBllNetworkDetails.GroupName_A != "")
                {
                    Grp = new Group();
                    Grp.Name = AppBllNetworkDetails.GroupName_A;
                    Grp.Id = GetGroupId(Grp.Name);
                    Grp.DevicesInGroup = App.CurrentConfiguration.GetLampsInGroup(Grp.Id);
                    ListGrp.Add(Grp);
                }

                if (AppBllNetworkDetails.GroupName_B != "")
                {
                    Grp = new Group();
                    Grp.Name = AppBllNetworkDetails.GroupName_B;
                    Grp.Id = GetGroupId(Grp.Name);
                    Grp.DevicesInGroup = App.CurrentConfiguration.GetLampsInGroup(Grp.Id);
                    ListGrp.Add(Grp);
                }

                if (AppBllNetworkDetails.GroupName_C != "")
                {
                    Grp = new Group();
                    Grp.Name = AppBllNetworkDetails.GroupName_C;
                    Grp.Id = GetGroupId(Grp.Name);
                    Grp.DevicesInGroup = App.CurrentConfiguration.GetLampsInGroup(Grp.Id);
                    ListGrp.Add(Grp);
                }

                if (AppBllNetworkDetails.GroupName_D != "")
                {
                    Grp = new Group();
                    Grp.Name = AppBllNetworkDetails.GroupName_D;
                    Grp.Id = GetGroupId(Grp.Name);
                    Grp.DevicesInGroup = App.CurrentConfiguration.GetLampsInGroup(Grp.Id);
                    ListGrp.Add(Grp);
                }

                if (AppBllNetworkDetails.GroupName_E != "")
                {
                    Grp = new Group();
                    Grp.Name = AppBllNetworkDetails.GroupName_E;
                    Grp.Id = GetGroupId(Grp.Name);
                    Grp.DevicesInGroup = App.CurrentConfiguration.GetLampsInGroup(Grp.Id);
                    ListGrp.Add(Grp);
                }
                return ListGrp;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Retrieve all groups that are existed
        /// </summary>
        /// <returns></returns>
        public List<Group> GetAllExistedGroup()
        {
            // Same slots and order as GetAllGroup, but only Name and Id are filled, so it never
            // touches App.CurrentConfiguration and also works when no network is current. Any
            // exception returns null.
            try
            {
                List<Group> ListGrp = new List<Group>();
                Group Grp;

                if (AppBllNetworkDetails.GroupName_1 != "")
                {
                    Grp = new Group();
                    Grp.Name = AppBllNetworkDetails.GroupName_1;
                    Grp.Id = GetGroupId(Grp.Name);
                    ListGrp.Add(Grp);
                }

                if (AppBllNetworkDetails.GroupName_2 != "")
                {
                    Grp = new Group();
                    Grp.Name = AppBllNetworkDetails.GroupName_2;
                    Grp.Id = GetGroupId(Grp.Name);
                    ListGrp.Add(Grp);
                }

                if (AppBllNetworkDetails.GroupName_3 != "")
                {
                    Grp = new Group();
                    Grp.Name = AppBllNetworkDetails.GroupName_3;
                    Grp.Id = GetGroupId(Grp.Name);
                    ListGrp.Add(Grp);
                }

                if (AppBllNetworkDetails.GroupName_4 != "")
                {
                    Grp = new Group();
                    Grp.Name = AppBllNetworkDetails.GroupName_4;
                    Grp.Id = GetGroupId(Grp.Name);
                    ListGrp.Add(Grp);
                }

                if (AppBllNetworkDetails.GroupName_5 != "")
                {
                    Grp = new Group();
                    Grp.Name = AppBllNetworkDetails.GroupName_5;
                    Grp.Id = GetGroupId(Grp.Name);
                    ListGrp.Add(Grp);
                }

                if (AppBllNetworkDetails.GroupName_6 != "")
                {
                    Grp = new Group();
                    Grp.Name = AppBllNetworkDetails.GroupName_6;
                    Grp.Id = GetGroupId(Grp.Name);
                    ListGrp.Add(Grp);
                }

                if (AppBllNetworkDetails.GroupName_7 != "")
                {
                    Grp = new Group();
                    Grp.Name = AppBllNetworkDetails.GroupName_7;
                    Grp.Id = GetGroupId(Grp.Name);
                    ListGrp.Add(Grp);
                }

                if (AppBllNetworkDetails.GroupName_8 != "")
                {
                    Grp = new Group();
                    Grp.Name = AppBllNetworkDetails.GroupName_8;
                    Grp.Id = GetGroupId(Grp.Name);
                    ListGrp.Add(Grp);
                }

                if (AppBllNetworkDetails.GroupName_9 != "")
                {
                    Grp = new Group();
                    Grp.Name = AppBllNetworkDetails.GroupName_9;
                    Grp.Id = GetGroupId(Grp.Name);
                    ListGrp.Add(Grp);
                }

                if (AppBllNetworkDetails.GroupName_A != "")
                {
                    Grp = new Group();
                    Grp.Name = AppBllNetworkDetails.GroupName_A;
                    Grp.Id = GetGroupId(Grp.Name);
                    ListGrp.Add(Grp);
                }

                if (AppBllNetworkDetails.GroupName_B != "")
                {
                    Grp = new Group();
                    Grp.Name = AppBllNetworkDetails.GroupName_B;
                    Grp.Id = GetGroupId(Grp.Name);
                    ListGrp.Add(Grp);
                }

                if (AppBllNetworkDetails.GroupName_C != "")
                {
                    Grp = new Group();
                    Grp.Name = AppBllNetworkDetails.GroupName_C;
                    Grp.Id = GetGroupId(Grp.Name);
                    ListGrp.Add(Grp);
                }

                if (AppBllNetworkDetails.GroupName_D != "")
                {
                    Grp = new Group();
                    Grp.Name = AppBllNetworkDetails.GroupName_D;
                    Grp.Id = GetGroupId(Grp.Name);
                    ListGrp.Add(Grp);
                }

                if (AppBllNetworkDetails.GroupName_E != "")
                {
                    Grp = new Group();
                    Grp.Name = AppBllNetworkDetails.GroupName_E;
                    Grp.Id = GetGroupId(Grp.Name);
                    ListGrp.Add(Grp);
                }

                return ListGrp;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
