/*
 * Drives the app end to end through a scripted phone talking to a local cloud service from
 * CloudFixture, covering login, sign-up, password recovery, mode switches, news, network upload,
 * sharing and deletion. Each test builds a Phone whose settings point at the fixture's address,
 * walks the screens with text commands such as "tap", "type", "toggle", "pick" and "wait", and
 * asserts on the screen dump each command returns. Tests also read the app's static state
 * (App.CurrentUser, App.Settings, App.Networks) and the fixture's data folder to confirm what
 * reached the service. LoggedIn builds on NewPhone and Login, Upload on NewNetwork, and most tests
 * then move between pages with Menu. Every test uses its own account address, so accounts on the
 * shared service do not collide.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace Draderex.Tests
{
    /// <summary>
    /// Cloud account and sync: the account jobs against the replacement service.
    /// </summary>
    public class CloudTests : IClassFixture<CloudFixture>
    {
        /// <summary>
        /// The one fixture xUnit shares across this class's tests; Account, UserType, Mails and
        /// Soap seed or inspect the service, while Url and Data give its address and its data
        /// folder.
        /// </summary>
        readonly CloudFixture cloud;

        public CloudTests(CloudFixture cloud)
        {
            this.cloud = cloud;
        }

        /// <summary>A phone whose web-service address is the test's service.</summary>
        Phone NewPhone() => new Phone(home =>
        {
            // The callback gets the phone's home folder; the settings file written there sets only
            // WsAddress, the fixture's Url joined with ServicePath, as the app's web-service
            // address.
            Directory.CreateDirectory(Path.Combine(home, "ApplicationData"));
            File.WriteAllText(Path.Combine(home, "ApplicationData", GlobalSettings.SettingsFileName), "{\"WsAddress\":\"" + cloud.Url + CloudFixture.ServicePath + "\"}");
        });

        /// <summary>Logs in from the login page; the screen after the answer.</summary>
        static string Login(Phone phone, string mail, string password)
        {
            // Expects the login page to be showing; Do finds each element by the name given after
            // the verb.
            phone.Do("type txtUserName " + mail);
            phone.Do("type txtPwd " + password);
            phone.Do("tap BoxLogin");
            // The wait gives the login call time to answer; the dump it returns is what callers
            // assert on.
            return phone.Do("wait 2");
        }

        /// <summary>A phone logged in (remember me on) as a new account of the service, of the given type.</summary>
        Phone LoggedIn(string mail, string type = null)
        {
            // The account gets password "pw1"; the optional type is set before the phone logs in,
            // so the first login already sees it.
            cloud.Account(mail, "pw1");
            if (type != null)
                cloud.UserType(mail, type);
            var phone = NewPhone();
            // lblAdvanced passes the access-mode choice and opens the login page; swSavePwd is
            // switched on before logging in, which J1's restart depends on.
            phone.Do("tap lblAdvanced");
            phone.Do("wait 1");
            phone.Do("toggle swSavePwd");
            Login(phone, mail, "pw1");
            return phone;
        }

        /// <summary>Signs up from the login page (the access-mode page first when asked).</summary>
        static string SignUp(Phone phone, string mail, bool fromStart = true)
        {
            // Pass fromStart false when the phone is already on the login page, as in J4's second
            // sign-up.
            if (fromStart)
            {
                phone.Do("tap lblAdvanced");
                phone.Do("wait 1");
            }
            phone.Do("tap lblNewUser");
            phone.Do("wait 1");
            phone.Do("type txtEMail " + mail);
            // Both password entries get "pw1", the password that LoggedIn and the later logins
            // use.
            phone.Do("type passwordEntry pw1");
            phone.Do("type repeatpassword pw1");
            phone.Do("tap lblSignUp");
            return phone.Do("wait 2");
        }

        [Fact]
        public void J3_LoginRefusesWrongPasswordAndUnknownAccountThenLogsIn()
        {
            // Only the lower-case address exists on the service; the last login uses a capital
            // letter and a trailing space.
            cloud.Account("j3@example.com", "pw1");
            using (var phone = NewPhone())
            {
                phone.Do("tap lblAdvanced");
                phone.Do("wait 1");
                var wrong = Login(phone, "j3@example.com", "nope");
                // The expected text holds a backslash followed by n, because the dump shows the
                // label's line break escaped inside quotes.
                Assert.Contains("lblMessage \"Wrong user password.\\nWrong user name or password.\"", wrong);
                var retry = phone.Do("tap BoxOk");
                Assert.StartsWith("== SimpleLoginPage", retry);
                Assert.Contains("Label lblLogin \"Login\"\n", retry);

                Assert.Contains("The account does not exist.", Login(phone, "nobody@example.com", "pw1"));
                phone.Do("tap BoxOk");

                Assert.StartsWith("== NetworkList", Login(phone, "J3@example.com ", "pw1"));
                Assert.True(App.CurrentUser.IsLogged && App.CurrentUser.RemoteExists);
                Assert.Equal("j3@example.com", App.Settings.LoadCredentials("").Name);
            }
        }

        [Fact]
        public void J4_SignUpCreatesTheAccountOnceAndMailsTheValidation()
        {
            using (var phone = NewPhone())
            {
                Assert.Contains("Registration completed.", SignUp(phone, "j4@example.com"));
                // Mails lists the messages the service sent to an address; exactly one validation
                // mail is expected.
                Assert.Single(cloud.Mails("j4@example.com"));
                var login = phone.Do("tap BoxOk");
                Assert.StartsWith("== SimpleLoginPage", login);
                Assert.Contains("txtUserName [E-mail] = j4@example.com", login);

                // A second sign-up of the same address is refused, reported as the validation mail
                // not being received.
                Assert.Contains("could not receive the validation mail", SignUp(phone, "j4@example.com", false));
            }
        }

        [Fact]
        public void J6_ResendTheValidationMail()
        {
            using (var phone = NewPhone())
            {
                SignUp(phone, "j6@example.com");
                // Going back from the post-sign-up alert shows btnNewEmail; tapping it sends a
                // second mail, so the count moves from one to two.
                Assert.Contains("Button btnNewEmail \"Send the validation e-mail again\"", phone.Do("back"));
                phone.Do("tap btnNewEmail");
                Assert.Contains("The validation e-mail has been sent again.", phone.Do("wait 2"));
                Assert.Equal(2, cloud.Mails("j6@example.com").Length);
            }
        }

        [Fact]
        public void J7_RecoverAPassword()
        {
            cloud.Account("j7@example.com", "pw1");
            using (var phone = NewPhone())
            {
                phone.Do("tap lblAdvanced");
                phone.Do("wait 1");
                phone.Do("tap BoxLostPwd");
                phone.Do("wait 1");
                // An unknown address first: the service refuses it and the app reports that the
                // recovery mail could not be received.
                phone.Do("type txtmail nobody@example.com");
                phone.Do("tap lblExecRecovery");
                Assert.Contains("could not receive the recovery mail", phone.Do("wait 2"));
                phone.Do("tap BoxOk");

                phone.Do("type txtmail j7@example.com");
                phone.Do("tap lblExecRecovery");
                Assert.Contains("instructions to recover the password", phone.Do("wait 2"));
                Assert.StartsWith("== SimpleLoginPage", phone.Do("tap BoxOk"));
                // The new password follows "New password: " in the single recovery mail; the group
                // takes the run of non-space characters, e.g. "New password: ab12" gives "ab12",
                // which must then log in.
                var password = System.Text.RegularExpressions.Regex.Match(cloud.Mails("j7@example.com").Single(), "New password: (\\S+)").Groups[1].Value;
                Assert.StartsWith("== NetworkList", Login(phone, "j7@example.com", password));
            }
        }

        [Fact]
        public void J1_StartChecksTheStoredUserOnTheCloud()
        {
            using (var phone = LoggedIn("j1@example.com"))
            {
                // Calling PasswordRecovery on the service directly resets the password, so the
                // "pw1" the phone stored no longer matches.
                cloud.Soap("PasswordRecovery", "<userName>j1@example.com</userName>");
                // On restart the app checks the stored user with the service and shows the
                // wrong-password alert; dismissing it leaves the stored address in the login
                // field.
                phone.Restart();
                var screen = phone.Do("wait 2");
                Assert.StartsWith("== AlertPopup", screen);
                Assert.Contains("Wrong user password.", screen);
                Assert.Contains("txtUserName [E-mail] = j1@example.com", phone.Do("tap BoxOk"));
            }
        }

        /// <summary>A new cloud network of the user, stored on the phone only.</summary>
        static NetworkInfo NewNetwork()
        {
            // The network is owned by the user and cloud-enabled, but is only added to
            // App.Networks and saved on the phone.
            var network = new NetworkInfo { IDNetwork = Guid.NewGuid().ToString(), NetworkName = "Home", CloudEnabled = true, PermissionType = NetworkInfo.Typeusr.Owner };
            App.Networks.Add(network);
            // The configuration string is rebuilt before saving, so the compressed file holds the
            // current fields; Wait blocks until the file is written.
            network.UpdateConfigurationString();
            App.Settings.SaveCompressionConfigurationFile(network.IDNetwork, network.ConfigurationString).Wait();
            return network;
        }

        /// <summary>A new network of the user, changed, so uploaded to the cloud.</summary>
        static NetworkInfo Upload(Phone phone)
        {
            var network = NewNetwork();
            // Flags the new network's change; the wait gives the upload time to finish, after
            // which J17 expects RequestUpdate cleared.
            App.Settings.CheckIfRefreshcloud(network.IDNetwork);
            phone.Do("wait 2");
            return network;
        }

        /// <summary>How many users the cloud shares the network with.</summary>
        int Shares(string idNetwork) =>
            System.Text.Json.JsonDocument.Parse(File.ReadAllText(Path.Combine(cloud.Data, "cloud.json"))).RootElement.GetProperty("Networks")
                .EnumerateArray().Single(n => n.GetProperty("IDNetwork").GetString() == idNetwork).GetProperty("Users").GetArrayLength();

        /// <summary>
        /// Opens the side menu, taps the entry by its visible text and returns the screen of the
        /// page it opens.
        /// </summary>
        static string Menu(Phone phone, string entry)
        {
            phone.Do("tap imgHamburger");
            phone.Do("tap " + entry);
            return phone.Do("wait 2");
        }

        /// <summary>At its first login the menu and pages follow the type the cloud gives the account.</summary>
        [Fact]
        public void TheFirstLoginBuildsTheMenuOfTheAccountsType()
        {
            using (var phone = LoggedIn("premium@example.com", "Premium"))
            {
                // A Premium account's Networks list shows imgAdd and the menu reaches the network
                // profile; a Master account, on a second phone built after the first is disposed,
                // reaches the forced-reset page.
                Assert.Contains("Image imgAdd", Menu(phone, "Networks list"));
                Assert.StartsWith("== ProfileNetwork", Menu(phone, "Network profile"));
            }
            using (var phone = LoggedIn("master@example.com", "Master"))
                Assert.StartsWith("== ForcedResetScanListPage", Menu(phone, "Forced reset"));
        }

        [Fact]
        public void J9_LogOutForgetsTheUser()
        {
            using (var phone = LoggedIn("j9@example.com"))
            {
                // lblLogOff on the login/logout page forgets the user: the e-mail field comes back
                // empty and the stored credentials report UserUnknown.
                Menu(phone, "Login / logout");
                phone.Do("tap lblLogOff");
                var login = phone.Do("wait 1");
                Assert.StartsWith("== SimpleLoginPage", login);
                Assert.Contains("txtUserName [E-mail] = \n", login);
                Assert.True(App.Settings.LoadCredentials("").UserUnknown);
            }
        }

        [Fact]
        public void J11_CloudUserSwitchesToBasic()
        {
            using (var phone = LoggedIn("j11@example.com"))
            {
                // For a cloud user, lblLogOff on the Basic mode page leads back to the access-mode
                // choice.
                Assert.StartsWith("== SwitchToBasicModePage", Menu(phone, "Basic mode"));
                phone.Do("tap lblLogOff");
                Assert.StartsWith("== SelectionAccessModePage", phone.Do("wait 1"));
            }
        }

        [Fact]
        public void J12_ProfileShowsTheCloudAccount()
        {
            using (var phone = LoggedIn("j12@example.com"))
            {
                Assert.Contains("Label lblMail \"j12@example.com\"", Menu(phone, "Account"));
                // cloud.json holds the IDAccount the app keeps for the current user, so both sides
                // agree on the account.
                Assert.Contains("\"IDAccount\": \"" + App.CurrentUser.IDAccount + "\"", File.ReadAllText(Path.Combine(cloud.Data, "cloud.json")));
            }
        }

        [Fact]
        public void J14_J15_J16_SubscribeAChannelAndReadItsNews()
        {
            using (var phone = LoggedIn("j14@example.com"))
            {
                // A new account's news list has one channel; subscribing to "Lighting tips" from
                // imgSetting and going back makes it two.
                var news = Menu(phone, "Latest news");
                Assert.Contains("ListView lstNews (1 items)", news);
                Assert.Contains("Label \"Draderex news\"", news);

                phone.Do("tap imgSetting");
                Assert.Contains("Lighting tips", phone.Do("wait 2"));
                phone.Do("tap Lighting tips");
                phone.Do("tap imgPrevious");
                news = phone.Do("wait 2");
                Assert.Contains("ListView lstNews (2 items)", news);
                Assert.Contains("Label \"Lighting tips\"", news);

                // Picking the first item pushes a NewsPage modally; its htmlnews WebView then
                // holds the article HTML.
                phone.Do("pick lstNews 0");
                var article = (NewsPage)App.Current.MainPage.Navigation.ModalStack.Last();
                phone.Do("wait 2");
                Assert.Contains("Welcome to Draderex", ((Xamarin.Forms.HtmlWebViewSource)((Xamarin.Forms.WebView)article.FindByName("htmlnews")).Source).Html);
            }
        }

        [Fact]
        public void J17_UploadANetworkShareItAndWithdrawIt()
        {
            cloud.Account("j17friend@example.com", "pw1");
            using (var phone = LoggedIn("j17@example.com"))
            {
                // Once the service has the network, RequestUpdate is false and the service keeps
                // it as networks/IDNetwork.xml.
                var network = Upload(phone);
                Assert.False(network.RequestUpdate);
                Assert.True(File.Exists(Path.Combine(cloud.Data, "networks", network.IDNetwork + ".xml")));

                // The page is pushed on the main thread, where Xamarin.Forms navigation has to
                // run.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() => App.MasterDetailPage.Detail.Navigation.PushAsync(new ListUsers(network)));
                phone.Do("wait 1");
                phone.Do("tap btnAddUser");
                phone.Do("type txtInputEntry j17friend@example.com");
                phone.Do("tap BoxImgOk");
                // Picking the first user mode gives the friend the Administrator permission, which
                // cloud.json records; Shares then counts one user.
                phone.Do("pick listViewUserMode 0");
                Assert.Contains("j17friend@example.com", phone.Do("wait 2"));
                Assert.Contains("\"Permission\": \"Administrator\"", File.ReadAllText(Path.Combine(cloud.Data, "cloud.json")));
                Assert.Equal(1, Shares(network.IDNetwork));

                // BoxDelete then BoxAccept withdraws the share, and the service's user count for
                // the network drops to zero.
                phone.Do("tap BoxDelete");
                phone.Do("tap BoxAccept");
                Assert.DoesNotContain("j17friend@example.com", phone.Do("wait 2"));
                Assert.Equal(0, Shares(network.IDNetwork));
            }
        }

        [Fact]
        public void J21_WalkthroughStepsAndSkips()
        {
            using (var phone = LoggedIn("j21@example.com"))
            {
                // boxNext moves past the Welcome step and boxSkip closes the walkthrough, leaving
                // no modal pages.
                Assert.Contains("HeaderLabel \"Welcome\"", Menu(phone, "Walkthrough"));
                phone.Do("tap boxNext");
                Assert.DoesNotContain("HeaderLabel \"Welcome\"", phone.Do("wait 1"));
                phone.Do("tap boxSkip");
                phone.Do("wait 1");
                Assert.Empty(App.Current.MainPage.Navigation.ModalStack);
            }
        }

        [Fact]
        public void NetworksOfTheUserAreDownloadedOnLogin()
        {
            // The first phone uploads a network and is disposed; a fresh phone logging in as the
            // same account must download it, with Owner permission and a per-account networks file
            // in its home.
            string id;
            using (var phone = LoggedIn("net@example.com"))
                id = Upload(phone).IDNetwork;
            using (var phone = NewPhone())
            {
                phone.Do("tap lblAdvanced");
                phone.Do("wait 1");
                Assert.Contains("ListView listNetwork (1 items)", Login(phone, "net@example.com", "pw1"));
                Assert.Equal(NetworkInfo.Typeusr.Owner, App.Networks.GetNetworkInfo(id).PermissionType);
                Assert.Contains(id, File.ReadAllText(Path.Combine(phone.Home, "ApplicationData", "networks_net@example.com.json")));
            }
        }

        /// <summary>
        /// Reads the address of the named WebView on the top modal page.
        /// </summary>
        static string WebAddress(string view) =>
            ((Xamarin.Forms.UrlWebViewSource)((Xamarin.Forms.WebView)App.Current.MainPage.Navigation.ModalStack.Last().FindByName(view)).Source).Url;

        [Fact]
        public void J5_PrivacyFromTheProfile()
        {
            using (var phone = LoggedIn("j5@example.com"))
            {
                Menu(phone, "Account");
                phone.Do("tap lblPrivacy");
                Assert.StartsWith("== Privacy", phone.Do("wait 1"));
                Assert.Equal(App.Settings.LinkPrivacy, WebAddress("vwprivacy"));
                phone.Do("tap imgCancel");
                Assert.StartsWith("== AccountProfilePage", phone.Do("wait 1"));
            }
        }

        [Fact]
        public void J13_CustomerServiceLinks()
        {
            using (var phone = LoggedIn("j13@example.com"))
            {
                Menu(phone, "Customer service");
                phone.Do("tap lblSecondLink");
                Assert.StartsWith("== ContactsViewPage", phone.Do("wait 1"));
                Assert.Equal("http://www.secondlink.example/", WebAddress("vwprivacy"));
                phone.Do("tap imgCancel");
                Assert.StartsWith("== ContactsPage", phone.Do("wait 1"));
            }
        }

        [Fact]
        public void J22_CloudUpdateUploadsTheCurrentNetwork()
        {
            using (var phone = LoggedIn("j22@example.com"))
            {
                var network = NewNetwork();
                // Makes the new local network the current one, so btnUpdate on the Cloud update
                // page has a network to send; the service has no file for it until the tap.
                App.Settings.SetCurrentConfiguration(network.IDNetwork, true, "");
                Menu(phone, "Cloud update");
                Assert.False(File.Exists(Path.Combine(cloud.Data, "networks", network.IDNetwork + ".xml")));
                phone.Do("tap btnUpdate");
                phone.Do("wait 2");
                Assert.True(File.Exists(Path.Combine(cloud.Data, "networks", network.IDNetwork + ".xml")));
            }
        }

        [Fact]
        public void J10_BasicUserSwitchesToAdvancedAndImportsItsNetworks()
        {
            cloud.Account("import@example.com", "pw1");
            using (var phone = NewPhone())
            {
                // In basic mode a network named "Home" is created and confirmed; its ID, taken
                // from App.CurrentConfiguration, is kept to check the import later.
                phone.Run("tap lblBasic", "wait 1", "type txtInputEntry Home", "tap BoxImgOk", "wait 1", "tap BoxImgOk", "wait 1");
                string id = App.CurrentConfiguration.IDNetwork;
                Assert.StartsWith("== SwitchToAdvancedModePage", Menu(phone, "Advanced mode"));
                phone.Do("tap lblLogOff");
                Assert.StartsWith("== SimpleLoginPage", phone.Do("wait 1"));
                Assert.True(App.Settings.LoadCredentials("").UserUnknown);
                Login(phone, "import@example.com", "pw1");
                // The account type is set to Premium in the app and isUserChanged is flagged, so
                // the Networks list offers imgAdd, whose "Import from local user" uploads the
                // basic user's network.
                App.CurrentUser.Usertype = AppUser.Typeusr.Premium;
                App.Settings.isUserChanged = true;
                Menu(phone, "Networks list");
                phone.Do("tap imgAdd");
                phone.Do("tap Import from local user");
                var list = phone.Do("wait 2");
                Assert.Contains("ListView listNetwork (1 items)", list);
                Assert.True(File.Exists(Path.Combine(cloud.Data, "networks", id + ".xml")));
            }
        }

        [Fact]
        public void J18_DeletingACloudNetworkAsksThePassword()
        {
            using (var phone = LoggedIn("j18@example.com"))
            {
                var network = Upload(phone);
                Menu(phone, "Networks list");
                // The delete runs twice: "nope" keeps the network and "pw1" removes it, so only
                // the second answer contains "Network deleted", and the service file is gone
                // afterwards.
                foreach (var password in new[] { "nope", "pw1" })
                {
                    phone.Do("tap BoxDelete");
                    phone.Do("tap BoxAccept");
                    phone.Do("type txtPasswordEntry " + password);
                    phone.Do("tap BoxImgOk");
                    Assert.Equal(password == "pw1", phone.Do("wait 2").Contains("Network deleted"));
                    phone.Do("tap BoxOk");
                }
                Assert.False(File.Exists(Path.Combine(cloud.Data, "networks", network.IDNetwork + ".xml")));
            }
        }

        [Fact]
        public void AnAccountRefusedBeforeItsValidationLogsInAfter()
        {
            using (var phone = NewPhone())
            {
                SignUp(phone, "valid@example.com");
                phone.Do("tap BoxOk");
                // Before validation the login is refused; the link is the first http run in the
                // single mail, and fetching it validates the account so the same login then
                // succeeds.
                Assert.Contains("Wrong user name or password.", Login(phone, "valid@example.com", "pw1"));
                phone.Do("tap BoxOk");
                var link = System.Text.RegularExpressions.Regex.Match(cloud.Mails("valid@example.com").Single(), "http\\S+").Value;
                new HttpClient().GetStringAsync(link).Wait();
                Assert.StartsWith("== NetworkList", Login(phone, "valid@example.com", "pw1"));
            }
        }

        [Fact]
        public void J20_APasswordChangedElsewhereSendsTheUserBackToTheLogin()
        {
            using (var phone = LoggedIn("j20@example.com"))
            {
                // The password is reset on the service before the upload, so the upload is
                // refused, the app logs the user out back to the login page, and no network file
                // reaches the service.
                cloud.Soap("PasswordRecovery", "<userName>j20@example.com</userName>");
                var network = Upload(phone);
                Assert.StartsWith("== SimpleLoginPage", phone.Screen);
                Assert.False(App.CurrentUser.IsLogged);
                Assert.False(File.Exists(Path.Combine(cloud.Data, "networks", network.IDNetwork + ".xml")));
            }
        }
    }
}
