/*
 * Polls an HTTP event API page by page and writes each JSON response as a numbered file into batch
 * folders under an output folder. It reports progress and failures as registry values under
 * HKEY_LOCAL_MACHINE. StartAudit runs the long-lived loop: it resumes from a start time kept in
 * ConnectorTimeStamp.txt beside the output folder, moves that time forward from each page's last
 * timestamp, and waits five minutes between rounds until StopAudit clears the continue flag.
 * CollectDelayedEvents makes a single pass over a fixed one-hour window, and
 * ValidateAuthentication and GetUsersDetail test a configuration with one request. The other
 * methods log to a size-capped text file, ping for connectivity, list field paths from sample
 * JSON, and rewrite Mapping.xml from CustomMapping.txt.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using Chilkat;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Xml;

namespace Clouds
{
    /// <summary>
    /// One instance holds the configuration strings set through its properties. It also holds the
    /// paging state that StartAudit carries across pages and rounds: the batch folder, the file
    /// counter and the start time.
    /// </summary>
    public class Http : ConnectorInterfaces.IConnector
    {
        /// <summary>
        /// Page size sent as the limit field of every request body built by StartAudit and
        /// CollectDelayedEvents.
        /// </summary>
        public const int nLimitRecords = 1000;
        /// <summary>
        /// Files per batch folder. When m_iJSONFileCount reaches this value, the folder gets
        /// DeleteFlag.txt and the next page opens a new folder.
        /// </summary>
        public const int nLimitFiles = 1000;
        /// <summary>
        /// Static, so every instance shares it. WriteErrorLog fills it with the executing
        /// assembly's folder on first use.
        /// </summary>
        static string m_LogPath = "";

        /// <summary>
        /// StartAudit expects the token wrapped as
        /// &lt;AuthenticationToken&gt;...&lt;/AuthenticationToken&gt;. It keeps only the text
        /// between the 21-character opening tag and the closing tag.
        /// </summary>
        public string AuthenticationString { get; set; }
		
        public string ComponentName { get; set; }
        public string ErrorString { get; set; }
        public string RefreshToken { get; set; }
        /// <summary>
        /// Raised with ComponentName whenever StartAudit returns, on success or failure.
        /// </summary>
        public event Action<string> StopNotification; 

        /// <summary>
        /// Read only as the condition of StartAudit's outer loop, after each five-minute wait.
        /// StopAudit clears it.
        /// </summary>
        bool m_bContinueAudit = true;

        public string EndPointName { get; set; }
        public string LogPath { get; set; }
        public string RequestType { get; set; }
        /// <summary>
        /// Number of response files saved into StartAudit's current batch folder.
        /// CollectDelayedEvents also embeds it in its output file names.
        /// </summary>
        int m_iJSONFileCount = 0;
        /// <summary>
        /// StartAudit's current batch folder. It stays empty until the first page is fetched, which
        /// is why every error path checks it before writing a flag file.
        /// </summary>
        string m_TempFolderPath = "";

        /// <summary>
        /// Comma-separated header names wrapped in &lt;HeaderNameInfo&gt; tags, paired by position
        /// with the values in HeaderKeyValue.
        /// </summary>
        public string HeaderName { get; set; }
        public string HeaderKeyValue { get; set; }
        public string ParameterName { get; set; }
        public string ParameterKeyValue { get; set; }

        /// <summary>
        /// Start time sent as start_time. StartAudit replaces this initial value, from the
        /// timestamp file or the clock, before the first request.
        /// </summary>
        string strstartTime = DateTime.MinValue.ToString();
        string lAuthenticationString = "";
        /// <summary>
        /// Fixed component type used as the second-level registry key in every status write made by
        /// StartAudit.
        /// </summary>
        string CloudComponentName = "Universal";
        /// <summary>
        /// Tag-stripped copies of the configuration properties, filled again by StartAudit at the
        /// start of each round.
        /// </summary>
        string lEndPointName = "";
        string lLogPath = "";
        string lRequestType = "";


        /// <summary>
        /// Runs until stopped or until a failure, and returns true only when the loop ends because
        /// StopAudit cleared the flag. Every failure path sets ErrorString, writes a "Data
        /// Collection failed" message to the registry, flags the current batch folder, raises
        /// StopNotification and returns false. Batch folders named by DateTime.Now.Ticks are
        /// created directly under outFolderPath.
        /// </summary>
        public bool StartAudit(string outFolderPath)
        {

            // Placeholder that a specific failure message or exception text overwrites.
            ErrorString = "Error: Unknown";
            // Drops the last seven characters of outFolderPath to locate the timestamp file. For
            // example, D:\Run\Collect becomes D:\Run\ and the file is
            // D:\Run\ConnectorTimeStamp.txt. This runs before the try block, so a null path or one
            // shorter than seven characters throws out of StartAudit itself.
            string DPClienttimestampFilePath = outFolderPath.Substring(0, outFolderPath.Length - 7);
            DPClienttimestampFilePath += "ConnectorTimeStamp.txt";
            bool bIfdatetimeStampExists = false;
            try
            {
                // An existing file holds the last timestamp saved by an earlier page, or the start
                // time written when no file existed, so collection resumes from there.
                if (File.Exists(DPClienttimestampFilePath))
                {
                    strstartTime = File.ReadAllText(DPClienttimestampFilePath);
                    strstartTime.Trim();
                    DateTime dtCurrentUTCTime;
                    // Text that does not parse leaves strstartTime as the raw file content, and
                    // that text is then sent unchanged as start_time.
                    if (DateTime.TryParse(strstartTime, out dtCurrentUTCTime))
                    {
                        // TryParse turns a Z-suffixed value into local time and ToUniversalTime
                        // converts it back, so a value this method wrote round-trips to the same
                        // text.
                        strstartTime = dtCurrentUTCTime.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ");
                        bIfdatetimeStampExists = true;
                    }
                }
                else if (!File.Exists(DPClienttimestampFilePath) || !bIfdatetimeStampExists)
                {
                    // With no file, collection starts from now. The time is saved at once, so a
                    // restart before the first page still resumes from this point.
                    strstartTime = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ");
                    File.WriteAllText(DPClienttimestampFilePath, strstartTime);
                }
                // Each round pages through the available events and then sleeps five minutes. Tag
                // parsing runs again every round, and header setup runs again on every page.
                do
                {
                    // Only the empty string is caught here. A null value reaches Substring below
                    // and ends in the outer catch.
                    if (AuthenticationString == "")
                    {
                        ErrorString = "Error: Got Null Authentication String";
                        string lstrStatus = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                        string lstrErrorMsg = "Data Collection failed on : " + lstrStatus + ".\n Reason : Null Authentication String Encountered in Connector Section";
                        // The message is stored as a value named ComponentName under
                        // ActLogs\<ComponentName>\Universal\AG_COMM, so each later status write
                        // replaces it.
                        WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, lstrErrorMsg);
                        // Error paths create the flag file only if it is missing, so a folder
                        // already flagged is left as it is.
                        if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                        {
                            string DelFlagFile = m_TempFolderPath + "\\DeleteFlag.txt";
                            if (!File.Exists(DelFlagFile))
                            {
                                File.AppendAllText(DelFlagFile, "Delete");
                            }
                        }
                        // Raised just before returning false, so a listener learns that this
                        // component stopped.
                        StopNotification(ComponentName);
                        return false;
                    }
                    //disassembling the authentication string
                    lAuthenticationString = AuthenticationString.Substring(21, AuthenticationString.IndexOf("</AuthenticationToken>") - 21);
                    // The offsets are the lengths of the opening tags: <EndPoint> is 10, <LogPath>
                    // is 9 and <RequestType> is 13. For example, <LogPath>/api/events</LogPath>
                    // has its closing tag at index 20, so Substring(9, 11) gives /api/events. A
                    // missing closing tag makes IndexOf return -1 and the length negative, which
                    // throws into the outer catch.
                    lEndPointName = EndPointName.Substring(10, EndPointName.IndexOf("</EndPoint>") - 10);
                    lLogPath = LogPath.Substring(9, LogPath.IndexOf("</LogPath>") - 9);
                    lRequestType = RequestType.Substring(13, RequestType.IndexOf("</RequestType>") - 13);

                    try
                    {
                        // Page loop. Each pass requests up to 1000 events after strstartTime;
                        // break ends the round, and return ends StartAudit.
                        while (true)
                        {
                            Chilkat.Rest restObj = new Chilkat.Rest();

                            Chilkat.Global glob = new Chilkat.Global();
                            // A failed unlock is reported as a licensing error and ends
                            // StartAudit.
                            bool success = glob.UnlockBundle("YOUR_CHILKAT_UNLOCK_CODE");
                            if (!success)
                            {
                                ErrorString = "Error: Chilkat Licensing Error";
                                DateTime dtmDataCollErrorDate = DateTime.Now;
                                String lstrStatus = dtmDataCollErrorDate.ToString("MM/dd/yyyy HH:mm:ss");
                                String lstrErrorMsg = "Data Collection failed on : " + lstrStatus + ".\n Reason : Rest Dependent Component Licensing Error";
                                WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, lstrErrorMsg);
                                if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                                {
                                    string DelFlagFile = m_TempFolderPath + "\\DeleteFlag.txt";
                                    if (!File.Exists(DelFlagFile))
                                    {
                                        File.AppendAllText(DelFlagFile, "Delete");
                                    }
                                }
                                StopNotification(ComponentName);
                                return false;
                            }

                            // A new Http object is built for each page, so the token and headers
                            // are applied fresh on every request.
                            Chilkat.Http restHttp = new Chilkat.Http();
                            //Bearer Token for API Authentication
                            restHttp.AuthToken = lAuthenticationString;
                            restHttp.Accept = "application/json";

                            Chilkat.JsonObject jsonparam = new Chilkat.JsonObject();

                            // Reading Header name and Value from the Audit String.
                            string sHeaderName = HeaderName.Substring(16, HeaderName.IndexOf("</HeaderNameInfo>") - 16);

                            // Sixteen and twenty are the lengths of the <HeaderNameInfo> and
                            // <HeaderKeyValueInfo> opening tags.
                            string sHeaderValue = HeaderKeyValue.Substring(20, HeaderKeyValue.IndexOf("</HeaderKeyValueInfo>") - 20);

                            // Empty segments are dropped, so "A,,B" yields two names.
                            string[] HeaderNameArr = sHeaderName.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                            string[] arrHeaderValue = sHeaderValue.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

                            // Names and values are paired by position, and the loop count follows
                            // the values. For example, names "X-A,X-B" with values "1,2" set X-A
                            // to 1 and X-B to 2. Extra names are ignored, and an extra value
                            // indexes past the names array and throws into the catch below.
                            for (int iIndex = 0; iIndex < arrHeaderValue.Length; iIndex++)
                            {
                                restHttp.SetRequestHeader(HeaderNameArr[iIndex], arrHeaderValue[iIndex]);
                            }

                            // The body is {"limit":1000,"time":{"start_time":"<strstartTime>"}}, so
                            // each page asks for events from the last timestamp seen.
                            jsonparam.AppendInt("limit", nLimitRecords);
                            // AddObjectAt(-1) appends the time object at the end, so ObjectAt(Size
                            // - 1) returns that object for adding start_time.
                            jsonparam.AddObjectAt(-1, "time");
                            jsonparam.ObjectAt(jsonparam.Size - 1).AddStringAt(-1, "start_time", strstartTime);

                            // Sends the body with the verb from RequestType to the URL taken from
                            // LogPath. The last two arguments turn off the MD5 and gzip options.
                            HttpResponse lHTTPResponse = restHttp.PText(lRequestType, lLogPath, jsonparam.Emit(), "utf-8", "application/json", false, false);

                            JsonObject lJSONResponse = new JsonObject();

                            lJSONResponse.Load(lHTTPResponse.BodyStr);
                            lJSONResponse.EmitCompact = false;
                            string strResponse = lHTTPResponse.BodyStr;

                            // A null body means no text came back, and it is handled like the
                            // other failures.
                            if (strResponse == null)
                            {
                                ErrorString = "Error: Null JSON Output Encountered";
                                DateTime dtmDataCollJSONError = DateTime.Now;
                                string lstrStatus = dtmDataCollJSONError.ToString("MM/dd/yyyy HH:mm:ss");
                                string lstrErrorMsg = "Data Collection failed on : " + lstrStatus + ".\n Reason : Null JSON Output Encountered";
                                WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, lstrErrorMsg);
                                if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                                {
                                    string DelFlagFile = m_TempFolderPath + "\\DeleteFlag.txt";
                                    if (!File.Exists(DelFlagFile))
                                    {
                                        File.AppendAllText(DelFlagFile, "Delete");
                                    }
                                }
                                StopNotification(ComponentName);
                                return false;
                            }
                            // A body starting with "Error" or with an HTML doctype is treated as a
                            // non-JSON failure before the status code is checked.
                            if (strResponse.StartsWith("Error") || strResponse.StartsWith("<!DOCTYPE"))
                            {
                                ErrorString = "Error: Erroneous JSON Output Encountered";
                                DateTime dtmDataCollJSONError = DateTime.Now;
                                string lstrStatus = dtmDataCollJSONError.ToString("MM/dd/yyyy HH:mm:ss");
                                string lstrErrorMsg = "Data Collection failed on : " + lstrStatus + ".\n Reason : Erroneous JSON Output Encountered";
                                WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, lstrErrorMsg);
                                if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                                {
                                    string DelFlagFile = m_TempFolderPath + "\\DeleteFlag.txt";
                                    if (!File.Exists(DelFlagFile))
                                    {
                                        File.AppendAllText(DelFlagFile, "Delete");
                                    }
                                }
                                StopNotification(ComponentName);
                                return false;
                            }
                            int iStatusCode = lHTTPResponse.StatusCode;
                            // Any status of 400 or above ends StartAudit; 2xx and 3xx responses go
                            // on to be saved.
                            if (iStatusCode >= 400)
                            {
                                ErrorString = "Error: REST error response code encountered";
                                DateTime dtmDataCollAPIError = DateTime.Now;
                                // This message puts the year first (year/month/day), unlike the
                                // month-first time in the other messages.
                                string lstrStatus = String.Format("{0}/{1}/{2} {3}:{4}:{5}", dtmDataCollAPIError.Year.ToString(), dtmDataCollAPIError.Month.ToString("00"), dtmDataCollAPIError.Day.ToString("00"), dtmDataCollAPIError.Hour.ToString("00"), dtmDataCollAPIError.Minute.ToString("00"), dtmDataCollAPIError.Second.ToString("00"));
                                string lstrErrorMsg = "Data Collection failed on : " + lstrStatus + ".\n Reason : Internet Connection/Cloud is not available or user is not authorized";
                                WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, lstrErrorMsg);
                                if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                                {
                                    string DelFlagFile = m_TempFolderPath + "\\DeleteFlag.txt";
                                    if (!File.Exists(DelFlagFile))
                                    {
                                        File.AppendAllText(DelFlagFile, "Delete");
                                    }
                                }
                                StopNotification(ComponentName);
                                return false;
                            }
                            // Opens a new batch folder on the first page and after every 1000th
                            // file. For example, after file 999 the counter becomes 1000 and the
                            // folder is flagged; the next page arrives here, resets the counter to
                            // 0 and writes into a fresh folder.
                            if (m_iJSONFileCount % nLimitFiles == 0 || m_iJSONFileCount == 0)
                            {
                                m_TempFolderPath = outFolderPath + "\\" + DateTime.Now.Ticks.ToString();
                                if (!Directory.Exists(m_TempFolderPath))
                                {
                                    Directory.CreateDirectory(m_TempFolderPath);
                                }
                                if (m_iJSONFileCount % nLimitFiles == 0)
                                {
                                    m_iJSONFileCount = 0;
                                }
                            }
                            // An empty body skips saving and status updates. It still reaches the
                            // has_more checks below, matches neither suffix, and ends the run as a
                            // failure.
                            if (!String.IsNullOrEmpty(strResponse))
                            {
                                lJSONResponse.Load(strResponse);
                                lJSONResponse.EmitCompact = false;

                                // Ticks are read separately for the two names, so the .txt and
                                // .json names can differ in their tick part. The counter gives the
                                // file order within the folder.
                                string lstrTxtPath = m_TempFolderPath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".txt";
                                string lestrJsonPath = m_TempFolderPath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".json";
                                // The body is written under a .txt name and then renamed, so a
                                // .json file appears only after its content is fully written.
                                File.AppendAllText(lstrTxtPath, strResponse);
                                try
                                {
                                    // If a .json file of that name already exists, or the move
                                    // fails, the page stays in its .txt file; move errors are
                                    // swallowed.
                                    if (!File.Exists(lestrJsonPath))
                                    {
                                        File.Move(lstrTxtPath, lestrJsonPath);
                                    }
                                }
                                catch (Exception)
                                {

                                }

                                // Counts each saved page, however many events it holds.
                                m_iJSONFileCount++;
                                // Once the folder holds 1000 files it is flagged as finished; the
                                // next page opens a new folder.
                                if (m_iJSONFileCount == nLimitFiles)
                                {
                                    string DelFlagFile = m_TempFolderPath + "\\DeleteFlag.txt";
                                    File.AppendAllText(DelFlagFile, "Delete");
                                }
                                string lstrCurrentOPDate = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                                string lstrSuccessMsg = "Data Collection Successful on : " + lstrCurrentOPDate;

                                // A saved page produces two writes: the success message under
                                // AG_COMM, and the bare time as the DP_DB value under the DP_DB
                                // node.
                                WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, lstrSuccessMsg);
                                WriteStatusintoRegistry(ComponentName, CloudComponentName, "DP_DB", "DP_DB", lstrCurrentOPDate);
                            }

                            // The paging decision compares the raw body's last characters
                            // literally. It depends on the server writing exactly one space after
                            // the colon and nothing after the closing brace.
                            if (strResponse.EndsWith("\"has_more\": true}"))
                            {
                                int lIndexOf = strResponse.LastIndexOf("timestamp\":");
                                if (lIndexOf != -1)
                                {
                                    // Cuts up to the last "timestamp" key, skipping `timestamp":
                                    // "` (13 characters), so strResponse starts at the value. This assumes
                                    // exactly one space after the colon. For example,
                                    // `..."timestamp": "2020-01-01T00:00:00Z", ...` leaves
                                    // `2020-01-01T00:00:00Z", ...`.
                                    strResponse = strResponse.Remove(0, lIndexOf + "timestamp\": \"".Length);

                                    // Cuts at the first quote-comma after the value. The text
                                    // before it becomes the next start_time and is saved to the
                                    // file, so a restart continues from this page's last
                                    // timestamp.
                                    int lQuotesIndex = strResponse.IndexOf(@""",");
                                    if (lQuotesIndex != -1)
                                    {

                                        strstartTime = strResponse.Remove(lQuotesIndex);
                                        File.WriteAllText(DPClienttimestampFilePath, strstartTime);
                                    }
                                    else
                                    {
                                        // Without a closing quote-comma the round ends, and the
                                        // next round reuses the previous start time.
                                        break;
                                    }
                                }
                                else
                                {
                                    // A page that says has_more but has no timestamp key ends the
                                    // round with strstartTime unchanged.
                                    break;
                                }
                            }
                            else
                            {
                                // For has_more false, the folder is flagged and the counter reset
                                // so the next round opens a new folder. The last timestamp is then
                                // saved and the round ends.
                                if (strResponse.EndsWith("\"has_more\": false}"))
                                {
                                    m_iJSONFileCount = 0;
                                    string DelFlagFile = m_TempFolderPath + "\\DeleteFlag.txt";
                                    File.AppendAllText(DelFlagFile, "Delete");
                                    // A final page without a timestamp key still ends the round,
                                    // keeping the old start time.
                                    int lIndexOf = strResponse.LastIndexOf("timestamp\":");
                                    if (lIndexOf == -1)
                                    {
                                        break;
                                    }
                                    strResponse = strResponse.Remove(0, lIndexOf + "timestamp\": \"".Length);

                                    int lQuotesIndex = strResponse.IndexOf(@""",");
                                    if (lQuotesIndex == -1)
                                    {
                                        break;
                                    }

                                    strstartTime = strResponse.Remove(lQuotesIndex);
                                    File.WriteAllText(DPClienttimestampFilePath, strstartTime);
                                    break;
                                }

                                // A body ending in neither form ends StartAudit as a failure,
                                // after the folder is flagged.
                                if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                                {
                                    string DelFlagFile = m_TempFolderPath + "\\DeleteFlag.txt";
                                    if (!File.Exists(DelFlagFile))
                                    {
                                        File.AppendAllText(DelFlagFile, "Delete");
                                    }
                                }
                                StopNotification(ComponentName);
                                return false;
                            }

                            // One-second pause between pages of the same round.
                            System.Threading.Thread.Sleep(1000);
                        }
                    }
                    catch (Exception e)
                    {
                        // The full exception text, stack trace included, becomes ErrorString,
                        // while the registry message gives only a generic reason.
                        ErrorString = e.ToString();

                        string lstrStatus = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                        string lstrErrorMsg = "Data Collection failed on : " + lstrStatus + ".\n Reason : Exception encountered in Connector Section";
                        WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, lstrErrorMsg);
                        if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                        {
                            string DelFlagFile = m_TempFolderPath + "\\DeleteFlag.txt";
                            if (!File.Exists(DelFlagFile))
                            {
                                File.AppendAllText(DelFlagFile, "Delete");
                            }
                        }
                        StopNotification(ComponentName);
                        return false;
                    }

                    // Waits five minutes (300,000 ms) between rounds. A call to StopAudit takes
                    // effect only after this wait, when the loop condition is next read.
                    System.Threading.Thread.Sleep(5 * 60 * 1000);
                    GC.Collect();
                } while (m_bContinueAudit);
            }
            catch (Exception e)
            {
                // This outer catch is reached by failures outside the page loop, such as an
                // unreadable timestamp file or a tag without its closing tag.
                ErrorString = e.ToString();

                string lstrStatus = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                string lstrErrorMsg = "Data Collection failed on : " + lstrStatus + ".\n Reason : Exception encountered in Connector Section";
                WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, lstrErrorMsg);
                if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                {
                    string DelFlagFile = m_TempFolderPath + "\\DeleteFlag.txt";
                    if (!File.Exists(DelFlagFile))
                    {
                        File.AppendAllText(DelFlagFile, "Delete");
                    }
                }
                StopNotification(ComponentName);
                return false;
            }
            
            // Reached only after StopAudit. Deleting the timestamp file makes the next StartAudit
            // begin from the current time instead of resuming.
            File.Delete(DPClienttimestampFilePath);

            // Flags the last batch folder unless a full folder or a has_more false page has
            // already done so.
            if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
            {
                string DelFlagFile = m_TempFolderPath + "\\DeleteFlag.txt";
                if (!File.Exists(DelFlagFile))
                {
                    File.AppendAllText(DelFlagFile, "Delete");
                }
            }
            StopNotification(ComponentName);
            return true;
        }

        /// <summary>
        /// Only clears the flag. A running StartAudit finishes its current round and the
        /// five-minute wait before it returns true.
        /// </summary>
        public bool StopAudit()
        {
            m_bContinueAudit = false;
            return true;
        }

        /// <summary>
        /// Collects a fixed window once, from 70 to 10 minutes before now in UTC, into its own
        /// batch folder under outFolderPath. Returns "Success" or an error text, and every exit
        /// writes DeleteFlag.txt into that folder. It touches neither the registry nor the
        /// timestamp file. The parameters use the same tag wrapping as StartAudit, except
        /// endPointString, which is used as given.
        /// </summary>
        public string CollectDelayedEvents(string authenticationString, string outFolderPath, string endPointString, string logPathString, string requestType, string headerKeyName, string headerkeyValue, string parameterKeyName, string parameterkeyValue)
        {
            string strReturn = "Success";

            // The folder is named by tick count and created before any check, so even a failed
            // call leaves a folder holding TimeFile.txt and the flag.
            string strTempFolderPath = outFolderPath + "\\" + DateTime.Now.Ticks.ToString();

            ////Batch folder creation functionality.
            if (!Directory.Exists(strTempFolderPath))
            {
                Directory.CreateDirectory(strTempFolderPath);
            }

            // Every exit of this method appends to this flag file.
            string DelFileName = strTempFolderPath + "\\DeleteFlag.txt";
            string FileName = strTempFolderPath + "\\TimeFile.txt";

            // For example, at 12:30:00 UTC the window runs from 11:20:00 to 12:20:00: the start is
            // one hour and ten minutes back, and the end is ten minutes back.
            DateTime dtCurrentTime = DateTime.UtcNow;
            DateTime dtStart = dtCurrentTime.AddHours(-1);
            DateTime dtWindowStart = dtStart.AddMinutes(-10);
            string strStartTime = dtWindowStart.ToString("yyyy-MM-ddTHH:mm:ssZ");

            // The end comes from a second UtcNow reading, so the window is 60 minutes plus the
            // brief time between the two readings.
            DateTime dtCurrentDate = DateTime.UtcNow;
            DateTime dtWindowEnd = dtCurrentDate.AddMinutes(-10);
            string strEndTime = dtWindowEnd.ToString("yyyy-MM-ddTHH:mm:ssZ");


            // TimeFile.txt records the window as the start and end times on two lines.
            File.AppendAllText(FileName, strStartTime);
            File.AppendAllText(FileName, "\r\n");
            File.AppendAllText(FileName, strEndTime);

            try
            {
                // Connectivity check first. Any status other than Success returns before the
                // inputs are examined.
                if (pingCloud(endPointString) != IPStatus.Success)
                {
                    strReturn = "Error: Failed to ping Cloud";
                    File.AppendAllText(DelFileName, "Delete");
                    return strReturn;
                }

                // These checks read the parameters passed in. When a value is missing, the reason
                // is set in ErrorString and returned.
                if (authenticationString == "" || endPointString == "" || logPathString == "" || requestType == "")
                {
                    // Each check overwrites ErrorString, so the last failing one wins. For
                    // example, with both the authentication string and the request type empty, the
                    // request-type message is returned.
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
                    File.AppendAllText(DelFileName, "Delete");
                    return ErrorString;
                }

                //disassembling the authentication string
                string lAuthenticationString = authenticationString.Substring(21, authenticationString.IndexOf("</AuthenticationToken>") - 21);
                // Used as given, without the <EndPoint> tag removal that StartAudit applies.
                string lEndPointName = endPointString;
                string lLogPath = logPathString.Substring(9, logPathString.IndexOf("</LogPath>") - 9);
                string lRequestType = requestType.Substring(13, requestType.IndexOf("</RequestType>") - 13);

                try
                {
                    // Page loop. break leaves it normally and leads to "Success", while each
                    // return ends the call with an error.
                    while (true)
                    {
                        Chilkat.Rest restObj = new Chilkat.Rest();

                        Chilkat.Global glob = new Chilkat.Global();
                        bool success = glob.UnlockBundle("YOUR_CHILKAT_UNLOCK_CODE");
                        if (!success)
                        {
                            strReturn = "Error: Chilkat Licensing Error";
                            File.AppendAllText(DelFileName, "Delete");
                            return strReturn;
                        }

                        Chilkat.Http restHttp = new Chilkat.Http();
                        //Bearer Token for API Authentication
                        restHttp.AuthToken = lAuthenticationString;
                        Chilkat.JsonObject json = new Chilkat.JsonObject();

                        // Reading Header name and Value from the Audit String.
                        string sHeaderName = headerKeyName.Substring(16, headerKeyName.IndexOf("</HeaderNameInfo>") - 16);
                        // Header values use the same tag lengths and position pairing as in
                        // StartAudit.
                        string sHeaderValue = headerkeyValue.Substring(20, headerkeyValue.IndexOf("</HeaderKeyValueInfo>") - 20);

                        string[] HeaderNameArr = sHeaderName.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        string[] arrHeaderValue = sHeaderValue.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

                        for (int iIndex = 0; iIndex < arrHeaderValue.Length; iIndex++)
                        {
                            restHttp.SetRequestHeader(HeaderNameArr[iIndex], arrHeaderValue[iIndex]);
                        }

                        bool bTls = true;
                        int port = 443;
                        bool bAutoReconnect = true;
                        // The port is taken from "host:port" as in ValidateAuthentication;
                        // otherwise 443 is used.
                        string lHost = lEndPointName;
                        // With no colon, IndexOf gives -1 and portText is the whole string. For
                        // example, "host:8443" splits into two parts whose second matches
                        // portText, so the host is "host" and the port 8443. "a:b:c" has three
                        // parts, so the whole string is the host on port 443. A non-numeric port
                        // makes Convert.ToInt32 throw into the catch.
                        string portText = lEndPointName.Substring(lEndPointName.IndexOf(":") + 1);
                        if (lEndPointName.Contains(":"))
                        {
                            string[] hostAndPort = lEndPointName.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
                            if (hostAndPort.Length == 2)
                            {
                                lHost = hostAndPort[0];
                                if (hostAndPort[1] == portText)
                                {
                                    port = Convert.ToInt32(hostAndPort[1]);
                                }
                            }
                        }
                        // The connection is made to the endpoint's host and port with TLS. Its
                        // failure message is returned through both ErrorString and the return
                        // value.
                        bool success1 = restObj.Connect(lHost, /*port*/port, /*tls*/bTls, /*autoReconnect*/bAutoReconnect);
                        if (!success1)
                        {
                            ErrorString = "Please check the internet connection.";
                            File.AppendAllText(DelFileName, "Delete");
                            return ErrorString;
                        }
                        JsonObject apiJSONObj = new JsonObject();

                        // These limit and time fields are sent as the request body; the Load call
                        // below then replaces them with the response, which is what gets emitted.
                        apiJSONObj.AppendInt("limit", nLimitRecords);
                        apiJSONObj.AddObjectAt(-1, "time");
                        Chilkat.JsonObject apiTime = apiJSONObj.ObjectAt(apiJSONObj.Size - 1);
                        apiTime.AddStringAt(-1, "start_time", strStartTime);
                        apiTime.AddStringAt(-1, "end_time", strEndTime);
                        // The request goes through restHttp to the LogPath URL. restObj's
                        // connection is used only for the reachability check above and for
                        // LastErrorText.
                        var httpResponse = restHttp.PText(lRequestType, lLogPath, apiJSONObj.Emit(), "utf-8", "application/json", false, false);
                        // strResponse is re-emitted by Chilkat, so the suffix checks below test
                        // Chilkat's formatting of the response, not the server's original text.
                        apiJSONObj.Load(httpResponse.BodyStr);
                        apiJSONObj.EmitCompact = false;
                        var strResponse = apiJSONObj.Emit();

                        if (strResponse == null)
                        {
                            strReturn = "Error: Null JSON Output Encountered";
                            File.AppendAllText(DelFileName, "Delete");
                            return strReturn;
                        }
                        // On an "Error" prefix the caller receives the Rest object's
                        // LastErrorText, and the strReturn set here is not returned.
                        if (strResponse.StartsWith("Error"))
                        {
                            strReturn = "Error: Erroneous JSON Output Encountered";
                            File.AppendAllText(DelFileName, "Delete");
                            return restObj.LastErrorText;
                        }
                        int iStatusCode = httpResponse.StatusCode;
                        // The status is checked after the body text, so an error status whose body
                        // starts with "Error" returns LastErrorText instead of this message.
                        if (iStatusCode >= 400)
                        {
                            strReturn = "Error: REST error response code encountered";
                            File.AppendAllText(DelFileName, "Delete");
                            return strReturn;
                        }
                        if (!String.IsNullOrEmpty(strResponse))
                        {
                            JsonObject outputJSON = new JsonObject();
                            outputJSON.Load(strResponse);
                            outputJSON.EmitCompact = false;

                            // Pages whose events array is empty or absent are not written, but
                            // they still go through the paging checks.
                            int arrLength = outputJSON.SizeOfArray("events");
                            if (arrLength > 0)
                            {
                                // File names embed the instance's m_iJSONFileCount and the current
                                // tick count.
                                string lTxtPath = strTempFolderPath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".txt";
                                string lJSONPath = strTempFolderPath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".json";

                                File.AppendAllText(lTxtPath, strResponse);
                                try
                                {
                                    if (!File.Exists(lJSONPath))
                                    {
                                        File.Move(lTxtPath, lJSONPath);
                                    }
                                }
                                catch (Exception)
                                {

                                }
                            }


                        }

                        // Unlike StartAudit, the advanced start time is kept only in memory.
                        // end_time stays fixed, so the pages move forward within the same window.
                        if (strResponse.EndsWith("\"has_more\": true}"))
                        {
                            int lIndexOf = strResponse.LastIndexOf("timestamp\":");
                            if (lIndexOf != -1)
                            {
                                // Same 13-character skip and quote-comma cut as in StartAudit.
                                strResponse = strResponse.Remove(0, lIndexOf + "timestamp\": \"".Length);

                                int lQuotesIndex = strResponse.IndexOf(@""",");
                                if (lQuotesIndex != -1)
                                {

                                    // On later pages strStartTime is advanced and sent with the next
                                    // request.
                                    strStartTime = strResponse.Remove(lQuotesIndex);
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
                        else
                        {
                            // has_more false ends the window normally, and any other ending is
                            // reported as an unexpected format.
                            if (strResponse.EndsWith("\"has_more\": false}"))
                            {
                                break;
                            }
                            else
                            {
                                File.AppendAllText(DelFileName, "Delete");
                                strReturn = "Error: unwanted Format for JSON Output string encountered";
                                return strReturn;
                            }
                        }

                        System.Threading.Thread.Sleep(1000); //1sec sleep
                    }
                }
                catch (Exception e)
                {
                    // Exceptions inside the page loop return their full text.
                    strReturn = e.ToString();
                    File.AppendAllText(DelFileName, "Delete");
                    return strReturn;
                }
                GC.Collect();
            }
            catch (Exception e)
            {
                // This outer catch covers the ping, tag parsing and other steps before the loop.
                strReturn = e.ToString();
                File.AppendAllText(DelFileName, "Delete");
                return strReturn;
            }
            // The flag is written on the success path too, so every exit leaves it in the folder.
            File.AppendAllText(DelFileName, "Delete");
            return "Success";
        }

        /// <summary>
        /// Checks a configuration with one request and returns true only for a 200 response whose
        /// body does not look like an error. The strings are used as given; the header arguments
        /// are plain comma lists. UserListjson gets the body, reshaped by the parser when it
        /// validates, before the status is checked, so a failed call can still return a body.
        /// ErrorString carries the reason on failure, and progress goes to the UALogs log.
        /// </summary>
        public bool ValidateAuthentication(string endPointString, string authenticationString, string logPathString, string requestType, string headerKeyName, string headerkeyValue, string parameterKeyName, string parameterkeyValue, out string UserListjson)
        {
            bool bSuccess = true;
            ErrorString = "Error: Unknown";
            UserListjson = "";
            WriteErrorLog("Enter in ValidateAuthentication -> " + endPointString);


            // The lists are split before the try block, so a null list throws to the caller.
            string[] HeaderNameArr = headerKeyName.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            string[] arrHeaderValue = headerkeyValue.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            string[] arrParameterValue = parameterKeyName.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            string[] arrParameterName = parameterkeyValue.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

            Chilkat.Rest restObj = new Chilkat.Rest();



            try
            {

                Chilkat.Global glob = new Chilkat.Global();
                bSuccess = glob.UnlockBundle("YOUR_CHILKAT_UNLOCK_CODE");
                if (!bSuccess)
                {
                    ErrorString = "License failure, Please contact support@vendor.example.";
                    WriteErrorLog("Chilkat License Failed");
                    return bSuccess;
                }

                bool bTls = true;
                int port = 443;
                // Same host:port parsing as in CollectDelayedEvents, except that endPointString
                // itself is reassigned to the host part.
                string portText = endPointString.Substring(endPointString.IndexOf(":") + 1);
                if (endPointString.Contains(":"))
                {
                    string[] hostAndPort = endPointString.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
                    if (hostAndPort.Length == 2)
                    {
                        endPointString = hostAndPort[0];
                        if (hostAndPort[1] == portText)
                        {
                            port = Convert.ToInt32(hostAndPort[1]);
                        }
                    }
                }
                bool bAutoReconnect = true;
                bSuccess = restObj.Connect("google.com", /*port*/port, /*tls*/bTls, /*autoReconnect*/bAutoReconnect);
                if (!bSuccess)
                {
                    ErrorString = "Please check the internet connection/endpoint.";
                    WriteErrorLog("End Point is not connected : ");
                    return bSuccess;
                }

                Chilkat.Http restHttp = new Chilkat.Http();
                Chilkat.JsonObject json = new Chilkat.JsonObject();
                //Bearer Token for API Authentication
                restHttp.AuthToken = authenticationString;
                restHttp.Accept = "application/json";

                // Reading Header name and Value from the Audit String.
                for (int iIndex = 0; iIndex < arrHeaderValue.Length; iIndex++)
                {
                    restHttp.SetRequestHeader(HeaderNameArr[iIndex], arrHeaderValue[iIndex]);
                }

                // QuickRequest sends a request with the verb from requestType to the URL in
                // logPathString, without a body.
                HttpResponse HTTPResponse = restHttp.QuickRequest(requestType, logPathString);

                JsonObject apiJSONObj = new JsonObject();
                apiJSONObj.AppendInt("limit", 1);
                apiJSONObj.Load(HTTPResponse.BodyStr);
                apiJSONObj.EmitCompact = false;

                string output = HTTPResponse.BodyStr;
                Type3 parser = new Type3();
                // When the parser accepts the body, the caller gets the parser's reshaped form;
                // otherwise it gets the raw body.
                if(parser.ValidateJSON(output))
                {
                    UserListjson = parser.ParseJson(output);
                }
                else
                {
                    UserListjson = output;
                }
                

                int iStatusCode = HTTPResponse.StatusCode;
                WriteErrorLog("Response Status Code -> " + iStatusCode);
                // Any status other than 200 fails, including other 2xx codes. The parser turns the
                // code into the message stored in ErrorString.
                if (iStatusCode != 200)
                {
                    ErrorString = parser.ErrorCodeParse(iStatusCode);
                    WriteErrorLog("OutPut With Error  -> " + output.ToString());
                    return false;
                }
                if (output == null || output == "")
                {
                    ErrorString = "Please provide a valid input.";
                    WriteErrorLog("OutPut is Null or Empty -> ");
                    return false;
                }
                // A body starting with a line break is rejected, just like an error text or an
                // HTML page.
                if (output.StartsWith("Error") || output.StartsWith("<!DOCTYPE") || output.StartsWith("\r") || output.StartsWith("\n"))
                {
                    ErrorString = "Please provide a valid input.";
                    WriteErrorLog("OutPut With Error  -> " + output);
                    return false;
                }

                WriteErrorLog("OutPut -> " + output);

            }
            catch (Exception e)
            {
                // Exceptions are reported with a generic message, and the exception text goes only
                // to the log.
                ErrorString= "Please provide a valid input.";
                WriteErrorLog("Exception in Validation -> " + e.Message);
                return false;
            }
            // true at this point, as left by the successful unlock and Connect.
            return bSuccess;

        }

        /// <summary>
        /// Appends one line to UALogs\Log.txt under m_LogPath, creating the folder as needed; the
        /// line is the local time, four spaces and the message. After each append, any .txt file in
        /// that folder over 1 MB is deleted, Log.txt included, so the log starts over once it
        /// passes that size. All exceptions are swallowed, so logging never fails its caller.
        /// </summary>
        internal static void WriteErrorLog(string Errors)
        {
            try
            {
                if (string.IsNullOrEmpty(m_LogPath))
                {
                    m_LogPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                }
                string logPath = m_LogPath + "\\UALogs";

                if (!Directory.Exists(logPath))
                {
                    Directory.CreateDirectory(logPath);
                }

                File.AppendAllText(logPath + "\\Log.txt", DateTime.Now.ToString() + "    " + Errors + Environment.NewLine);

                IEnumerable<string> txtFiles = Directory.EnumerateFiles(logPath, "*.txt");
                foreach (string currentFile in txtFiles)
                {
                    if (File.Exists(currentFile))
                    {
                        // GetFileSizeInMB returns 0 for a file it cannot read, so such a file is
                        // kept.
                        if (GetFileSizeInMB(currentFile) > 1)
                            File.Delete(currentFile);
                    }
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Converts a file's byte length to megabytes by dividing by 1024 twice; for example,
        /// 1,572,864 bytes gives 1.5. Returns 0 when the file cannot be read.
        /// </summary>
        internal static double GetFileSizeInMB(string str_FilePath)
        {
            double dbl_returnValue = 0;
            try
            {

                FileInfo objFile1 = new FileInfo(str_FilePath);
                long obj_Lng1 = objFile1.Length;

                dbl_returnValue = Convert.ToDouble(obj_Lng1) / 1024 / 1024;
            }
            catch (Exception)
            {

            }
            return dbl_returnValue;
        }

        /// <summary>
        /// Returns the response of a POST to /2/team/members/list with an empty JSON body. Returns
        /// an empty string when the ping, unlock, connection or response check fails, or when an
        /// exception occurs. The token is cut from its tags before the try block, so a string
        /// without the closing tag throws to the caller.
        /// </summary>
        public string GetUsersDetail(string endPointString, string authenticationString)
        {
            string lAuthToken = authenticationString.Substring(21, authenticationString.IndexOf("</AuthenticationToken>") - 21);
            string strUserList = "";
            // A failed ping returns the empty string without trying the request.
            if (pingCloud(endPointString) == IPStatus.Success)
            {
                Chilkat.Rest restObj = new Chilkat.Rest();
                try
                {
                    Chilkat.Global glob = new Chilkat.Global();
                    // A failed unlock also yields the empty string.
                    if (glob.UnlockBundle("YOUR_CHILKAT_UNLOCK_CODE"))
                    {
                        bool bTls = true;
                        int port = 443;
                        bool bAutoReconnect = true;
                        // Connects to endPointString as a host name, on port 443 with TLS.
                        if (restObj.Connect(endPointString, /*port*/port, /*tls*/bTls, /*autoReconnect*/bAutoReconnect))
                        {
                            Chilkat.JsonObject json = new Chilkat.JsonObject();
                            restObj.AddHeader("Content-Type", "application/json");
                            restObj.AddHeader("Authorization", "Bearer " + lAuthToken);
                            // json is empty, so the request body is an empty JSON object.
                            string response = restObj.FullRequestString("POST", "/2/team/members/list", json.Emit());
                            int iStatusCode = restObj.ResponseStatusCode;
                            // The response is kept only with status 200 and no leading "Error".
                            if (response != null && !response.StartsWith("Error") && iStatusCode == 200)
                            {
                                strUserList = response;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    return "";
                }
            }
            return strUserList;
        }

        /// <summary>
        /// Sends an ICMP echo with a 32-byte buffer and a 3000 ms timeout, and tries up to two more
        /// times while the reply is TimedOut. Returns the status of the last reply. Exceptions,
        /// such as a failed name lookup, become BadDestination.
        /// </summary>
        public IPStatus pingCloud(string strEndPointName)
        {
            try
            {
                string host = "google.com";
                Ping ping = new Ping();

                byte[] buffer = new byte[32];
                int timeout = 3000; // Timeout is 3000 milliseconds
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
            catch (Exception)
            {
                return IPStatus.BadDestination;
            }
        }



        /// <summary>
        /// Writes one string value under HKEY_LOCAL_MACHINE at ...\ActLogs\component\type\node,
        /// creating each missing key on the way; the suite key name appears twice, one nested in
        /// the other. On a 64-bit OS the path starts under SOFTWARE\Wow6432Node, otherwise under
        /// Software. Write access to HKEY_LOCAL_MACHINE is required, and nothing is caught here, so
        /// failures reach the caller. Returns true whenever it does not throw.
        /// </summary>
        public bool WriteStatusintoRegistry(string strComponentName, string strComponentType, string strNode, string strKeyName, string strKeyValue)
        {
            if (Environment.Is64BitOperatingSystem)
            {
                // Each CreateSubKey makes the child key if it is missing and leaves an existing
                // one in place. The OpenSubKey with true that follows reopens it writable as the
                // next parent.
                RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node", true);
                key.CreateSubKey("SysazoAuditor Suite");

                key = key.OpenSubKey("SysazoAuditor Suite", true);
                key.CreateSubKey("SysazoAuditor Suite");

                key = key.OpenSubKey("SysazoAuditor Suite", true);
                key.CreateSubKey("ActLogs");

                key = key.OpenSubKey("ActLogs", true);
                key.CreateSubKey(strComponentName);

                key = key.OpenSubKey(strComponentName, true);
                key.CreateSubKey(strComponentType);

                key = key.OpenSubKey(strComponentType, true);
                key.CreateSubKey(strNode);

                key = key.OpenSubKey(strNode, true);
                // For example, StartAudit's success message is stored as the value ComponentName
                // under ActLogs\<ComponentName>\Universal\AG_COMM.
                key.SetValue(strKeyName, strKeyValue);

            }
            else
            {
                // On a 32-bit OS the same chain of keys starts at Software.
                RegistryKey key = Registry.LocalMachine.OpenSubKey("Software", true);

                key.CreateSubKey("SysazoAuditor Suite");

                key = key.OpenSubKey("SysazoAuditor Suite", true);
                key.CreateSubKey("SysazoAuditor Suite");

                key = key.OpenSubKey("SysazoAuditor Suite", true);
                key.CreateSubKey("ActLogs");

                key = key.OpenSubKey("ActLogs", true);
                key.CreateSubKey(strComponentName);
                key = key.OpenSubKey(strComponentName, true);
                key.CreateSubKey(strComponentType);
                key = key.OpenSubKey(strComponentType, true);
                key.CreateSubKey(strNode);
                key = key.OpenSubKey(strNode, true);

                key.SetValue(strKeyName, strKeyValue);

            }
            return true;
        }

        /// <summary>
        /// Collects full field paths for GetNodeInformation. GetFieldNames appends to it and
        /// nothing here clears it, so paths from earlier calls on the same instance remain.
        /// </summary>
        List<string> ObjNames = new List<string>();
        /// <summary>
        /// Returns the slash-joined paths of the leaf fields found in a JSON sample.
        /// </summary>
        public List<string> GetNodeInformation(string jsonStr)
        {
            List<string> MappingList = new List<string>();
            // Replaces the text .tag everywhere, values included, so a key named .tag is reported
            // as dotTag.
            jsonStr = jsonStr.Replace(".tag", "dotTag");
            JObject objitem = null;
            try
            {
                objitem = JObject.Parse(jsonStr);
            }
            catch (Exception) { }
            // Input that is not a JSON object is tried as an array and wrapped as {"JArrayItem":
            // [...]}, the property taking the variable's name. If neither parse succeeds, the
            // original text is passed on, and GetFieldNames records its failure in ErrorString.
            if (objitem == null)
            {
                try
                {
                    JsonConvert.DeserializeObject(jsonStr);
                    var JArrayItem = JArray.Parse(jsonStr);
                    jsonStr = JsonConvert.SerializeObject(new
                    {
                        JArrayItem
                    });
                }
                catch (Exception) { }
            }
            // bIfParent true marks the top level.
            GetFieldNames(jsonStr, "",true);
            return ObjNames;
        }

        /// <summary>
        /// Walks one JSON level, adds leaf paths to ObjNames, and recurses into object or array
        /// values. At the top level (bIfParent true), containers recurse with an empty prefix, so
        /// their own names never appear; below that, each container's name is joined on with "/".
        /// For example, a leaf id under the prefix actor/user is recorded as actor/user/id, and
        /// under an empty prefix as id. The returned list holds only this level's leaf names.
        /// </summary>
        public List<string> GetFieldNames(string jsonStr, string strParentField, bool bIfParent)
        {
           List<string> MappingList = new List<string>();
            try
            {


                dynamic jObj = JsonConvert.DeserializeObject(jsonStr);
                // The Root and First steps and the loop below move jObj until it is a JObject,
                // JValue or JArray. Only a JObject yields names, and a JValue yields a single
                // empty entry.
                jObj = jObj.Root ?? (jObj.First ?? jObj);
                if (jObj != null)
                {
                    bool bContinue = true;
                    while (bContinue)
                    {
                        jObj = jObj.First ?? jObj;
                        if (jObj.GetType() == typeof(JObject) || jObj.GetType() == typeof(JValue) || jObj.GetType() == typeof(JArray) || jObj == null)
                        {
                            bContinue = false;
                        }
                    }
                }
                if (jObj != null && jObj.GetType() == typeof(JObject))
                {
                    JObject convertedObjitem = JObject.FromObject(jObj);
                    var properties = convertedObjitem.Properties();
                    foreach (var prop in properties)
                    {
                        // Containers are recursed on their serialized text, so each nested value
                        // is parsed again from a string.
                        if (prop.Value.GetType() == typeof(JObject) || prop.Value.GetType() == typeof(JArray))
                        {
                            if (bIfParent)
                            {
                                GetFieldNames(prop.Value.ToString(), ("" ), false);
                            }
                            else
                            {
                                if (strParentField == "")
                                {
                                    GetFieldNames(prop.Value.ToString(), (strParentField + prop.Name), false);
                                }
                                else
                                {
                                    GetFieldNames(prop.Value.ToString(), (strParentField + "/" + prop.Name), false);
                                }
                            }
                        }
                        else
                        {
                            // Leaf names go to two places: the bare name to this level's return
                            // list, and the prefixed path to ObjNames.
                            MappingList.Add(prop.Name);
                            if (strParentField == "")
                            {
                                ObjNames.Add(strParentField + prop.Name);
                            }
                            else
                            {
                                ObjNames.Add(strParentField + "/" + prop.Name);
                            }
                        }
                    }
                }
                else if (jObj != null && jObj.GetType() == typeof(JValue))
                {
                    // A bare value stands for one unnamed field.
                    MappingList.Add(string.Empty);
                }
            }
            catch (Exception)
            {
                // After a failure, ObjNames keeps the paths gathered so far, and the returned list
                // holds this level's names found before the error.
                ErrorString = "Unable to get field name from the Output";
            }
            return MappingList;
        }
        /// <summary>
        /// Rebuilds the field lists of ParserMetaData\Mapping.xml from CustomMapping.txt, both
        /// under filePath, and saves the XML over itself. Each text line with a tag such as
        /// &lt;Who&gt;a/b,c&lt;/Who&gt; adds its comma-separated entries to that tag's list. Each
        /// XML section then gets one FieldsSource holding a FieldSource per entry, with one Name
        /// per "/"-separated part. A missing CustomMapping.txt or Mapping.xml throws to the caller.
        /// </summary>
        public void UpdateMappingXMLFile(string filePath)
        {
            List<string> wholist = new List<string>();
            List<string> whenlist = new List<string>();
            List<string> whatlist = new List<string>();
            List<string> wherelist = new List<string>();
            List<string> fromList = new List<string>();
            List<string> operationList = new List<string>();
            List<string> objectNameList = new List<string>();
            List<string> objectTypeList = new List<string>();
            string mappingFileName = filePath + "\\CustomMapping.txt";
            // Peek returns -1 at the end of the file, which ends the loop.
            using (StreamReader reader = new StreamReader(mappingFileName))
            {
                while (reader.Peek() >= 0)
                {
                    // Lines are trimmed, NUL characters become spaces, and then all spaces are
                    // removed. As a result " actor / id " and "actor/id" give the same entry, and
                    // no name can contain a space.
                    string value = reader.ReadLine();
                    value = value.Trim();
                    value = value.Replace('\0', ' ');
                    value = value.Replace(" ", "");

                    // Tags are matched anywhere in the line; for example, <Who>actor/id,user</Who>
                    // becomes actor/id,user and adds two entries. Entries from every line carrying
                    // the same tag are merged in file order.
                    if (value.Contains("<Who>"))
                    {
                        value = value.Replace("<Who>", "");
                        value = value.Replace("</Who>", "");

                        string[] lstrValues = value.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (var obj in lstrValues)
                        {
                            if (obj != "")
                                wholist.Add(obj);
                        }
                    }
                    if (value.Contains("<When>"))
                    {
                        value = value.Replace("<When>", "");
                        value = value.Replace("</When>", "");

                        string[] lstrValues = value.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (var obj in lstrValues)
                        {
                            if (obj != "")
                                whenlist.Add(obj);
                        }
                    }
                    if (value.Contains("<What>"))
                    {
                        value = value.Replace("<What>", "");
                        value = value.Replace("</What>", "");

                        string[] lstrValues = value.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (var obj in lstrValues)
                        {
                            if (obj != "")
                                whatlist.Add(obj);
                        }
                    }
                    if (value.Contains("<Where>"))
                    {
                        value = value.Replace("<Where>", "");
                        value = value.Replace("</Where>", "");

                        string[] lstrValues = value.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (var obj in lstrValues)
                        {
                            if (obj != "")
                                wherelist.Add(obj);
                        }
                    }
                    if (value.Contains("<From>"))
                    {
                        value = value.Replace("<From>", "");
                        value = value.Replace("</From>", "");

                        string[] lstrValues = value.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (var obj in lstrValues)
                        {
                            if (obj != "")
                                fromList.Add(obj);
                        }
                    }
                    if (value.Contains("<Operation>"))
                    {
                        value = value.Replace("<Operation>", "");
                        value = value.Replace("</Operation>", "");

                        string[] lstrValues = value.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (var obj in lstrValues)
                        {
                            if (obj != "")
                                operationList.Add(obj);
                        }
                    }
                    if (value.Contains("<ObjectName>"))
                    {
                        value = value.Replace("<ObjectName>", "");
                        value = value.Replace("</ObjectName>", "");

                        string[] lstrValues = value.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (var obj in lstrValues)
                        {
                            if (obj != "")
                                objectNameList.Add(obj);
                        }
                    }
                    if (value.Contains("<ObjectType>"))
                    {
                        value = value.Replace("<ObjectType>", "");
                        value = value.Replace("</ObjectType>", "");

                        string[] lstrValues = value.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (var obj in lstrValues)
                        {
                            if (obj != "")
                                objectTypeList.Add(obj);
                        }
                    }
                }
            }

            XmlDocument Doc = new XmlDocument();
            // With no resolver, external resources referenced by Mapping.xml are not fetched.
            Doc.XmlResolver = null;
            // filePath is reused here as the path of the ParserMetaData folder.
            filePath = filePath + "\\ParserMetaData\\";
            string DefaultMappingFileName = filePath + "Mapping.xml";

            Doc.Load(DefaultMappingFileName);

            // Elements with these names are matched anywhere in the document, not only under
            // FieldsMapping.
            XmlNodeList lstNodewho = Doc.GetElementsByTagName("Who");
            XmlNodeList lstNodewhen = Doc.GetElementsByTagName("When");
            XmlNodeList lstNodewhat = Doc.GetElementsByTagName("What");
            XmlNodeList lstNodewhere = Doc.GetElementsByTagName("Where");
            XmlNodeList lstNodeoperation = Doc.GetElementsByTagName("Operation");
            XmlNodeList lstNodefrom = Doc.GetElementsByTagName("From");
            XmlNodeList lstNodeobjname = Doc.GetElementsByTagName("ObjectName");
            XmlNodeList lstNodeobjtype = Doc.GetElementsByTagName("ObjectType");


            foreach (XmlNode nodewho in lstNodewho)
            {
                // RemoveAll drops the children and attributes, leaving each section empty before
                // the rebuild.
                nodewho.RemoveAll();
            }
            foreach (XmlNode nodewhen in lstNodewhen)
            {
                nodewhen.RemoveAll();
            }
            foreach (XmlNode nodewhat in lstNodewhat)
            {
                nodewhat.RemoveAll();
            }
            foreach (XmlNode nodewhere in lstNodewhere)
            {
                nodewhere.RemoveAll();
            }
            foreach (XmlNode nodeoperation in lstNodeoperation)
            {
                nodeoperation.RemoveAll();
            }
            foreach (XmlNode nodefrom in lstNodefrom)
            {
                nodefrom.RemoveAll();
            }
            foreach (XmlNode nodeobjname in lstNodeobjname)
            {
                nodeobjname.RemoveAll();
            }
            foreach (XmlNode nodeobjtype in lstNodeobjtype)
            {
                nodeobjtype.RemoveAll();
            }

            // A fresh FieldsSource is appended to the emptied section, so the lookup below finds
            // it as the first FieldsSource. Who, When, What, Where and Operation are not created
            // when absent, so their lists must then be empty, or the appends below meet a null
            // fieldsSource and throw.
            XmlElement sectionNode = (XmlElement)Doc.SelectSingleNode("FieldsMapping/Who");
            if (sectionNode != null)
            {
                XmlElement newFieldsSource = Doc.CreateElement("FieldsSource");
                newFieldsSource.InnerText = "";
                sectionNode.AppendChild(newFieldsSource);
            }
            XmlElement fieldsSource = (XmlElement)Doc.SelectSingleNode("FieldsMapping/Who/FieldsSource");
            if (fieldsSource != null)
            {
                XmlElement detachedFieldsSource = Doc.CreateElement("FieldsSource");
                detachedFieldsSource.InnerText = "";
            }
            // For example, the entry actor/id becomes
            // <FieldSource><Name>actor</Name><Name>id</Name></FieldSource>, and the entry user
            // becomes a FieldSource with a single Name.
            for (int iIndex = 0; iIndex < wholist.Count; iIndex++)
            {
                XmlElement fieldSource = Doc.CreateElement("FieldSource");
                fieldSource.InnerText = "";
                fieldsSource.AppendChild(fieldSource);
                string sValue = wholist[iIndex];
                if (sValue.Contains("/"))
                {
                    // Empty parts are dropped, so a//b gives two Name elements.
                    string[] pathParts = sValue.Split(new string[] { ("/") }, StringSplitOptions.RemoveEmptyEntries);
                    for (int j = 0; j < pathParts.Length; j++)
                    {
                        XmlElement nameElement = Doc.CreateElement("Name");
                        nameElement.InnerText = pathParts[j];
                        fieldSource.AppendChild(nameElement);
                    }
                }
                else
                {
                    XmlElement nameElement = Doc.CreateElement("Name");
                    nameElement.InnerText = sValue;
                    fieldSource.AppendChild(nameElement);
                }
            }
            // When, What, Where and Operation repeat the Who steps, each with its own list.
            sectionNode = (XmlElement)Doc.SelectSingleNode("FieldsMapping/When");
            if (sectionNode != null)
            {
                XmlElement newFieldsSource = Doc.CreateElement("FieldsSource");
                newFieldsSource.InnerText = "";
                sectionNode.AppendChild(newFieldsSource);
            }
            fieldsSource = (XmlElement)Doc.SelectSingleNode("FieldsMapping/When/FieldsSource");
            if (fieldsSource != null)
            {
                XmlElement detachedFieldsSource = Doc.CreateElement("FieldsSource");
                detachedFieldsSource.InnerText = "";
            }
            for (int iIndex = 0; iIndex < whenlist.Count; iIndex++)
            {
                XmlElement fieldSource = Doc.CreateElement("FieldSource");
                fieldSource.InnerText = "";
                fieldsSource.AppendChild(fieldSource);
                string sValue = whenlist[iIndex];
                if (sValue.Contains("/"))
                {
                    string[] pathParts = sValue.Split(new string[] { ("/") }, StringSplitOptions.RemoveEmptyEntries);
                    for (int j = 0; j < pathParts.Length; j++)
                    {
                        XmlElement nameElement = Doc.CreateElement("Name");
                        nameElement.InnerText = pathParts[j];
                        fieldSource.AppendChild(nameElement);
                    }
                }
                else
                {
                    XmlElement nameElement = Doc.CreateElement("Name");
                    nameElement.InnerText = sValue;
                    fieldSource.AppendChild(nameElement);
                }
            }
            sectionNode = (XmlElement)Doc.SelectSingleNode("FieldsMapping/What");
            if (sectionNode != null)
            {
                XmlElement newFieldsSource = Doc.CreateElement("FieldsSource");
                newFieldsSource.InnerText = "";
                sectionNode.AppendChild(newFieldsSource);
            }
            fieldsSource = (XmlElement)Doc.SelectSingleNode("FieldsMapping/What/FieldsSource");
            if (fieldsSource != null)
            {
                XmlElement detachedFieldsSource = Doc.CreateElement("FieldsSource");
                detachedFieldsSource.InnerText = "";
            }
            for (int iIndex = 0; iIndex < whatlist.Count; iIndex++)
            {
                XmlElement fieldSource = Doc.CreateElement("FieldSource");
                fieldSource.InnerText = "";
                fieldsSource.AppendChild(fieldSource);
                string sValue = whatlist[iIndex];
                if (sValue.Contains("/"))
                {
                    string[] pathParts = sValue.Split(new string[] { ("/") }, StringSplitOptions.RemoveEmptyEntries);
                    for (int j = 0; j < pathParts.Length; j++)
                    {
                        XmlElement nameElement = Doc.CreateElement("Name");
                        nameElement.InnerText = pathParts[j];
                        fieldSource.AppendChild(nameElement);
                    }
                }
                else
                {
                    XmlElement nameElement = Doc.CreateElement("Name");
                    nameElement.InnerText = sValue;
                    fieldSource.AppendChild(nameElement);
                }
            }
            sectionNode = (XmlElement)Doc.SelectSingleNode("FieldsMapping/Where");
            if (sectionNode != null)
            {
                XmlElement newFieldsSource = Doc.CreateElement("FieldsSource");
                newFieldsSource.InnerText = "";
                sectionNode.AppendChild(newFieldsSource);
            }
            fieldsSource = (XmlElement)Doc.SelectSingleNode("FieldsMapping/Where/FieldsSource");
            if (fieldsSource != null)
            {
                XmlElement detachedFieldsSource = Doc.CreateElement("FieldsSource");
                detachedFieldsSource.InnerText = "";
            }
            for (int iIndex = 0; iIndex < wherelist.Count; iIndex++)
            {
                XmlElement fieldSource = Doc.CreateElement("FieldSource");
                fieldSource.InnerText = "";
                fieldsSource.AppendChild(fieldSource);
                string sValue = wherelist[iIndex];
                if (sValue.Contains("/"))
                {
                    string[] pathParts = sValue.Split(new string[] { ("/") }, StringSplitOptions.RemoveEmptyEntries);
                    for (int j = 0; j < pathParts.Length; j++)
                    {
                        XmlElement nameElement = Doc.CreateElement("Name");
                        nameElement.InnerText = pathParts[j];
                        fieldSource.AppendChild(nameElement);
                    }
                }
                else
                {
                    XmlElement nameElement = Doc.CreateElement("Name");
                    nameElement.InnerText = sValue;
                    fieldSource.AppendChild(nameElement);
                }
            }
            sectionNode = (XmlElement)Doc.SelectSingleNode("FieldsMapping/Operation");
            if (sectionNode != null)
            {
                XmlElement newFieldsSource = Doc.CreateElement("FieldsSource");
                newFieldsSource.InnerText = "";
                sectionNode.AppendChild(newFieldsSource);
            }
            fieldsSource = (XmlElement)Doc.SelectSingleNode("FieldsMapping/Operation/FieldsSource");
            if (fieldsSource != null)
            {
                XmlElement detachedFieldsSource = Doc.CreateElement("FieldsSource");
                detachedFieldsSource.InnerText = "";
            }
            for (int iIndex = 0; iIndex < operationList.Count; iIndex++)
            {
                XmlElement fieldSource = Doc.CreateElement("FieldSource");
                fieldSource.InnerText = "";
                fieldsSource.AppendChild(fieldSource);
                string sValue = operationList[iIndex];
                if (sValue.Contains("/"))
                {
                    string[] pathParts = sValue.Split(new string[] { ("/") }, StringSplitOptions.RemoveEmptyEntries);
                    for (int j = 0; j < pathParts.Length; j++)
                    {
                        XmlElement nameElement = Doc.CreateElement("Name");
                        nameElement.InnerText = pathParts[j];
                        fieldSource.AppendChild(nameElement);
                    }
                }
                else
                {
                    XmlElement nameElement = Doc.CreateElement("Name");
                    nameElement.InnerText = sValue;
                    fieldSource.AppendChild(nameElement);
                }
            }
            // From, ObjectName and ObjectType are appended as new elements under FieldsMapping
            // only when the file does not have them yet; otherwise the emptied original is reused.
            sectionNode = (XmlElement)Doc.SelectSingleNode("FieldsMapping");
            if (sectionNode != null && Doc.SelectSingleNode("FieldsMapping/From") == null)
            {
                XmlElement newSection = Doc.CreateElement("From");
                newSection.InnerText = "";
                sectionNode.AppendChild(newSection);
            }
            // From, like the ObjectName and ObjectType sections after it, now exists whenever
            // FieldsMapping does.
            sectionNode = (XmlElement)Doc.SelectSingleNode("FieldsMapping/From");
            if (sectionNode != null)
            {
                XmlElement newFieldsSource = Doc.CreateElement("FieldsSource");
                newFieldsSource.InnerText = "";
                sectionNode.AppendChild(newFieldsSource);
            }
            fieldsSource = (XmlElement)Doc.SelectSingleNode("FieldsMapping/From/FieldsSource");
            if (fieldsSource != null)
            {
                XmlElement detachedFieldsSource = Doc.CreateElement("FieldsSource");
                detachedFieldsSource.InnerText = "";
            }
            for (int iIndex = 0; iIndex < fromList.Count; iIndex++)
            {
                XmlElement fieldSource = Doc.CreateElement("FieldSource");
                fieldSource.InnerText = "";
                fieldsSource.AppendChild(fieldSource);
                string sValue = fromList[iIndex];
                if (sValue.Contains("/"))
                {
                    string[] pathParts = sValue.Split(new string[] { ("/") }, StringSplitOptions.RemoveEmptyEntries);
                    for (int j = 0; j < pathParts.Length; j++)
                    {
                        XmlElement nameElement = Doc.CreateElement("Name");
                        nameElement.InnerText = pathParts[j];
                        fieldSource.AppendChild(nameElement);
                    }
                }
                else
                {
                    XmlElement nameElement = Doc.CreateElement("Name");
                    nameElement.InnerText = sValue;
                    fieldSource.AppendChild(nameElement);
                }
            }
            // ObjectName follows the same create-if-absent steps as From.
            sectionNode = (XmlElement)Doc.SelectSingleNode("FieldsMapping");
            if (sectionNode != null && Doc.SelectSingleNode("FieldsMapping/ObjectName") == null)
            {
                XmlElement newSection = Doc.CreateElement("ObjectName");
                newSection.InnerText = "";
                sectionNode.AppendChild(newSection);
            }
            sectionNode = (XmlElement)Doc.SelectSingleNode("FieldsMapping/ObjectName");
            if (sectionNode != null)
            {
                XmlElement newFieldsSource = Doc.CreateElement("FieldsSource");
                newFieldsSource.InnerText = "";
                sectionNode.AppendChild(newFieldsSource);
            }
            fieldsSource = (XmlElement)Doc.SelectSingleNode("FieldsMapping/ObjectName/FieldsSource");
            if (fieldsSource != null)
            {
                XmlElement detachedFieldsSource = Doc.CreateElement("FieldsSource");
                detachedFieldsSource.InnerText = "";
            }
            for (int iIndex = 0; iIndex < objectNameList.Count; iIndex++)
            {
                XmlElement fieldSource = Doc.CreateElement("FieldSource");
                fieldSource.InnerText = "";
                fieldsSource.AppendChild(fieldSource);
                string sValue = objectNameList[iIndex];
                if (sValue.Contains("/"))
                {
                    string[] pathParts = sValue.Split(new string[] { ("/") }, StringSplitOptions.RemoveEmptyEntries);
                    for (int j = 0; j < pathParts.Length; j++)
                    {
                        XmlElement nameElement = Doc.CreateElement("Name");
                        nameElement.InnerText = pathParts[j];
                        fieldSource.AppendChild(nameElement);
                    }
                }
                else
                {
                    XmlElement nameElement = Doc.CreateElement("Name");
                    nameElement.InnerText = sValue;
                    fieldSource.AppendChild(nameElement);
                }
            }
            // ObjectType follows the same create-if-absent steps as From.
            sectionNode = (XmlElement)Doc.SelectSingleNode("FieldsMapping");
            if (sectionNode != null && Doc.SelectSingleNode("FieldsMapping/ObjectType") == null)
            {
                XmlElement newSection = Doc.CreateElement("ObjectType");
                newSection.InnerText = "";
                sectionNode.AppendChild(newSection);
            }
            sectionNode = (XmlElement)Doc.SelectSingleNode("FieldsMapping/ObjectType");
            if (sectionNode != null)
            {
                XmlElement newFieldsSource = Doc.CreateElement("FieldsSource");
                newFieldsSource.InnerText = "";
                sectionNode.AppendChild(newFieldsSource);
            }
            fieldsSource = (XmlElement)Doc.SelectSingleNode("FieldsMapping/ObjectType/FieldsSource");
            if (fieldsSource != null)
            {
                XmlElement detachedFieldsSource = Doc.CreateElement("FieldsSource");
                detachedFieldsSource.InnerText = "";
            }
            for (int iIndex = 0; iIndex < objectTypeList.Count; iIndex++)
            {
                XmlElement fieldSource = Doc.CreateElement("FieldSource");
                fieldSource.InnerText = "";
                fieldsSource.AppendChild(fieldSource);
                string sValue = objectTypeList[iIndex];
                if (sValue.Contains("/"))
                {
                    string[] pathParts = sValue.Split(new string[] { ("/") }, StringSplitOptions.RemoveEmptyEntries);
                    for (int j = 0; j < pathParts.Length; j++)
                    {
                        XmlElement nameElement = Doc.CreateElement("Name");
                        nameElement.InnerText = pathParts[j];
                        fieldSource.AppendChild(nameElement);
                    }
                }
                else
                {
                    XmlElement nameElement = Doc.CreateElement("Name");
                    nameElement.InnerText = sValue;
                    fieldSource.AppendChild(nameElement);
                }

            }
            // Overwrites Mapping.xml in place. Nothing is saved if any earlier step threw.
            Doc.Save(DefaultMappingFileName);
        }
        
    }
}
