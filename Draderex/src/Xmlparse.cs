/*
 * Converts between the cloud's XML text and the app's network model. Two string helpers escape and
 * unescape the ampersand and less-than characters, and each returns its input when an exception
 * occurs. ReadXmlResults streams a cloud XML document with an XmlReader and copies element text
 * into a NetworkInfo. The network gets its name, keys and group names; each lamp element becomes a
 * LampDetails, which holds LampDriverDetails with scene, power-on and EnOcean entries. Parsing
 * depends on element order: a lamp or driver object is created when its opening element is seen,
 * and the elements after it write into whichever object is current, so children must follow their
 * parent's opening tag. Some values are also copied into App.Settings, and icons are looked up
 * through App.BrandIcons and App.BrandDevices.
 */
using System;
using System.IO;
using System.Xml;

namespace Draderex
{
    /// <summary>
    /// Holds no fields. Each method works only on its arguments and on the shared App members, so
    /// calls do not depend on earlier calls made on the same instance.
    /// </summary>
    public class XmlParse
    {
        //############ Site and Cloud Xml Communications ############
        public string CorrectXmlOnCreate(string XmlWithSpecialChars)
        {
            // The try guards only the two Replace calls. On an exception the caller gets back
            // whatever value the parameter holds at that moment.
            try
            {
                // The ampersand must be escaped before the angle bracket. Otherwise the "&" in the
                // new "&lt;" would be escaped again, giving "&amp;lt;". Only these two characters
                // are escaped; ">" and quotes pass through unchanged.
                XmlWithSpecialChars = XmlWithSpecialChars.Replace("&", "&amp;");
                XmlWithSpecialChars = XmlWithSpecialChars.Replace("<", "&lt;");
                // Reassigning the parameter does not change the caller's variable, because strings
                // are immutable and the parameter is passed by value. The caller sees the escaped
                // text only through this return value.
                return XmlWithSpecialChars;
            }
            catch(Exception)
            {
                // Reached for null input, where the first Replace throws, so null is returned
                // instead of an escaped string.
                return XmlWithSpecialChars;
            }
        }
        /// <summary>
        /// Replaces the entity forms "&amp;amp;" and "&amp;lt;" with "&amp;" and "&lt;", in that
        /// order. For example, "x &amp;lt; y &amp;amp;&amp;amp; z" becomes "x &lt; y &amp;&amp; z".
        /// Other entities such as "&amp;gt;" or "&amp;quot;" are left as they are. Text taken from
        /// XmlReader.Value already has its entities decoded by the reader, so passing such text
        /// here decodes it a second time.
        /// </summary>
        public string CorrectXmlOnLoad(string XmlWithSpecialChars)
        {
            try
            {
                XmlWithSpecialChars = XmlWithSpecialChars.Replace("&amp;", "&");
                XmlWithSpecialChars = XmlWithSpecialChars.Replace("&lt;", "<");
                return XmlWithSpecialChars;
            }
            catch(Exception)
            {
                // Null input lands here, because Replace on a null string throws; the method then
                // returns null.
                return XmlWithSpecialChars;
            }
        }

        #region Network - NetworkLoad Section

        ///<summary>
        /// It reads the cloud result and stores it in the local application.
        ///</summary>
        public bool ReadXmlResults(string strXml, NetworkInfo curnetwork)
        {
            // Any exception ends the parse with false. Causes include malformed XML, a namespace
            // prefix that is not declared (the default reader settings check prefixes), a
            // non-numeric lamp icon, or a failing catalog lookup. Nothing is rolled back, so after
            // a false result the network keeps every field and lamp written before the failure.
            try
            {
                // NetworkId counts cloud:lamp elements. lampdrivernumber counts cloud:lampdriver
                // elements within the current lamp and restarts at zero for each lamp.
                int NetworkId = 0;
                int lampdrivernumber = 0;
                // These placeholder objects give elements that arrive before the first cloud:lamp
                // or cloud:lampdriver something to write into. Such values reach the lamp list
                // only if a lampid or commandtype element follows.
                LampDetails curlamp = new LampDetails();
                LampDriverDetails curdriver = new LampDriverDetails();
                NetworkId = 0; lampdrivernumber = 0;
                // The lamp list is cleared before the input is checked, so an empty input still
                // leaves the network with no lamps, and the method then returns true. Other fields
                // such as the name, keys and group names are not reset; each keeps its previous
                // value unless the new XML supplies one.
                curnetwork.AppBllNetworkDetails.ListNwkLamps.Clear();

                // Only null, "" and a single space are screened out here. Any other blank string,
                // such as two spaces or a newline, goes to the reader. The reader finds no root
                // element and throws, and the method returns false.
                if (strXml != null && strXml != "" && strXml != " ")
                {
                    //Get the Variables from the XML file.
                    using (XmlReader reader = XmlReader.Create(new StringReader(strXml)))
                    {
                        // Each Read advances one node. For value elements, the case body calls
                        // Read once more to step onto the text node. The loop then resumes after
                        // the text, and its next Read reaches the end tag, which IsStartElement
                        // rejects.
                        while (reader.Read())
                        {
                            // IsStartElement first calls MoveToContent, which skips whitespace,
                            // comments and processing instructions. It returns true for both an
                            // element with content and a self-closing element. End tags and text
                            // nodes fall through without any action.
                            if (reader.IsStartElement())
                            {
                                // reader.Name is the qualified name including its prefix, so
                                // matching depends on the exact prefixes "cloud:" and "bll:"
                                // written in the document, not on namespace URIs. An element with
                                // the same local name under another prefix goes to default and is
                                // ignored. The comparison is case-sensitive.
                                switch (reader.Name)
                                {
                                    case "root":
                                        // The version is read from the root start element's
                                        // attributes. If the attribute is absent, the indexer
                                        // yields null, and that null replaces any earlier
                                        // BllVersion.
                                        curnetwork.AppBllNetworkDetails.BllVersion = reader["version"];
                                        break;
                                    // Each simple case follows the same pattern: Read steps to the
                                    // child node, and its trimmed Value is stored. For a
                                    // networkname element whose text is " MyNet ", the stored name
                                    // is "MyNet". If the element has no text, the next node is the
                                    // end tag, whose Value is "", so an empty string is stored.
                                    case "cloud:networkname":
                                        if (reader.Read())
                                        {
                                            // Trim removes leading and trailing whitespace,
                                            // including newlines around the text, before the value
                                            // is stored.
                                            curnetwork.AppBllNetworkDetails.NwkName = reader.Value.Trim();
                                        }
                                        break;
                                    // The sixteen network keys map one-to-one from bllkey1 through
                                    // bllkey16 to BllKey_1 through BllKey_16. They are kept as
                                    // trimmed strings, with no format or length check here.
                                    case "bll:bllkey1":
                                        if (reader.Read())
                                        {
                                            curnetwork.AppBllNetworkDetails.BllKey_1 = reader.Value.Trim();
                                        }
                                        break;
                                    case "bll:bllkey2":
                                        if (reader.Read())
                                        {
                                            curnetwork.AppBllNetworkDetails.BllKey_2 = reader.Value.Trim();
                                        }
                                        break;
                                    case "bll:bllkey3":
                                        if (reader.Read())
                                        {
                                            curnetwork.AppBllNetworkDetails.BllKey_3 = reader.Value.Trim();
                                        }
                                        break;
                                    case "bll:bllkey4":
                                        if (reader.Read())
                                        {
                                            curnetwork.AppBllNetworkDetails.BllKey_4 = reader.Value.Trim();
                                        }
                                        break;
                                    case "bll:bllkey5":
                                        if (reader.Read())
                                        {
                                            curnetwork.AppBllNetworkDetails.BllKey_5 = reader.Value.Trim();
                                        }
                                        break;
                                    case "bll:bllkey6":
                                        if (reader.Read())
                                        {
                                            curnetwork.AppBllNetworkDetails.BllKey_6 = reader.Value.Trim();
                                        }
                                        break;
                                    case "bll:bllkey7":
                                        if (reader.Read())
                                        {
                                            curnetwork.AppBllNetworkDetails.BllKey_7 = reader.Value.Trim();
                                        }
                                        break;
                                    case "bll:bllkey8":
                                        if (reader.Read())
                                        {
                                            curnetwork.AppBllNetworkDetails.BllKey_8 = reader.Value.Trim();
                                        }
                                        break;
                                    case "bll:bllkey9":
                                        if (reader.Read())
                                        {
                                            curnetwork.AppBllNetworkDetails.BllKey_9 = reader.Value.Trim();
                                        }
                                        break;
                                    case "bll:bllkey10":
                                        if (reader.Read())
                                        {
                                            curnetwork.AppBllNetworkDetails.BllKey_10 = reader.Value.Trim();
                                        }
                                        break;
                                    case "bll:bllkey11":
                                        if (reader.Read())
                                        {
                                            curnetwork.AppBllNetworkDetails.BllKey_11 = reader.Value.Trim();
                                        }
                                        break;
                                    case "bll:bllkey12":
                                        if (reader.Read())
                                        {
                                            curnetwork.AppBllNetworkDetails.BllKey_12 = reader.Value.Trim();
                                        }
                                        break;
                                    case "bll:bllkey13":
                                        if (reader.Read())
                                        {
                                            curnetwork.AppBllNetworkDetails.BllKey_13 = reader.Value.Trim();
                                        }
                                        break;
                                    case "bll:bllkey14":
                                        if (reader.Read())
                                        {
                                            curnetwork.AppBllNetworkDetails.BllKey_14 = reader.Value.Trim();
                                        }
                                        break;
                                    case "bll:bllkey15":
                                        if (reader.Read())
                                        {
                                            curnetwork.AppBllNetworkDetails.BllKey_15 = reader.Value.Trim();
                                        }
                                        break;
                                    case "bll:bllkey16":
                                        if (reader.Read())
                                        {
                                            curnetwork.AppBllNetworkDetails.BllKey_16 = reader.Value.Trim();
                                        }
                                        break;
                                    // Group name suffixes run 0 to 9 and then a to f, sixteen
                                    // names in all. Each is stored in the property with the
                                    // matching upper-case suffix, so groupnamea goes to
                                    // GroupName_A. A group name missing from the XML keeps its
                                    // previous value.
                                    case "cloud:groupname0":
                                        if (reader.Read())
                                        {
                                            curnetwork.AppBllNetworkDetails.GroupName_0 = reader.Value.Trim();
                                        }
                                        break;
                                    case "cloud:groupname1":
                                        if (reader.Read())
                                        {
                                            curnetwork.AppBllNetworkDetails.GroupName_1 = reader.Value.Trim();
                                        }
                                        break;
                                    case "cloud:groupname2":
                                        if (reader.Read())
                                        {
                                            curnetwork.AppBllNetworkDetails.GroupName_2 = reader.Value.Trim();
                                        }
                                        break;
                                    case "cloud:groupname3":
                                        if (reader.Read())
                                        {
                                            curnetwork.AppBllNetworkDetails.GroupName_3 = reader.Value.Trim();
                                        }
                                        break;
                                    case "cloud:groupname4":
                                        if (reader.Read())
                                        {
                                            curnetwork.AppBllNetworkDetails.GroupName_4 = reader.Value.Trim();
                                        }
                                        break;
                                    case "cloud:groupname5":
                                        if (reader.Read())
                                        {
                                            curnetwork.AppBllNetworkDetails.GroupName_5 = reader.Value.Trim();
                                        }
                                        break;
                                    case "cloud:groupname6":
                                        if (reader.Read())
                                        {
                                            curnetwork.AppBllNetworkDetails.GroupName_6 = reader.Value.Trim();
                                        }
                                        break;
                                    case "cloud:groupname7":
                                        if (reader.Read())
                                        {
                                            curnetwork.AppBllNetworkDetails.GroupName_7 = reader.Value.Trim();
                                        }
                                        break;
                                    case "cloud:groupname8":
                                        if (reader.Read())
                                        {
                                            curnetwork.AppBllNetworkDetails.GroupName_8 = reader.Value.Trim();
                                        }
                                        break;
                                    case "cloud:groupname9":
                                        if (reader.Read())
                                        {
                                            curnetwork.AppBllNetworkDetails.GroupName_9 = reader.Value.Trim();
                                        }
                                        break;
                                    case "cloud:groupnamea":
                                        if (reader.Read())
                                        {
                                            curnetwork.AppBllNetworkDetails.GroupName_A = reader.Value.Trim();
                                        }
                                        break;
                                    case "cloud:groupnameb":
                                        if (reader.Read())
                                        {
                                            curnetwork.AppBllNetworkDetails.GroupName_B = reader.Value.Trim();
                                        }
                                        break;
                                    case "cloud:groupnamec":
                                        if (reader.Read())
                                        {
                                            curnetwork.AppBllNetworkDetails.GroupName_C = reader.Value.Trim();
                                        }
                                        break;
                                    case "cloud:groupnamed":
                                        if (reader.Read())
                                        {
                                            curnetwork.AppBllNetworkDetails.GroupName_D = reader.Value.Trim();
                                        }
                                        break;
                                    case "cloud:groupnamee":
                                        if (reader.Read())
                                        {
                                            curnetwork.AppBllNetworkDetails.GroupName_E = reader.Value.Trim();
                                        }
                                        break;
                                    case "cloud:groupnamef":
                                        if (reader.Read())
                                        {
                                            curnetwork.AppBllNetworkDetails.GroupName_F = reader.Value.Trim();
                                        }
                                        break;
                                    // The broadcast flag is stored as text, not parsed, so
                                    // whatever string the cloud sends, such as "true" or "1", is
                                    // kept as it is.
                                    case "cloud:usebroadcast":
                                        if (reader.Read())
                                        {
                                            curnetwork.AppBllNetworkDetails.UseCmdBroadcast = reader.Value.Trim();
                                        }
                                        break;
                                    // bool.TryParse accepts "true" or "false" in any letter case
                                    // after trimming. For any other text, such as "1" or "yes",
                                    // parsing fails and IsAlexaConfigured keeps its previous value
                                    // rather than becoming false.
                                    case "cloud:alexa":
                                        bool alexatemp = false;
                                        if (reader.Read())
                                        {
                                            if (bool.TryParse(reader.Value.Trim(), out alexatemp))
                                            {
                                                curnetwork.IsAlexaConfigured = alexatemp;
                                            }
                                        }
                                        break;
                                    // Starts a new lamp; every lamp-level element that follows
                                    // writes into it until the next cloud:lamp. The driver object
                                    // is not replaced here. Driver elements that come after this
                                    // tag but before this lamp's first cloud:lampdriver therefore
                                    // still write into the previous driver object.
                                    case "cloud:lamp":
                                        curlamp = new LampDetails();
                                        // NetworkId grows by one per lamp element, so it is 3
                                        // while the third lamp is read. lampdrivernumber restarts
                                        // so that it counts drivers within this lamp only.
                                        NetworkId++;
                                        lampdrivernumber = 0;
                                        break;
                                    // Besides the name, this sets the lamp's display fields to
                                    // fixed starting values. The title equals the name; body,
                                    // avatar, background image and icon are empty; badge is zero;
                                    // the background colour string "#33FFFFFF" is set and shown;
                                    // and the lamp is not a notification. Because Icon and
                                    // BackgroundImage are cleared here, lampname must come before
                                    // lampicon and bllsname, or the icon they choose is erased.
                                    case "cloud:lampname":
                                        if (reader.Read())
                                        {
                                            curlamp.LampName = reader.Value.Trim();
                                            curlamp.Title = curlamp.LampName;
                                            curlamp.Body = "";
                                            curlamp.Avatar = "";
                                            curlamp.BackgroundColor = "#33FFFFFF";
                                            curlamp.ShowBackgroundColor = true;
                                            curlamp.IsNotification = false;
                                            curlamp.BackgroundImage = "";
                                            curlamp.Icon = "";
                                            curlamp.Badge = 0;
                                        }
                                        break;
                                    case "cloud:lampmasteruserid":
                                        if (reader.Read())
                                        {
                                            curlamp.IdLampMasterUser = reader.Value.Trim();
                                        }
                                        break;
                                    // The lamp is added to ListNwkLamps at this point, not at
                                    // cloud:lamp. A lamp without a lampid element is never added,
                                    // and a lamp with two lampid elements is added twice. Later
                                    // elements of the same lamp still write into curlamp after it
                                    // has been added.
                                    case "cloud:lampid":
                                        if (reader.Read())
                                        {
                                            curlamp.IdLamp = reader.Value.Trim();
                                            curnetwork.AppBllNetworkDetails.ListNwkLamps.Add(curlamp);
                                        }
                                        break;
                                    // A trimmed value of "0" skips the lookup, which leaves the
                                    // icon for bllsname to fill from the device catalog. Any other
                                    // value goes through Convert.ToInt16. Text that is not a whole
                                    // number, or a number outside -32768 to 32767, throws, and the
                                    // whole parse returns false.
                                    case "cloud:lampicon":
                                        if (reader.Read() && (reader.Value.Trim() != "0"))
                                        {
                                            // The same number is looked up in two catalogs: for
                                            // "12", GetIconFromCatalog(12) gives the list icon and
                                            // GetDashboardIconFromCatalog(12) gives the dashboard
                                            // background image. A non-zero lampicon always
                                            // overwrites, so it takes priority over any icon set
                                            // earlier from bllsname.
                                            curlamp.Icon = App.BrandIcons.GetIconFromCatalog(Convert.ToInt16(reader.Value));
                                            curlamp.BackgroundImage = App.BrandIcons.GetDashboardIconFromCatalog(Convert.ToInt16(reader.Value));
                                        }
                                        break;
                                    // Starts a new driver for the current lamp. As with lamps, the
                                    // driver is attached to the lamp only later, at
                                    // bll:bllcommandtype.
                                    case "cloud:lampdriver":
                                        curdriver = new LampDriverDetails();
                                        // For a lamp with two drivers, lampdrivernumber is 1 while
                                        // the first driver's elements are read and 2 for the
                                        // second.
                                        lampdrivernumber += 1;
                                        break;
                                    // The company, model, type, firmware version, mesh version,
                                    // unit id and hardware password are stored as trimmed strings
                                    // on the current driver, with no checks.
                                    case "bll:bllcompanyname":
                                        if (reader.Read())
                                        {
                                            curdriver.BllCompanyName = reader.Value.Trim();
                                        }
                                        break;
                                    case "bll:blldevicemodel":
                                        if (reader.Read())
                                        {
                                            curdriver.BllDeviceModel = reader.Value.Trim();
                                        }
                                        break;
                                    case "bll:blldevicetype":
                                        if (reader.Read())
                                        {
                                            curdriver.BllDeviceType = reader.Value.Trim();
                                        }
                                        break;
                                    case "bll:bllfirmwareversion":
                                        if (reader.Read())
                                        {
                                            curdriver.BllFwVersion = reader.Value.Trim();
                                        }
                                        break;
                                    case "bll:bllmeshversion":
                                        if (reader.Read())
                                        {
                                            curdriver.BllMeshVersion = reader.Value.Trim();
                                        }
                                        break;
                                    case "bll:bllunitid":
                                        if (reader.Read())
                                        {
                                            curdriver.BllUnitId = reader.Value.Trim();
                                        }
                                        break;
                                    case "bll:bllhardwarepassword":
                                        if (reader.Read())
                                        {
                                            curdriver.BllHwPassword = reader.Value.Trim();
                                        }
                                        break;
                                    // The four group ids are kept as the strings sent. This method
                                    // does not match them against the sixteen group names read
                                    // above.
                                    case "bll:bllfirstgroupid":
                                        if (reader.Read())
                                        {
                                            curdriver.BllFirstGroupId = reader.Value.Trim();
                                        }
                                        break;
                                    case "bll:bllsecondgroupid":
                                        if (reader.Read())
                                        {
                                            curdriver.BllSecondGroupId = reader.Value.Trim();
                                        }
                                        break;
                                    case "bll:bllthirdgroupid":
                                        if (reader.Read())
                                        {
                                            curdriver.BllThirdGroupId = reader.Value.Trim();
                                        }
                                        break;
                                    case "bll:bllfourthgroupid":
                                        if (reader.Read())
                                        {
                                            curdriver.BllFourthGroupId = reader.Value.Trim();
                                        }
                                        break;
                                    // MAC and address are stored as trimmed text on the current
                                    // driver, without format checks.
                                    case "bll:bllmac":
                                        if (reader.Read())
                                        {
                                            curdriver.BllMac = reader.Value.Trim();
                                        }
                                        break;
                                    case "bll:blladdress":
                                        if (reader.Read())
                                        {
                                            curdriver.BllAddress = reader.Value.Trim();
                                        }
                                        break;
                                    // The device short name also sets the lamp's icon when Icon is
                                    // still "". With several drivers, once a lookup has set Icon
                                    // to anything other than "", later drivers leave it alone. A
                                    // non-zero lampicon placed before this element therefore wins,
                                    // and one placed after it overwrites this choice.
                                    case "bll:bllsname":
                                        if (reader.Read())
                                        {
                                            curdriver.BllSName = reader.Value.Trim();
                                            if (curlamp.Icon == "")
                                            {
                                                // The device catalogs are keyed by the short name
                                                // string, while the brand icon catalog used for
                                                // lampicon is keyed by a number.
                                                curlamp.Icon = App.BrandDevices.GetIconFromCatalog(curdriver.BllSName);
                                                curlamp.BackgroundImage = App.BrandDevices.GetDashboardIconFromCatalog(curdriver.BllSName);
                                            }
                                        }
                                        break;
                                    // The command type closes the driver: the driver is added to
                                    // the current lamp's ListLampDrivers here. A driver without
                                    // this element is never attached. Scene or EnOcean elements
                                    // placed after it still write into the driver object that was
                                    // just attached.
                                    case "bll:bllcommandtype":
                                        if (reader.Read())
                                        {
                                            curdriver.BllCmdType = reader.Value.Trim();
                                            curlamp.ListLampDrivers.Add(curdriver);
                                        }
                                        break;
                                    // The SSID is a lamp-level field even though it sits among the
                                    // driver elements, so it is written to the current lamp.
                                    case "bll:bllssid":
                                        if (reader.Read())
                                        {
                                            curlamp.SSID = reader.Value.Trim();
                                        }
                                        break;
                                    // The value is also copied into
                                    // App.Settings.IPAddressNewGateway. With several lamps
                                    // carrying this element, the setting ends up holding the last
                                    // one in document order: for lamps A then B, it holds B's
                                    // value.
                                    case "bll:blldhcpipaddress":
                                        if (reader.Read())
                                        {
                                            curlamp.DCHPIpAddress = reader.Value.Trim();
                                            // The setting is written inside the loop, so it
                                            // changes as soon as the element is read, even if the
                                            // parse later fails and returns false.
                                            App.Settings.IPAddressNewGateway = curlamp.DCHPIpAddress;
                                        }
                                        break;
                                    // As with the DHCP address, App.Settings.IPAddressZeroTier
                                    // keeps the value from the last lamp that supplies one, and
                                    // the write is not undone on failure.
                                    case "bll:bllzerotieripaddress":
                                        if (reader.Read())
                                        {
                                            curlamp.ZeroTierIpAddress = reader.Value.Trim();
                                            App.Settings.IPAddressZeroTier = curlamp.ZeroTierIpAddress;
                                        }
                                        break;
                                    // Static scene slots 1 to 20 take their number from the
                                    // element name, not from a counter, so the slot number is kept
                                    // even if some slots are missing. Each element appends to the
                                    // driver's ListDriverScenes in document order. A repeated
                                    // element appends a second entry with the same number.
                                    case "bll:bllidscene1":
                                        if (reader.Read())
                                        {
                                            // For element bllidscene1 with text "abc", this
                                            // creates StaticScene(1, "abc") and appends it to the
                                            // current driver.
                                            StaticScene tempscene1 = new StaticScene(1, reader.Value.Trim());
                                            curdriver.ListDriverScenes.Add(tempscene1);
                                        }
                                        break;
                                    case "bll:bllidscene2":
                                        if (reader.Read())
                                        {
                                            StaticScene tempscene2 = new StaticScene(2, reader.Value.Trim());
                                            curdriver.ListDriverScenes.Add(tempscene2);
                                        }
                                        break;
                                    case "bll:bllidscene3":
                                        if (reader.Read())
                                        {
                                            StaticScene tempscene3 = new StaticScene(3, reader.Value.Trim());
                                            curdriver.ListDriverScenes.Add(tempscene3);
                                        }
                                        break;
                                    case "bll:bllidscene4":
                                        if (reader.Read())
                                        {
                                            StaticScene tempscene4 = new StaticScene(4, reader.Value.Trim());
                                            curdriver.ListDriverScenes.Add(tempscene4);
                                        }
                                        break;
                                    case "bll:bllidscene5":
                                        if (reader.Read())
                                        {
                                            StaticScene tempscene5 = new StaticScene(5, reader.Value.Trim());
                                            curdriver.ListDriverScenes.Add(tempscene5);
                                        }
                                        break;
                                    case "bll:bllidscene6":
                                        if (reader.Read())
                                        {
                                            StaticScene tempscene6 = new StaticScene(6, reader.Value.Trim());
                                            curdriver.ListDriverScenes.Add(tempscene6);
                                        }
                                        break;
                                    case "bll:bllidscene7":
                                        if (reader.Read())
                                        {
                                            StaticScene tempscene7 = new StaticScene(7, reader.Value.Trim());
                                            curdriver.ListDriverScenes.Add(tempscene7);
                                        }
                                        break;
                                    case "bll:bllidscene8":
                                        if (reader.Read())
                                        {
                                            StaticScene tempscene8 = new StaticScene(8, reader.Value.Trim());
                                            curdriver.ListDriverScenes.Add(tempscene8);
                                        }
                                        break;
                                    case "bll:bllidscene9":
                                        if (reader.Read())
                                        {
                                            StaticScene tempscene9 = new StaticScene(9, reader.Value.Trim());
                                            curdriver.ListDriverScenes.Add(tempscene9);
                                        }
                                        break;
                                    case "bll:bllidscene10":
                                        if (reader.Read())
                                        {
                                            StaticScene tempscene10 = new StaticScene(10, reader.Value.Trim());
                                            curdriver.ListDriverScenes.Add(tempscene10);
                                        }
                                        break;
                                    case "bll:bllidscene11":
                                        if (reader.Read())
                                        {
                                            StaticScene tempscene11 = new StaticScene(11, reader.Value.Trim());
                                            curdriver.ListDriverScenes.Add(tempscene11);
                                        }
                                        break;
                                    case "bll:bllidscene12":
                                        if (reader.Read())
                                        {
                                            StaticScene tempscene12 = new StaticScene(12, reader.Value.Trim());
                                            curdriver.ListDriverScenes.Add(tempscene12);
                                        }
                                        break;
                                    case "bll:bllidscene13":
                                        if (reader.Read())
                                        {
                                            StaticScene tempscene13 = new StaticScene(13, reader.Value.Trim());
                                            curdriver.ListDriverScenes.Add(tempscene13);
                                        }
                                        break;
                                    case "bll:bllidscene14":
                                        if (reader.Read())
                                        {
                                            StaticScene tempscene14 = new StaticScene(14, reader.Value.Trim());
                                            curdriver.ListDriverScenes.Add(tempscene14);
                                        }
                                        break;
                                    case "bll:bllidscene15":
                                        if (reader.Read())
                                        {
                                            StaticScene tempscene15 = new StaticScene(15, reader.Value.Trim());
                                            curdriver.ListDriverScenes.Add(tempscene15);
                                        }
                                        break;
                                    case "bll:bllidscene16":
                                        if (reader.Read())
                                        {
                                            StaticScene tempscene16 = new StaticScene(16, reader.Value.Trim());
                                            curdriver.ListDriverScenes.Add(tempscene16);
                                        }
                                        break;
                                    case "bll:bllidscene17":
                                        if (reader.Read())
                                        {
                                            StaticScene tempscene17 = new StaticScene(17, reader.Value.Trim());
                                            curdriver.ListDriverScenes.Add(tempscene17);
                                        }
                                        break;
                                    case "bll:bllidscene18":
                                        if (reader.Read())
                                        {
                                            StaticScene tempscene18 = new StaticScene(18, reader.Value.Trim());
                                            curdriver.ListDriverScenes.Add(tempscene18);
                                        }
                                        break;
                                    case "bll:bllidscene19":
                                        if (reader.Read())
                                        {
                                            StaticScene tempscene19 = new StaticScene(19, reader.Value.Trim());
                                            curdriver.ListDriverScenes.Add(tempscene19);
                                        }
                                        break;
                                    case "bll:bllidscene20":
                                        if (reader.Read())
                                        {
                                            StaticScene tempscene20 = new StaticScene(20, reader.Value.Trim());
                                            curdriver.ListDriverScenes.Add(tempscene20);
                                        }
                                        break;
                                    // Dynamic scenes follow the same pattern with slots 1 to 10.
                                    // They go to ListDriverDynamicScenes, a list separate from the
                                    // static scenes, so static slot 1 and dynamic slot 1 do not
                                    // collide.
                                    case "bll:blliddynamicscene1":
                                        if (reader.Read())
                                        {
                                            DynamicScene tempscene21 = new DynamicScene(1, reader.Value.Trim());
                                            curdriver.ListDriverDynamicScenes.Add(tempscene21);
                                        }
                                        break;
                                    case "bll:blliddynamicscene2":
                                        if (reader.Read())
                                        {
                                            DynamicScene tempscene22 = new DynamicScene(2, reader.Value.Trim());
                                            curdriver.ListDriverDynamicScenes.Add(tempscene22);
                                        }
                                        break;
                                    case "bll:blliddynamicscene3":
                                        if (reader.Read())
                                        {
                                            DynamicScene tempscene23 = new DynamicScene(3, reader.Value.Trim());
                                            curdriver.ListDriverDynamicScenes.Add(tempscene23);
                                        }
                                        break;
                                    case "bll:blliddynamicscene4":
                                        if (reader.Read())
                                        {
                                            DynamicScene tempscene24 = new DynamicScene(4, reader.Value.Trim());
                                            curdriver.ListDriverDynamicScenes.Add(tempscene24);
                                        }
                                        break;
                                    case "bll:blliddynamicscene5":
                                        if (reader.Read())
                                        {
                                            DynamicScene tempscene25 = new DynamicScene(5, reader.Value.Trim());
                                            curdriver.ListDriverDynamicScenes.Add(tempscene25);
                                        }
                                        break;
                                    case "bll:blliddynamicscene6":
                                        if (reader.Read())
                                        {
                                            DynamicScene tempscene26 = new DynamicScene(6, reader.Value.Trim());
                                            curdriver.ListDriverDynamicScenes.Add(tempscene26);
                                        }
                                        break;
                                    case "bll:blliddynamicscene7":
                                        if (reader.Read())
                                        {
                                            DynamicScene tempscene27 = new DynamicScene(7, reader.Value.Trim());
                                            curdriver.ListDriverDynamicScenes.Add(tempscene27);
                                        }
                                        break;
                                    case "bll:blliddynamicscene8":
                                        if (reader.Read())
                                        {
                                            DynamicScene tempscene28 = new DynamicScene(8, reader.Value.Trim());
                                            curdriver.ListDriverDynamicScenes.Add(tempscene28);
                                        }
                                        break;
                                    case "bll:blliddynamicscene9":
                                        if (reader.Read())
                                        {
                                            DynamicScene tempscene29 = new DynamicScene(9, reader.Value.Trim());
                                            curdriver.ListDriverDynamicScenes.Add(tempscene29);
                                        }
                                        break;
                                    case "bll:blliddynamicscene10":
                                        if (reader.Read())
                                        {
                                            DynamicScene tempscene30 = new DynamicScene(10, reader.Value.Trim());
                                            curdriver.ListDriverDynamicScenes.Add(tempscene30);
                                        }
                                        break;
                                    // This per-lamp flag is parsed like cloud:alexa. Only "true"
                                    // or "false", in any letter case, change IsAlexaManagement;
                                    // any other text leaves it unchanged.
                                    case "bll:bllalexamanagement":
                                        bool alexamantemp = false;
                                        if (reader.Read())
                                        {
                                            if (bool.TryParse(reader.Value.Trim(), out alexamantemp))
                                            {
                                                curlamp.IsAlexaManagement = alexamantemp;
                                            }
                                        }
                                        break;
                                    // Only power-on command slot 1 is recognised. Its value is
                                    // wrapped in PowerOnTxCommand with number 1 and appended to
                                    // the driver's list.
                                    case "bll:bllidpowerontxcommand1":
                                        if (reader.Read())
                                        {
                                            PowerOnTxCommand tempscene31 = new PowerOnTxCommand(1, reader.Value.Trim());
                                            curdriver.ListDriverPowerOnTxCommands.Add(tempscene31);
                                        }
                                        break;
                                    // An EnOcean element replaces the driver's configuration when
                                    // that configuration has both MasterSname and BackgroundColor
                                    // empty. Otherwise only the first entry of the new element's
                                    // EnOceanList is appended. For a driver whose configuration
                                    // starts with both fields empty, enocean1 becomes the
                                    // configuration and enocean2's entry is appended to it. If the
                                    // adopted configuration also has both fields empty, the next
                                    // element replaces it again.
                                    case "bll:bllidenocean1":
                                        if (reader.Read())
                                        {
                                            EnOceanConfiguration x1 = new EnOceanConfiguration(1, reader.Value.Trim());
                                            // The check reads EnOceansConfiguration directly, so
                                            // the driver must already hold a configuration object.
                                            // A null one throws and ends the parse with false.
                                            if ((curdriver.EnOceansConfiguration.MasterSname == "") && (curdriver.EnOceansConfiguration.BackgroundColor == ""))
                                            {
                                                // The whole configuration object is replaced, so any
                                                // entries the old one held are dropped.
                                                curdriver.EnOceansConfiguration = x1;
                                            }
                                            else
                                            {
                                                // Indexing [0] requires the EnOceanConfiguration
                                                // constructor to have put at least one entry in
                                                // EnOceanList. If the list is empty, the indexer
                                                // throws and the method returns false.
                                                curdriver.EnOceansConfiguration.EnOceanList.Add(x1.EnOceanList[0]);
                                            }
                                        }
                                        break;
                                    // Slot 2 uses the same replace-or-append rule as slot 1; only
                                    // the number passed to the constructor differs.
                                    case "bll:bllidenocean2":
                                        if (reader.Read())
                                        {
                                            EnOceanConfiguration x2 = new EnOceanConfiguration(2, reader.Value.Trim());
                                            if ((curdriver.EnOceansConfiguration.MasterSname == "") && (curdriver.EnOceansConfiguration.BackgroundColor == ""))
                                            {
                                                curdriver.EnOceansConfiguration = x2;
                                            }
                                            else
                                            {
                                                curdriver.EnOceansConfiguration.EnOceanList.Add(x2.EnOceanList[0]);
                                            }
                                        }
                                        break;
                                    // Slot 3 follows the same rule, so the three EnOcean slots, in
                                    // any order, all merge into one configuration per driver.
                                    case "bll:bllidenocean3":
                                        if (reader.Read())
                                        {
                                            EnOceanConfiguration x3 = new EnOceanConfiguration(3, reader.Value.Trim());
                                            if ((curdriver.EnOceansConfiguration.MasterSname == "") && (curdriver.EnOceansConfiguration.BackgroundColor == ""))
                                            {
                                                curdriver.EnOceansConfiguration = x3;
                                            }
                                            else
                                            {
                                                curdriver.EnOceansConfiguration.EnOceanList.Add(x3.EnOceanList[0]);
                                            }
                                        }
                                        break;
                                    // Unlisted elements, and listed ones written under another
                                    // prefix, are skipped without error. Their children are still
                                    // visited, because the loop walks every node of the document.
                                    default:
                                        break;
                                }
                            }
                        }
                    }
                }
                // True means the whole input was read without an exception. It does not mean any
                // lamp or key was found: a document with only a root element also returns true.
                return (true);
            }
            catch (Exception)
            { return (false); }
        }

        #endregion

    }
}
