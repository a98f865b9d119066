/*
 * Pulls audit events from a REST endpoint using a Google OAuth token through Chilkat, saving each
 * returned page as a .json file in tick-named batch folders and dropping DeleteFlag.txt into a
 * folder once it is finished or collection stops. StartAudit pages repeatedly from a start time
 * persisted in ConnectorTimeStamp.txt, while CollectDelayedEvents fetches one fixed backlog
 * window. StartAudit never obtains a token itself but reuses the AccessToken field that
 * ValidateAuthentication or CollectDelayedEvents last stored. Status goes to the registry and
 * diagnostics to a size-capped log. Other members collect JSON field names into ObjNames and
 * rewrite a mapping XML file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Threading;
using Chilkat;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ConnectorInterfaces;
using Microsoft.Win32;
using System.Net.NetworkInformation;

namespace Clouds
{
    /// <summary>
    /// Instance fields carry the batch counter, the current batch folder, the access token and the
    /// collected field names from one call to the next.
    /// </summary>
    public class Type2 : IConnector
    {
        /// <summary>
        /// Sent as "limit" in every StartAudit and CollectDelayedEvents request body;
        /// ValidateAuthentication sends 1 instead.
        /// </summary>
        public const int nLimitRecords = 1000;
        /// <summary>
        /// Number of pages StartAudit writes into one batch folder before it flags that folder and
        /// opens a new one.
        /// </summary>
        public const int nLimitFiles = 1000;

        /// <summary>
        /// Checked only after a full StartAudit pass and its five-minute sleep. StopAudit clears it
        /// and nothing sets it back, so on the same instance a later StartAudit runs at most one
        /// pass before returning.
        /// </summary>
        private bool m_bContinueAudit = true;

        /// <summary>
        /// Expected as "&lt;AuthenticationToken&gt;value&lt;/AuthenticationToken&gt;"; StartAudit
        /// keeps only the text between the tags, and an empty string ends StartAudit with a failure
        /// status.
        /// </summary>
        public string AuthenticationString { get; set; }
        public string ComponentName { get; set; }
        public string ErrorString { get; set; }
        public string RefreshToken { get; set; }
        /// <summary>
        /// Raised with ComponentName on each return path of StartAudit once its try block has
        /// begun, whether the audit failed or ended normally.
        /// </summary>
        public event Action<string> StopNotification;
        /// <summary>
        /// The tagged properties from here on use the same wrapping: &lt;EndPoint&gt;,
        /// &lt;LogPath&gt;, &lt;RequestType&gt;, &lt;HeaderNameInfo&gt;,
        /// &lt;HeaderKeyValueInfo&gt;, &lt;ParameterNameInfo&gt; and &lt;ParameterKeyValueInfo&gt;.
        /// The fixed Substring offsets in StartAudit (10, 9, 13, 16, 20, 19, 23) equal the lengths
        /// of these opening tags, so each value must begin with its tag.
        /// </summary>
        public string EndPointName { get; set; }
        public string LogPath { get; set; }
        public string RequestType { get; set; }
        public string HeaderName { get; set; }
        public string HeaderKeyValue { get; set; }
        /// <summary>
        /// Comma-separated names; the values in ParameterKeyValue are paired with them by position.
        /// </summary>
        public string ParameterName { get; set; }
        public string ParameterKeyValue { get; set; }

        /// <summary>
        /// This counts pages written to the current batch folder. It is reset to 0 when a folder
        /// rolls over or the service reports no more pages.
        /// </summary>
        int m_iJSONFileCount = 0;
        /// <summary>
        /// Folder currently receiving pages. It is empty until StartAudit writes its first page,
        /// and the failure paths use it to flag whatever folder was last open.
        /// </summary>
        string m_TempFolderPath = "";

        /// <summary>
        /// start_time for the next StartAudit request, in yyyy-MM-ddTHH:mm:ssZ form. Before any
        /// request, StartAudit replaces the initial value with either the saved time stamp or the
        /// current UTC time.
        /// </summary>
        string strstartTime = DateTime.MinValue.ToString();
        string lAuthenticationString = "";
        /// <summary>
        /// Second-level key under the registry component key for every status value that StartAudit
        /// writes.
        /// </summary>
        string CloudComponentName = "Universal";
        /// <summary>
        /// Bearer token from the last successful ObtainAccessToken in ValidateAuthentication or
        /// CollectDelayedEvents. StartAudit attaches it as is, so it stays "" until one of those
        /// succeeds on this instance.
        /// </summary>
        string AccessToken = "";

        /// <summary>
        /// Tag-stripped copies of EndPointName, LogPath and RequestType, refreshed at the start of
        /// each StartAudit pass. lLogPath is sent as the request path, not used as a file location.
        /// </summary>
        string lEndPointName = "";
        string lLogPath = "";
        string lRequestType = "";

        /// <summary>
        /// Shared by all instances; WriteErrorLog fills it with the executing assembly's folder on
        /// first use.
        /// </summary>
        private static string m_LogPath = "";
       
        /// <summary>
        /// Runs until StopAudit. Each pass pages through the service from the persisted start time,
        /// one request per page, until a response ends with has_more false, then sleeps five
        /// minutes. Any failure returns false after recording the reason in the registry, flagging
        /// the open batch folder and raising StopNotification. It returns true only when
        /// m_bContinueAudit is false at the end of a pass.
        /// </summary>
        public bool StartAudit(string outFolderPath)
        {
            // Overwritten by each failure path; it keeps "Error: Unknown" on a normal finish.
            ErrorString = "Error: Unknown";
            // The time stamp file sits next to the output folder: the last seven characters of
            // outFolderPath are dropped and the file name appended, so "D:\Out\Batches" gives
            // "D:\Out\ConnectorTimeStamp.txt". This runs before the try, so a path shorter than
            // seven characters throws out of StartAudit without StopNotification.
            string strTimeStampFilePath = outFolderPath.Substring(0, outFolderPath.Length - 7);
            strTimeStampFilePath += "ConnectorTimeStamp.txt";
            try
            {
                bool bTimeStampRead = false;
                if (File.Exists(strTimeStampFilePath))
                {
                    // A saved value is the last event timestamp written by an earlier pass, so
                    // collection resumes where it left off.
                    strstartTime = File.ReadAllText(strTimeStampFilePath);
                    strstartTime.Trim();
                    DateTime datetimeValue;
                    // The parsed value is reformatted as UTC yyyy-MM-ddTHH:mm:ssZ. Text that does
                    // not parse is treated the same as a missing file.
                    if (DateTime.TryParse(strstartTime, out datetimeValue))
                    {
                        strstartTime = datetimeValue.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ");
                        bTimeStampRead = true;
                    }
                }
                // With no usable saved time, the run starts from now and persists that, so events
                // older than the first start are never fetched.
                if (!File.Exists(strTimeStampFilePath) || (!bTimeStampRead))
                {
                    strstartTime = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ");
                    File.WriteAllText(strTimeStampFilePath, strstartTime);
                }
                // One pass strips the tagged settings and then pages until caught up. The settings
                // are re-read on every pass, so property changes take effect at the next pass.
                do
                {
                    // Only the empty string is caught here. A null AuthenticationString fails at
                    // the Substring below and lands in the outer catch with the generic exception
                    // status.
                    if (AuthenticationString == "")
                    {
                        ErrorString = "Error: Got Null Authentication String";
                        {
                            string strcurTime = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                            string StrValue = "Data Collection failed on : " + strcurTime + ".\n Reason : Null Authentication String Encountered in Connector Section";
                            WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, StrValue);
                        }
                        // Flags the current batch folder only if it exists and has no flag yet, so
                        // the failure paths never flag a folder twice. Every failure path below
                        // repeats this block.
                        if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                        {
                            string strDeleteFlag = m_TempFolderPath + "\\" + "DeleteFlag.txt";
                            if (!File.Exists(strDeleteFlag))
                            {
                                File.AppendAllText(strDeleteFlag, "Delete");
                            }
                        }
                        StopNotification.Invoke(ComponentName);
                        return false;
                    }
                    // Offset 21 is the length of "<AuthenticationToken>". A missing closing tag
                    // makes IndexOf return -1 and the length negative, so Substring throws into
                    // the outer catch.
                    lAuthenticationString = AuthenticationString.Substring(21, AuthenticationString.IndexOf("</AuthenticationToken>") - 21);
                    lEndPointName = EndPointName.Substring(10, EndPointName.IndexOf("</EndPoint>") - 10);
                    lLogPath = LogPath.Substring(9, LogPath.IndexOf("</LogPath>") - 9);
                    lRequestType = RequestType.Substring(13, RequestType.IndexOf("</RequestType>") - 13);

                    try
                    {
                        // Paging loop: each iteration sends one request from strstartTime and
                        // writes the page. It then either advances strstartTime and continues, or
                        // breaks out.
                        while (true)
                        {
                            // A fresh Rest object for each page starts without the headers and
                            // query parameters added for the previous request.
                            Rest http = new Rest();
                            Global glob = new Global();
                            // The bundle unlock has to succeed before the Chilkat objects are
                            // used. A failure ends the whole audit with a licensing status.
                            bool success = glob.UnlockBundle("CHILKAT_UNLOCK_CODE_PLACEHOLDER");
                            if (!success)
                            {
                                ErrorString = "Error: Chilkat Licensing Error";
                                string strcurTime = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                                string StrValue = "Data Collection failed on : " + strcurTime + ".\n Reason : Rest Dependent Component Licensing Error";
                                WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, StrValue);
                                if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                                {
                                    string strDeleteFlag = m_TempFolderPath + "\\" + "DeleteFlag.txt";
                                    if (!File.Exists(strDeleteFlag))
                                    {
                                        File.AppendAllText(strDeleteFlag, "Delete");
                                    }
                                }
                                StopNotification.Invoke(ComponentName);
                                return false;
                            }
                           
                            // No token request happens here. The cached AccessToken is attached as
                            // is and is never refreshed within StartAudit.
                            Chilkat.AuthGoogle auth = new Chilkat.AuthGoogle();
                            auth.Scope = "https://www.googleapis.com/auth/cloud-platform";
                            auth.AccessToken = AccessToken;


                            bool bTls = true;
                            int EndPointPort = 443;
                            bool bAutoReconnect = true;
                            // The text after the first colon is the candidate port. For
                            // "host:8443", portText is "8443". With no colon, IndexOf
                            // gives -1, so the whole string is returned and the port stays 443.
                            string strHost = lEndPointName;
                            string portText = lEndPointName.Substring(lEndPointName.IndexOf(":") + 1);
                            if (lEndPointName.Contains(":"))
                            {
                                string[] colonSeparator = {":"};
                                string[] hostAndPort = lEndPointName.Split(colonSeparator, StringSplitOptions.RemoveEmptyEntries);
                                // Only a value with exactly two non-empty parts is split.
                                // "host:8443" connects to host on 8443, "host:" stays "host:" on
                                // 443, and "a:b:c" is left whole on 443. A non-numeric port makes
                                // Convert.ToInt32 throw into the inner catch.
                                if (hostAndPort.Length == 2)
                                {
                                    strHost = hostAndPort[0];
                                    if (hostAndPort[1] == portText)
                                    {
                                        EndPointPort = Convert.ToInt32(hostAndPort[1]);
                                    }
                                }
                            }
                            // A failed connect ends the audit rather than retrying the page.
                            success = http.Connect(strHost, EndPointPort, bTls, bAutoReconnect);
                            if (!success)
                            {
                                ErrorString = "Error: Unable to Connect to API endpoint";
                                string strcurTime = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                                string StrValue = "Data Collection failed on : " + strcurTime + ".\n Reason : Unable to Connect to API endpoint";
                                WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, StrValue);
                                if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                                {
                                    string strDeleteFlag = m_TempFolderPath + "\\" + "DeleteFlag.txt";
                                    if (!File.Exists(strDeleteFlag))
                                    {
                                        File.AppendAllText(strDeleteFlag, "Delete");
                                    }
                                }
                                StopNotification.Invoke(ComponentName);
                                return false;
                            }
                            http.SetAuthGoogle(auth);


                            // Body sent for each page:
                            // {"limit":1000,"time":{"start_time":strstartTime}}. AddObjectAt(-1)
                            // appends the "time" member at the end, so ObjectAt(Size - 1) returns
                            // it.
                            JsonObject jsonRequest = new JsonObject();
                            jsonRequest.AppendInt("limit", nLimitRecords);
                            jsonRequest.AddObjectAt(-1, "time");
                            JsonObject jsonTime = jsonRequest.ObjectAt(jsonRequest.Size - 1);
                            jsonTime.AddStringAt(-1, "start_time", strstartTime);
                            // Adding headers
                            string strHeaderName = HeaderName.Substring(16, HeaderName.IndexOf("</HeaderNameInfo>") - 16);
                            string strHeaderKeyValue = HeaderKeyValue.Substring(20, HeaderKeyValue.IndexOf("</HeaderKeyValueInfo>") - 20);

                            // Names and values are paired by index after splitting on commas and
                            // dropping empty entries, so a value cannot itself contain a comma. A
                            // values list shorter than the names list throws
                            // IndexOutOfRangeException into the inner catch.
                            string[] HeadernameArray = strHeaderName.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                            string[] HeaderKeyValueArray = strHeaderKeyValue.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                            for (int iheader = 0; iheader < HeadernameArray.Length; iheader++)
                            {
                                http.AddHeader(HeadernameArray[iheader], HeaderKeyValueArray[iheader]);
                            }

                            // Adding Parameters
                            string strParamName = ParameterName.Substring(19, ParameterName.IndexOf("</ParameterNameInfo>") - 19);
                            string strParamKeyValue = ParameterKeyValue.Substring(23, ParameterKeyValue.IndexOf("</ParameterKeyValueInfo>") - 23);

                            // Query parameters are split and paired by index exactly like the
                            // headers above.
                            string[] ParamNameArray = strParamName.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                            string[] ParamValueArray = strParamKeyValue.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                            for (int iParam = 0; iParam < ParamNameArray.Length; iParam++)
                            {
                                http.AddQueryParam(ParamNameArray[iParam], ParamValueArray[iParam]);
                            }

                            // lRequestType is the HTTP verb and lLogPath the request path. A null
                            // result means the request itself failed.
                            string strOutputJSON = http.FullRequestString(lRequestType, lLogPath, jsonRequest.Emit());
                            if (strOutputJSON == null)
                            {
                                ErrorString = "Error: Null JSON Output Encountered";
                                string strcurTime = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                                string StrValue = "Data Collection failed on : " + strcurTime + ".\n Reason : Null JSON Output Encountered";
                                WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, StrValue);
                                if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                                {
                                    string strDeleteFlag = m_TempFolderPath + "\\" + "DeleteFlag.txt";
                                    if (!File.Exists(strDeleteFlag))
                                    {
                                        File.AppendAllText(strDeleteFlag, "Delete");
                                    }
                                }
                                StopNotification.Invoke(ComponentName);
                                return false;
                            }
                            // An "Error" prefix or an HTML page counts as failure before the
                            // status code is even read.
                            if (strOutputJSON.StartsWith("Error") || strOutputJSON.StartsWith("<!DOCTYPE"))
                            {
                                ErrorString = "Error: Erroneous JSON Output Encountered";
                                string strcurTime = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                                string StrValue = "Data Collection failed on : " + strcurTime + ".\n Reason : Erroneous JSON Output Encountered";
                                WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, StrValue);
                                if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                                {
                                    string strDeleteFlag = m_TempFolderPath + "\\" + "DeleteFlag.txt";
                                    if (!File.Exists(strDeleteFlag))
                                    {
                                        File.AppendAllText(strDeleteFlag, "Delete");
                                    }
                                }
                                StopNotification.Invoke(ComponentName);
                                return false;
                            }
                            else
                            {
                                // Only codes above 399 fail here. Any other code lets the body be
                                // saved and parsed for paging.
                                int iResponseCode = http.ResponseStatusCode;
                                if (iResponseCode > 399)
                                {
                                    ErrorString = "Error: REST error response code encountered";
                                    DateTime curTime = DateTime.Now;
                                    // This message writes the time as yyyy/MM/dd, unlike the
                                    // MM/dd/yyyy used by the other status messages.
                                    string dateVal = string.Format("{0}/{1}/{2} {3}:{4}:{5}", curTime.Year.ToString(), curTime.Month.ToString("00"), curTime.Day.ToString("00"), curTime.Hour.ToString("00"), curTime.Minute.ToString("00"), curTime.Second.ToString("00"));
                                    string StrValue = "Data Collection failed on : " + dateVal + ".\n Reason : Internet Connection/Cloud is not available or user is not authorized";
                                    WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, StrValue);
                                    if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                                    {
                                        string strDeleteFlag = m_TempFolderPath + "\\" + "DeleteFlag.txt";
                                        if (!File.Exists(strDeleteFlag))
                                        {
                                            File.AppendAllText(strDeleteFlag, "Delete");
                                        }
                                    }
                                    StopNotification.Invoke(ComponentName);
                                    return false;
                                }
                            }
                            // A new tick-named folder opens whenever the counter is 0. That
                            // happens on the first page of an instance, after 1000 pages (1000 %
                            // 1000 is 0, and the counter then resets to 0), and on the first page
                            // after a has_more false reset. The pages of one pass can therefore
                            // span several folders.
                            if (m_iJSONFileCount % nLimitFiles == 0 || m_iJSONFileCount == 0)            // 1000 Json Files in one folder
                            {
                                m_TempFolderPath = outFolderPath + "\\" + DateTime.Now.Ticks.ToString();
                                if (!Directory.Exists(m_TempFolderPath))
                                {
                                    Directory.CreateDirectory(m_TempFolderPath);
                                }
                                if (m_iJSONFileCount % nLimitFiles == 0)
                                {
                                    // Resetting keeps file numbering per folder at 0 to 999 and
                                    // lets the rollover test fire again after the next 1000 pages.
                                    m_iJSONFileCount = 0;
                                }
                            }
                            // An empty body writes nothing. It then matches neither has_more
                            // suffix below, which ends the audit with false.
                            if (!String.IsNullOrEmpty(strOutputJSON))
                            {
                                JsonObject jsonObj = new JsonObject();
                                jsonObj.Load(strOutputJSON);
                                jsonObj.EmitCompact = false;
                                // Names are prefix_<counter>_<ticks>. The ticks are read
                                // separately for each name, so the .txt and .json names need not
                                // share them.
                                string strTxtFilePath = m_TempFolderPath + @"\Lepide_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + @".txt";
                                string strJsonFilePath = m_TempFolderPath + @"\Lepide_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + @".json";

                                // The page is written under a .txt name and then moved, so a .json
                                // file of this name only appears once its full content is on disk.
                                // If the .json name already exists or the move throws, the page
                                // stays as .txt and the error is ignored.
                                File.AppendAllText(strTxtFilePath, strOutputJSON);

                                try
                                {
                                    if (!File.Exists(strJsonFilePath))
                                    {
                                        File.Move(strTxtFilePath, strJsonFilePath);
                                    }
                                }
                                catch (Exception ex)
                                {
                                }
                                m_iJSONFileCount++;
                                // When the counter reaches 1000, the folder gets its
                                // DeleteFlag.txt, and the rollover above opens a new one for the
                                // next page.
                                if (m_iJSONFileCount == nLimitFiles)
                                {
                                    string strDeleteFlag = m_TempFolderPath + "\\" + "DeleteFlag.txt";
                                    File.AppendAllText(strDeleteFlag, "Delete");
                                }
                                {
                                    // Each saved page records a success time under AG_COMM and the
                                    // same time under DP_DB, so the registry shows when the last
                                    // page was collected.
                                    string strcurTime = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                                    string StrValue = "Data Collection Successful on : " + strcurTime;
                                    WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, StrValue);
                                    WriteStatusintoRegistry(ComponentName, CloudComponentName, "DP_DB", "DP_DB", strcurTime);
                                }
                                
                            }
                            // Paging is decided by literal text at the end of the raw body, which
                            // must end exactly with "has_more": true} or "has_more": false}, with
                            // one space after the colon. Any other layout, such as no space or a
                            // trailing newline, falls into the last branch and ends the audit with
                            // false.
                            if (strOutputJSON.EndsWith("\"has_more\": true}"))
                            {
                                // Resumes from the last "timestamp" in the page. index + 13 skips
                                // the 11 characters of timestamp": plus a space and the opening
                                // quote, and the text up to the next ", is kept, so
                                // ..."timestamp": "T1", "x"... leaves T1. If either marker is
                                // missing, the loop breaks with the start time unchanged and the
                                // next pass repeats this request.
                                int index = strOutputJSON.LastIndexOf("timestamp\":");
                                if (index != -1)
                                {
                                    strOutputJSON = strOutputJSON.Remove(0, index + 13);
                                    int iMemberindex = strOutputJSON.IndexOf("\",");
                                    if (iMemberindex != -1)
                                    {
                                        strstartTime = strOutputJSON.Remove(iMemberindex);
                                        File.WriteAllText(strTimeStampFilePath, strstartTime);
                                    }
                                    else
                                        break;
                                }
                                else
                                    break;
                            }
                            else if (strOutputJSON.EndsWith("\"has_more\": false}"))
                            {
                                // Last page of a pass: the counter resets so the next pass opens a
                                // new folder. This folder is flagged without the existence check
                                // the failure paths use.
                                m_iJSONFileCount = 0;
                                string strDeleteFlag = m_TempFolderPath + "\\" + "DeleteFlag.txt";
                                File.AppendAllText(strDeleteFlag, "Delete");

                                int index = strOutputJSON.LastIndexOf("timestamp\":");
                                if (index == -1)
                                    break;

                                strOutputJSON = strOutputJSON.Remove(0, index + 13);
                                int iMemberindex = strOutputJSON.IndexOf("\",");
                                if (iMemberindex == -1)
                                    break;

                                strstartTime = strOutputJSON.Remove(iMemberindex);
                                File.WriteAllText(strTimeStampFilePath, strstartTime);
                                break;
                            }
                            else
                            {
                                // An unrecognized body ends the audit without writing a registry
                                // status, unlike the other failure paths.
                                if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                                {
                                    string strDeleteFlag = m_TempFolderPath + "\\" + "DeleteFlag.txt";
                                    if (!File.Exists(strDeleteFlag))
                                    {
                                        File.AppendAllText(strDeleteFlag, "Delete");
                                    }
                                }
                                StopNotification.Invoke(ComponentName);
                                return false;
                            }

                            // One second between the pages of a pass.
                            Thread.Sleep(1000);

                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception inside a pass ends the audit here, including a bad port, a
                        // header or parameter tag without its closing tag, or mismatched name and
                        // value lists.
                        ErrorString = ex.ToString();
                        
                        string strcurTime = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                        string StrValue = "Data Collection failed on : " + strcurTime + ".\n Reason : Exception encountered in Connector Section";
                        WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, StrValue);
                        if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                        {
                            string strDeleteFlag = m_TempFolderPath + "\\" + "DeleteFlag.txt";
                            if (!File.Exists(strDeleteFlag))
                            {
                                File.AppendAllText(strDeleteFlag, "Delete");
                            }
                        }
                        StopNotification(ComponentName);
                        return false;
                    }
                    // Five minutes (300000 ms) between passes. StopAudit is noticed only after
                    // this sleep, so StartAudit can take up to five minutes to return.
                    Thread.Sleep(300000);
                    GC.Collect();
                } while (m_bContinueAudit);
            }
            catch (Exception exp)
            {
                // Catches errors outside the paging loop, such as a missing closing tag in the
                // authentication, endpoint, log path or request type settings, or a time stamp
                // file that cannot be read or written.
                ErrorString = exp.ToString();
                string strcurTime = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                string StrValue = "Data Collection failed on : " + strcurTime + ".\n Reason : Exception encountered in Connector Section";
                WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, StrValue);
                if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                {
                    string strDeleteFlag = m_TempFolderPath + "\\" + "DeleteFlag.txt";
                    if (!File.Exists(strDeleteFlag))
                    {
                        File.AppendAllText(strDeleteFlag, "Delete");
                    }
                }
                StopNotification.Invoke(ComponentName);
                return false;
            }
            // A normal stop removes the saved start time, so the next StartAudit begins from the
            // current time rather than resuming.
            File.Delete(strTimeStampFilePath);
            if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
            {
                string strDeleteFlag = m_TempFolderPath + "\\" + "DeleteFlag.txt";
                if (!File.Exists(strDeleteFlag))
                {
                    File.AppendAllText(strDeleteFlag, "Delete");
                }
            }
            StopNotification.Invoke(ComponentName);
            return true;
        }

        public bool StopAudit()
        {
            // Only sets the flag and returns true at once. StartAudit notices it after finishing
            // its current pass and five-minute sleep.
            m_bContinueAudit = false;
            return true;
        }

        /// <summary>
        /// Fetches one backlog window, from 70 to 10 minutes before now in UTC, into a new
        /// tick-named folder under outFolderPath. It pages on has_more like StartAudit but never
        /// touches the time stamp file. Returns "Success" or an error text, and every return inside
        /// the try first flags the folder with DeleteFlag.txt.
        /// </summary>
        public string CollectDelayedEvents(string authenticationString, string outFolderPath, string endPointString, string logPathString,
           string requestType, string headerKeyName, string headerkeyValue, string parameterKeyName, string parameterkeyValue)
        {

            string returnString = "Success";

            string tempPath = outFolderPath + @"\" + DateTime.Now.Ticks.ToString();
            if (!Directory.Exists(tempPath))
            {
                Directory.CreateDirectory(tempPath);
            }
            string deleteFileName = tempPath + @"\" + "DeleteFlag.txt";
            // TimeFile.txt records the window as two lines, start then end, both in
            // yyyy-MM-ddTHH:mm:ssZ. At 12:00 UTC, for example, it holds a start of 10:50 and an
            // end of 11:50.
            string backlogDetailsFilePath = tempPath + @"\" + "TimeFile.txt";
            string strStartTime = DateTime.UtcNow.AddHours(-1).AddMinutes(-10).ToString(@"yyyy-MM-ddTHH:mm:ssZ");
            string strEndTime = DateTime.UtcNow.AddMinutes(-10).ToString(@"yyyy-MM-ddTHH:mm:ssZ");
            File.AppendAllText(backlogDetailsFilePath, strStartTime);
            File.AppendAllText(backlogDetailsFilePath, "\r\n");
            File.AppendAllText(backlogDetailsFilePath, strEndTime);

            try
            {
                // Reachability is checked before any argument is validated.
                if (pingCloud(endPointString) != IPStatus.Success)
                {
                    returnString = "Error: Failed to ping Cloud";
                    File.AppendAllText(deleteFileName, "Delete");
                    return returnString;
                }

                // if end point is empty then return.
                if( authenticationString == "" || endPointString == "" || logPathString == "" || requestType == "" )
                {
                    // Each check overwrites ErrorString, so when several inputs are empty the last
                    // one checked wins. An empty endpoint and authentication give the
                    // authentication message, and an empty requestType overrides all the others.
                    if (endPointString == "") {
                        ErrorString = "Error: Got Null EndPoint String";
                    }
                    if (authenticationString == "") {
                        ErrorString = "Error: Got Null Authentication String";
                    }
                    if (logPathString == "") {
                        ErrorString = "Error: Got Null LogPath String";
                    }
                    if (requestType == "") {
                        ErrorString = "Error: Got Null Http Request String";
                    }
                    File.AppendAllText(deleteFileName, "Delete");
                    return ErrorString; 
                }
                
                // These locals shadow the fields of the same names, so the StartAudit settings
                // stay unchanged. The endpoint is used as given without tag stripping, while the
                // other three strings must carry their tags. The stripped authentication value is
                // a path to a JSON key file.
                string lAuthenticationString = authenticationString.Substring(21, authenticationString.IndexOf("</AuthenticationToken>") - 21);
                string lEndPointName = endPointString;
                string lLogPath = logPathString.Substring(9, logPathString.IndexOf("</LogPath>") - 9);
                string lRequestType = requestType.Substring(13, requestType.IndexOf("</RequestType>") - 13);

                try
                {
                    while (true)
                    {
                        Rest http = new Rest();
                        Global glob = new Global();
                        bool success = glob.UnlockBundle("CHILKAT_UNLOCK_CODE_PLACEHOLDER");
                        if (!success)
                        {
                            returnString = "Error: Chilkat Licensing Error";
                            File.AppendAllText(deleteFileName, "Delete");
                            return returnString;
                        }

                        // The key file is read as UTF-8 text on every page. A read failure is
                        // reported with the connect error text.
                        Chilkat.FileAccess fac = new Chilkat.FileAccess();
                        string jsonFile = fac.ReadEntireTextFile(lAuthenticationString, "utf-8");
                        if (!fac.LastMethodSuccess)
                        {
                            returnString = "Error: Unable to Connect to API endpoint";
                            File.AppendAllText(deleteFileName, "Delete");
                            return returnString;
                        }

                        // The service-account key requests a token for the cloud-platform scope,
                        // valid for 3600 seconds.
                        Chilkat.AuthGoogle auth = new Chilkat.AuthGoogle();
                        auth.JsonKey = jsonFile;
                        auth.Scope = "https://www.googleapis.com/auth/cloud-platform";
                        auth.ExpireNumSeconds = 3600;
                        // Host and port of "host:port", split as in StartAudit.
                        string strHost = lEndPointName;
                        int nEndPointPort = 443;
                        if (lEndPointName.Contains(":"))
                        {
                            string[] hostAndPort = lEndPointName.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
                            if (hostAndPort.Length == 2)
                            {
                                strHost = hostAndPort[0];
                                if (hostAndPort[1] == lEndPointName.Substring(lEndPointName.IndexOf(":") + 1))
                                {
                                    nEndPointPort = Convert.ToInt32(hostAndPort[1]);
                                }
                            }
                        }
                        // The token exchange uses its own TLS socket to strHost on port 443 with a
                        // 5000 ms timeout, whatever port the endpoint string names.
                        Chilkat.Socket socket = new Chilkat.Socket();
                        success = socket.Connect(strHost, 443, true, 5000);

                        if (!success)
                        {
                            returnString = "Error: Unable to Connect to API endpoint";
                            File.AppendAllText(deleteFileName, "Delete");
                            return returnString;
                        }

                        success = auth.ObtainAccessToken(socket);

                        if (!success)
                        {
                            returnString = "Error: Unable to Connect to API endpoint";
                            File.AppendAllText(deleteFileName, "Delete");
                            return returnString;
                        }
                        // Stored in the field so that a later StartAudit on this instance can
                        // reuse the token.
                        AccessToken = auth.AccessToken;
                        bool bTls = true;
                        bool bAutoReconnect = true;
                        // The REST connection uses the parsed port, unlike the token socket above.
                        success = http.Connect(strHost, nEndPointPort, bTls, bAutoReconnect);
                        if (!success)
                        {
                            ErrorString = "Please check the internet connection.";
                            File.AppendAllText(deleteFileName, "Delete");
                            return ErrorString;
                        }
                        success = http.SetAuthGoogle(auth);

                        // Unlike StartAudit, the body also bounds the window with end_time:
                        // {"limit":1000,"time":{"start_time":..,"end_time":..}}.
                        JsonObject jsonRequest = new JsonObject();
                        jsonRequest.AppendInt("limit", nLimitRecords);
                        jsonRequest.AddObjectAt(-1, "time");
                        JsonObject jsonTime = jsonRequest.ObjectAt(jsonRequest.Size - 1);
                        jsonTime.AddStringAt(-1, "start_time", strStartTime);
                        jsonTime.AddStringAt(-1, "end_time", strEndTime);

                        // Adding headers
                        string strHeaderName = headerKeyName.Substring(16, headerKeyName.IndexOf("</HeaderNameInfo>") - 16);
                        string strHeaderKeyValue = headerkeyValue.Substring(20, headerkeyValue.IndexOf("</HeaderKeyValueInfo>") - 20);

                        string[] HeadernameArray = strHeaderName.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        string[] HeaderKeyValueArray = strHeaderKeyValue.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int iheader = 0; iheader < HeadernameArray.Length; iheader++)
                        {
                            http.AddHeader(HeadernameArray[iheader], HeaderKeyValueArray[iheader]);
                        }

                        // Adding Parameters
                        string strParamName = parameterKeyName.Substring(19, parameterKeyName.IndexOf("</ParameterNameInfo>") - 19);
                        string strParamKeyValue = parameterkeyValue.Substring(23, parameterkeyValue.IndexOf("</ParameterKeyValueInfo>") - 23);

                        string[] ParamNameArray = strParamName.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        string[] ParamValueArray = strParamKeyValue.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int iParam = 0; iParam < ParamNameArray.Length; iParam++)
                        {
                            http.AddQueryParam(ParamNameArray[iParam], ParamValueArray[iParam]);
                        }
                        string strOutputJSON = http.FullRequestString(lRequestType, lLogPath, jsonRequest.Emit());
                        if (strOutputJSON == null)
                        {
                            returnString = "Error: Null JSON Output Encountered";
                            File.AppendAllText(deleteFileName, "Delete");
                            return returnString;
                        }
                        // Only an "Error" prefix is rejected here, not an HTML page. The caller
                        // gets Chilkat's LastErrorText rather than returnString.
                        if (strOutputJSON.StartsWith("Error"))
                        {
                            returnString = "Error: Erroneous JSON Output Encountered";
                            File.AppendAllText(deleteFileName, "Delete");
                            return http.LastErrorText; 
                        }
                        else
                        {
                            int IStatusCode = http.ResponseStatusCode;
                            if (IStatusCode > 399)
                            {
                                returnString = "Error: REST error response code encountered";
                                File.AppendAllText(deleteFileName, "Delete");
                                return returnString; 
                            }
                        }
                        
                        if (!String.IsNullOrEmpty(strOutputJSON))
                        {
                            JsonObject jsonObj = new JsonObject();
                            jsonObj.Load(strOutputJSON);
                            jsonObj.EmitCompact = false;
                            // Only pages whose "events" array is non-empty are saved.
                            // m_iJSONFileCount is read for the file name but not changed, so file
                            // names here differ only by ticks.
                            int iEventsCount = jsonObj.SizeOfArray("events");
                            if (iEventsCount > 0)
                            {
                                string strTxtFilePath = tempPath + @"\Lepide_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + @".txt";
                                string strJsonFilePath = tempPath + @"\Lepide_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + @".json";

                                // Written as .txt and then moved to .json, the same way StartAudit
                                // saves its pages.
                                File.AppendAllText(strTxtFilePath, strOutputJSON);

                                try
                                {
                                    if (!File.Exists(strJsonFilePath))
                                    {
                                        File.Move(strTxtFilePath, strJsonFilePath);
                                    }
                                }
                                catch (Exception ex)
                                {
                                }
                            }
                        }

                        //Find start time from the output string and modify the start time variable which would be used in next interation
                        if (strOutputJSON.EndsWith("\"has_more\": true}"))
                        {
                            // Moves strStartTime to the last event timestamp, parsed as in
                            // StartAudit. end_time stays fixed and nothing is persisted.
                            int index = strOutputJSON.LastIndexOf("timestamp\":");
                            if (index != -1)
                            {
                                strOutputJSON = strOutputJSON.Remove(0, index + 13);
                                int iMemberindex = strOutputJSON.IndexOf("\",");
                                if (iMemberindex != -1)
                                {
                                    strStartTime = strOutputJSON.Remove(iMemberindex);
                                }
                                else
                                    break;
                            }
                            else
                                break;
                        }
                        else if (strOutputJSON.EndsWith("\"has_more\": false}"))
                        {
                            // End of the window: the loop ends and the method reports success.
                            break;
                        }
                        else
                        {
                            returnString = "Error: unwanted Format for JSON Output string encountered";
                            File.AppendAllText(deleteFileName, "Delete");
                            return returnString;
                        }

                        Thread.Sleep(1000);

                    }
                }
                catch (Exception ex)
                {
                    returnString = ex.ToString();
                    File.AppendAllText(deleteFileName, "Delete");
                    return returnString;
                }

                GC.Collect();

            }
            catch (Exception exp)
            {
                returnString = exp.ToString();
                File.AppendAllText(deleteFileName, "Delete");
                return returnString;
            }
            // Normal completion flags the backlog folder as well.
            File.AppendAllText(deleteFileName, "Delete");
            return "Success";
        }

        /// <summary>
        /// Checks settings by taking a token and sending one request with limit 1; the strings here
        /// are plain, not tag-wrapped. authenticationString is the key file path, endPointString is
        /// host or host:port, logPathString is the request path and requestType the verb. Returns
        /// true only for a 200 response with a non-empty body that does not begin with Error, an
        /// HTML doctype, CR or LF. ErrorString explains any false.
        /// </summary>
        public bool ValidateAuthentication(string endPointString, string authenticationString, string logPathString, string requestType,
            string headerKeyName, string headerkeyValue, string parameterKeyName, string parameterkeyValue, out string UserListjson)
        {
            bool success = true;
            ErrorString = "Error: Unknown";
            UserListjson = "";
            // Every step is logged through WriteErrorLog, including the full response body on
            // success and on error.
            WriteErrorLog("Enter in ValidateAuthentication -> " + endPointString);

            // Split once up front and paired by index below; empty entries are dropped before
            // pairing.
            string[] HeadernameArray = headerKeyName.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            string[] HeaderKeyValueArray = headerkeyValue.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            // Adding Parameters
            string[] ParamNameArray = parameterKeyName.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            string[] ParamValueArray = parameterkeyValue.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            
            Rest http = new Rest();
            try
            {
                Global glob = new Global();
                success = glob.UnlockBundle("CHILKAT_UNLOCK_CODE_PLACEHOLDER");
                if (!success)
                {
                    ErrorString = "License failure, Please contact support@vendor.example.";
                    WriteErrorLog("Chilkat License Failed");
                    return success;
                }

                Chilkat.Socket socket = new Chilkat.Socket();
                // The token socket gets endPointString before the host:port split below, always on
                // port 443 with TLS and a 5000 ms timeout.
                bool authSuccess = socket.Connect(endPointString, 443, true, 5000);

                if (!authSuccess)
                {
                    ErrorString = "Unable to connect to cloud.";
                    WriteErrorLog("Unable to connect to cloud.");
                    return false;
                }

                Chilkat.FileAccess fac = new Chilkat.FileAccess();
                string jsonFile = fac.ReadEntireTextFile(authenticationString, "utf-8");
                if (!fac.LastMethodSuccess)
                {
                    ErrorString = "Access Token not found.";
                    WriteErrorLog("Access Token not found.");
                    return false;
                }

                Chilkat.AuthGoogle auth = new Chilkat.AuthGoogle();
                auth.JsonKey = jsonFile;
                auth.Scope = "https://www.googleapis.com/auth/cloud-platform";
                auth.ExpireNumSeconds = 3600;
                authSuccess = auth.ObtainAccessToken(socket);
                if (!authSuccess)
                {
                    ErrorString = "Access Token not found.";
                    return false;
                }
                // Cached for later StartAudit calls on this instance.
                AccessToken = auth.AccessToken;
                bool bTls = true;
                int EndPortInt = 443;
                string portText = endPointString.Substring(endPointString.IndexOf(":") + 1);
                if (endPointString.Contains(":"))
                {
                    string[] colonSeparator = { ":" };
                    string[] hostAndPort = endPointString.Split(colonSeparator, StringSplitOptions.RemoveEmptyEntries);
                    if (hostAndPort.Length == 2)
                    {
                        // endPointString itself is overwritten with the host part, split the same
                        // way as in StartAudit.
                        endPointString = hostAndPort[0];
                        if (hostAndPort[1] == portText)
                        {
                            EndPortInt = Convert.ToInt32(hostAndPort[1]);
                        }
                    }
                }

                bool bAutoReconnect = true;

                success = http.Connect(endPointString, EndPortInt, bTls, bAutoReconnect);
                if (!success)
                {
                    ErrorString = "Please check the internet connection/endpoint.";
                    WriteErrorLog("End Point is not connected : ");
                    return success;
                }
                    
                authSuccess = http.SetAuthGoogle(auth);

                JsonObject jsonRequest = new JsonObject();
                // No time filter is sent, only {"limit":1}.
                jsonRequest.AppendInt("limit", 1);
                for (int iheader = 0; iheader < HeadernameArray.Length; iheader++)
                {
                    http.AddHeader(HeadernameArray[iheader], HeaderKeyValueArray[iheader]);
                }
                for (int iParam = 0; iParam < ParamNameArray.Length; iParam++)
                {
                    http.AddQueryParam(ParamNameArray[iParam], ParamValueArray[iParam]);
                }
                string strOutputJSON = http.FullRequestString(requestType, logPathString, jsonRequest.Emit());
                // If Type3.ValidateJSON accepts the body, UserListjson gets ParseJson's result;
                // otherwise it gets the raw body. This happens before the status check, so
                // UserListjson is filled even when the method returns false.
                Type3 parser = new Type3();
                if( parser.ValidateJSON(strOutputJSON) )
                    UserListjson = parser.ParseJson(strOutputJSON);
                else
                    UserListjson = strOutputJSON;

                // A non-200 status takes its message from ErrorCodeParse. A null body at this
                // point throws on ToString and ends in the catch with the generic message.
                int iStatusCode = http.ResponseStatusCode;
                WriteErrorLog("Response Status Code -> " + iStatusCode.ToString());
                if (iStatusCode != 200)
                {
                    ErrorString = parser.ErrorCodeParse(iStatusCode);
                    WriteErrorLog("OutPut With Error  -> " + strOutputJSON.ToString());
                    return false;
                }
                if (strOutputJSON == null || strOutputJSON == "")
                {
                    ErrorString = "Please provide a valid input.";
                    WriteErrorLog("OutPut is Null or Empty -> ");
                    return false;
                }
                else if (strOutputJSON.StartsWith("Error") ||  strOutputJSON.StartsWith("<!DOCTYPE") ||  strOutputJSON.StartsWith("\r") || strOutputJSON.StartsWith("\n"))
                {
                    ErrorString = "Please provide a valid input.";
                    WriteErrorLog("OutPut With Error  -> " + strOutputJSON);
                    return false;
                }
                WriteErrorLog("OutPut -> " + strOutputJSON);
            }
            catch (Exception ex)
            {
                ErrorString = "Please provide a valid input.";
                WriteErrorLog("Exception in Validation -> " + ex.Message);
                return false;
            }

            // success holds the Connect result at this point, which is true.
            return success;
        }

        /// <summary>
        /// Lists team members by POSTing an empty JSON object to a fixed path on port 443, with the
        /// tag-stripped token used directly as a Bearer token. Returns the body only for status 200
        /// when it does not start with Error; otherwise, including an unreachable network or an
        /// exception, it returns "". The tag stripping runs before any check, so a value without
        /// the closing tag throws out of this method.
        /// </summary>
        public string GetUsersDetail(string endPointString, string authenticationString)
        {
            string tokenValue = authenticationString.Substring(21, authenticationString.IndexOf("</AuthenticationToken>") - 21);
            string usersDetailOutput = "";
            
            if (pingCloud(endPointString) == IPStatus.Success)
            {
                Rest http = new Rest();
                try
                {
                    Global glob = new Global();
                    if (glob.UnlockBundle("CHILKAT_UNLOCK_CODE_PLACEHOLDER"))
                    {
                        bool usessl = true;
                        int port = 443;
                        bool bAutoReconnect = true;
                        if (http.Connect(endPointString, port, usessl, bAutoReconnect))
                        {
                            JsonObject json = new JsonObject();
                            // Only these two headers are sent, and the token follows "Bearer "
                            // exactly as stripped.
                            http.AddHeader("Content-Type", "application/json");
                            http.AddHeader("Authorization", "Bearer " + tokenValue);
                            string strOutputJSON = http.FullRequestString("POST", "/2/team/members/list", json.Emit());
                            int iStatusCode = http.ResponseStatusCode;
                            if (strOutputJSON != null && strOutputJSON.StartsWith("Error") == false && iStatusCode == 200)
                            {
                                usersDetailOutput = strOutputJSON;
                                return usersDetailOutput;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    return "";
                }
            }
            
            return usersDetailOutput;
        }
        
        /// <summary>
        /// Pings the fixed host set below up to three times with a 32-byte zero buffer and a 3000
        /// ms timeout, retrying only on TimedOut. Returns the last reply status. Any exception,
        /// such as a name that cannot be resolved, returns BadDestination.
        /// </summary>
        public IPStatus pingCloud(string strEndPointName)
        {
            try
            {
                Ping ping = new Ping();
                string address = "google.com";
                byte[] buffer = new byte[32];
                int timeout = 3000;
                PingOptions pingOptions = new PingOptions();
                PingReply reply = ping.Send(address, timeout, buffer, pingOptions);
                if (reply.Status == IPStatus.TimedOut)
                {
                    reply = ping.Send(address, timeout, buffer, pingOptions);
                    if (reply.Status == IPStatus.TimedOut)
                    {
                        reply = ping.Send(address, timeout, buffer, pingOptions);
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
        /// This writes one string value at HKLM\SOFTWARE[\Wow6432Node]\SysazoAuditor
        /// Suite\SysazoAuditor Suite\ActLogs\&lt;component&gt;\&lt;type&gt;\&lt;node&gt;. Every
        /// level is created if missing.
        /// </summary>
        public bool WriteStatusintoRegistry(string strComponentName, string strComponentType, string strNode, string strKeyName, string strKeyValue)
        {
            // On a 64-bit OS the path goes under Wow6432Node. Each level is created and then
            // reopened writable, which needs write access to HKLM. Exceptions are not caught here,
            // so a registry failure reaches the caller, and the method returns true whenever it
            // returns.
            if (Environment.Is64BitOperatingSystem)
            {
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
                // Stored as a string (REG_SZ) value, replacing any earlier value of that name.
                key.SetValue(strKeyName, strKeyValue);
            }
            else
            {
                RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software", true);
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
        /// Field paths collected by GetFieldNames across all calls. Nothing clears it, so
        /// GetNodeInformation also returns names found in earlier inputs.
        /// </summary>
        List<string> ObjNames = new List<string>();
        
        /// <summary>
        /// Collects field paths from a sample JSON text into ObjNames and returns that shared list.
        /// </summary>
        public List<string> GetNodeInformation( string jsonStr )
        {
            List<string> ListOfMultipleValues = new List<string>();
            // Every ".tag" in the text, in keys and values alike, becomes "dotTag" before parsing,
            // so such keys are reported as dotTag.
            jsonStr = jsonStr.Replace(".tag", "dotTag");
            JObject jobj = null;
            try
            {
                jobj = JObject.Parse(jsonStr);
            }
            catch (Exception ex)
            {

            }
            // Text that is not a JSON object is tried as an array and wrapped as {"root":[...]},
            // so an array reaches GetFieldNames inside an object. Text that is neither is passed
            // on unchanged.
            if( jobj == null )
            {
                try
                {
                    var jarray = JsonConvert.DeserializeObject(jsonStr);

                    JArray ja = JArray.Parse(jsonStr);
                    jsonStr = JsonConvert.SerializeObject(new { root = ja });
                }
                catch (Exception ex)
                {

                }
            }
            ListOfMultipleValues = GetFieldNames(jsonStr, "", true);

            return ObjNames;
        }

        /// <summary>
        /// Adds the names of scalar properties at the level it reaches to the returned list and to
        /// ObjNames, and recurses into object and array values. Names from recursive calls reach
        /// callers only through ObjNames, where nested names are joined with '/': parent "actor"
        /// and field "email" give "actor/email". The top call (bIfParent true) passes an empty
        /// parent to its children. Any exception sets ErrorString and returns the names gathered so
        /// far.
        /// </summary>
        public List<string> GetFieldNames(string jsonStr, string strParentField, bool bIfParent)
        {
            List<string> ListOfValues = new List<string>();
            
            try
            {
                
                dynamic dynObj = JsonConvert.DeserializeObject<dynamic>(jsonStr);
                dynObj = dynObj.Root ?? dynObj.First ?? dynObj;

                if (dynObj != null)
                {
                    bool bSearch = true;
                    while (bSearch)
                    {
                        dynObj = dynObj.First ?? dynObj;

                        // Descent stops at the first object, value or array. A top-level array
                        // stops at its first item.
                        if (dynObj.GetType() == typeof(JObject) || dynObj.GetType() == typeof(JValue) || dynObj.GetType() == typeof(JArray) || dynObj == null)
                            bSearch = false;
                    }

                    if (dynObj.GetType() == typeof(JObject))
                    {
                        JObject item1 = JObject.FromObject(dynObj);
                        var ProperiesList = item1.Properties();
                        {
                            foreach (JProperty prop in ProperiesList)
                            {
                                // Objects and arrays are walked by serializing the value back to
                                // text and calling this method on that text.
                                if (prop.Value.GetType() == typeof(JObject) || prop.Value.GetType() == typeof(JArray))
                                {
                                    if( bIfParent )
                                        GetFieldNames(prop.Value.ToString(), "", false);
                                    else
                                    {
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
                                    // Only the property name is recorded; scalar values are not
                                    // kept.
                                    ListOfValues.Add(prop.Name);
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
                    }
                    else if (dynObj.GetType() == typeof(JValue))
                    {
                        // A bare value yields one empty string in the returned list and nothing in
                        // ObjNames.
                        ListOfValues.Add(string.Empty);
                    }
                }
            }
            catch (Exception exp)
            {
                ErrorString = "Unable to get field name from the Output";
            }
            return ListOfValues;
        }

        /// <summary>
        /// Rebuilds the field mapping in filePath\ParserMetaData\Mapping.xml from
        /// filePath\CustomMapping.txt. Each text line holding a tag such as
        /// &lt;Who&gt;a,b&lt;/Who&gt; adds its comma-separated entries to that section's list. In
        /// the XML, every Who, When, What, Where, Operation, From, ObjectName and ObjectType
        /// element is then emptied, and each section under FieldsMapping gets one new FieldsSource
        /// holding one FieldSource per entry. The file is saved in place.
        /// </summary>
        public void UpdateMappingXMLFile( string filePath )
        {
            List<string> whoListint = new List<string>();
            List<string> whenListint = new List<string>();
            List<string> whatListint = new List<string>();
            List<string> whereListint = new List<string>();
            List<string> fromListint = new List<string>();
            List<string> operationListint = new List<string>();
            List<string> objectNameListint = new List<string>();
            List<string> objectTypeListint = new List<string>();

            // CustomMapping.txt must exist, or StreamReader throws out of this method. It is read
            // line by line until Peek reports the end, and entries accumulate over all lines, so a
            // tag repeated on several lines extends its list.
            string filePath1 = filePath + @"\CustomMapping.txt";
            using (StreamReader SR = new StreamReader(filePath1))
            {
                while (SR.Peek() >= 0)
                {
                    string str = SR.ReadLine();
                    str = str.Trim();
                    // NUL characters become spaces and then all spaces are removed, so " <Who> a ,
                    // b </Who>" reads as "<Who>a,b</Who>". Entries can therefore never contain
                    // spaces.
                    str = str.Replace('\0', ' ');
                    str = str.Replace(" ", "");

                    if (str.Contains("<Who>"))
                    {
                        str = str.Replace("<Who>", "");
                        str = str.Replace("</Who>", "");
                        string[] WhoStr = str.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < WhoStr.Length; i++)
                        {
                            whoListint.Add(WhoStr[i]);
                        }
                    }
                    if (str.Contains("<When>"))
                    {
                        str = str.Replace("<When>", "");
                        str = str.Replace("</When>", "");
                        string[] WhenStr = str.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < WhenStr.Length; i++)
                        {
                            whenListint.Add(WhenStr[i]);
                        }
                    }
                    if (str.Contains("<What>"))
                    {
                        str = str.Replace("<What>", "");
                        str = str.Replace("</What>", "");
                        string[] WhatStr = str.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < WhatStr.Length; i++)
                        {
                            whatListint.Add(WhatStr[i]);
                        }
                    }
                    if (str.Contains("<Where>"))
                    {
                        str = str.Replace("<Where>", "");
                        str = str.Replace("</Where>", "");
                        string[] WhereStr = str.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < WhereStr.Length; i++)
                        {
                            whereListint.Add(WhereStr[i]);
                        }
                    }
                    if (str.Contains("<From>"))
                    {
                        str = str.Replace("<From>", "");
                        str = str.Replace("</From>", "");
                        string[] fromStr = str.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < fromStr.Length; i++)
                        {
                            fromListint.Add(fromStr[i]);
                        }
                    }
                    if (str.Contains("<Operation>"))
                    {
                        str = str.Replace("<Operation>", "");
                        str = str.Replace("</Operation>", "");
                        string[] operationStr = str.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < operationStr.Length; i++)
                        {
                            operationListint.Add(operationStr[i]);
                        }
                    }
                    if (str.Contains("<ObjectName>"))
                    {
                        str = str.Replace("<ObjectName>", "");
                        str = str.Replace("</ObjectName>", "");
                        string[] objectNameStr = str.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < objectNameStr.Length; i++)
                        {
                            objectNameListint.Add(objectNameStr[i]);
                        }
                    }
                    if (str.Contains("<ObjectType>"))
                    {
                        str = str.Replace("<ObjectType>", "");
                        str = str.Replace("</ObjectType>", "");
                        string[] objTypeStr = str.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < objTypeStr.Length; i++)
                        {
                            objectTypeListint.Add(objTypeStr[i]);
                        }
                    }
                }
            }
            XmlDocument xdoc = new XmlDocument();
            // With no resolver, external entities or DTDs referenced by the file are not fetched
            // while loading.
            xdoc.XmlResolver = null;
            filePath = filePath + @"\ParserMetaData\";
            string filename = filePath + @"Mapping.xml";
            xdoc.Load(filename);
            XmlNodeList xnWho = xdoc.GetElementsByTagName("Who");
            XmlNodeList xnWhen = xdoc.GetElementsByTagName("When");
            XmlNodeList xnWhat = xdoc.GetElementsByTagName("What");
            XmlNodeList xnWhere = xdoc.GetElementsByTagName("Where");
            XmlNodeList xnoperation = xdoc.GetElementsByTagName("Operation");
            XmlNodeList xnFrom = xdoc.GetElementsByTagName("From");
            XmlNodeList xnObjectName = xdoc.GetElementsByTagName("ObjectName");
            XmlNodeList xnObjectType = xdoc.GetElementsByTagName("ObjectType");
            // RemoveAll drops the children and attributes of every element with these names
            // anywhere in the document, leaving them empty for the rebuild.
            foreach (XmlNode node in xnWho)
            {
                node.RemoveAll();
            }
            foreach (XmlNode node in xnWhen)
            {
                node.RemoveAll();
            }
            foreach (XmlNode node in xnWhat)
            {
                node.RemoveAll();
            }
            foreach (XmlNode node in xnWhere)
            {
                node.RemoveAll();
            }
            foreach (XmlNode node in xnoperation)
            {
                node.RemoveAll();
            }
            foreach (XmlNode node in xnFrom)
            {
                node.RemoveAll();
            }
            foreach (XmlNode node in xnObjectName)
            {
                node.RemoveAll();
            }
            foreach (XmlNode node in xnObjectType)
            {
                node.RemoveAll();
            }
            // A new FieldsSource is appended under the first FieldsMapping/Who. Because that
            // section was just emptied, the lookup below finds this new element. If the section is
            // missing, fieldsSource is null, and a non-empty Who list then throws
            // NullReferenceException.
            XmlElement sectionNode = (XmlElement)xdoc.SelectSingleNode("FieldsMapping/Who");
            if (sectionNode != null)
            {
                XmlElement newFieldsSource = xdoc.CreateElement("FieldsSource");
                newFieldsSource.InnerText = "";
                sectionNode.AppendChild(newFieldsSource);
            }
            XmlElement fieldsSource = (XmlElement)xdoc.SelectSingleNode("FieldsMapping/Who/FieldsSource");
            if (fieldsSource != null)
            {
                XmlElement detachedFieldsSource = xdoc.CreateElement("FieldsSource");
                detachedFieldsSource.InnerText = "";
            }
            // Each entry becomes one FieldSource. A '/'-separated entry becomes successive Name
            // children, so "actor/user/email" gives Name elements actor, user and email in that
            // order, while a plain entry gives a single Name.
            for (int i = 0; i < whoListint.Count; i++)
            {

                XmlElement fieldSource = xdoc.CreateElement("FieldSource");
                fieldSource.InnerText = "";
                fieldsSource.AppendChild(fieldSource);
                string strSplit = whoListint[i];
                if (strSplit.Contains("/"))
                {
                    string[] strSplitFields = strSplit.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                    for (int j = 0; j < strSplitFields.Length; j++)
                    {
                        XmlElement nameElement = xdoc.CreateElement("Name");
                        nameElement.InnerText = strSplitFields[j];
                        fieldSource.AppendChild(nameElement);
                    }
                }
                else
                {
                    XmlElement nameElement = xdoc.CreateElement("Name");
                    nameElement.InnerText = strSplit;
                    fieldSource.AppendChild(nameElement);
                }
            }
            // The When, What, Where and Operation sections below repeat the Who steps, each with
            // its own list.
            sectionNode = (XmlElement)xdoc.SelectSingleNode("FieldsMapping/When");
            if (sectionNode != null)
            {
                XmlElement newFieldsSource = xdoc.CreateElement("FieldsSource");
                newFieldsSource.InnerText = "";
                sectionNode.AppendChild(newFieldsSource);
            }
            fieldsSource = (XmlElement)xdoc.SelectSingleNode("FieldsMapping/When/FieldsSource");
            if (fieldsSource != null)
            {
                XmlElement detachedFieldsSource = xdoc.CreateElement("FieldsSource");
                detachedFieldsSource.InnerText = "";
            }
            for (int i = 0; i < whenListint.Count; i++)
            {

                XmlElement fieldSource = xdoc.CreateElement("FieldSource");
                fieldSource.InnerText = "";
                fieldsSource.AppendChild(fieldSource);
                string strSplit = whenListint[i];
                if (strSplit.Contains("/"))
                {
                    string[] strSplitFields = strSplit.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                    for (int j = 0; j < strSplitFields.Length; j++)
                    {
                        XmlElement nameElement = xdoc.CreateElement("Name");
                        nameElement.InnerText = strSplitFields[j];
                        fieldSource.AppendChild(nameElement);
                    }
                }
                else
                {
                    XmlElement nameElement = xdoc.CreateElement("Name");
                    nameElement.InnerText = strSplit;
                    fieldSource.AppendChild(nameElement);
                }
            }
            sectionNode = (XmlElement)xdoc.SelectSingleNode("FieldsMapping/What");
            if (sectionNode != null)
            {
                XmlElement newFieldsSource = xdoc.CreateElement("FieldsSource");
                newFieldsSource.InnerText = "";
                sectionNode.AppendChild(newFieldsSource);
            }
            fieldsSource = (XmlElement)xdoc.SelectSingleNode("FieldsMapping/What/FieldsSource");
            if (fieldsSource != null)
            {
                XmlElement detachedFieldsSource = xdoc.CreateElement("FieldsSource");
                detachedFieldsSource.InnerText = "";
            }
            for (int i = 0; i < whatListint.Count; i++)
            {

                XmlElement fieldSource = xdoc.CreateElement("FieldSource");
                fieldSource.InnerText = "";
                fieldsSource.AppendChild(fieldSource);
                string strSplit = whatListint[i];
                if (strSplit.Contains("/"))
                {
                    string[] strSplitFields = strSplit.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                    for (int j = 0; j < strSplitFields.Length; j++)
                    {
                        XmlElement nameElement = xdoc.CreateElement("Name");
                        nameElement.InnerText = strSplitFields[j];
                        fieldSource.AppendChild(nameElement);
                    }
                }
                else
                {
                    XmlElement nameElement = xdoc.CreateElement("Name");
                    nameElement.InnerText = strSplit;
                    fieldSource.AppendChild(nameElement);
                }
            }
            sectionNode = (XmlElement)xdoc.SelectSingleNode("FieldsMapping/Where");
            if (sectionNode != null)
            {
                XmlElement newFieldsSource = xdoc.CreateElement("FieldsSource");
                newFieldsSource.InnerText = "";
                sectionNode.AppendChild(newFieldsSource);
            }
            fieldsSource = (XmlElement)xdoc.SelectSingleNode("FieldsMapping/Where/FieldsSource");
            if (fieldsSource != null)
            {
                XmlElement detachedFieldsSource = xdoc.CreateElement("FieldsSource");
                detachedFieldsSource.InnerText = "";
            }
            for (int i = 0; i < whereListint.Count; i++)
            {

                XmlElement fieldSource = xdoc.CreateElement("FieldSource");
                fieldSource.InnerText = "";
                fieldsSource.AppendChild(fieldSource);
                string strSplit = whereListint[i];
                if (strSplit.Contains("/"))
                {
                    string[] strSplitFields = strSplit.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                    for (int j = 0; j < strSplitFields.Length; j++)
                    {
                        XmlElement nameElement = xdoc.CreateElement("Name");
                        nameElement.InnerText = strSplitFields[j];
                        fieldSource.AppendChild(nameElement);
                    }
                }
                else
                {
                    XmlElement nameElement = xdoc.CreateElement("Name");
                    nameElement.InnerText = strSplit;
                    fieldSource.AppendChild(nameElement);
                }
            }
            sectionNode = (XmlElement)xdoc.SelectSingleNode("FieldsMapping/Operation");
            if (sectionNode != null)
            {
                XmlElement newFieldsSource = xdoc.CreateElement("FieldsSource");
                newFieldsSource.InnerText = "";
                sectionNode.AppendChild(newFieldsSource);
            }
            fieldsSource = (XmlElement)xdoc.SelectSingleNode("FieldsMapping/Operation/FieldsSource");
            if (fieldsSource != null)
            {
                XmlElement detachedFieldsSource = xdoc.CreateElement("FieldsSource");
                detachedFieldsSource.InnerText = "";
            }
            for (int i = 0; i < operationListint.Count; i++)
            {

                XmlElement fieldSource = xdoc.CreateElement("FieldSource");
                fieldSource.InnerText = "";
                fieldsSource.AppendChild(fieldSource);
                string strSplit = operationListint[i];
                if (strSplit.Contains("/"))
                {
                    string[] strSplitFields = strSplit.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                    for (int j = 0; j < strSplitFields.Length; j++)
                    {
                        XmlElement nameElement = xdoc.CreateElement("Name");
                        nameElement.InnerText = strSplitFields[j];
                        fieldSource.AppendChild(nameElement);
                    }
                }
                else
                {
                    XmlElement nameElement = xdoc.CreateElement("Name");
                    nameElement.InnerText = strSplit;
                    fieldSource.AppendChild(nameElement);
                }
            }
            // From, ObjectName and ObjectType get a new element
            // appended under the root when missing. SelectSingleNode
            // then fills the first element of that name,
            // which is the emptied existing one if the file
            // already had it.
            sectionNode = (XmlElement)xdoc.SelectSingleNode("FieldsMapping");
            if (sectionNode != null && xdoc.SelectSingleNode("FieldsMapping/From") == null)
            {
                XmlElement newSection = xdoc.CreateElement("From");
                newSection.InnerText = "";
                sectionNode.AppendChild(newSection);
            }
            sectionNode = (XmlElement)xdoc.SelectSingleNode("FieldsMapping/From");
            if (sectionNode != null)
            {
                XmlElement newFieldsSource = xdoc.CreateElement("FieldsSource");
                newFieldsSource.InnerText = "";
                sectionNode.AppendChild(newFieldsSource);
            }
            fieldsSource = (XmlElement)xdoc.SelectSingleNode("FieldsMapping/From/FieldsSource");
            if (fieldsSource != null)
            {
                XmlElement detachedFieldsSource = xdoc.CreateElement("FieldsSource");
                detachedFieldsSource.InnerText = "";
            }
            for (int i = 0; i < fromListint.Count; i++)
            {

                XmlElement fieldSource = xdoc.CreateElement("FieldSource");
                fieldSource.InnerText = "";
                fieldsSource.AppendChild(fieldSource);
                string strSplit = fromListint[i];
                if (strSplit.Contains("/"))
                {
                    string[] strSplitFields = strSplit.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                    for (int j = 0; j < strSplitFields.Length; j++)
                    {
                        XmlElement nameElement = xdoc.CreateElement("Name");
                        nameElement.InnerText = strSplitFields[j];
                        fieldSource.AppendChild(nameElement);
                    }
                }
                else
                {
                    XmlElement nameElement = xdoc.CreateElement("Name");
                    nameElement.InnerText = strSplit;
                    fieldSource.AppendChild(nameElement);
                }
            }
            sectionNode = (XmlElement)xdoc.SelectSingleNode("FieldsMapping");
            if (sectionNode != null && xdoc.SelectSingleNode("FieldsMapping/ObjectName") == null)
            {
                XmlElement newSection = xdoc.CreateElement("ObjectName");
                newSection.InnerText = "";
                sectionNode.AppendChild(newSection);
            }
            sectionNode = (XmlElement)xdoc.SelectSingleNode("FieldsMapping/ObjectName");
            if (sectionNode != null)
            {
                XmlElement newFieldsSource = xdoc.CreateElement("FieldsSource");
                newFieldsSource.InnerText = "";
                sectionNode.AppendChild(newFieldsSource);
            }
            fieldsSource = (XmlElement)xdoc.SelectSingleNode("FieldsMapping/ObjectName/FieldsSource");
            if (fieldsSource != null)
            {
                XmlElement detachedFieldsSource = xdoc.CreateElement("FieldsSource");
                detachedFieldsSource.InnerText = "";
            }
            for (int i = 0; i < objectNameListint.Count; i++)
            {

                XmlElement fieldSource = xdoc.CreateElement("FieldSource");
                fieldSource.InnerText = "";
                fieldsSource.AppendChild(fieldSource);
                string strSplit = objectNameListint[i];
                if (strSplit.Contains("/"))
                {
                    string[] strSplitFields = strSplit.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                    for (int j = 0; j < strSplitFields.Length; j++)
                    {
                        XmlElement nameElement = xdoc.CreateElement("Name");
                        nameElement.InnerText = strSplitFields[j];
                        fieldSource.AppendChild(nameElement);
                    }
                }
                else
                {
                    XmlElement nameElement = xdoc.CreateElement("Name");
                    nameElement.InnerText = strSplit;
                    fieldSource.AppendChild(nameElement);
                }
            }
            sectionNode = (XmlElement)xdoc.SelectSingleNode("FieldsMapping");
            if (sectionNode != null && xdoc.SelectSingleNode("FieldsMapping/ObjectType") == null)
            {
                XmlElement newSection = xdoc.CreateElement("ObjectType");
                newSection.InnerText = "";
                sectionNode.AppendChild(newSection);
            }
            sectionNode = (XmlElement)xdoc.SelectSingleNode("FieldsMapping/ObjectType");
            if (sectionNode != null)
            {
                XmlElement newFieldsSource = xdoc.CreateElement("FieldsSource");
                newFieldsSource.InnerText = "";
                sectionNode.AppendChild(newFieldsSource);
            }
            fieldsSource = (XmlElement)xdoc.SelectSingleNode("FieldsMapping/ObjectType/FieldsSource");
            if (fieldsSource != null)
            {
                XmlElement detachedFieldsSource = xdoc.CreateElement("FieldsSource");
                detachedFieldsSource.InnerText = "";
            }
            for (int i = 0; i < objectTypeListint.Count; i++)
            {

                XmlElement fieldSource = xdoc.CreateElement("FieldSource");
                fieldSource.InnerText = "";
                fieldsSource.AppendChild(fieldSource);
                string strSplit = objectTypeListint[i];
                if (strSplit.Contains("/"))
                {
                    string[] strSplitFields = strSplit.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                    for (int j = 0; j < strSplitFields.Length; j++)
                    {
                        XmlElement nameElement = xdoc.CreateElement("Name");
                        nameElement.InnerText = strSplitFields[j];
                        fieldSource.AppendChild(nameElement);
                    }
                }
                else
                {
                    XmlElement nameElement = xdoc.CreateElement("Name");
                    nameElement.InnerText = strSplit;
                    fieldSource.AppendChild(nameElement);
                }
            }
            // Overwrites Mapping.xml with the rebuilt mapping.
            xdoc.Save(filename);

        }
        
        /// <summary>
        /// Appends a timestamped line to UALogs\Log.txt under m_LogPath, creating the folder if
        /// needed. After each append, any .txt file in that folder larger than 1 MB is deleted,
        /// Log.txt included, so the log starts over once it passes that size. All errors are
        /// swallowed.
        /// </summary>
        internal static void WriteErrorLog(string Errors)
        {
            try
            {
                if (string.IsNullOrEmpty(m_LogPath))
                {
                    m_LogPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                }
                string logPath = m_LogPath + @"\UALogs";
                if (!Directory.Exists(logPath))
                {
                    Directory.CreateDirectory(logPath);
                }
                // Each line is the local time, four spaces, then the message.
                File.AppendAllText(logPath + @"\Log.txt", DateTime.Now.ToString() + "    " + Errors + Environment.NewLine);
                IEnumerable<string> fileList = Directory.EnumerateFiles(logPath, "*.txt");
                foreach (string filePath in fileList)
                {
                    if (File.Exists(filePath) && GetFileSizeInMB(filePath) > 1)
                    {
                        File.Delete(filePath);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Size in MiB as bytes / 1024 / 1024, computed in float and widened to double: 1,572,864
        /// bytes gives 1.5. Returns 0 when the file cannot be read.
        /// </summary>
        internal static double GetFileSizeInMB(string str_FilePath)
        {
            double length = 0;
            try
            {
                FileInfo info = new FileInfo(str_FilePath);
                long length_bytes = info.Length;
                length = length_bytes / 1024f / 1024f;
            }
            catch (Exception ex)
            {
            }
            return length;
        }


    }
}
