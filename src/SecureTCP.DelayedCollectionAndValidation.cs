/*
 * Pulls audit events from a REST endpoint in time-windowed pages, checks a TLS listener by taking
 * one client message, and turns the lines received on connected sockets into per-line JSON files,
 * with JSON, ping and registry helpers alongside. Every output lands in a folder named by
 * DateTime.Now.Ticks, and a DeleteFlag.txt containing "Delete" is written into it once the run or
 * chunk is over. Processsocket threads share m_iJSONFileCount, the node fields and the temp copy
 * files, so that work runs under m_ProcessLock. ValidateAuthentication stores the first received
 * line in strSysLogMessage, which GetNodeInformation later returns. Status text reaches callers
 * through return values, ErrorString and registry values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using ConnectorInterfaces;
using Chilkat;
using Microsoft.Win32;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Clouds
{
    public partial class SecureTCP : IConnector
    {
        /// <summary>
        /// Returns "Success" or an error text. Each return first writes "Delete" into
        /// DeleteFlag.txt in this call's folder, so the folder is flagged whether or not the run
        /// worked. The XML-like arguments are cut by fixed offsets, each the length of the opening
        /// tag that matches the closing tag searched for. If a closing tag is missing, IndexOf
        /// gives -1, Substring throws, and the outer catch returns the exception text.
        /// </summary>
        public string CollectDelayedEvents(string authenticationString, string outFolderPath, string endPointString, string logPathString, string requestType,
            string headerKeyName, string headerkeyValue, string parameterKeyName, string parameterkeyValue)
        {
            string strErrorString = "Success";
            // The Ticks suffix gives each call its own folder under outFolderPath, so two runs do
            // not mix files.
            string outpath = outFolderPath + "\\" + DateTime.Now.Ticks.ToString();
            if (!Directory.Exists(outpath))
            {
                Directory.CreateDirectory(outpath);
            }

            string FilePath = outpath + "\\DeleteFlag.txt";
            string path = outpath + "\\TimeFile.txt";
            string strUniversalAudit_From_TimeStamp, strUniversalAudit_To_TimeStamp;
            DateTime date1 = DateTime.UtcNow;
            // The window is one hour wide and ends ten minutes before now. At 12:30:00 UTC it runs
            // from 11:20:00 to 12:20:00.
            strUniversalAudit_From_TimeStamp = date1.AddHours(-1).AddMinutes(-10).ToString("yyyy-MM-ddTHH:mm:ssZ");
            strUniversalAudit_To_TimeStamp = DateTime.UtcNow.AddMinutes(-10).ToString("yyyy-MM-ddTHH:mm:ssZ");

            // TimeFile.txt keeps the first window on two lines. Later pages move the start time in
            // memory only, so this file does not follow them.
            File.AppendAllText(path, strUniversalAudit_From_TimeStamp);
            File.AppendAllText(path, "\r\n");
            File.AppendAllText(path, strUniversalAudit_To_TimeStamp);
            try
            {
                // The ping comes before the empty-argument checks, so an unreachable host is
                // reported even when other arguments are also empty.
                if (pingCloud(endPointString) != IPStatus.Success)
                {

                    strErrorString = "Error: Failed to ping Cloud";
                    File.AppendAllText(FilePath, "Delete");;
                    return strErrorString;

                }

                // When several of them are empty, the message that survives is the last one to be
                // assigned.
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
                    File.AppendAllText(FilePath, "Delete");
                    return ErrorString;
                }

                // Offset 21 is the length of "<AuthenticationToken>". The token is everything from
                // there up to the closing tag.
                string strToken = authenticationString.Substring(21, authenticationString.IndexOf("</AuthenticationToken>") - 21);

                // The endpoint is the host that was pinged above.
                string strUrlName = endPointString;

                // Example: "<LogPath>/v1/events</LogPath>" has the closing tag at 19, so
                // Substring(9, 10) gives "/v1/events", the request path.
                string logPath = logPathString.Substring(9, logPathString.IndexOf("</LogPath>") - 9);

                // Offset 13 is the length of "<RequestType>". The text inside becomes the HTTP
                // method passed to FullRequestString.
                string strMsgType = requestType.Substring(13, requestType.IndexOf("</RequestType>") - 13);

                try
                {
                    // Each pass fetches one page of up to 1000 events. The loop ends when the
                    // response ends with has_more false, when a has_more true page gives no
                    // timestamp to go on from, or when an error return is taken.
                    while (true)
                    {
                        // A new Rest object and a new connection are made on every pass, so the
                        // headers and query parameters below are added again for each page.
                        Chilkat.Rest rest = new Chilkat.Rest();

                        Chilkat.Global glob = new Chilkat.Global();

                        // The library unlock is done on every pass. A failure stops the loop at
                        // once.
                        bool success = glob.UnlockBundle("CHILKAT_UNLOCK_CODE_PLACEHOLDER");
                        if (success == false)
                        {
                            strErrorString = "Error: Chilkat Licensing Error";
                            File.AppendAllText(FilePath, "Delete");;
                            return strErrorString;
                        }

                        bool usetls = true;
                        int port = 443;
                        bool autoReconnect = true;

                        // The connection always uses TLS on port 443 with auto-reconnect.
                        success = rest.Connect(strUrlName, port, usetls, autoReconnect);
                        if (success == false)
                        {
                            strErrorString = "Error: Unable to Connect to API endpoint";
                            File.AppendAllText(FilePath, "Delete");;
                            return strErrorString;
                        }

                        //  request details and load to JSON body
                        Chilkat.JsonObject json = new Chilkat.JsonObject();
                        // The body becomes {"limit": nLimitRecords, "time": {"start_time": ...,
                        // "end_time": ...}}. Index -1 appends at the end, so Size - 1 then picks
                        // up the "time" object just added.
                        json.AppendInt("limit", nLimitRecords);
                        json.AddObjectAt(-1, "time");
                        Chilkat.JsonObject time = json.ObjectAt(json.Size - 1);
                        time.AddStringAt(-1, "start_time", strUniversalAudit_From_TimeStamp);
                        time.AddStringAt(-1, "end_time", strUniversalAudit_To_TimeStamp);

                        //  dynamic additional request headers
                        string headerNames = headerKeyName.Substring(16, headerKeyName.IndexOf("</HeaderNameInfo>") - 16);
                        // Offsets 16 and 20 are the lengths of "<HeaderNameInfo>" and
                        // "<HeaderKeyValueInfo>". RemoveEmptyEntries drops empty items between
                        // doubled commas before names and values are paired.
                        string headerValues = headerkeyValue.Substring(20, headerkeyValue.IndexOf("</HeaderKeyValueInfo>") - 20);
                        string[] strKeyName;
                        string[] strKeyValue;
                        string[] delimiter = { "," };
                        //  AddHeader - Adds an HTTP request header that will be used with subsequent requests.

                        strKeyName = headerNames.Split(delimiter, StringSplitOptions.RemoveEmptyEntries);
                        strKeyValue = headerValues.Split(delimiter, StringSplitOptions.RemoveEmptyEntries);
                        // Names and values are matched by position after their commas are split.
                        // If there are more names than values, indexing strKeyValue throws.
                        for (int i = 0; i < strKeyName.Length; i++)
                        {
                            rest.AddHeader(strKeyName[i], strKeyValue[i]);
                        }

                        // The token is sent as the whole Authorization value, with no scheme
                        // prefix. GetUsersDetail adds "Bearer " itself.
                        rest.AddHeader("Authorization", strToken);

                        //  dynamic query parameters
                        string paramNames = parameterKeyName.Substring(19, parameterKeyName.IndexOf("</ParameterNameInfo>") - 19);
                        // Offsets 19 and 23 are the lengths of the parameter opening tags. Pairing
                        // works as for headers: a name without a matching value makes the index
                        // throw.
                        string paramValues = parameterkeyValue.Substring(23, parameterkeyValue.IndexOf("</ParameterKeyValueInfo>") - 23);
                        string[] strParamName;
                        string[] strParamValue;
                        //  AddQueryParam - Adds a query parameter to be used with subsequent requests. 

                        strParamName = paramNames.Split(delimiter, StringSplitOptions.RemoveEmptyEntries);
                        strParamValue = paramValues.Split(delimiter, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < strParamName.Length; i++)
                        {
                            rest.AddQueryParam(strParamName[i], strParamValue[i]);
                        }

                        // The window body goes with every page. Only start_time changes between
                        // pages.
                        string jsonResponse = rest.FullRequestString(strMsgType, logPath, json.Emit());
                        if (jsonResponse == null)
                        {
                            strErrorString = "Error: Null JSON Output Encountered";
                            File.AppendAllText(FilePath, "Delete");
                            return strErrorString;
                        }
                        else
                        {
                            // A response starting with "Error" returns the library's LastErrorText
                            // to the caller, not the fixed message set on the line above.
                            if (jsonResponse.StartsWith("Error"))
                            {
                                strErrorString = "Error: Erroneous JSON Output Encountered"; //REST error
                                File.AppendAllText(FilePath, "Delete");
                                return rest.LastErrorText;
                            }
                        }

                        int status = rest.ResponseStatusCode;
                        //  REST error response code encountered //REST Error 4xx or 5xx
                        if (status > 399)
                        {
                            strErrorString = "Error: REST error response code encountered";
                            File.AppendAllText(FilePath, "Delete");;
                            return strErrorString;
                        }

                        if (!string.IsNullOrEmpty(jsonResponse))
                        {
                            // Lets re-serialize the response body, but in expanded (multi-line) format.
                            Chilkat.JsonObject jsonR = new Chilkat.JsonObject();
                            jsonR.Load(jsonResponse);
                            jsonR.EmitCompact = false;

                            //  OutPut path String to File Written
                            string FileStringAtCloudConnector = outpath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".txt";
                            string FileStringEventViewer = outpath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".json";


                            File.AppendAllText(FileStringAtCloudConnector, jsonResponse);
                            //Move file to Event viewer if move not possible then lock issue move to next file
                            try
                            {
                                if(!File.Exists(FileStringEventViewer))
                                    File.Move(FileStringAtCloudConnector, FileStringEventViewer);
                            }
                            catch (Exception)
                            {
                                
                            }
                            
                        }

                        // The match needs the exact text "has_more": true} at the very end, with
                        // one space after the colon. A compact body such as "has_more":true} falls
                        // to the format-error branch below.
                        if (jsonResponse.EndsWith("\"has_more\": true}"))
                        {
                            //Set new timestamp position
                            int iPos = jsonResponse.LastIndexOf("timestamp\":");
                            if (iPos != -1)
                            {
                                // "timestamp\":" is 11 characters, and 13 also skips the space and
                                // the opening quote. Example: "timestamp": "T1", "x" becomes T1",
                                // "x", IndexOf gives 2, and Remove(2) leaves T1 as the next
                                // start_time. The last timestamp in the page is used.
                                jsonResponse = jsonResponse.Remove(0, iPos + 13);
                                int iPosTimeStampDiv = jsonResponse.IndexOf("\",");
                                if (iPosTimeStampDiv != -1)
                                {
                                    strUniversalAudit_From_TimeStamp = jsonResponse.Remove(iPosTimeStampDiv);
                                }
                                else
                                    break;
                            }
                            else
                                break;
                        }
                        else if (jsonResponse.EndsWith("\"has_more\": false}"))
                        {
                            //Nothing further to take.. we are at last record..
                            break;
                        }
                        else
                        {
                            strErrorString = "Error: unwanted Format for JSON Output string encountered";
                            File.AppendAllText(FilePath, "Delete");
                            return strErrorString;
                        }
                        // Pages are requested at least one second apart.
                        Thread.Sleep(1000);
                    }
                }
                catch (Exception ex)
                {
                    // This catches failures inside the paging loop, such as a bad header or
                    // parameter tag or unmatched pairs. The caller gets the full exception text.
                    strErrorString = ex.ToString();
                    File.AppendAllText(FilePath, "Delete");
                    return strErrorString;
                }

                // Reached only after a break out of the loop.
                GC.Collect();
            }
            catch (Exception ex)
            {
                // This catches argument-parsing failures from before the loop, such as a missing
                // closing tag in the token, log path or request type.
                strErrorString = ex.ToString();
                File.AppendAllText(FilePath, "Delete");
                return strErrorString;
            }

            File.AppendAllText(FilePath, "Delete");
            return "Success";
        }

        /// <summary>
        /// Loads the PFX file, starts a TLS listener on PortNumber, waits up to 10 s for one client
        /// and reads one message. Only the first line is kept, and it is turned into UserListjson.
        /// Returns false with ErrorString set on any failure. On true, ErrorString keeps the
        /// "Error: Unknown" value set below, so callers should go by the return value.
        /// </summary>
        public bool ValidateAuthentication(string InputType, string PortNumber, string CertificatePath, string Password, string SyslogFolderPath, string NotApplicable3, string NotApplicable4, string NotApplicable5, out string UserListjson)
        {

            bool success = true;
            ErrorString = "Error: Unknown";
            UserListjson = "";

            // This starts as null so the failure paths can tell whether a connection was ever
            // accepted before closing it.
            Chilkat.Socket connSocket = null;
            Chilkat.Rest rest = new Chilkat.Rest();
            WriteErrorLog("Enter in ValidateAuthentication -> ");
            try
            {
                Chilkat.Global glob = new Chilkat.Global();
                success = glob.UnlockBundle("CHILKAT_UNLOCK_CODE_PLACEHOLDER");
                if (success != true)
                {
                    ErrorString = "License failure, Please contact sales@vendor.example.";
                    WriteErrorLog("Chilkat License Failed");
                    return success;
                }

               
                // listenSocket is a class field, not a local, so it stays reachable after the
                // method returns.
                listenSocket = new Chilkat.Socket();

                // A non-numeric port throws here. The catch then reports the timeout message, not
                // a port error.
                int iPortNumber = Convert.ToInt32(PortNumber);

                //Load certificate 
                Chilkat.CertStore certificateStore = new Chilkat.CertStore();
                // The listener is a TLS server with the first certificate of the PFX file.
                success = certificateStore.LoadPfxFile(CertificatePath, Password) && listenSocket.InitSslServer(certificateStore.GetCertificate(0));
                if (success != true)
                {
                    ErrorString = "Password is incorrect.";
                    WriteErrorLog("Password is incoccent");
                    return false;
                }

                //  Is UDP Port active? Open?
                bool isUDPport_open = (IPGlobalProperties.GetIPGlobalProperties().GetActiveUdpListeners()).Any(p => p.Port == iPortNumber);
                if (isUDPport_open)
                {
                    ErrorString = "Given Port No is already in use.";
                     WriteErrorLog("Given Port No is already in use.");
                    return false;
                }

                //Listen to the input port.
                success = listenSocket.BindAndListen(iPortNumber, 25);
                if (success != true)
                {
                    ErrorString = "Given Port No is already in use.";
                    WriteErrorLog("Given Port No is already in use.");
                    listenSocket.Close(100);
                    return false;
                }

                //  Time Out Period - Wait for client to accept connection
                connSocket = listenSocket.AcceptNextConnection(10000);
                if (listenSocket.LastMethodSuccess != true)
                {
                    ErrorString = "Connection time out. Could not connect with the input port.";
                    WriteErrorLog("Connection time out. Could not connect with the input port.");
                    if (connSocket != null)
                    {
                        connSocket.Close(100);
                    }
                    if (listenSocket != null)
                    {
                        listenSocket.Close(100);
                    }
                    return false;
                }

                //  Receive the Message.
                connSocket.MaxReadIdleMs = 10000;
                connSocket.MaxSendIdleMs = 10000;

                string strSource = "<HostName>" + connSocket.RemoteIpAddress.ToString() + "</HostName>";
                DateTime strTimeStamp = DateTime.Now;

                // DateTime.Now.ToString() uses the current culture's default format, so the Time
                // text changes with machine settings.
                string strTime = "<Time>" + strTimeStamp.ToString() + "</Time>";

                string strMsg = connSocket.ReceiveString();
                // The split is on each \r or \n character, with empty pieces removed. An empty or
                // newline-only message leaves no entries, so index 0 throws and the catch returns
                // false.
                string[] strMessage = strMsg.Split("\r\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                strMsg = strMessage[0];

                // This is stored before the emptiness check. GetNodeInformation returns this
                // value.
                strSysLogMessage = strMsg;

                if (!(strMsg == ""))
                {
                    string strSysMessage = "<Message>" + strMsg + "</Message>";
                    string logdetails = strSource + strTime + strSysMessage;

                    UDP _UDP = new UDP();
                    // The tagged HostName/Time/Message text goes to CreateJsonFile. Its returned
                    // string is indented by ParseJson into UserListjson.
                    string jsonfile = _UDP.CreateJsonFile(logdetails, SyslogFolderPath);
                    UserListjson = ParseJson(jsonfile);

                }
                // On the normal path both sockets are closed before returning true, so the port is
                // released after each check.
                if (connSocket != null)
                {
                    connSocket.Close(100);
                }
                if (listenSocket != null)
                {
                    listenSocket.Close(100);
                }
            }
            catch (Exception ex)
            {
                if (connSocket != null)
                {
                    connSocket.Close(100);
                }
                if (listenSocket != null)
                {
                    listenSocket.Close(100);
                }
                ErrorString = "Connection time out. Could not connect with the input port.";
                return false;
            }


            return true;
        }

        // Connection threads handle one received chunk at a time: they share the node fields, the counter and the temp copies.
        object m_ProcessLock = new object();
        /// <summary>
        /// This runs per connection on a worker thread and reads messages while the socket is
        /// connected. An exception ends the thread: it is reported through ErrorString, the
        /// delete flag and StopNotification.
        /// </summary>
        public void Processsocket(object data)
        {
            Chilkat.Socket connSocket = (Chilkat.Socket)data;
            // The accept loop sets the field anew for the next connection; this one keeps its own folder.
            string m_TempFolderPath = this.m_TempFolderPath;
            try
            {
                while (connSocket.IsConnected)
                {
                    // The lock is taken only after receiving, so threads can wait for data at the
                    // same time. A null result skips the processing below but keeps the loop
                    // running while the socket is connected.
                    string strMsg = connSocket.ReceiveString();
                    Thread.Sleep(100);
                    lock (m_ProcessLock)
                    {
                        string strsplunk = "";
                        GetSelectedColumnValues();


                        string strDeviceNameFilePath = OutPutFolderPath + "\\DeviceName.dat";
                        string strDESDeviceName = OutPutFolderPath + "\\DeviceName_temp_4.txt";

                        // The device name is read from a temp copy, not from DeviceName.dat
                        // directly. The copy's fixed name is shared by all threads, which is one
                        // reason this runs under the lock. A missing source file throws and ends
                        // the thread through the catch.
                        File.Copy(strDeviceNameFilePath, strDESDeviceName, true);
                        string strDeviceName = "";
                        if (File.Exists(strDESDeviceName))
                        {
                            string[] lines = File.ReadAllLines(strDESDeviceName);
                            // Only the first line counts, with NUL characters removed. An empty
                            // file makes lines[0] throw.
                            strDeviceName = lines[0];
                            strDeviceName = strDeviceName.Replace("\0", "");
                        }

                        if (File.Exists(strDESDeviceName))
                        {
                            File.Delete(strDESDeviceName);
                        }


                        // filterstring keeps ten null entries unless one of the five device names
                        // below replaces it. containsWords is called only in those five branches,
                        // after the resize.
                        string[] filterstring = new string[10];

                        // These five device names are the ones that read LogFilter.dat. A line is
                        // dropped when it contains any of the filter entries.
                        if (strDeviceName == "Sophos XG" || strDeviceName == "Dell Sonicwall" || strDeviceName == "QNAP Turbo NAS" || strDeviceName == "Cohesity"
                            || strDeviceName == "Endpoint Protector")
                        {
                            string strLogFilterPath = OutPutFolderPath + "\\LogFilter.dat";
                            string strDESLogFilterPath = OutPutFolderPath + "\\LogFilter_temp2.txt";

                            File.Copy(strLogFilterPath, strDESLogFilterPath, true);

                            if (File.Exists(strDESLogFilterPath))
                            {
                                string[] lines = File.ReadAllLines(strDESLogFilterPath);
                                // The array takes exactly one entry per file line. A blank line
                                // trims to "", and since every string contains "", it would filter
                                // out every message.
                                Array.Resize(ref filterstring, lines.Length);

                                for (int i = 0; i < lines.Length; i++)
                                {
                                    string str = lines[i];
                                    str = str.Trim();
                                    str = str.Replace("\0", "");
                                    filterstring[i] = str;
                                }
                            }

                            if (File.Exists(strDESLogFilterPath))
                            {
                                File.Delete(strDESLogFilterPath);
                            }
                        }

                        if (strMsg != null)
                        {

                            if (!Directory.Exists(m_TempFolderPath))
                            {
                                Directory.CreateDirectory(m_TempFolderPath);
                            }

                            // The shared counter goes back to 0 whenever it is a multiple of
                            // nLimitFiles, including 0 itself. With nLimitFiles 500, a count of
                            // 500 resets before the chunk is written.
                            if (m_iJSONFileCount % nLimitFiles == 0)
                            {
                                m_iJSONFileCount = 0;
                            }

                            if (!string.IsNullOrEmpty(strMsg))
                            {
                                // Lets re-serialize the response body, but in expanded (multi-line) format.
                                Chilkat.JsonObject jsonR = new Chilkat.JsonObject();


                                // Any MessageType other than these two writes no files, but the
                                // chunk's folder is still created and flagged below.
                                if (MessageType == "With Column")
                                {
                                    // Each \r or \n character splits the chunk, so a chunk with
                                    // several lines gives one JSON file per line.
                                    string[] strInputMessages = strMsg.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                                    foreach (string item in strInputMessages)
                                    {
                                        // For this device name, only lines that contain
                                        // type="event" and not the performance-statistics text are
                                        // parsed. All other lines are skipped.
                                        if (strDeviceName == "FortiNet")
                                        {
                                            //Considering only event viewer for FortiNet
                                            if(item.Contains(" type=\"event\" ") && !item.Contains("msg=\"Performance statistics:"))
                                                ParseJsonOutPutMessageForFortiNetDevice(item, item);
                                            else continue;
                                        }
                                        else if (strDeviceName == "Sophos XG")
                                        {
                                            // A true result means a filter entry matched, so the
                                            // line is skipped. For this device, a line that passes
                                            // the filter must also carry one of the three
                                            // device_name values.
                                            bool success = containsWords(item, filterstring);
                                            if (!success)
                                            {
                                                if (item.Contains("device_name=\"XG210\"") ||item.Contains("device_name=\"XG430\"") ||
                                                    item.Contains("device_name=\"XG230\""))
                                                {
                                                    ParseJsonOutPutMessageForSophosXGDevice(item, item);
                                                }
                                                else continue;
                                            }
                                            else continue;
                                        }
                                        else if (strDeviceName == "Dell Sonicwall")
                                        {
                                            bool success = containsWords(item, filterstring);
                                            if (!success)
                                            {
                                                ParseJsonOutPutMessageForSonicwallDevice(item, item);
                                            }
                                            else continue;
                                        }
                                        else if (strDeviceName == "QNAP Turbo NAS")
                                        {
                                            bool success = containsWords(item, filterstring);
                                            if (!success)
                                            {
                                                ParseJsonOutPutMessageForQNAPTurboNASDevice(item, item);
                                            }
                                            else continue;
                                        }
                                        else if (strDeviceName == "Cohesity")
                                        {
                                            bool success = containsWords(item, filterstring);
                                            if (!success)
                                            {
                                                ParseJsonOutPutMessageForCohesityDevice(item, item);
                                            }
                                            else continue;
                                        }
                                        else if (strDeviceName == "Endpoint Protector")
                                        {
                                            bool success = containsWords(item, filterstring);
                                            if (!success)
                                            {
                                                ParseJsonOutPutMessageForEndpointProtectorDevice(item, item);
                                            }
                                            else continue;
                                        }
                                        else
                                        {
                                            // Device names not listed above go to the generic
                                            // parser with no filtering.
                                            ParseJsonOutPutMessage(item, item);
                                        }

                                        // The nodeWho to nodeSeverity fields filled by the parser call above
                                        // are put together into the JSON text that gets written.
                                        strsplunk = WriteColumnNameWithValues(nodeWho, nodeWhen, nodeWhat, nodeWhere, nodeFrom, nodeOperation, nodeObjectName, nodeObjectType, nodeSeverity);

                                        jsonR.Load(strsplunk);
                                        jsonR.EmitCompact = false;


                                        //  OutPut path String to File Written
                                        string FileStringAtCloudConnector = m_TempFolderPath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".txt";
                                        string FileStringEventViewer = m_TempFolderPath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".json";

                                        File.AppendAllText(FileStringAtCloudConnector, strsplunk);


                                        //Move file to Event viewer if move not possible then lock issue move to next file
                                        try
                                        {
                                            if (!File.Exists(FileStringEventViewer))
                                                File.Move(FileStringAtCloudConnector, FileStringEventViewer);
                                        }
                                        catch (Exception)
                                        {

                                        }

                                        // The count goes up once per line written and is shared by
                                        // all connections under the lock. When it reaches 999,
                                        // "Delete" is appended to the current folder's flag file.
                                        m_iJSONFileCount = m_iJSONFileCount + 1;

                                        if (m_iJSONFileCount == 999)
                                        {
                                            string strDelFile = m_TempFolderPath + "\\DeleteFlag.txt";
                                            File.AppendAllText(strDelFile, "Delete");
                                        }

                                        DateTime Date_time = DateTime.Now;
                                        string date = Date_time.ToString("MM/dd/yyyy HH:mm:ss");
                                        string StringToRegistry = "Data Collection Successful on : " + date;
                                        // Two registry values are updated for every line written.
                                        // The AG_COMM node gets a value named ComponentName
                                        // holding the success text. The DP_DB node gets a value
                                        // named DP_DB holding just the timestamp.
                                        WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, StringToRegistry);
                                        WriteStatusintoRegistry(ComponentName, CloudComponentName, "DP_DB", "DP_DB", date);
                                    }
                                }
                                else
                                {
                                    if (MessageType == "Without Column")
                                    {
                                        string[] strInputMessages = strMsg.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                                        foreach (string item in strInputMessages)
                                        {
                                            // The raw line is first converted by
                                            // ParseJsonOutputMessageWithColumnName. An empty
                                            // result means the line is skipped. Otherwise the
                                            // converted text and the raw line both go to the
                                            // generic parser.
                                            string output = ParseJsonOutputMessageWithColumnName(item);
                                            if (output != "")
                                            {

                                                ParseJsonOutPutMessage(output, item);

                                                strsplunk = WriteColumnNameWithValues(nodeWho, nodeWhen, nodeWhat, nodeWhere, nodeFrom, nodeOperation, nodeObjectName, nodeObjectType, nodeSeverity);

                                                jsonR.Load(strsplunk);
                                                jsonR.EmitCompact = false;

                                                //  OutPut path String to File Written
                                                string FileStringAtCloudConnector = m_TempFolderPath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".txt";
                                                string FileStringEventViewer = m_TempFolderPath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".json";
                                                File.AppendAllText(FileStringAtCloudConnector, strsplunk);
                                                try
                                                {
                                                    if (!File.Exists(FileStringEventViewer))
                                                        File.Move(FileStringAtCloudConnector, FileStringEventViewer);
                                                }
                                                catch (Exception)
                                                {

                                                }
                                                m_iJSONFileCount = m_iJSONFileCount + 1;

                                                if (m_iJSONFileCount == 999)
                                                {
                                                    string strDelFile = m_TempFolderPath + "\\DeleteFlag.txt";
                                                    File.AppendAllText(strDelFile, "Delete");
                                                }

                                                var date = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                                                var StringToRegistry = "Data Collection Successful on : " + date;
                                                WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, StringToRegistry);
                                                WriteStatusintoRegistry(ComponentName, CloudComponentName, "DP_DB", "DP_DB", date);
                                            }
                                        }
                                    }
                                }
                            }


                            // Every non-null chunk ends by flagging its folder, written only if no
                            // flag exists yet. The local path then moves to a new Ticks folder
                            // under OutFolderPath, so each chunk's files sit in their own folder.
                            if (m_TempFolderPath != "")
                            {
                                if (Directory.Exists(m_TempFolderPath))
                                {
                                    string strDelFile = m_TempFolderPath + "\\DeleteFlag.txt";
                                    if (!File.Exists(strDelFile))
                                    {
                                        File.AppendAllText(strDelFile, "Delete");
                                    }
                                    // The flagged folder is handed over; the next chunk opens a new one.
                                    m_TempFolderPath = OutFolderPath + "\\" + DateTime.Now.Ticks.ToString();
                                }
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception ends this connection's thread. The current folder is flagged
                // unless it is already flagged, and StopNotification is called for ComponentName.
                ErrorString = ex.ToString();
                if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                {
                    string strDelFile = m_TempFolderPath + "\\DeleteFlag.txt";
                    if (!File.Exists(strDelFile))
                    {
                        File.AppendAllText(strDelFile, "Delete");
                    }
                }
                StopNotification(ComponentName);
            }


        }

        /// <summary>
        /// Returns true as soon as any entry occurs in inputstring, and false for an empty array. A
        /// null entry makes Contains throw, and an empty entry always matches.
        /// </summary>
        public static bool containsWords(string inputstring, string[] items)
        {
            bool found = false;
            foreach (string stringname in items)
            {
                if (inputstring.Contains(stringname))
                {
                    found = true;
                    break;
                }
            }

            return found;
        }

        /// <summary>
        /// Returns indented JSON text. A JSON object goes through JObject.Parse. Any other input,
        /// such as the array [1,2], makes that throw, and the reader/writer fallback copies the
        /// tokens with indentation. If the fallback also fails, the error is swallowed and whatever
        /// was written so far is returned, which can be "".
        /// </summary>
        public string ParseJson(string jsonText)
        {
            JObject parsedJObject = null;

            try
            {
                parsedJObject = JObject.Parse(jsonText);
                return parsedJObject.ToString();
            }
            catch (Exception)
            {
                using (StringWriter sw = new StringWriter())
                {
                    using (JsonTextWriter formattedJsonWriter = new JsonTextWriter(sw))
                    {
                        formattedJsonWriter.Formatting = Formatting.Indented;
                        using (JsonTextReader reader = new JsonTextReader(new StringReader(jsonText)))
                        {
                            reader.CloseInput = true;
                            try
                            {
                                formattedJsonWriter.WriteToken(reader);
                            }
                            catch
                            {

                            }
                        }
                    }

                    return sw.ToString();
                }
            }
        }

        /// <summary>
        /// JToken.Parse accepts any JSON value, including arrays and bare values, so this is true
        /// for more than objects.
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
        /// Turns an HTTP status into a user-facing message. 204, 400, 403 and 404 share one text.
        /// 401, 405, 500 and 503 have their own, and any other code, such as 502, gets the default
        /// "not responding" text.
        /// </summary>
        public string ErrorCodeParse(int errorCode)
        {
            string srtErrorResult = "";
            switch (errorCode)
            {
                case 204:
                    srtErrorResult = "Please provide a valid input.";
                    break;
                case 400:
                    srtErrorResult = "Please provide a valid input.";
                    break;
                case 401:
                    srtErrorResult = "User is not authorized. Please provide a valid input.";
                    break;
                case 403:
                    srtErrorResult = "Please provide a valid input.";
                    break;
                case 404:
                    srtErrorResult = "Please provide a valid input.";
                    break;
                case 405:
                    srtErrorResult = "Given request type is not allowed. Please provide a valid input.";
                    break;
                case 500:
                    srtErrorResult = "Cloud component is not responding for this request. Please provide a valid input.";
                    break;
                case 503:
                    srtErrorResult = "Cloud component is unavailable.";
                    break;
                default:
                    srtErrorResult = "Cloud component is not responding to this request. Please provide a valid input.";
                    break;
            }
            return srtErrorResult;
        }

        /// <summary>
        /// Returns the member-list response body only when the ping succeeds, the POST returns
        /// status 200 and the body does not start with "Error". Every other outcome returns "".
        /// </summary>
        public string GetUsersDetail(string endPointString, string authenticationString)
        {
            // The token is cut the same way as in CollectDelayedEvents, but outside the try. A
            // missing closing tag throws to the caller instead of returning "".
            string accessToken = authenticationString.Substring(21, authenticationString.IndexOf("</AuthenticationToken>") - 21);
            string strresponce = "";
            if (pingCloud(endPointString) == IPStatus.Success)
            {
                Chilkat.Rest rest = new Chilkat.Rest();

                try
                {
                    Chilkat.Global glob = new Chilkat.Global();

                    bool success = glob.UnlockBundle("CHILKAT_UNLOCK_CODE_PLACEHOLDER");

                    if (success)
                    {

                        bool usetls = true;
                        int port = 443;
                        bool autoReconnect = true;

                        if (rest.Connect(endPointString, port, usetls, autoReconnect))
                        {
                            //  request details and load to JSON body
                            Chilkat.JsonObject json = new Chilkat.JsonObject();

                            rest.AddHeader("Content-Type", "application/json");
                            //  Add Authorization Header
                            rest.AddHeader("Authorization", "Bearer " + accessToken);
                            // The POST goes to a fixed path, with the body taken from a JsonObject
                            // that has no members added.
                            string jsonResponse = rest.FullRequestString("POST", "/2/team/members/list", json.Emit());
                            int status = rest.ResponseStatusCode;
                            if (jsonResponse != null)
                            {
                                if ((!jsonResponse.StartsWith("Error")) && (status == 200))
                                {
                                    strresponce = jsonResponse;

                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    return "";
                }
            }
            return strresponce;
        }

        /// <summary>
        /// Sends up to three pings of 3 s each, so a host that never answers costs about 9 s. Only
        /// TimedOut triggers a retry; any other status is returned at once. Exceptions, such as a
        /// name that cannot be resolved, are returned as BadDestination.
        /// </summary>
        public IPStatus pingCloud(string EndPointName)
        {
            try
            {
                Ping pingSender = new Ping();
                string EndPointAddr = EndPointName;
                // Create a buffer of 32 bytes of data to be transmitted.            
                byte[] bufPingData = new byte[32];
                int iPingTimeOut = 3000; //3 Sec PingTimeOut
                PingOptions po = new PingOptions();

                // Send the request.
                PingReply PingReplyObj = pingSender.Send(EndPointAddr, iPingTimeOut, bufPingData, po);

                //  1st check
                if (PingReplyObj.Status == IPStatus.TimedOut)
                {
                    PingReplyObj = pingSender.Send(EndPointAddr, iPingTimeOut, bufPingData, po);
                    //  2nd check
                    if (PingReplyObj.Status == IPStatus.TimedOut)
                    {
                        PingReplyObj = pingSender.Send(EndPointAddr, iPingTimeOut, bufPingData, po);
                        //  3rd check
                    }
                }

                return PingReplyObj.Status;
            }
            catch (Exception)
            {
                return IPStatus.BadDestination;
            }
        }

        /// <summary>
        /// Builds a fixed chain of subkeys under HKLM, then component, type and node keys, and
        /// writes strKeyName = strKeyValue in the last one. CreateSubKey followed by OpenSubKey
        /// with write access is repeated at each level, so the path is created when missing. It
        /// returns true whenever it returns; failures come out as exceptions.
        /// </summary>
        public bool WriteStatusintoRegistry(string strComponentName, string strComponentType, string strNode, string strKeyName, string strKeyValue)
        {
            if (Environment.Is64BitOperatingSystem)
            {
                // On 64-bit Windows the chain is rooted under Wow6432Node. On 32-bit Windows it is
                // rooted under Software.
                RegistryKey pRegKey_LocalMachine_Sub = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node", true);
                pRegKey_LocalMachine_Sub.CreateSubKey(@"SysazoAuditor Suite");
                pRegKey_LocalMachine_Sub = pRegKey_LocalMachine_Sub.OpenSubKey(@"SysazoAuditor Suite", true);
                pRegKey_LocalMachine_Sub.CreateSubKey(@"SysazoAuditor Suite");
                pRegKey_LocalMachine_Sub = pRegKey_LocalMachine_Sub.OpenSubKey(@"SysazoAuditor Suite", true);
                pRegKey_LocalMachine_Sub.CreateSubKey(@"ActLogs");
                pRegKey_LocalMachine_Sub = pRegKey_LocalMachine_Sub.OpenSubKey(@"ActLogs", true);
                pRegKey_LocalMachine_Sub.CreateSubKey(strComponentName);
                pRegKey_LocalMachine_Sub = pRegKey_LocalMachine_Sub.OpenSubKey(strComponentName, true);
                pRegKey_LocalMachine_Sub.CreateSubKey(strComponentType);
                pRegKey_LocalMachine_Sub = pRegKey_LocalMachine_Sub.OpenSubKey(strComponentType, true);
                pRegKey_LocalMachine_Sub.CreateSubKey(strNode);
                pRegKey_LocalMachine_Sub = pRegKey_LocalMachine_Sub.OpenSubKey(strNode, true);

                //write status into registry
                pRegKey_LocalMachine_Sub.SetValue(strKeyName, strKeyValue);
            }
            else
            {
                RegistryKey pRegKey_LocalMachine_Sub = Registry.LocalMachine.OpenSubKey("Software", true);
                pRegKey_LocalMachine_Sub.CreateSubKey(@"SysazoAuditor Suite");
                pRegKey_LocalMachine_Sub = pRegKey_LocalMachine_Sub.OpenSubKey(@"SysazoAuditor Suite", true);
                pRegKey_LocalMachine_Sub.CreateSubKey(@"SysazoAuditor Suite");
                pRegKey_LocalMachine_Sub = pRegKey_LocalMachine_Sub.OpenSubKey(@"SysazoAuditor Suite", true);
                pRegKey_LocalMachine_Sub.CreateSubKey(@"ActLogs");
                pRegKey_LocalMachine_Sub = pRegKey_LocalMachine_Sub.OpenSubKey(@"ActLogs", true);
                pRegKey_LocalMachine_Sub.CreateSubKey(strComponentName);
                pRegKey_LocalMachine_Sub = pRegKey_LocalMachine_Sub.OpenSubKey(strComponentName, true);
                pRegKey_LocalMachine_Sub.CreateSubKey(strComponentType);
                pRegKey_LocalMachine_Sub = pRegKey_LocalMachine_Sub.OpenSubKey(strComponentType, true);
                pRegKey_LocalMachine_Sub.CreateSubKey(strNode);
                pRegKey_LocalMachine_Sub = pRegKey_LocalMachine_Sub.OpenSubKey(strNode, true);

                //write status into registry
                pRegKey_LocalMachine_Sub.SetValue(strKeyName, strKeyValue);
            }
            return true;
        }

        /// <summary>
        /// jsonStr is not read. The list holds strSysLogMessage unless it equals "", so a null
        /// value is added as a null entry.
        /// </summary>
        public List<string> GetNodeInformation(string jsonStr)
        {
            List<string> finalList = new List<string>();
            if (strSysLogMessage != "")
                finalList.Add(strSysLogMessage);
            return finalList;
        }

        
    }
    

}
