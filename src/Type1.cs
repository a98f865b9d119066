/*
 * Collects paged JSON event logs from a configured REST endpoint through the Chilkat Rest client
 * with AWS-style request signing, and provides the setup calls around that collection. StartAudit
 * runs in a loop. It strips the tag-wrapped settings held in the properties and requests pages
 * from a start time that it advances from each response and mirrors into a timestamp file. It
 * saves each page into tick-named folders that rotate after nLimitFiles pages, and records outcome
 * text under HKEY_LOCAL_MACHINE through WriteStatusintoRegistry. StopAudit only clears the flag
 * StartAudit checks after each five-minute wait. CollectDelayedEvents and ValidateAuthentication
 * send one-off requests with the same header and parameter handling, GetNodeInformation and
 * GetFieldNames fill the shared ObjNames list, and UpdateMappingXMLFile rewrites a mapping XML
 * from a text file of field lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.IO;
using System.Xml;
using Newtonsoft.Json;
using Chilkat;
using Microsoft.Win32;
using System.Net.NetworkInformation;
using Newtonsoft.Json.Linq;
using ConnectorInterfaces;
using ChilkatJson = Chilkat.JsonObject;
using System.Net;


namespace Clouds
{
    /// <summary>
    /// Instances carry state between calls: the credentials parsed last, the current output folder
    /// and page count, and ObjNames. A call to one method therefore replaces or extends what
    /// another method left in those fields.
    /// </summary>
    public class Type1 : IConnector
    {
        /// <summary>
        /// Page size sent as the "limit" member of every StartAudit and CollectDelayedEvents
        /// request body; ValidateAuthentication sends 1 instead.
        /// </summary>
        public const int nLimitRecords = 1000;
        /// <summary>
        /// Pages saved per output folder before StartAudit opens a new one. With 1000, pages 0 to
        /// 999 share a folder, the delete flag is written after the thousandth, and the next page
        /// goes into a fresh tick-named folder.
        /// </summary>
        public const int nLimitFiles = 1000;
        /// <summary>
        /// Read only at the bottom of each outer round of StartAudit, after the long sleep. Nothing
        /// shown sets it back to true, so once StopAudit has run, a later StartAudit on the same
        /// instance performs a single round and then finishes.
        /// </summary>
        private bool m_bContinueAudit = true;
        /// <summary>
        /// Number of pages written into the current output folder; it is part of each saved file
        /// name. StartAudit resets it to 0 on folder rotation and when a response reports no more
        /// pages.
        /// </summary>
        private int m_iJSONFileCount = 0;
        /// <summary>
        /// Empty until StartAudit first rotates a folder, which happens only after a successful
        /// response. Every failure path tests it before writing DeleteFlag.txt, so failures before
        /// the first saved page leave no flag.
        /// </summary>
        private string m_TempFolderPath = "";
        /// <summary>
        /// The start_time sent to the endpoint. StartAudit overwrites the initial value before the
        /// first request, advances it from the last timestamp in each page, and mirrors it into the
        /// timestamp file so a restart resumes from there.
        /// </summary>
        private string strstartTime = DateTime.MinValue.ToString();
        /// <summary>
        /// Used as the component-type subkey under the component's own registry key for every
        /// status write.
        /// </summary>
        private string CloudComponentName = "Universal";
        /// <summary>
        /// Filled by splitting the authentication string in StartAudit, CollectDelayedEvents and
        /// ValidateAuthentication; whichever ran last decides the values used for signing.
        /// </summary>
        private string AccessKey = "";
        private string Secretkey = "";
        /// <summary>
        /// Tag-stripped copies of EndPointName, LogPath and RequestType, recomputed at the start of
        /// every outer round of StartAudit.
        /// </summary>
        private string lEndPoint = "";
        private string lLogPath = "";
        private string lRequestType = "";
        /// <summary>
        /// Created in the constructor and only appended to by GetFieldNames; nothing shown clears
        /// it, so names from repeated GetNodeInformation calls accumulate.
        /// </summary>
        private List<string> ObjNames;
        /// <summary>
        /// Static, so the log folder is resolved once per process and shared by all instances.
        /// </summary>
        private static string m_LogPath = "";
      

        /// <summary>
        /// StartAudit expects these settings wrapped in their tags with nothing before the opening
        /// tag, for example "&lt;EndPoint&gt;host:8443&lt;/EndPoint&gt;"; the tag lengths are
        /// removed with fixed offsets.
        /// </summary>
        public string AuthenticationString { get; set; }
        public string ComponentName { get; set; }
        public string ErrorString { get; set; }
        public string RefreshToken { get; set; }
        /// <summary>
        /// StartAudit raises this directly with ComponentName before each of its return statements,
        /// so a handler has to be attached before StartAudit runs.
        /// </summary>
        public event Action<string> StopNotification;
        public string EndPointName { get; set; }
        public string LogPath { get; set; }
        public string RequestType { get; set; }
        /// <summary>
        /// HeaderName and HeaderKeyValue hold comma-separated lists inside their tags; the entries
        /// are matched by position, so the value list needs at least as many entries as the name
        /// list.
        /// </summary>
        public string HeaderName { get; set; }
        public string HeaderKeyValue { get; set; }
        public string ParameterName { get; set; }
        public string ParameterKeyValue { get; set; }
        /// <summary>
        /// Blocks the calling thread until StopAudit takes effect or a failure occurs. Each round
        /// pages through the endpoint with one-second pauses, then sleeps five minutes. Any failure
        /// writes a reason under the AG_COMM registry node, drops DeleteFlag.txt into the current
        /// folder when one exists, raises StopNotification and returns false. The normal exit
        /// deletes the timestamp file and returns true.
        /// </summary>
        public bool StartAudit(string outFolderPath)
        {
            ErrorString = "Error: Unknown";
            // Drops the last seven characters of the output path and appends the file name. For
            // example "D:\Audit\Outputs" becomes "D:\Audit\ConnectorTimeStamp.txt". A path shorter
            // than seven characters throws here, before the try block, so the exception reaches
            // the caller.
            string timeStampFilePath = outFolderPath.Substring(0, outFolderPath.Length - 7);
            timeStampFilePath += "ConnectorTimeStamp.txt";


            bool bTimeStampRead = false;
            DateTime startTime;

            try
            {
                // A timestamp file left by an earlier run means collection resumes from the saved
                // point instead of from now.
                if (File.Exists(timeStampFilePath))
                {
                    strstartTime = File.ReadAllText(timeStampFilePath);
                    strstartTime.Trim();
                    // A saved value that parses is re-emitted in UTC as yyyy-MM-ddTHH:mm:ssZ. When
                    // it does not parse, strstartTime keeps the raw file text and that text is
                    // sent as start_time unchanged.
                    if (DateTime.TryParse(strstartTime, out startTime))
                    {
                        strstartTime = startTime.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ");
                        bTimeStampRead = true;
                    }
                }
                else if (!File.Exists(timeStampFilePath) || !bTimeStampRead)
                {
                    strstartTime = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ");
                    File.WriteAllText(timeStampFilePath, strstartTime);
                }
             

                // One outer round: validate and strip settings, page through all available events,
                // then wait before the next round.
                do
                {
                    // Only empty strings are caught here. A null property passes this test and
                    // then throws at the Substring calls below, which lands in the outer catch.
                    if (AuthenticationString == "" || EndPointName == "" || LogPath == "" || RequestType == "")
                    {
                        // When several settings are empty, ErrorString keeps the message of the
                        // last one checked, so RequestType wins over LogPath, EndPoint and the
                        // authentication string; the registry reason text is the same in every
                        // case.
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

                        string strCurrentTimeNull = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                        string strStatusAndReasonForDataCollectionFailureNull = "Data Collection failed on : " + strCurrentTimeNull + ".\n Reason : Null Authentication String Encountered in Connector Section";

                        // Status values live under the component name, then the component type,
                        // then the AG_COMM node, in a value named after the component.
                        WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, strStatusAndReasonForDataCollectionFailureNull);
                        // The flag goes into the folder the last saved page went to; when no page
                        // has been saved yet, no flag is written.
                        if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                        {
                            string strFileFilePathNull = m_TempFolderPath + "\\DeleteFlag.txt";
                            if (!File.Exists(strFileFilePathNull))
                                File.AppendAllText(strFileFilePathNull, "Delete");
                        }
                        StopNotification(ComponentName);
                        return false;
                    }

                    // Each Substring skips its opening tag by length (10 for EndPoint, 9 for
                    // LogPath, 13 for RequestType) and stops at the closing tag. A missing closing
                    // tag gives IndexOf -1, a negative length and an ArgumentOutOfRangeException
                    // that the outer catch handles.
                    lEndPoint = EndPointName.Substring(10, EndPointName.IndexOf("</EndPoint>") - 10);
                    lLogPath = LogPath.Substring(9, LogPath.IndexOf("</LogPath>") - 9);
                    lRequestType = RequestType.Substring(13, RequestType.IndexOf("</RequestType>") - 13);

                    // Splitting on all four tags leaves only the text between them;
                    // "<UserID>key</UserID><Password>secret</Password>" yields ["key", "secret"].
                    string[] delimiter = { "<UserID>", "</UserID>", "<Password>", "</Password>" };
                    string[] token = AuthenticationString.Split(delimiter, StringSplitOptions.RemoveEmptyEntries);

                    // Exactly two pieces are required. An empty user or password removes one
                    // entry, and stray text outside the tags adds one; either case fails
                    // tokenization.
                    if (token.Length == 2)
                    {
                        AccessKey = token[0];
                        Secretkey = token[1];
                    }
                    else
                    {
                        ErrorString = "Error: Unable to tokenize Input Authentication String";

                        //Write Status into Registry
                        string strCurrentTimeTokenisationFailure = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                        string strStatusAndReasonForDataCollectionFailureTokenisationFailure = "Data Collection failed on : " + strCurrentTimeTokenisationFailure + ".\n Reason : Input Authentication String Tokenization Error.";

                        WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, strStatusAndReasonForDataCollectionFailureTokenisationFailure);
                        StopNotification(ComponentName);
                        return false;
                    }

                    try
                    {
                        // Page loop. It ends by break when a response says there are no more pages
                        // or has no usable timestamp, and by return on any failure.
                        do
                        {
                            // A new Rest object is created for every page, so the connection,
                            // signing, headers and query parameters are set up again each time.
                            Chilkat.Rest rest = new Chilkat.Rest();
                            //  UNLOCK THE COMPONENT. 
                            Chilkat.Global glob = new Chilkat.Global();
                            // UnlockBundle receives the unlock string in the code; a false result
                            // takes the licensing-failure path before any connection is made.
                            bool success = glob.UnlockBundle("CHILKAT_UNLOCK_CODE_PLACEHOLDER");
                            if (success != true)
                            {
                                ErrorString = "Error: Chilkat Licensing Error";

                                //Write Status into Registry
                                string strCurrentTweetsLicensingFailure = System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                                string strStatusAndReasonForDataCollectionFailureTweetLicensingFailure = "Data Collection failed on : " + strCurrentTweetsLicensingFailure + ".\n Reason : Rest Dependent Component Licensing Error";

                                WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, strStatusAndReasonForDataCollectionFailureTweetLicensingFailure);
                                if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                                {
                                    string strFileFilePathTweet = m_TempFolderPath + "\\DeleteFlag.txt";
                                    if (!File.Exists(strFileFilePathTweet))
                                        File.AppendAllText(strFileFilePathTweet, "Delete");
                                }
                                StopNotification(ComponentName);
                                return false;
                            }


                            bool blnTLS = true;
                            int intPort = 443;
                            bool blnAutoReconnect = true;
                            // portText is everything after the first colon, or the whole
                            // string when there is no colon.
                            string strHost = lEndPoint;
                            string portText = lEndPoint.Substring(lEndPoint.IndexOf(":") + 1);
                            if (lEndPoint.Contains(":"))
                            {
                                delimiter = new string[] { ":" };

                                string[] arrEndPoint = lEndPoint.Split(delimiter, StringSplitOptions.RemoveEmptyEntries);

                                // Only an endpoint that splits into exactly two non-empty parts
                                // changes the host. "host:8443" gives host "host" and port 8443.
                                // "host::8443" splits into ["host", "8443"], but portText is
                                // ":8443", so the host becomes "host" while the port stays 443.
                                // "a:b:c" leaves the whole string as the host on port 443.
                                if (arrEndPoint.Length == 2)
                                {
                                    strHost = arrEndPoint[0];
                                    if (arrEndPoint[1] == portText)
                                    {
                                        // A non-numeric port such as "host:abc" makes
                                        // Convert.ToInt32 throw a FormatException, which the inner
                                        // catch reports as a connector exception.
                                        intPort = Convert.ToInt32(arrEndPoint[1]);
                                    }

                                }
                            }

                            // Always TLS; the port is 443 unless the endpoint supplied one as
                            // shown above.
                            success = rest.Connect(strHost, intPort, blnTLS, blnAutoReconnect);
                            if (success != true)
                            {
                                ErrorString = "Error: Unable to Connect to API endpoint";

                                //Write Status into Registry
                                string strCurrentTimeConnectFailure = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                                string strStatusAndReasonForDataCollectionFailureConnectFailure = "Data Collection failed on : " + strCurrentTimeConnectFailure + ".\n Reason : Unable to Connect to API endpoint";

                                WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, strStatusAndReasonForDataCollectionFailureConnectFailure);
                                if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                                {
                                    string strFileFilePathConnectFailure = m_TempFolderPath + "\\DeleteFlag.txt";
                                    if (!File.Exists(strFileFilePathConnectFailure))
                                        File.AppendAllText(strFileFilePathConnectFailure, "Delete");
                                }
                                StopNotification(ComponentName);
                                return false;
                            }

                            // Configure ChilkatAuth1's AccessKey and SecretKey
                            AuthAws awsAuth = new AuthAws();
                            awsAuth.AccessKey = AccessKey;
                            awsAuth.SecretKey = Secretkey;
                            // Requests are signed for the fixed service name "iam" with no region
                            // set here, unlike ValidateAuthentication, which derives both from the
                            // host name.
                            awsAuth.ServiceName = "iam";

                            // Indicate to the ChilkatHttp object what auth method to use:
                            bool bAuthenticateSuccess = rest.SetAuthAws(awsAuth);
                            if (!bAuthenticateSuccess && !success)
                            {
                                ErrorString = "Please check the internet connection.";
                                //set errorstring and status msg and error log in registry.
                                string strCurrentTimeConnectionError = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                                string strStatusAndReasonForDataCollectionFailureConnectionError = "Data Collection failed on : " + strCurrentTimeConnectionError + ".\n Reason : Unable to Connect to API endpoint";

                                WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, strStatusAndReasonForDataCollectionFailureConnectionError);
                                if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                                {
                                    string strFileFilePathConnectionError = m_TempFolderPath + "\\DeleteFlag.txt";
                                    if (!File.Exists(strFileFilePathConnectionError))
                                        File.AppendAllText(strFileFilePathConnectionError, "Delete");
                                }
                                StopNotification(ComponentName);
                                return bAuthenticateSuccess;
                            }

                            // Builds {"limit":1000,"time":{"start_time":"<strstartTime>"}};
                            // AddObjectAt(-1) appends the object at the end, so ObjectAt(Size - 1)
                            // returns that same object to fill in.
                            ChilkatJson json = new ChilkatJson();
                            json.AppendInt("limit", nLimitRecords);
                            json.AddObjectAt(-1, "time");
                            ChilkatJson jsonTime = json.ObjectAt(json.Size - 1);
                            jsonTime.AddStringAt(-1, "start_time", strstartTime);
                            string[] arrstrRequiredKeyName = null;
                            string[] arrstrKeyValue = null;
                            string[] arrstrRequiredParameterName = null;
                            string[] arrstrParameterValue = null;

                            // Tag lengths 16 and 20 are skipped the same way as the settings
                            // above; the inner text is a comma list such as "Accept,X-Client"
                            // paired with "application/json,agent".
                            string strHeaderName = HeaderName.Substring(16, HeaderName.IndexOf("</HeaderNameInfo>") - 16);
                            string strHeaderKeyValue = HeaderKeyValue.Substring(20, HeaderKeyValue.IndexOf("</HeaderKeyValueInfo>") - 20);

                            delimiter = new string[] { "," };

                            arrstrRequiredKeyName = strHeaderName.Split(delimiter, StringSplitOptions.RemoveEmptyEntries);
                            arrstrKeyValue = strHeaderKeyValue.Split(delimiter, StringSplitOptions.RemoveEmptyEntries);


                            // Names and values are paired by index. A value list shorter than the
                            // name list throws IndexOutOfRangeException into the inner catch, and
                            // extra values are ignored.
                            for (int j = 0; j < arrstrRequiredKeyName.Length; j++)
                            {
                                rest.AddHeader(arrstrRequiredKeyName[j], arrstrKeyValue[j]);
                            }



                            // Same stripping for the query-parameter lists, with opening tags of
                            // 19 and 23 characters.
                            string strParameterName = ParameterName.Substring(19, ParameterName.IndexOf("</ParameterNameInfo>") - 19);
                            string strParameterKeyValue = ParameterKeyValue.Substring(23, ParameterKeyValue.IndexOf("</ParameterKeyValueInfo>") - 23);

                            delimiter = new string[] { "," };

                            arrstrRequiredParameterName = strParameterName.Split(delimiter, StringSplitOptions.RemoveEmptyEntries);
                            arrstrParameterValue = strParameterKeyValue.Split(delimiter, StringSplitOptions.RemoveEmptyEntries);


                            // Query parameters follow the same index pairing and the same failure
                            // when values run short.
                            for (int j = 0; j < arrstrRequiredParameterName.Length; j++)
                            {
                                rest.AddQueryParam(arrstrRequiredParameterName[j], arrstrParameterValue[j]);
                            }

                            //send request and get JSON response
                            var strResponseGetActivityLogJSON = rest.FullRequestString(lRequestType, lLogPath, json.Emit());


                            // A null body means the request itself did not complete, so no status
                            // code is examined.
                            if (strResponseGetActivityLogJSON == null)
                            {
                                ErrorString = "Error: Null JSON Output Encountered";

                                //Write Status into Registry
                                string strCurrentTimeNullJson = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                                string strStatusAndReasonForDataCollectionFailureNullJson = "Data Collection failed on : " + strCurrentTimeNullJson + ".\n Reason : Null JSON Output Encountered";

                                WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, strStatusAndReasonForDataCollectionFailureNullJson);
                                if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                                {
                                    string strFileFilePathNullJson = m_TempFolderPath + "\\DeleteFlag.txt";
                                    if (!File.Exists(strFileFilePathNullJson))
                                        File.AppendAllText(strFileFilePathNullJson, "Delete");
                                }
                                StopNotification(ComponentName);
                                return false;
                            }

                            // Text that begins with "Error" or with an HTML doctype is treated as
                            // a failed call even when it arrived as the body.
                            if (strResponseGetActivityLogJSON.StartsWith("Error") || strResponseGetActivityLogJSON.StartsWith("<!DOCTYPE"))
                            {
                                ErrorString = "Error: Erroneous JSON Output Encountered";

                                //Write Status into Registry
                                string strCurrentTimeErroneousJson = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                                string strStatusAndReasonForDataCollectionFailureErroneousJson = "Data Collection failed on : " + strCurrentTimeErroneousJson + ".\n Reason : Erroneous JSON Output Encountered";

                                WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, strStatusAndReasonForDataCollectionFailureErroneousJson);
                                if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                                {
                                    string strFileFilePathErroneousJson = m_TempFolderPath + "\\DeleteFlag.txt";
                                    if (!File.Exists(strFileFilePathErroneousJson))
                                        File.AppendAllText(strFileFilePathErroneousJson, "Delete");
                                }
                                StopNotification(ComponentName);
                                return false;
                            }

                            int responseStatusCode = rest.ResponseStatusCode;

                            // Any 4xx or 5xx status fails the audit; 3xx and 2xx responses
                            // continue to the save step.
                            if (responseStatusCode > 399)
                            {
                                ErrorString = "Error: REST error response code encountered";
                                DateTime svrTime = DateTime.Now;
                                // This message uses year/month/day order, while the other status
                                // messages in this method use month/day/year.
                                string resTime = string.Format("{0}/{1}/{2} {3}:{4}:{5}", svrTime.Year.ToString(), svrTime.Month.ToString("00"), svrTime.Day.ToString("00"), svrTime.Hour.ToString("00"), svrTime.Minute.ToString("00"), svrTime.Second.ToString("00"));
                                //Write Status into Registry
                                string strStatusAndReasonForDataCollectionFailureErrorResponseStatus = "Data Collection failed on : " + resTime + ".\n Reason : Internet Connection/Cloud is not available or user is not authorized";

                                WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, strStatusAndReasonForDataCollectionFailureErrorResponseStatus);
                                if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                                {
                                    string strFileFilePathErrorResponseStatus = m_TempFolderPath + "\\DeleteFlag.txt";
                                    if (!File.Exists(strFileFilePathErrorResponseStatus))
                                        File.AppendAllText(strFileFilePathErrorResponseStatus, "Delete");
                                }
                                StopNotification(ComponentName);
                                return false;
                            }
                            //Recreate Temp Folder only when the limit is hitted.
                            if (m_iJSONFileCount % nLimitFiles == 0 || m_iJSONFileCount == 0)
                            {
                                //Create Temp Folder accroding to current Ticks
                                m_TempFolderPath = outFolderPath + "\\" + DateTime.Now.Ticks.ToString();
                                // The folder name is the current tick count, so each rotation gets
                                // a new folder under outFolderPath.
                                if (!Directory.Exists(m_TempFolderPath))
                                    Directory.CreateDirectory(m_TempFolderPath);
                                // Resets the count when this rotation was caused by reaching
                                // nLimitFiles, so file numbering restarts at 0 in the new folder.
                                if (m_iJSONFileCount % nLimitFiles == 0)
                                    m_iJSONFileCount = 0;
                            }

                            // An empty body reaches this point because it passed the null and
                            // prefix checks. It is not saved, and because it matches neither
                            // has_more ending below it ends the audit with false.
                            if (!string.IsNullOrEmpty(strResponseGetActivityLogJSON))
                            {
                                //Attempt to Parse Output Received
                                var TempOut = new ChilkatJson();
                                TempOut.Load(strResponseGetActivityLogJSON);

                                //// set emitcompact = false for easy reading of final output.
                                TempOut.EmitCompact = false;

                                ////Save JSON for Parser Reference
                                string strFileTxtPath = m_TempFolderPath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".txt";
                                string strFileJSONPath = m_TempFolderPath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".json";
                                //Write Data Into File
                                File.AppendAllText(strFileTxtPath, strResponseGetActivityLogJSON);
                                // The page is first written as .txt and then renamed to .json when
                                // no such file exists. Rename failures are swallowed, which leaves
                                // the .txt copy in place.
                                try
                                {
                                    if (!File.Exists(strFileJSONPath))
                                        File.Move(strFileTxtPath, strFileJSONPath);
                                }
                                catch (Exception)
                                { }

                                // Counted only for pages actually written, so this value is the
                                // number of files in the current folder.
                                m_iJSONFileCount++;
                                // The flag is written once the counter reaches 1000, just
                                // before the rotation opens the next folder.
                                if (m_iJSONFileCount == nLimitFiles)
                                {
                                    string strFileDeleteFlagPath = m_TempFolderPath + "\\DeleteFlag.txt";
                                    File.AppendAllText(strFileDeleteFlagPath, "Delete");
                                }

                                string strCurrentTime = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                                string strStatusAndReasonForDataCollectionSuccess = "Data Collection Successful on : " + strCurrentTime;
                                // Each saved page overwrites the AG_COMM status with a success
                                // message.
                                WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, strStatusAndReasonForDataCollectionSuccess);
                                // A second value under the DP_DB node records the local time of
                                // the last saved page.
                                WriteStatusintoRegistry(ComponentName, CloudComponentName, "DP_DB", "DP_DB", strCurrentTime);
                            }
                            // The match is on exact trailing text: one space after the colon and
                            // nothing after the closing brace. A body ending in
                            // "\"has_more\":true}" or with a trailing newline matches neither
                            // branch and ends the audit.
                            if (strResponseGetActivityLogJSON.EndsWith(@"""has_more"": true}"))
                            {
                                // The search text is 11 characters long. Adding 13 also skips a
                                // following space and opening quote, so for a tail like
                                // "timestamp": "X", "id": 5} the remaining text starts at X.
                                int intIndex = strResponseGetActivityLogJSON.LastIndexOf(@"timestamp"":");

                                if (intIndex != -1)
                                {
                                    // show string till the index
                                    strResponseGetActivityLogJSON = strResponseGetActivityLogJSON.Remove(0, intIndex + 13);
                                    // The value ends at the first quote followed by a comma. In
                                    // the example above, strstartTime becomes X. A timestamp that
                                    // is the last member of its object has no such ending, so
                                    // paging stops.
                                    int intEndIndex = strResponseGetActivityLogJSON.IndexOf(@""",");

                                    if (intEndIndex != -1)
                                    {
                                        // show string till the index
                                        strstartTime = strResponseGetActivityLogJSON.Remove(intEndIndex);
                                        // Saving after every page lets a restarted audit resume
                                        // from the last page fetched instead of repeating the
                                        // round.
                                        File.WriteAllText(timeStampFilePath, strstartTime);
                                    }
                                    else
                                        break;
                                }
                                else
                                    break;
                            }
                            else if (strResponseGetActivityLogJSON.EndsWith(@"""has_more"": false}"))
                            {
                                // Resetting to 0 makes the next round open a new folder, so each
                                // completed round's pages stay together.
                                m_iJSONFileCount = 0;
                                string strFileDeleteFlagPath = m_TempFolderPath + "\\DeleteFlag.txt";
                                // The flag marks the current folder as complete once the last page
                                // of a round has been saved.
                                File.AppendAllText(strFileDeleteFlagPath, "Delete");

                                // The last page's final timestamp is extracted the same way as
                                // above so that the next round continues after it.
                                int intIndex = strResponseGetActivityLogJSON.LastIndexOf(@"timestamp"":");

                                if (intIndex == -1)
                                {
                                    break;
                                }

                                // show string till the index
                                strResponseGetActivityLogJSON = strResponseGetActivityLogJSON.Remove(0, intIndex + 13);
                                int intEndIndex = strResponseGetActivityLogJSON.IndexOf(@""",");

                                if (intEndIndex == -1)
                                {
                                    break;
                                }

                                // show string till the index
                                strstartTime = strResponseGetActivityLogJSON.Remove(intEndIndex);
                                File.WriteAllText(timeStampFilePath, strstartTime);

                                // Leaves the page loop; the outer round then waits five minutes
                                // before requesting again from the saved time.
                                break;
                            }

                            else
                            {
                                // A body with neither ending ends the audit with false; unlike the
                                // other failures, no registry status is written here.
                                if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                                {
                                    string strFileFilePathErroneousJson = m_TempFolderPath + "\\DeleteFlag.txt";
                                    if (!File.Exists(strFileFilePathErroneousJson))
                                        File.AppendAllText(strFileFilePathErroneousJson, "Delete");
                                }
                                StopNotification(ComponentName);
                                return false;
                            }
                            // One-second gap between successive page requests within a round.
                            Thread.Sleep(1000);

                        }
                        while (true);
                    }
                    catch (Exception exx)
                    {
                        // Catches failures from connecting, parsing ports, pairing headers and
                        // writing files while paging; the full exception text goes into
                        // ErrorString.
                        ErrorString = exx.ToString();

                        string strCurrentTimeErroneousJsonError = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                        string strStatusAndReasonForDataCollectionFailureErroneousJsonError = "Data Collection failed on : " + strCurrentTimeErroneousJsonError + ".\n Reason : Exception encountered in Connector Section";

                        WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, strStatusAndReasonForDataCollectionFailureErroneousJsonError);
                        if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                        {
                            string strFileFilePathErroneousJsonError = m_TempFolderPath + "\\DeleteFlag.txt";
                            if (!File.Exists(strFileFilePathErroneousJsonError))
                                File.AppendAllText(strFileFilePathErroneousJsonError, "Delete");
                        }
                        StopNotification(ComponentName);
                        return false;
                    }

                    //Wait for 5 minutes before collecting new data
                    Thread.Sleep(300000);
                    // Reached only after the page loop breaks. StopAudit is noticed only at the
                    // loop test below, so stopping can take up to the full wait plus a round.
                    GC.Collect();

                } while (m_bContinueAudit);
            }

            catch (Exception ex)
            {
                // Handles exceptions from the timestamp file, the tag stripping and the registry
                // writes outside the page loop.
                ErrorString = ex.ToString();

                string strCurrentTimeNullExceptionEncountered = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                string strStatusAndReasonForDataCollectionFailureNullExceptionEncountered = "Data Collection failed on : " + strCurrentTimeNullExceptionEncountered + ".\n Reason : Exception encountered in Connector Section";

                WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, strStatusAndReasonForDataCollectionFailureNullExceptionEncountered);
                if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                {
                    string strFileFilePathNullExceptionEncountered = m_TempFolderPath + "\\DeleteFlag.txt";
                    if (!File.Exists(strFileFilePathNullExceptionEncountered))
                        File.AppendAllText(strFileFilePathNullExceptionEncountered, "Delete");
                }
                StopNotification(ComponentName);
                return false;
            }

          

            // Reached only after StopAudit. Deleting the timestamp makes the next start begin at
            // the current time rather than resume.
            File.Delete(timeStampFilePath);
            if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
            {
                string strFileFilePathDefault = m_TempFolderPath + "\\DeleteFlag.txt";
                if (!File.Exists(strFileFilePathDefault))
                    File.AppendAllText(strFileFilePathDefault, "Delete");
            }
            StopNotification(ComponentName);
            return true;
        }
        /// <summary>
        /// Returns immediately; the running StartAudit finishes its current round and wait before
        /// it sees the flag.
        /// </summary>
        public bool StopAudit()
        {
            m_bContinueAudit = false;
            return true;
        }

        #region Methods used for Demo

        /// <summary>
        /// One-shot collection of the window from 70 to 10 minutes before now into a new tick-named
        /// folder, following has_more paging. Each failure appends DeleteFlag.txt and returns an
        /// error text, except the tokenization and authentication checks. After a completed run the
        /// flag is written and "Success" is returned.
        /// </summary>
        public string CollectDelayedEvents(string authenticationString, string outFolderPath, string endPointString, string logPathString, string requestType, string headerKeyName, string headerkeyValue, string parameterKeyName, string parameterkeyValue)
        {
            string strStatus = "Success";
            // A separate folder per call; StartAudit's folder and page count are not used for the
            // folder.
            string strTempFolderPath = outFolderPath + "\\" + DateTime.Now.Ticks.ToString();
            //Create Delete Flag and Time File
            if (!Directory.Exists(strTempFolderPath))
                Directory.CreateDirectory(strTempFolderPath);
            string strDeleteFlagFile = strTempFolderPath + "\\DeleteFlag.txt";
            string strTimeFile = strTempFolderPath + "\\TimeFile.txt";

            DateTime nowUTC = DateTime.UtcNow;
            DateTime startTimeMinus1Hour = nowUTC.AddHours(-1);
            // If UtcNow is 12:00:00, start is 10:50:00 and end is 11:50:00; end_time comes from a
            // second UtcNow read, so the two can differ by the time between the reads.
            DateTime startTimeMinus70Min = startTimeMinus1Hour.AddMinutes(-10);
            string strStartTime = startTimeMinus70Min.ToString("yyyy-MM-ddTHH:mm:ssZ");

            DateTime endTime = DateTime.UtcNow;
            string strEndTime = endTime.AddMinutes(-10).ToString("yyyy-MM-ddTHH:mm:ssZ");

            // TimeFile.txt holds the start and end of the window on two lines, as computed before
            // any paging.
            File.AppendAllText(strTimeFile, strStartTime);
            File.AppendAllText(strTimeFile, "\r\n");
            File.AppendAllText(strTimeFile, strEndTime);
            
            try
            {
                //Check for network connection
                if (pingCloud(endPointString) != IPStatus.Success)
                {
                    // pingCloud tests a fixed host rather than endPointString, so this catches a
                    // missing network rather than an unreachable endpoint.
                    strStatus = "Error: Failed to ping Cloud";
                    File.AppendAllText(strDeleteFlagFile, "Delete");
                    return strStatus;
                }
                if (authenticationString == "")
                {
                    strStatus = "Error: Got Null Authentication String";
                    File.AppendAllText(strDeleteFlagFile, "Delete");
                    return strStatus;
                }
                // The credentials use the same UserID and Password tags as StartAudit.
                string[] delimiter = { "<UserID>", "</UserID>", "<Password>", "</Password>" };
                string[] token = authenticationString.Split(delimiter, StringSplitOptions.RemoveEmptyEntries);

                if (token.Length == 2)
                {
                    AccessKey = token[0];
                    Secretkey = token[1];
                }
                else
                {
                    // This failure sets ErrorString and returns without writing the delete flag.
                    ErrorString = "Please validate the information.";
                    return ErrorString;
                }

                if (endPointString == "")
                {
                    strStatus = "Error: Got Null EndPoint String";
                    File.AppendAllText(strDeleteFlagFile, "Delete");
                    return strStatus;
                }

                // The settings are stripped with the same fixed tag lengths as in StartAudit, so
                // the same missing-tag exceptions apply and reach the outer catch.
                string strEndPoint = endPointString.Substring(10, endPointString.IndexOf("</EndPoint>") - 10);

                if (logPathString == "")
                {
                    strStatus = "Error: Got Null LogPath String";
                    File.AppendAllText(strDeleteFlagFile, "Delete");
                    return strStatus;
                }
                string strLogPath = logPathString.Substring(9, logPathString.IndexOf("</LogPath>") - 9);

                if (requestType == "")
                {
                    strStatus = "Error: Got Null LogPath String";
                    File.AppendAllText(strDeleteFlagFile, "Delete");
                    return strStatus;
                }
                string strRequestType = requestType.Substring(13, requestType.IndexOf("</RequestType>") - 13);

                // The header and parameter arguments are replaced by their tag-stripped inner text
                // before splitting into name and value lists.
                headerKeyName = headerKeyName.Substring(16, headerKeyName.IndexOf("</HeaderNameInfo>") - 16);
                headerkeyValue = headerkeyValue.Substring(20, headerkeyValue.IndexOf("</HeaderKeyValueInfo>") - 20);

                delimiter = new string[] { "," };

                string[] arrstrRequiredKeyName = headerKeyName.Split(delimiter, StringSplitOptions.RemoveEmptyEntries);
                string[] arrstrKeyValue = headerkeyValue.Split(delimiter, StringSplitOptions.RemoveEmptyEntries);

                parameterKeyName = parameterKeyName.Substring(19, parameterKeyName.IndexOf("</ParameterNameInfo>") - 19);
                parameterkeyValue = parameterkeyValue.Substring(23, parameterkeyValue.IndexOf("</ParameterKeyValueInfo>") - 23);

                string[] arrstrRequiredParameterName = parameterKeyName.Split(delimiter, StringSplitOptions.RemoveEmptyEntries);
                string[] arrstrParameterValue = parameterkeyValue.Split(delimiter, StringSplitOptions.RemoveEmptyEntries);

                try
                {
                    // Page loop. It ends by break on has_more false or when no timestamp can be
                    // found, and by return on failure.
                    do
                    {
                        // Fresh Rest object per page, as in StartAudit.
                        Rest rest = new Chilkat.Rest();
                        //  UNLOCK THE COMPONENT. 
                        Chilkat.Global glob = new Chilkat.Global();
                        bool success = glob.UnlockBundle("CHILKAT_UNLOCK_CODE_PLACEHOLDER");
                        if (success != true)
                        {
                            strStatus = "Error: Chilkat Licensing Error";
                            File.AppendAllText(strDeleteFlagFile, "Delete");
                            return strStatus;
                        }

                        bool blnTLS = true;
                        int intPort = 443;
                        bool blnAutoReconnect = true;

                        // The port is handled as in StartAudit.
                        string strHost = strEndPoint;
                        string portText = strEndPoint.Substring(strEndPoint.IndexOf(":") + 1);
                        if (strEndPoint.Contains(":"))
                        {
                            string[] arrEndPoint = strEndPoint.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
                            if (arrEndPoint.Length == 2)
                            {
                                strHost = arrEndPoint[0];
                                if (arrEndPoint[1] == portText)
                                {
                                    intPort = Convert.ToInt32(arrEndPoint[1]);
                                }
                            }
                        }
                        success = rest.Connect(strHost, intPort, blnTLS, blnAutoReconnect);
                        if (success != true)
                        {
                            strStatus = "Error: Unable to Connect to API endpoint";
                            File.AppendAllText(strDeleteFlagFile, "Delete");
                            return strStatus;
                        }

                        // Configure AwsAuth's AccessKey and SecretKey
                        AuthAws awsAuth = new AuthAws();
                        awsAuth.AccessKey = AccessKey;
                        awsAuth.SecretKey = Secretkey;
                        awsAuth.ServiceName = "iam";

                        // Indicate to the ChilkatHttp object what auth method to use:
                        bool bAuthenticateSuccess = rest.SetAuthAws(awsAuth);
                        if (!bAuthenticateSuccess && !success)
                        {
                            ErrorString = "Please check the internet connection.";
                            return ErrorString;
                        }

                        /////////////////////emit json with limit and time parameter
                        ChilkatJson json = new ChilkatJson();
                        // Same body as StartAudit plus end_time, which bounds each request to the
                        // fixed window.
                        json.AppendInt("limit", nLimitRecords);
                        json.AddObjectAt(-1, "time");
                        ChilkatJson jsonTime = json.ObjectAt(json.Size - 1);
                        jsonTime.AddStringAt(-1, "start_time", strStartTime);
                        jsonTime.AddStringAt(-1, "end_time", strEndTime);
                        // Headers and query parameters are applied to each new Rest object with
                        // the same index pairing; a short value list throws into the inner catch.
                        for (int j = 0; j < arrstrRequiredKeyName.Length; j++)
                        {
                            rest.AddHeader(arrstrRequiredKeyName[j], arrstrKeyValue[j]);
                        }



                        for (int j = 0; j < arrstrRequiredParameterName.Length; j++)
                        {
                            rest.AddQueryParam(arrstrRequiredParameterName[j], arrstrParameterValue[j]);
                        }
                        //send request and get JSON response
                        var strResponseGetActivityLogJSON = rest.FullRequestString(strRequestType, strLogPath, json.Emit());


                        if (strResponseGetActivityLogJSON == null)
                        {
                            strStatus = "Error: Null JSON Output Encountered";
                            File.AppendAllText(strDeleteFlagFile, "Delete");
                            return strStatus;
                        }

                        // For a body starting with "Error", the caller receives the Rest object's
                        // LastErrorText rather than strStatus.
                        if (strResponseGetActivityLogJSON.StartsWith("Error"))
                        {
                            strStatus = "Error: Erroneous JSON Output Encountered";
                            File.AppendAllText(strDeleteFlagFile, "Delete");
                            return rest.LastErrorText;
                        }

                        int responseStatusCode = rest.ResponseStatusCode;

                        // Any 4xx or 5xx status fails the call.
                        if (responseStatusCode > 399)
                        {
                            strStatus = "Error: REST error response code encountered";
                            File.AppendAllText(strDeleteFlagFile, "Delete");
                            return strStatus;
                        }

                        if (!string.IsNullOrEmpty(strResponseGetActivityLogJSON))
                        {
                            //Attempt to Parse Output Received
                            var TempOut = new ChilkatJson();
                            TempOut.Load(strResponseGetActivityLogJSON);

                            //// set emitcompact = false for easy reading of final output.
                            TempOut.EmitCompact = false;

                            // Only pages whose events array has at least one element are saved;
                            // empty pages still take part in paging.
                            int size = TempOut.SizeOfArray("events");
                            if (size > 0)
                            {
                                ////Save JSON for Parser Reference
                                string strFileTxtPath = strTempFolderPath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".txt";
                                string strFileJSONPath = strTempFolderPath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".json";
                                //Write Data Into File
                                File.AppendAllText(strFileTxtPath, strResponseGetActivityLogJSON);
                                try
                                {
                                    if (!File.Exists(strFileJSONPath))
                                        File.Move(strFileTxtPath, strFileJSONPath);
                                }
                                catch (Exception)
                                { }
                            }
                        }

                        // Same exact-ending test and timestamp extraction as StartAudit. The new
                        // start is kept only in strStartTime, and no timestamp file is written.
                        if (strResponseGetActivityLogJSON.EndsWith(@"""has_more"": true}"))
                        {
                            int intIndex = strResponseGetActivityLogJSON.LastIndexOf(@"timestamp"":");

                            if (intIndex != -1)
                            {
                                // show string till the index
                                strResponseGetActivityLogJSON = strResponseGetActivityLogJSON.Remove(0, intIndex + 13);
                                int intEndIndex = strResponseGetActivityLogJSON.IndexOf(@""",");

                                if (intEndIndex != -1)
                                {
                                    // show string till the index
                                    strStartTime = strResponseGetActivityLogJSON.Remove(intEndIndex);
                                }
                                else
                                    break;
                            }
                            else
                                break;
                        }
                        else if (strResponseGetActivityLogJSON.EndsWith(@"""has_more"": false}"))
                        {
                            // No further pages in the window; the method continues to the final
                            // flag and "Success".
                            break;
                        }
                        else
                        {
                            // A body with neither has_more ending, including an empty body, fails
                            // the call.
                            strStatus = "Error: unwanted Format for JSON Output string encountered";
                            File.AppendAllText(strDeleteFlagFile, "Delete");
                            return strStatus;
                        }
                        Thread.Sleep(1000);

                    }
                    while (true);
                }
                catch (Exception exx)
                {
                    // Exceptions during paging return their full text as the status after flagging
                    // the folder.
                    strStatus = exx.ToString();
                    File.AppendAllText(strDeleteFlagFile, "Delete");
                    return strStatus;
                }
                // Reached only when the page loop breaks normally.
                GC.Collect();
            }
            catch (Exception ex)
            {
                strStatus = ex.ToString();
                File.AppendAllText(strDeleteFlagFile, "Delete");
                return strStatus;
            }
            // The folder is flagged on success as well as on each flagged failure.
            File.AppendAllText(strDeleteFlagFile, "Delete");
            return "Success";
          
        }

        /// <summary>
        /// Checks that the credentials can reach the endpoint with one signed request of limit 1.
        /// Unlike StartAudit, every argument is used as given, without tag stripping. It returns
        /// true only for a 200 status with a non-empty body that does not begin with an error
        /// marker; UserListjson receives the parsed or raw body even when validation then fails.
        /// </summary>
        public bool ValidateAuthentication(string endPointString, string authenticationString, string logPathString, string requestType, string headerKeyName, string headerkeyValue,string parameterKeyName, string parameterkeyValue, out string UserListjson)
        {
            bool blnValidationConnection = true;
            ErrorString = "Error: Unknown";
            UserListjson = "";
            //Write Log


            WriteErrorLog("Enter in ValidateAuthentication -> " + endPointString);

            // Only an empty authentication string is rejected here; other arguments are not
            // checked for emptiness.
            if (authenticationString == "")
            {
                ErrorString = "Please provide a valid input.";
                return false;
            }
            // Credentials use the same UserID and Password tags and the same two-piece rule as
            // StartAudit.
            string[] delimiter = { "<UserID>", "</UserID>", "<Password>", "</Password>" };
            string[] token = authenticationString.Split(delimiter, StringSplitOptions.RemoveEmptyEntries);

            if (token.Length == 2)
            {
                AccessKey = token[0];
                Secretkey = token[1];
            }
            else
            {
                ErrorString = "Please validate the information.";
                return false;
            }
            string[] delimiter1 = { "," };

            // The header and parameter lists are split directly on commas, so they are expected
            // without tags here.
            string[] arrstrRequiredKeyName = headerKeyName.Split(delimiter1, StringSplitOptions.RemoveEmptyEntries);
            string[] arrstrKeyValue = headerkeyValue.Split(delimiter1, StringSplitOptions.RemoveEmptyEntries);


            string[] arrstrRequiredParameterName = parameterKeyName.Split(delimiter1, StringSplitOptions.RemoveEmptyEntries);
            string[] arrstrParameterValue = parameterkeyValue.Split(delimiter1, StringSplitOptions.RemoveEmptyEntries);

            string strServiceName = "";
            string strRegion = "";
                        
                string strEndPointSubstring = endPointString;
                // A host with more than three dot-separated parts supplies the signing service and
                // region, so "logs.eu-west-1.example.com" gives service "logs" and region
                // "eu-west-1". Three or fewer parts leave both empty.
                string[] nEndPoint = strEndPointSubstring.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);
                if (nEndPoint.Length > 3)
                {
                    strServiceName = nEndPoint[0];
                    strRegion = nEndPoint[1];
                }

            //Connect to AWS using Chilkat
            Chilkat.Rest rest = new Chilkat.Rest();
            try
            {
                //  UNLOCK THE COMPONENT. 
                Chilkat.Global glob = new Chilkat.Global();
                // The same unlock step as in StartAudit; a false result returns false with a
                // license message.
                blnValidationConnection = glob.UnlockBundle("CHILKAT_UNLOCK_CODE_PLACEHOLDER");
                if (blnValidationConnection != true)
                {
                    ErrorString = "License failure, Please contact support@vendor.example.";
                    WriteErrorLog("Chilkat License Failed");
                    return blnValidationConnection;
                }

                bool blnTLS = true;
                int intPort = 443;

                // Port handling matches StartAudit but applies to the raw endpoint string, which
                // is overwritten with the host part when a port is split off.
                string portText = endPointString.Substring(endPointString.IndexOf(":") + 1);

                if (endPointString.Contains(":"))
                {
                    delimiter = new string[] { ":" };

                    string[] arrEndPoint = endPointString.Split(delimiter, StringSplitOptions.RemoveEmptyEntries);

                    if (arrEndPoint.Length == 2)
                    {
                        endPointString = arrEndPoint[0];
                        if (arrEndPoint[1] == portText)
                        {
                            intPort = Convert.ToInt32(arrEndPoint[1]);
                        }

                    }
                }

                bool blnAutoReconnect = true;
                // Connects over TLS; a failure returns false with a connection message.
                blnValidationConnection = rest.Connect(endPointString, intPort, blnTLS, blnAutoReconnect);
                if (blnValidationConnection != true)
                {
                    ErrorString = "Please check the internet connection/endpoint.";
                    WriteErrorLog("End Point is not connected : ");
                    return blnValidationConnection;
                }

                // Configure ChilkatAuth1's AccessKey and SecretKey
                AuthAws awsAuth = new AuthAws();
                awsAuth.AccessKey = AccessKey;
                awsAuth.SecretKey = Secretkey;
                // Unlike StartAudit, signing uses the service and region derived from the host
                // above.
                awsAuth.ServiceName = strServiceName;
                awsAuth.Region = strRegion;
                // Indicate to the ChilkatHttp object what auth method to use:
                bool bAuthenticateSuccess = rest.SetAuthAws(awsAuth);
                if (!bAuthenticateSuccess && !blnValidationConnection)
                {
                    ErrorString = "Please check the internet connection or Please check the endpoint.";
                    WriteErrorLog("Please check the internet connection or Please check the endpoint : ");
                    return blnValidationConnection;
                }

                ChilkatJson json = new ChilkatJson();
                // A single record keeps the validation request small.
                json.AppendInt("limit", 1);


                for (int j = 0; j < arrstrRequiredKeyName.Length; j++)
                {
                    rest.AddHeader(arrstrRequiredKeyName[j], arrstrKeyValue[j]);
                }



                for (int j = 0; j < arrstrRequiredParameterName.Length; j++)
                {
                    rest.AddQueryParam(arrstrRequiredParameterName[j], arrstrParameterValue[j]);
                }
                //send request and get JSON response
                var strResponseGetActivityLogJSON = rest.FullRequestString(requestType, logPathString, json.Emit());

                // Type3 decides whether the body has the expected structure; when it does,
                // UserListjson gets its parsed form, and otherwise the raw body.
                Type3 parser = new Type3();

                //call validation to Check json structure.

                if (parser.ValidateJSON(strResponseGetActivityLogJSON))
                {
                    UserListjson = parser.ParseJson(strResponseGetActivityLogJSON);
                }
                else
                {
                    UserListjson = strResponseGetActivityLogJSON;
                }

                int responseStatusCode = rest.ResponseStatusCode;
                WriteErrorLog("Response Status Code -> " + responseStatusCode.ToString());
                // Anything other than 200 fails, with ErrorString taken from Type3's mapping of
                // the status code.
                if (responseStatusCode != 200 )
                {
                    ErrorString = parser.ErrorCodeParse(responseStatusCode);
                    // Calling ToString on a null body throws here, and the catch below turns that
                    // into a false result.
                    WriteErrorLog("OutPut With Error  -> " + strResponseGetActivityLogJSON.ToString());
                    return false;
                }

                if (strResponseGetActivityLogJSON == null || strResponseGetActivityLogJSON == "")
                {
                    ErrorString = "Please provide a valid input.";
                    WriteErrorLog("OutPut is Null or Empty -> ");
                    return false;
                }
                // Bodies that start with "Error", an HTML doctype, or a line break are rejected as
                // invalid.
                if (strResponseGetActivityLogJSON.StartsWith("Error")
                    || strResponseGetActivityLogJSON.StartsWith("<!DOCTYPE")
                    || strResponseGetActivityLogJSON.StartsWith("\r")
                    || strResponseGetActivityLogJSON.StartsWith("\n"))
                {
                    ErrorString = "Please provide a valid input.";
                    WriteErrorLog("OutPut With Error  -> " + strResponseGetActivityLogJSON);
                    return false;
                }
                
                WriteErrorLog("OutPut -> " + strResponseGetActivityLogJSON);
            }
            catch (Exception ex)
            {
                ErrorString = "Please provide a valid input.";
                WriteErrorLog("Exception in Validation -> " + ex.Message);
                return false;
            }

            // Still true at this point, because a failed connect returned earlier.
            return blnValidationConnection;
        }

        /// <summary>
        /// Returns the body of a POST to /2/team/members/list, sent with a bearer token taken from
        /// inside the AuthenticationToken tag (21 characters skipped). The token is extracted
        /// before the try, so a missing closing tag throws to the caller. Any failed check returns
        /// an empty string.
        /// </summary>
        public string GetUsersDetail(string endPointString, string authenticationString)
        {
            //Fetching Authentication Token fromKeyValue for connecting to Dropbox
            string authToken = authenticationString.Substring(21, authenticationString.IndexOf("</AuthenticationToken>") - 21);

            //Shall have Domain user's list append to the list
            string UserListjson = "";

            //Check for network connection
            if (pingCloud(endPointString) == IPStatus.Success)
            {
                Chilkat.Rest rest = new Chilkat.Rest();

                try
                {
                    //  UNLOCK THE COMPONENT. 
                    Chilkat.Global glob = new Chilkat.Global();
                    if (glob.UnlockBundle("CHILKAT_UNLOCK_CODE_PLACEHOLDER"))
                    {
                        //Configure the parameters
                        bool blnSsl = true;
                        int nPort = 443;
                        bool blnAutoReconnect = true;

                        // endPointString is used as the host as given, on fixed port 443 with TLS;
                        // no port is split off here.
                        bool success = rest.Connect(endPointString, nPort, blnSsl, blnAutoReconnect);
                        if (success == true)
                        {
                            //  To provide all the headers to the REST object before calling one of the request methods,
                            ChilkatJson json = new ChilkatJson();
                            // The body is the emitted empty JSON object, sent as JSON.
                            rest.AddHeader("Content-Type", "application/json");

                            //  Send a bearer token in the Authorization header
                            rest.AddHeader("Authorization", "Bearer " + authToken);

                            // Send the POST.
                            string resp = rest.FullRequestString("POST", "/2/team/members/list", json.Emit());

                            int respStatusCode = rest.ResponseStatusCode;

                            // A body is accepted only when it exists, does not start with "Error"
                            // and came with status 200; otherwise the empty string from above is
                            // returned.
                            if ((resp != null) && (!resp.StartsWith("Error")) && respStatusCode == 200)
                            {
                                UserListjson = resp;
                            }
                        }
                    }

                }
                catch (Exception)
                {
                    // Exceptions during the request also yield an empty string, the same result as
                    // a failed check.
                    return "";
                }
            }

            return UserListjson;

        }

        /// <summary>
        /// Reachability test used by CollectDelayedEvents and GetUsersDetail. The parameter is not
        /// read; the ping goes to the fixed host name in the code.
        /// </summary>
        public IPStatus pingCloud(string strEndPointName)
        {

            try
            {
            

                Ping pingSender = new Ping();
                string strHostEndPointName = "google.com";
                // A 32-byte zero payload with a 3000 ms timeout per attempt.
                byte[] buffer = new byte[32];
                int intTimeout = 3000;
                PingOptions pingOptions = new PingOptions();

                PingReply reply = pingSender.Send(strHostEndPointName, intTimeout, buffer, pingOptions);

                // Up to three attempts, repeated only on TimedOut; any other status ends the
                // retries, and the last reply's status is returned.
                if (reply.Status == IPStatus.TimedOut)
                {
                    reply = pingSender.Send(strHostEndPointName, intTimeout, buffer, pingOptions);
                    if (reply.Status == IPStatus.TimedOut)
                    {
                        reply = pingSender.Send(strHostEndPointName, intTimeout, buffer, pingOptions);
                    }
                }
                return reply.Status;
            }
            catch (Exception)
            {
                // Exceptions such as an unresolvable host name are reported as BadDestination so
                // callers only have to compare statuses.
                return IPStatus.BadDestination;
            }

        }

        /// <summary>
        /// Writes one string value at
        /// HKEY_LOCAL_MACHINE\SOFTWARE\[Wow6432Node\]&lt;suite&gt;\&lt;suite&gt;\ActLogs\&lt;component&gt;\&lt;type&gt;\&lt;node&gt;.
        /// Each level is created if missing and then reopened for writing. It needs write access to
        /// HKEY_LOCAL_MACHINE, otherwise the registry calls throw. It returns true whenever it does
        /// not throw.
        /// </summary>
        public bool WriteStatusintoRegistry(string strComponentName, string strComponentType, string strNode, string strKeyName, string strKeyValue)
        {
            if (Environment.Is64BitOperatingSystem == true)
            {
                // On a 64-bit OS the tree is placed under Wow6432Node explicitly; otherwise it
                // goes directly under Software.
                RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node", true);
                rk.CreateSubKey("SysazoAuditor Suite");
                rk = rk.OpenSubKey("SysazoAuditor Suite", true);
                rk.CreateSubKey("SysazoAuditor Suite");
                rk = rk.OpenSubKey("SysazoAuditor Suite", true);
                rk.CreateSubKey("ActLogs");
                rk = rk.OpenSubKey("ActLogs", true);
                rk.CreateSubKey(strComponentName);
                rk = rk.OpenSubKey(strComponentName, true);
                rk.CreateSubKey(strComponentType);
                rk = rk.OpenSubKey(strComponentType, true);
                rk.CreateSubKey(strNode);
                rk = rk.OpenSubKey(strNode, true);
                // An existing value with the same name is replaced, so each node holds only the
                // latest status per key.
                rk.SetValue(strKeyName, strKeyValue);
            }
            else
            {
                RegistryKey rk = Registry.LocalMachine.OpenSubKey("Software", true);
                rk.CreateSubKey("SysazoAuditor Suite");
                rk = rk.OpenSubKey("SysazoAuditor Suite", true);
                rk.CreateSubKey("SysazoAuditor Suite");
                rk = rk.OpenSubKey("SysazoAuditor Suite", true);
                rk.CreateSubKey("ActLogs");
                rk = rk.OpenSubKey("ActLogs", true);
                rk.CreateSubKey(strComponentName);
                rk = rk.OpenSubKey(strComponentName, true);
                rk.CreateSubKey(strComponentType);
                rk = rk.OpenSubKey(strComponentType, true);
                rk.CreateSubKey(strNode);
                rk = rk.OpenSubKey(strNode, true);
                rk.SetValue(strKeyName, strKeyValue);
            }
            return true;
        }


        /// <summary>
        /// This method returns the node information if the json use is having any node other than array in json structure.
        /// </summary>
        /// <param name="jsonStr"></param>
        /// <returns></returns>
        public List<string> GetNodeInformation(string jsonStr)
        {
            List<string> objFields = new List<string>();

            // Every ".tag" in the text is renamed to "dotTag" before parsing, including
            // occurrences inside values.
            jsonStr = jsonStr.Replace(".tag", "dotTag");

            JObject jobject = null;
            try
            {
                // An object root parses here; any other input leaves jobject null and goes to the
                // array attempt.
                jobject = JObject.Parse(jsonStr);
            }
            catch (Exception)
            {
                
            }

            if (jobject == null)
            {
                try
                {
                    dynamic jsonresult = JsonConvert.DeserializeObject(jsonStr);
                    // A top-level array is wrapped as {"Array": [...]} so GetFieldNames receives
                    // an object; when this also fails, the text is passed on unchanged.
                    JArray arr = JArray.Parse(jsonStr);
                    jsonStr = JsonConvert.SerializeObject(new { Array = arr });
                }
                catch (Exception)
                {
                                        
                }
            }

            // The list returned by GetFieldNames is not used; the result is the shared ObjNames,
            // which includes names from earlier calls.
            objFields = GetFieldNames(jsonStr, "", true);

            return ObjNames;
        }
                
        
        /// <summary>
        /// This method returns the list of field name passed in json.
        /// </summary>
        /// <param name="jsonStr"></param>
        /// <returns></returns>
        #region 3rd September
        public List<string> GetFieldNames(string jsonStr, string strParentField, bool bIfParent)
        {
            List<string> objFields = new List<string>();
            try
            {
                // For an object root the descent below starts at the first property's value. With
                // {"data":{"id":1,"user":{"meta":{"name":"x"}}}}, "id" is recorded, then the user
                // object is re-parsed with bIfParent false and an empty parent; there the descent
                // reaches {"name":"x"} and records "name". ObjNames gains "id" and "name".
                dynamic jsonresult = JsonConvert.DeserializeObject(jsonStr);
                // Root on a parsed token is the token itself, so the descent starts at the top of
                // the document.
                dynamic tempJson = jsonresult.Root;
                // Fetching the first element of array
                if (tempJson == null)
                    tempJson = jsonresult.First ?? jsonresult;

                jsonresult = tempJson;
                if (tempJson != null)
                {
                    bool blnNextLevel = true;

                    // Steps through First until an object, value or array is reached. A JProperty
                    // is passed over this way, so an object root lands on its first property's
                    // value and an array root on its first element.
                    while (blnNextLevel == true)
                    {
                        tempJson = tempJson.First ?? tempJson;

                        if (tempJson.GetType() == typeof(JObject) || tempJson.GetType() == typeof(JValue) || tempJson.GetType() == typeof(JArray) || tempJson == null)
                        {
                            blnNextLevel = false;
                        }
                    }

                    // Only an object at the end of the descent yields names; an array there adds
                    // nothing.
                    if (tempJson.GetType() == typeof(JObject))
                    {
                        JObject ncmlJson = JObject.FromObject(tempJson);
                        var properties = ncmlJson.Properties();
                        foreach (JProperty property in properties)
                        {
                            // Nested objects and arrays are handled by recursion on their text.
                            // The recursive return values are dropped, so nested names reach the
                            // caller only through ObjNames.
                            if (property.Value.GetType() == typeof(JObject) || property.Value.GetType() == typeof(JArray))
                            {
                                if (bIfParent == true)
                                {
                                    // At the top level the parent path is reset to empty, so
                                    // first-level container names do not prefix the nested names.
                                    GetFieldNames(property.Value.ToString(), "", false);
                                }
                                else
                                {
                                    if (strParentField == "")
                                    {
                                        GetFieldNames(property.Value.ToString(), strParentField + property.Name, false);
                                    }
                                    else
                                    {
                                        // Below the top level, names are joined with "/", such as
                                        // "a/b"; UpdateMappingXMLFile later splits such paths into
                                        // separate Name elements.
                                        GetFieldNames(property.Value.ToString(), strParentField + "/" + property.Name, false);

                                    }
                                }
                            }
                            else
                            {
                                // Scalar properties are returned for this level and also added to
                                // ObjNames with their parent path.
                                objFields.Add(property.Name);
                                if (strParentField == "")
                                {
                                    ObjNames.Add(strParentField + property.Name);
                                }
                                else
                                {
                                    ObjNames.Add(strParentField + "/" + property.Name);
                                }
                            }
                        }
                    }
                    else if (tempJson.GetType() == typeof(JValue))
                    {
                        // A bare value at the end of the descent contributes one empty entry to
                        // the returned list and nothing to ObjNames.
                        objFields.Add(String.Empty);
                    }

                }
            }
            catch (Exception)
            {
                // Parse or binding failures leave the list as built so far and set ErrorString.
                ErrorString = "Unable to get field name from the Output";
            }

            return objFields;
        }

        #endregion

        /// <summary>
        /// Reads eight comma-separated field lists from CustomMapping.txt in filePath, then
        /// rewrites ParserMetaData\Mapping.xml. Each of the eight sections is emptied and refilled
        /// with one FieldSource per field, holding one Name per "/"-separated segment, and the file
        /// is saved in place.
        /// </summary>
        public void UpdateMappingXMLFile(string filePath)
        {
            List<string> lstWho = new List<string>();
            List<string> lstWhen = new List<string>();
            List<string> lstWhat = new List<string>();
            List<string> lstWhere = new List<string>();
            List<string> lstFrom = new List<string>();
            List<string> lstOperation = new List<string>();
            List<string> lstObjectName = new List<string>();
            List<string> lstObjectType = new List<string>();

            // The text file is expected to hold one tagged list per line, such as
            // "<Who>actor/email,user</Who>".
            string path = filePath + @"\CustomMapping.txt";

            //Filling the list with required fields
            using (StreamReader reader = new StreamReader(path))
            {
                // Reads to the end of the file; a missing file throws to the caller.
                while (reader.Peek() >= 0)
                {
                    string line = reader.ReadLine();
                    line = line.Trim();
                    line = line.Replace('\0', ' ');
                    // NUL characters become spaces and every space is then removed, so "a, b" and
                    // "a,b" give the same fields.
                    line = line.Replace(" ", "");
                    // All eight tag tests run on the same, progressively edited line. With two
                    // tags on one line, "<Who>a</Who><When>b</When>" puts "a<When>b</When>" into
                    // lstWho and "ab" into lstWhen.
                    if (line.Contains("<Who>"))
                    {
                        line = line.Replace("<Who>", "");
                        line = line.Replace("</Who>", "");
                        string[] arrlstWho = line.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < arrlstWho.Length; i++)
                        {
                            lstWho.Add(arrlstWho[i]);
                        }
                    }
                    if (line.Contains("<When>"))
                    {
                        line = line.Replace("<When>", "");
                        line = line.Replace("</When>", "");
                        string[] arrlstWhen = line.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < arrlstWhen.Length; i++)
                        {
                            lstWhen.Add(arrlstWhen[i]);
                        }
                    }
                    if (line.Contains("<What>"))
                    {
                        line = line.Replace("<What>", "");
                        line = line.Replace("</What>", "");
                        string[] arrlstWhat = line.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < arrlstWhat.Length; i++)
                        {
                            lstWhat.Add(arrlstWhat[i]);
                        }
                    }
                    if (line.Contains("<Where>"))
                    {
                        line = line.Replace("<Where>", "");
                        line = line.Replace("</Where>", "");
                        string[] arrlstWhere = line.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < arrlstWhere.Length; i++)
                        {
                            lstWhere.Add(arrlstWhere[i]);
                        }

                    }
                    if (line.Contains("<From>"))
                    {
                        line = line.Replace("<From>", "");
                        line = line.Replace("</From>", "");
                        string[] arrlstFrom = line.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < arrlstFrom.Length; i++)
                        {
                            lstFrom.Add(arrlstFrom[i]);
                        }
                    }
                    if (line.Contains("<Operation>"))
                    {
                        line = line.Replace("<Operation>", "");
                        line = line.Replace("</Operation>", "");
                        string[] arrlstOperation = line.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < arrlstOperation.Length; i++)
                        {
                            lstOperation.Add(arrlstOperation[i]);
                        }
                    }
                    if (line.Contains("<ObjectName>"))
                    {
                        line = line.Replace("<ObjectName>", "");
                        line = line.Replace("</ObjectName>", "");
                        string[] arrlstObjectName = line.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < arrlstObjectName.Length; i++)
                        {
                            lstObjectName.Add(arrlstObjectName[i]);
                        }
                    }
                    if (line.Contains("<ObjectType>"))
                    {
                        line = line.Replace("<ObjectType>", "");
                        line = line.Replace("</ObjectType>", "");
                        string[] arrlstObjectType = line.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < arrlstObjectType.Length; i++)
                        {
                            lstObjectType.Add(arrlstObjectType[i]);
                        }
                    }
                }
            }

            XmlDocument doc = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by Mapping.xml are not
            // fetched while loading.
            doc.XmlResolver = null;
            filePath = filePath + "\\ParserMetaData\\";

            string xmlPath = filePath + "Mapping.xml";
            doc.Load(xmlPath);

            // Removing all the childrens under the fields name.
            XmlNodeList WhoNodes = doc.GetElementsByTagName("Who");
            XmlNodeList WhenNodes = doc.GetElementsByTagName("When");
            XmlNodeList WhatNodes = doc.GetElementsByTagName("What");
            XmlNodeList WhereNodes = doc.GetElementsByTagName("Where");
            XmlNodeList OperationNodes = doc.GetElementsByTagName("Operation");
            XmlNodeList FromNodes = doc.GetElementsByTagName("From");
            XmlNodeList ObjNameNodes = doc.GetElementsByTagName("ObjectName");
            XmlNodeList ObjTypeNodes = doc.GetElementsByTagName("ObjectType");
            // GetElementsByTagName matches anywhere in the document, and RemoveAll clears children
            // and attributes, so every element with these names is emptied, not only those under
            // FieldsMapping.
            foreach (XmlNode wwNode in WhoNodes)
            {
                wwNode.RemoveAll();
            }
            foreach (XmlNode wwNode in WhenNodes)
            {
                wwNode.RemoveAll();
            }
            foreach (XmlNode wwNode in WhatNodes)
            {
                wwNode.RemoveAll();
            }
            foreach (XmlNode wwNode in WhereNodes)
            {
                wwNode.RemoveAll();
            }
            foreach (XmlNode wwNode in OperationNodes)
            {
                wwNode.RemoveAll();
            }
            foreach (XmlNode wwNode in FromNodes)
            {
                wwNode.RemoveAll();
            }
            foreach (XmlNode wwNode in ObjNameNodes)
            {
                wwNode.RemoveAll();
            }
            foreach (XmlNode wwNode in ObjTypeNodes)
            {
                wwNode.RemoveAll();
            }

            //Write the required field name again
            XmlElement singleNode = (XmlElement)doc.SelectSingleNode("FieldsMapping/Who");
            // FieldsMapping must be the root element for these paths to match; a missing Who
            // section adds no container.
            if (singleNode != null)
            {
                XmlElement FieldsSourceElementAtTheBeginOFWho = doc.CreateElement("FieldsSource");
                FieldsSourceElementAtTheBeginOFWho.InnerText = "";
                singleNode.AppendChild(FieldsSourceElementAtTheBeginOFWho);
            }

            // After the clearing above, the FieldsSource just appended is the only one under Who,
            // so this lookup returns it.
            XmlElement node = (XmlElement)doc.SelectSingleNode("FieldsMapping/Who/FieldsSource");
            if (node != null)
            {
                XmlElement FieldsSourceElementFirstBegin = doc.CreateElement("FieldsSource");
                FieldsSourceElementFirstBegin.InnerText = "";
            }

            // "actor/email" becomes
            // <FieldSource><Name>actor</Name><Name>email</Name></FieldSource>, and "user" becomes
            // a FieldSource with one Name.
            for (int i = 0; i < lstWho.Count; i++)
            {
                XmlElement FieldSourceElement = doc.CreateElement("FieldSource");
                FieldSourceElement.InnerText = "";

                // When Mapping.xml has no Who section and lstWho is not empty, node is null here
                // and AppendChild throws, so the file is not saved.
                node.AppendChild(FieldSourceElement);

                string strFieldName = lstWho[i];
                if (strFieldName.Contains("/"))
                {
                    string[] arrStrFieldName = strFieldName.Split(new[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                    for (int j = 0; j < arrStrFieldName.Length; j++)
                    {
                        XmlElement nameElement = doc.CreateElement("Name");
                        nameElement.InnerText = arrStrFieldName[j];
                        FieldSourceElement.AppendChild(nameElement);
                    }
                }
                else
                {
                    XmlElement nameElement = doc.CreateElement("Name");
                    nameElement.InnerText = strFieldName;
                    FieldSourceElement.AppendChild(nameElement);
                }
            }

            // When, What, Where and Operation follow the same steps as Who, including the need for
            // their sections to exist when their lists are non-empty.
            singleNode = (XmlElement)doc.SelectSingleNode("FieldsMapping/When");
            if (singleNode != null)
            {
                XmlElement FieldsSourceElementAtTheBeginOFWhen = doc.CreateElement("FieldsSource");
                FieldsSourceElementAtTheBeginOFWhen.InnerText = "";
                singleNode.AppendChild(FieldsSourceElementAtTheBeginOFWhen);
            }

            node = (XmlElement)doc.SelectSingleNode("FieldsMapping/When/FieldsSource");
            if (node != null)
            {
                XmlElement FieldsSourceElementFirstBegin = doc.CreateElement("FieldsSource");
                FieldsSourceElementFirstBegin.InnerText = "";
            }

            for (int i = 0; i < lstWhen.Count; i++)
            {
                XmlElement FieldSourceElement = doc.CreateElement("FieldSource");
                FieldSourceElement.InnerText = "";

                node.AppendChild(FieldSourceElement);

                string strFieldName = lstWhen[i];
                if (strFieldName.Contains("/"))
                {
                    string[] arrStrFieldName = strFieldName.Split(new[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                    for (int j = 0; j < arrStrFieldName.Length; j++)
                    {
                        XmlElement nameElement = doc.CreateElement("Name");
                        nameElement.InnerText = arrStrFieldName[j];
                        FieldSourceElement.AppendChild(nameElement);
                    }
                }
                else
                {
                    XmlElement nameElement = doc.CreateElement("Name");
                    nameElement.InnerText = strFieldName;
                    FieldSourceElement.AppendChild(nameElement);
                }
            }

            singleNode = (XmlElement)doc.SelectSingleNode("FieldsMapping/What");
            if (singleNode != null)
            {
                XmlElement FieldsSourceElementAtTheBeginOFWhat = doc.CreateElement("FieldsSource");
                FieldsSourceElementAtTheBeginOFWhat.InnerText = "";
                singleNode.AppendChild(FieldsSourceElementAtTheBeginOFWhat);
            }

            node = (XmlElement)doc.SelectSingleNode("FieldsMapping/What/FieldsSource");
            if (node != null)
            {
                XmlElement FieldsSourceElementFirstBegin = doc.CreateElement("FieldsSource");
                FieldsSourceElementFirstBegin.InnerText = "";
            }

            for (int i = 0; i < lstWhat.Count; i++)
            {
                XmlElement FieldSourceElement = doc.CreateElement("FieldSource");
                FieldSourceElement.InnerText = "";

                node.AppendChild(FieldSourceElement);

                string strFieldName = lstWhat[i];
                if (strFieldName.Contains("/"))
                {
                    string[] arrStrFieldName = strFieldName.Split(new[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                    for (int j = 0; j < arrStrFieldName.Length; j++)
                    {
                        XmlElement nameElement = doc.CreateElement("Name");
                        nameElement.InnerText = arrStrFieldName[j];
                        FieldSourceElement.AppendChild(nameElement);
                    }
                }
                else
                {
                    XmlElement nameElement = doc.CreateElement("Name");
                    nameElement.InnerText = strFieldName;
                    FieldSourceElement.AppendChild(nameElement);
                }
            }

            singleNode = (XmlElement)doc.SelectSingleNode("FieldsMapping/Where");
            if (singleNode != null)
            {
                XmlElement FieldsSourceElementAtTheBeginOFWhere = doc.CreateElement("FieldsSource");
                FieldsSourceElementAtTheBeginOFWhere.InnerText = "";
                singleNode.AppendChild(FieldsSourceElementAtTheBeginOFWhere);
            }

            node = (XmlElement)doc.SelectSingleNode("FieldsMapping/Where/FieldsSource");
            if (node != null)
            {
                XmlElement FieldsSourceElementFirstBegin = doc.CreateElement("FieldsSource");
                FieldsSourceElementFirstBegin.InnerText = "";
            }

            for (int i = 0; i < lstWhere.Count; i++)
            {
                XmlElement FieldSourceElement = doc.CreateElement("FieldSource");
                FieldSourceElement.InnerText = "";

                node.AppendChild(FieldSourceElement);

                string strFieldName = lstWhere[i];
                if (strFieldName.Contains("/"))
                {
                    string[] arrStrFieldName = strFieldName.Split(new[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                    for (int j = 0; j < arrStrFieldName.Length; j++)
                    {
                        XmlElement nameElement = doc.CreateElement("Name");
                        nameElement.InnerText = arrStrFieldName[j];
                        FieldSourceElement.AppendChild(nameElement);
                    }
                }
                else
                {
                    XmlElement nameElement = doc.CreateElement("Name");
                    nameElement.InnerText = strFieldName;
                    FieldSourceElement.AppendChild(nameElement);
                }
            }

            singleNode = (XmlElement)doc.SelectSingleNode("FieldsMapping/Operation");
            if (singleNode != null)
            {
                XmlElement FieldsSourceElementAtTheBeginOFOperation = doc.CreateElement("FieldsSource");
                FieldsSourceElementAtTheBeginOFOperation.InnerText = "";
                singleNode.AppendChild(FieldsSourceElementAtTheBeginOFOperation);
            }

            node = (XmlElement)doc.SelectSingleNode("FieldsMapping/Operation/FieldsSource");
            if (node != null)
            {
                XmlElement FieldsSourceElementFirstBegin = doc.CreateElement("FieldsSource");
                FieldsSourceElementFirstBegin.InnerText = "";
            }

            for (int i = 0; i < lstOperation.Count; i++)
            {
                XmlElement FieldSourceElement = doc.CreateElement("FieldSource");
                FieldSourceElement.InnerText = "";

                node.AppendChild(FieldSourceElement);

                string strFieldName = lstOperation[i];
                if (strFieldName.Contains("/"))
                {
                    string[] arrStrFieldName = strFieldName.Split(new[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                    for (int j = 0; j < arrStrFieldName.Length; j++)
                    {
                        XmlElement nameElement = doc.CreateElement("Name");
                        nameElement.InnerText = arrStrFieldName[j];
                        FieldSourceElement.AppendChild(nameElement);
                    }
                }
                else
                {
                    XmlElement nameElement = doc.CreateElement("Name");
                    nameElement.InnerText = strFieldName;
                    FieldSourceElement.AppendChild(nameElement);
                }
            }

            // From, ObjectName and ObjectType are appended under the root when missing. The lookup
            // that follows returns the first element of that name, which is the old emptied one
            // when it already existed.
            singleNode = (XmlElement)doc.SelectSingleNode("FieldsMapping");
            if (singleNode != null && doc.SelectSingleNode("FieldsMapping/From") == null)
            {
                XmlElement FromEle = doc.CreateElement("From");
                FromEle.InnerText = "";
                singleNode.AppendChild(FromEle);
            }
            // With an existing From section, its emptied element receives the new container;
            // otherwise the element just appended does.
            singleNode = (XmlElement)doc.SelectSingleNode("FieldsMapping/From");
            if (singleNode != null)
            {
                XmlElement FieldsSourceElementAtTheBeginOFFrom = doc.CreateElement("FieldsSource");
                FieldsSourceElementAtTheBeginOFFrom.InnerText = "";
                singleNode.AppendChild(FieldsSourceElementAtTheBeginOFFrom);
            }

            node = (XmlElement)doc.SelectSingleNode("FieldsMapping/From/FieldsSource");
            if (node != null)
            {
                XmlElement FieldsSourceElementFirstBegin = doc.CreateElement("FieldsSource");
                FieldsSourceElementFirstBegin.InnerText = "";
            }

            for (int i = 0; i < lstFrom.Count; i++)
            {
                XmlElement FieldSourceElement = doc.CreateElement("FieldSource");
                FieldSourceElement.InnerText = "";

                node.AppendChild(FieldSourceElement);

                string strFieldName = lstFrom[i];
                if (strFieldName.Contains("/"))
                {
                    string[] arrStrFieldName = strFieldName.Split(new[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                    for (int j = 0; j < arrStrFieldName.Length; j++)
                    {
                        XmlElement nameElement = doc.CreateElement("Name");
                        nameElement.InnerText = arrStrFieldName[j];
                        FieldSourceElement.AppendChild(nameElement);
                    }
                }
                else
                {
                    XmlElement nameElement = doc.CreateElement("Name");
                    nameElement.InnerText = strFieldName;
                    FieldSourceElement.AppendChild(nameElement);
                }
            }

            singleNode = (XmlElement)doc.SelectSingleNode("FieldsMapping");
            if (singleNode != null && doc.SelectSingleNode("FieldsMapping/ObjectName") == null)
            {
                XmlElement FromEle = doc.CreateElement("ObjectName");
                FromEle.InnerText = "";
                singleNode.AppendChild(FromEle);
            }

            singleNode = (XmlElement)doc.SelectSingleNode("FieldsMapping/ObjectName");
            if (singleNode != null)
            {
                XmlElement FieldsSourceElementAtTheBeginOFFrom = doc.CreateElement("FieldsSource");
                FieldsSourceElementAtTheBeginOFFrom.InnerText = "";
                singleNode.AppendChild(FieldsSourceElementAtTheBeginOFFrom);
            }

            node = (XmlElement)doc.SelectSingleNode("FieldsMapping/ObjectName/FieldsSource");
            if (node != null)
            {
                XmlElement FieldsSourceElementFirstBegin = doc.CreateElement("FieldsSource");
                FieldsSourceElementFirstBegin.InnerText = "";
            }

            for (int i = 0; i < lstObjectName.Count; i++)
            {
                XmlElement FieldSourceElement = doc.CreateElement("FieldSource");
                FieldSourceElement.InnerText = "";

                node.AppendChild(FieldSourceElement);

                string strFieldName = lstObjectName[i];
                if (strFieldName.Contains("/"))
                {
                    string[] arrStrFieldName = strFieldName.Split(new[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                    for (int j = 0; j < arrStrFieldName.Length; j++)
                    {
                        XmlElement nameElement = doc.CreateElement("Name");
                        nameElement.InnerText = arrStrFieldName[j];
                        FieldSourceElement.AppendChild(nameElement);
                    }
                }
                else
                {
                    XmlElement nameElement = doc.CreateElement("Name");
                    nameElement.InnerText = strFieldName;
                    FieldSourceElement.AppendChild(nameElement);
                }
            }

            // ObjectType follows the same create-if-missing steps as From and ObjectName.
            singleNode = (XmlElement)doc.SelectSingleNode("FieldsMapping");
            if (singleNode != null && doc.SelectSingleNode("FieldsMapping/ObjectType") == null)
            {
                XmlElement FromEle = doc.CreateElement("ObjectType");
                FromEle.InnerText = "";
                singleNode.AppendChild(FromEle);
            }

            singleNode = (XmlElement)doc.SelectSingleNode("FieldsMapping/ObjectType");
            if (singleNode != null)
            {
                XmlElement FieldsSourceElementAtTheBeginOFFrom = doc.CreateElement("FieldsSource");
                FieldsSourceElementAtTheBeginOFFrom.InnerText = "";
                singleNode.AppendChild(FieldsSourceElementAtTheBeginOFFrom);
            }

            node = (XmlElement)doc.SelectSingleNode("FieldsMapping/ObjectType/FieldsSource");
            if (node != null)
            {
                XmlElement FieldsSourceElementFirstBegin = doc.CreateElement("FieldsSource");
                FieldsSourceElementFirstBegin.InnerText = "";
            }

            for (int i = 0; i < lstObjectType.Count; i++)
            {
                XmlElement FieldSourceElement = doc.CreateElement("FieldSource");
                FieldSourceElement.InnerText = "";

                node.AppendChild(FieldSourceElement);

                string strFieldName = lstObjectType[i];
                if (strFieldName.Contains("/"))
                {
                    string[] arrStrFieldName = strFieldName.Split(new[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                    for (int j = 0; j < arrStrFieldName.Length; j++)
                    {
                        XmlElement nameElement = doc.CreateElement("Name");
                        nameElement.InnerText = arrStrFieldName[j];
                        FieldSourceElement.AppendChild(nameElement);
                    }
                }
                else
                {
                    XmlElement nameElement = doc.CreateElement("Name");
                    nameElement.InnerText = strFieldName;
                    FieldSourceElement.AppendChild(nameElement);
                }
            }
            //Save the settings at the end.
            doc.Save(xmlPath);
        }
        #endregion

        /// <summary>
        /// ObjNames must exist before GetFieldNames appends to it, so it is created here.
        /// </summary>
        public Type1()
        {
            ObjNames = new List<string>();
        }

        /// <summary>
        /// Appends a line with the local time and four spaces before the message to UALogs\Log.txt
        /// beside the executing assembly. Every exception is swallowed, so logging cannot fail the
        /// caller.
        /// </summary>
        internal static void WriteErrorLog(string Errors)
        {
            try
            {
                if (string.IsNullOrEmpty(m_LogPath))
                {
                    // Resolved once; later calls from any instance reuse the same folder.
                    m_LogPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                }

                string LogPath = m_LogPath +"\\UALogs";
                if (!Directory.Exists(LogPath))
                {
                    Directory.CreateDirectory(LogPath);
                }
                // The new line is written first, so the size check below can delete the file that
                // was just written to.
                File.AppendAllText(LogPath + "\\Log.txt", DateTime.Now.ToString() + "    " + Errors + Environment.NewLine);


             
                //Delete log files larger than 1 MB
                IEnumerable<string> files  = Directory.EnumerateFiles(LogPath, "*.txt");

                // Any .txt file in the log folder over 1 MB is deleted, including Log.txt itself,
                // which then starts empty on the next call.
                foreach (var file in files)
                {
                    if (File.Exists(file))
                    {
                        if (GetFileSizeInMB(file) > 1)
                        {
                            File.Delete(file);
                        }
                    }
                }

            }
            catch
            {
            }
        }
        /// <summary>
        /// Returns the file size in megabytes, or 0 when the file cannot be read.
        /// </summary>
        internal static double GetFileSizeInMB(string str_FilePath)
        {
            double doubDirInMb = 00;

            try
            {
                // The size is divided by 1024 twice in float arithmetic: 1,572,864 bytes gives
                // 1.5, and exactly 1,048,576 bytes gives 1.0, which the caller's "greater than 1"
                // test keeps.
                FileInfo FI = new FileInfo(str_FilePath);
                //Getting Actual file size
                long dirSize = FI.Length;
                //Converting into MB, to check in which state it is.
                doubDirInMb = dirSize / 1024f / 1024;
            }
            catch (Exception)
            {
            }
            return doubDirInMb;
        }
    }

}
