/*
 * Collects paged JSON event records from a REST endpoint through the Chilkat library and saves
 * each page as a file in tick-named subfolders of an output path. It also writes DeleteFlag.txt
 * markers into those folders and status values into the local-machine registry. StartAudit repeats
 * collection cycles until StopAudit clears a flag or a step fails. Each cycle pages forward from a
 * start time kept in ConnectorTimeStamp.txt, waits one second between pages and five minutes
 * between cycles, and raises StopNotification when it ends. CollectDelayedEvents pages once
 * through a fixed one-hour window, and ValidateAuthentication and GetUsersDetail send single
 * requests. GetNodeInformation and GetFieldNames list field paths from a sample response, and
 * UpdateMappingXMLFile writes chosen paths from CustomMapping.txt into Mapping.xml.
 */
using ConnectorInterfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Collections.Concurrent;
using System.Xml;
using System.IO;
using System.Runtime.InteropServices;
using Newtonsoft.Json.Serialization;
using System.Security.Cryptography;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Net;
using Chilkat;

namespace Clouds
{
    /// <summary>
    /// An instance keeps state between calls: the parsed credentials, the tag-stripped request
    /// settings, the current output folder and its file count, the paging start time, and the
    /// ObjNames list that GetNodeInformation fills. StartAudit, CollectDelayedEvents and
    /// ValidateAuthentication all assign ClientID and ClientSecretKey on the same instance. Calls
    /// that overlap on one object therefore see each other's values.
    /// </summary>
    public class OAuth2 : IConnector
    {

        /// <summary>
        /// Sent as the "limit" field of every request body built by StartAudit and
        /// CollectDelayedEvents.
        /// </summary>
        public const int nLimitRecords = 1000;
        /// <summary>
        /// Number of saved response files after which StartAudit marks the current folder with
        /// DeleteFlag.txt and moves to a new folder on the next page.
        /// </summary>
        public const int nLimitFiles = 1000;
        /// <summary>
        /// Tested only at the end of each StartAudit cycle, after the five-minute sleep. StopAudit
        /// therefore takes effect only once the running cycle and that sleep have finished.
        /// </summary>
        private bool m_bContinueAudit = true;
        /// <summary>
        /// Count of files saved into m_TempFolderPath, also embedded in each file name. It returns
        /// to 0 when a page finds it at a multiple of nLimitFiles, and when a page reports has_more
        /// false.
        /// </summary>
        private int m_iJSONFileCount;
        /// <summary>
        /// Folder that StartAudit is filling. It stays "" until the first page passes every status
        /// check, so failures before then write no DeleteFlag.txt marker. In later cycles it still
        /// names the previous cycle's folder until a new one is made.
        /// </summary>
        private string m_TempFolderPath = "";
        /// <summary>
        /// Start of StartAudit's paging window, sent as time.start_time. It comes from
        /// ConnectorTimeStamp.txt, from the current UTC time, or from the last timestamp found in a
        /// page.
        /// </summary>
        private string strstartTime = DateTime.MinValue.ToString();
        /// <summary>
        /// Static, so every instance logs into the same folder once it is set. It defaults to the
        /// folder of the executing assembly on first use.
        /// </summary>
        private static string m_LogPath = "";
        /// <summary>
        /// Used as the component-type level of every registry path this class writes.
        /// </summary>
        string CloudComponentName = "Universal";
        string ClientID = "";
        string ClientSecretKey = "";
        /// <summary>
        /// lEndPoint, lLogPath and lRequestType hold the tag-stripped EndPointName, LogPath and
        /// RequestType. They are reassigned at the start of every StartAudit cycle.
        /// </summary>
        string lEndPoint = "";
        string lLogPath = "";
        string lRequestType = "";

        /// <summary>
        /// Expected as
        /// "&lt;ClientID&gt;id&lt;/ClientID&gt;&lt;ClientSecretKey&gt;secret&lt;/ClientSecretKey&gt;".
        /// The split below turns it into ClientID and ClientSecretKey.
        /// </summary>
        public string AuthenticationString { get; set; }
        public string ComponentName { get; set; }
        public string ErrorString { get; set; }
        public string RefreshToken { get; set; }


        /// <summary>
        /// Raised with ComponentName every time StartAudit returns, whether it succeeded or failed.
        /// Invoke is called directly, so a handler must be attached before StartAudit runs or the
        /// call throws NullReferenceException.
        /// </summary>
        public event Action<string> StopNotification;

        /// <summary>
        /// Receives field paths from GetFieldNames. Nothing in this class clears it, so repeated
        /// GetNodeInformation calls on one instance keep appending to the same list.
        /// </summary>
        List<string> ObjNames = new List<string>();


        /// <summary>
        /// StartAudit expects "&lt;EndPoint&gt;host[:port]&lt;/EndPoint&gt;". The 10 characters of
        /// the opening tag are skipped by position and are not checked.
        /// </summary>
        public string EndPointName { get; set; }


        /// <summary>
        /// Expected as "&lt;LogPath&gt;/path&lt;/LogPath&gt;". The stripped value is passed to
        /// FullRequestString as the request path.
        /// </summary>
        public string LogPath { get; set; }


        /// <summary>
        /// Expected as "&lt;RequestType&gt;VERB&lt;/RequestType&gt;", for example POST. The
        /// stripped text is used as the HTTP method.
        /// </summary>
        public string RequestType { get; set; }


        /// <summary>
        /// Expected as "&lt;HeaderNameInfo&gt;A,B&lt;/HeaderNameInfo&gt;". The names pair by
        /// position with the HeaderKeyValue entries.
        /// </summary>
        public string HeaderName { get; set; }


        /// <summary>
        /// Expected as "&lt;HeaderKeyValueInfo&gt;1,2&lt;/HeaderKeyValueInfo&gt;". It needs at
        /// least as many comma-separated entries as HeaderName has names.
        /// </summary>
        public string HeaderKeyValue { get; set; }


        /// <summary>
        /// Expected as "&lt;ParameterNameInfo&gt;a,b&lt;/ParameterNameInfo&gt;". Each name is added
        /// as a query parameter together with the ParameterKeyValue entry at the same index.
        /// </summary>
        public string ParameterName { get; set; }


        /// <summary>
        /// Expected as "&lt;ParameterKeyValueInfo&gt;1,2&lt;/ParameterKeyValueInfo&gt;". Empty
        /// entries are dropped by the split, which shifts the later pairs: "1,,2" gives two values,
        /// 1 and 2.
        /// </summary>
        public string ParameterKeyValue { get; set; }


        /// <summary>
        /// Blocks the calling thread for the whole run. Each outer cycle pages through the endpoint
        /// from strstartTime, saves every page, then sleeps five minutes. It returns false after
        /// any failure, having set ErrorString and usually a registry reason. It returns true once
        /// StopAudit has ended the loop, and raises StopNotification in both cases.
        /// </summary>
        public bool StartAudit(string outFolderPath)
        {
            // Each failure path overwrites this value. A successful run leaves "Error: Unknown" in
            // place.
            ErrorString = "Error: Unknown";

            // Drops the last seven characters of outFolderPath and appends the file name:
            // "D:\Run\abcdefg" becomes "D:\Run\ConnectorTimeStamp.txt". A path shorter than seven
            // characters throws here, before the try block, so the exception reaches the caller.
            string lcResTimeFile = outFolderPath.Substring(0, outFolderPath.Length - 7);
            lcResTimeFile += "ConnectorTimeStamp.txt";

            bool bTimeStampRead;
            DateTime dStrTime;

            try
            {
                bTimeStampRead = false;
                // An existing file resumes paging from the time stored in it, converted to UTC in
                // the form yyyy-MM-ddTHH:mm:ssZ. If the text does not parse as a date,
                // strstartTime keeps the raw file text.
                if (File.Exists(lcResTimeFile))
                {
                    strstartTime = File.ReadAllText(lcResTimeFile);
                    strstartTime.Trim();
                    if (DateTime.TryParse(strstartTime, out dStrTime))
                    {
                        strstartTime = dStrTime.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ");
                        bTimeStampRead = true;
                    }
                }
                else if (!File.Exists(lcResTimeFile) || !bTimeStampRead)
                {
                    strstartTime = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ");
                    File.WriteAllText(lcResTimeFile, strstartTime);
                }

                // Each pass is one collection cycle: page until the data ends, then sleep.
                do
                {
                    #region Validating input authentication string

                    // Only empty strings are rejected here, and a null property passes this check.
                    // When several inputs are empty, the last matching check sets ErrorString, so
                    // the RequestType message wins over the others.
                    if (AuthenticationString == "" || EndPointName == "" || LogPath == "" || RequestType == "")
                    {
                        if (AuthenticationString == "")
                        {
                            ErrorString = "Error: Got Null Authentication String";
                        }
                        if (EndPointName == "")
                        {
                            ErrorString = "Error: Got Null EndPoint String";
                        }
                        if (LogPath == "")
                        {
                            ErrorString = "Error: Got Null LogPath String";
                        }
                        if (RequestType == "")
                        {
                            ErrorString = "Error: Got Null Https RequestType String";
                        }

                        string sdateTime = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                        string sres = "Data Collection failed on : " + sdateTime + ".\n Reason : Null Authentication String Encountered in Connector Section";
                        WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, sres);

                        // This block appears on each failure path. It writes DeleteFlag.txt into
                        // the folder from an earlier page, if that folder still exists and has no
                        // marker yet, and then StartAudit stops.
                        if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                        {
                            string DeleteFile = m_TempFolderPath + "\\DeleteFlag.txt";
                            if (!File.Exists(DeleteFile))
                            {
                                File.AppendAllText(DeleteFile, "Delete");
                            }
                        }
                        StopNotification.Invoke(ComponentName);
                        return false;
                    }

                    #endregion

                    #region Input token is tokenized

                    // Each value is cut by position: "<EndPoint>" is 10 characters, "<LogPath>" is
                    // 9 and "<RequestType>" is 13. For "<EndPoint>api.host:8443</EndPoint>" the
                    // closing tag is at index 23, so Substring(10, 13) gives "api.host:8443". A
                    // missing closing tag gives a negative length and throws, and the outer catch
                    // handles it.
                    lEndPoint = EndPointName.Substring(10, EndPointName.IndexOf("</EndPoint>") - 10);
                    lLogPath = LogPath.Substring(9, LogPath.IndexOf("</LogPath>") - 9);
                    lRequestType = RequestType.Substring(13, RequestType.IndexOf("</RequestType>") - 13);

                    string[] lcSplit = new string[] { "<ClientID>", "</ClientID>", "<ClientSecretKey>", "</ClientSecretKey>" };
                    // Splits on all four tags and drops empty entries.
                    // "<ClientID>abc</ClientID><ClientSecretKey>xyz</ClientSecretKey>" gives
                    // ["abc", "xyz"]. Any text between or around the tags, even a single space,
                    // becomes an extra token and fails the count check below.
                    string[] lcToken = AuthenticationString.Split(lcSplit, StringSplitOptions.RemoveEmptyEntries);

                    if (lcToken.Length == 2)
                    {
                        ClientID = lcToken[0];
                        ClientSecretKey = lcToken[1];
                    }
                    else
                    {
                        ErrorString = "Error: Unable to tokenize Input Authentication String";

                        string sdateTime = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                        string sres = "Data Collection failed on : " + sdateTime + ".\n Reason : Input Authentication String Tokenization Error.";
                        WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, sres);
                        StopNotification.Invoke(ComponentName);
                        return false;
                    }

                    #endregion

                    // Exceptions inside the paging loop end here, such as a non-numeric port or a
                    // header value list shorter than its name list. They get the same registry,
                    // marker and notification handling as the outer catch.
                    try
                    {
                        // Each iteration requests one page. The loop ends with break when a page
                        // closes the data or when the next timestamp cannot be found, and with
                        // return on any error.
                        while (true)
                        {
                            // A new Rest object for each page means the headers and query
                            // parameters added below start empty each time instead of piling up
                            // across pages.
                            Rest lcRest = new Rest();
                            Chilkat.Global glob = new Chilkat.Global();
                            // The bundle is unlocked again for every page, and a failed unlock
                            // stops the whole audit.
                            bool success = glob.UnlockBundle("CHILKAT_UNLOCK_CODE");
                            if (success != true)
                            {
                                ErrorString = "Error: Chilkat Licensing Error";

                                string sdateTime = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                                string sres = "Data Collection failed on : " + sdateTime + ".\n Reason : Rest Dependent Component Licensing Error";
                                WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, sres);

                                if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                                {
                                    string DeleteFile = m_TempFolderPath + "\\DeleteFlag.txt";
                                    if (!File.Exists(DeleteFile))
                                    {
                                        File.AppendAllText(DeleteFile, "Delete");
                                    }
                                }
                                StopNotification.Invoke(ComponentName);
                                return false;
                            }

                            // TLS on port 443 is the default, and only an explicit port in the
                            // endpoint changes it.
                            bool bTls = true;
                            int nPort = 443;
                            bool bAutoReconnect = true;
                            string host = lEndPoint;

                            // portText is the text after the first colon, or the whole endpoint
                            // when there is none. The port is taken only when the endpoint splits
                            // into exactly host and port, e.g. "api.host:8443" gives host
                            // "api.host" and port 8443. Otherwise the default 443 is used.
                            string portText = lEndPoint.Substring(lEndPoint.IndexOf(":") + 1);

                            if (lEndPoint.Contains(":"))
                            {
                                string[] tokenendpoint = new string[] { ":" };
                                string[] endpointstr = lEndPoint.Split(tokenendpoint, StringSplitOptions.RemoveEmptyEntries);

                                if (endpointstr.Length == 2)
                                {
                                    host = endpointstr[0];
                                    if (endpointstr[1] == portText)
                                    {
                                        // Convert.ToInt32 throws on a non-numeric port such as
                                        // "api.host:abc". The catch after the loop then ends the
                                        // run.
                                        nPort = Convert.ToInt32(endpointstr[1]);
                                    }
                                }
                            }

                            // Because lcRest is recreated on every iteration, a new connection is
                            // opened for each page.
                            success = lcRest.Connect(host, nPort, bTls, bAutoReconnect);
                            if (success != true)
                            {
                                ErrorString = "Error: Unable to Connect to API endpoint";
                                string sdateTime = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"); ;
                                string sres = "Data Collection failed on : " + sdateTime + ".\n Reason : Unable to Connect to API endpoint";
                                WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, sres);
                                if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                                {
                                    string DeleteFile = m_TempFolderPath + "\\DeleteFlag.txt";
                                    if (!File.Exists(DeleteFile))
                                    {
                                        File.AppendAllText(DeleteFile, "Delete");
                                    }
                                }
                                StopNotification.Invoke(ComponentName);
                                return false;
                            }

                            // This JSON body (limit and start_time) is sent with the request below,
                            // together with the configured headers and query parameters.
                            JsonObject json = new JsonObject();
                            
                            // The body becomes {"limit":1000,"time":{"start_time":strstartTime}}.
                            // AddObjectAt(-1) appends the empty "time" object, and ObjectAt(Size -
                            // 1) fetches it back so that start_time can be added inside it.
                            json.AppendInt("limit", nLimitRecords);

                            json.AddObjectAt(-1, "time");
                            JsonObject json_time = json.ObjectAt(json.Size - 1);
                            json_time.AddStringAt(-1, "start_time", strstartTime);


                            // The opening tag "<HeaderNameInfo>" is 16 characters and
                            // "<HeaderKeyValueInfo>" is 20. Both values are cut out by position in
                            // the same way as the endpoint.
                            string header = HeaderName.Substring(16, HeaderName.IndexOf("</HeaderNameInfo>") - 16);
                            string hvalue = HeaderKeyValue.Substring(20, HeaderKeyValue.IndexOf("</HeaderKeyValueInfo>") - 20);

                            string[] sToken = new string[] { "," };
                            string[] hsheader = header.Split(sToken, StringSplitOptions.RemoveEmptyEntries);
                            string[] hsvalue = hvalue.Split(sToken, StringSplitOptions.RemoveEmptyEntries);

                            // Names and values pair by index: names "A,B" with values "1,2" add
                            // the headers A: 1 and B: 2. Extra values are ignored, and too few
                            // values throw IndexOutOfRangeException.
                            for (int i = 0; i < hsheader.Length; i++)
                            {
                                lcRest.AddHeader(hsheader[i], hsvalue[i]);
                            }

                            // The opening tag "<ParameterNameInfo>" is 19 characters and
                            // "<ParameterKeyValueInfo>" is 23. The values pair with the names by
                            // index, just as the headers do.
                            string para = ParameterName.Substring(19, ParameterName.IndexOf("</ParameterNameInfo>") - 19);
                            string pvalue = ParameterKeyValue.Substring(23, ParameterKeyValue.IndexOf("</ParameterKeyValueInfo>") - 23);

                            string[] psname = para.Split(sToken, StringSplitOptions.RemoveEmptyEntries);
                            string[] psvalue = pvalue.Split(sToken, StringSplitOptions.RemoveEmptyEntries);

                            for (int i = 0; i < psname.Length; i++)
                            {
                                lcRest.AddQueryParam(psname[i], psvalue[i]);
                            }


                            // Sends the stripped method to the stripped path with the JSON body
                            // and returns the response body as text. The status code is read from
                            // lcRest afterwards.
                            string responseRequest = lcRest.FullRequestString(lRequestType, lLogPath, json.Emit());

                            // Chilkat returns null here when the request itself did not complete.
                            if (responseRequest == null)
                            {
                                ErrorString = "Error: Null JSON Output Encountered";
                                string sdateTime = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"); ;
                                string sres = "Data Collection failed on : " + sdateTime + ".\n Reason : Null JSON Output Encountered";
                                WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, sres);

                                if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                                {
                                    string DeleteFile = m_TempFolderPath + "\\DeleteFlag.txt";
                                    if (!File.Exists(DeleteFile))
                                    {
                                        File.AppendAllText(DeleteFile, "Delete");
                                    }
                                }
                                StopNotification.Invoke(ComponentName);
                                return false;
                            }

                            // A body that starts with "Error" or with an HTML doctype is treated
                            // as not JSON, whatever the status code, and the audit stops.
                            if (responseRequest.StartsWith("Error") || responseRequest.StartsWith("<!DOCTYPE"))
                            {
                                ErrorString = "Error: Erroneous JSON Output Encountered";
                                string sdateTime = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"); ;
                                string sres = "Data Collection failed on : " + sdateTime + ".\n Reason : Erroneous JSON Output Encountered";
                                WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, sres);

                                if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                                {
                                    string DeleteFile = m_TempFolderPath + "\\DeleteFlag.txt";
                                    if (!File.Exists(DeleteFile))
                                    {
                                        File.AppendAllText(DeleteFile, "Delete");
                                    }
                                }
                                StopNotification.Invoke(ComponentName);
                                return false;

                            }

                            int statusCode = lcRest.ResponseStatusCode;
                            // Any 4xx or 5xx status stops the run with a message about
                            // connectivity or authorization.
                            if (statusCode >= 400)
                            {
                                ErrorString = "Error: REST error response code encountered";
                                DateTime dtNow = DateTime.Now;
                                string sdateTime = string.Format("{0}/{1}/{2} {3}:{4}:{5}", dtNow.Year.ToString(), dtNow.Month.ToString("00"), dtNow.Day.ToString("00"), dtNow.Hour.ToString("00"), dtNow.Minute.ToString("00"), dtNow.Second.ToString("00"));
                                string sres = "Data Collection failed on : " + sdateTime + ".\n Reason : Internet Connection/Cloud is not available or user is not authorized";
                                WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, sres);

                                if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                                {
                                    string DeleteFile = m_TempFolderPath + "\\DeleteFlag.txt";
                                    if (!File.Exists(DeleteFile))
                                    {
                                        File.AppendAllText(DeleteFile, "Delete");
                                    }
                                }
                                StopNotification.Invoke(ComponentName);
                                return false;
                            }

                            // Runs when the count is 0, which includes every multiple of
                            // nLimitFiles. A new folder named by the current tick count is made
                            // under outFolderPath. Trace: after the 1000th file the count is 1000,
                            // so the next page makes a new folder here and the count drops back to
                            // 0.
                            if (m_iJSONFileCount % nLimitFiles == 0 || m_iJSONFileCount == 0)
                            {
                                m_TempFolderPath = outFolderPath + "\\" + DateTime.Now.Ticks.ToString();
                                if (Directory.Exists(m_TempFolderPath) != true)
                                {
                                    Directory.CreateDirectory(m_TempFolderPath);
                                }

                                // Restarts file numbering for the new folder once a full folder
                                // has been left behind.
                                if (m_iJSONFileCount % nLimitFiles == 0)
                                {
                                    m_iJSONFileCount = 0;
                                }
                            }

                            // The page is written under a .txt name first and then moved to a
                            // .json name, so the .json file appears only after its text has been
                            // fully written.
                            if (string.IsNullOrEmpty(responseRequest) == false)
                            {
                                JsonObject json_out = new JsonObject();
                                json_out.Load(responseRequest);                                
                                json_out.EmitCompact = false;

                                int events_count = json_out.SizeOfArray("events");

                                #region Save file logic
                                // The two names read DateTime.Now.Ticks separately, so their tick
                                // parts can differ. Each name is made unique by its count and tick
                                // parts.
                                string JSONFilePathTemp = m_TempFolderPath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".txt";
                                string JSONFilepath = m_TempFolderPath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".json";
                                File.AppendAllText(JSONFilePathTemp, responseRequest);

                                // If the .json name already exists, or the move throws, the page
                                // stays under its .txt name. Move errors are discarded.
                                try
                                {
                                    if (!File.Exists(JSONFilepath))
                                    {
                                        File.Move(JSONFilePathTemp, JSONFilepath);
                                    }
                                }
                                catch (Exception e)
                                {
                                }
                                m_iJSONFileCount++;
                                // The folder is flagged when it holds nLimitFiles (1000) files; the
                                // next page opens a new folder.
                                if (m_iJSONFileCount == nLimitFiles)
                                {
                                    string DeleteFile = m_TempFolderPath + "\\DeleteFlag.txt";
                                    File.AppendAllText(DeleteFile, "Delete");
                                }
                                #endregion
                                // Each saved page records a success message under AG_COMM and the
                                // bare local time under DP_DB.
                                string sdateTime = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                                string sres = "Data Collection Successful on : " + sdateTime;
                                WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, sres);
                                WriteStatusintoRegistry(ComponentName, CloudComponentName, "DP_DB", "DP_DB", sdateTime);
                            }

                            // The text must end exactly with "has_more": true}, with one space and
                            // nothing after the brace. The code finds the last "timestamp": and
                            // drops 13 characters from it: the 11 of the key and colon plus two
                            // more. For "timestamp": "T1", "x" that leaves T1", "x", and cutting
                            // at the first quote-comma gives T1. That value becomes the next start
                            // time and is saved to disk.
                            if (responseRequest.EndsWith("\"has_more\": true}"))
                            {
                                int indexValue = responseRequest.LastIndexOf("timestamp\":");
                                if (indexValue != -1)
                                {
                                    responseRequest = responseRequest.Remove(0, indexValue + 13);
                                    int indexNextValue = responseRequest.IndexOf("\",");
                                    if (indexNextValue != -1)
                                    {
                                        strstartTime = responseRequest.Remove(indexNextValue);
                                        File.WriteAllText(lcResTimeFile, strstartTime);
                                    }
                                    else
                                    {
                                        // No closing quote-comma follows the timestamp. Paging
                                        // ends early and the cycle moves on to its five-minute
                                        // sleep.
                                        break;
                                    }
                                }
                                else
                                {
                                    // The page has no timestamp key, so paging ends for this cycle
                                    // with strstartTime unchanged.
                                    break;
                                }
                            }
                            else if (responseRequest.EndsWith("\"has_more\": false}"))
                            {
                                // Handles the last page of data. The folder gets its marker and
                                // the count restarts, so the next cycle opens a new folder. The
                                // final timestamp, when found, is saved as the next cycle's start,
                                // and the loop ends in every case.
                                m_iJSONFileCount = 0;
                                string DeleteFile = m_TempFolderPath + "\\DeleteFlag.txt";
                                File.AppendAllText(DeleteFile, "Delete");

                                int indexValue = responseRequest.LastIndexOf("timestamp\":");
                                if (indexValue == -1)
                                {
                                    break;
                                }
                                responseRequest = responseRequest.Remove(0, indexValue + 13);
                                int indexNextValue = responseRequest.IndexOf("\",");
                                if (indexNextValue == -1)
                                {
                                    break;
                                }
                                strstartTime = responseRequest.Remove(indexNextValue);
                                File.WriteAllText(lcResTimeFile, strstartTime);
                                break;
                            }
                            else
                            {
                                // A body that ends in neither has_more form stops the audit with
                                // false. This path sets no ErrorString and writes no registry
                                // entry.
                                if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                                {
                                    string DeleteFile = m_TempFolderPath + "\\DeleteFlag.txt";
                                    if (!File.Exists(DeleteFile))
                                    {
                                        File.AppendAllText(DeleteFile, "Delete");
                                    }
                                }
                                StopNotification.Invoke(ComponentName);
                                return false;
                            }

                            // Waits one second between page requests.
                            Thread.Sleep(1000);
                        }
                    }
                    catch (Exception e)
                    {
                        // The full exception text, stack trace included, becomes ErrorString.
                        ErrorString = e.ToString();
                        string sdateTime = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"); ;
                        string sres = "Data Collection failed on : " + sdateTime + ".\n Reason : Exception encountered in Connector Section";
                        WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, sres);
                        if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                        {
                            string DeleteFile = m_TempFolderPath + "\\DeleteFlag.txt";
                            if (!File.Exists(DeleteFile))
                            {
                                File.AppendAllText(DeleteFile, "Delete");
                            }
                        }
                        StopNotification.Invoke(ComponentName);
                        return false;
                    }
                    // Waits five minutes (300000 ms) between collection cycles. m_bContinueAudit
                    // is checked only after this wait.
                    Thread.Sleep(300000);
                    GC.Collect();
                }
                while (m_bContinueAudit);
            }
            catch (Exception e)
            {
                ErrorString = e.ToString();
                string sdateTime = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"); ;
                string sres = "Data Collection failed on : " + sdateTime + ".\n Reason : Exception encountered in Connector Section";
                WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, sres);
                if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                {
                    string DeleteFile = m_TempFolderPath + "\\DeleteFlag.txt";
                    if (!File.Exists(DeleteFile))
                    {
                        File.AppendAllText(DeleteFile, "Delete");
                    }
                }
                StopNotification.Invoke(ComponentName);
                return false;
            }

            // Reached only after StopAudit. The timestamp file is deleted, so the next StartAudit
            // begins at the current UTC time instead of resuming.
            File.Delete(lcResTimeFile);

            if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
            {
                string DeleteFile = m_TempFolderPath + "\\DeleteFlag.txt";
                if (!File.Exists(DeleteFile))
                {
                    File.AppendAllText(DeleteFile, "Delete");
                }
            }
            StopNotification.Invoke(ComponentName);
            return true;
        }

        /// <summary>
        /// Only clears the flag and returns at once. A running StartAudit stops at the end of its
        /// current cycle.
        /// </summary>
        public bool StopAudit()
        {
            m_bContinueAudit = false;
            return true;
        }

        /// <summary>
        /// Fetches one fixed window, from 70 to 10 minutes before now, into a new tick-named
        /// folder. It returns "Success" or an error text. Unlike StartAudit, it takes every setting
        /// as an argument, keeps no timestamp file, and also sends client_id and client_secret as
        /// query parameters. Most exits write DeleteFlag.txt into its folder.
        /// </summary>
        public string CollectDelayedEvents(string authenticationString, string outFolderPath, string endPointString, string logPathString, string requestType, string headerKeyName, string headerkeyValue, string parameterKeyName, string parameterkeyValue)
        {
            string responseString = "Success";

            // From here on, outFolderPath names a new subfolder called after the current tick
            // count, and every file below is written there.
            outFolderPath = outFolderPath + "\\" + DateTime.Now.Ticks.ToString();
            if (Directory.Exists(outFolderPath) != true)
            {
                Directory.CreateDirectory(outFolderPath);
            }

            string DeleteFile = outFolderPath + "\\DeleteFlag.txt";

            // Example: at 12:00Z the window runs from 10:50Z to 11:50Z. Both ends use the same UTC
            // format as StartAudit.
            string strStartTime = DateTime.UtcNow.AddHours(-1).AddMinutes(-10).ToString("yyyy-MM-ddTHH:mm:ssZ");

            string strendTime = DateTime.UtcNow.AddMinutes(-10).ToString("yyyy-MM-ddTHH:mm:ssZ");

            // TimeFile.txt records the window as two lines, the start first and the end second.
            string TimeFilePath = outFolderPath + "\\TimeFile.txt";

            File.AppendAllText(TimeFilePath, strStartTime);
            File.AppendAllText(TimeFilePath, "\r\n");
            File.AppendAllText(TimeFilePath, strendTime);

            try
            {
                // A ping status other than Success ends the call before any input is parsed.
                if (pingCloud(endPointString) != IPStatus.Success)
                {
                    responseString = "Error: Failed to ping Cloud";
                    File.AppendAllText(DeleteFile, "Delete");
                    return responseString;
                }

                if (authenticationString == "")
                {
                    responseString = "Error: Got Null Authentication String";
                    File.AppendAllText(DeleteFile, "Delete");
                    return responseString;
                }

                string[] split = new string[] { "<ClientID>", "</ClientID>", "<ClientSecretKey>", "</ClientSecretKey>" };
                string[] token = authenticationString.Split(split, StringSplitOptions.RemoveEmptyEntries);

                // A token count other than two returns ErrorString's text and writes no
                // DeleteFlag.txt marker.
                if (token.Length == 2)
                {
                    ClientID = token[0];
                    ClientSecretKey = token[1];
                }
                else
                {
                    ErrorString = "Please validate the information.";
                    return ErrorString;
                }



                if (endPointString == "")
                {
                    responseString = "Error: Got Null EndPoint String";
                    File.AppendAllText(DeleteFile, "Delete");
                    return responseString;
                }
                // Strips tags by position just as StartAudit does. A missing closing tag throws,
                // and the outer catch returns the exception text.
                string lcEndPoint = endPointString.Substring(10, endPointString.IndexOf("</EndPoint>") - 10);


                if (logPathString == "")
                {
                    responseString = "Error: Got Null LogPath String";
                    File.AppendAllText(DeleteFile, "Delete");
                    return responseString;
                }
                string lsLogPath = logPathString.Substring(9, logPathString.IndexOf("</LogPath>") - 9);


                if (requestType == "")
                {
                    responseString = "Error: Got Null LogPath String";
                    File.AppendAllText(DeleteFile, "Delete");
                    return responseString;
                }
                string lsRequestType = requestType.Substring(13, requestType.IndexOf("</RequestType>") - 13);


                // Header and parameter strings are stripped and split once, outside the loop, and
                // reused for every page.
                headerKeyName = headerKeyName.Substring(16, headerKeyName.IndexOf("</HeaderNameInfo>") - 16);
                headerkeyValue = headerkeyValue.Substring(20, headerkeyValue.IndexOf("</HeaderKeyValueInfo>") - 20);

                string[] sToken = new string[] { "," };
                string[] lcHeaders = headerKeyName.Split(sToken, StringSplitOptions.RemoveEmptyEntries);
                string[] lcHeaderValues = headerkeyValue.Split(sToken, StringSplitOptions.RemoveEmptyEntries);


                parameterKeyName = parameterKeyName.Substring(19, parameterKeyName.IndexOf("</ParameterNameInfo>") - 19);
                parameterkeyValue = parameterkeyValue.Substring(23, parameterkeyValue.IndexOf("</ParameterKeyValueInfo>") - 23);

                string[] lcParamNames = parameterKeyName.Split(sToken, StringSplitOptions.RemoveEmptyEntries);
                string[] lcParamValues = parameterkeyValue.Split(sToken, StringSplitOptions.RemoveEmptyEntries);

                try
                {
                    while (true)
                    {
                        // A new Rest object is made for each page, so the credential parameters
                        // and configured pairs below are added once per request.
                        Rest lcRest = new Rest();
                        Chilkat.Global lcchilkat = new Chilkat.Global();
                        bool success = lcchilkat.UnlockBundle("CHILKAT_UNLOCK_CODE");
                        if (success != true)
                        {
                            responseString = "Error: Chilkat Licensing Error";
                            File.AppendAllText(DeleteFile, "Delete");
                            return responseString;
                        }

                        bool bTls = true;
                        int nPort = 443;
                        bool bAutoReconnect = true;

                        string host = lcEndPoint;
                        string portText = lcEndPoint.Substring(lcEndPoint.IndexOf(":") + 1);
                        if (lcEndPoint.Contains(":"))
                        {
                            string[] endpointstr = lcEndPoint.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
                            if (endpointstr.Length == 2)
                            {
                                host = endpointstr[0];
                                if (endpointstr[1] == portText)
                                {
                                    nPort = Convert.ToInt32(endpointstr[1]);
                                }
                            }
                        }
                        success = lcRest.Connect(host, nPort, bTls, bAutoReconnect);
                        if (success != true)
                        {
                            responseString = "Error: Unable to Connect to API endpoint";
                            File.AppendAllText(DeleteFile, "Delete");
                            return responseString;
                        }

                        JsonObject lcjson = new JsonObject();

                        // The body becomes {"limit":1000,"time":{"start_time":…,"end_time":…}},
                        // which bounds the query on both sides.
                        lcjson.AppendInt("limit", nLimitRecords);

                        lcjson.AddObjectAt(-1, "time");
                        JsonObject json_time = lcjson.ObjectAt(lcjson.Size - 1);
                        json_time.AddStringAt(-1, "start_time", strStartTime);
                        json_time.AddStringAt(-1, "end_time", strendTime);

                        // The credentials go as query parameters, ahead of the configured ones.
                        lcRest.AddQueryParam("client_id", ClientID);
                        lcRest.AddQueryParam("client_secret", ClientSecretKey);

                        for (int i = 0; i < lcHeaders.Length; i++)
                        {
                            lcRest.AddHeader(lcHeaders[i], lcHeaderValues[i]);
                        }
                        for (int i = 0; i < lcParamNames.Length; i++)
                        {
                            lcRest.AddQueryParam(lcParamNames[i], lcParamValues[i]);
                        }

                        string responseRequest = lcRest.FullRequestString(lsRequestType, lsLogPath, lcjson.Emit());

                        if (responseRequest == null)
                        {
                            responseString = "Error: Null JSON Output Encountered";
                            File.AppendAllText(DeleteFile, "Delete");
                            return responseString;
                        }

                        // For a body that starts with "Error", the Rest object's LastErrorText is
                        // returned to the caller instead of responseString.
                        if (responseRequest.StartsWith("Error"))
                        {
                            responseString = "Error: Erroneous JSON Output Encountered";
                            File.AppendAllText(DeleteFile, "Delete");
                            return lcRest.LastErrorText;
                        }

                        int statusCode = lcRest.ResponseStatusCode;
                        if (statusCode >= 400)
                        {
                            responseString = "Error: REST error response code encountered";
                            File.AppendAllText(DeleteFile, "Delete");
                            return responseString;
                        }
                        #region Save file logic

                        // File names use the instance's m_iJSONFileCount, which this method never
                        // changes, so names in this folder differ only in their tick parts.
                        if (string.IsNullOrEmpty(responseRequest) == false)
                        {
                            JsonObject json_out = new JsonObject();
                            json_out.Load(responseRequest);                           
                            json_out.EmitCompact = false;

                            string JSONFilePathTemp = outFolderPath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".txt";
                            string JSONFilepath = outFolderPath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".json";
                            File.AppendAllText(JSONFilePathTemp, responseRequest);

                            try
                            {
                                if (!File.Exists(JSONFilepath))
                                {
                                    File.Move(JSONFilePathTemp, JSONFilepath);
                                }
                            }
                            catch (Exception e)
                            {
                            }
                        }
                        #endregion

                        // Uses the same timestamp extraction as StartAudit, but only strStartTime
                        // moves forward. end_time stays fixed, so later pages remain inside the
                        // window.
                        if (responseRequest.EndsWith("\"has_more\": true}"))
                        {
                            int indexValue = responseRequest.LastIndexOf("timestamp\":");
                            if (indexValue != -1)
                            {
                                responseRequest = responseRequest.Remove(0, indexValue + 13);
                                int indexNextValue = responseRequest.IndexOf("\",");
                                if (indexNextValue != -1)
                                {
                                    strStartTime = responseRequest.Remove(indexNextValue);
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
                        else if (responseRequest.EndsWith("\"has_more\": false}"))
                        {
                            // The last page ends the loop. The method then writes the marker and
                            // returns "Success".
                            break;
                        }
                        else
                        {
                            // A body that ends in neither has_more form stops the call after
                            // marking the folder.
                            responseString = "Error: unwanted Format for JSON Output string encountered";
                            File.AppendAllText(DeleteFile, "Delete");
                            return responseString;
                        }

                        Thread.Sleep(1000);

                    }
                }
                catch (Exception e)
                {
                    responseString = e.ToString();
                    File.AppendAllText(DeleteFile, "Delete");
                    return responseString;
                }

                GC.Collect();
            }
            catch (Exception e)
            {
                responseString = e.ToString();
                File.AppendAllText(DeleteFile, "Delete");
                return responseString;
            }

            // Success path: the folder receives its marker once all pages are saved.
            File.AppendAllText(DeleteFile, "Delete");
            return "Success";
        }

        /// <summary>
        /// Checks the settings with one request and returns true only for status 200 and a body
        /// that passes the prefix checks. The authentication string is split as in StartAudit. The
        /// endpoint, path, method, header and parameter arguments are used as given, with no tag
        /// stripping. UserListjson receives the parsed or raw response even when the status check
        /// then fails.
        /// </summary>
        public bool ValidateAuthentication(string endPointString, string authenticationString, string logPathString, string requestType, string headerKeyName, string headerkeyValue, string parameterKeyName, string parameterkeyValue, out string UserListjson)
        {
            bool success = true;
            ErrorString = "Error: Unknown";
            WriteErrorLog("Enter in ValidateAuthentication -> " + endPointString);
            UserListjson = "";
            if (authenticationString == "")
            {
                ErrorString = "Please provide a valid input.";
                return false;
            }
            string[] split = new string[] { "<ClientID>", "</ClientID>", "<ClientSecretKey>", "</ClientSecretKey>" };
            string[] token = authenticationString.Split(split, StringSplitOptions.RemoveEmptyEntries);

            if (token.Length == 2)
            {
                ClientID = token[0];
                ClientSecretKey = token[1];
            }
            else
            {
                ErrorString = "Please validate the information.";
                return false;
            }

            string[] sToken = new string[] { "," };
            // Names and values pair by index in the loops below. Fewer values than names throws
            // inside the try, and the method returns false.
            string[] lcHeaders = headerKeyName.Split(sToken, StringSplitOptions.RemoveEmptyEntries);
            string[] lcHeaderValues = headerkeyValue.Split(sToken, StringSplitOptions.RemoveEmptyEntries);


            string[] lcParamNames = parameterKeyName.Split(sToken, StringSplitOptions.RemoveEmptyEntries);
            string[] lcParamValues = parameterkeyValue.Split(sToken, StringSplitOptions.RemoveEmptyEntries);

            // A failed unlock returns false with a licensing message in ErrorString.
            Chilkat.Global lcchilkat = new Chilkat.Global();
            success = lcchilkat.UnlockBundle("CHILKAT_UNLOCK_CODE");
            if (success != true)
            {
                ErrorString = "License failure, Please contact support@vendor.example.";
                WriteErrorLog("Chilkat License Failed");
                return success;
            }


            Chilkat.OAuth2 auth = new Chilkat.OAuth2();
            try
            {
                auth.ClientId = ClientID;
                auth.ClientSecret = ClientSecretKey;
                auth.CodeChallenge = false;

            }
            catch (Exception e)
            {
                ErrorString = "Unable to connect to Cloud. Please provide a valid input.";
                WriteErrorLog("Exception -> " + e.Message);
                return false;
            }
            Rest lcRest = new Rest();
            try
            {

                bool bTls = true;
                int nPort = 443;
                // Splits host and port as StartAudit does, but on the raw argument. "host:8443"
                // connects to host on port 8443, and a value without a colon uses 443.
                string portText = endPointString.Substring(endPointString.IndexOf(":") + 1);
                if (endPointString.Contains(":"))
                {
                    string[] tokenendpoint = new string[] { ":" };
                    string[] endpointstr = endPointString.Split(tokenendpoint, StringSplitOptions.RemoveEmptyEntries);

                    if (endpointstr.Length == 2)
                    {
                        endPointString = endpointstr[0];
                        if (endpointstr[1] == portText)
                        {
                            nPort = Convert.ToInt32(endpointstr[1]);
                        }
                    }
                }
                bool bAutoReconnect = true;

                success = lcRest.Connect(endPointString, nPort, bTls, bAutoReconnect);
                if (success != true)
                {
                    ErrorString = "Please check the internet connection/endpoint.";
                    WriteErrorLog("End Point is not connected : ");
                    return success;
                }

                dynamic json = new JsonObject();

                lcRest.AddQueryParam("client_id", ClientID);

                lcRest.AddQueryParam("client_secret", ClientSecretKey);

                for (int i = 0; i < lcHeaders.Length; i++)
                {
                    lcRest.AddHeader(lcHeaders[i], lcHeaderValues[i]);
                }
                for (int i = 0; i < lcParamNames.Length; i++)
                {
                    lcRest.AddQueryParam(lcParamNames[i], lcParamValues[i]);
                }
                // Sends requestType to the path logPathString as a form-URL-encoded request that
                // carries the query parameters and no JSON body.
                string responseRequest = lcRest.FullRequestFormUrlEncoded(requestType, logPathString);
                Type3 parser = new Type3();
                // If Type3's ValidateJSON accepts the text, UserListjson receives ParseJson's
                // output. Otherwise it receives the raw text.
                if (parser.ValidateJSON(responseRequest))
                {
                    UserListjson = parser.ParseJson(responseRequest);
                }
                else
                {
                    UserListjson = responseRequest;
                }


                int statusCode = lcRest.ResponseStatusCode;

                WriteErrorLog("Response Status Code -> " + statusCode.ToString());
                // Any status other than 200 fails, with ErrorString taken from ErrorCodeParse for
                // that code. This check runs before the empty-body check.
                if (statusCode != 200)
                {
                    ErrorString = parser.ErrorCodeParse(statusCode);
                    WriteErrorLog("OutPut With Error  -> " + responseRequest.ToString());
                    return false;
                }

                // Even with status 200, validation fails for an empty body or one that starts with
                // "Error", an HTML doctype, a carriage return or a line feed.
                if (responseRequest == null || responseRequest == "")
                {
                    ErrorString = "Please provide a valid input.";
                    WriteErrorLog("OutPut is Null or Empty -> ");
                    return false;
                }
                else if (responseRequest.StartsWith("Error") || responseRequest.StartsWith("<!DOCTYPE") || responseRequest.StartsWith("\r") || responseRequest.StartsWith("\n"))
                {
                    ErrorString = "Please provide a valid input.";
                    WriteErrorLog("OutPut With Error  -> " + responseRequest);
                    return false;
                }

                WriteErrorLog("OutPut -> " + responseRequest);
            }
            catch (Exception e)
            {
                ErrorString = "Please provide a valid input.";
                WriteErrorLog("Exception in Validation -> " + e.Message);
                return false;
            }
            // At this point success still holds the true returned by Connect.
            return success;
        }


        /// <summary>
        /// Posts an empty JSON object to /2/team/members/list on port 443 with a bearer token. It
        /// returns the response body when the status is 200 and the body does not start with
        /// "Error". In every other case it returns "".
        /// </summary>
        public string GetUsersDetail(string endPointString, string authenticationString)
        {
            // The token is cut from "<AuthenticationToken>…</AuthenticationToken>", whose opening
            // tag is 21 characters. This happens before the try, so a missing closing tag throws
            // to the caller.
            string sToken = authenticationString.Substring(21, authenticationString.IndexOf("</AuthenticationToken>") - 21);
            string responseString = "";

            // A failed ping, unlock or connect each leave responseString as "" and set no error
            // text.
            if (pingCloud(endPointString) == IPStatus.Success)
            {
                Rest lcRest = new Rest();

                try
                {
                    Chilkat.Global lcchilkat = new Chilkat.Global();
                    bool success = lcchilkat.UnlockBundle("CHILKAT_UNLOCK_CODE");

                    if (success)
                    {
                        bool bTls = true;
                        int nPort = 443;
                        bool bAutoReconnect = true;

                        success = lcRest.Connect(endPointString, nPort, bTls, bAutoReconnect);
                        if (success)
                        {

                            JsonObject jsonreq = new JsonObject();

                            lcRest.AddHeader("Content-Type", "application/json");
                            lcRest.AddHeader("Authorization", "Bearer " + sToken);

                            // jsonreq is empty, so the body sent is {}.
                            string responseRequest = lcRest.FullRequestString("POST", "/2/team/members/list", jsonreq.Emit());
                            int statusCode = lcRest.ResponseStatusCode;

                            if (responseRequest != null && responseRequest.StartsWith("Error") == false && statusCode == 200)
                            {
                                responseString = responseRequest;
                            }

                        }
                    }
                }
                catch (Exception e)
                {
                    // Any exception during the request gives "" as well.
                    return "";
                }
            }
            return responseString;
        }

        /// <summary>
        /// Appends a timestamped line to UALogs\Log.txt under m_LogPath. It then deletes every .txt
        /// file in that folder larger than 1 MB, Log.txt included, so the log starts over once it
        /// passes that size. All errors are swallowed, so logging never throws to the caller.
        /// </summary>
        internal static void WriteErrorLog(string Errors)
        {
            try
            {
                if (string.IsNullOrEmpty(m_LogPath) == true)
                {
                    // The first call fixes the log folder to the one holding this assembly, and
                    // later calls reuse it.
                    m_LogPath = Assembly.GetExecutingAssembly().Location;
                    m_LogPath = Path.GetDirectoryName(m_LogPath);
                }

                string errorPath = m_LogPath + "\\UALogs";

                if (!Directory.Exists(errorPath))
                {
                    Directory.CreateDirectory(errorPath);
                }

                File.AppendAllText(errorPath + "\\Log.txt", DateTime.Now.ToString() + "    " + Errors + Environment.NewLine);

                var filePaths = Directory.EnumerateFiles(errorPath, "*.txt");

                foreach (var filePath in filePaths)
                {
                    if (File.Exists(filePath))
                    {
                        // Example: a file of 1,572,864 bytes measures 1.5 MB and is deleted. One
                        // of exactly 1,048,576 bytes measures 1.0 and is kept.
                        double filesize = GetFileSizeInMB(filePath);
                        if (filesize > 1)
                        {
                            File.Delete(filePath);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns the size in MB as bytes / 1024 / 1024 in float arithmetic. When the file cannot
        /// be read it returns 0, so WriteErrorLog keeps files it cannot measure.
        /// </summary>
        internal static double GetFileSizeInMB(string str_FilePath)
        {
            double file_size_in_MB = 0;
            try
            {
                FileInfo file = new FileInfo(str_FilePath);
                long file_size_in_B = file.Length;
                file_size_in_MB = file_size_in_B / 1024f / 1024f;
            }
            catch (Exception e)
            {
            }
            return file_size_in_MB;
        }

        /// <summary>
        /// Sends up to three ICMP echoes to a fixed host, each with a 3000 ms timeout and a 32-byte
        /// buffer. It retries only on TimedOut and returns the last status. Any exception, such as
        /// a host name that cannot be resolved, is reported as BadDestination.
        /// </summary>
        public IPStatus pingCloud(string strEndPointName)
        {
            try
            {
                Ping ping = new Ping();
                string PingHost = "google.com";
                byte[] buffer = new byte[32];
                int timeout = 3000;
                PingOptions pingOptions = new PingOptions();
                PingReply reply = ping.Send(PingHost, timeout, buffer, pingOptions);
                if (reply.Status == IPStatus.TimedOut)
                {
                    reply = ping.Send(PingHost, timeout, buffer, pingOptions);
                    if (reply.Status == IPStatus.TimedOut)
                    {
                        reply = ping.Send(PingHost, timeout, buffer, pingOptions);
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
        /// Writes strKeyName = strKeyValue under the local-machine hive and creates each path level
        /// that is missing. On a 64-bit OS the path starts under SOFTWARE\Wow6432Node, otherwise
        /// under Software. Opening these keys for writing needs the matching rights, and failures
        /// throw to the caller. The method returns true whenever it completes.
        /// </summary>
        public bool WriteStatusintoRegistry(string strComponentName, string strComponentType, string strNode, string strKeyName, string strKeyValue)
        {
            if (Environment.Is64BitOperatingSystem)
            {
                // Each level is created, then reopened writable, because the key returned by
                // CreateSubKey is not kept.
                Microsoft.Win32.RegistryKey clsKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node", true);
                // The path is ...\SysazoAuditor Suite\SysazoAuditor
                // Suite\ActLogs\<component>\<type>\<node>, with the suite name nested twice.
                // CreateSubKey is a no-op for an existing key, so repeated calls are harmless.
                clsKey.CreateSubKey("SysazoAuditor Suite");
                clsKey = clsKey.OpenSubKey("SysazoAuditor Suite", true);
                clsKey.CreateSubKey("SysazoAuditor Suite");
                clsKey = clsKey.OpenSubKey("SysazoAuditor Suite", true);
                clsKey.CreateSubKey("ActLogs");
                clsKey = clsKey.OpenSubKey("ActLogs", true);
                clsKey.CreateSubKey(strComponentName);
                clsKey = clsKey.OpenSubKey(strComponentName, true);
                clsKey.CreateSubKey(strComponentType);
                clsKey = clsKey.OpenSubKey(strComponentType, true);
                clsKey.CreateSubKey(strNode);
                clsKey = clsKey.OpenSubKey(strNode, true);
                // Example: ("C", "Universal", "AG_COMM", "C", msg) sets the value C to msg in the
                // key …\ActLogs\C\Universal\AG_COMM.
                clsKey.SetValue(strKeyName, strKeyValue);
            }
            else
            {
                // Builds the same path under Software when the OS is 32-bit.
                Microsoft.Win32.RegistryKey clsKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software", true);
                clsKey.CreateSubKey("SysazoAuditor Suite");
                clsKey = clsKey.OpenSubKey("SysazoAuditor Suite", true);
                clsKey.CreateSubKey("SysazoAuditor Suite");
                clsKey = clsKey.OpenSubKey("SysazoAuditor Suite", true);
                clsKey.CreateSubKey("ActLogs");
                clsKey = clsKey.OpenSubKey("ActLogs", true);
                clsKey.CreateSubKey(strComponentName);
                clsKey = clsKey.OpenSubKey(strComponentName, true);
                clsKey.CreateSubKey(strComponentType);
                clsKey = clsKey.OpenSubKey(strComponentType, true);
                clsKey.CreateSubKey(strNode);
                clsKey = clsKey.OpenSubKey(strNode, true);
                clsKey.SetValue(strKeyName, strKeyValue);
            }
            return true;
        }

        /// <summary>
        /// Lists the leaf field paths of a sample response by passing it to GetFieldNames, and
        /// returns the shared ObjNames list. A top-level array is first wrapped as {"array":
        /// [...]}, so GetFieldNames starts from an object.
        /// </summary>
        public List<string> GetNodeInformation(string jsonStr)
        {
            List<string> objNames = new List<string>();

            // Every ".tag", in keys and values alike, becomes "dotTag", so a key ".tag" is
            // reported as "dotTag".
            jsonStr = jsonStr.Replace(".tag", "dotTag");

            //Parse JSON String to check if string if JSON Object or Array
            JObject jobject = null;
            try
            {
                jobject = JObject.Parse(jsonStr);
            }
            catch (Exception e)
            {
            }

            // Reached when the text is not a JSON object. An array is wrapped, and any other text
            // is passed on unchanged.
            if (jobject == null)
            {
                try
                {
                    JsonConvert.DeserializeObject(jsonStr);
                    JArray jarray = JArray.Parse(jsonStr);
                    jsonStr = JsonConvert.SerializeObject(new { array = jarray });
                }
                catch (Exception e)
                {   
                }
            }
            // Starts at the top level: bIfParent true keeps the names of top-level containers out
            // of the paths.
            GetFieldNames(jsonStr, "", true);
            return ObjNames;
        }

        /// <summary>
        /// Walks one JSON text and appends a path to ObjNames for each scalar field, recursing into
        /// nested objects and arrays through their serialized text. Paths join names with "/",
        /// leaving out the name of a top-level container. Example:
        /// {"events":[{"actor":{"name":"x"},"type":"t"}],"has_more":false} adds "actor/name",
        /// "type" and "has_more". The returned list holds only this level's scalar names. Any
        /// exception sets ErrorString and returns what was gathered so far.
        /// </summary>
        public List<string> GetFieldNames(string jsonStr, string strParentField, bool bIfParent)
        {
            List<string> keynames = new List<string>();
            try
            {
                dynamic jsonConv = JsonConvert.DeserializeObject(jsonStr);
                // On a JObject, dynamic member access reads a JSON property of that name. Root and
                // First are therefore null unless the JSON has such keys, and json stays the
                // object itself. On a JArray they are the real members, and Root is the array
                // itself.
                dynamic json = jsonConv.Root ?? jsonConv.First ?? jsonConv;

                if (json != null)
                {
                    bool bSearch = true;
                    while (bSearch)
                    {
                        // For an array, First moves to its first element, so only the first record
                        // of an array is examined. An empty array stays as itself, and since
                        // neither branch below handles it, it adds nothing.
                        json = json.First ?? json;
                        if (json.GetType() == typeof(JObject) || json.GetType() == typeof(JValue) || json.GetType() == typeof(JArray) || json == null)
                        {
                            bSearch = false;
                        }
                    }

                    if (json.GetType() == typeof(JObject))
                    {
                        JObject jObject = (JObject)json;
                        IEnumerable<JProperty> properties = jObject.Properties();

                        foreach (var item in properties)
                        {
                            // Container values are re-serialized and walked again with a longer
                            // prefix. From the top level the prefix stays empty.
                            if (item.Value.GetType() == typeof(JObject) || item.Value.GetType() == typeof(JArray))
                            {
                                if (bIfParent == true)
                                {
                                    GetFieldNames(item.Value.ToString(), "", false);
                                }
                                else
                                {
                                    if (strParentField == "")
                                    {
                                        GetFieldNames(item.Value.ToString(), strParentField + item.Name, false);
                                    }
                                    else
                                    {
                                        GetFieldNames(item.Value.ToString(), strParentField + "/" + item.Name, false);
                                    }
                                }
                            }
                            else
                            {
                                // Scalars, null values included, are recorded with the current
                                // prefix: the prefix "actor" and the key "name" give "actor/name".
                                keynames.Add(item.Name);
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
                    else if (json.GetType() == typeof(JValue))
                    {
                        // A scalar reached by descending, as in an array of strings, adds an empty
                        // name here and no path to ObjNames.
                        keynames.Add(string.Empty);
                    }
                }
            }
            catch (Exception e)
            {
                ErrorString = "Unable to get field name from the Output";
            }

            return keynames;

        }

       /// <summary>
       /// Rewrites ParserMetaData\Mapping.xml under filePath from the field choices in
       /// filePath\CustomMapping.txt. Every element named Who, When, What, Where, From, Operation,
       /// ObjectName or ObjectType is emptied first. Each category then gets a new FieldsSource
       /// with one FieldSource per chosen path and a Name child for each "/"-separated segment.
       /// Missing files or malformed XML throw to the caller, and the document is saved in place.
       /// </summary>
       public void UpdateMappingXMLFile(string filePath)
        {

            // One list per category, filled in file order with duplicates kept.
            List<string> Who = new List<string>();
            List<string> When = new List<string>();
            List<string> What = new List<string>();
            List<string> Where = new List<string>();
            List<string> From = new List<string>();
            List<string> Operation = new List<string>();
            List<string> ObjectName = new List<string>();
            List<string> ObjectType = new List<string>();

            string mappingFilePath = filePath + "\\CustomMapping.txt";
            using (StreamReader sr = new StreamReader(mappingFilePath))
            {

                while (sr.Peek() >= 0)
                {
                    string line = sr.ReadLine();

                    // Null characters become spaces, and then all spaces are removed. "<Who>
                    // actor/name , type </Who>" therefore reduces to "actor/name,type" once the
                    // tags are gone, and splits into two entries.
                    line = line.Trim();
                    line = line.Replace('\0', ' ');
                    line = line.Replace(" ", "");
                    if (line.Contains("<Who>"))
                    {
                        line = line.Replace("<Who>", "");
                        line = line.Replace("</Who>", "");
                        string[] getWho = line.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < getWho.Length; i++)
                        {
                            Who.Add(getWho[i]);
                        }
                    }
                    if (line.Contains("<When>"))
                    {
                        line = line.Replace("<When>", "");
                        line = line.Replace("</When>", "");
                        string[] getWhen = line.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < getWhen.Length; i++)
                        {
                            When.Add(getWhen[i]);
                        }
                    }
                    if (line.Contains("<What>"))
                    {
                        line = line.Replace("<What>", "");
                        line = line.Replace("</What>", "");
                        string[] getWhat = line.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < getWhat.Length; i++)
                        {
                            What.Add(getWhat[i]);
                        }
                    }
                    if (line.Contains("<Where>"))
                    {
                        line = line.Replace("<Where>", "");
                        line = line.Replace("</Where>", "");
                        string[] getWhere = line.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < getWhere.Length; i++)
                        {
                            Where.Add(getWhere[i]);
                        }
                    }
                    if (line.Contains("<From>"))
                    {
                        line = line.Replace("<From>", "");
                        line = line.Replace("</From>", "");
                        string[] getFrom = line.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < getFrom.Length; i++)
                        {
                            From.Add(getFrom[i]);
                        }
                    }
                    if (line.Contains("<Operation>"))
                    {
                        line = line.Replace("<Operation>", "");
                        line = line.Replace("</Operation>", "");
                        string[] getOperation = line.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < getOperation.Length; i++)
                        {
                            Operation.Add(getOperation[i]);
                        }
                    }

                    if (line.Contains("<ObjectName>"))
                    {
                        line = line.Replace("<ObjectName>", "");
                        line = line.Replace("</ObjectName>", "");
                        string[] getObjNames = line.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < getObjNames.Length; i++)
                        {
                            ObjectName.Add(getObjNames[i]);
                        }
                    }
                    if (line.Contains("<ObjectType>"))
                    {
                        line = line.Replace("<ObjectType>", "");
                        line = line.Replace("</ObjectType>", "");
                        string[] getObjType = line.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < getObjType.Length; i++)
                        {
                            ObjectType.Add(getObjType[i]);
                        }
                    }
                }
            }

            XmlDocument doc = new XmlDocument();
            // With XmlResolver set to null, external resources referenced by Mapping.xml are not
            // fetched while loading.
            doc.XmlResolver = null;
            filePath += "\\ParserMetaData\\";
            string xmlFile = filePath + "Mapping.xml";
            doc.Load(xmlFile);

            // GetElementsByTagName matches at any depth, so every element with these names is
            // emptied, including the category elements directly under FieldsMapping.
            XmlNodeList whoNodes = doc.GetElementsByTagName("Who");
            XmlNodeList whenNodes = doc.GetElementsByTagName("When");
            XmlNodeList whatNodes = doc.GetElementsByTagName("What");
            XmlNodeList whereNodes = doc.GetElementsByTagName("Where");
            XmlNodeList operationNodes = doc.GetElementsByTagName("Operation");
            XmlNodeList fromNodes = doc.GetElementsByTagName("From");
            XmlNodeList objectNameNodes = doc.GetElementsByTagName("ObjectName");
            XmlNodeList objectTypeNodes = doc.GetElementsByTagName("ObjectType");

            // RemoveAll drops both the children and the attributes, which clears any earlier
            // FieldsSource content.
            foreach (XmlNode item in whoNodes)
            {
                item.RemoveAll();
            }

            foreach (XmlNode item in whenNodes)
            {
                item.RemoveAll();
            }
            foreach (XmlNode item in whatNodes)
            {
                item.RemoveAll();
            }
            foreach (XmlNode item in whereNodes)
            {
                item.RemoveAll();
            }
            foreach (XmlNode item in operationNodes)
            {
                item.RemoveAll();
            }
            foreach (XmlNode item in fromNodes)
            {
                item.RemoveAll();
            }
            foreach (XmlNode item in objectNameNodes)
            {
                item.RemoveAll();
            }
            foreach (XmlNode item in objectTypeNodes)
            {
                item.RemoveAll();
            }


            // SelectSingleNode paths start at the document, so the root element must be
            // FieldsMapping. Who was emptied above, so the FieldsSource appended here is its only
            // one, and the next lookup returns it.
            XmlElement elementRoot = (XmlElement)doc.SelectSingleNode("FieldsMapping/Who");

            if (elementRoot != null)
            {
                XmlElement ModuleNode = doc.CreateElement("FieldsSource");
                ModuleNode.InnerText = "";
                elementRoot.AppendChild(ModuleNode);

            }
            XmlElement root = (XmlElement)doc.SelectSingleNode("FieldsMapping/Who/FieldsSource");
            if (root != null)
            {
                var element9 = doc.CreateElement("FieldsSource");
                element9.InnerText = "";
            }


            // Example: "actor/name" becomes
            // <FieldSource><Name>actor</Name><Name>name</Name></FieldSource>. Without a
            // FieldsMapping/Who element root is null, and any Who entry throws
            // NullReferenceException. An empty Who list touches nothing.
            for (var i = 0; i < Who.Count; i++)
            {
                var element9 = doc.CreateElement("FieldSource");
                element9.InnerText = "";
                root.AppendChild(element9);
                string source = Who[i];
                // Split drops empty segments, so "a//b" and "/a/b" both give the Names a and b. A
                // path without a slash gives a single Name.
                if (source.Contains("/"))
                {
                    string[] getSource = source.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                    for (int j = 0; j < getSource.Length; j++)
                    {
                        var nameNode = doc.CreateElement("Name");
                        nameNode.InnerText = getSource[j];
                        element9.AppendChild(nameNode);
                    }
                }
                else
                {
                    var nameNode = doc.CreateElement("Name");
                    nameNode.InnerText = source;
                    element9.AppendChild(nameNode);
                }

            }

            // When, What, Where and Operation repeat the Who steps under their own elements and
            // have the same requirement that the element already exists.
            XmlElement sodRoot = (XmlElement)doc.SelectSingleNode("FieldsMapping/When");

            if (sodRoot != null)
            {
                var sodModule = doc.CreateElement("FieldsSource");
                sodModule.InnerText = "";
                sodRoot.AppendChild(sodModule);
            }
            XmlElement sodroot = (XmlElement)doc.SelectSingleNode("FieldsMapping/When/FieldsSource");
            if (sodroot != null)
            {
                var elementsod = doc.CreateElement("FieldsSource");
                elementsod.InnerText = "";
            }


            for (var i = 0; i < When.Count; i++)
            {
                var elementsod = doc.CreateElement("FieldSource");
                elementsod.InnerText = "";
                sodroot.AppendChild(elementsod);
                string source = When[i];

                if (source.Contains("/"))
                {
                    string[] getSource = source.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                    for (int j = 0; j < getSource.Length; j++)
                    {
                        var nameNode = doc.CreateElement("Name");
                        nameNode.InnerText = getSource[j];
                        elementsod.AppendChild(nameNode);
                    }
                }
                else
                {
                    var nameNode = doc.CreateElement("Name");
                    nameNode.InnerText = source;
                    elementsod.AppendChild(nameNode);
                }

            }

            XmlElement SodRoot = (XmlElement)doc.SelectSingleNode("FieldsMapping/What");

            if (SodRoot != null)
            {
                var SodModule = doc.CreateElement("FieldsSource");
                SodModule.InnerText = "";
                SodRoot.AppendChild(SodModule);
            }
            XmlElement Sodroot = (XmlElement)doc.SelectSingleNode("FieldsMapping/What/FieldsSource");
            if (Sodroot != null)
            {
                var SodElement = doc.CreateElement("FieldsSource");
                SodElement.InnerText = "";
            }


            for (var i = 0; i < What.Count; i++)
            {
                var Sodelement = doc.CreateElement("FieldSource");
                Sodelement.InnerText = "";
                Sodroot.AppendChild(Sodelement);
                string source = What[i];
                if (source.Contains("/"))
                {
                    string[] getSource = source.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                    for (int j = 0; j < getSource.Length; j++)
                    {
                        var solNameNode = doc.CreateElement("Name");
                        solNameNode.InnerText = getSource[j];
                        Sodelement.AppendChild(solNameNode);
                    }
                }
                else
                {
                    var solNameNode = doc.CreateElement("Name");
                    solNameNode.InnerText = source;
                    Sodelement.AppendChild(solNameNode);
                }
            }

            XmlElement Where1 = (XmlElement)doc.SelectSingleNode("FieldsMapping/Where");
            if (Where1 != null)
            {
                var Module1 = doc.CreateElement("FieldsSource");
                Module1.InnerText = "";
                Where1.AppendChild(Module1);
            }
            XmlElement root1 = (XmlElement)doc.SelectSingleNode("FieldsMapping/Where/FieldsSource");
            if (root1 != null)
            {
                var whereElement = doc.CreateElement("FieldsSource");
                whereElement.InnerText = "";
            }
            for (var i = 0; i < Where.Count; i++)
            {
                var whereElement1 = doc.CreateElement("FieldSource");
                whereElement1.InnerText = "";
                root1.AppendChild(whereElement1);
                string source = Where[i];
                if (source.Contains("/"))
                {
                    string[] getSource = source.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                    for (int j = 0; j < getSource.Length; j++)
                    {
                        var whereNodeName = doc.CreateElement("Name");
                        whereNodeName.InnerText = getSource[j];
                        whereElement1.AppendChild(whereNodeName);
                    }
                }
                else
                {
                    var whereNodeName = doc.CreateElement("Name");
                    whereNodeName.InnerText = source;
                    whereElement1.AppendChild(whereNodeName);
                }
            }

            XmlElement Operation1 = (XmlElement)doc.SelectSingleNode("FieldsMapping/Operation");
            if (Operation1 != null)
            {
                XmlElement OperationModule1 = doc.CreateElement("FieldsSource");
                OperationModule1.InnerText = "";
                Operation1.AppendChild(OperationModule1);
            }
            XmlElement rootoperation = (XmlElement)doc.SelectSingleNode("FieldsMapping/Operation/FieldsSource");
            if (rootoperation != null)
            {
                var operationElement = doc.CreateElement("FieldsSource");
                operationElement.InnerText = "";
            }
            for (var i = 0; i < Operation.Count; i++)
            {
                var operationElement1 = doc.CreateElement("FieldSource");
                operationElement1.InnerText = "";
                rootoperation.AppendChild(operationElement1);
                string source = Operation[i];
                if (source.Contains("/"))
                {
                    string[] getSource = source.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                    for (int j = 0; j < getSource.Length; j++)
                    {
                        var operationNodeName1 = doc.CreateElement("Name");
                        operationNodeName1.InnerText = getSource[j];
                        operationElement1.AppendChild(operationNodeName1);
                    }
                }
                else
                {
                    var operationNodeName1 = doc.CreateElement("Name");
                    operationNodeName1.InnerText = source;
                    operationElement1.AppendChild(operationNodeName1);
                }
            }

            // From, ObjectName and ObjectType elements are appended as new children of
            // FieldsMapping when missing. Old ones were only emptied, and are reused.
            XmlElement from2 = (XmlElement)doc.SelectSingleNode("FieldsMapping");
            if (from2 != null && doc.SelectSingleNode("FieldsMapping/From") == null)
            {
                XmlElement fromModule2 = doc.CreateElement("From");
                fromModule2.InnerText = "";
                from2.AppendChild(fromModule2);
            }
            // An existing From was emptied above, so appending FieldsSource here leaves exactly
            // one, and the lookup below finds it.
            XmlElement root2from = (XmlElement)doc.SelectSingleNode("FieldsMapping/From");
            if (root2from != null)
            {
                XmlElement fromSource = doc.CreateElement("FieldsSource");
                fromSource.InnerText = "";
                root2from.AppendChild(fromSource);
            }
            XmlElement root2 = (XmlElement)doc.SelectSingleNode("FieldsMapping/From/FieldsSource");
            if (root2 != null)
            {
                var element11 = doc.CreateElement("FieldsSource");
                element11.InnerText = "";
            }

            // From entries become FieldSource elements under that single FieldsSource, split on
            // "/" just as Who entries are.
            for (var i = 0; i < From.Count; i++)
            {
                var element11 = doc.CreateElement("FieldSource");
                element11.InnerText = "";
                root2.AppendChild(element11);
                string source = From[i];
                if (source.Contains("/"))
                {
                    string[] getSource = source.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                    for (int j = 0; j < getSource.Length; j++)
                    {
                        var nameNode = doc.CreateElement("Name");
                        nameNode.InnerText = getSource[j];
                        element11.AppendChild(nameNode);
                    }
                }
                else
                {
                    var nameNode = doc.CreateElement("Name");
                    nameNode.InnerText = source;
                    element11.AppendChild(nameNode);
                }


            }

            XmlElement objectname = (XmlElement)doc.SelectSingleNode("FieldsMapping");
            if (objectname != null && doc.SelectSingleNode("FieldsMapping/ObjectName") == null)
            {
                var objectModule = doc.CreateElement("ObjectName");
                objectModule.InnerText = "";
                objectname.AppendChild(objectModule);
            }
            XmlElement objectroot = (XmlElement)doc.SelectSingleNode("FieldsMapping/ObjectName");
            if (objectroot != null)
            {
                var objectElement = doc.CreateElement("FieldsSource");
                objectElement.InnerText = "";
                objectroot.AppendChild(objectElement);
            }
            XmlElement objectRoot = (XmlElement)doc.SelectSingleNode("FieldsMapping/ObjectName/FieldsSource");
            if (objectRoot != null)
            {
                var objElement = doc.CreateElement("FieldsSource");
                objElement.InnerText = "";
            }


            // ObjectName entries follow the same FieldSource and Name layout.
            for (var i = 0; i < ObjectName.Count; i++)
            {
                var objElement1 = doc.CreateElement("FieldSource");
                objElement1.InnerText = "";
                objectRoot.AppendChild(objElement1);
                string source = ObjectName[i];


                if (source.Contains("/"))
                {
                    string[] getSource = source.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                    for (int j = 0; j < getSource.Length; j++)
                    {
                        var objNodeName = doc.CreateElement("Name");
                        objNodeName.InnerText = getSource[j];
                        objElement1.AppendChild(objNodeName);
                    }
                }
                else
                {
                    var objNodeName = doc.CreateElement("Name");
                    objNodeName.InnerText = source;
                    objElement1.AppendChild(objNodeName);
                }
            }

            XmlElement domainname = (XmlElement)doc.SelectSingleNode("FieldsMapping");
            if (domainname != null && doc.SelectSingleNode("FieldsMapping/ObjectType") == null)
            {
                var domainModule = doc.CreateElement("ObjectType");
                domainModule.InnerText = "";
                domainname.AppendChild(domainModule);

            }
            XmlElement domainroot = (XmlElement)doc.SelectSingleNode("FieldsMapping/ObjectType");
            if (domainroot != null)
            {
                var domainElement = doc.CreateElement("FieldsSource");
                domainElement.InnerText = "";
                domainroot.AppendChild(domainElement);
            }
            XmlElement domainRout = (XmlElement)doc.SelectSingleNode("FieldsMapping/ObjectType/FieldsSource");
            if (domainRout != null)
            {
                var domainElement1 = doc.CreateElement("FieldsSource");
                domainElement1.InnerText = "";
            }

            // ObjectType entries follow the same layout, under the ObjectType element found or
            // created above.
            for (var i = 0; i < ObjectType.Count; i++)
            {
                var domainname1 = doc.CreateElement("FieldSource");
                domainname1.InnerText = "";
                domainRout.AppendChild(domainname1);
                string source = ObjectType[i];
                if (source.Contains("/"))
                {
                    string[] getSource = source.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                    for (int j = 0; j < getSource.Length; j++)
                    {
                        var domainNodeName = doc.CreateElement("Name");
                        domainNodeName.InnerText = getSource[j];
                        domainname1.AppendChild(domainNodeName);
                    }
                }
                else
                {
                    var domainNodeName = doc.CreateElement("Name");
                    domainNodeName.InnerText = source;
                    domainname1.AppendChild(domainNodeName);
                }
            }
            // Saved over the file it was loaded from, replacing the previous mapping.
            doc.Save(xmlFile);
        }
    }
}
