/*
 * Pulls paged JSON event data from a REST endpoint signed with OAuth 1.0 (HMAC-SHA256) through
 * Chilkat, saves each page as a .json file in tick-named folders, and records run status under
 * HKEY_LOCAL_MACHINE. StartAudit is the long-running loop: it unwraps tag-wrapped settings from
 * the properties, resumes from a start time kept in ConnectorTimeStamp.txt, fetches pages while a
 * body ends with has_more true, then sleeps five minutes and repeats until StopAudit clears
 * m_bContinueAudit. CollectDelayedEvents makes one pass over a fixed window ending ten minutes
 * ago, and ValidateAuthentication and GetUsersDetail each make a single call. GetNodeInformation
 * and GetFieldNames gather field paths from a sample response into ObjNames, and
 * UpdateMappingXMLFile writes paths listed in CustomMapping.txt into Mapping.xml.
 */
using Chilkat;
using ConnectorInterfaces;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Xml;

namespace Clouds
{
    /// <summary>
    /// Instance state is shared across the audit and mapping methods: ConsumerKey, ConsumerSecret,
    /// m_iJSONFileCount and ObjNames are read and written by more than one public method, so calls
    /// that overlap on one instance see each other's values. The string properties are set by the
    /// host before StartAudit, and three of them are overwritten with their unwrapped inner text
    /// during the call.
    /// </summary>
    public class OAuth1 : IConnector
    {
        #region Variables

        /// <summary>
        /// Sent as the "limit" member of every request body, so each page request asks for 1000
        /// records, e.g. {"limit":1000,"time":{...}}.
        /// </summary>
        public const int nLimitRecords = 1000;
        /// <summary>
        /// Number of saved pages per output folder in StartAudit: when m_iJSONFileCount reaches
        /// 1000 the folder gets DeleteFlag.txt and the next saved page opens a new tick-named
        /// folder.
        /// </summary>
        public const int nLimitFiles = 1000;

        /// <summary>
        /// Cleared by StopAudit; StartAudit tests it only after each five-minute sleep, so a stop
        /// takes effect at the end of the current cycle and never interrupts paging.
        /// </summary>
        private bool m_bContinueAudit = true;
        /// <summary>
        /// Folder used by WriteErrorLog; static and unrelated to the LogPath property, it is filled
        /// with the running assembly's directory on first use.
        /// </summary>
        static private string m_LogPath = "";
        /// <summary>
        /// Pages saved into the current folder, also used in file names. It survives across
        /// StartAudit cycles and is reset to 0 on a has_more false page or when a new folder opens
        /// at a multiple of nLimitFiles.
        /// </summary>
        private int m_iJSONFileCount;
        /// <summary>
        /// Current output folder of StartAudit, empty until the first page opens one. Failure paths
        /// mark it with DeleteFlag.txt only when it is non-empty and the directory exists.
        /// </summary>
        private string m_TempFolderPath = "";
        /// <summary>
        /// Start time sent as time.start_time; StartAudit replaces the initial value before the
        /// first request with a UTC yyyy-MM-ddTHH:mm:ssZ string, and later with the last timestamp
        /// of each page, taken verbatim from the body.
        /// </summary>
        private string strstartTime = DateTime.MinValue.ToString();
        /// <summary>
        /// Used as the component-type level of every registry status key that StartAudit writes.
        /// </summary>
        private string CloudComponentName = "Universal";
        /// <summary>
        /// Filled by StartAudit and CollectDelayedEvents from the split authentication string and
        /// copied into a new Chilkat OAuth1 signer for every page request.
        /// </summary>
        private string ConsumerKey = "";
        private string ConsumerSecret = "";
        /// <summary>
        /// Field paths gathered by GetFieldNames; created once in the constructor and never
        /// cleared, so successive GetNodeInformation calls on one instance return a growing list.
        /// </summary>
        private List<string> ObjNames;
        #endregion
        /// <summary>
        /// These properties arrive wrapped in tags, e.g. EndPointName as
        /// &lt;EndPoint&gt;host&lt;/EndPoint&gt; in text form; StartAudit cuts each wrapper off at
        /// a fixed offset equal to the opening tag's length.
        /// </summary>
        public string AuthenticationString { get; set; }
        public string ComponentName { get; set; }
        public string ErrorString { get; set; }
        /// <summary>
        /// Raised with ComponentName when StartAudit ends normally and on most of its failure
        /// returns; the signer and SetAuthOAuth1 failures return without raising it.
        /// </summary>
        public event Action<string> StopNotification;
        public string EndPointName { get; set; }
        /// <summary>
        /// Holds the request path that follows the host, not a log location: it forms both the
        /// signed OAuth URL and the path of the REST request.
        /// </summary>
        public string LogPath { get; set; }
        public string RequestType { get; set; }
        /// <summary>
        /// HeaderName with HeaderKeyValue, and ParameterName with ParameterKeyValue, are
        /// tag-wrapped comma lists whose entries pair up by position.
        /// </summary>
        public string HeaderName { get; set; }
        public string HeaderKeyValue { get; set; }
        public string ParameterName { get; set; }
        public string ParameterKeyValue { get; set; }
        public string RefreshToken { get; set; }
        /// <summary>
        /// Blocks the calling thread for the whole audit, sleeping one second between pages and
        /// five minutes between passes. It returns false after a failure, usually with a message
        /// written under the AG_COMM registry node, and returns true only when the loop ends
        /// because StopAudit cleared m_bContinueAudit. Preconditions: the wrapped properties are
        /// freshly set, the header and parameter properties are non-null, and outFolderPath has at
        /// least seven characters.
        /// </summary>
        public bool StartAudit(string outFolderPath)
        {
            // Default message, replaced by the specific message of whichever check fails below.
            ErrorString = "Error: Unknown";
            string strErrorString;
            // Each setting is checked for empty before unwrapping, because Substring with a fixed
            // start offset throws on an empty string.
            if (EndPointName == "")
            {
                ErrorString = "Error: Got Null EndPoint String";
                DateTime TimeWithDate = DateTime.Now;
                string strRunTime = TimeWithDate.ToString("MM/dd/yyyy HH:mm:ss");
                strErrorString = "Data Collection failed on : " + strRunTime + ".\n Reason : Null EndPoint String Encountered in Connector Section";
                WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, strErrorString);
                StopNotification(ComponentName);
                return false;
            }
            // Unwraps <EndPoint>api.host:8443</EndPoint> to api.host:8443: 10 is the length of the
            // opening tag and the length runs up to the closing tag. The result replaces the
            // property, so it must be wrapped again before another StartAudit call on this
            // instance.
            EndPointName = EndPointName.Substring(10, (EndPointName.IndexOf("</EndPoint>") - 10));
            if (LogPath == "")
            {
                ErrorString = "Error: Got Null LogPath String";
                DateTime TimeWithDate = DateTime.Now;
                string strRunTime = TimeWithDate.ToString("MM/dd/yyyy HH:mm:ss");
                strErrorString = "Data Collection failed on : " + strRunTime + ".\n Reason : Null LogPath String Encountered in Connector Section";
                WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, strErrorString);
                StopNotification(ComponentName);
                return false;
            }
            // The opening LogPath tag is 9 characters long, so a wrapped /v1/events comes out as
            // /v1/events.
            LogPath = LogPath.Substring(9, (LogPath.IndexOf("</LogPath>") - 9));
            if (RequestType == "")
            {
                ErrorString = "Error: Got Null Https RequestType String";
                DateTime TimeWithDate = DateTime.Now;
                string strRunTime = TimeWithDate.ToString("MM/dd/yyyy HH:mm:ss");
                strErrorString = "Data Collection failed on : " + strRunTime + ".\n Reason : Null Https RequestType String Encountered in Connector Section";
                WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, strErrorString);
                StopNotification(ComponentName);
                return false;
            }
            // The opening RequestType tag is 13 characters long, leaving the bare HTTP verb, which
            // is used both in the OAuth signature and as the request method.
            RequestType = RequestType.Substring(13, (RequestType.IndexOf("</RequestType>") - 13));
            if (AuthenticationString == "")
            {
                ErrorString = "Error: Got Null Authentication String";
                DateTime TimeWithDate = DateTime.Now;
                string strRunTime = TimeWithDate.ToString("MM/dd/yyyy HH:mm:ss");
                strErrorString = "Data Collection failed on : " + strRunTime + ".\n Reason : Null Authentication String Encountered in Connector Section";
                WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, strErrorString);
                StopNotification(ComponentName);
                return false;
            }
            // Splitting on all four tags with empty entries removed turns the ConsumerKey k and
            // ConsumerSecret s wrappers into the two tokens k and s; any other text between or
            // around the tags, even whitespace, adds a token and fails the exactly-two check.
            string[] stringSeparators = new string[] { "<ConsumerKey>", "</ConsumerKey>", "<ConsumerSecret>", "</ConsumerSecret>" };
            var tokens = AuthenticationString.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);
            if (tokens.Length == 2)
            {
                ConsumerKey = tokens[0];
                ConsumerSecret = tokens[1];
            }
            else
            {
                ErrorString = "Error: Unable to tokenize Input Authentication String";
                DateTime TimeWithDate = DateTime.Now;
                string strRunTime = TimeWithDate.ToString("MM/dd/yyyy HH:mm:ss");
                strErrorString = "Data Collection failed on : " + strRunTime + ".\n Reason : Input Authentication String Tokenization Error.";
                WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, strErrorString);
                StopNotification(ComponentName);
                return false;
            }
            // Offsets are the opening-tag lengths: 16 for HeaderNameInfo and 20 for
            // HeaderKeyValueInfo, each counted with its angle brackets.
            string strHeader = HeaderName.Substring(16, (HeaderName.IndexOf("</HeaderNameInfo>") - 16));
            string strHeaderKeyValue = HeaderKeyValue.Substring(20, (HeaderKeyValue.IndexOf("</HeaderKeyValueInfo>") - 20));

            // Names and values are matched by position, e.g. names Accept,X-Id with values
            // application/json,7. The loops index the value array with the name index, so each
            // value list must be at least as long as its name list, or an IndexOutOfRangeException
            // reaches a catch block.
            stringSeparators = new string[] { "," };
            var strHeaderSplit = strHeader.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);
            var strHeaderKeyValueSplit = strHeaderKeyValue.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);
            // 19 and 23 are the lengths of the ParameterNameInfo and ParameterKeyValueInfo opening
            // tags.
            string strParam = ParameterName.Substring(19, (ParameterName.IndexOf("</ParameterNameInfo>") - 19));
            string strParamKeyValue = ParameterKeyValue.Substring(23, ((ParameterKeyValue.IndexOf("</ParameterKeyValueInfo>")) - 23));
            var strParamSplit = strParam.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);
            var strParamKeyValueSplit = strParamKeyValue.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);
            // The last seven characters of outFolderPath are dropped before the file name is
            // added, e.g. D:\Out\abcdefg gives D:\Out\ConnectorTimeStamp.txt; this file carries
            // the resume point from one run to the next.
            string strTimeFilePath = outFolderPath.Substring(0, outFolderPath.Length - 7);
            strTimeFilePath += "ConnectorTimeStamp.txt";
            try
            {
                // A failed reachability check ends the audit before any signer or connection is
                // built.
                if (pingCloud(EndPointName) != IPStatus.Success)
                {
                    ErrorString = "Error: Failed to ping Cloud";
                    DateTime TimeWithDate = DateTime.Now;
                    string strRunTime = TimeWithDate.ToString("MM/dd/yyyy HH:mm:ss");
                    strErrorString = "Data Collection failed on : " + strRunTime + ".\n Reason : Failed to ping Cloud";
                    WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, strErrorString);
                    // Marks an existing output folder with DeleteFlag.txt; the Exists check keeps
                    // this path from appending to a flag file that is already there.
                    if (m_TempFolderPath != "" && System.IO.Directory.Exists(m_TempFolderPath))
                    {
                        string strDeleteFlag = m_TempFolderPath + "\\DeleteFlag.txt";
                        if (System.IO.File.Exists(strDeleteFlag) == false)
                        {
                            System.IO.File.AppendAllText(strDeleteFlag, "Delete");
                        }
                    }
                    StopNotification(ComponentName);
                    return false;
                }
                bool bRead = false;
                // Resume step: a value written earlier in the Z form parses back to local time,
                // and ToUniversalTime returns it to the same UTC instant in the request's format.
                if (System.IO.File.Exists(strTimeFilePath) == true)
                {
                    strstartTime = System.IO.File.ReadAllText(strTimeFilePath);
                    strstartTime = strstartTime.Trim();
                    DateTime dtime;
                    if (DateTime.TryParse(strstartTime, out dtime) == true)
                    {
                        strstartTime = dtime.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ");
                        bRead = true;
                    }
                }
                // A missing or unparseable file starts collection from the current UTC time and
                // rewrites the file, so a first run collects only events after it starts.
                if (System.IO.File.Exists(strTimeFilePath) == false || bRead == false)
                {
                    strstartTime = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ");
                    System.IO.File.WriteAllText(strTimeFilePath, strstartTime);
                }
                // Outer cycle: one full paging pass, then a five-minute sleep, repeated while
                // m_bContinueAudit is true.
                do
                {
                    // Rechecks after unwrapping, since a wrapper with nothing inside passes the
                    // first checks but leaves an empty value. When several are empty, the last
                    // matching check decides ErrorString, while the registry message always names
                    // the authentication string.
                    if (AuthenticationString == "" || EndPointName == "" || LogPath == "" || RequestType == "")
                    {
                        if (EndPointName == "")
                        {
                            ErrorString = "Error: Got Null EndPoint String";
                        }
                        if (AuthenticationString == "")
                        {
                            ErrorString = "Error: Got Null Authentication String";
                        }
                        if (LogPath == "")
                        {
                            ErrorString = "Error: Got Null LogPath String";
                        }
                        if (RequestType == "")
                        {
                            ErrorString = "Error: Got Null Http Request String";
                        }
                        DateTime TimeWithDate = DateTime.Now;
                        string strRunTime = TimeWithDate.ToString("MM/dd/yyyy HH:mm:ss");
                        strErrorString = "Data Collection failed on : " + strRunTime + ".\n Reason : Null Authentication String Encountered in Connector Section";
                        WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, strErrorString);
                        if (m_TempFolderPath != "" && System.IO.Directory.Exists(m_TempFolderPath))
                        {
                            string strDeleteFlag = m_TempFolderPath + "\\DeleteFlag.txt";
                            if (System.IO.File.Exists(strDeleteFlag) == false)
                            {
                                System.IO.File.AppendAllText(strDeleteFlag, "Delete");
                            }
                        }
                        StopNotification(ComponentName);
                        return false;
                    }

                    try
                    {
                        // Paging loop: each pass builds a new signer, connection and body, fetches
                        // one page, saves it, and then continues from the page's last timestamp or
                        // leaves through break or return.
                        while (true)
                        {
                            Global glob = new Global();
                            // The Chilkat bundle is unlocked again on every page; a failed unlock
                            // stops the audit with the licensing message.
                            bool success = glob.UnlockBundle("YOUR_CHILKAT_UNLOCK_CODE");
                            if (success != true)
                            {
                                ErrorString = "Error: Chilkat Licensing Error";
                                DateTime TimeWithDate = DateTime.Now;
                                string strRunTime = TimeWithDate.ToString("MM/dd/yyyy HH:mm:ss");
                                strErrorString = "Data Collection failed on : " + strRunTime + ".\n Reason : Rest Dependent Component Licensing Error";
                                WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, strErrorString);
                                if (m_TempFolderPath != "" && System.IO.Directory.Exists(m_TempFolderPath))
                                {
                                    string strDeleteFlag = m_TempFolderPath + "\\DeleteFlag.txt";
                                    if (System.IO.File.Exists(strDeleteFlag) == false)
                                    {
                                        System.IO.File.AppendAllText(strDeleteFlag, "Delete");
                                    }
                                }
                                StopNotification(ComponentName);
                                return false;
                            }
                            // The signer gets the consumer pair, HMAC-SHA256, the full https URL
                            // of host plus path, each name/value parameter pair, the HTTP verb and
                            // a fresh nonce from GenNonce(32). An exception here returns false
                            // with no registry message.
                            Chilkat.OAuth1 OAuth1 = new Chilkat.OAuth1();

                            try
                            {
                                OAuth1.ConsumerKey = ConsumerKey;
                                OAuth1.ConsumerSecret = ConsumerSecret;
                                OAuth1.SignatureMethod = "HMAC-SHA256";
                                OAuth1.OauthUrl = "https://" + EndPointName + LogPath;
                                for (int i = 0; i < strParamSplit.Length; i++)
                                {
                                    OAuth1.AddParam(strParamSplit[i], strParamKeyValueSplit[i]);
                                }
                                OAuth1.OauthMethod = RequestType;
                                OAuth1.GenNonce(32);
                            }
                            catch (Exception ex)
                            {
                                ErrorString = "Unable to connect to Cloud. Please provide a valid input.";
                                return false;
                            }

                            Chilkat.Rest rest = new Chilkat.Rest();

                            bool bUseQueryParams = true;
                            // Passing true has Chilkat carry the OAuth 1.0 values in the query
                            // string rather than an Authorization header; a false result returns
                            // false with no registry message.
                            bool bSuccess = rest.SetAuthOAuth1(OAuth1, bUseQueryParams);

                            if (!bSuccess)
                            {
                                ErrorString = "Please provide a valid input.";
                                return bSuccess;
                            }
                            bool bTls = true;
                            int port = 443;
                            bool bAutoReconnect = true;
                            string[] strEndPointSplit;
                            string strHost = EndPointName;
                            // portText is everything after the first colon, or the whole string
                            // when there is none. With exactly two colon-separated parts, the
                            // first is the host and the second the port, e.g. api.host:8443 gives
                            // host api.host and port 8443; with no colon, or more than one, the
                            // whole value is the host on port 443. A non-numeric port makes
                            // Convert.ToInt32 throw into the catch below.
                            string portText = EndPointName.Substring(EndPointName.IndexOf(":") + 1);
                            if (EndPointName.Contains(":"))
                            {
                                stringSeparators = new string[] { ":" };
                                strEndPointSplit = EndPointName.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);
                                if (strEndPointSplit.Length == 2)
                                {
                                    strHost = strEndPointSplit[0];
                                    if (strEndPointSplit[1] == portText)
                                    {
                                        port = Convert.ToInt32(strEndPointSplit[1]);
                                    }
                                }
                            }
                            // TLS connection with auto-reconnect; a refused connection stops the
                            // audit with its own registry message.
                            success = rest.Connect(strHost, port, bTls, bAutoReconnect);
                            if (!success)
                            {
                                ErrorString = "Error: Unable to Connect to API endpoint";
                                DateTime TimeWithDate = DateTime.Now;
                                string strRunTime = TimeWithDate.ToString("MM/dd/yyyy HH:mm:ss");
                                strErrorString = "Data Collection failed on : " + strRunTime + ".\n Reason : Unable to Connect to API endpoint";
                                WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, strErrorString);
                                if (m_TempFolderPath != "" && System.IO.Directory.Exists(m_TempFolderPath))
                                {
                                    string strDeleteFlag = m_TempFolderPath + "\\DeleteFlag.txt";
                                    if (System.IO.File.Exists(strDeleteFlag) == false)
                                    {
                                        System.IO.File.AppendAllText(strDeleteFlag, "Delete");
                                    }
                                }
                                StopNotification(ComponentName);
                                return false;
                            }

                            // Builds {"limit":1000,"time":{"start_time":...}}; AddObjectAt(-1)
                            // appends at the end, so ObjectAt(Size - 1) returns the new time
                            // object for filling.
                            JsonObject jsonrest = new JsonObject();

                            jsonrest.AppendInt("limit", nLimitRecords);

                            jsonrest.AddObjectAt(-1, "time");

                            Chilkat.JsonObject timejson = jsonrest.ObjectAt(jsonrest.Size - 1);

                            timejson.AddStringAt(-1, "start_time", strstartTime);

                            // Headers are added on every pass because the Rest object is rebuilt
                            // for each page.
                            for (int i = 0; i < strHeaderSplit.Length; i++)
                            {
                                rest.AddHeader(strHeaderSplit[i], strHeaderKeyValueSplit[i]);
                            }
                            // Sends the same verb and path that the signer was given, with the
                            // JSON body.
                            string resp = rest.FullRequestString(RequestType, LogPath, jsonrest.Emit());
                            if (resp == null)
                            {
                                ErrorString = "Error: Null JSON Output Encountered";
                                DateTime TimeWithDate = DateTime.Now;
                                string strRunTime = TimeWithDate.ToString("MM/dd/yyyy HH:mm:ss");
                                strErrorString = "Data Collection failed on : " + strRunTime + ".\n Reason : Null JSON Output Encountered";
                                WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, strErrorString);
                                if (m_TempFolderPath != "" && System.IO.Directory.Exists(m_TempFolderPath))
                                {
                                    string strDeleteFlag = m_TempFolderPath + "\\DeleteFlag.txt";
                                    if (System.IO.File.Exists(strDeleteFlag) == false)
                                    {
                                        System.IO.File.AppendAllText(strDeleteFlag, "Delete");
                                    }
                                }
                                StopNotification(ComponentName);
                                return false;
                            }
                            // A body that starts with Error or with an HTML doctype counts as a
                            // failed call even when the status code is below 400.
                            if (resp.StartsWith("Error") || resp.StartsWith("<!DOCTYPE"))
                            {
                                ErrorString = "Error: Erroneous JSON Output Encountered";
                                DateTime TimeWithDate = DateTime.Now;
                                string strRunTime = TimeWithDate.ToString("MM/dd/yyyy HH:mm:ss");
                                strErrorString = "Data Collection failed on : " + strRunTime + ".\n Reason : Erroneous JSON Output Encountered";
                                WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, strErrorString);
                                if (m_TempFolderPath != "" && System.IO.Directory.Exists(m_TempFolderPath))
                                {
                                    string strDeleteFlag = m_TempFolderPath + "\\DeleteFlag.txt";
                                    if (System.IO.File.Exists(strDeleteFlag) == false)
                                    {
                                        System.IO.File.AppendAllText(strDeleteFlag, "Delete");
                                    }
                                }
                                StopNotification(ComponentName);
                                return false;
                            }
                            // Only codes above 399 count as failures, so 2xx and 3xx responses go
                            // on to be saved. This message formats its run time in year/month/day
                            // order.
                            int respStatusCode = rest.ResponseStatusCode;
                            if (respStatusCode > 399)
                            {
                                ErrorString = "Error: REST error response code encountered";
                                DateTime currTime = DateTime.Now;
                                string strRunTime = string.Format("{0}/{1}/{2} {3}:{4}:{5}", currTime.Year.ToString(), currTime.Month.ToString("00"), currTime.Day.ToString("00"), currTime.Hour.ToString("00"), currTime.Minute.ToString("00"), currTime.Second.ToString("00"));
                                strErrorString = "Data Collection failed on : " + strRunTime + ".\n Reason : Internet Connection/Cloud is not available or user is not authorized";
                                WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, strErrorString);
                                if (m_TempFolderPath != "" && System.IO.Directory.Exists(m_TempFolderPath))
                                {
                                    string strDeleteFlag = m_TempFolderPath + "\\DeleteFlag.txt";
                                    if (System.IO.File.Exists(strDeleteFlag) == false)
                                    {
                                        System.IO.File.AppendAllText(strDeleteFlag, "Delete");
                                    }
                                }
                                StopNotification(ComponentName);
                                return false;
                            }
                            // Opens a new tick-named subfolder of outFolderPath when the count is
                            // a multiple of nLimitFiles, which includes 0. E.g. after pages 0 to
                            // 999 the count is 1000 and the folder is flagged; the next page
                            // resets the count to 0 and writes into a fresh folder. A has_more
                            // false page also resets the count, so each pass starts a new folder.
                            if (m_iJSONFileCount % nLimitFiles == 0 || m_iJSONFileCount == 0)
                            {
                                m_TempFolderPath = outFolderPath + "\\" + DateTime.Now.Ticks.ToString();
                                if (!System.IO.Directory.Exists(m_TempFolderPath))
                                {
                                    System.IO.Directory.CreateDirectory(m_TempFolderPath);
                                }
                                if (m_iJSONFileCount % nLimitFiles == 0)
                                {
                                    m_iJSONFileCount = 0;
                                }
                            }

                            // The body is written under a .txt name and then renamed to .json, so
                            // a .json file appears only once its whole content is on disk. The two
                            // names take separate tick readings; if the .json name exists or the
                            // move throws, the .txt file stays in place.
                            if (!string.IsNullOrEmpty(resp))
                            {
                                JsonObject jsonOutput = new JsonObject();
                                jsonOutput.Load(resp);
                                jsonOutput.EmitCompact = false;
                                string strOutFilePath = m_TempFolderPath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".txt";
                                string strJSONOutputFilePath = m_TempFolderPath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".json";
                                System.IO.File.AppendAllText(strOutFilePath, resp);
                                try
                                {
                                    if (System.IO.File.Exists(strJSONOutputFilePath) == false)
                                    {
                                        System.IO.File.Move(strOutFilePath, strJSONOutputFilePath);
                                    }
                                }
                                catch (Exception ex)
                                {
                                }
                                // Counts the saved page; at exactly nLimitFiles the folder is
                                // flagged, and the next page opens a new one through the check
                                // above.
                                m_iJSONFileCount++;
                                if (m_iJSONFileCount == nLimitFiles)
                                {
                                    string strDeleteFlag = m_TempFolderPath + "\\DeleteFlag.txt";
                                    System.IO.File.AppendAllText(strDeleteFlag, "Delete");
                                }
                                // Success is recorded per page: a message under the AG_COMM node
                                // and the bare run time under the DP_DB node.
                                DateTime TimeWithDate = DateTime.Now;
                                string strRunTime = TimeWithDate.ToString("MM/dd/yyyy HH:mm:ss");
                                strErrorString = "Data Collection Successful on : " + strRunTime;
                                WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, strErrorString);
                                WriteStatusintoRegistry(ComponentName, CloudComponentName, "DP_DB", "DP_DB", strRunTime);
                            }
                            // Paging depends on the exact end of the body text: ending with
                            // has_more true continues, has_more false ends this pass, and any
                            // other ending, such as trailing whitespace, no space after the colon
                            // or has_more not being the last member, stops the audit with false.
                            if (resp.EndsWith("\"has_more\": true}"))
                            {
                                // Takes the last timestamp in the body as the next start time.
                                // Removing up to LastIndexOf + 13 skips the 11 characters of
                                // timestamp with its closing quote and colon, plus a space and the
                                // opening quote; the value then runs to the next quote followed by
                                // a comma, e.g. "timestamp": "abc", gives abc. It is also written
                                // to ConnectorTimeStamp.txt so a restart resumes here; if either
                                // marker is missing the pass ends.
                                int timestampIndex = resp.LastIndexOf("timestamp\":");
                                if (timestampIndex != -1)
                                {
                                    resp = resp.Remove(0, timestampIndex + 13);
                                    int quoteCommaIndex = resp.IndexOf("\",");
                                    if (quoteCommaIndex != -1)
                                    {
                                        strstartTime = resp.Remove(quoteCommaIndex);
                                        System.IO.File.WriteAllText(strTimeFilePath, strstartTime);
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                                else
                                {
                                    break;
                                }
                            }
                            else if (resp.EndsWith("\"has_more\": false}"))
                            {
                                m_iJSONFileCount = 0;
                                string strDeleteFlag = m_TempFolderPath + "\\DeleteFlag.txt";
                                System.IO.File.AppendAllText(strDeleteFlag, "Delete");
                                var timestampIndex = resp.LastIndexOf("timestamp\":");
                                if (timestampIndex == -1)
                                {
                                    break;
                                }
                                resp = resp.Remove(0, timestampIndex + 13);
                                var quoteCommaIndex = resp.IndexOf("\",");
                                if (quoteCommaIndex == -1)
                                {
                                    break;
                                }
                                strstartTime = resp.Remove(quoteCommaIndex);
                                System.IO.File.WriteAllText(strTimeFilePath, strstartTime);
                                break;
                            }
                            else
                            {
                                // Unrecognised ending: the folder is flagged and the audit returns
                                // false without writing a registry message.
                                if (m_TempFolderPath != "" && System.IO.Directory.Exists(m_TempFolderPath))
                                {
                                    string strDeleteFlag = m_TempFolderPath + "\\DeleteFlag.txt";
                                    if (System.IO.File.Exists(strDeleteFlag) == false)
                                    {
                                        System.IO.File.AppendAllText(strDeleteFlag, "Delete");
                                    }
                                }
                                StopNotification(ComponentName);
                                return false;
                            }
                            System.Threading.Thread.Sleep(1000);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception inside the pass, including index errors from mismatched
                        // header lists and a non-numeric port, ends the audit here with the full
                        // exception text in ErrorString.
                        ErrorString = ex.ToString();
                        DateTime TimeWithDate = DateTime.Now;
                        string strRunTime = TimeWithDate.ToString("MM/dd/yyyy HH:mm:ss");
                        strErrorString = "Data Collection failed on : " + strRunTime + ".\n Reason : Exception encountered in Connector Section";
                        WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, strErrorString);
                        if (m_TempFolderPath != "" && System.IO.Directory.Exists(m_TempFolderPath))
                        {
                            string strDeleteFlag = m_TempFolderPath + "\\DeleteFlag.txt";
                            if (System.IO.File.Exists(strDeleteFlag) == false)
                            {
                                System.IO.File.AppendAllText(strDeleteFlag, "Delete");
                            }
                        }
                        StopNotification(ComponentName);
                        return false;
                    }
                    // Five-minute pause (300000 ms) between passes; m_bContinueAudit is tested
                    // only after it, so StopAudit can take up to that long plus the current pass
                    // to end StartAudit.
                    System.Threading.Thread.Sleep(300000);
                    GC.Collect();
                }
                while (m_bContinueAudit);
            }
            catch (Exception ex)
            {
                // Catches failures outside the paging loop, such as file access errors on the
                // timestamp file.
                ErrorString = ex.ToString();
                DateTime TimeWithDate = DateTime.Now;
                string strRunTime = TimeWithDate.ToString("MM/dd/yyyy HH:mm:ss");
                strErrorString = "Data Collection failed on : " + strRunTime + ".\n Reason : Exception encountered in Connector Section";
                WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, strErrorString);
                if (m_TempFolderPath != "" && System.IO.Directory.Exists(m_TempFolderPath))
                {
                    string strDeleteFlag = m_TempFolderPath + "\\DeleteFlag.txt";
                    if (System.IO.File.Exists(strDeleteFlag) == false)
                    {
                        System.IO.File.AppendAllText(strDeleteFlag, "Delete");
                    }
                }
                StopNotification(ComponentName);
                return false;
            }
            // Normal stop: deleting the timestamp file means the next StartAudit begins from the
            // current time instead of resuming.
            System.IO.File.Delete(strTimeFilePath);
            if (m_TempFolderPath != "" && System.IO.Directory.Exists(m_TempFolderPath))
            {
                string strDeleteFlag = m_TempFolderPath + "\\DeleteFlag.txt";
                if (System.IO.File.Exists(strDeleteFlag) == false)
                {
                    System.IO.File.AppendAllText(strDeleteFlag, "Delete");
                }
            }
            StopNotification(ComponentName);
            return true;
        }

        /// <summary>
        /// Only clears the flag and returns at once; StartAudit notices it after its current
        /// five-minute sleep.
        /// </summary>
        public bool StopAudit()
        {
            //Stop Auditing here
            m_bContinueAudit = false;
            return true;
        }

        /// <summary>
        /// One-shot collection over a fixed window, taking the tag-wrapped settings as parameters
        /// instead of properties. It returns "Success" or an error text, writes into a new folder
        /// of its own and leaves the m_TempFolderPath field alone, but it sets ConsumerKey and
        /// ConsumerSecret, which StartAudit also reads. The success exit and most failure exits
        /// mark its folder with DeleteFlag.txt.
        /// </summary>
        public string CollectDelayedEvents(string authenticationString, string outFolderPath, string endPointString, string logPathString, string requestType, string headerKeyName, string headerkeyValue, string parameterKeyName, string parameterkeyValue)
        {
            string strErrorString = "Success";
            // This local hides the field: each call writes into its own tick-named folder under
            // outFolderPath.
            string m_TempFolderPath = outFolderPath + "\\" + DateTime.Now.Ticks.ToString();
            if (!System.IO.Directory.Exists(m_TempFolderPath))
            {
                System.IO.Directory.CreateDirectory(m_TempFolderPath);
            }
            string strDeleteFlag = m_TempFolderPath + "\\DeleteFlag.txt";
            string strTimeFilePath = m_TempFolderPath + "\\TimeFile.txt";
            // The window runs from one hour ten minutes ago to ten minutes ago in UTC; e.g. a run
            // at 12:00:00Z covers 10:50:00Z to 11:50:00Z. Both bounds go on two lines of
            // TimeFile.txt in the new folder.
            string strstartTime = DateTime.UtcNow.AddHours(-1).AddMinutes(-10).ToString("yyyy-MM-ddTHH:mm:ssZ");
            string strEndTime = DateTime.UtcNow.AddMinutes(-10).ToString("yyyy-MM-ddTHH:mm:ssZ");
            System.IO.File.AppendAllText(strTimeFilePath, strstartTime);
            System.IO.File.AppendAllText(strTimeFilePath, "\r\n");
            System.IO.File.AppendAllText(strTimeFilePath, strEndTime);
            try
            {
                // Checks run in this order: reachability, empty authentication, token split, then
                // each wrapped setting. The token-split failure returns through ErrorString
                // without writing DeleteFlag.txt.
                if (pingCloud(endPointString) != IPStatus.Success)
                {
                    strErrorString = "Error: Failed to ping Cloud";
                    System.IO.File.AppendAllText(strDeleteFlag, "Delete");
                    return strErrorString;
                }
                if (authenticationString == "")
                {
                    strErrorString = "Error: Got Null Authentication String";
                    System.IO.File.AppendAllText(strDeleteFlag, "Delete");
                    return strErrorString;
                }

                string[] stringSeparators = new string[] { "<ConsumerKey>", "</ConsumerKey>", "<ConsumerSecret>", "</ConsumerSecret>" };
                var tokens = authenticationString.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);
                if (tokens.Length == 2)
                {
                    ConsumerKey = tokens[0];
                    ConsumerSecret = tokens[1];
                }
                else
                {
                    ErrorString = "Please validate the information.";
                    return ErrorString;
                }

                if (endPointString == "")
                {
                    strErrorString = "Error: Got Null EndPoint String";
                    System.IO.File.AppendAllText(strDeleteFlag, "Delete");
                    return strErrorString;
                }
                // Same fixed-offset unwrapping as StartAudit: 10, 9 and 13 are the lengths of the
                // opening EndPoint, LogPath and RequestType tags.
                endPointString = endPointString.Substring(10, (endPointString.IndexOf("</EndPoint>") - 10));

                if (logPathString == "")
                {
                    strErrorString = "Error: Got Null LogPath String";
                    System.IO.File.AppendAllText(strDeleteFlag, "Delete");
                    return strErrorString;
                }
                logPathString = logPathString.Substring(9, (logPathString.IndexOf("</LogPath>") - 9));

                if (requestType == "")
                {
                    strErrorString = "Error: Got Null LogPath String";
                    System.IO.File.AppendAllText(strDeleteFlag, "Delete");
                    return strErrorString;
                }
                requestType = requestType.Substring(13, (requestType.IndexOf("</RequestType>") - 13));

                // 16, 20, 19 and 23 are the lengths of the HeaderNameInfo, HeaderKeyValueInfo,
                // ParameterNameInfo and ParameterKeyValueInfo opening tags.
                headerKeyName = headerKeyName.Substring(16, (headerKeyName.IndexOf("</HeaderNameInfo>") - 16));
                headerkeyValue = headerkeyValue.Substring(20, (headerkeyValue.IndexOf("</HeaderKeyValueInfo>") - 20));

                stringSeparators = new string[] { "," };
                var strHeaderSplit = headerKeyName.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);
                var strHeaderKeyValueSplit = headerkeyValue.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);
                parameterKeyName = parameterKeyName.Substring(19, (parameterKeyName.IndexOf("</ParameterNameInfo>") - 19));
                parameterkeyValue = parameterkeyValue.Substring(23, (parameterkeyValue.IndexOf("</ParameterKeyValueInfo>") - 23));

                var strParamSplit = parameterKeyName.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);
                var strParamKeyValueSplit = parameterkeyValue.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);

                try
                {
                    // Paging loop: start_time advances only in memory, end_time stays fixed, and
                    // the loop ends at the first has_more false page.
                    while (true)
                    {
                        Global glob = new Global();
                        bool success = glob.UnlockBundle("YOUR_CHILKAT_UNLOCK_CODE");
                        if (success != true)
                        {
                            strErrorString = "Error: Chilkat Licensing Error";
                            System.IO.File.AppendAllText(strDeleteFlag, "Delete");
                            return strErrorString;
                        }

                        // Signer set up as in StartAudit; an exception here returns the message
                        // from ErrorString without flagging the folder.
                        Chilkat.OAuth1 OAuth1 = new Chilkat.OAuth1();
                        try
                        {
                            OAuth1.ConsumerKey = ConsumerKey;
                            OAuth1.ConsumerSecret = ConsumerSecret;
                            OAuth1.SignatureMethod = "HMAC-SHA256";
                            OAuth1.OauthUrl = "https://" + endPointString + logPathString;
                            for (int i = 0; i < strParamSplit.Length; i++)
                            {
                                OAuth1.AddParam(strParamSplit[i], strParamKeyValueSplit[i]);
                            }
                            OAuth1.OauthMethod = requestType;
                            OAuth1.GenNonce(32);
                        }
                        catch (Exception ex)
                        {
                            ErrorString = "Unable to connect to Cloud. Please provide a valid input.";
                            return ErrorString;
                        }

                        Chilkat.Rest rest = new Chilkat.Rest();

                        bool bUseQueryParams = true;
                        // Query-string OAuth as in StartAudit; a false result returns
                        // ErrorString's message without flagging the folder.
                        bool bSuccess = rest.SetAuthOAuth1(OAuth1, bUseQueryParams);

                        if (!bSuccess)
                        {
                            ErrorString = "Please provide a valid input.";
                            return ErrorString;
                        }
                        bool bTls = true;
                        int port = 443;
                        bool bAutoReconnect = true;
                        string strHost = endPointString;
                        // Same host and port split as StartAudit: exactly two colon-separated
                        // parts give host and port, otherwise port 443 with the whole value as
                        // host.
                        string portText = endPointString.Substring(endPointString.IndexOf(":") + 1);
                        if (endPointString.Contains(":"))
                        {
                            stringSeparators = new string[] { ":" };
                            var strEndPointSplit = endPointString.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);
                            if (strEndPointSplit.Length == 2)
                            {
                                strHost = strEndPointSplit[0];
                                if (strEndPointSplit[1] == portText)
                                {
                                    port = Convert.ToInt32(strEndPointSplit[1]);
                                }
                            }
                        }
                        success = rest.Connect(strHost, port, bTls, bAutoReconnect);
                        if (!success)
                        {
                            strErrorString = "Error: Unable to Connect to API endpoint";
                            System.IO.File.AppendAllText(strDeleteFlag, "Delete");
                            return strErrorString;
                        }
                        JsonObject jsonrest = new JsonObject();

                        jsonrest.AppendInt("limit", nLimitRecords);

                        jsonrest.AddObjectAt(-1, "time");

                        Chilkat.JsonObject timejson = jsonrest.ObjectAt(jsonrest.Size - 1);

                        // Adds end_time next to start_time, so the body reads
                        // {"limit":1000,"time":{"start_time":...,"end_time":...}}.
                        timejson.AddStringAt(-1, "start_time", strstartTime);
                        timejson.AddStringAt(-1, "end_time", strEndTime);

                        for (int i = 0; i < strHeaderSplit.Length; i++)
                        {
                            rest.AddHeader(strHeaderSplit[i], strHeaderKeyValueSplit[i]);
                        }
                        // Here the parameter pairs also go on the REST query string, in addition
                        // to being part of the OAuth1 signer.
                        for (int i = 0; i < strParamSplit.Length; i++)
                        {
                            rest.AddQueryParam(strParamSplit[i], strParamKeyValueSplit[i]);
                        }
                        string resp = rest.FullRequestString(requestType, logPathString, jsonrest.Emit());
                        if (resp == null)
                        {
                            strErrorString = "Error: Null JSON Output Encountered";
                            System.IO.File.AppendAllText(strDeleteFlag, "Delete");
                            return strErrorString;
                        }
                        // Only a leading Error is checked here, and the text returned to the
                        // caller is Chilkat's LastErrorText for the request.
                        if (resp.StartsWith("Error"))
                        {
                            strErrorString = "Error: Erroneous JSON Output Encountered";
                            System.IO.File.AppendAllText(strDeleteFlag, "Delete");
                            return rest.LastErrorText;
                        }
                        int respStatusCode = rest.ResponseStatusCode;
                        if (respStatusCode > 399)
                        {
                            strErrorString = "Error: REST error response code encountered";
                            System.IO.File.AppendAllText(strDeleteFlag, "Delete");
                            return strErrorString;
                        }
                        if (!string.IsNullOrEmpty(resp))
                        {
                            JsonObject jsonOutput = new JsonObject();
                            jsonOutput.Load(resp);
                            jsonOutput.EmitCompact = false;
                            // A page is written only when its events array has at least one
                            // element, as counted by SizeOfArray. Files are named with
                            // m_iJSONFileCount, which this method never changes, and go through
                            // the same .txt-then-.json rename as in StartAudit.
                            int nEventsCnt = jsonOutput.SizeOfArray("events");
                            if (nEventsCnt > 0)
                            {
                                string strOutFilePath = m_TempFolderPath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".txt";
                                string strJSONOutputFilePath = m_TempFolderPath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".json";
                                System.IO.File.AppendAllText(strOutFilePath, resp);
                                try
                                {
                                    if (System.IO.File.Exists(strJSONOutputFilePath) == false)
                                    {
                                        System.IO.File.Move(strOutFilePath, strJSONOutputFilePath);
                                    }
                                }
                                catch (Exception ex)
                                {
                                }
                            }
                        }
                        // Same ending checks as StartAudit; the last timestamp becomes the next
                        // start_time but is written to no file.
                        if (resp.EndsWith("\"has_more\": true}"))
                        {
                            int timestampIndex = resp.LastIndexOf("timestamp\":");
                            if (timestampIndex != -1)
                            {
                                resp = resp.Remove(0, timestampIndex + 13);
                                int quoteCommaIndex = resp.IndexOf("\",");
                                if (quoteCommaIndex != -1)
                                {
                                    strstartTime = resp.Remove(quoteCommaIndex);
                                }
                                else
                                {
                                    break;
                                }
                            }
                            else
                            {
                                break;
                            }
                        }
                        else if (resp.EndsWith("\"has_more\": false}"))
                        {
                            break;
                        }
                        else
                        {
                            // Any other ending of the body stops collection with this message and
                            // flags the folder.
                            strErrorString = "Error: unwanted Format for JSON Output string encountered";
                            System.IO.File.AppendAllText(strDeleteFlag, "Delete");
                            return strErrorString;
                        }
                        System.Threading.Thread.Sleep(1000);
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions from the paging loop, such as index errors from mismatched lists
                    // or a non-numeric port, return the full exception text and flag the folder.
                    strErrorString = ex.ToString();
                    System.IO.File.AppendAllText(strDeleteFlag, "Delete");
                    return strErrorString;
                }
                GC.Collect();
            }
            catch (Exception ex)
            {
                strErrorString = ex.ToString();
                System.IO.File.AppendAllText(strDeleteFlag, "Delete");
                return strErrorString;
            }
            // The success path also flags its folder, so a completed window's folder always
            // carries DeleteFlag.txt.
            System.IO.File.AppendAllText(strDeleteFlag, "Delete");
            return "Success";
        }
        /// <summary>
        /// Makes one OAuth 1.0 signed POST to check the consumer pair and hands the response body
        /// back through UserListjson. It takes plain values, not wrapped ones: endPointString is a
        /// host or host:port and logPathString is the bare path. Failures return false with a short
        /// message in ErrorString and a line in the UALogs log; a thrown exception is turned into
        /// the same kind of result.
        /// </summary>
        public bool ValidateAuthentication(string endPointString, string authenticationString, string logPathString, string requestType, string headerKeyName, string headerkeyValue, string parameterKeyName, string parameterkeyValue, out string UserListjson)
        {

            bool success = true;
            ErrorString = "Error: Unknown";
            string strConsumerKey = "", strConsumerSecret = "";
            UserListjson = "";
            // WriteErrorLog swallows its own exceptions, so logging here cannot end validation.
            WriteErrorLog("Enter in ValidateAuthentication -> " + endPointString);
            if (authenticationString == "")
            {
                ErrorString = "Please provide a valid input.";
                return false;
            }
            string[] stringSeparators = new string[] { "<ConsumerKey>", "</ConsumerKey>", "<ConsumerSecret>", "</ConsumerSecret>" };
            var tokens = authenticationString.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);
            // The consumer pair goes to locals here, leaving the ConsumerKey and ConsumerSecret
            // fields as they were.
            if (tokens.Length == 2)
            {
                strConsumerKey = tokens[0];
                strConsumerSecret = tokens[1];
            }
            else
            {
                ErrorString = "Please validate the information.";
                return false;
            }
            stringSeparators = new string[] { "," };
            var strHeaderSplit = headerKeyName.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);
            var strHeaderKeyValueSplit = headerkeyValue.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);
            var strParamSplit = parameterKeyName.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);
            var strParamKeyValueSplit = parameterkeyValue.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);
            Global glob = new Global();
            success = glob.UnlockBundle("YOUR_CHILKAT_UNLOCK_CODE");
            if (!success)
            {
                ErrorString = "License failure, Please contact support@vendor.example.";
                WriteErrorLog("Chilkat License Failed");
                return success;
            }
            Chilkat.OAuth1 OAuth1 = new Chilkat.OAuth1();
            Chilkat.Rest rest = new Chilkat.Rest();
            try
            {
                bool bTls = true;
                int port = 443;
                string portText = endPointString.Substring(endPointString.IndexOf(":") + 1);
                if (endPointString.Contains(":"))
                {
                    stringSeparators = new string[] { ":" };
                    var strEndPointSplit = endPointString.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);
                    if (strEndPointSplit.Length == 2)
                    {
                        endPointString = strEndPointSplit[0];
                        if (strEndPointSplit[1] == portText)
                        {
                            port = Convert.ToInt32(strEndPointSplit[1]);
                        }
                    }
                }
                bool bAutoReconnect = true;
                // This Rest object is used only to confirm that a TLS connection to host and port
                // succeeds; the request itself goes through the Http object below.
                success = rest.Connect(endPointString, port, bTls, bAutoReconnect);
                if (!success)
                {
                    ErrorString = "Please check the internet connection/endpoint.";
                    WriteErrorLog("End Point is not connected : ");
                    return success;
                }
                // Chilkat Http signs with OAuth 1.0 from the consumer pair alone, with a fixed
                // local callback URL and Accept set to application/json, and posts an empty form
                // to https, host, port and path.
                Chilkat.Http http = new Chilkat.Http();
                http.OAuth1 = true;
                http.OAuthConsumerKey = strConsumerKey;
                http.OAuthConsumerSecret = strConsumerSecret;
                http.OAuthCallback = "http://localhost";
                http.Accept = "application/json";
                Chilkat.HttpRequest reqPost = new Chilkat.HttpRequest();
                Chilkat.HttpResponse respPost = http.PostUrlEncoded("https://" + endPointString + ":" + port + logPathString, reqPost);
                Chilkat.JsonObject jsonNext = new Chilkat.JsonObject();
                jsonNext.AppendInt("limit", 1);
                jsonNext.Load(respPost.BodyStr);
                jsonNext.EmitCompact = false;
                string output = respPost.BodyStr;
                // UserListjson is set before the status check, so the caller gets the parser's
                // result, or the raw body when parser.ValidateJSON rejects it, even when
                // validation fails.
                Type3 parser = new Type3();
                if (parser.ValidateJSON(output))
                {
                    UserListjson = parser.ParseJson(output);
                }
                else
                {
                    UserListjson = output;
                }
                // Non-200 statuses are turned into a message by parser.ErrorCodeParse; a 200 still
                // fails when the body is empty, starts with Error or an HTML doctype, or begins
                // with a line break.
                int statuscode = respPost.StatusCode;
                WriteErrorLog("Response Status Code -> " + statuscode.ToString());
                if (statuscode != 200)
                {
                    ErrorString = parser.ErrorCodeParse(statuscode);
                    WriteErrorLog("OutPut With Error  -> " + output.ToString());
                    return false;
                }
                if (output == null || output == "")
                {
                    ErrorString = "Please provide a valid input.";
                    WriteErrorLog("OutPut is Null or Empty -> ");
                    return false;
                }
                if (output.StartsWith("Error") || output.StartsWith("<!DOCTYPE") || output.StartsWith("\r") || output.StartsWith("\n"))
                {
                    ErrorString = "Please provide a valid input.";
                    WriteErrorLog("OutPut With Error  -> " + output);
                    return false;
                }
            }
            catch (Exception ex)
            {
                ErrorString = "Please provide a valid input.";
                WriteErrorLog("Exception in Validation -> " + ex.Message);
                return false;
            }
            return success;
        }
        /// <summary>
        /// Unwraps the token (21 is the length of the opening AuthenticationToken tag), connects
        /// over TLS to endPointString on port 443, and POSTs an empty JSON object with a Bearer
        /// header to the /2/team/members/list path. It returns the raw body only for status 200
        /// without a leading Error; every other outcome after the token is unwrapped gives an empty
        /// string.
        /// </summary>
        public string GetUsersDetail(string endPointString, string authenticationString)
        {
            string strToken = authenticationString.Substring(21, (authenticationString.IndexOf("</AuthenticationToken>") - 21));
            string strResult = "";
            if (pingCloud(endPointString) != IPStatus.Success)
            {
                return strResult;
            }
            else
            {
                Chilkat.Rest rest = new Chilkat.Rest();
                // Connect using TLS.
                try
                {
                    Global glob = new Global();
                    bool success = glob.UnlockBundle("YOUR_CHILKAT_UNLOCK_CODE");
                    if (success)
                    {
                        bool bTls = true;
                        int port = 443;
                        bool bAutoReconnect = true;
                        success = rest.Connect(endPointString, port, bTls, bAutoReconnect);
                        if (success)
                        {
                            JsonObject json = new JsonObject();
                            rest.AddHeader("Content-Type", "application/json");
                            rest.AddHeader("Authorization", "Bearer " + strToken);
                            string resp = rest.FullRequestString("POST", "/2/team/members/list", json.Emit());
                            int statusCode = rest.ResponseStatusCode;
                            if (resp != null)
                            {
                                if (!resp.StartsWith("Error") && statusCode == 200)
                                {
                                    strResult = resp;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    return "";
                }
            }
            return strResult;
        }
        /// <summary>
        /// Tests general network reachability by pinging a fixed public host with a 32-byte zero
        /// buffer and a 3-second timeout. Only TimedOut triggers another send, up to three in all;
        /// any other status comes back from the first reply. Any exception yields BadDestination,
        /// which callers treat like every other non-Success status.
        /// </summary>
        public IPStatus pingCloud(string strEndPointName)
        {
            try
            {
                Ping ping = new Ping();
                string host = "google.com";
                byte[] buffer = new byte[32];
                int timeout = 3000;
                PingOptions pingOptions = new PingOptions();
                PingReply reply = ping.Send(host, timeout, buffer, pingOptions);
                if (reply.Status == IPStatus.TimedOut)
                {
                    reply = ping.Send(host, timeout, buffer, pingOptions);
                    if (reply.Status == IPStatus.TimedOut)
                    {
                        reply = ping.Send(host, timeout, buffer, pingOptions);
                    }
                }
                return reply.Status;
            }
            catch (Exception e)
            {
                return IPStatus.BadDestination;
            }
        }
        /// <summary>
        /// Writes one string value under HKEY_LOCAL_MACHINE, creating each missing subkey on the
        /// way; CreateSubKey leaves existing keys as they are, so repeated calls just overwrite the
        /// value. The chain is the software root, a suite key nested twice, ActLogs, then component
        /// name, component type and node; StartAudit's status lands under ActLogs, ComponentName,
        /// Universal, AG_COMM with value name ComponentName. It needs write access to that hive and
        /// returns true unless a registry call throws.
        /// </summary>
        public bool WriteStatusintoRegistry(string strComponentName, string strComponentType, string strNode, string strKeyName, string strKeyValue)
        {
            // On a 64-bit system the chain is built under SOFTWARE\Wow6432Node; otherwise the same
            // chain goes under Software.
            if (Environment.Is64BitOperatingSystem)
            {
                RegistryKey componentkey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node", true);
                componentkey.CreateSubKey("SysazoAuditor Suite");
                componentkey = componentkey.OpenSubKey("SysazoAuditor Suite", true);
                componentkey.CreateSubKey("SysazoAuditor Suite");
                componentkey = componentkey.OpenSubKey("SysazoAuditor Suite", true);
                componentkey.CreateSubKey("ActLogs");
                componentkey = componentkey.OpenSubKey("ActLogs", true);
                componentkey.CreateSubKey(strComponentName);
                componentkey = componentkey.OpenSubKey(strComponentName, true);
                componentkey.CreateSubKey(strComponentType);
                componentkey = componentkey.OpenSubKey(strComponentType, true);
                componentkey.CreateSubKey(strNode);
                componentkey = componentkey.OpenSubKey(strNode, true);
                componentkey.SetValue(strKeyName, strKeyValue);
            }
            else
            {
                RegistryKey componentkey = Registry.LocalMachine.OpenSubKey("Software", true);
                componentkey.CreateSubKey("SysazoAuditor Suite");
                componentkey = componentkey.OpenSubKey("SysazoAuditor Suite", true);
                componentkey.CreateSubKey("SysazoAuditor Suite");
                componentkey = componentkey.OpenSubKey("SysazoAuditor Suite", true);
                componentkey.CreateSubKey("ActLogs");
                componentkey = componentkey.OpenSubKey("ActLogs", true);
                componentkey.CreateSubKey(strComponentName);
                componentkey = componentkey.OpenSubKey(strComponentName, true);
                componentkey.CreateSubKey(strComponentType);
                componentkey = componentkey.OpenSubKey(strComponentType, true);
                componentkey.CreateSubKey(strNode);
                componentkey = componentkey.OpenSubKey(strNode, true);
                componentkey.SetValue(strKeyName, strKeyValue);
            }
            return true;
        }
        #region Field Mapping
        /// <summary>
        /// Collects field paths from a sample JSON response into ObjNames and returns that list.
        /// Every .tag in the text becomes dotTag first, so such keys are listed under the new name.
        /// Text that does not parse as an object is tried as an array and wrapped as
        /// {"Array":[...]}; text that is neither is passed on unchanged, and GetFieldNames then
        /// sets ErrorString.
        /// </summary>
        public List<string> GetNodeInformation(string jsonStr)
        {
            var strarray = new List<string>();
            jsonStr = jsonStr.Replace(".tag", "dotTag");
            JObject jsonObj = null;
            try
            {
                jsonObj = JObject.Parse(jsonStr);
            }
            catch (Exception ex)
            {
            }
            if (jsonObj == null)
            {
                try
                {
                    var array = JsonConvert.DeserializeObject(jsonStr);
                    var item = JArray.Parse(jsonStr);
                    jsonStr = JsonConvert.SerializeObject(new
                    {
                        Array = item
                    });
                }
                catch (Exception ex)
                {
                }
            }
            GetFieldNames(jsonStr, "", true);
            return ObjNames;
        }
        /// <summary>
        /// Adds leaf field paths to ObjNames and returns the leaf names found at this level. It
        /// descends through First children until it reaches an object, a value or an array, then
        /// lists only that object's properties: scalars become paths with the prefix joined by a
        /// slash, while object and array values are re-serialized and handed to a recursive call. A
        /// value stop adds one empty string to the returned list only; any exception sets
        /// ErrorString.
        /// </summary>
        public List<string> GetFieldNames(string jsonStr, string strParentField, bool bIfParent)
        {
            var fieldlist = new List<string>();
            try
            {
                dynamic jsonObject = JsonConvert.DeserializeObject(jsonStr);
                jsonObject = jsonObject.Root ?? (jsonObject.First ?? jsonObject);

                if (jsonObject != null)
                {
                    bool bContinue = true;
                    while (bContinue)
                    {
                        // Descent example: for {"data":{"id":1,"meta":{"info":{"a":1,"b":2}}}} the
                        // first step reaches property data, the next its object, where the loop
                        // stops; id is recorded, meta's text is recursed, and that call's descent
                        // passes through info and records a and b, so ObjNames gains id, a and b.
                        // Names crossed during the descent never enter the prefix.
                        jsonObject = jsonObject.First ?? jsonObject;
                        if (jsonObject.GetType() == typeof(JObject) || jsonObject.GetType() == typeof(JValue) || jsonObject.GetType() == typeof(JArray) || jsonObject == null)
                        {
                            bContinue = false;
                        }
                    }
                    if (jsonObject.GetType() == typeof(JObject))
                    {
                        JObject jObject = JObject.FromObject(jsonObject);
                        foreach (var item in jObject.Properties())
                        {
                            // Prefix rule: at the top call (bIfParent true) children start with an
                            // empty prefix; below that, the prefix grows by the property name,
                            // e.g. parent x and property y give x/y for y's children.
                            if (item.Value.GetType() == typeof(JObject) || item.Value.GetType() == typeof(JArray))
                            {
                                if (bIfParent == true)
                                {
                                    GetFieldNames(item.Value.ToString(), "", false);
                                }
                                else if (strParentField == "")
                                {
                                    GetFieldNames(item.Value.ToString(), strParentField + item.Name, false);
                                }
                                else
                                {
                                    GetFieldNames(item.Value.ToString(), strParentField + "/" + item.Name, false);
                                }
                            }
                            else
                            {
                                // A leaf goes into this call's returned list as a bare name and
                                // into ObjNames as a full path; only ObjNames carries results out
                                // of recursive calls, whose returned lists are discarded.
                                fieldlist.Add(item.Name);
                                if (strParentField == "")
                                {
                                    ObjNames.Add(strParentField + item.Name);
                                }
                                else
                                {
                                    ObjNames.Add(strParentField + "/" + item.Name);
                                }
                            }
                        }
                    }
                    else if (jsonObject.GetType() == typeof(JValue))
                    {
                        fieldlist.Add(string.Empty);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorString = "Unable to get field name from the Output";
            }
            return fieldlist;
        }
        /// <summary>
        /// Rewrites the field-source sections of ParserMetaData\Mapping.xml under filePath from the
        /// comma lists in filePath\CustomMapping.txt. Each of the eight categories (Who, When,
        /// What, Where, From, Operation, ObjectName, ObjectType) is emptied and refilled with one
        /// FieldsSource holding a FieldSource per listed path, and the document is saved over the
        /// same file. A missing file makes the StreamReader or XmlDocument.Load throw to the
        /// caller.
        /// </summary>
        public void UpdateMappingXMLFile(string filePath)
        {
            var whoList = new List<string>();
            var whenList = new List<string>();
            var whatList = new List<string>();
            var whereList = new List<string>();
            var fromList = new List<string>();
            var operationList = new List<string>();
            var objectNameList = new List<string>();
            var objectTypeList = new List<string>();
            string mappingFilePath = filePath + "\\CustomMapping.txt";

            using (var reader = new System.IO.StreamReader(mappingFilePath))
            {
                while (reader.Peek() >= 0)
                {
                    // Lines are normalised before matching: trimmed, NUL characters turned into
                    // spaces, then every space removed, so a Who line holding actor/email, ip
                    // yields actor/email and ip. Repeated lines for one category append to its
                    // list.
                    var line = reader.ReadLine();
                    line = line.Trim();
                    line = line.Replace('\0', ' ');
                    line = line.Replace(" ", "");
                    if (line.Contains("<Who>") == true)
                    {
                        line = line.Replace("<Who>", "");
                        line = line.Replace("</Who>", "");
                        var values = line.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int counter = 0; counter < values.Length; counter++)
                        {
                            whoList.Add(values[counter]);
                        }
                    }
                    if (line.Contains("<When>") == true)
                    {
                        line = line.Replace("<When>", "");
                        line = line.Replace("</When>", "");
                        var values = line.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int counter = 0; counter < values.Length; counter++)
                        {
                            whenList.Add(values[counter]);
                        }
                    }
                    if (line.Contains("<What>") == true)
                    {
                        line = line.Replace("<What>", "");
                        line = line.Replace("</What>", "");
                        var values = line.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int counter = 0; counter < values.Length; counter++)
                        {
                            whatList.Add(values[counter]);
                        }
                    }
                    if (line.Contains("<Where>") == true)
                    {
                        line = line.Replace("<Where>", "");
                        line = line.Replace("</Where>", "");
                        var values = line.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int counter = 0; counter < values.Length; counter++)
                        {
                            whereList.Add(values[counter]);
                        }
                    }
                    if (line.Contains("<From>") == true)
                    {
                        line = line.Replace("<From>", "");
                        line = line.Replace("</From>", "");
                        var values = line.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int counter = 0; counter < values.Length; counter++)
                        {
                            fromList.Add(values[counter]);
                        }
                    }
                    if (line.Contains("<Operation>") == true)
                    {
                        line = line.Replace("<Operation>", "");
                        line = line.Replace("</Operation>", "");
                        var values = line.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int counter = 0; counter < values.Length; counter++)
                        {
                            operationList.Add(values[counter]);
                        }
                    }
                    if (line.Contains("<ObjectName>") == true)
                    {
                        line = line.Replace("<ObjectName>", "");
                        line = line.Replace("</ObjectName>", "");
                        var values = line.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int counter = 0; counter < values.Length; counter++)
                        {
                            objectNameList.Add(values[counter]);
                        }
                    }
                    if (line.Contains("<ObjectType>") == true)
                    {
                        line = line.Replace("<ObjectType>", "");
                        line = line.Replace("</ObjectType>", "");
                        var values = line.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int counter = 0; counter < values.Length; counter++)
                        {
                            objectTypeList.Add(values[counter]);
                        }
                    }
                }
            }

            var doc = new XmlDocument();
            filePath += "\\ParserMetaData\\";
            var filename = filePath + "Mapping.xml";
            doc.Load(filename);

            // GetElementsByTagName matches these names anywhere in the document, and RemoveAll
            // strips each match's children and attributes, so the old FieldsSource content is gone
            // before the sections are rebuilt.
            var whoNodes = doc.GetElementsByTagName("Who");
            var whenNodes = doc.GetElementsByTagName("When");
            var whatNodes = doc.GetElementsByTagName("What");
            var whereNodes = doc.GetElementsByTagName("Where");
            var operationNodes = doc.GetElementsByTagName("Operation");
            var fromNodes = doc.GetElementsByTagName("From");
            var objectNameNodes = doc.GetElementsByTagName("ObjectName");
            var objectTypeNodes = doc.GetElementsByTagName("ObjectType");
            foreach (XmlNode node in whoNodes)
            {
                node.RemoveAll();
            }
            foreach (XmlNode node in whenNodes)
            {
                node.RemoveAll();
            }
            foreach (XmlNode node in whatNodes)
            {
                node.RemoveAll();
            }
            foreach (XmlNode node in whereNodes)
            {
                node.RemoveAll();
            }
            foreach (XmlNode node in operationNodes)
            {
                node.RemoveAll();
            }
            foreach (XmlNode node in fromNodes)
            {
                node.RemoveAll();
            }
            foreach (XmlNode node in objectNameNodes)
            {
                node.RemoveAll();
            }
            foreach (XmlNode node in objectTypeNodes)
            {
                node.RemoveAll();
            }
            // A new empty FieldsSource is appended to FieldsMapping/Who, and because the section
            // was just emptied, the following SelectSingleNode finds that same element. Who, When,
            // What, Where and Operation sections are not created here, so each must already exist
            // in Mapping.xml whenever its list is non-empty.
            XmlElement sectionNode = (XmlElement)doc.SelectSingleNode("FieldsMapping/Who");
            if (sectionNode != null)
            {
                XmlElement item = doc.CreateElement("FieldsSource");
                item.InnerText = "";
                sectionNode.AppendChild(item);
            }
            XmlElement fieldsSource = (XmlElement)doc.SelectSingleNode("FieldsMapping/Who/FieldsSource");
            if (fieldsSource != null)
            {
                XmlElement item = doc.CreateElement("FieldsSource");
                item.InnerText = "";
            }
            // Each path becomes one FieldSource with a Name child per slash-separated part:
            // actor/email gives a FieldSource with Name children actor and email, and a plain ip
            // gives a single Name.
            for (int i = 0; i < whoList.Count; i++)
            {
                XmlElement item = doc.CreateElement("FieldSource");
                item.InnerText = "";
                fieldsSource.AppendChild(item);
                var str = whoList[i];
                if (str.Contains("/"))
                {
                    var pathParts = str.Split(new[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                    for (int counter = 0; counter < pathParts.Length; counter++)
                    {
                        XmlElement nameElement = doc.CreateElement("Name");
                        nameElement.InnerText = pathParts[counter];
                        item.AppendChild(nameElement);
                    }
                }
                else
                {
                    XmlElement nameElement = doc.CreateElement("Name");
                    nameElement.InnerText = str;
                    item.AppendChild(nameElement);
                }
            }
            // The When, What, Where and Operation blocks below repeat the Who steps with their own
            // lists and section names.
            sectionNode = (XmlElement)doc.SelectSingleNode("FieldsMapping/When");
            if (sectionNode != null)
            {
                XmlElement item = doc.CreateElement("FieldsSource");
                item.InnerText = "";
                sectionNode.AppendChild(item);
            }
            fieldsSource = (XmlElement)doc.SelectSingleNode("FieldsMapping/When/FieldsSource");
            if (fieldsSource != null)
            {
                XmlElement item = doc.CreateElement("FieldsSource");
                item.InnerText = "";
            }
            for (int i = 0; i < whenList.Count; i++)
            {
                XmlElement item = doc.CreateElement("FieldSource");
                item.InnerText = "";
                fieldsSource.AppendChild(item);
                var str = whenList[i];
                if (str.Contains("/"))
                {
                    var pathParts = str.Split(new[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                    for (int counter = 0; counter < pathParts.Length; counter++)
                    {
                        XmlElement nameElement = doc.CreateElement("Name");
                        nameElement.InnerText = pathParts[counter];
                        item.AppendChild(nameElement);
                    }
                }
                else
                {
                    XmlElement nameElement = doc.CreateElement("Name");
                    nameElement.InnerText = str;
                    item.AppendChild(nameElement);
                }
            }
            sectionNode = (XmlElement)doc.SelectSingleNode("FieldsMapping/What");
            if (sectionNode != null)
            {
                XmlElement item = doc.CreateElement("FieldsSource");
                item.InnerText = "";
                sectionNode.AppendChild(item);
            }
            fieldsSource = (XmlElement)doc.SelectSingleNode("FieldsMapping/What/FieldsSource");
            if (fieldsSource != null)
            {
                XmlElement item = doc.CreateElement("FieldsSource");
                item.InnerText = "";
            }
            for (int i = 0; i < whatList.Count; i++)
            {
                XmlElement item = doc.CreateElement("FieldSource");
                item.InnerText = "";
                fieldsSource.AppendChild(item);
                var str = whatList[i];
                if (str.Contains("/"))
                {
                    var pathParts = str.Split(new[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                    for (int counter = 0; counter < pathParts.Length; counter++)
                    {
                        XmlElement nameElement = doc.CreateElement("Name");
                        nameElement.InnerText = pathParts[counter];
                        item.AppendChild(nameElement);
                    }
                }
                else
                {
                    XmlElement nameElement = doc.CreateElement("Name");
                    nameElement.InnerText = str;
                    item.AppendChild(nameElement);
                }
            }
            sectionNode = (XmlElement)doc.SelectSingleNode("FieldsMapping/Where");
            if (sectionNode != null)
            {
                XmlElement item = doc.CreateElement("FieldsSource");
                item.InnerText = "";
                sectionNode.AppendChild(item);
            }
            fieldsSource = (XmlElement)doc.SelectSingleNode("FieldsMapping/Where/FieldsSource");
            if (fieldsSource != null)
            {
                XmlElement item = doc.CreateElement("FieldsSource");
                item.InnerText = "";
            }
            for (int i = 0; i < whereList.Count; i++)
            {
                XmlElement item = doc.CreateElement("FieldSource");
                item.InnerText = "";
                fieldsSource.AppendChild(item);
                var str = whereList[i];
                if (str.Contains("/"))
                {
                    var pathParts = str.Split(new[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                    for (int counter = 0; counter < pathParts.Length; counter++)
                    {
                        XmlElement nameElement = doc.CreateElement("Name");
                        nameElement.InnerText = pathParts[counter];
                        item.AppendChild(nameElement);
                    }
                }
                else
                {
                    XmlElement nameElement = doc.CreateElement("Name");
                    nameElement.InnerText = str;
                    item.AppendChild(nameElement);
                }
            }
            sectionNode = (XmlElement)doc.SelectSingleNode("FieldsMapping/Operation");
            if (sectionNode != null)
            {
                XmlElement item = doc.CreateElement("FieldsSource");
                item.InnerText = "";
                sectionNode.AppendChild(item);
            }
            fieldsSource = (XmlElement)doc.SelectSingleNode("FieldsMapping/Operation/FieldsSource");
            if (fieldsSource != null)
            {
                XmlElement item = doc.CreateElement("FieldsSource");
                item.InnerText = "";
            }
            for (int i = 0; i < operationList.Count; i++)
            {
                XmlElement item = doc.CreateElement("FieldSource");
                item.InnerText = "";
                fieldsSource.AppendChild(item);
                var str = operationList[i];
                if (str.Contains("/"))
                {
                    var pathParts = str.Split(new[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                    for (int counter = 0; counter < pathParts.Length; counter++)
                    {
                        XmlElement nameElement = doc.CreateElement("Name");
                        nameElement.InnerText = pathParts[counter];
                        item.AppendChild(nameElement);
                    }
                }
                else
                {
                    XmlElement nameElement = doc.CreateElement("Name");
                    nameElement.InnerText = str;
                    item.AppendChild(nameElement);
                }
            }
            // From is appended at the end of FieldsMapping when missing, so a Mapping.xml without
            // it still gets a From section; ObjectName and ObjectType below are handled the same
            // way.
            sectionNode = (XmlElement)doc.SelectSingleNode("FieldsMapping");
            if (sectionNode != null && doc.SelectSingleNode("FieldsMapping/From") == null)
            {
                XmlElement item = doc.CreateElement("From");
                item.InnerText = "";
                sectionNode.AppendChild(item);
            }
            sectionNode = (XmlElement)doc.SelectSingleNode("FieldsMapping/From");
            if (sectionNode != null)
            {
                XmlElement item = doc.CreateElement("FieldsSource");
                item.InnerText = "";
                sectionNode.AppendChild(item);
            }
            fieldsSource = (XmlElement)doc.SelectSingleNode("FieldsMapping/From/FieldsSource");
            if (fieldsSource != null)
            {
                XmlElement item = doc.CreateElement("FieldsSource");
                item.InnerText = "";
            }
            for (int i = 0; i < fromList.Count; i++)
            {
                XmlElement item = doc.CreateElement("FieldSource");
                item.InnerText = "";
                fieldsSource.AppendChild(item);
                var str = fromList[i];
                if (str.Contains("/"))
                {
                    var pathParts = str.Split(new[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                    for (int counter = 0; counter < pathParts.Length; counter++)
                    {
                        XmlElement nameElement = doc.CreateElement("Name");
                        nameElement.InnerText = pathParts[counter];
                        item.AppendChild(nameElement);
                    }
                }
                else
                {
                    XmlElement nameElement = doc.CreateElement("Name");
                    nameElement.InnerText = str;
                    item.AppendChild(nameElement);
                }
            }
            sectionNode = (XmlElement)doc.SelectSingleNode("FieldsMapping");
            if (sectionNode != null && doc.SelectSingleNode("FieldsMapping/ObjectName") == null)
            {
                XmlElement item = doc.CreateElement("ObjectName");
                item.InnerText = "";
                sectionNode.AppendChild(item);
            }
            sectionNode = (XmlElement)doc.SelectSingleNode("FieldsMapping/ObjectName");
            if (sectionNode != null)
            {
                XmlElement item = doc.CreateElement("FieldsSource");
                item.InnerText = "";
                sectionNode.AppendChild(item);
            }
            fieldsSource = (XmlElement)doc.SelectSingleNode("FieldsMapping/ObjectName/FieldsSource");
            if (fieldsSource != null)
            {
                XmlElement item = doc.CreateElement("FieldsSource");
                item.InnerText = "";
            }
            for (int i = 0; i < objectNameList.Count; i++)
            {
                XmlElement item = doc.CreateElement("FieldSource");
                item.InnerText = "";
                fieldsSource.AppendChild(item);
                var str = objectNameList[i];
                if (str.Contains("/"))
                {
                    var pathParts = str.Split(new[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                    for (int counter = 0; counter < pathParts.Length; counter++)
                    {
                        XmlElement nameElement = doc.CreateElement("Name");
                        nameElement.InnerText = pathParts[counter];
                        item.AppendChild(nameElement);
                    }
                }
                else
                {
                    XmlElement nameElement = doc.CreateElement("Name");
                    nameElement.InnerText = str;
                    item.AppendChild(nameElement);
                }
            }
            sectionNode = (XmlElement)doc.SelectSingleNode("FieldsMapping");
            if (sectionNode != null && doc.SelectSingleNode("FieldsMapping/ObjectType") == null)
            {
                XmlElement item = doc.CreateElement("ObjectType");
                item.InnerText = "";
                sectionNode.AppendChild(item);
            }
            sectionNode = (XmlElement)doc.SelectSingleNode("FieldsMapping/ObjectType");
            if (sectionNode != null)
            {
                XmlElement item = doc.CreateElement("FieldsSource");
                item.InnerText = "";
                sectionNode.AppendChild(item);
            }
            fieldsSource = (XmlElement)doc.SelectSingleNode("FieldsMapping/ObjectType/FieldsSource");
            if (fieldsSource != null)
            {
                XmlElement item = doc.CreateElement("FieldsSource");
                item.InnerText = "";
            }
            for (int i = 0; i < objectTypeList.Count; i++)
            {
                XmlElement item = doc.CreateElement("FieldSource");
                item.InnerText = "";
                fieldsSource.AppendChild(item);
                var str = objectTypeList[i];
                if (str.Contains("/"))
                {
                    var pathParts = str.Split(new[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                    for (int counter = 0; counter < pathParts.Length; counter++)
                    {
                        XmlElement nameElement = doc.CreateElement("Name");
                        nameElement.InnerText = pathParts[counter];
                        item.AppendChild(nameElement);
                    }
                }
                else
                {
                    XmlElement nameElement = doc.CreateElement("Name");
                    nameElement.InnerText = str;
                    item.AppendChild(nameElement);
                }
            }
            // Saves over the loaded Mapping.xml; nothing is written when an earlier step throws.
            doc.Save(filename);






        }
        #endregion
        /// <summary>
        /// Appends a time-stamped line to Log.txt in a UALogs folder under m_LogPath, then deletes
        /// any .txt file in that folder larger than 1 MB, Log.txt included, so the next call starts
        /// a fresh log. Every exception is swallowed, so logging never interrupts its caller.
        /// </summary>
        internal static void WriteErrorLog(string Errors)
        {
            try
            {
                if (string.IsNullOrEmpty(m_LogPath))
                {
                    m_LogPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                }
                var sPathName = System.IO.Path.Combine(m_LogPath, "UALogs");
                if (System.IO.Directory.Exists(sPathName) == false)//Checks whether the path exists or not 
                {
                    System.IO.Directory.CreateDirectory(sPathName);//Create directory if it is not exists
                }
                System.IO.File.AppendAllText(sPathName + "\\Log.txt", DateTime.Now.ToString() + "    " + Errors + Environment.NewLine);
                var dir = System.IO.Directory.EnumerateFiles(sPathName, "*.txt");
                foreach (string d in dir)
                {
                    if (System.IO.File.Exists(d))
                    {
                        var fileSize = GetFileSizeInMB(d);
                        // fileSize > 1 means strictly over 1 MB: 1,572,864 bytes gives 1.5 and is
                        // deleted, while 1,048,576 bytes gives exactly 1 and is kept.
                        if (fileSize > 1)
                        {
                            System.IO.File.Delete(d);
                        }
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// Converts bytes to megabytes by dividing by 1024 twice in float arithmetic, e.g.
        /// 3,145,728 bytes gives 3.0. Returns 0 when the file cannot be read, so an unreadable file
        /// never counts as oversized.
        /// </summary>
        internal static double GetFileSizeInMB(string str_FilePath)
        {
            double dblResult = 0;
            try
            {
                var objFileInfo = new System.IO.FileInfo(str_FilePath);
                long lngFileInBytes = objFileInfo.Length;
                dblResult = lngFileInBytes / 1024f / 1024f;
            }
            catch (Exception ex)
            {

            }
            return dblResult;
        }
        /// <summary>
        /// ObjNames must exist before GetFieldNames adds to it; it is created here and kept for the
        /// life of the instance.
        /// </summary>
        public OAuth1()
        {
            this.ObjNames = new List<string>();
        }
    }
}
