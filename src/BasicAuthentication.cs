/*
 * Collects paged JSON event data from a REST endpoint over HTTPS with basic authentication, writes
 * each page to disk, and builds field-path lists and a mapping XML from such JSON. StartAudit is a
 * blocking poll loop. In each cycle it pages through results from a saved start timestamp, stores
 * every page in a tick-named batch folder and marks finished folders with a DeleteFlag.txt file.
 * It records status in the registry, waits five minutes between cycles, and raises
 * StopNotification on every return. StopAudit ends the loop after the current cycle;
 * CollectDelayedEvents fetches one fixed time window in a single call; and ValidateAuthentication
 * sends a one-record request to test settings. GetNodeInformation and GetFieldNames turn a JSON
 * sample into slash-separated field paths, UpdateMappingXMLFile rewrites Mapping.xml from a
 * CustomMapping.txt list of such paths, and WriteErrorLog appends to a text log that is deleted
 * once it passes 1 MB.
 */
using System;
using System.IO;
using System.Net.NetworkInformation;
using Chilkat;
using ConnectorInterfaces;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Xml;

namespace Clouds
{
    /// <summary>
    /// Keeps state between calls on the same instance: parsed credentials, the current batch folder
    /// and its page count, the next start time and the list of field paths. StartAudit,
    /// CollectDelayedEvents and GetNodeInformation each read or extend values left there by earlier
    /// calls.
    /// </summary>
    public class BasicAuthentication : IConnector
    {
        /// <summary>
        /// Expected as &lt;UserID&gt;name&lt;/UserID&gt;&lt;Password&gt;secret&lt;/Password&gt;;
        /// StartAudit splits it on those four tags and needs exactly two non-empty pieces.
        /// </summary>
        public string AuthenticationString { get; set; }
        /// <summary>
        /// StartAudit uses this both as the component subkey and as the value name under it when
        /// writing status, and passes it to StopNotification.
        /// </summary>
        public string ComponentName { get; set; }
        /// <summary>
        /// Holds the text of the last failure. StartAudit and ValidateAuthentication reset it to
        /// "Error: Unknown" on entry, and GetFieldNames sets it when parsing fails.
        /// </summary>
        public string ErrorString { get; set; }
        public string RefreshToken { get; set; }

        /// <summary>
        /// Page size sent as "limit".
        /// </summary>
        public const int nLimitRecords = 1000;
        /// <summary>
        /// The number of page files per batch folder: at this count the folder is flagged finished
        /// and the next page opens a new one.
        /// </summary>
        public const int nLimitFiles = 1000;

        /// <summary>
        /// Static, so one log folder serves every instance; WriteErrorLog fills it with the
        /// assembly's folder the first time it finds it empty.
        /// </summary>
        static string m_LogPath = "";
        /// <summary>
        /// Raised with ComponentName on every return from StartAudit, on success or failure. In C#
        /// an event with no handlers is null and it is invoked directly here, so a handler must be
        /// attached before StartAudit runs.
        /// </summary>
        public event Action<string> StopNotification;
        /// <summary>
        /// Each StartAudit setting from here to ParameterKeyValue is wrapped in its own tag and
        /// unwrapped by the tag's character length, for example
        /// &lt;EndPoint&gt;host:8443&lt;/EndPoint&gt;. The text must begin with the opening tag and
        /// contain the closing one.
        /// </summary>
        public string EndPointName { get; set; }
        /// <summary>
        /// Wrapped as &lt;LogPath&gt;…&lt;/LogPath&gt;; the unwrapped text is sent as the request
        /// path of each call, not used as a file location.
        /// </summary>
        public string LogPath { get; set; }
        /// <summary>
        /// HTTP verb for FullRequestString, wrapped as &lt;RequestType&gt;…&lt;/RequestType&gt;.
        /// </summary>
        public string RequestType { get; set; }
        /// <summary>
        /// Comma-separated header names inside &lt;HeaderNameInfo&gt;…&lt;/HeaderNameInfo&gt;,
        /// paired by position with the comma-separated values of HeaderKeyValue. A name or value
        /// therefore cannot itself contain a comma.
        /// </summary>
        public string HeaderName { get; set; }
        public string HeaderKeyValue { get; set; }
        /// <summary>
        /// Query parameter names and values, wrapped and paired by position in the same way as the
        /// headers.
        /// </summary>
        public string ParameterName { get; set; }
        public string ParameterKeyValue { get; set; }
        /// <summary>
        /// Set true only in the constructor and false only by StopAudit. StartAudit's do-while
        /// tests it after the loop body, so a later StartAudit on a stopped instance still runs one
        /// full cycle before returning.
        /// </summary>
        bool m_bContinueAudit;
        /// <summary>
        /// Number of page files written into m_TempFolderPath. It decides when a new batch folder
        /// opens and forms part of each page file name. It lives on the instance, so it carries
        /// over between cycles and between calls.
        /// </summary>
        int m_iJSONFileCount;
        /// <summary>
        /// Current batch folder. It stays empty until the first page is about to be stored, which
        /// is why each error path tests it before writing DeleteFlag.txt.
        /// </summary>
        string m_TempFolderPath;
        /// <summary>
        /// start_time sent with every StartAudit request. It moves forward to the last timestamp of
        /// each page and is saved to ConnectorTimeStamp.txt so a new run can resume.
        /// </summary>
        private string strstartTime;
        /// <summary>
        /// Component type subkey under which StartAudit records its status values.
        /// </summary>
        string CloudComponentName;
        /// <summary>
        /// Filled from the authentication string by whichever of StartAudit, CollectDelayedEvents
        /// or ValidateAuthentication ran last.
        /// </summary>
        string UserID;
        string Password;
        /// <summary>
        /// Unwrapped copies of EndPointName, LogPath and RequestType, set again at the top of each
        /// StartAudit cycle.
        /// </summary>
        private string lEndPoint;
        private string lLogPath;
        private string lRequestType;

        /// <summary>
        /// Sets the continue flag and empty defaults. strstartTime starts as DateTime.MinValue
        /// text, but StartAudit always replaces it before its first request. ObjNames is created
        /// here once and is never cleared afterwards.
        /// </summary>
        public BasicAuthentication()
        {
            m_bContinueAudit = true;
            m_TempFolderPath = "";
            strstartTime = DateTime.MinValue.ToString();
            CloudComponentName = "Universal";

            UserID = "";
            Password = "";
            lEndPoint = "";
            lLogPath = "";
            lRequestType = "";
            ObjNames = new List<string>();
        }

        /// <summary>
        /// Runs collection until StopAudit and blocks the caller for the whole run. outFolderPath
        /// receives the batch folders, and the same path with its last seven characters dropped
        /// prefixes the timestamp file. Returns true only when a stop request ends the loop; a
        /// failure returns false after recording why.
        /// </summary>
        public bool StartAudit(string outFolderPath)
        {
            ErrorString = "Error: Unknown";
            bool tsInfoOkay = false;
            // Dropping seven characters and appending the file name turns C:\Run\Outputs into
            // C:\Run\ConnectorTimeStamp.txt. This line is outside the try, so a path shorter than
            // seven characters throws straight to the caller.
            string strFilePath = outFolderPath.Substring(0, outFolderPath.Length - 7);
            strFilePath = strFilePath + "ConnectorTimeStamp.txt";
            try
            {
                // A saved timestamp lets collection resume where the previous run stopped. A value
                // that parses is normalised to UTC in yyyy-MM-ddTHH:mm:ssZ form; one that does not
                // parse is sent as it was read.
                if (File.Exists(strFilePath))
                {
                    strstartTime = File.ReadAllText(strFilePath);
                    strstartTime.Trim();
                    DateTime datetime;
                    if (DateTime.TryParse(strstartTime, out datetime))
                    {
                        // A saved value ending in Z parses to local time and converts back to the
                        // same UTC instant. A value without a zone is taken as local time.
                        strstartTime = datetime.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ");
                        tsInfoOkay = true;
                    }
                }
                else if (File.Exists(strFilePath) == false || tsInfoOkay == false)
                {
                    // With no saved file, collection starts from the current UTC time. That time
                    // is saved at once, so a failure before the first page still resumes from this
                    // point.
                    strstartTime = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ");
                    File.WriteAllText(strFilePath, strstartTime);
                }

                // One pass of this loop is one polling cycle: check the settings, page through
                // every result, then pause.
                do
                {
                    // Each failing check overwrites ErrorString, so when several inputs are empty
                    // the message names the last one tested. A null input does not equal "", so it
                    // passes this test and fails later in Split or Substring, which the outer
                    // catch reports.
                    if ((AuthenticationString == "") || (EndPointName == "") || (LogPath == "") || (RequestType == ""))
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
                        string strDate = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                        string statusValue = "Data Collection failed on : " + strDate + ".\n Reason : Null Authentication String Encountered in Connector Section";
                        // Most failure paths follow the same order. They set ErrorString, write a
                        // dated status under the AG_COMM node, flag the current batch folder if
                        // one exists, raise StopNotification and return false.
                        WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, statusValue);
                        if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                        {
                            string deleteFlage = m_TempFolderPath + "\\DeleteFlag.txt";
                            if (!File.Exists(deleteFlage))
                            {
                                File.AppendAllText(deleteFlage, "Delete");
                            }
                        }
                        StopNotification(ComponentName);
                        return false;
                    }

                    // The offsets 10, 9 and 13 are the lengths of the opening tags. If a closing
                    // tag is missing, IndexOf gives -1, the length becomes negative, Substring
                    // throws, and the outer catch reports it.
                    lEndPoint = EndPointName.Substring(10, (EndPointName.IndexOf("</EndPoint>") - 10));
                    lLogPath = LogPath.Substring(9, (LogPath.IndexOf("</LogPath>") - 9));
                    lRequestType = RequestType.Substring(13, (RequestType.IndexOf("</RequestType>") - 13));


                    // Splitting on all four tags with empty entries removed turns
                    // <UserID>u</UserID><Password>p</Password> into ["u", "p"]. An empty password,
                    // whitespace between the tags or extra text changes that count and fails
                    // below, and this path writes no delete flag.
                    string[] tokens = { "<UserID>", "</UserID>", "<Password>", "</Password>" };
                    string[] newAuthenticationString = AuthenticationString.Split(tokens, StringSplitOptions.RemoveEmptyEntries);

                    if (newAuthenticationString.Length == 2)
                    {
                        UserID = newAuthenticationString[0];
                        Password = newAuthenticationString[1];
                    }
                    else
                    {
                        ErrorString = "Error: Unable to tokenize Input Authentication String";
                        string strDate = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                        string statusValue = "Data Collection failed on : " + strDate + ".\n Reason : Input Authentication String Tokenization Error.";
                        WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, statusValue);
                        StopNotification(ComponentName);
                        return false;
                    }

                    try
                    {
                        while (true)
                        {
                            // A new Rest client is built, unlocked and connected for each page.
                            // The headers and query parameters below are therefore added again on
                            // every page, and none carry over from the previous one.
                            Chilkat.Rest rest = new Chilkat.Rest();
                            Chilkat.Global glob = new Chilkat.Global();

                            // The library's unlock result gates the run: a failure ends StartAudit
                            // with a licensing status.
                            bool success = glob.UnlockBundle("CHILKAT_UNLOCK_CODE");
                            if (success != true)
                            {
                                ErrorString = "Error: Chilkat Licensing Error";
                                string strDate = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                                string statusValue = "Data Collection failed on : " + strDate + ".\n Reason : Rest Dependent Component Licensing Error";
                                WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, statusValue);
                                if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                                {
                                    string deleteFlage = m_TempFolderPath + "\\DeleteFlag.txt";
                                    if (!File.Exists(deleteFlage))
                                    {
                                        File.AppendAllText(deleteFlage, "Delete");
                                    }
                                }
                                StopNotification(ComponentName);
                                return false;
                            }

                            //Basic Authentication
                            bool authSuccess = rest.SetAuthBasic(UserID, Password);
                            if (authSuccess != true && success != true)
                            {
                                ErrorString = "Please check the internet connection.";
                                var strDate = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                                string statusValue = "Data Collection failed on : " + strDate + ".\n Reason : Unable to Connect to API endpoint";
                                WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, statusValue);
                                if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                                {
                                    string deleteFlage = m_TempFolderPath + "\\DeleteFlag.txt";
                                    if (!File.Exists(deleteFlage))
                                    {
                                        File.AppendAllText(deleteFlage, "Delete");
                                    }
                                }
                                StopNotification(ComponentName);
                                return success;
                            }

                            // The defaults are TLS on port 443 with auto-reconnect. An endpoint
                            // with one colon between two non-empty parts is split, so host:8443
                            // connects to host on port 8443. "host:" and "a:b:c" keep the whole
                            // text as the host on 443, and host:x throws FormatException into the
                            // catch below.
                            bool tls = true;
                            int port = 443;
                            bool autoReconnect = true;
                            string host = lEndPoint;
                            string portSearch = lEndPoint.Substring(lEndPoint.IndexOf(":") + 1);
                            if (lEndPoint.Contains(":"))
                            {
                                string[] colonSeparator = { ":" };
                                string[] hostPortStr = lEndPoint.Split(colonSeparator, StringSplitOptions.RemoveEmptyEntries);
                                if (hostPortStr.Length == 2)
                                {
                                    host = hostPortStr[0];
                                    if (hostPortStr[1] == portSearch)
                                    {
                                        port = Convert.ToInt32(hostPortStr[1]);
                                    }
                                }
                            }
                            success = rest.Connect(host, port, tls, autoReconnect);
                            if (success != true)
                            {
                                ErrorString = "Error: Unable to Connect to API endpoint";
                                var strDate = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                                string statusValue = "Data Collection failed on : " + strDate + ".\n Reason : Unable to Connect to API endpoint";
                                WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, statusValue);
                                if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                                {
                                    string deleteFlage = m_TempFolderPath + "\\DeleteFlag.txt";
                                    if (!File.Exists(deleteFlage))
                                    {
                                        File.AppendAllText(deleteFlage, "Delete");
                                    }
                                }
                                StopNotification(ComponentName);
                                return false;
                            }

                            // Builds the body {"limit":1000,"time":{"start_time":...}}.
                            // AddObjectAt(-1) appends the nested object at the end, so
                            // ObjectAt(Size - 1) returns it for filling.
                            JsonObject jsonReq = new JsonObject();
                            jsonReq.AppendInt("limit", nLimitRecords);
                            jsonReq.AddObjectAt(-1, "time");
                            JsonObject jsonTime = jsonReq.ObjectAt(jsonReq.Size - 1);
                            jsonTime.AddStringAt(-1, "start_time", strstartTime);
                            // The header lists are unwrapped by tag length (16 and 20 characters)
                            // and paired by index. More names than values throws
                            // IndexOutOfRangeException into the catch; surplus values are ignored.
                            string sHeaderNameInfo = HeaderName.Substring(16, (HeaderName.IndexOf("</HeaderNameInfo>") - 16));
                            string sHeaderKeyValue = HeaderKeyValue.Substring(20, (HeaderKeyValue.IndexOf("</HeaderKeyValueInfo>") - 20));
                            string[] commaSeparator = { "," };
                            string[] sHKeyName = sHeaderNameInfo.Split(commaSeparator, StringSplitOptions.RemoveEmptyEntries);
                            string[] sHkeyValue = sHeaderKeyValue.Split(commaSeparator, StringSplitOptions.RemoveEmptyEntries);
                            for (int i = 0; i < sHKeyName.Length; i++)
                            {
                                rest.AddHeader(sHKeyName[i], sHkeyValue[i]);
                            }
                            // The query parameter lists are unwrapped by tag length (19 and 23
                            // characters) and paired in the same way as the headers.
                            string sParameterName = ParameterName.Substring(19, (ParameterName.IndexOf("</ParameterNameInfo>") - 19));
                            string sParameterKeyValue = ParameterKeyValue.Substring(23, (ParameterKeyValue.IndexOf("</ParameterKeyValueInfo>") - 23));
                            string[] sParaName = sParameterName.Split(commaSeparator, StringSplitOptions.RemoveEmptyEntries);
                            string[] sParakeyValue = sParameterKeyValue.Split(commaSeparator, StringSplitOptions.RemoveEmptyEntries);
                            for (int i = 0; i < sParaName.Length; i++)
                            {
                                rest.AddQueryParam(sParaName[i], sParakeyValue[i]);
                            }
                            // The unwrapped LogPath is the request path and the emitted JSON is
                            // the body. FullRequestString returns the response body, or null when
                            // the request itself fails.
                            string json = rest.FullRequestString(lRequestType, lLogPath, jsonReq.Emit());
                            if (json == null)
                            {
                                ErrorString = "Error: Null JSON Output Encountered";
                                string strDate = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                                string statusValue = "Data Collection failed on : " + strDate + ".\n Reason : Null JSON Output Encountered";
                                WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, statusValue);
                                if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                                {
                                    string deleteFlage = m_TempFolderPath + "\\DeleteFlag.txt";
                                    if (!File.Exists(deleteFlage))
                                    {
                                        File.AppendAllText(deleteFlage, "Delete");
                                    }
                                }
                                StopNotification(ComponentName);
                                return false;
                            }
                            // A body beginning with "Error" or with an HTML doctype counts as a
                            // failure before the status code is looked at.
                            if (json.StartsWith("Error") || json.StartsWith("<!DOCTYPE"))
                            {
                                ErrorString = "Error: Erroneous JSON Output Encountered";
                                var strDate = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                                string statusValue = "Data Collection failed on : " + strDate + ".\n Reason : Erroneous JSON Output Encountered";
                                WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, statusValue);
                                if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                                {
                                    string deleteFlage = m_TempFolderPath + "\\DeleteFlag.txt";
                                    if (!File.Exists(deleteFlage))
                                    {
                                        File.AppendAllText(deleteFlage, "Delete");
                                    }
                                }
                                StopNotification(ComponentName);
                                return false;
                            }

                            // Any status from 400 up ends the run; lower codes go on to storage.
                            // This message writes its date year first, unlike the month-first
                            // dates in the other status messages.
                            int respStatusCode = rest.ResponseStatusCode;
                            if (respStatusCode > 399)
                            {
                                ErrorString = "Error: REST error response code encountered";
                                DateTime dateTime = DateTime.Now;
                                string dateTimeString = String.Format("{0}/{1}/{2} {3}:{4}:{5}", dateTime.Year.ToString(), dateTime.Month.ToString("00"), dateTime.Day.ToString("00"),
                                    dateTime.Hour.ToString("00"), dateTime.Minute.ToString("00"), dateTime.Second.ToString("00"));
                                string statusValue = "Data Collection failed on : " + dateTimeString + ".\n Reason : Internet Connection/Cloud is not available or user is not authorized";
                                WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, statusValue);
                                if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                                {
                                    string deleteFlage = m_TempFolderPath + "\\DeleteFlag.txt";
                                    if (!File.Exists(deleteFlage))
                                    {
                                        File.AppendAllText(deleteFlage, "Delete");
                                    }
                                }
                                StopNotification(ComponentName);
                                return false;
                            }
                            // A new batch folder, named by the current tick count, is opened at
                            // the first page and after every nLimitFiles pages, so one folder
                            // holds at most 1000 page files.
                            if ((m_iJSONFileCount % nLimitFiles == 0) || (m_iJSONFileCount == 0))
                            {
                                // The count is reset when a cycle ends with has_more false, so
                                // each such cycle starts in a fresh folder. A cycle that ended
                                // because no timestamp was found keeps its count, and the next
                                // cycle goes on filling the same folder.
                                m_TempFolderPath = outFolderPath + "\\" + DateTime.Now.Ticks;
                                if (!Directory.Exists(m_TempFolderPath))
                                {
                                    Directory.CreateDirectory(m_TempFolderPath);
                                }
                                // This test is true whenever the outer one is. At 0 the reset
                                // changes nothing; its effect is to bring a count of 1000 back to
                                // 0 as the new folder opens.
                                if ((m_iJSONFileCount % nLimitFiles == 0))
                                {
                                    m_iJSONFileCount = 0;
                                }
                            }

                            // An empty body is not stored. It still reaches the has_more tests
                            // below, where it matches neither ending and stops the run.
                            if (!string.IsNullOrEmpty(json))
                            {
                                var obj = new JsonObject();

                                obj.Load(json);
                                obj.EmitCompact = false;

                                // Page names have the form <prefix>_<count>_<ticks>. The two names
                                // read the tick count separately, so their tick parts can differ;
                                // the file keeps whichever name the rename leaves it with.
                                string txtFilePath = m_TempFolderPath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".txt";
                                string jsonFilePath = m_TempFolderPath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".json";
                                // The page is written under .txt and renamed to .json only
                                // afterwards, so a file with a .json name already holds the whole
                                // page. If the .json name already exists or Move throws, the page
                                // stays as .txt and the error is swallowed.
                                File.AppendAllText(txtFilePath, json);
                                try
                                {
                                    if (File.Exists(jsonFilePath) == false)
                                    {
                                        File.Move(txtFilePath, jsonFilePath);
                                    }
                                }
                                catch (Exception ex)
                                {
                                }
                                // The count rises only when a page file has been written.
                                m_iJSONFileCount = m_iJSONFileCount + 1;

                                // When a folder reaches 1000 files it is flagged as finished. The
                                // folder switch happens at the next page, when the count is a
                                // multiple of 1000.
                                if (m_iJSONFileCount == nLimitFiles)
                                {
                                    string strDeleteFlagFile = m_TempFolderPath + "\\DeleteFlag.txt";
                                    // AppendAllText adds another "Delete" line if the flag file
                                    // already exists, so flagging the same folder twice does not
                                    // fail.
                                    File.AppendAllText(strDeleteFlagFile, "Delete");
                                }
                                var strDate = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                                // Each stored page records a success status under AG_COMM, and
                                // writes the same date text as the DP_DB value under a DP_DB node.
                                string statusValue = "Data Collection Successful on : " + strDate;
                                WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, statusValue);
                                WriteStatusintoRegistry(ComponentName, CloudComponentName, "DP_DB", "DP_DB", strDate);
                            }
                            // Paging depends on the raw body ending exactly with "has_more":
                            // true}, including the space after the colon. A compact body, or one
                            // with trailing whitespace, falls to the final else and stops the run.
                            if (json.EndsWith("\"has_more\": true}"))
                            {
                                // The next start time is the last timestamp in the body.
                                // timestamp": is 11 characters, and 13 also skips the space and
                                // the opening quote. From ..."timestamp": "T1", "id"... the rest
                                // starts at T1, and cutting at the next quote-comma leaves T1.
                                int timestampIndex = json.LastIndexOf("timestamp\":");
                                if (timestampIndex != -1)
                                {
                                    json = json.Remove(0, timestampIndex + 13);
                                    int quoteCommaIndex = json.IndexOf("\",");
                                    if (quoteCommaIndex != -1)
                                    {
                                        strstartTime = json.Remove(quoteCommaIndex);
                                        // Saved after every page, so a restart resumes from the
                                        // last stored page rather than from the start of the
                                        // cycle.
                                        File.WriteAllText(strFilePath, strstartTime);
                                    }
                                    else
                                    {
                                        // Without a usable timestamp the cycle ends early and goes
                                        // to the pause. The count and folder are kept and no
                                        // delete flag is written.
                                        break;
                                    }
                                }
                                else
                                {
                                    break;
                                }
                            }
                            else if (json.EndsWith("\"has_more\": false}"))
                            {
                                // A final page closes the batch. The count resets so the next
                                // cycle opens a new folder, the current folder is flagged, and the
                                // last timestamp becomes the next cycle's start.
                                m_iJSONFileCount = 0;
                                string strDeleteFlagFile = m_TempFolderPath + "\\DeleteFlag.txt";
                                File.AppendAllText(strDeleteFlagFile, "Delete");
                                int timestampIndex = json.LastIndexOf("timestamp\":");
                                if (timestampIndex == -1)
                                {
                                    break;
                                }
                                json = json.Remove(0, timestampIndex + 13);
                                int quoteCommaIndex = json.IndexOf("\",");
                                if (quoteCommaIndex == -1)
                                {
                                    break;
                                }
                                strstartTime = json.Remove(quoteCommaIndex);
                                File.WriteAllText(strFilePath, strstartTime);
                                break;
                            }
                            else
                            {
                                // Any other ending counts as an unexpected format. The folder is
                                // flagged and the run stops with false, with no registry status
                                // written on this path.
                                if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                                {
                                    string deleteFlage = m_TempFolderPath + "\\DeleteFlag.txt";
                                    if (!File.Exists(deleteFlage))
                                    {
                                        File.AppendAllText(deleteFlage, "Delete");
                                    }
                                }
                                StopNotification(ComponentName);
                                return false;
                            }

                            // Waits one second between page requests.
                            System.Threading.Thread.Sleep(1000);
                        }
                    }
                    catch (Exception ex1)
                    {
                        // Catches any exception inside the page loop, whether from unwrapping, a
                        // bad port, header pairing or file I/O, and stores the full exception text
                        // in ErrorString.
                        ErrorString = ex1.ToString();
                        string strDate = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                        string statusValue = "Data Collection failed on : " + strDate + ".\n Reason : Exception encountered in Connector Section";
                        WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, statusValue);
                        if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                        {
                            string deleteFlage = m_TempFolderPath + "\\DeleteFlag.txt";
                            if (!File.Exists(deleteFlage))
                            {
                                File.AppendAllText(deleteFlage, "Delete");
                            }
                        }
                        StopNotification(ComponentName);
                        return false;
                    }
                    // 5 * 60 * 1000 is 300000 ms between cycles. The stop flag is read only after
                    // this pause, so a stop can wait for the rest of the current cycle plus five
                    // minutes.
                    System.Threading.Thread.Sleep(5 * 60 * 1000);
                    GC.Collect();
                }
                while (m_bContinueAudit);
            }
            catch (Exception ex)
            {
                // Catches failures outside the page loop, such as a malformed wrapper tag or a
                // registry error. If writing status or raising StopNotification throws here, that
                // exception leaves StartAudit.
                ErrorString = ex.ToString();
                string strDate = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                string statusValue = "Data Collection failed on : " + strDate + ".\n Reason : Exception encountered in Connector Section";
                WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, statusValue);
                if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                {
                    string deleteFlage = m_TempFolderPath + "\\DeleteFlag.txt";
                    if (!File.Exists(deleteFlage))
                    {
                        File.AppendAllText(deleteFlage, "Delete");
                    }
                }
                StopNotification(ComponentName);
                return false;
            }
            // Reached only after a stop request. Deleting the timestamp file makes the next
            // StartAudit begin from the current time instead of resuming.
            File.Delete(strFilePath);
            if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
            {
                string deleteFlage = m_TempFolderPath + "\\DeleteFlag.txt";
                if (!File.Exists(deleteFlage))
                {
                    File.AppendAllText(deleteFlage, "Delete");
                }
            }
            StopNotification(ComponentName);

            return true;
        }


        /// <summary>
        /// Only clears the flag and returns at once. StartAudit blocks its own thread, so this is
        /// called from another one; that run finishes its current cycle and pause before returning
        /// true.
        /// </summary>
        public bool StopAudit()
        {
            m_bContinueAudit = false;
            return true;
        }

        /// <summary>
        /// Fetches one fixed window of events in a single call, with settings passed in the same
        /// tag-wrapped forms that StartAudit reads from its properties. It returns "Success" or an
        /// error text instead of raising StopNotification, writes no registry status, and stores
        /// only pages that contain events, in a new tick-named folder each call.
        /// </summary>
        public string CollectDelayedEvents(string authenticationString, string outFolderPath, string endPointString, string logPathString, string requestType, string headerKeyName, string headerkeyValue, string parameterKeyName, string parameterkeyValue)
        {
            string retStr = "Success";
            // The folder is created before any check, so each failure below can flag it.
            string tempFolderName = outFolderPath + "\\" + DateTime.Now.Ticks;
            if (!Directory.Exists(tempFolderName))
            {
                Directory.CreateDirectory(tempFolderName);
            }
            string strDeleteFlagFile = tempFolderName + "\\DeleteFlag.txt";
            string strTime = tempFolderName + "\\TimeFile.txt";
            // The window runs from 70 to 10 minutes before now, in UTC; at 12:00 UTC it covers
            // 10:50 to 11:50. Both ends are written to TimeFile.txt on two lines.
            DateTime sDateTime = DateTime.UtcNow.AddHours(-1).AddMinutes(-10);
            string start_time = sDateTime.ToString("yyyy-MM-ddTHH:mm:ssZ");
            DateTime eDateTime = DateTime.UtcNow.AddMinutes(-10);
            string end_time = eDateTime.ToString("yyyy-MM-ddTHH:mm:ssZ");
            File.AppendAllText(strTime, start_time);
            File.AppendAllText(strTime, "\r\n");
            File.AppendAllText(strTime, end_time);
            try
            {
                // A failed reachability ping ends the call before any setting is checked.
                IPStatus ipStatus = pingCloud(endPointString);
                if (ipStatus != IPStatus.Success)
                {
                    retStr = "Error: Failed to ping Cloud";
                    File.AppendAllText(strDeleteFlagFile, "Delete");
                    return retStr;
                }

                if (authenticationString == "")
                {
                    retStr = "Error: Got Null Authentication String";
                    File.AppendAllText(strDeleteFlagFile, "Delete");
                    return retStr;
                }

                // Uses the same tag split as StartAudit. A count other than two returns a message
                // without flagging the folder.
                string[] apiTokens = { "<UserID>", "</UserID>", "<Password>", "</Password>" };
                string[] newAPIString = authenticationString.Split(apiTokens, StringSplitOptions.RemoveEmptyEntries);
                if (newAPIString.Length == 2)
                {
                    UserID = newAPIString[0];
                    Password = newAPIString[1];
                }
                else
                {
                    ErrorString = "Please validate the information.";
                    return ErrorString;
                }

                if (endPointString == "")
                {
                    retStr = "Error: Got Null EndPoint String";
                    File.AppendAllText(strDeleteFlagFile, "Delete");
                    return retStr;
                }
                // Unwrapped by tag length as in StartAudit. A missing closing tag throws into the
                // outer catch, which flags the folder and returns the exception text.
                string endPoint = endPointString.Substring(10, (endPointString.IndexOf("</EndPoint>") - 10));

                if (logPathString == "")
                {
                    retStr = "Error: Got Null LogPath String";
                    File.AppendAllText(strDeleteFlagFile, "Delete");
                    return retStr;
                }

                string logPath = logPathString.Substring(9, (logPathString.IndexOf("</LogPath>") - 9));
                if (requestType == "")
                {
                    retStr = "Error: Got Null LogPath String";
                    File.AppendAllText(strDeleteFlagFile, "Delete");
                    return retStr;
                }

                string request_Type = requestType.Substring(13, (requestType.IndexOf("</RequestType>") - 13));

                // Headers and parameters are unwrapped and split once, outside the page loop, and
                // added to each page's new Rest client.
                headerKeyName = headerKeyName.Substring(16, (headerKeyName.IndexOf("</HeaderNameInfo>") - 16));
                headerkeyValue = headerkeyValue.Substring(20, (headerkeyValue.IndexOf("</HeaderKeyValueInfo>") - 20));
                string[] commaSeparator = { "," };
                string[] sHKeyName = headerKeyName.Split(commaSeparator, StringSplitOptions.RemoveEmptyEntries);
                string[] sHkeyValue = headerkeyValue.Split(commaSeparator, StringSplitOptions.RemoveEmptyEntries);
                parameterKeyName = parameterKeyName.Substring(19, (parameterKeyName.IndexOf("</ParameterNameInfo>") - 19));
                parameterkeyValue = parameterkeyValue.Substring(23, (parameterkeyValue.IndexOf("</ParameterKeyValueInfo>") - 23));
                string[] sParaName = parameterKeyName.Split(commaSeparator, StringSplitOptions.RemoveEmptyEntries);
                string[] sParakeyValue = parameterkeyValue.Split(commaSeparator, StringSplitOptions.RemoveEmptyEntries);

                try
                {
                    // Each page builds, unlocks and connects a new client as StartAudit does. The
                    // body carries both start_time and end_time, and only start_time moves between
                    // pages.
                    while (true)
                    {
                        Chilkat.Rest rest = new Chilkat.Rest();
                        Chilkat.Global glob = new Chilkat.Global();
                        bool success2 = glob.UnlockBundle("CHILKAT_UNLOCK_CODE");

                        if (success2 != true)
                        {
                            retStr = "Error: Chilkat Licensing Error";
                            File.AppendAllText(strDeleteFlagFile, "Delete");
                            return retStr;
                        }
                        //Basic Authentication
                        bool authSuccess = rest.SetAuthBasic(UserID, Password);
                        if (authSuccess != true && success2 != true)
                        {
                            ErrorString = "Please check the internet connection.";
                            return ErrorString;
                        }
                        // Host and port are taken from the endpoint by the same rules as in
                        // StartAudit.
                        bool tls = true;
                        int port = 443;
                        bool autoReconnect = true;
                        string host = endPoint;
                        string portSearch = endPoint.Substring(endPoint.IndexOf(":") + 1);
                        if (endPoint.Contains(":"))
                        {
                            string[] colonSeparator = { ":" };
                            string[] hostPortStr = endPoint.Split(colonSeparator, StringSplitOptions.RemoveEmptyEntries);
                            if (hostPortStr.Length == 2)
                            {
                                host = hostPortStr[0];
                                if (hostPortStr[1] == portSearch)
                                {
                                    port = Convert.ToInt32(hostPortStr[1]);
                                }
                            }
                        }
                        success2 = rest.Connect(host, port, tls, autoReconnect);
                        if (success2 != true)
                        {
                            retStr = "Error: Unable to Connect to API endpoint";
                            File.AppendAllText(strDeleteFlagFile, "Delete");
                            return retStr;
                        }

                        JsonObject queryMapRequest = new JsonObject();
                        queryMapRequest.AppendInt("limit", nLimitRecords);
                        queryMapRequest.AddObjectAt(-1, "time");
                        JsonObject jsonTime = queryMapRequest.ObjectAt(queryMapRequest.Size - 1);
                        jsonTime.AddStringAt(-1, "start_time", start_time);
                        jsonTime.AddStringAt(-1, "end_time", end_time);
                        for (int i = 0; i < sHKeyName.Length; i++)
                        {
                            rest.AddHeader(sHKeyName[i], sHkeyValue[i]);
                        }

                        for (int i = 0; i < sParaName.Length; i++)
                        {
                            rest.AddQueryParam(sParaName[i], sParakeyValue[i]);
                        }
                        string json = rest.FullRequestString(request_Type, logPath, queryMapRequest.Emit());
                        if (json == null)
                        {
                            retStr = "Error: Null JSON Output Encountered";
                            File.AppendAllText(strDeleteFlagFile, "Delete");
                            return retStr;
                        }
                        // For a body starting with "Error", the Rest client's LastErrorText is
                        // what the call returns. An HTML body is not singled out here; it is
                        // judged by its status code and by how it ends.
                        if (json.StartsWith("Error"))
                        {
                            retStr = "Error: Erroneous JSON Output Encountered";
                            File.AppendAllText(strDeleteFlagFile, "Delete");
                            return rest.LastErrorText;
                        }

                        int respStatusCode = rest.ResponseStatusCode;
                        if (respStatusCode > 399)
                        {
                            retStr = "Error: REST error response code encountered";
                            File.AppendAllText(strDeleteFlagFile, "Delete");
                            return retStr;
                        }

                        if (!string.IsNullOrEmpty(json))
                        {
                            var obj = new JsonObject();

                            obj.Load(json);
                            obj.EmitCompact = false;
                            // A page is written only when SizeOfArray("events") is above zero.
                            // File names use m_iJSONFileCount as it stands, and the
                            // write-then-rename step matches StartAudit's.
                            int eventsSize = obj.SizeOfArray("events");
                            if (eventsSize > 0)
                            {
                                string txtFilePath = tempFolderName + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".txt";
                                string jsonFilePath = tempFolderName + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".json";
                                File.AppendAllText(txtFilePath, json);
                                try
                                {
                                    if (File.Exists(jsonFilePath) == false)
                                    {
                                        File.Move(txtFilePath, jsonFilePath);
                                    }
                                }
                                catch (Exception ex)
                                {

                                }
                            }
                        }
                        // Uses the same ending tests and timestamp extraction as StartAudit. Here
                        // the next start time is kept only in memory, and has_more false ends the
                        // loop without touching the counter.
                        if (json.EndsWith("\"has_more\": true}"))
                        {
                            int timestampIndex = json.LastIndexOf("timestamp\":");
                            if (timestampIndex != -1)
                            {
                                json = json.Remove(0, timestampIndex + 13);
                                int quoteCommaIndex = json.IndexOf("\",");
                                if (quoteCommaIndex != -1)
                                {
                                    start_time = json.Remove(quoteCommaIndex);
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
                        else if (json.EndsWith("\"has_more\": false}"))
                        {
                            break;
                        }
                        else
                        {
                            retStr = "Error: unwanted Format for JSON Output string encountered";
                            File.AppendAllText(strDeleteFlagFile, "Delete");
                            return retStr;
                        }

                        System.Threading.Thread.Sleep(1000);

                    }
                }
                catch (Exception ex1)
                {
                    retStr = ex1.ToString();
                    File.AppendAllText(strDeleteFlagFile, "Delete");
                    return retStr;
                }
                GC.Collect();
            }
            catch (Exception ex)
            {
                retStr = ex.ToString();
                File.AppendAllText(strDeleteFlagFile, "Delete");
                return retStr;
            }
            // Normal completion also flags the folder, so every return except the two that return
            // ErrorString leaves DeleteFlag.txt behind.
            File.AppendAllText(strDeleteFlagFile, "Delete");
            return "Success";
        }

        /// <summary>
        /// Tests settings with one request asking for a single record, and puts a user-facing
        /// message in ErrorString. Unlike the collection methods, the endpoint, path, verb, header
        /// and parameter arguments are plain text with no wrapper tags to strip. UserListjson
        /// receives the parsed or raw response even when the method then returns false.
        /// </summary>
        public bool ValidateAuthentication(string endPointString, string authenticationString, string logPathString, string requestType, string headerKeyName,
            string headerkeyValue, string parameterKeyName, string parameterkeyValue, out string UserListjson)
        {
            bool success = true;
            ErrorString = "Error: Unknown";
            // The endpoint and, later, the response bodies are written to the text log through
            // WriteErrorLog.
            WriteErrorLog("Enter in ValidateAuthentication -> " + endPointString);
            UserListjson = "";
            if (authenticationString == "")
            {
                ErrorString = "Please provide a valid input.";
                return false;
            }

            string[] tokens = { "<UserID>", "</UserID>", "<Password>", "</Password>" };

            string[] authenticationArray = authenticationString.Split(tokens, StringSplitOptions.RemoveEmptyEntries);
            if (authenticationArray.Length == 2)
            {
                UserID = authenticationArray[0];
                Password = authenticationArray[1];
            }
            else
            {
                ErrorString = "Please validate the information.";
                return false;
            }
            string[] commaSeparator = { "," };
            // Comma lists are split as in StartAudit. They are paired by index inside the try, so
            // a value list shorter than its name list ends as "Please provide a valid input."
            string[] sHKeyName = headerKeyName.Split(commaSeparator, StringSplitOptions.RemoveEmptyEntries);
            string[] sHkeyValue = headerkeyValue.Split(commaSeparator, StringSplitOptions.RemoveEmptyEntries);
            string[] sParaName = parameterKeyName.Split(commaSeparator, StringSplitOptions.RemoveEmptyEntries);
            string[] sParakeyValue = parameterkeyValue.Split(commaSeparator, StringSplitOptions.RemoveEmptyEntries);
            Chilkat.Rest rest = new Chilkat.Rest();
            try
            {
                Chilkat.Global glob = new Chilkat.Global();
                success = glob.UnlockBundle("CHILKAT_UNLOCK_CODE");

                if (success != true)
                {
                    ErrorString = "License failure, Please contact support@sysazo.example.";
                    WriteErrorLog("Chilkat License Failed");
                    return success;
                }

                //Basic Authentication
                bool authSuccess = rest.SetAuthBasic(UserID, Password);
                if (authSuccess != true && success != true)
                {
                    ErrorString = "Please check the internet connection or provided UserID and Password.";
                    WriteErrorLog("Chilkat License Failed");
                    return success;
                }

                bool tls = true;
                int port = 443;
                bool autoReconnect = true;
                // The same colon rule as StartAudit, except that endPointString itself is replaced
                // by the host part before connecting.
                string portSearch = endPointString.Substring(endPointString.IndexOf(":") + 1);
                if (endPointString.Contains(":"))
                {
                    string[] colonSeparator = { ":" };
                    string[] hostPortStr = endPointString.Split(colonSeparator, StringSplitOptions.RemoveEmptyEntries);
                    if (hostPortStr.Length == 2)
                    {
                        endPointString = hostPortStr[0];
                        if (hostPortStr[1] == portSearch)
                        {
                            port = Convert.ToInt32(hostPortStr[1]);
                        }
                    }
                }
                success = rest.Connect(endPointString, port, tls, autoReconnect);
                if (success != true)
                {
                    ErrorString = "Please check the internet connection/endpoint.";
                    WriteErrorLog("End Point is not connected : ");
                    return success;
                }

                // The body is just {"limit":1}, with no time filter.
                JsonObject jsonReq = new JsonObject();
                //Request format
                jsonReq.AppendInt("limit", 1);
                for (int i = 0; i < sHKeyName.Length; i++)
                {
                    rest.AddHeader(sHKeyName[i], sHkeyValue[i]);
                }

                for (int i = 0; i < sParaName.Length; i++)
                {
                    rest.AddQueryParam(sParaName[i], sParakeyValue[i]);
                }
                string json = rest.FullRequestString(requestType, logPathString, jsonReq.Emit());
                // The response goes to Type3 before any status check. When ValidateJSON accepts
                // it, the ParseJson result is handed back; otherwise the raw body is.
                Type3 parser = new Type3();
                if (parser.ValidateJSON(json))
                {
                    UserListjson = parser.ParseJson(json);
                }
                else
                {
                    UserListjson = json;
                }

                int respStatusCode = rest.ResponseStatusCode;
                WriteErrorLog("Response Status Code -> " + respStatusCode);
                // Only status 200 passes. Any other code, 201 included, becomes the message from
                // Type3's ErrorCodeParse.
                if (respStatusCode != 200)
                {
                    ErrorString = parser.ErrorCodeParse(respStatusCode);
                    WriteErrorLog("OutPut With Error  -> " + json.ToString());
                    return false;
                }
                // Checked after the status, so an empty body with status 200 still fails.
                if (json == null || json == "")
                {
                    ErrorString = "Please provide a valid input.";
                    WriteErrorLog("OutPut is Null or Empty -> ");
                    return false;
                }
                // Besides error and HTML bodies, a body starting with a carriage return is
                // rejected too.
                if (json.StartsWith("Error") || json.StartsWith("<!DOCTYPE") || json.StartsWith("\r"))
                {
                    ErrorString = "Please provide a valid input.";
                    WriteErrorLog("OutPut With Error  -> " + json);
                    return false;
                }
                WriteErrorLog("OutPut -> " + json);

            }
            catch (Exception e2)
            {
                ErrorString = "Please provide a valid input.";
                return false;
            }

            // success still holds the Connect result, which is true on this path.
            return success;
        }


        /// <summary>
        /// Posts an empty JSON object to a fixed team-members list path with a bearer token. It
        /// returns the body on status 200 and an empty string otherwise. The endpoint is used as
        /// the host name exactly as given, always on port 443.
        /// </summary>
        public string GetUsersDetail(string endPointString, string authenticationString)
        {
            // <AuthenticationToken> is 21 characters long. This unwrap is outside the try, so a
            // malformed string throws to the caller.
            string accessTokenValue = authenticationString.Substring(21, (authenticationString.IndexOf("</AuthenticationToken>") - 21));
            string str = "";
            // If the reachability ping fails, nothing is sent and "" is returned.
            IPStatus ipStatus = pingCloud(endPointString);
            if (ipStatus == IPStatus.Success)
            {

                Rest rest = new Rest();
                try
                {

                    Global glob = new Global();
                    bool success = glob.UnlockBundle("CHILKAT_UNLOCK_CODE");

                    if (success == true)
                    {
                        var tls = true;
                        var port = 443;
                        var autoReconnect = true;
                        success = rest.Connect(endPointString, port, tls, autoReconnect);
                        if (success == true)
                        {
                            JsonObject jsonreq = new JsonObject();
                            rest.AddHeader("Content-Type", "application/json");
                            rest.AddHeader("Authorization", "Bearer " + accessTokenValue);
                            var json = rest.FullRequestString("POST", "/2/team/members/list", jsonreq.Emit());
                            var respStatusCode2 = rest.ResponseStatusCode;
                            // A null body, one starting with "Error", or any status other than 200
                            // leaves str empty.
                            if (json != null && !json.StartsWith("Error") && respStatusCode2 == 200)
                            {
                                str = json;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    return "";
                }
            }
            return str;
        }

        /// <summary>
        /// Checks reachability by pinging a fixed host name with a 32-byte buffer and a 3000 ms
        /// timeout. Only TimedOut triggers a retry, up to three sends, so the worst case is about 9
        /// seconds. The last reply's status is returned, and any exception becomes
        /// IPStatus.BadDestination.
        /// </summary>
        public IPStatus pingCloud(string strEndPointName)
        {

            try
            {
                Ping pingSender = new Ping();
                string data = "google.com";
                byte[] buffer = new byte[32];
                int timeout = 3000;
                PingOptions options = new PingOptions();
                PingReply reply = pingSender.Send(data, timeout, buffer, options);
                if (reply.Status == IPStatus.TimedOut)
                {
                    reply = pingSender.Send(data, timeout, buffer, options);
                    if (reply.Status == IPStatus.TimedOut)
                    {
                        reply = pingSender.Send(data, timeout, buffer, options);
                    }
                }

                return reply.Status;
            }
            catch (Exception ex)
            {
                return IPStatus.BadDestination;
            }
        }

        /// <summary>
        /// Writes one string value under HKLM\\Software\\SysazoAuditor Suite\\SysazoAuditor
        /// Suite\\ActLogs\\&lt;component&gt;\\&lt;type&gt;\\&lt;node&gt;. It needs write access to
        /// HKLM, and registry errors propagate to the caller.
        /// </summary>
        public bool WriteStatusintoRegistry(string strComponentName, string strComponentType, string strNode, string strKeyName, string strKeyValue)
        {
            // On a 64-bit OS the chain is rooted at SOFTWARE\Wow6432Node, otherwise at Software;
            // both branches then build the same subkeys.
            if (Environment.Is64BitOperatingSystem)
            {
                // OpenSubKey returns null when the key does not exist, and the following
                // CreateSubKey call then throws NullReferenceException.
                RegistryKey rk1 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node", true);

                // CreateSubKey leaves an existing key unchanged, so each level is created if
                // needed and then reopened for writing. The final SetValue stores the value as a
                // string.
                rk1.CreateSubKey("SysazoAuditor Suite");
                rk1 = rk1.OpenSubKey("SysazoAuditor Suite", true);
                rk1.CreateSubKey("SysazoAuditor Suite");
                rk1 = rk1.OpenSubKey("SysazoAuditor Suite", true);
                rk1.CreateSubKey("ActLogs");
                rk1 = rk1.OpenSubKey("ActLogs", true);
                rk1.CreateSubKey(strComponentName);
                rk1 = rk1.OpenSubKey(strComponentName, true);
                rk1.CreateSubKey(strComponentType);
                rk1 = rk1.OpenSubKey(strComponentType, true);
                rk1.CreateSubKey(strNode);
                rk1 = rk1.OpenSubKey(strNode, true);
                rk1.SetValue(strKeyName, strKeyValue);
            }
            else
            {
                RegistryKey rk1 = Registry.LocalMachine.OpenSubKey("Software", true);

                rk1.CreateSubKey("SysazoAuditor Suite");
                rk1 = rk1.OpenSubKey("SysazoAuditor Suite", true);
                rk1.CreateSubKey("SysazoAuditor Suite");
                rk1 = rk1.OpenSubKey("SysazoAuditor Suite", true);
                rk1.CreateSubKey("ActLogs");
                rk1 = rk1.OpenSubKey("ActLogs", true);
                rk1.CreateSubKey(strComponentName);
                rk1 = rk1.OpenSubKey(strComponentName, true);
                rk1.CreateSubKey(strComponentType);
                rk1 = rk1.OpenSubKey(strComponentType, true);
                rk1.CreateSubKey(strNode);
                rk1 = rk1.OpenSubKey(strNode, true);
                rk1.SetValue(strKeyName, strKeyValue);
            }


            return true;
        }

        /// <summary>
        /// Slash-separated field paths collected by GetFieldNames. GetNodeInformation returns this
        /// same list, which only grows, so paths from earlier calls stay in it.
        /// </summary>
        List<string> ObjNames;

        /// <summary>
        /// Lists the leaf field paths of a JSON sample. The text ".tag" is replaced by "dotTag"
        /// everywhere in the string, in keys and values alike, before parsing.
        /// </summary>
        public List<string> GetNodeInformation(string jsonStr)
        {
            List<string> TempObjects = new List<string>();
            jsonStr = (jsonStr.Replace(".tag", "dotTag"));
            JObject parsedObject = null;
            try
            {
                parsedObject = JObject.Parse(jsonStr);
            }
            catch (Exception)
            {
            }
            // A top-level array is wrapped as {"objJArrays":[...]}, the name coming from the
            // anonymous-type member, so the walk starts from an object. Text that is neither an
            // object nor an array throws from JArray.Parse to the caller.
            if (parsedObject == null)
            {
                var des = JsonConvert.DeserializeObject(jsonStr);
                JArray objJArrays = JArray.Parse(jsonStr);
                jsonStr = JsonConvert.SerializeObject(new { objJArrays });
            }
            // bIfParent true keeps the names of first-level containers out of the recorded paths.
            GetFieldNames(jsonStr, "", true);
            return ObjNames;
        }

        /// <summary>
        /// Walks one JSON level and recurses into object and array properties, passing their text
        /// and the parent path; each leaf adds parent/name to ObjNames. For
        /// {"data":{"user":{"name":"a"},"id":1}} the list gains "user/name" then "id", since the
        /// top-level name data is dropped. The returned list holds only this level's leaf names,
        /// and a parse error sets ErrorString.
        /// </summary>
        public List<string> GetFieldNames(string jsonStr, string strParentField, bool bIfParent)
        {
            List<string> TempObjects = new List<string>();

            try
            {
                dynamic des = JsonConvert.DeserializeObject(jsonStr);

                // Root and First are tried before des itself. On a JObject they read properties
                // with those names, so an ordinary object falls through to des.
                dynamic jsonData = des.Root ?? des.First ?? des;
                if (jsonData != null)
                {
                    bool bContinue = true;
                    while (bContinue)
                    {
                        // On a dynamic JObject, First reads a property named "First", so the loop stops at the object.
                        jsonData = jsonData.First ?? jsonData;
                        // Only a JObject reached here is walked below. A JValue adds one empty
                        // name and a JArray adds nothing.
                        if (jsonData.GetType() == typeof(JObject) || jsonData.GetType() == typeof(JValue) || jsonData.GetType() == typeof(JArray) || jsonData == null)
                        {
                            bContinue = false;
                        }
                    }

                    if (jsonData.GetType() == typeof(JObject))
                    {
                        JObject jsonObject = JObject.FromObject(jsonData);
                        var props = jsonObject.Properties();
                        foreach (var prop in props)
                        {
                            if (prop.Value.GetType() == typeof(JObject) || prop.Value.GetType() == typeof(JArray))
                            {
                                if (bIfParent == true)
                                {
                                    // Top-level containers recurse with an empty parent, so their
                                    // own names never become part of a path.
                                    GetFieldNames(prop.Value.ToString(), "", false);
                                }
                                else
                                {
                                    // Below the top level, an empty parent starts the path with
                                    // the property name; otherwise the name is joined on with "/".
                                    if (strParentField == "")
                                    {
                                        GetFieldNames(prop.Value.ToString(), strParentField + prop.Name, false);
                                    }
                                    else
                                    {
                                        GetFieldNames(prop.Value.ToString(), strParentField + "/" + prop.Name, false);
                                    }
                                }
                            }
                            else
                            {
                                // Any non-container value, null included, counts as a leaf.
                                // TempObjects gets the bare name and ObjNames gets the full path.
                                TempObjects.Add(prop.Name);
                                if (strParentField == "")
                                {
                                    ObjNames.Add(strParentField + prop.Name);
                                }
                                else
                                {
                                    ObjNames.Add(strParentField+ "/" + prop.Name) ;
                                }
                            }
                        }
                    }
                    else if (jsonData.GetType() == typeof(JValue))
                    {
                        TempObjects.Add(string.Empty);
                    }
                }
            }
            catch (Exception e)
            {
                ErrorString = "Unable to get field name from the Output";
            }

            return TempObjects;
        }

        /// <summary>
        /// Rebuilds the field lists in filePath\ParserMetaData\Mapping.xml from
        /// filePath\CustomMapping.txt and saves over the XML file. Eight sections are cleared and
        /// refilled: Who, When, What, Where, Operation, From, ObjectName and ObjectType. A missing
        /// text or XML file throws to the caller.
        /// </summary>
        public void UpdateMappingXMLFile(string filePath)
        {
            List<string> whoList = new List<string>();
            List<string> whenList = new List<string>();
            List<string> whatList = new List<string>();
            List<string> whereList = new List<string>();
            List<string> fromList = new List<string>();
            List<string> operationList = new List<string>();
            List<string> objectNameList = new List<string>();
            List<string> objectTypeList = new List<string>();
            string sourceFilePath = filePath + "\\CustomMapping.txt";
            using (StreamReader sr = new StreamReader(sourceFilePath))
            {
                while (sr.Peek() >= 0)
                {
                    // Each line is trimmed, NUL characters become spaces, and then every space is
                    // removed. "<Who> actor / name, id </Who>" therefore reads as actor/name and
                    // id.
                    string line = sr.ReadLine();
                    line = line.Trim();
                    line = line.Replace('\0', ' ');
                    line = line.Replace(" ", "");
                    // Tags are matched anywhere in a line and only the tags themselves are
                    // stripped. One line can list several comma-separated values, and each value
                    // keeps its "/" separators.
                    if (line.Contains("<Who>"))
                    {
                        line = line.Replace("<Who>", "");
                        line = line.Replace("</Who>", "");
                        string[] who = line.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int k = 0; k < who.Length; k++)
                        {
                            whoList.Add(who[k]);
                        }
                    }
                    
                    if (line.Contains("<When>"))
                    {
                        line = line.Replace("<When>", "");
                        line = line.Replace("</When>", "");
                        string[] when = line.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int k = 0; k < when.Length; k++)
                        {
                            whenList.Add(when[k]);
                        }
                    }

                    if (line.Contains("<What>"))
                    {
                        line = line.Replace("<What>", "");
                        line = line.Replace("</What>", "");
                        string[] what = line.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int k = 0; k < what.Length; k++)
                        {
                            whatList.Add(what[k]);
                        }
                    }

                    if (line.Contains("<Where>"))
                    {
                        line = line.Replace("<Where>", "");
                        line = line.Replace("</Where>", "");
                        string[] where = line.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int k = 0; k < where.Length; k++)
                        {
                            whereList.Add(where[k]);
                        }
                    }

                    if (line.Contains("<From>"))
                    {
                        line = line.Replace("<From>", "");
                        line = line.Replace("</From>", "");
                        string[] from = line.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int k = 0; k < from.Length; k++)
                        {
                            fromList.Add(from[k]);
                        }
                    }

                    if (line.Contains("<Operation>"))
                    {
                        line = line.Replace("<Operation>", "");
                        line = line.Replace("</Operation>", "");
                        string[] operation = line.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int k = 0; k < operation.Length; k++)
                        {
                            operationList.Add(operation[k]);
                        }
                    }

                    if (line.Contains("<ObjectName>"))
                    {
                        line = line.Replace("<ObjectName>", "");
                        line = line.Replace("</ObjectName>", "");
                        string[] objName = line.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int k = 0; k < objName.Length; k++)
                        {
                            objectNameList.Add(objName[k]);
                        }
                    }

                    if (line.Contains("<ObjectType>"))
                    {
                        line = line.Replace("<ObjectType>", "");
                        line = line.Replace("</ObjectType>", "");
                        string[] objType = line.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int k = 0; k < objType.Length; k++)
                        {
                            objectTypeList.Add(objType[k]);
                        }
                    }
                }
            }

            XmlDocument xmlFieldMapping = new XmlDocument();
            filePath += "\\ParserMetaData\\";
            string xmlFilePath = filePath + "Mapping.xml";
            // Every element with one of the eight names is emptied wherever it sits in the
            // document. RemoveAll drops its children and attributes, but the element itself stays.
            xmlFieldMapping.Load(xmlFilePath);
            XmlNodeList whoNodeList = xmlFieldMapping.GetElementsByTagName("Who");
            XmlNodeList whenNodeList = xmlFieldMapping.GetElementsByTagName("When");
            XmlNodeList whatNodeList = xmlFieldMapping.GetElementsByTagName("What");
            XmlNodeList whereNodeList = xmlFieldMapping.GetElementsByTagName("Where");
            XmlNodeList operationNodeList = xmlFieldMapping.GetElementsByTagName("Operation");
            XmlNodeList fromNodeList = xmlFieldMapping.GetElementsByTagName("From");
            XmlNodeList objNameNodeList = xmlFieldMapping.GetElementsByTagName("ObjectName");
            XmlNodeList objTypeNodeList = xmlFieldMapping.GetElementsByTagName("ObjectType");

            foreach (XmlNode node in whoNodeList)
            {
                node.RemoveAll();
            }
            foreach (XmlNode node in whenNodeList)
            {
                node.RemoveAll();
            }
            foreach (XmlNode node in whatNodeList)
            {
                node.RemoveAll();
            }
            foreach (XmlNode node in whereNodeList)
            {
                node.RemoveAll();
            }
            foreach (XmlNode node in operationNodeList)
            {
                node.RemoveAll();
            }
            foreach (XmlNode node in fromNodeList)
            {
                node.RemoveAll();
            }
            foreach (XmlNode node in objNameNodeList)
            {
                node.RemoveAll();
            }
            foreach (XmlNode node in objTypeNodeList)
            {
                node.RemoveAll();
            }

            // These paths are relative to the document, so the root element must be FieldsMapping.
            // A fresh FieldsSource is appended to the emptied section and then found again by
            // path; the section was just cleared, so it is the first match.
            XmlElement sectionNode = (XmlElement)xmlFieldMapping.SelectSingleNode("FieldsMapping/Who");
            if (sectionNode != null)
            {
                XmlElement newFieldsSource = xmlFieldMapping.CreateElement("FieldsSource");
                newFieldsSource.InnerText = "";
                sectionNode.AppendChild(newFieldsSource);
            }

            XmlElement fieldsSource = (XmlElement)xmlFieldMapping.SelectSingleNode("FieldsMapping/Who/FieldsSource");
            XmlElement detachedWhoSource;
            if (fieldsSource != null)
            {
                detachedWhoSource = xmlFieldMapping.CreateElement("FieldsSource");
                detachedWhoSource.InnerText = "";
            }

            // Each value becomes one FieldSource with a Name per path part. "actor/name" gives
            // <FieldSource><Name>actor</Name><Name>name</Name></FieldSource>, and "id" gives a
            // single Name.
            for (int k = 0; k < whoList.Count; k++)
            {
                XmlElement fieldSource = xmlFieldMapping.CreateElement("FieldSource");
                fieldSource.InnerText = "";
                // fieldsSource must have been found. A template without FieldsMapping/Who throws here
                // once any Who field is configured.
                fieldsSource.AppendChild(fieldSource);

                var val = whoList[k];
                if (val.Contains("/"))
                {
                    // Empty parts are dropped, so "a//b" yields two Name elements.
                    string[] pathParts = val.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                    for (int k1 = 0; k1 < pathParts.Length; k1++)
                    {
                        XmlElement nameElement = xmlFieldMapping.CreateElement("Name");
                        nameElement.InnerText = pathParts[k1];
                        fieldSource.AppendChild(nameElement);
                    }
                }
                else
                {
                XmlElement nameElement = xmlFieldMapping.CreateElement("Name");
                nameElement.InnerText = val;
                fieldSource.AppendChild(nameElement);
                }
            }

            // When, What, Where and Operation repeat the Who steps. Each has the same need for its
            // section in the template whenever its list is non-empty.
            sectionNode = (XmlElement)xmlFieldMapping.SelectSingleNode("FieldsMapping/When");
            if (sectionNode != null)
            {
                XmlElement newFieldsSource = xmlFieldMapping.CreateElement("FieldsSource");
                newFieldsSource.InnerText = "";
                sectionNode.AppendChild(newFieldsSource);
            }

            fieldsSource = (XmlElement)xmlFieldMapping.SelectSingleNode("FieldsMapping/When/FieldsSource");
            XmlElement detachedWhenSource;
            if (fieldsSource != null)
            {
                detachedWhenSource = xmlFieldMapping.CreateElement("FieldsSource");
                detachedWhenSource.InnerText = "";
            }

            for (int k = 0; k < whenList.Count; k++)
            {
                XmlElement fieldSource = xmlFieldMapping.CreateElement("FieldSource");
                fieldSource.InnerText = "";
                fieldsSource.AppendChild(fieldSource);
                var val = whenList[k];
                if (val.Contains("/"))
                {
                    string[] pathParts = val.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                    for (int k1 = 0; k1 < pathParts.Length; k1++)
                    {
                        XmlElement nameElement = xmlFieldMapping.CreateElement("Name");
                        nameElement.InnerText = pathParts[k1];
                        fieldSource.AppendChild(nameElement);
                    }
                }
                else
                {
                    XmlElement nameElement = xmlFieldMapping.CreateElement("Name");
                    nameElement.InnerText = val;
                    fieldSource.AppendChild(nameElement);
                }
            }
            sectionNode = (XmlElement)xmlFieldMapping.SelectSingleNode("FieldsMapping/What");
            if (sectionNode != null)
            {
                XmlElement newFieldsSource = xmlFieldMapping.CreateElement("FieldsSource");
                newFieldsSource.InnerText = "";
                sectionNode.AppendChild(newFieldsSource);
            }
            fieldsSource = (XmlElement)xmlFieldMapping.SelectSingleNode("FieldsMapping/What/FieldsSource");
            XmlElement detachedWhatSource;
            if (fieldsSource != null)
            {
                detachedWhatSource = xmlFieldMapping.CreateElement("FieldsSource");
                detachedWhatSource.InnerText = "";
            }

            for (int k = 0; k < whatList.Count; k++)
            {
                XmlElement fieldSource = xmlFieldMapping.CreateElement("FieldSource");
                fieldSource.InnerText = "";
                fieldsSource.AppendChild(fieldSource);

                var val = whatList[k];
                if (val.Contains("/"))
                {
                    string[] pathParts = val.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                    for (int k1 = 0; k1 < pathParts.Length; k1++)
                    {
                        XmlElement nameElement = xmlFieldMapping.CreateElement("Name");
                        nameElement.InnerText = pathParts[k1];
                        fieldSource.AppendChild(nameElement);
                    }
                }
                else
                {
                    XmlElement nameElement = xmlFieldMapping.CreateElement("Name");
                    nameElement.InnerText = val;
                    fieldSource.AppendChild(nameElement);
                }
            }

            sectionNode = (XmlElement)xmlFieldMapping.SelectSingleNode("FieldsMapping/Where");
            if (sectionNode != null)
            {
                XmlElement newFieldsSource = xmlFieldMapping.CreateElement("FieldsSource");
                newFieldsSource.InnerText = "";
                sectionNode.AppendChild(newFieldsSource);
            }

            fieldsSource = (XmlElement)xmlFieldMapping.SelectSingleNode("FieldsMapping/Where/FieldsSource");
            XmlElement detachedWhereSource;
            if (fieldsSource != null)
            {
                detachedWhereSource = xmlFieldMapping.CreateElement("FieldsSource");
                detachedWhereSource.InnerText = "";
            }

            for (int k = 0; k < whereList.Count; k++)
            {
                XmlElement fieldSource = xmlFieldMapping.CreateElement("FieldSource");
                fieldSource.InnerText = "";
                fieldsSource.AppendChild(fieldSource);

                var val = whereList[k];
                if (val.Contains("/"))
                {
                    string[] pathParts = val.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                    for (int k1 = 0; k1 < pathParts.Length; k1++)
                    {
                        XmlElement nameElement = xmlFieldMapping.CreateElement("Name");
                        nameElement.InnerText = pathParts[k1];
                        fieldSource.AppendChild(nameElement);
                    }
                }
                else
                {
                    XmlElement nameElement = xmlFieldMapping.CreateElement("Name");
                    nameElement.InnerText = val;
                    fieldSource.AppendChild(nameElement);
                }
            }

            sectionNode = (XmlElement)xmlFieldMapping.SelectSingleNode("FieldsMapping/Operation");
            if (sectionNode != null)
            {
                XmlElement newFieldsSource = xmlFieldMapping.CreateElement("FieldsSource");
                newFieldsSource.InnerText = "";
                sectionNode.AppendChild(newFieldsSource);
            }

            fieldsSource = (XmlElement)xmlFieldMapping.SelectSingleNode("FieldsMapping/Operation/FieldsSource");
            XmlElement detachedOperationSource;
            if (fieldsSource != null)
            {
                detachedOperationSource = xmlFieldMapping.CreateElement("FieldsSource");
                detachedOperationSource.InnerText = "";
            }

            for (int k = 0; k < operationList.Count; k++)
            {
                XmlElement fieldSource = xmlFieldMapping.CreateElement("FieldSource");
                fieldSource.InnerText = "";
                fieldsSource.AppendChild(fieldSource);

                var val = operationList[k];
                if (val.Contains("/"))
                {
                    string[] pathParts = val.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                    for (int k1 = 0; k1 < pathParts.Length; k1++)
                    {
                        XmlElement nameElement = xmlFieldMapping.CreateElement("Name");
                        nameElement.InnerText = pathParts[k1];
                        fieldSource.AppendChild(nameElement);
                    }
                }
                else
                {
                    XmlElement nameElement = xmlFieldMapping.CreateElement("Name");
                    nameElement.InnerText = val;
                    fieldSource.AppendChild(nameElement);
                }
            }

            // From is appended as a new element under FieldsMapping when the template has none;
            // a cleared From already in the template is reused.
            sectionNode = (XmlElement)xmlFieldMapping.SelectSingleNode("FieldsMapping");
            if (sectionNode != null && xmlFieldMapping.SelectSingleNode("FieldsMapping/From") == null)
            {
                XmlElement newSection = xmlFieldMapping.CreateElement("From");
                newSection.InnerText = "";
                sectionNode.AppendChild(newSection);
            }

            // After the step above, From exists whenever the root is FieldsMapping, so its list
            // always has a place to go.
            sectionNode = (XmlElement)xmlFieldMapping.SelectSingleNode("FieldsMapping/From");
            if (sectionNode != null)
            {
                XmlElement newFieldsSource = xmlFieldMapping.CreateElement("FieldsSource");
                newFieldsSource.InnerText = "";
                sectionNode.AppendChild(newFieldsSource);
            }
            fieldsSource = (XmlElement)xmlFieldMapping.SelectSingleNode("FieldsMapping/From/FieldsSource");
            XmlElement detachedFromSource;
            if (fieldsSource != null)
            {
                detachedFromSource = xmlFieldMapping.CreateElement("FieldsSource");
                detachedFromSource.InnerText = "";
            }
            for (int k = 0; k < fromList.Count; k++)
            {
                XmlElement fieldSource = xmlFieldMapping.CreateElement("FieldSource");
                fieldSource.InnerText = "";
                fieldsSource.AppendChild(fieldSource);
                var val = fromList[k];
                if (val.Contains("/"))
                {
                    string[] pathParts = val.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                    for (int k2 = 0; k2 < pathParts.Length; k2++)
                    {
                        XmlElement nameElement = xmlFieldMapping.CreateElement("Name");
                        nameElement.InnerText = pathParts[k2];
                        fieldSource.AppendChild(nameElement);
                    }
                }
                else
                {
                XmlElement nameElement = xmlFieldMapping.CreateElement("Name");
                nameElement.InnerText = val;
                fieldSource.AppendChild(nameElement);
                }
            }
            // ObjectName and ObjectType follow the same append-when-missing pattern as From.
            sectionNode = (XmlElement)xmlFieldMapping.SelectSingleNode("FieldsMapping");
            if (sectionNode != null && xmlFieldMapping.SelectSingleNode("FieldsMapping/ObjectName") == null)
            {
                XmlElement newSection = xmlFieldMapping.CreateElement("ObjectName");
                newSection.InnerText = "";
                sectionNode.AppendChild(newSection);
            }

            sectionNode = (XmlElement)xmlFieldMapping.SelectSingleNode("FieldsMapping/ObjectName");
            if (sectionNode != null)
            {
                XmlElement newFieldsSource = xmlFieldMapping.CreateElement("FieldsSource");
                newFieldsSource.InnerText = "";
                sectionNode.AppendChild(newFieldsSource);
            }
            fieldsSource = (XmlElement)xmlFieldMapping.SelectSingleNode("FieldsMapping/ObjectName/FieldsSource");
            XmlElement detachedObjectNameSource;
            if (fieldsSource != null)
            {
                detachedObjectNameSource = xmlFieldMapping.CreateElement("FieldsSource");
                detachedObjectNameSource.InnerText = "";
            }
            for (int k = 0; k < objectNameList.Count; k++)
            {
                XmlElement fieldSource = xmlFieldMapping.CreateElement("FieldSource");
                fieldSource.InnerText = "";
                fieldsSource.AppendChild(fieldSource);

                var val = objectNameList[k];
                if (val.Contains("/"))
                {
                    string[] pathParts = val.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                    for (int k1 = 0; k1 < pathParts.Length; k1++)
                    {
                        XmlElement nameElement = xmlFieldMapping.CreateElement("Name");
                        nameElement.InnerText = pathParts[k1];
                        fieldSource.AppendChild(nameElement);
                    }
                }
                else
                {
                    XmlElement nameElement = xmlFieldMapping.CreateElement("Name");
                    nameElement.InnerText = val;
                    fieldSource.AppendChild(nameElement);
                }
            }

            sectionNode = (XmlElement)xmlFieldMapping.SelectSingleNode("FieldsMapping");
            if (sectionNode != null && xmlFieldMapping.SelectSingleNode("FieldsMapping/ObjectType") == null)
            {
                XmlElement newSection = xmlFieldMapping.CreateElement("ObjectType");
                newSection.InnerText = "";
                sectionNode.AppendChild(newSection);
            }

            sectionNode = (XmlElement)xmlFieldMapping.SelectSingleNode("FieldsMapping/ObjectType");
            if (sectionNode != null)
            {
                XmlElement newFieldsSource = xmlFieldMapping.CreateElement("FieldsSource");
                newFieldsSource.InnerText = "";
                sectionNode.AppendChild(newFieldsSource);
            }

            fieldsSource = (XmlElement)xmlFieldMapping.SelectSingleNode("FieldsMapping/ObjectType/FieldsSource");
            XmlElement detachedObjectTypeSource;
            if (fieldsSource != null)
            {
                detachedObjectTypeSource = xmlFieldMapping.CreateElement("FieldsSource");
                detachedObjectTypeSource.InnerText = "";
            }
            for (int k = 0; k < objectTypeList.Count; k++)
            {
                XmlElement fieldSource = xmlFieldMapping.CreateElement("FieldSource");
                fieldSource.InnerText = "";
                fieldsSource.AppendChild(fieldSource);

                var val = objectTypeList[k];
                if (val.Contains("/"))
                {
                    string[] pathParts = val.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                    for (int k1 = 0; k1 < pathParts.Length; k1++)
                    {
                        XmlElement nameElement = xmlFieldMapping.CreateElement("Name");
                        nameElement.InnerText = pathParts[k1];
                        fieldSource.AppendChild(nameElement);
                    }
                }
                else
                {
                    XmlElement nameElement = xmlFieldMapping.CreateElement("Name");
                    nameElement.InnerText = val;
                    fieldSource.AppendChild(nameElement);
                }
            }
            // Writes the whole document back to the Mapping.xml it was loaded from.
            xmlFieldMapping.Save(xmlFilePath);
        }



        /// <summary>
        /// Appends a line with the local time and the message to UALogs\Log.txt under the log
        /// folder, creating the folder if needed. It then deletes any .txt file in that folder over
        /// 1 MB, Log.txt included, so the log starts empty again after passing the limit. All
        /// exceptions are swallowed.
        /// </summary>
        internal static void WriteErrorLog(string Errors)
        {
            try
            {
                if (string.IsNullOrEmpty(m_LogPath))
                {
                    m_LogPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                }

                string Fol = m_LogPath + "\\UALogs";
                if (!Directory.Exists(Fol))
                {
                    Directory.CreateDirectory(Fol);
                }
                File.AppendAllText(Fol + "\\Log.txt", DateTime.Now.ToString() + "    " + Errors + Environment.NewLine);

                IEnumerable<string> AllFiles = Directory.EnumerateFiles(Fol, "*.txt");
                foreach (string items in AllFiles)
                {
                    if (File.Exists(items))
                    {
                        // > 1 means strictly above 1 MiB. 1,048,576 bytes gives exactly 1 and the
                        // file is kept; 1,572,864 gives 1.5 and it is deleted.
                        if (GetFileSizeInMB(items) > 1)
                        {
                            File.Delete(items);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Converts a file's length to mebibytes by dividing twice by 1024, so 2,097,152 bytes
        /// gives 2.0. A file that cannot be read, including a missing one, gives 0.
        /// </summary>
        internal static double GetFileSizeInMB(string str_FilePath)
        {
            double FileSizeInMB = 0;
            try
            {
                FileInfo objFileInfo = new FileInfo(str_FilePath);
                long FileSize = objFileInfo.Length;
                FileSizeInMB = FileSize / 1024.0f / 1024.0f;
            }
            catch (Exception ex)
            {

            }
            return FileSizeInMB;
        }
    }
}
