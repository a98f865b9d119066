/*
 * Implements IConnector as a REST log collector. StartAudit polls a configured endpoint in a loop
 * and pages through the results, by a timestamp or, for Box.com, by a stream position. It writes
 * each page as a JSON file into batch folders under the output path. Progress and failures go to
 * registry values under HKLM and are signalled through StopNotification, and a DeleteFlag.txt
 * marker is left in the current batch folder when a run ends. CollectDelayedEvents,
 * ValidateAuthentication and GetUsersDetail make one-window or single test requests, while the
 * other helpers pretty-print, compare and list JSON fields, rewrite the field-mapping XML and keep
 * a size-capped text log. Most configuration strings arrive wrapped in XML-like tags that are cut
 * away by the opening tag's length.
 */
using System;
using System.IO;
using System.Reflection;
using System.Net.NetworkInformation;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using Newtonsoft.Json.Linq;
using Chilkat;
using System.Xml;
using System.Linq;
using Microsoft.Win32;
using System.Text;
using System.Collections.Generic;
using System.Threading;
using System.Xml.Serialization;
using System.Net;
using System.Net.Mail;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

//To Parse Xml File
using System.Xml.XPath;
using ConnectorInterfaces;

namespace Clouds
{
    /// <summary>
    /// Instance state carries across calls: the batch folder and file count persist between
    /// StartAudit passes and are read by CollectDelayedEvents, and ObjNames keeps growing across
    /// GetNodeInformation calls. Only the StopNotification accessors use atomic updates.
    /// </summary>
    public class Type3 : IConnector
    {
        /// <summary>
        /// Sent as the "limit" member of each JSON request body, so each page request asks for at
        /// most this many records.
        /// </summary>
        public const int nLimitRecords = 1000;
        /// <summary>
        /// Cap on page files per batch folder in StartAudit. When m_iJSONFileCount reaches it,
        /// DeleteFlag.txt is written, and the next page opens a new ticks-named folder with the
        /// count back at zero.
        /// </summary>
        public const int nLimitFiles = 1000;
        /// <summary>
        /// Cleared only by StopAudit and tested only at the bottom of StartAudit's outer loop. A
        /// stop request therefore takes effect only after the current paging run and its
        /// five-minute sleep have finished.
        /// </summary>
        private bool m_bContinueAudit = true;
        /// <summary>
        /// Index embedded in each page file name. It is reset to zero when a new batch folder opens
        /// or when a run ends with has_more false; CollectDelayedEvents reads it but never changes
        /// it.
        /// </summary>
        private int m_iJSONFileCount;
        /// <summary>
        /// Current batch folder for StartAudit. It stays empty until the first page is handled,
        /// which is why every failure path checks it before writing DeleteFlag.txt.
        /// </summary>
        private string m_TempFolderPath = "";
        /// <summary>
        /// Collects slash-joined field paths from GetFieldNames. It is never cleared, so
        /// GetNodeInformation also returns names gathered by earlier calls on this instance.
        /// </summary>
        private List<string> ObjNames = new List<string>();
        /// <summary>
        /// GrantType through RefToken are read from the four tagged lines of BoxInfo.dat on the
        /// Box.com path. GrantType and RefToken are used only when no stored refresh key exists
        /// yet.
        /// </summary>
        private string GrantType = "";
        private string ClientID = "";
        private string ClientSecret = "";
        private string RefToken = "";
        /// <summary>
        /// Local time of the last token request made by the first-token branch; it is only stored
        /// here and in RefreshTokenTime.txt.
        /// </summary>
        private string refTokenTime = "";

        #region Interface Exposed Callback Functions
        /*****************************************************************************************
        * Following are the interface exposed callback functions required to implement the 
        * IConnector interface. Object of this class will be created by Auditor and
        * following functions will be called.
        * 
        * StartAudit is called once authentication parameters are configured through the properties
        * 
        * *****************************************************************************************/

        string strstartTime = DateTime.MinValue.ToString();
        /// <summary>
        /// These fields hold the tag-stripped copies of the properties used by StartAudit.
        /// lAuthenticationString is replaced with a "Bearer" value on the Box.com path.
        /// </summary>
        string lAuthenticationString = "";
        string lEndPointName = "";
        string lLogPath = "";
        string lRequestType = "";
        /// <summary>
        /// Output path with its last seven characters removed, set at the start of StartAudit.
        /// Cloud.dat, BoxInfo.dat and the token and stream-position files are all looked up under
        /// it.
        /// </summary>
        string OutputFolderPath = "";
        /// <summary>
        /// Used as the component-type subkey for every registry status write made by StartAudit.
        /// </summary>
        string CloudComponentName = "Universal";
        /// <summary>
        /// Expected as &lt;AuthenticationToken&gt;value&lt;/AuthenticationToken&gt; with the
        /// opening tag at index 0. The text between offset 21 (the opening tag's length) and the
        /// closing tag is taken.
        /// </summary>
        public string AuthenticationString { get; set; }

        /// <summary>
        /// Used as the registry component subkey, as the value name for status messages and as the
        /// argument passed to StopNotification handlers.
        /// </summary>
        public string ComponentName { get; set; }

        /// <summary>
        /// Holds the last failure description. StartAudit and ValidateAuthentication set it to
        /// "Error: Unknown" on entry and overwrite it on each failure path.
        /// </summary>
        public string ErrorString { get; set; }

        public string RefreshToken { get; set; }

        /// <summary>
        /// Backing delegate for StopNotification. StartAudit invokes it directly on every exit, so
        /// a handler must be subscribed before StartAudit runs, or that call throws
        /// NullReferenceException.
        /// </summary>
        private Action<string> m_StopNotification;
        public event Action<string> StopNotification
        {
            // Subscribes without a lock. It reads the current delegate, builds the combined one
            // and publishes it only if no other thread changed the field in between.
            // CompareExchange returns the value it found, so the loop repeats until that equals
            // the snapshot it started from.
            add
            {
                Action<string> combined;       //create a new variable to hold new event
                Action<string> previous;
                do
                {
                    previous = m_StopNotification;                                     //set it to the current event
                    combined = (Action<string>)Delegate.Combine(previous, value);    //combine the current event and the event to add, and place them in the new variable
                    combined = System.Threading.Interlocked.CompareExchange<Action<string>>(ref this.m_StopNotification, combined, previous);  //compare the original event with the current event and see if they are the same, and if so set the current event to the event to add
                }
                while (combined != previous);
            }
            // Same compare-and-retry loop as add, using Delegate.Remove. Removing a handler that
            // is not subscribed leaves the delegate as it was, and the loop ends after one pass.
            remove
            {
                Action<string> remaining;       // create a new variable to hold new event
                Action<string> previous;
                do
                {
                    previous = m_StopNotification;                                     //set it to the current event
                    remaining = (Action<string>)Delegate.Remove(previous, value);     //remove from the current event the event to remove, and place that remainder in the new variable
                    remaining = System.Threading.Interlocked.CompareExchange<Action<string>>(ref this.m_StopNotification, remaining, previous);    //compare the original event with the current event and see if they are the same, and if so set the current event to the event to remove
                }
                while (remaining != previous);

            }
        }
        /// <summary>
        /// Expected as &lt;EndPoint&gt;host&lt;/EndPoint&gt; or
        /// &lt;EndPoint&gt;host:port&lt;/EndPoint&gt;. The stripped text decides host and port,
        /// while the okta.com test in StartAudit looks at this raw tagged value.
        /// </summary>
        public string EndPointName { get; set; }

        /// <summary>
        /// Request path wrapped in &lt;LogPath&gt; tags, cut out at offset 9.
        /// </summary>
        public string LogPath { get; set; }

        /// <summary>
        /// HTTP verb wrapped in &lt;RequestType&gt; tags, cut out at offset 13 and passed to the
        /// Chilkat request calls.
        /// </summary>
        public string RequestType { get; set; }

        /// <summary>
        /// Comma-separated header names inside &lt;HeaderNameInfo&gt; tags. They are paired by
        /// index with the values in HeaderKeyValue, so that list needs at least as many entries or
        /// the header loop throws.
        /// </summary>
        public string HeaderName { get; set; }

        public string HeaderKeyValue { get; set; }

        /// <summary>
        /// Comma-separated query names inside &lt;ParameterNameInfo&gt; tags, paired by index with
        /// ParameterKeyValue in the same way as the headers.
        /// </summary>
        public string ParameterName { get; set; }

        public string ParameterKeyValue { get; set; }

        /// <summary>
        /// Blocks the calling thread until a stop or a failure. Each outer pass runs an inner loop
        /// that connects, sends one page request and saves the page. It then either advances the
        /// start time and repeats after one second, or leaves the loop. After the loop the pass
        /// sleeps five minutes. Returns false after any failure and true only after StopAudit;
        /// either way StopNotification is raised and DeleteFlag.txt goes into the current batch
        /// folder.
        /// </summary>
        public bool StartAudit(string outFolderPath)
        {
            // ErrorString starts each run as the unknown-error text and keeps the message of
            // whichever failure ends the run.
            ErrorString = "Error: Unknown";
            // Drops the last seven characters of outFolderPath. The timestamp file name is
            // appended to it without a separator, while the other files below add a backslash.
            string FileName = outFolderPath.Substring(0, outFolderPath.Length - 7);
            // Sets the Output Path for Cloud Folder -->> 2/7/2022
            OutputFolderPath = FileName;

            FileName += "ConnectorTimeStamp.txt";

            try
            {
                bool bTimeStampRead = false;
                // A saved start time survives restarts. When the file's text parses, it is
                // converted to UTC in the yyyy-MM-ddTHH:mm:ssZ form. When it does not parse,
                // strstartTime keeps the raw file text, because the else-if below is not reached.
                if (File.Exists(FileName))
                {
                    //Read the DateTime from the file and set as start time
                    strstartTime = File.ReadAllText(FileName);
                    DateTime dt;
                    if (DateTime.TryParse(strstartTime, out dt))
                    {
                        strstartTime = dt.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ");
                        bTimeStampRead = true;
                    }
                }
                else if (!File.Exists(FileName) || bTimeStampRead == false)
                {
                    // Without the file, collection starts from now, and that time is saved at once
                    // so a later restart resumes from it.
                    strstartTime = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ");
                    File.WriteAllText(FileName, strstartTime);
                }

                // Outer polling loop; each pass starts a fresh paging run from the current
                // strstartTime.
                do
                {

                    // Only empty strings are caught here. A null property reaches Substring below,
                    // throws, and is handled by the outer catch with the generic exception
                    // message.
                    if (AuthenticationString == "" || EndPointName == "" || LogPath == "" || RequestType == "")
                    {
                        ErrorString = "Error: Got Null Authentication String";
                        string strDateTime = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                        string strMesg = "Data Collection failed on : " + strDateTime + ".\n Reason : Null Authentication String Encountered in Connector Section";
                        // Every failure path follows the same order: a registry status message,
                        // DeleteFlag.txt in the current batch folder if one exists,
                        // StopNotification, then return false.
                        WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, strMesg);
                        if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                        {
                            string strFilePath = m_TempFolderPath + "\\DeleteFlag.txt";
                            if (!File.Exists(strFilePath))
                            {
                                File.AppendAllText(strFilePath, "Delete");
                            }
                        }
                        m_StopNotification(ComponentName);
                        return false;
                    }
                    // Cloning the Values to the Another Values :: 2/7/2022
                    lAuthenticationString = AuthenticationString.Substring(21, AuthenticationString.IndexOf("</AuthenticationToken>") - 21);
                    lEndPointName = EndPointName.Substring(10, EndPointName.IndexOf("</EndPoint>") - 10);
                    // Example: in "<LogPath>/api</LogPath>" the closing tag starts at index 13, so
                    // Substring(9, 4) yields "/api".
                    lLogPath = LogPath.Substring(9, LogPath.IndexOf("</LogPath>") - 9);
                    lRequestType = RequestType.Substring(13, RequestType.IndexOf("</RequestType>") - 13);
                    try
                    {
                    // Inner paging loop. It leaves only by break, when a page reports has_more
                    // false or its timestamp cannot be found; every other exit returns false.
                    while (true)
                    {
                        // New Rest objects are made for every page, so headers and query
                        // parameters added below do not pile up across iterations. chilkatAuth is
                        // used only for the token requests on the Box.com path.
                        Chilkat.Rest chilkat = new Chilkat.Rest();
                        Chilkat.Rest chilkatAuth = new Chilkat.Rest();
                        Chilkat.Global chilkatGlobal = new Chilkat.Global();
                        // The bundle is unlocked again on every page; a false result ends the
                        // audit with a licensing message.
                        bool sChilkatUnlock = chilkatGlobal.UnlockBundle("YOUR-CHILKAT-UNLOCK-CODE");
                        if (!sChilkatUnlock)
                        {
                            ErrorString = "Error: Chilkat Licensing Error";
                            string strDateTime = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                            string strMesg = "Data Collection failed on : " + strDateTime + ".\n Reason : Rest Dependent Component Licensing Error";
                            WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, strMesg);
                            if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                            {
                                string strFilePath = m_TempFolderPath + "\\DeleteFlag.txt";
                                if (!File.Exists(strFilePath))
                                {
                                    File.AppendAllText(strFilePath, "Delete");
                                }
                            }
                            m_StopNotification(ComponentName);
                            return false;
                        }
                        // Without a port in the endpoint, the connection uses TLS on port 443 with
                        // auto-reconnect.
                        bool bTls = true;
                        int sChilkatPort = 443;
                        bool bAutoReconnect = true;
                        string sChilkatHost = lEndPointName;
                        // For "api.host:8443" this gives "8443", which matches the second split
                        // part, so port 8443 is used. Without a colon, IndexOf gives -1 and
                        // portText is the whole string, but the Contains test skips the split and
                        // port 443 stays.
                        string portText = lEndPointName.Substring(lEndPointName.IndexOf(":") + 1);
                        if (lEndPointName.Contains(":"))
                        {
                            string[] colonSeparator = { ":" };
                            string[] hostAndPort = lEndPointName.Split(colonSeparator, StringSplitOptions.RemoveEmptyEntries);

                            // Only an exact host:port pair is split. With more than one colon or
                            // an empty part, the whole text stays the host and the port stays 443.
                            if (hostAndPort.Length == 2)
                            {
                                sChilkatHost = hostAndPort[0];
                                if (hostAndPort[1] == portText)
                                {
                                    // Convert.ToInt32 throws on a non-numeric port, which ends the
                                    // audit through the catch below.
                                    sChilkatPort = Convert.ToInt32(hostAndPort[1]);
                                }
                            }
                        }

                        sChilkatUnlock = chilkat.Connect(sChilkatHost, sChilkatPort, bTls, bAutoReconnect);
                        if (!sChilkatUnlock)
                        {
                            ErrorString = "Error: Unable to Connect to API endpoint";
                            string strDateTime = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                            string strMesg = "Data Collection failed on : " + strDateTime + ".\n Reason : Unable to Connect to API endpoint";
                            WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, strMesg);
                            if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                            {
                                string strFilePath = m_TempFolderPath + "\\DeleteFlag.txt";
                                if (!File.Exists(strFilePath))
                                {
                                    File.AppendAllText(strFilePath, "Delete");
                                }
                            }
                            m_StopNotification(ComponentName);
                            return false;
                        }
                        // Copy the file fromSourcePath  to temporary Session Logs folder
                        string strCloudNameSource = OutputFolderPath + "\\Cloud.dat";
                        // The cloud name is read from a copy of Cloud.dat, which is removed
                        // afterwards. File.Copy throws if Cloud.dat is missing.
                        string strCloudNameDestination = OutputFolderPath + "\\CloudName_temp_1.txt";
                        File.Copy(strCloudNameSource, strCloudNameDestination, true);

                        string strCloudName = "";
                        //Read the temporary file
                        if (File.Exists(strCloudNameDestination))
                        {
                            string[] CloudNameReadVal = File.ReadAllLines(strCloudNameDestination);
                            // Only the first line counts. NUL characters and surrounding
                            // whitespace are removed before it is compared with "Box.com", and an
                            // empty Cloud.dat throws here because the array has no element.
                            strCloudName = CloudNameReadVal[0];
                            strCloudName = strCloudName.Replace("\0", "");
                            strCloudName = strCloudName.Trim();
                        }
                        // Delete temporary ObjId File
                        if (File.Exists(strCloudNameDestination))
                        {
                            File.Delete(strCloudNameDestination);
                        }
                        // Box.com needs an OAuth bearer token. A stored access token is reused
                        // while it is under 30 minutes old; otherwise the stored refresh key is
                        // exchanged, and without a stored key the credentials from BoxInfo.dat are
                        // used.
                        if (strCloudName == "Box.com")
                        {
                            // chilkatAuth connects to the same host and port and carries the
                            // /oauth2/token requests.
                            chilkatAuth.Connect(sChilkatHost, sChilkatPort, bTls, bAutoReconnect);
                            string sBoxInfoNewSource = OutputFolderPath + "\\BoxInfo.dat";
                            string sBoxInfoNewDestination = OutputFolderPath + "\\BoxInfo_temp_1.txt";
                            File.Copy(sBoxInfoNewSource, sBoxInfoNewDestination, true);
                            if (File.Exists(sBoxInfoNewDestination))
                            {
                                string[] BoxInfoReadVal = File.ReadAllLines(sBoxInfoNewDestination);
                                // The four lines are used only when the file has exactly four.
                                // Each non-empty line is cut out of its tag by the opening tag's
                                // length, e.g. offset 12 for <grant_type>, and with any other line
                                // count the fields keep their earlier values.
                                if (BoxInfoReadVal.Length == 4)
                                {
                                    if (BoxInfoReadVal[0] != "")
                                    {
                                        string sGrantTypeInfo = BoxInfoReadVal[0];
                                        sGrantTypeInfo = sGrantTypeInfo.Replace("\0", "");
                                        GrantType = sGrantTypeInfo.Substring(12, sGrantTypeInfo.IndexOf("</grant_type>") - 12);
                                        GrantType = GrantType.Trim();
                                    }
                                    if (BoxInfoReadVal[1] != "")
                                    {
                                        string sClientIdInfo = BoxInfoReadVal[1];
                                        sClientIdInfo = sClientIdInfo.Replace("\0", "");
                                        ClientID = sClientIdInfo.Substring(11, sClientIdInfo.IndexOf("</client_id>") - 11);
                                        ClientID = ClientID.Trim();
                                    }
                                    if (BoxInfoReadVal[2] != "")
                                    {
                                        string sClientSecretInfo = BoxInfoReadVal[2];
                                        sClientSecretInfo = sClientSecretInfo.Replace("\0", "");
                                        ClientSecret = sClientSecretInfo.Substring(15, sClientSecretInfo.IndexOf("</client_secret>") - 15);
                                        ClientSecret = ClientSecret.Trim();
                                    }
                                    if (BoxInfoReadVal[3] != "")
                                    {
                                        string sTokenInfo = BoxInfoReadVal[3];
                                        sTokenInfo = sTokenInfo.Replace("\0", "");
                                        RefToken = sTokenInfo.Substring(15, sTokenInfo.IndexOf("</refresh_token>") - 15);
                                        RefToken = RefToken.Trim();
                                    }
                                }
                            }
                            if (File.Exists(sBoxInfoNewDestination))
                            {
                                File.Delete(sBoxInfoNewDestination);
                            }
                            //Access Token Time Calculation
                            string sAccessTime = "";
                            string sJWT = "";
                            // Refreshkey.dat holds the encoded refresh token, RefreshTokenTime.txt
                            // the local time of the last token request, and AccessTokenInfo.dat
                            // the last access token.
                            string sRefTocken = OutputFolderPath + "\\Refreshkey.dat";
                            string sRefTockenInfo = OutputFolderPath + "\\RefreshTokenTime.txt";
                            if (File.Exists(sRefTocken))
                            {
                                // If Refreshkey.dat exists but the time file does not, neither
                                // branch runs, and lAuthenticationString keeps its current value.
                                if (File.Exists(sRefTockenInfo))
                                {
                                    string[] sAccessRepText = File.ReadAllLines(sRefTockenInfo);
                                    if (sAccessRepText[0] != "")
                                    {
                                        sAccessTime = sAccessRepText[0];
                                    }
                                    // DateTime.Parse throws when the first line is empty, because
                                    // sAccessTime stays "" then, and the catch below ends the
                                    // audit.
                                    DateTime RefTime = DateTime.Parse(sAccessTime);
                                    int sDay = RefTime.Day;
                                    int sMonth = RefTime.Month;
                                    int sYear = RefTime.Year;
                                    int sHour = RefTime.Hour;
                                    int sMinute = RefTime.Minute;
                                    int sSec = RefTime.Second;
                                    // Rebuilding the time from its parts drops fractions of a
                                    // second. The age is measured against local DateTime.Now,
                                    // matching the local time written to the file.
                                    string sRefTime = sYear + "-" + sMonth + "-" + sDay + " " + sHour + ":" + sMinute + ":" + sSec;
                                    DateTime sMainTime = Convert.ToDateTime(sRefTime);
                                    TimeSpan sFinalTime = DateTime.Now.Subtract(sMainTime);
                                    // Example: a token written 20 minutes ago is reused, while one
                                    // written 45 minutes ago triggers a refresh.
                                    if (sFinalTime.TotalMinutes < 30)
                                    {
                                        string sAceTocken = OutputFolderPath + "\\AccessTokenInfo.dat";
                                        string sAceTockendest = OutputFolderPath + "\\AccessTokenInfo_Temp_1.dat";
                                        // The access token is read from a temporary copy that is
                                        // deleted afterwards. If its first line is empty, the
                                        // header value becomes "Bearer " with nothing after it.
                                        File.Copy(sAceTocken, sAceTockendest, true);
                                        string sFinalText = "";
                                        if (File.Exists(sAceTockendest))
                                        {
                                            string[] sAccessTokenText = File.ReadAllLines(sAceTockendest);
                                            if (sAccessTokenText[0] != "")
                                            {
                                                sFinalText = sAccessTokenText[0];
                                            }
                                            lAuthenticationString = "Bearer " + sFinalText;
                                        }
                                        if (File.Exists(sAceTockendest))
                                        {
                                            File.Delete(sAceTockendest);
                                        }
                                    }
                                    else // If AccessToken Expired, generate new AccessToken
                                    {
                                        // Refresh path: the first line of Refreshkey.dat is
                                        // decoded with DecryptString and sent with grant_type
                                        // refresh_token. sAccessTime is reused to hold that token.
                                        string sRefTockenInfoDest = OutputFolderPath + "\\Refreshkey_temp_1.txt";
                                        File.Copy(sRefTocken, sRefTockenInfoDest, true);
                                        if (File.Exists(sRefTockenInfoDest))
                                        {
                                            string[] sRefreshKey = File.ReadAllLines(sRefTockenInfoDest);
                                            if (sRefreshKey[0] != "")
                                            {
                                                sAccessTime = DecryptString(sRefreshKey[0]);
                                            }
                                            chilkatAuth.ClearAllParts();
                                            chilkatAuth.AddQueryParam("grant_type", "refresh_token");
                                            chilkatAuth.AddQueryParam("client_id", ClientID);
                                            chilkatAuth.AddQueryParam("client_secret", ClientSecret);
                                            chilkatAuth.AddQueryParam("refresh_token", sAccessTime);
                                            if (File.Exists(sRefTockenInfoDest))
                                            {
                                                File.Delete(sRefTockenInfoDest);
                                            }
                                            // Posts the parameters form-url-encoded. Any response
                                            // text containing "error" anywhere is treated as a
                                            // rejected refresh token.
                                            string sFinalResult = chilkatAuth.FullRequestFormUrlEncoded("POST", "/oauth2/token");
                                            if (sFinalResult.Contains("error"))
                                            {
                                                string strDateTime = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                                                string strMesg = "Data Collection failed on : " + strDateTime + ".\n Reason : Refresh Token Expired";
                                                WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, strMesg);
                                                // The stored refresh key is deleted, so the next run
                                                // takes the first-token branch with the BoxInfo.dat
                                                // credentials.
                                                string sRefTockenExpired = OutputFolderPath + "\\Refreshkey.dat";
                                                if (File.Exists(sRefTockenExpired))
                                                {
                                                    File.Delete(sRefTockenExpired);
                                                }
                                                if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                                                {
                                                    string strFilePath = m_TempFolderPath + "\\DeleteFlag.txt";
                                                    if (!File.Exists(strFilePath))
                                                    {
                                                        File.AppendAllText(strFilePath, "Delete");
                                                    }
                                                }
                                                m_StopNotification(ComponentName);
                                                return false;

                                            }
                                            // On success both tokens are taken from the JSON
                                            // reply. The new refresh token is encoded with
                                            // EncryptString and replaces Refreshkey.dat.
                                            var sFinalResultJson = JObject.Parse(sFinalResult);
                                            var sAccessTocken = (string)sFinalResultJson.SelectToken("access_token");
                                            var sRefreshToken = (string)sFinalResultJson.SelectToken("refresh_token");
                                            sJWT = sAccessTocken;
                                            string sRefreshTockenCipher = EncryptString(sRefreshToken);
                                            string sRefTockenRemove = OutputFolderPath + "\\Refreshkey.dat";
                                            if (File.Exists(sRefTockenRemove))
                                            {
                                                File.Delete(sRefTockenRemove);
                                            }
                                            File.AppendAllText(sRefTockenRemove, sRefreshTockenCipher);

                                        }
                                        // AccessTokenInfo.dat and RefreshTokenTime.txt are
                                        // replaced with the new token and the current local time.
                                        // Each file is deleted before AppendAllText, so it ends up
                                        // holding only the new value.
                                        string sAccTockenRemove = OutputFolderPath + "\\AccessTokenInfo.dat";
                                        if (File.Exists(sAccTockenRemove))
                                        {
                                            File.Delete(sAccTockenRemove);
                                        }
                                        File.AppendAllText(sAccTockenRemove, sJWT);
                                        lAuthenticationString = "Bearer " + sJWT;

                                        string sRefTockenTime = OutputFolderPath + "\\RefreshTokenTime.txt";
                                        string sRefTokenTimeVal = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                                        if (File.Exists(sRefTockenTime))
                                        {
                                            File.Delete(sRefTockenTime);
                                        }
                                        File.AppendAllText(sRefTockenTime, sRefTokenTimeVal);

                                    }
                                }
                            }
                            else // If Refresh Token expired or Not avaialble, get new one
                            {
                                // First-token path: sends the grant type and refresh token
                                // configured in BoxInfo.dat. On success it stores the same three
                                // files as the refresh path.
                                chilkatAuth.ClearAllParts();
                                chilkatAuth.AddQueryParam("grant_type", GrantType);
                                chilkatAuth.AddQueryParam("client_id", ClientID);
                                chilkatAuth.AddQueryParam("client_secret", ClientSecret);
                                chilkatAuth.AddQueryParam("refresh_token", RefToken);
                                string sFinalResult = chilkatAuth.FullRequestFormUrlEncoded("POST", "/oauth2/token");
                                if (sFinalResult.Contains("error"))
                                {
                                    string strDateTime = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                                    string strMesg = "Data Collection failed on : " + strDateTime + ".\n Reason : Refresh token is not available or expired";
                                    WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, strMesg);
                                    string sRefTockenExpired = OutputFolderPath + "\\Refreshkey.dat";
                                    if (File.Exists(sRefTockenExpired))
                                    {
                                        File.Delete(sRefTockenExpired);
                                    }
                                    if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                                    {
                                        string strFilePath = m_TempFolderPath + "\\DeleteFlag.txt";
                                        if (!File.Exists(strFilePath))
                                        {
                                            File.AppendAllText(strFilePath, "Delete");
                                        }
                                    }
                                    m_StopNotification(ComponentName);
                                    return false;
                                }
                                var sFinalResultJson = JObject.Parse(sFinalResult);
                                var sAccessTocken = (string)sFinalResultJson.SelectToken("access_token");
                                var sRefreshToken = (string)sFinalResultJson.SelectToken("refresh_token");
                                sJWT = sAccessTocken;
                                string sRefreshTockenCipher = EncryptString(sRefreshToken);
                                string sRefTockenRemove = OutputFolderPath + "\\Refreshkey.dat";
                                if (File.Exists(sRefTockenRemove))
                                {
                                    File.Delete(sRefTockenRemove);
                                }
                                File.AppendAllText(sRefTockenRemove, sRefreshTockenCipher);
                                string sAccTockenRemove = OutputFolderPath + "\\AccessTokenInfo.dat";
                                if (File.Exists(sAccTockenRemove))
                                {
                                    File.Delete(sAccTockenRemove);
                                }
                                File.AppendAllText(sAccTockenRemove, sJWT);
                                lAuthenticationString = "Bearer " + sJWT;
                                string sRefTockenTime = OutputFolderPath + "\\RefreshTokenTime.txt";
                                refTokenTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                                if (File.Exists(sRefTockenTime))
                                {
                                    File.Delete(sRefTockenTime);
                                }
                                File.AppendAllText(sRefTockenTime, refTokenTime);

                                // CompAddingTime is set only here, to one day before now. When no
                                // stream position is stored yet, the first collection after a
                                // fresh token asks for events created in the last day.
                                DateTime sFinalCompTime = DateTime.Now.AddDays(-1);
                                CompAddingTime = sFinalCompTime.ToString("yyyy-MM-dd HH:mm:ss");

                            }
                        }

                        // Request body, e.g. {"limit":1000,"time":{"start_time":"..."}}.
                        // AddObjectAt(-1) appends the "time" object at the end, so ObjectAt(Size -
                        // 1) returns it for filling.
                        Chilkat.JsonObject jsonLimit = new Chilkat.JsonObject();
                        jsonLimit.AppendInt("limit", nLimitRecords);
                        jsonLimit.AddObjectAt(-1, "time");
                        Chilkat.JsonObject time = jsonLimit.ObjectAt(jsonLimit.Size - 1);
                        time.AddStringAt(-1, "start_time", strstartTime);

                        //Adding required header 
                        string strHeaderInfo = HeaderName.Substring(16, HeaderName.IndexOf("</HeaderNameInfo>") - 16);
                        // Header names and values are split on commas and paired by index, cut
                        // from offsets 16 and 20. A names list longer than the values list throws
                        // IndexOutOfRangeException, and surplus values are ignored.
                        string strHeaderValueInfo = HeaderKeyValue.Substring(20, HeaderKeyValue.IndexOf("</HeaderKeyValueInfo>") - 20);
                        string[] separatingCharsHeader = { "," };
                        string[] strHeaderParameter = strHeaderInfo.Split(separatingCharsHeader, StringSplitOptions.RemoveEmptyEntries);
                        string[] strHeaderValueParameter = strHeaderValueInfo.Split(separatingCharsHeader, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < strHeaderParameter.Length; i++)
                        {
                            chilkat.AddHeader(strHeaderParameter[i], strHeaderValueParameter[i]);
                        }
                        // Authorization is added after the configured headers. It carries the
                        // tag-stripped token or, on the Box.com path, the "Bearer" value built
                        // above.
                        chilkat.AddHeader("Authorization", lAuthenticationString);

                        //Adding required Query
                        string strQueryInfo = ParameterName.Substring(19, ParameterName.IndexOf("</ParameterNameInfo>") - 19);
                        // Query names and values follow the same comma split and index pairing as
                        // the headers, with offsets 19 and 23 for their opening tags.
                        string strQueryValueInfo = ParameterKeyValue.Substring(23, ParameterKeyValue.IndexOf("</ParameterKeyValueInfo>") - 23);

                        string[] strQueryParameter = strQueryInfo.Split(separatingCharsHeader, StringSplitOptions.RemoveEmptyEntries);
                        string[] strQueryValueParameter = strQueryValueInfo.Split(separatingCharsHeader, StringSplitOptions.RemoveEmptyEntries);

                        for (int i = 0; i < strQueryParameter.Length; i++)
                        {
                            chilkat.AddQueryParam(strQueryParameter[i], strQueryValueParameter[i]);
                        }

                        // Stream Position Issue in box.com 9/7/2022
                        if (strCloudName == "Box.com")
                        {
                            // Box.com pages by stream position. A stored position continues from
                            // the last page; otherwise the feed starts at position 0, limited to
                            // events after CompAddingTime when that is set.
                            string sStreamPosition = OutputFolderPath + "\\StreamPosition.dat";
                            if (File.Exists(sStreamPosition))
                            {
                                string sStreamPositonSource = OutputFolderPath + "\\StreamPosition.dat";
                                string sStreamPositionVal = OutputFolderPath + "\\StreamPosition_Temp_1.dat";
                                File.Copy(sStreamPositonSource, sStreamPositionVal, true);
                                string strAccessStPosTImeVal = "";
                                if (File.Exists(sStreamPositionVal))
                                {
                                    string[] strAccessStPosTimeReadVal = File.ReadAllLines(sStreamPositionVal);
                                    // An empty file sends stream_position "0", while a file whose
                                    // first line is empty sends an empty value.
                                    if (strAccessStPosTimeReadVal.Length > 0)
                                    {
                                        if (strAccessStPosTimeReadVal[0] != "")
                                        {
                                            strAccessStPosTImeVal = strAccessStPosTimeReadVal[0];
                                        }
                                    }
                                    else
                                    {
                                        strAccessStPosTImeVal = "0";
                                    }
                                    chilkat.AddQueryParam("stream_position", strAccessStPosTImeVal);

                                }
                                if (File.Exists(sStreamPositionVal))
                                {
                                    File.Delete(sStreamPositionVal);
                                }
                            }
                            else
                            {
                                if (CompAddingTime != "")
                                {
                                    chilkat.AddQueryParam("created_after", CompAddingTime);
                                }
                                chilkat.AddQueryParam("stream_position", "0");
                            }
                        }

                        //Call Get default Response to chilkat Rest API
                        string outputVal = "";
                        // okta.com endpoints get a request with no body. Others get the JSON body
                        // first and, on any status other than 200, the same request again without
                        // a body, whose response replaces the first.
                        if (EndPointName.Contains("okta.com"))
                        {
                            outputVal = chilkat.FullRequestNoBody(lRequestType, lLogPath);
                        }
                        else
                        {
                            outputVal = chilkat.FullRequestString(lRequestType, lLogPath, jsonLimit.Emit());

                            if (chilkat.ResponseStatusCode != 200)
                            {
                                outputVal = chilkat.FullRequestNoBody(lRequestType, lLogPath);
                            }
                        }
                        // The next position is saved before the null and error checks below. A
                        // null or non-JSON response therefore throws in JObject.Parse and ends the
                        // audit through the catch.
                        if (strCloudName == "Box.com")
                        {
                            var outputValResult = JObject.Parse(outputVal);
                            var MaxNextPos = (string)outputValResult.SelectToken("next_stream_position");
                            string sStreamPosition = OutputFolderPath + "\\StreamPosition.dat";
                            if (File.Exists(sStreamPosition))
                            {
                                File.Delete(sStreamPosition);
                            }
                            File.AppendAllText(sStreamPosition, MaxNextPos);
                        }
                        // Reached with a null response only for non-Box.com clouds, since the
                        // Box.com path has already thrown above.
                        if (outputVal == null)
                        {
                            ErrorString = "Error: Null JSON Output Encountered";
                            string strDateTime = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                            string strMesg = "Data Collection failed on : " + strDateTime + ".\n Reason : Null JSON Output Encountered";
                            WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, strMesg);
                            if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                            {
                                string strFilePath = m_TempFolderPath + "\\DeleteFlag.txt";
                                if (!File.Exists(strFilePath))
                                {
                                    File.AppendAllText(strFilePath, "Delete");
                                }
                            }
                            m_StopNotification(ComponentName);
                            return false;
                        }
                        // Bodies starting with "Error" or an HTML doctype count as failures even
                        // when the status code is below 400.
                        if (outputVal.StartsWith("Error") || outputVal.StartsWith("<!DOCTYPE"))
                        {
                            ErrorString = "Error: Erroneous JSON Output Encountered";
                            string strDateTime = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                            string strMesg = "Data Collection failed on : " + strDateTime + ".\n Reason : Erroneous JSON Output Encountered";
                            WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, strMesg);
                            if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                            {
                                string strFilePath = m_TempFolderPath + "\\DeleteFlag.txt";
                                if (!File.Exists(strFilePath))
                                {
                                    File.AppendAllText(strFilePath, "Delete");
                                }
                            }
                            m_StopNotification(ComponentName);
                            return false;
                        }
                        // Any status of 400 or above fails the run. For non-okta endpoints whose
                        // first request did not return 200, this is the status of the bodiless
                        // retry.
                        int iResponseCode = chilkat.ResponseStatusCode;
                        if (iResponseCode > 399)
                        {
                            ErrorString = "Error: REST error response code encountered";

                            DateTime dt = DateTime.Now;
                            // This failure time is formatted as yyyy/MM/dd HH:mm:ss, unlike the
                            // MM/dd/yyyy form used by the other messages.
                            string strDateTime = string.Format("{0}/{1}/{2} {3}:{4}:{5}", dt.Year.ToString(), dt.Month.ToString("00"), dt.Day.ToString("00"), dt.Hour.ToString("00"), dt.Minute.ToString("00"), dt.Second.ToString("00"));
                            string strMesg = "Data Collection failed on : " + strDateTime + ".\n Reason : Internet Connection/Cloud is not available or user is not authorized";
                            WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, strMesg);
                            if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                            {
                                string strFilePath = m_TempFolderPath + "\\DeleteFlag.txt";
                                if (!File.Exists(strFilePath))
                                {
                                    File.AppendAllText(strFilePath, "Delete");
                                }
                            }
                            m_StopNotification(ComponentName);
                            return false;
                        }

                        //Check whether temporary folder is null or limit is reached and assigns new folder
                        if ((m_iJSONFileCount % nLimitFiles == 0) || (m_iJSONFileCount == 0))
                        {
                            // A count of 0 covers both the first page and the reset after reaching
                            // nLimitFiles; a new folder named by the current ticks is then created
                            // under outFolderPath. For example, after 1000 pages the next page
                            // goes to a fresh folder as file 0.
                            m_TempFolderPath = outFolderPath + "\\" + DateTime.Now.Ticks;

                            if (!Directory.Exists(m_TempFolderPath))
                                Directory.CreateDirectory(m_TempFolderPath);
                            if ((m_iJSONFileCount % nLimitFiles) == 0)
                                m_iJSONFileCount = 0;
                        }
                        // Empty bodies are not saved and do not advance the count, but they still
                        // go through the has_more test below.
                        if (!string.IsNullOrEmpty(outputVal))
                        {
                            Chilkat.JsonObject json = new Chilkat.JsonObject();
                            json.Load(outputVal);

                            //  get the indented JSON version:
                            json.EmitCompact = false;

                            // Each page is written under a .txt name and then renamed to .json.
                            // The two names take separate tick readings, so their suffixes can
                            // differ, and a failed rename is ignored and leaves the .txt file in
                            // place.
                            string output_file_path_txt = m_TempFolderPath + "\\Sysazo_" + m_iJSONFileCount + '_' + DateTime.Now.Ticks + ".txt";
                            string output_file_path_json = m_TempFolderPath + "\\Sysazo_" + m_iJSONFileCount + '_' + DateTime.Now.Ticks + ".json";

                            //Commit Sysazo data to Temporary File
                            File.AppendAllText(output_file_path_txt, outputVal);

                            //Renaming the file with .Json extension
                            try
                            {
                                if (!File.Exists(output_file_path_json))
                                    File.Move(output_file_path_txt, output_file_path_json);
                            }
                            catch (Exception)
                            {
                            }
                            // The count rises only for saved pages.
                            m_iJSONFileCount++;


                            // When the file limit is reached
                            if (m_iJSONFileCount == nLimitFiles)
                            {
                                // Reaching the cap marks the full folder with DeleteFlag.txt. The
                                // next page opens a new folder because the count is then a
                                // multiple of nLimitFiles.
                                string strFilePath = m_TempFolderPath + "\\DeleteFlag.txt";
                                File.AppendAllText(strFilePath, "Delete");
                            }

                            DateTime dt = DateTime.Now;
                            string strDateTime = dt.ToString("MM/dd/yyyy HH:mm:ss");
                            string strMesg = "Data Collection Successful on : " + strDateTime;
                            // Success is recorded twice: a message under the AG_COMM node and the
                            // bare time under DP_DB.
                            WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, strMesg);
                            WriteStatusintoRegistry(ComponentName, CloudComponentName, "DP_DB", "DP_DB", strDateTime);
                        }
                        //Check for given condition to differ whether it has next page
                        if (outputVal.EndsWith("\"has_more\": true}"))
                        {
                            // Paging depends on the exact text ending, including the single space
                            // in "has_more": true}, and the last timestamp in the page becomes the
                            // next start time. For ..."timestamp": "T9", ... the key and colon are
                            // 11 characters, and +13 also skips the space and opening quote. After
                            // Remove the text starts at T9, and IndexOf of quote-comma cuts it to
                            // "T9", which is saved to the timestamp file.
                            int iFirst = outputVal.LastIndexOf("timestamp\":");
                            if (iFirst != -1)
                            {
                                outputVal = outputVal.Remove(0, iFirst + 13);
                                int iEnd = outputVal.IndexOf("\",");
                                if (iEnd != -1)
                                {
                                    strstartTime = outputVal.Remove(iEnd);
                                    File.WriteAllText(FileName, strstartTime);
                                }
                                else
                                    break;
                            }
                            else
                                break;
                        }
                        else
                        {
                            // A final page resets the file count, marks the batch folder, saves
                            // the last timestamp and leaves the paging loop, leading to the
                            // five-minute sleep.
                            if (outputVal.EndsWith("\"has_more\": false}"))
                            {
                                //Reset the Logfile Count
                                m_iJSONFileCount = 0;
                                ////Save Time Details
                                //Save Last TimeStamp
                                string strFilePath = m_TempFolderPath + "\\DeleteFlag.txt";
                                File.AppendAllText(strFilePath, "Delete");

                                int iFirst = outputVal.LastIndexOf("timestamp\":");
                                if (iFirst != -1)
                                {
                                    outputVal = outputVal.Remove(0, iFirst + 13);
                                    int iEnd = outputVal.IndexOf("\",");
                                    if (iEnd != -1)
                                    {
                                        strstartTime = outputVal.Remove(iEnd);
                                        File.WriteAllText(FileName, strstartTime);
                                    }

                                }
                                else
                                {
                                    break;
                                }

                                break;
                            }
                            else
                            {
                                // Any other ending means the response is not a recognised page,
                                // and the audit stops with false.
                                if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                                {
                                    string strFilePath = m_TempFolderPath + "\\DeleteFlag.txt";
                                    if (!File.Exists(strFilePath))
                                    {
                                        File.AppendAllText(strFilePath, "Delete");
                                    }
                                }
                                m_StopNotification(ComponentName);
                                return false;
                            }
                        }

                        // Wait 1 second before the next loop iteration.
                        Thread.Sleep(1000);
                    }
                    }
                    catch (Exception ex)
                    {
                     // Exceptions from any page, including parse failures and missing files, end
                     // the audit like the explicit failures, with the full exception text in
                     // ErrorString.
                     ErrorString = ex.ToString();
                     string strDateTime = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                     string strMesg = "Data Collection failed on : " + strDateTime + ".\n Reason : Exception encountered in Connector Section";
                      WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, strMesg);
                    if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                    {
                        string strFilePath = m_TempFolderPath + "\\DeleteFlag.txt";
                        if (!File.Exists(strFilePath))
                        {
                            File.AppendAllText(strFilePath, "Delete");
                        }
                    }
                    m_StopNotification(ComponentName);
                    return false;
                    }

                    // After a completed paging run the thread sleeps five minutes and forces a
                    // garbage collection before m_bContinueAudit is checked.
                    Thread.Sleep(300000); // sleep 5 mintus
                    GC.Collect();
                }
                while (m_bContinueAudit);

            }
            catch (Exception ex)
            {
                // Catches failures outside the paging loop, such as reading or writing the
                // timestamp file.
                ErrorString = ex.ToString();
                string strDateTime = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                string strMesg = "Data Collection failed on : " + strDateTime + ".\n Reason : Exception encountered in Connector Section";
                WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, strMesg);
                if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                {
                    string strFilePath = m_TempFolderPath + "\\DeleteFlag.txt";
                    if (!File.Exists(strFilePath))
                    {
                        File.AppendAllText(strFilePath, "Delete");
                    }
                }
                m_StopNotification(ComponentName);
                return false;
            }
            //Delete the text file to create a new one
            File.Delete(FileName);
            // After a requested stop the timestamp file has just been deleted, so the next
            // StartAudit begins from the current time rather than the saved position.
            if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
            {
                string strFilePath = m_TempFolderPath + "\\DeleteFlag.txt";
                if (!File.Exists(strFilePath))
                {
                    File.AppendAllText(strFilePath, "Delete");
                }
            }
            m_StopNotification(ComponentName);
            return true;


        }
        /// <summary>
        /// Created-after filter for the Box.com feed. It stays empty until the first-token branch
        /// sets it, and is then kept for the life of this instance.
        /// </summary>
        string CompAddingTime = "";

        /// <summary>
        /// Only lowers the flag and returns at once. StartAudit notices it after its current paging
        /// run and sleep, and then returns true.
        /// </summary>
        public bool StopAudit()
        {
            m_bContinueAudit = false;
            return true;
        }

        /// <summary>
        /// Fetches one fixed window, from 70 to 10 minutes before now in UTC, into a new
        /// ticks-named folder under outFolderPath. Returns "Success", an error message or exception
        /// text. Unlike StartAudit it takes the endpoint without tags, adds no "Bearer" prefix and
        /// does not advance m_iJSONFileCount. It writes DeleteFlag.txt on every exit.
        /// </summary>
        public string CollectDelayedEvents(string authenticationString, string outFolderPath, string endPointString, string logPathString, string requestType, string headerKeyName, string headerkeyValue, string parameterKeyName, string parameterkeyValue)
        {
            string returnValue = "Success";
            string temporaryFolder = outFolderPath + "\\" + DateTime.Now.Ticks;
            if (!Directory.Exists(temporaryFolder))
                Directory.CreateDirectory(temporaryFolder);
            string deleteFlagPath = temporaryFolder + "\\DeleteFlag.txt";
            string TimeStampPath = temporaryFolder + "\\TimeFile.txt";
            // Example: at 12:00 UTC the window runs from 10:50 to 11:50, and both bounds are
            // written to TimeFile.txt, one per line.
            DateTime startTime = DateTime.UtcNow;
            var startTimeMinus1Hour = startTime.AddHours(-1);
            var startTimeMinus70Min = startTimeMinus1Hour.AddMinutes(-10);
            string start_time = startTimeMinus70Min.ToString("yyyy-MM-ddTHH:mm:ssZ");
            DateTime endTime = DateTime.UtcNow;
            var endTimeMinus10Min = endTime.AddMinutes(-10);
            string end_time = endTimeMinus10Min.ToString("yyyy-MM-ddTHH:mm:ssZ");

            File.AppendAllText(TimeStampPath, start_time);
            File.AppendAllText(TimeStampPath, "\r\n");
            File.AppendAllText(TimeStampPath, end_time);
            try
            {
                // The ping runs before the empty-argument checks and uses the raw endpoint string.
                if (pingCloud(endPointString) != IPStatus.Success)
                {
                    returnValue = "Error: Failed to ping Cloud";
                    File.AppendAllText(deleteFlagPath, "Delete");
                    return returnValue;
                }


                // When several arguments are empty, the last matching check sets ErrorString, so
                // the request-type message wins over the others.
                if (authenticationString == "" || endPointString == "" || logPathString == "" || requestType == "")
                {
                    if (endPointString == "")
                    {
                        ErrorString = "Error: Got Null EndPoint String";
                    }
                    if (authenticationString == "")
                    {
                        ErrorString = "Error: Got Null Authentication String";
                    }
                    if (logPathString == "")
                    {
                        ErrorString = "Error: Got Null LogPath String";
                    }
                    if (requestType == "")
                    {
                        ErrorString = "Error: Got Null Http Request String";
                    }
                    File.AppendAllText(deleteFlagPath, "Delete");
                    return ErrorString;
                }

                string sAuthenticationToken = authenticationString.Substring(21, authenticationString.IndexOf("</AuthenticationToken>") - 21);
                // The endpoint is taken as given, without EndPoint tags, and split into host and
                // port the same way as in StartAudit.
                string sEndPointName = endPointString;
                string sLogPath = logPathString.Substring(9, logPathString.IndexOf("</LogPath>") - 9);
                string sRequestType = requestType.Substring(13, requestType.IndexOf("</RequestType>") - 13);

                try
                {
                    // Paging loop with the same has_more and timestamp rules as StartAudit. The
                    // new start_time is kept in memory only, and end_time stays fixed.
                    while (true)
                    {
                        Chilkat.Rest chilkat = new Chilkat.Rest();
                        Chilkat.Global chilkatGlobal = new Chilkat.Global();
                        bool sChilkatUnlock = chilkatGlobal.UnlockBundle("YOUR-CHILKAT-UNLOCK-CODE");
                        if (!sChilkatUnlock)
                        {
                            returnValue = "Error: Chilkat Licensing Error";
                            System.IO.File.AppendAllText(deleteFlagPath, "Delete");
                            return returnValue;
                        }
                        bool bTls = true;
                        int sChilkatPort = 443;
                        bool bAutoReconnect = true;
                        // Host and port of "host:port", split as in StartAudit.
                        string sChilkatHost = sEndPointName;
                        if (sEndPointName.Contains(":"))
                        {
                            string[] hostAndPort = sEndPointName.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
                            if (hostAndPort.Length == 2)
                            {
                                sChilkatHost = hostAndPort[0];
                                if (hostAndPort[1] == sEndPointName.Substring(sEndPointName.IndexOf(":") + 1))
                                {
                                    sChilkatPort = Convert.ToInt32(hostAndPort[1]);
                                }
                            }
                        }
                        sChilkatUnlock = chilkat.Connect(sChilkatHost, sChilkatPort, bTls, bAutoReconnect);

                        if (!sChilkatUnlock)
                        {
                            returnValue = "Error: Unable to Connect to API endpoint";
                            File.AppendAllText(deleteFlagPath, "Delete");
                            return returnValue;
                        }

                        Chilkat.JsonObject jsonLimit = new Chilkat.JsonObject();
                        jsonLimit.AppendInt("limit", nLimitRecords);
                        jsonLimit.AddObjectAt(-1, "time");
                        Chilkat.JsonObject time = jsonLimit.ObjectAt(jsonLimit.Size - 1);
                        // Unlike StartAudit, the body bounds the window on both sides with
                        // start_time and end_time inside the "time" object.
                        time.AddStringAt(-1, "start_time", start_time);
                        time.AddStringAt(-1, "end_time", end_time);
                        //Adding required header 
                        string sHeaderNames = headerKeyName.Substring(16, headerKeyName.IndexOf("</HeaderNameInfo>") - 16);
                        string sHeaderValues = headerkeyValue.Substring(20, headerkeyValue.IndexOf("</HeaderKeyValueInfo>") - 20);

                        string[] separatingChars = { "," };
                        string[] headerNameList = sHeaderNames.Split(separatingChars, StringSplitOptions.RemoveEmptyEntries);
                        string[] headerValueList = sHeaderValues.Split(separatingChars, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < headerNameList.Length; i++)
                        {
                            chilkat.AddHeader(headerNameList[i], headerValueList[i]);
                        }
                        // The stripped token is sent as the whole Authorization value; no "Bearer"
                        // prefix is added here.
                        chilkat.AddHeader("Authorization", sAuthenticationToken);

                        //Adding required Query param
                        string sParameterNames = parameterKeyName.Substring(19, parameterKeyName.IndexOf("</ParameterNameInfo>") - 19);
                        string sParameterValues = parameterkeyValue.Substring(23, parameterkeyValue.IndexOf("</ParameterKeyValueInfo>") - 23);
                        string[] queryKey = sParameterNames.Split(separatingChars, StringSplitOptions.RemoveEmptyEntries);
                        string[] queryValue = sParameterValues.Split(separatingChars, StringSplitOptions.RemoveEmptyEntries);

                        for (int i = 0; i < queryKey.Length; i++)
                        {
                            chilkat.AddQueryParam(queryKey[i], queryValue[i]);
                        }

                        //Call Get default Response to chilkat Rest API
                        string outputVal = "";

                        // Always sends the JSON body. There is no okta.com case and no bodiless
                        // retry here.
                        outputVal = chilkat.FullRequestString(sRequestType, sLogPath, jsonLimit.Emit());

                        if (outputVal == null)
                        {
                            returnValue = "Error: Null JSON Output Encountered";
                            File.AppendAllText(deleteFlagPath, "Delete");
                            return returnValue;
                        }
                        // The message set first is replaced by Chilkat's LastErrorText, which is
                        // what the caller receives.
                        if (outputVal.StartsWith("Error"))
                        {
                            returnValue = "Error: Erroneous JSON Output Encountered";
                            File.AppendAllText(deleteFlagPath, "Delete");
                            returnValue = chilkat.LastErrorText;
                            return returnValue;
                        }
                        int iResponseCode = chilkat.ResponseStatusCode;
                        if (iResponseCode > 399)
                        {
                            returnValue = "Error: REST error response code encountered";
                            File.AppendAllText(deleteFlagPath, "Delete");
                            return returnValue;
                        }

                        if (!string.IsNullOrEmpty(outputVal))
                        {
                            Chilkat.JsonObject json = new Chilkat.JsonObject();
                            json.Load(outputVal);

                            //  get the indented JSON version:
                            json.EmitCompact = false;

                            // File names reuse the current m_iJSONFileCount, which this method
                            // never increments, so pages differ only by their tick suffix.
                            string output_file_path_txt = temporaryFolder + "\\Sysazo_" + this.m_iJSONFileCount + '_' + DateTime.Now.Ticks + ".txt";
                            string output_file_path_json = temporaryFolder + "\\Sysazo_" + m_iJSONFileCount + '_' + DateTime.Now.Ticks + ".json";
                            //Commit Sysazo data to Temporary File
                            File.AppendAllText(output_file_path_txt, outputVal);

                            try
                            {
                                //Renaming the file with .Json extension
                                if (!File.Exists(output_file_path_json))
                                    File.Move(output_file_path_txt, output_file_path_json);
                            }
                            catch (Exception)
                            {
                            }
                        }

                        //Check for given condition to differ whether it has next page
                        if (outputVal.EndsWith("\"has_more\": true}"))
                        {
                            int iFirst = outputVal.LastIndexOf("timestamp\":");
                            if (iFirst != -1)
                            {
                                outputVal = outputVal.Remove(0, iFirst + 13);
                                int iEnd = outputVal.IndexOf("\",");
                                if (iEnd != -1)
                                {
                                    start_time = outputVal.Remove(iEnd);
                                }
                                else
                                    break;
                            }
                            else
                                break;
                        }
                        else if (outputVal.EndsWith("\"has_more\": false}"))
                        {
                            // A final page leaves the loop; the folder is marked and "Success" is
                            // returned after the catch blocks.
                            break;
                        }
                        else
                        {
                            // Any ending other than the two has_more forms is returned as a format
                            // error.
                            returnValue = "Error: unwanted Format for JSON Output string encountered";
                            File.AppendAllText(deleteFlagPath, "Delete");
                            return returnValue;
                        }

                        // Wait 1 second before the next loop iteration.
                        Thread.Sleep(1000);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception inside the loop returns its full text instead of a fixed
                    // message.
                    returnValue = ex.ToString();
                    File.AppendAllText(deleteFlagPath, "Delete");
                    return returnValue;
                }

                GC.Collect();
            }
            catch (Exception ex)
            {
                returnValue = ex.ToString();
                File.AppendAllText(deleteFlagPath, "Delete");
                return returnValue;
            }
            // Reached after a final page, or when a has_more page lacks a readable timestamp; both
            // count as success.
            File.AppendAllText(deleteFlagPath, "Delete");
            return "Success";
        }

        #endregion

        /// <summary>
        /// Makes one test request with untagged values. Returns true only when the connect
        /// succeeds, the status is 200, and the body is non-empty and does not start with error
        /// text, a doctype or a line break. UserListjson receives the body, pretty-printed when it
        /// parses as JSON, even when validation then fails. Each step is logged through
        /// WriteErrorLog.
        /// </summary>
        public bool ValidateAuthentication(string endPointString, string authenticationString, string logPathString, string requestType, string headerKeyName, string headerkeyValue, string parameterKeyName, string parameterkeyValue, out string UserListjson)
        {
            WriteErrorLog("Enter in ValidateAuthentication -> " + endPointString);
            bool success = true;
            ErrorString = "Error: Unknown";
            UserListjson = "";
            string[] separatingChars = { "," };
            // The header and parameter lists arrive as plain comma lists without wrapper tags.
            // Values are paired with names by index, so fewer values than names throws, and the
            // catch reports it as invalid input.
            string[] headerNameList = headerKeyName.Split(separatingChars, StringSplitOptions.RemoveEmptyEntries);
            string[] headerValueList = headerkeyValue.Split(separatingChars, StringSplitOptions.RemoveEmptyEntries);
            string[] queryKey = parameterKeyName.Split(separatingChars, StringSplitOptions.RemoveEmptyEntries);
            string[] queryValue = parameterkeyValue.Split(separatingChars, StringSplitOptions.RemoveEmptyEntries);
            Chilkat.Rest chilkat = new Chilkat.Rest();
            try
            {
                Chilkat.Global chilkatGlobal = new Chilkat.Global();
                success = chilkatGlobal.UnlockBundle("YOUR-CHILKAT-UNLOCK-CODE");
                if (!success)
                {
                    ErrorString = "License failure, Please contact sales@vendor.example.";
                    WriteErrorLog("Chilkat License Failed");
                    return success;
                }
                //  Connect to the REST server with wssl(wss also ok)

                bool bTls = true;
                int sPort = 443;
                bool bAutoReconnect = true;
                // Host and port are split as in StartAudit. The host part then replaces
                // endPointString, so the okta.com check below looks at the host only.
                string portText = endPointString.Substring(endPointString.IndexOf(":") + 1);
                if (endPointString.Contains(":"))
                {
                    string[] splitString = { ":" };
                    string[] hostAndPort = endPointString.Split(splitString, StringSplitOptions.RemoveEmptyEntries);
                    if (hostAndPort.Length == 2)
                    {
                        endPointString = hostAndPort[0];
                        if (hostAndPort[1] == portText)
                        {
                            sPort = Convert.ToInt32(hostAndPort[1]);
                        }
                    }
                }
                success = chilkat.Connect(endPointString, sPort, bTls, bAutoReconnect);
                if (!success)
                {
                    ErrorString = "Please check the internet connection/endpoint.";
                    WriteErrorLog("End Point not Connected -> " + endPointString);
                    return success;
                }

                // An empty JSON object serves as the request body for non-okta endpoints.
                Chilkat.JsonObject jsonLimit = new Chilkat.JsonObject();

                //Adding required header 
                for (int i = 0; i < headerNameList.Length; i++)
                {
                    chilkat.AddHeader(headerNameList[i], headerValueList[i]);
                }
                chilkat.AddHeader("Authorization", authenticationString);

                //Adding required Query param
                for (int i = 0; i < queryKey.Length; i++)
                {
                    chilkat.AddQueryParam(queryKey[i], queryValue[i]);
                }

                //Call Get default Response to chilkat Rest API
                string outputVal = "";
                if (endPointString.Contains("okta.com"))
                {
                    outputVal = chilkat.FullRequestNoBody(requestType, logPathString);
                }
                else
                {
                    outputVal = chilkat.FullRequestString(requestType, logPathString, jsonLimit.Emit());

                    if (chilkat.ResponseStatusCode != 200)
                    {
                        outputVal = chilkat.FullRequestNoBody(requestType, logPathString);
                    }
                }

                // JSON Validation :29/8/22
                if (ValidateJSON(outputVal))
                {
                    // UserListjson is filled before the status check, so callers get the response
                    // text even when validation fails.
                    UserListjson = ParseJson(outputVal);
                }
                else
                {
                    UserListjson = outputVal;
                }

                int iResponseCode = chilkat.ResponseStatusCode;

                WriteErrorLog("Status Code -> " + iResponseCode.ToString());


                //error status code handled: 29/8/22
                if (iResponseCode != 200)
                {
                    // Any status other than 200, including other 2xx codes, fails with a message
                    // from ErrorCodeParse.
                    ErrorString = ErrorCodeParse(iResponseCode);
                    WriteErrorLog("OutPut With Error  -> " + outputVal.ToString());
                    return false;
                }

                //Json Validation
                if (outputVal == null || outputVal == "")
                {
                    // Reached only with status 200, so this catches an empty body from a
                    // successful request.
                    ErrorString = "Please provide a valid input.";
                    WriteErrorLog("OutPut is Null or Empty -> ");
                    return false;
                }
                // Bodies that begin with a carriage return or line feed are rejected as well as
                // error text and HTML.
                if (outputVal.StartsWith("Error") || outputVal.StartsWith("<!DOCTYPE") || outputVal.StartsWith("\r") || outputVal.StartsWith("\n"))
                {
                    ErrorString = "Please provide a valid input.";
                    WriteErrorLog("OutPut With Error -> " + outputVal);
                    return false;
                }

                WriteErrorLog("OutPut -> " + outputVal);

            }
            catch (Exception ex)
            {
                // Exceptions such as mismatched header lists or a bad port number all yield the
                // same input message; the detail goes only to the log.
                ErrorString = "Please provide a valid input.";
                WriteErrorLog("Exception in Validation -> " + ex.Message.ToString());
                return false;
            }
            return success;
        }

        /// <summary>
        /// Returns jsonText indented. An object goes through JObject.Parse. Anything else, e.g.
        /// "[1,2]", fails that parse and is copied token by token into an indented JsonTextWriter
        /// instead.
        /// </summary>
        public string ParseJson(string jsonText)
        {
            //For indenting a JSON string

            JObject parsed = null;



            try
            {

                parsed = JObject.Parse(jsonText);

                return parsed.ToString();

            }

            catch (Exception)
            {
                using (StringWriter stringWriter = new StringWriter())
                {

                    using (JsonTextWriter jsonWriter = new JsonTextWriter(stringWriter) { Formatting = Newtonsoft.Json.Formatting.Indented })

                    using (JsonTextReader jsonReader = new JsonTextReader(new StringReader(jsonText)) { CloseInput = true })

                    {

                        // Errors while copying are swallowed, so malformed input yields whatever
                        // was written before the error, possibly an empty string.
                        try

                        {

                            jsonWriter.WriteToken(jsonReader);

                        }

                        catch
                        {

                        }

                    }

                    return stringWriter.ToString();

                }
            }
        }

        /// <summary>
        /// True when the text parses as any JSON token, so "42", "[1]" and "{}" all pass and "abc"
        /// fails. Any exception counts as false.
        /// </summary>
        public bool ValidateJSON(string s)
        {
            try
            {
                JToken.Parse(s);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Maps a status code to a user-facing message. 204, 400, 403 and 404 share the generic
        /// text, and any unlisted code, e.g. 502, gets the default.
        /// </summary>
        public string ErrorCodeParse(int errorCode)
        {
            // Maps the REST status code to a message for the user

            string RetVal = "";    // If status code validation not success.

            switch (errorCode)
            {
                case 204:
                    RetVal = "Please provide a valid input.";
                    break;
                case 400:
                    RetVal = "Please provide a valid input.";
                    break;
                case 401:
                    RetVal = "User is not authorized. Please provide a valid input.";
                    break;
                case 403:
                    RetVal = "Please provide a valid input.";
                    break;
                case 404:
                    RetVal = "Please provide a valid input.";
                    break;
                case 405:
                    RetVal = "Given request type is not allowed. Please provide a valid input.";
                    break;
                case 500:
                    RetVal = "Cloud component is not responding for this request. Please provide a valid input.";
                    break;
                case 503:
                    RetVal = "Cloud component is unavailable.";
                    break;
                default:
                    RetVal = "Cloud component is not responding to this request. Please provide a valid input.";
                    break;
            }
            return RetVal;
        }

        /// <summary>
        /// Lists team members with one POST to /2/team/members/list, sending an empty JSON object
        /// and a Bearer token. Returns the body only on status 200 when it does not start with
        /// "Error". A failed ping, unlock or connect, or any exception, returns an empty string.
        /// The endpoint is used as the host on port 443 with no host:port splitting.
        /// </summary>
        public string GetUsersDetail(string endPointString, string authenticationString)
        {
            // The token is cut out before the try, so an AuthenticationToken value without its
            // closing tag throws to the caller.
            string sAuthenticationToken = authenticationString.Substring(21, authenticationString.IndexOf("</AuthenticationToken>") - 21);
            string returnValue = "";

            // Returns an empty string without connecting when the ping does not succeed.
            if (pingCloud(endPointString) != IPStatus.Success)
                return returnValue;

            Chilkat.Rest chilkat = new Chilkat.Rest();
            try
            {
                Chilkat.Global chilkatGlobal = new Chilkat.Global();
                bool sChilkatUnlock = chilkatGlobal.UnlockBundle("YOUR-CHILKAT-UNLOCK-CODE");
                if (!sChilkatUnlock)
                    return returnValue;
                bool bTls = true;
                int sChilkatPort = 443;
                bool bAutoReconnect = true;
                sChilkatUnlock = chilkat.Connect(endPointString, sChilkatPort, bTls, bAutoReconnect);

                if (!sChilkatUnlock)
                    return returnValue;

                Chilkat.JsonObject jsonLimit = new Chilkat.JsonObject();


                //Adding required header 
                chilkat.AddHeader("Content-Type", "application/json");

                chilkat.AddHeader("Authorization", "Bearer " + sAuthenticationToken);

                string outputResponseVal = chilkat.FullRequestString("POST", "/2/team/members/list", jsonLimit.Emit());

                int iResponseCode = chilkat.ResponseStatusCode;

                if (outputResponseVal != null && !outputResponseVal.StartsWith("Error") && iResponseCode == 200)
                {
                    returnValue = outputResponseVal;
                }
            }
            catch (Exception)
            {
                return "";
            }

            return returnValue;
        }
        /// <summary>
        /// Pings with a 32-byte zero buffer and a three-second timeout, retrying at most twice more
        /// and only when the reply is TimedOut. Other statuses return at once, and any exception,
        /// e.g. an unresolvable name, is reported as BadDestination.
        /// </summary>
        public IPStatus pingCloud(string EndPointName)
        {
            try
            {
                var pingSender = new Ping();
                var address = EndPointName;
                var buffer = new byte[32];
                var timeout = 3000;
                var pingOptions = new PingOptions();
                PingReply reply = pingSender.Send(address, timeout, buffer, pingOptions);
                if (reply.Status == IPStatus.TimedOut)
                {
                    reply = pingSender.Send(address, timeout, buffer, pingOptions);
                    if (reply.Status == IPStatus.TimedOut)
                    {
                        reply = pingSender.Send(address, timeout, buffer, pingOptions);
                    }
                }
                return reply.Status;
            }
            catch (Exception)
            {
                return IPStatus.BadDestination;
            }
        }

        /// <summary>
        /// Writes one string value under HKLM, building the key chain level by level down to the
        /// node; CreateSubKey before each OpenSubKey makes sure every level exists. 64-bit systems
        /// use the Wow6432Node branch. Needs write access to HKLM; exceptions propagate to the
        /// caller, and the return value is always true.
        /// </summary>
        public bool WriteStatusintoRegistry(string strComponentName, string strComponentType, string strNode, string strKeyName, string strKeyValue)
        {
            if (Environment.Is64BitOperatingSystem)
            {
                RegistryKey regKey;
                regKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\" + "Wow6432Node", true);
                // The suite key is created and opened twice, so the chain holds two nested keys of
                // the same name above ActLogs.
                regKey.CreateSubKey("SysazoAuditor Suite");
                regKey = regKey.OpenSubKey("SysazoAuditor Suite", true);
                regKey.CreateSubKey("SysazoAuditor Suite");
                regKey = regKey.OpenSubKey("SysazoAuditor Suite", true);
                regKey.CreateSubKey("ActLogs");
                regKey = regKey.OpenSubKey("ActLogs", true);
                regKey.CreateSubKey(strComponentName);
                regKey = regKey.OpenSubKey(strComponentName, true);
                regKey.CreateSubKey(strComponentType);
                regKey = regKey.OpenSubKey(strComponentType, true);
                regKey.CreateSubKey(strNode);
                regKey = regKey.OpenSubKey(strNode, true);
                // SetValue overwrites any earlier value with the same name, so only the latest
                // status per name is kept.
                regKey.SetValue(strKeyName, strKeyValue);
            }
            else
            {
                RegistryKey regKey;
                regKey = Registry.LocalMachine.OpenSubKey("Software", true);
                regKey.CreateSubKey("SysazoAuditor Suite");
                regKey = regKey.OpenSubKey("SysazoAuditor Suite", true);
                regKey.CreateSubKey("SysazoAuditor Suite");
                regKey = regKey.OpenSubKey("SysazoAuditor Suite", true);
                regKey.CreateSubKey("ActLogs");
                regKey = regKey.OpenSubKey("ActLogs", true);
                regKey.CreateSubKey(strComponentName);
                regKey = regKey.OpenSubKey(strComponentName, true);
                regKey.CreateSubKey(strComponentType);
                regKey = regKey.OpenSubKey(strComponentType, true);
                regKey.CreateSubKey(strNode);
                regKey = regKey.OpenSubKey(strNode, true);
                regKey.SetValue(strKeyName, strKeyValue);
            }

            return true;
        }

        //For Parsing Json Output :: 4/7/22
        public List<string> GetNodeInformation(string jsonStr)
        {
            // Lists the leaf field paths of a JSON document into ObjNames and returns that shared
            // list. ".tag" is renamed to "dotTag" first, so that key appears without its dot in
            // the paths.
            List<string> lstNames = new List<string>();
            jsonStr = jsonStr.Replace(".tag", "dotTag");

            JObject json = null;
            try
            {
                json = JObject.Parse(jsonStr);
            }
            catch (Exception)
            {
            }
            // When the text is not an object, a top-level array is wrapped as {"Array": [...]} so
            // GetFieldNames still starts from an object. Text that is neither stays unchanged, and
            // GetFieldNames records its error.
            if (json == null)
            {
                try
                {
                    // DeserializeObject only confirms the text is valid JSON. JArray.Parse then
                    // fails for anything other than an array, leaving jsonStr as it was.
                    JsonConvert.DeserializeObject(jsonStr);
                    var json2 = JArray.Parse(jsonStr);
                    jsonStr = JsonConvert.SerializeObject(new { Array = json2 });
                }
                catch (Exception)
                {
                }
            }

            GetFieldNames(jsonStr, "", true);
            return ObjNames;
        }

        /// <summary>
        /// Recursively walks one JSON text and appends each non-container property to ObjNames with
        /// its parent path; nested objects and arrays are re-serialized and walked again. The top
        /// call passes an empty parent, so first-level container names are left out. For
        /// {"a":{"b":{"c":1}},"d":2} the names added are "b/c" and "d". The returned list holds
        /// only the leaf names found at this level.
        /// </summary>
        public List<string> GetFieldNames(string jsonStr, string strParentField, bool bIfParent)
        {
            List<string> nodes = new List<string>();
            try
            {
                dynamic itemResponse = JsonConvert.DeserializeObject(jsonStr);
                JObject data;

                dynamic item = itemResponse.Root ?? itemResponse.First ?? itemResponse;

                if (item != null)
                {
                    bool isContinue = true;

                    while (isContinue)
                    {
                        item = item.First ?? item;
                        if (item.GetType() == typeof(JObject) || item.GetType() == typeof(JValue) || item.GetType() == typeof(JArray) || item == null)
                        {
                            isContinue = false;
                        }
                    }
                }
                if (item != null)
                {
                    if (item.GetType() == typeof(JObject))
                    {
                        // Only direct properties are listed here; nested containers go to a
                        // recursive call as JSON text.
                        data = JObject.FromObject(item);
                        foreach (JProperty kp in data.Properties())
                        {
                            if ((kp.Value.GetType() == typeof(JObject)) || (kp.Value.GetType() == typeof(JArray)))
                            {
                                // With bIfParent true the container's own name is dropped, while
                                // deeper containers add their name to the path.
                                if (bIfParent)
                                    GetFieldNames(kp.Value.ToString(), "", false);
                                else if (strParentField == "")
                                    GetFieldNames(kp.Value.ToString(), strParentField + kp.Name, false);
                                else
                                    GetFieldNames(kp.Value.ToString(), strParentField + '/' + kp.Name, false);
                            }
                            else
                            {
                                // nodes gets the bare name while ObjNames gets the slash-joined
                                // path, e.g. "c" and "b/c".
                                nodes.Add(kp.Name);
                                if (strParentField == "")
                                    ObjNames.Add(strParentField + kp.Name);
                                else
                                    ObjNames.Add(strParentField + '/' + kp.Name);

                            }
                        }

                    }
                    else if (item.GetType() == typeof(JValue))
                    {
                        // A bare value adds an empty entry to the returned list but nothing to
                        // ObjNames.
                        nodes.Add(string.Empty);
                    }
                }

            }
            catch (Exception)
            {
                // Errors, such as text that is not JSON, are recorded in ErrorString, and the
                // names gathered so far are kept.
                ErrorString = "Unable to get field name from the Output";
            }
            return nodes;
        }

        /// <summary>
        /// Rebuilds the field lists in ParserMetaData\Mapping.xml from CustomMapping.txt in
        /// filePath. Each of the eight sections (Who, When, What, Where, From, Operation,
        /// ObjectName, ObjectType) is cleared and refilled with one FieldSource per comma-separated
        /// entry, each path segment becoming a Name element. The file is then saved in place.
        /// </summary>
        public void UpdateMappingXMLFile(string filePath)
        {
            List<string> Who = new List<string>();
            List<string> When = new List<string>();
            List<string> What = new List<string>();
            List<string> Where = new List<string>();
            List<string> From = new List<string>();
            List<string> Operation = new List<string>();
            List<string> ObjectName = new List<string>();
            List<string> ObjectType = new List<string>();

            string mappingFilePath = filePath + "\\CustomMapping.txt";

            using (StreamReader reader = new StreamReader(mappingFilePath))

            {
                // Each line has NULs turned into spaces and then every space removed, so names
                // cannot contain spaces. A line such as "<Who>actor/login, ip</Who>" yields the
                // entries "actor/login" and "ip".
                while (reader.Peek() >= 0)
                {
                    string line = reader.ReadLine();

                    line = line.Trim();

                    line = line.Replace('\0', ' ');
                    line = line.Replace(" ", "");

                    if (line.Contains("<Who>"))
                    {
                        line = line.Replace("<Who>", "");
                        line = line.Replace("</Who>", "");
                        string[] source = line.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < source.Length; i++)
                        {
                            Who.Add(source[i]);
                        }
                    }
                    if (line.Contains("<When>"))
                    {
                        line = line.Replace("<When>", "");
                        line = line.Replace("</When>", "");
                        string[] source = line.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < source.Length; i++)
                        {
                            When.Add(source[i]);
                        }
                    }
                    if (line.Contains("<What>"))
                    {
                        line = line.Replace("<What>", "");
                        line = line.Replace("</What>", "");
                        string[] source = line.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < source.Length; i++)
                        {
                            What.Add(source[i]);
                        }
                    }
                    if (line.Contains("<Where>"))
                    {
                        line = line.Replace("<Where>", "");
                        line = line.Replace("</Where>", "");
                        string[] source = line.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < source.Length; i++)
                        {
                            Where.Add(source[i]);
                        }
                    }
                    if (line.Contains("<From>"))
                    {
                        line = line.Replace("<From>", "");
                        line = line.Replace("</From>", "");
                        string[] source = line.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < source.Length; i++)
                        {
                            From.Add(source[i]);
                        }
                    }
                    if (line.Contains("<Operation>"))
                    {
                        line = line.Replace("<Operation>", "");
                        line = line.Replace("</Operation>", "");
                        string[] source = line.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < source.Length; i++)
                        {
                            Operation.Add(source[i]);
                        }
                    }
                    if (line.Contains("<ObjectName>"))
                    {
                        line = line.Replace("<ObjectName>", "");
                        line = line.Replace("</ObjectName>", "");
                        string[] source = line.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < source.Length; i++)
                        {
                            ObjectName.Add(source[i]);
                        }
                    }
                    if (line.Contains("<ObjectType>"))
                    {
                        line = line.Replace("<ObjectType>", "");
                        line = line.Replace("</ObjectType>", "");
                        string[] source = line.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < source.Length; i++)
                        {
                            ObjectType.Add(source[i]);
                        }
                    }
                }
            }

            XmlDocument doc = new XmlDocument();
            {
                // Mapping.xml is looked up under ParserMetaData below filePath, the same folder
                // that holds CustomMapping.txt.
                filePath = filePath + "\\ParserMetaData\\";

                string strRulesfile = filePath + "Mapping.xml";
                doc.Load(strRulesfile);

                XmlNodeList whoNodes = doc.GetElementsByTagName("Who");
                XmlNodeList whenNodes = doc.GetElementsByTagName("When");
                XmlNodeList whatNodes = doc.GetElementsByTagName("What");
                XmlNodeList whereNodes = doc.GetElementsByTagName("Where");
                XmlNodeList operationNodes = doc.GetElementsByTagName("Operation");
                XmlNodeList fromNodes = doc.GetElementsByTagName("From");
                XmlNodeList objectNameNodes = doc.GetElementsByTagName("ObjectName");
                XmlNodeList objectTypeNodes = doc.GetElementsByTagName("ObjectType");

                // RemoveAll drops every child and attribute of each matching element anywhere in
                // the document, so old field lists are gone before the new ones are added.
                foreach (XmlNode node in whoNodes) { node.RemoveAll(); }
                foreach (XmlNode node in whenNodes) { node.RemoveAll(); }
                foreach (XmlNode node in whatNodes) { node.RemoveAll(); }
                foreach (XmlNode node in whereNodes) { node.RemoveAll(); }
                foreach (XmlNode node in operationNodes) { node.RemoveAll(); }
                foreach (XmlNode node in fromNodes) { node.RemoveAll(); }
                foreach (XmlNode node in objectNameNodes) { node.RemoveAll(); }
                foreach (XmlNode node in objectTypeNodes) { node.RemoveAll(); }




                //Who  Node Process Start
                XmlElement nodeFromSource = (XmlElement)doc.SelectSingleNode("FieldsMapping/Who");
                // Who, When, What, Where and Operation are not created when missing; the
                // FieldsSource lookup then finds nothing and the first entry's AppendChild throws.
                // Mapping.xml must therefore contain these sections whenever CustomMapping.txt
                // lists entries for them.
                if (nodeFromSource != null)
                {
                    XmlElement newFieldsSource = doc.CreateElement("FieldsSource");
                    newFieldsSource.InnerText = "";
                    nodeFromSource.AppendChild(newFieldsSource);
                }
                // SelectSingleNode takes the first FieldsSource under the first matching section;
                // after the clearing above, that is the one just appended.
                nodeFromSource = (XmlElement)doc.SelectSingleNode("FieldsMapping/Who/FieldsSource");
                if (nodeFromSource != null)
                {
                    XmlElement detachedFieldsSource = doc.CreateElement("FieldsSource");
                    detachedFieldsSource.InnerText = "";
                }
                // Example: the entry "actor/login" becomes
                // <FieldSource><Name>actor</Name><Name>login</Name></FieldSource>, and an entry
                // without a slash gives a single Name.
                for (int i = 0; i < Who.Count; i++)
                {
                    XmlElement fieldSource = doc.CreateElement("FieldSource");
                    fieldSource.InnerText = "";
                    nodeFromSource.AppendChild(fieldSource);
                    string fieldPath = Who[i];
                    if (fieldPath.Contains("/"))
                    {
                        string[] pathParts = fieldPath.Split(new[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                        for (int j = 0; j < pathParts.Length; j++)
                        {
                            XmlElement nameElement = doc.CreateElement("Name");
                            nameElement.InnerText = pathParts[j];
                            fieldSource.AppendChild(nameElement);
                        }

                    }
                    else
                    {

                        XmlElement nameElement = doc.CreateElement("Name");
                        nameElement.InnerText = fieldPath;
                        fieldSource.AppendChild(nameElement);
                    }
                }
                //Who  Node Process Over


                //Time  Node Process Start
                nodeFromSource = (XmlElement)doc.SelectSingleNode("FieldsMapping/When");
                if (nodeFromSource != null)
                {

                    XmlElement newFieldsSource = doc.CreateElement("FieldsSource");
                    newFieldsSource.InnerText = "";
                    nodeFromSource.AppendChild(newFieldsSource);
                }
                nodeFromSource = (XmlElement)doc.SelectSingleNode("FieldsMapping/When/FieldsSource");
                if (nodeFromSource != null)
                {
                    XmlElement detachedFieldsSource = doc.CreateElement("FieldsSource");
                    detachedFieldsSource.InnerText = "";
                }
                for (int i = 0; i < When.Count; i++)
                {
                    XmlElement fieldSource = doc.CreateElement("FieldSource");
                    fieldSource.InnerText = "";
                    nodeFromSource.AppendChild(fieldSource);
                    string fieldPath = When[i];
                    if (fieldPath.Contains("/"))
                    {
                        string[] pathParts = fieldPath.Split(new[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                        for (int j = 0; j < pathParts.Length; j++)
                        {
                            XmlElement nameElement = doc.CreateElement("Name");
                            nameElement.InnerText = pathParts[j];
                            fieldSource.AppendChild(nameElement);
                        }
                    }
                    else
                    {
                        XmlElement nameElement = doc.CreateElement("Name");
                        nameElement.InnerText = fieldPath;
                        fieldSource.AppendChild(nameElement);
                    }
                }
                //Time  Node Process Over


                //What  Node Process Start
                nodeFromSource = (XmlElement)doc.SelectSingleNode("FieldsMapping/What");
                if (nodeFromSource != null)
                {

                    XmlElement newFieldsSource = doc.CreateElement("FieldsSource");
                    newFieldsSource.InnerText = "";
                    nodeFromSource.AppendChild(newFieldsSource);
                }
                nodeFromSource = (XmlElement)doc.SelectSingleNode("FieldsMapping/What/FieldsSource");
                if (nodeFromSource != null)
                {
                    XmlElement detachedFieldsSource = doc.CreateElement("FieldsSource");
                    detachedFieldsSource.InnerText = "";
                }
                for (int i = 0; i < What.Count; i++)
                {
                    XmlElement fieldSource = doc.CreateElement("FieldSource");
                    fieldSource.InnerText = "";
                    nodeFromSource.AppendChild(fieldSource);
                    string fieldPath = What[i];
                    if (fieldPath.Contains("/"))
                    {
                        string[] pathParts = fieldPath.Split(new[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                        for (int j = 0; j < pathParts.Length; j++)
                        {
                            XmlElement nameElement = doc.CreateElement("Name");
                            nameElement.InnerText = pathParts[j];
                            fieldSource.AppendChild(nameElement);
                        }

                    }
                    else
                    {

                        XmlElement nameElement = doc.CreateElement("Name");
                        nameElement.InnerText = fieldPath;
                        fieldSource.AppendChild(nameElement);
                    }
                }
                //What  Node Process Over


                //Where  Node Process Start
                nodeFromSource = (XmlElement)doc.SelectSingleNode("FieldsMapping/Where");
                if (nodeFromSource != null)
                {

                    XmlElement newFieldsSource = doc.CreateElement("FieldsSource");
                    newFieldsSource.InnerText = "";
                    nodeFromSource.AppendChild(newFieldsSource);
                }
                nodeFromSource = (XmlElement)doc.SelectSingleNode("FieldsMapping/Where/FieldsSource");
                if (nodeFromSource != null)
                {
                    XmlElement detachedFieldsSource = doc.CreateElement("FieldsSource");
                    detachedFieldsSource.InnerText = "";
                }
                for (int i = 0; i < Where.Count; i++)
                {
                    XmlElement fieldSource = doc.CreateElement("FieldSource");
                    fieldSource.InnerText = "";
                    nodeFromSource.AppendChild(fieldSource);
                    string fieldPath = Where[i];
                    if (fieldPath.Contains("/"))
                    {
                        string[] pathParts = fieldPath.Split(new[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                        for (int j = 0; j < pathParts.Length; j++)
                        {
                            XmlElement nameElement = doc.CreateElement("Name");
                            nameElement.InnerText = pathParts[j];
                            fieldSource.AppendChild(nameElement);
                        }

                    }
                    else
                    {

                        XmlElement nameElement = doc.CreateElement("Name");
                        nameElement.InnerText = fieldPath;
                        fieldSource.AppendChild(nameElement);
                    }
                }
                //Where  Node Process Over

                //Operation  Node Process Start
                nodeFromSource = (XmlElement)doc.SelectSingleNode("FieldsMapping/Operation");
                if (nodeFromSource != null)
                {

                    XmlElement newFieldsSource = doc.CreateElement("FieldsSource");
                    newFieldsSource.InnerText = "";
                    nodeFromSource.AppendChild(newFieldsSource);
                }
                nodeFromSource = (XmlElement)doc.SelectSingleNode("FieldsMapping/Operation/FieldsSource");
                if (nodeFromSource != null)
                {
                    XmlElement detachedFieldsSource = doc.CreateElement("FieldsSource");
                    detachedFieldsSource.InnerText = "";
                }
                for (int i = 0; i < Operation.Count; i++)
                {
                    XmlElement fieldSource = doc.CreateElement("FieldSource");
                    fieldSource.InnerText = "";
                    nodeFromSource.AppendChild(fieldSource);
                    string fieldPath = Operation[i];
                    if (fieldPath.Contains("/"))
                    {
                        string[] pathParts = fieldPath.Split(new[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                        for (int j = 0; j < pathParts.Length; j++)
                        {
                            XmlElement nameElement = doc.CreateElement("Name");
                            nameElement.InnerText = pathParts[j];
                            fieldSource.AppendChild(nameElement);
                        }

                    }
                    else
                    {

                        XmlElement nameElement = doc.CreateElement("Name");
                        nameElement.InnerText = fieldPath;
                        fieldSource.AppendChild(nameElement);
                    }
                }
                //Operation  Node Process Over


                //From  Node Process Start
                nodeFromSource = (XmlElement)doc.SelectSingleNode("FieldsMapping");
                // From, ObjectName and ObjectType are added under FieldsMapping when missing, so
                // these three sections exist after saving whenever FieldsMapping does.
                if (nodeFromSource != null && doc.SelectSingleNode("FieldsMapping/From") == null)
                {

                    XmlElement newSection = doc.CreateElement("From");
                    newSection.InnerText = "";
                    nodeFromSource.AppendChild(newSection);
                }
                nodeFromSource = (XmlElement)doc.SelectSingleNode("FieldsMapping/From");
                if (nodeFromSource != null)
                {

                    XmlElement newFieldsSource = doc.CreateElement("FieldsSource");
                    newFieldsSource.InnerText = "";
                    nodeFromSource.AppendChild(newFieldsSource);
                }
                nodeFromSource = (XmlElement)doc.SelectSingleNode("FieldsMapping/From/FieldsSource");
                if (nodeFromSource != null)
                {
                    XmlElement detachedFieldsSource = doc.CreateElement("FieldsSource");
                    detachedFieldsSource.InnerText = "";
                }
                for (int i = 0; i < From.Count; i++)
                {
                    XmlElement fieldSource = doc.CreateElement("FieldSource");
                    fieldSource.InnerText = "";
                    nodeFromSource.AppendChild(fieldSource);
                    string fieldPath = From[i];
                    if (fieldPath.Contains("/"))
                    {
                        string[] pathParts = fieldPath.Split(new[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                        for (int j = 0; j < pathParts.Length; j++)
                        {
                            XmlElement nameElement = doc.CreateElement("Name");
                            nameElement.InnerText = pathParts[j];
                            fieldSource.AppendChild(nameElement);
                        }

                    }
                    else
                    {

                        XmlElement nameElement = doc.CreateElement("Name");
                        nameElement.InnerText = fieldPath;
                        fieldSource.AppendChild(nameElement);
                    }
                }
                nodeFromSource = (XmlElement)doc.SelectSingleNode("FieldsMapping");
                if (nodeFromSource != null && doc.SelectSingleNode("FieldsMapping/ObjectName") == null)
                {

                    XmlElement newSection = doc.CreateElement("ObjectName");
                    newSection.InnerText = "";
                    nodeFromSource.AppendChild(newSection);
                }
                nodeFromSource = (XmlElement)doc.SelectSingleNode("FieldsMapping/ObjectName");
                if (nodeFromSource != null)
                {

                    XmlElement newFieldsSource = doc.CreateElement("FieldsSource");
                    newFieldsSource.InnerText = "";
                    nodeFromSource.AppendChild(newFieldsSource);
                }
                nodeFromSource = (XmlElement)doc.SelectSingleNode("FieldsMapping/ObjectName/FieldsSource");
                if (nodeFromSource != null)
                {
                    XmlElement detachedFieldsSource = doc.CreateElement("FieldsSource");
                    detachedFieldsSource.InnerText = "";
                }
                for (int i = 0; i < ObjectName.Count; i++)
                {
                    XmlElement fieldSource = doc.CreateElement("FieldSource");
                    fieldSource.InnerText = "";
                    nodeFromSource.AppendChild(fieldSource);
                    string fieldPath = ObjectName[i];
                    if (fieldPath.Contains("/"))
                    {
                        string[] pathParts = fieldPath.Split(new[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                        for (int j = 0; j < pathParts.Length; j++)
                        {
                            XmlElement nameElement = doc.CreateElement("Name");
                            nameElement.InnerText = pathParts[j];
                            fieldSource.AppendChild(nameElement);
                        }

                    }
                    else
                    {

                        XmlElement nameElement = doc.CreateElement("Name");
                        nameElement.InnerText = fieldPath;
                        fieldSource.AppendChild(nameElement);
                    }
                }

                nodeFromSource = (XmlElement)doc.SelectSingleNode("FieldsMapping");
                if (nodeFromSource != null && doc.SelectSingleNode("FieldsMapping/ObjectType") == null)
                {

                    XmlElement newSection = doc.CreateElement("ObjectType");
                    newSection.InnerText = "";
                    nodeFromSource.AppendChild(newSection);
                }
                nodeFromSource = (XmlElement)doc.SelectSingleNode("FieldsMapping/ObjectType");
                if (nodeFromSource != null)
                {

                    XmlElement newFieldsSource = doc.CreateElement("FieldsSource");
                    newFieldsSource.InnerText = "";
                    nodeFromSource.AppendChild(newFieldsSource);
                }
                nodeFromSource = (XmlElement)doc.SelectSingleNode("FieldsMapping/ObjectType/FieldsSource");
                if (nodeFromSource != null)
                {
                    XmlElement detachedFieldsSource = doc.CreateElement("FieldsSource");
                    detachedFieldsSource.InnerText = "";
                }
                for (int i = 0; i < ObjectType.Count; i++)
                {
                    XmlElement fieldSource = doc.CreateElement("FieldSource");
                    fieldSource.InnerText = "";
                    nodeFromSource.AppendChild(fieldSource);
                    string fieldPath = ObjectType[i];
                    if (fieldPath.Contains("/"))
                    {
                        string[] pathParts = fieldPath.Split(new[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                        for (int j = 0; j < pathParts.Length; j++)
                        {
                            XmlElement nameElement = doc.CreateElement("Name");
                            nameElement.InnerText = pathParts[j];
                            fieldSource.AppendChild(nameElement);
                        }

                    }
                    else
                    {

                        XmlElement nameElement = doc.CreateElement("Name");
                        nameElement.InnerText = fieldPath;
                        fieldSource.AppendChild(nameElement);
                    }
                }
                // Saving overwrites Mapping.xml. An exception from reading either file or loading
                // the XML propagates to the caller before anything is written.
                doc.Save(strRulesfile);
            }

        }

        /// <summary>
        /// Reports how target differs from source, one line per difference, recursing into nested
        /// objects and arrays. Only the keys of source are checked, so keys present only in target
        /// are not reported. Nested keys appear without their parent path.
        /// </summary>
        public static StringBuilder CompareObjects(JObject source, JObject target)
        {
            StringBuilder builder = new StringBuilder();

            foreach (KeyValuePair<string, JToken> item in source)
            {
                if (item.Value.Type == JTokenType.Object)
                {
                    if (target.GetValue(item.Key) == null)
                    {
                        builder.Append("Key " + item.Key + " not found" + Environment.NewLine);
                    }
                    else if (target.GetValue(item.Key).Type != JTokenType.Object)
                    {
                        builder.Append("Key " + item.Key + " is not an object in target" + Environment.NewLine);
                    }
                    else
                    {
                        builder.Append(CompareObjects(item.Value.ToObject<JObject>(), target.GetValue(item.Key).ToObject<JObject>()));
                    }
                }
                else if (item.Value.Type == JTokenType.Array)
                {
                    if (target.GetValue(item.Key) == null)
                    {
                        builder.Append("Key " + item.Key + " not found" + Environment.NewLine);
                    }
                    else if (target.GetValue(item.Key).Type != JTokenType.Array)
                    {
                        builder.Append("Key " + item.Key + " is not an array in target" + Environment.NewLine);
                    }
                    else
                    {
                        builder.Append(CompareArrays(item.Value.ToObject<JArray>(), target.GetValue(item.Key).ToObject<JArray>(), item.Key));
                    }
                }
                else
                {
                    // Don't use JValue.Equals as it might result in conversions e.g. homogenizing decimal and integer for JsonTextReader with parametrized FloatParseHandling
                    // via code JsonConvert.DeserializeObject<object>(json, new JsonSerializerSettings { FloatParseHandling = FloatParseHandling.Decimal });
                    JToken first = item.Value;
                    // second is null only when target lacks the key. DeepEquals compares value
                    // type as well as value, so 1 and 1.0 are reported as different.
                    JToken second = target.GetValue(item.Key);

                     if (second == null)
                    {
                        builder.Append("Key " + item.Key + " not found" + Environment.NewLine);
                    } else if (!JToken.DeepEquals(first, second))
                    {
                        // Example: source {"a":1} against target {"a":2} appends "Key a: 1 !=  2".
                        builder.Append("Key " + item.Key + ": " + item.Value + " !=  " + target.Property(item.Key).Value + Environment.NewLine);
                    }
                }
            }

            return builder;
        }

        /// <summary>
        /// Compares element by element up to source's length, so extra target elements are ignored.
        /// A missing target element counts as an empty object when the source element is an object,
        /// making each of its keys "not found"; otherwise it counts as the empty string. [1,2]
        /// against [1] under the name "b" gives "Key b[1]: 2 != ".
        /// </summary>
        public static StringBuilder CompareArrays(JArray source, JArray target, string arrayName = "")
        {
            StringBuilder builder = new StringBuilder();

            for (int i = 0; i < source.Count; i++)
            {
                JToken first = source[i];

                // Objects are compared key by key only when the target element is also an object
                // or is absent. An object against a plain value falls to the DeepEquals branch and
                // is reported as one difference.
                if (first.Type == JTokenType.Object && (i >= target.Count || target[i].Type == JTokenType.Object))
                {
                    JToken second = i >= target.Count ? new JObject() : target[i];
                    builder.Append(CompareObjects(first.ToObject<JObject>(), second.ToObject<JObject>()));
                }
                else
                {
                    
                    JToken second = i >= target.Count ? "" : target[i];

                    if (!JToken.DeepEquals(first, second))
                    {
                        if (string.IsNullOrEmpty(arrayName))
                        {
                            builder.Append("Index " + i + ": " + first + " != " + second + Environment.NewLine);
                        }
                        else
                        {
                            builder.Append("Key " + arrayName + "[" + i + "]" + ": " + first + " != " + second + Environment.NewLine);
                        }
                    }
                }
            }

            return builder;
        }

        /// <summary>
        /// Reverses EncryptString. It strips NULs, reverses the text, reads two hex digits at a
        /// time and XORs each byte with the same constant. Example: "96" reversed is "69"; 0x69 =
        /// 105, and 105 XOR 9000 = 9025, whose low byte 65 gives "A". An odd trailing digit is read
        /// on its own, and invalid hex makes Convert.ToByte throw to the caller.
        /// </summary>
        public static string DecryptString(string input)
        {
            input = input.Replace("\0", "");

            // This reversal undoes the final reversal in EncryptString, restoring both the byte
            // order and the digit order within each pair.
            input = new string(input.Reverse().ToArray());
            // where input is the hex coded encrypted string
            int length = input.Length;
            string strOutput = "";
            while (input.Length > 0)
            {
                // Hex coding for a couple of bytes
                string strByte = input.Length > 1 ? input.Substring(0, 2) : input;
                input = input.Length > 2 ? input.Substring(2) : "";

                byte bByte = Convert.ToByte(strByte, 16);
                int iByte = bByte;

                // Decrypt
                iByte ^= 9000;  // XOR

                // The cast keeps only the low byte, so only the low byte of the constant affects
                // the result.
                bByte = (byte)iByte;  // convert int to byte
                strOutput += (char)bByte;
            }
            return strOutput;
        }
        /// <summary>
        /// XORs each character code with the constant, keeps the low byte and writes it as two
        /// uppercase hex digits, then reverses the whole string. Example: "A" is 65; 65 XOR 9000 =
        /// 9065, whose low byte 105 is "69", and the reversal gives "96". A round trip through
        /// DecryptString holds for characters up to U+00FF, since one byte is kept per character.
        /// </summary>
        public static string EncryptString(string input)
        {
            int length = input.Length;
            string strOutput = string.Empty;
            for (int i = 0; i < length; i++)
            {
                int iByte = input[i];
                // Encrypt
                iByte ^= 9000;  // XOR
                byte bByte = (byte)iByte;

                strOutput += bByte.ToString("X2");
            }
            strOutput = new string(strOutput.Reverse().ToArray());
            return strOutput;
        }

        /// <summary>
        /// Base folder for the log, filled once from the executing assembly's folder on first use
        /// and shared by all instances.
        /// </summary>
        static string m_LogPath = "";

        /// <summary>
        /// Appends a time-stamped line to UALogs\Log.txt, then deletes every .txt file in that
        /// folder larger than 1 MB, Log.txt included. The log therefore restarts empty once it
        /// passes that size, and all errors are swallowed.
        /// </summary>
        internal static void WriteErrorLog(string Errors)
        {
            try
            {
                if (string.IsNullOrEmpty(m_LogPath))
                    m_LogPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string sFilePath = m_LogPath + "\\UALogs";

                if (!Directory.Exists(sFilePath))
                    Directory.CreateDirectory(sFilePath);

                File.AppendAllText(sFilePath + "\\Log.txt", DateTime.Now.ToString() + "    " + Errors + Environment.NewLine);
                // The cleanup runs on every call and checks each .txt file in the folder, not just
                // Log.txt.
                var files = Directory.EnumerateFiles(sFilePath, "*.txt");
                foreach (string currentFile in files)
                {
                    if (File.Exists(currentFile))
                    {
                        if (GetFileSizeInMB(currentFile) > 1.00)
                            File.Delete(currentFile);
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Returns the size in megabytes as bytes/1024/1024, e.g. 1572864 bytes gives 1.5. A file
        /// that cannot be read reports 0.0, and so WriteErrorLog never deletes it.
        /// </summary>
        internal static double GetFileSizeInMB(string str_FilePath)
        {
            double dblFileSize = 0.0;
            try
            {
                FileInfo objFI = new FileInfo(str_FilePath);
                long lngFileSize = objFI.Length;

                dblFileSize = lngFileSize / 1024f / 1024f;
            }
            catch (Exception)
            {
            }
            return dblFileSize;
        }
    }
}
