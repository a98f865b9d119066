/*
 * Runs a TCP listener that turns received log lines into JSON record files inside temporary
 * folders, and separately offers a paged REST pull of recent events. StartAudit reads its settings
 * from tagged property strings, binds the port and loops on accepting connections until StopAudit
 * clears the continue flag. Each accepted socket is handed to its own Processsocket thread, which
 * reads text chunks and writes one .json file per record while holding m_ProcessLock. A folder
 * counts as finished once a DeleteFlag.txt file is written into it. CollectDelayedEvents and
 * ValidateAuthentication run on their own, sharing only the file counter, ErrorString and helper
 * methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;

using System.Threading;
using ConnectorInterfaces;
using Microsoft.Win32;

namespace Clouds
{
    public partial class TCP : IConnector
    {
        /// <summary>
        /// Sent as the "limit" value in every REST page request body built by CollectDelayedEvents.
        /// </summary>
        public const int nLimitRecords = 1000;
        /// <summary>
        /// Caps the file counter: Processsocket resets the counter to 0 when it is a multiple of
        /// this value, and writes the flag file once it reaches 999.
        /// </summary>
        public const int nLimitFiles = 1000;
        /// <summary>
        /// Controls StartAudit's accept loop; StopAudit sets it to false and StartAudit sets it
        /// back to true on entry.
        /// </summary>
        bool m_bContinueAudit = true;
        /// <summary>
        /// Sequence number put into each output file name. Processsocket threads change it only
        /// under m_ProcessLock; CollectDelayedEvents reads it without the lock and never increments
        /// it.
        /// </summary>
        int m_iJSONFileCount = 0;
        public string AuthenticationString { get; set; }
        public string ComponentName { get; set; }
        public string ErrorString { get; set; }
        public string RefreshToken { get; set; }

        /// Call back to inform some unhandlable exception has occured and the connector has stopped data collectiuon
        public event Action<string> StopNotification;
        /// <summary>
        /// Folder that will receive the next connection's files. StartAudit gives it a new
        /// tick-based value per accepted connection, and on exit it flags the last one if that
        /// folder exists.
        /// </summary>
        string m_TempFolderPath = "";

        /// <summary>
        /// StartAudit fills PortNumber, CertificatePath, CertificatePassword and Seperator from the
        /// tagged properties; MessageType takes the EndPointName value and picks the parsing mode
        /// in Processsocket.
        /// </summary>
        string lAuthenticationString = "", lEndPointName = "", lLogPath = "", lRequestType = "", CloudComponentName = "Universal", OutFolderPath = "", OutPutFolderPath = "", MessageType = "", PortNumber = "", CertificatePath = "", CertificatePassword = "", Seperator = "";

        List<string> ObjNames = new List<string>();
        public string EndPointName { get; set; }
        /// <summary>
        /// StartAudit reads LogPath as a CertificatePath element, RequestType as a Password element
        /// and HeaderName as a Seperator element, cutting each value out at a fixed offset.
        /// </summary>
        public string LogPath { get; set; }
        public string RequestType { get; set; }
        public string HeaderName { get; set; }
        public string HeaderKeyValue { get; set; }
        public string ParameterName { get; set; }
        public string ParameterKeyValue { get; set; }
        UdpClient receivingUdpClient;
        string receivedMessage = "";
        string strSysLogMessage = "";
        string SyslogFolderPath = "";
        /// <summary>
        /// Hold the parsed fields of the current record; WriteColumnNameWithValues reads them,
        /// which is why Processsocket threads work on them only inside m_ProcessLock.
        /// </summary>
        string ItemInWho, ItemInWhen, ItemInWhat, ItemInWhere,
              ItemInFrom, ItemInOperation, ItemInObjectName,
              ItemInObjectType, nodeWho = "", nodeWhen = "", nodeWhat = "", nodeWhere = "", nodeFrom = "",
              nodeOperation = "", nodeObjectName = "", nodeObjectType = "", nodeSeverity = "";
        /// <summary>
        /// Holds the collection start time; StartAudit replaces the default with the timestamp file
        /// contents or with the current UTC time.
        /// </summary>
        string strstartTime = DateTime.MinValue.ToString();
        #region Method Definitions


        /// <returns>True to indicate successful loading of the Cloud Component.
        /// False in case of any errors</returns>
        public bool StartAudit(string outFolderPath)
        {
            // Default message that stays in place unless a later step records a more specific
            // error.
            ErrorString = "Error: Unknown";
            m_bContinueAudit = true;
            // Drops the last seven characters of outFolderPath to find the parent output folder. A
            // path shorter than seven characters makes Substring throw, and the outer catch
            // reports that.
            var TimeFile = outFolderPath.Substring(0, outFolderPath.Length - 7) + "ConnectorTimeStamp.txt";
            OutFolderPath = outFolderPath;
            OutPutFolderPath = outFolderPath.Substring(0, outFolderPath.Length - 7);
            MessageType = EndPointName;
            try
            {
                bool timestampfileexists = false;
                // An existing timestamp file keeps the start time from an earlier run; a value
                // that parses is rewritten as UTC in the yyyy-MM-ddTHH:mm:ssZ form.
                if (File.Exists(TimeFile))
                {
                    strstartTime = File.ReadAllText(TimeFile);
                    strstartTime.Trim();
                    DateTime dtstartTime;
                    if (DateTime.TryParse(strstartTime, out dtstartTime))
                    {
                        strstartTime = dtstartTime.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ");
                        timestampfileexists = true;
                    }
                }
                else if (!File.Exists(TimeFile) || !timestampfileexists)
                {
                    // With no file, collection starts now, and the time is saved so a later
                    // StartAudit reads it back.
                    strstartTime = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ");
                    File.WriteAllText(TimeFile, strstartTime);
                }
                // Only an empty string is caught here. A null string fails at the Substring call
                // below instead and ends up in the outer catch.
                if (AuthenticationString == "")
                {
                    ErrorString = "Error: Got Null Authentication String";
                    string dtt = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                    var stringstatus = "Data Collection failed on : " + dtt + ".\n Reason : " +
                                "Null Authentication String Encountered in Connector Section";
                    // The failure reason goes to the registry status before the stop notification,
                    // so the status holds the cause.
                    WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, stringstatus);
                    // The temp folder is flagged only if it was created; on a first start the path
                    // is still empty and this step is skipped.
                    if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                    {
                        var DeleteFlagFilePath = m_TempFolderPath + "\\DeleteFlag.txt";
                        if (!File.Exists(DeleteFlagFilePath))
                        {
                            File.AppendAllText(DeleteFlagFilePath, "Delete");
                        }
                    }
                    StopNotification(ComponentName);
                    return false;
                }
                // The offset equals the length of the opening tag, so the value is whatever lies
                // between the tags. For "<PortNumber>514</PortNumber>" the closing tag is at 15,
                // giving Substring(12, 3) = "514". A missing closing tag gives -1 and a negative
                // length, which throws.
                PortNumber = AuthenticationString.Substring(12, AuthenticationString.IndexOf("</PortNumber>") - 12);
                CertificatePath = LogPath.Substring(17, LogPath.IndexOf("</CertificatePath>") - 17);
                CertificatePassword = RequestType.Substring(10, RequestType.IndexOf("</Password>") - 10);
                Seperator = HeaderName.Substring(11, HeaderName.IndexOf("</Seperator>") - 11);
                // Called once before listening, ahead of any Processsocket thread.
                GetAllColumnList();
                year = DateTime.Now.Year.ToString();
                try
                {
                    Chilkat.Rest http = new Chilkat.Rest();

                    //  Any string automatically begins a fully-functional 30-day trial.
                    Chilkat.Global glob = new Chilkat.Global();
                    // A failed unlock ends the audit with the same sequence as an empty
                    // authentication string: registry status, folder flag, notification, return
                    // false.
                    bool success = glob.UnlockBundle("CHILKAT_UNLOCK_CODE");
                    if (success != true)
                    {
                        ErrorString = "Error: Chilkat Licensing Error";
                        string dtt = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                        var stringstatus = "Data Collection failed on : " + dtt + ".\n Reason : " +
                                    "Rest Dependent Component Licensing Error";
                        WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, stringstatus);
                        if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                        {
                            var DeleteFlagFilePath = m_TempFolderPath + "\\DeleteFlag.txt";
                            if (!File.Exists(DeleteFlagFilePath))
                            {
                                File.AppendAllText(DeleteFlagFilePath, "Delete");
                            }
                        }
                        StopNotification(ComponentName);
                        return false;
                    }

                    Chilkat.Socket listenSocket = new Chilkat.Socket();

                    // A port value that is not numeric throws here, and the outer catch turns it
                    // into a stop notification and a false result.
                    int iPortNumber = Convert.ToInt32(PortNumber);

                    // Up to 25 connections may wait in the queue before being accepted.
                    int backlog = 25;

                    bool success2 = listenSocket.BindAndListen(iPortNumber, backlog);
                    // On a bind failure the method returns false straight away: ErrorString keeps
                    // its default and no StopNotification is raised.
                    if (success2 != true)
                    {
                        return false;
                    }

                    // The 20-second accept timeout returns null when nobody connects, so the flag
                    // is checked again at least every 20 seconds and StopAudit takes effect within
                    // that time.
                    while (m_bContinueAudit)
                    {
                        // To avoid blocking indefinitely..
                        Chilkat.Socket incomingSocket = listenSocket.AcceptNextConnection(20000);
                        if (incomingSocket != null)
                        {
                            // Accept connections until StopAudit and create a new thread to
                            // handle each incoming connection.
                            m_TempFolderPath = OutFolderPath + "\\" + DateTime.Now.Ticks.ToString();
                            Thread newThread = new Thread(Processsocket);
                            newThread.Start(incomingSocket);
                        }
                    }
                    // Reached only after StopAudit; the 100 is the close wait in milliseconds.
                    listenSocket.Close(100);
                }
                catch (Exception e)
                {
                    // Rethrown so the outer catch does the error handling: ErrorString, folder
                    // flag, notification.
                    throw;
                }
                GC.Collect();
            }
            catch (Exception ex)
            {
                // Any failure in setup or in the accept loop stores the full exception text, flags
                // the current folder and notifies the host.
                ErrorString = ex.ToString();
                if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                {
                    var DeleteFlagFilePath = m_TempFolderPath + "\\DeleteFlag.txt";
                    if (!File.Exists(DeleteFlagFilePath))
                    {
                        File.AppendAllText(DeleteFlagFilePath, "Delete");
                    }
                }
                StopNotification(ComponentName);
                return false;
            }
            // On a normal stop the timestamp file is removed, so the next StartAudit writes a new
            // start time instead of reusing this one.
            File.Delete(TimeFile);
            if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
            {
                var DeleteFlagFilePath = m_TempFolderPath + "\\DeleteFlag.txt";
                if (!File.Exists(DeleteFlagFilePath))
                {
                    File.AppendAllText(DeleteFlagFilePath, "Delete");
                }
            }
            StopNotification(ComponentName);
            return true;
        }

        /// <summary>
        /// Method to stop the operations being done on the Cloud Component. 
        /// This would stop exchanging of messages with the cloud component
        /// </summary>
        public bool StopAudit()
        {
            // Only clears the flag. StartAudit leaves its accept loop at the next timeout or
            // connection, and connection threads already running are left alone.
            m_bContinueAudit = false;
            return true;
        }

        /// <summary>
        /// This method is called to collect the events of the last hour from the REST endpoint.
        /// This method can be called by connector process periodically based on the configuration. </summary>
        /// <param name="outFolderPath"> The path where the connector can place the Out files. </param>
        public string CollectDelayedEvents(string authenticationString, string outFolderPath,
                                            string endPointString, string logPathString,
                                            string requestType, string headerKeyName,
                                            string headerkeyValue, string parameterKeyName, string parameterkeyValue)
        {
            // Runs separately from StartAudit. Every exit writes the flag file into a new
            // tick-named folder so the folder is handed over whether the call succeeded or not.
            string status = "Success";
            // A local folder that hides the field, so a pull never touches the listener's current
            // folder.
            var m_TempFolderPath = outFolderPath + "\\" + DateTime.Now.Ticks.ToString();
            if (!Directory.Exists(m_TempFolderPath))
            {
                Directory.CreateDirectory(m_TempFolderPath);
            }
            var DeleteFlagFilePath = m_TempFolderPath + "\\DeleteFlag.txt";
            String TimeFile = m_TempFolderPath + "\\TimeFile.txt";
            DateTime to_date = DateTime.UtcNow;
            // The window runs from 70 to 10 minutes before now. At 12:00 UTC that gives start
            // 10:50 and end 11:50. TimeFile.txt stores the two times on separate lines.
            string start_time = to_date.AddHours(-1.0).AddMinutes(-10.0).ToString("yyyy-MM-ddTHH:mm:ssZ");
            string end_time = DateTime.UtcNow.AddMinutes(-10.0).ToString("yyyy-MM-ddTHH:mm:ssZ");
            File.AppendAllText(TimeFile, start_time);
            File.AppendAllText(TimeFile, "\r\n");
            File.AppendAllText(TimeFile, end_time);
            try
            {
                // Any non-zero result from pingCloud stops the pull before the inputs are checked.
                if (pingCloud(endPointString) != 0)
                {
                    status = "Error: Failed to ping Cloud";
                    File.AppendAllText(DeleteFlagFilePath, "Delete");
                    return status;
                }
                // Each empty input overwrites ErrorString in turn, so with several empty the last
                // check wins. Empty authentication and request type together return the
                // request-type message.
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
                    File.AppendAllText(DeleteFlagFilePath, "Delete");
                    return ErrorString;
                }
                // As in StartAudit, each offset equals its opening tag's length: 21 for the
                // authentication token element, 9 for LogPath, 13 for RequestType.
                var AuthenticationToken = authenticationString.Substring(21, authenticationString.IndexOf("</AuthenticationToken>") - 21);

                var urlPath = endPointString;

                var apiPath = logPathString.Substring(9, logPathString.IndexOf("</LogPath>") - 9);

                var auditmethod = requestType.Substring(13, requestType.IndexOf("</RequestType>") - 13);

                try
                {
                    // One pass per result page. Each pass builds a new client, connects, sends the
                    // request and saves the response; it exits on has_more false or on any error
                    // return.
                    while (true)
                    {
                        Chilkat.Rest http = new Chilkat.Rest();

                        //  Any string automatically begins a fully-functional 30-day trial.
                        Chilkat.Global glob = new Chilkat.Global();
                        bool success = glob.UnlockBundle("CHILKAT_UNLOCK_CODE");
                        if (success != true)
                        {
                            status = "Error: Chilkat Licensing Error";
                            File.AppendAllText(DeleteFlagFilePath, "Delete");
                            return status;
                        }

                        //  Connect using TLS.
                        bool bTls = true;
                        int port = 443;
                        bool bAutoReconnect = true;
                        // Connects to the endpoint host on port 443 with TLS. Failure ends the
                        // pull with a status message and a flagged folder.
                        success = http.Connect(urlPath, port, bTls, bAutoReconnect);
                        if (success != true)
                        {
                            status = "Error: Unable to Connect to API endpoint";
                            File.AppendAllText(DeleteFlagFilePath, "Delete");
                            return status;
                        }

                        // The body is {"limit":1000,"time":{"start_time":…,"end_time":…}}; only
                        // start_time changes between pages.
                        Chilkat.JsonObject jsonbody = new Chilkat.JsonObject();
                        jsonbody.AppendInt("limit", nLimitRecords);
                        jsonbody.AddObjectAt(-1, "time");
                        Chilkat.JsonObject timesubbody = jsonbody.ObjectAt(jsonbody.Size - 1);
                        timesubbody.AddStringAt(-1, "start_time", start_time);
                        timesubbody.AddStringAt(-1, "end_time", end_time);

                        // Set additional headers.
                        string headerNames = headerKeyName.Substring(16, headerKeyName.IndexOf("</HeaderNameInfo>") - 16);
                        string headerValues = headerkeyValue.Substring(20, headerkeyValue.IndexOf("</HeaderKeyValueInfo>") - 20);
                        // Names and values are comma lists paired by position, so the value list
                        // needs at least as many entries as the name list. Otherwise indexing
                        // throws, and the catch returns the exception text as status.
                        string[] tempHeaderKeyName = headerNames.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        string[] tempHeaderkeyValue = headerValues.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        for (int count = 0; count < tempHeaderKeyName.Length; count++)
                        {
                            http.AddHeader(tempHeaderKeyName[count], tempHeaderkeyValue[count]);
                        }
                        // It is possible to add request headers containing application-specific, or service-specific, 
                        // OAuth HTTP authentication credentials, depending on the implementation of the remote web service.
                        http.AddHeader("Authorization", AuthenticationToken);

                        string parameterNames = parameterKeyName.Substring(19, parameterKeyName.IndexOf("</ParameterNameInfo>") - 19);
                        string parameterValues = parameterkeyValue.Substring(23, parameterkeyValue.IndexOf("</ParameterKeyValueInfo>") - 23);
                        // Query parameters follow the same rule as the headers: comma lists
                        // matched entry by entry, empty entries removed.
                        string[] tempParameterKeyName = parameterNames.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        string[] tempParameterkeyValue = parameterValues.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        for (int count = 0; count < tempParameterKeyName.Length; count++)
                        {
                            http.AddQueryParam(tempParameterKeyName[count], tempParameterkeyValue[count]);
                        }

                        // Sends the request and returns the response body as text, which is
                        // checked below and saved as a file.
                        String auditRequest = http.FullRequestString(auditmethod, apiPath, jsonbody.Emit());
                        if (auditRequest == null)
                        {
                            status = "Error: Null JSON Output Encountered";
                            File.AppendAllText(DeleteFlagFilePath, "Delete");
                            return status;
                        }
                        else if (auditRequest.StartsWith("Error"))
                        {
                            status = "Error: Erroneous JSON Output Encountered";
                            File.AppendAllText(DeleteFlagFilePath, "Delete");
                            // This branch returns the client's LastErrorText rather than the
                            // status string set on the line above.
                            return http.LastErrorText; ;
                        }
                        else
                        {
                            int responseStatusCode = http.ResponseStatusCode;
                            // Any HTTP status of 400 or more counts as a failed pull.
                            if (responseStatusCode > 399)
                            {
                                status = "Error: REST error response code encountered";
                                File.AppendAllText(DeleteFlagFilePath, "Delete");
                                return status;
                            }
                            else if (!string.IsNullOrEmpty(auditRequest))
                            {
                                Chilkat.JsonObject objauditRequest = new Chilkat.JsonObject();
                                objauditRequest.Load(auditRequest);
                                objauditRequest.EmitCompact = false;
                                // The body is written under a .txt name and then renamed to .json.
                                // The two names use separate tick readings, and if a .json of that
                                // name already exists the .txt file stays. The counter is not
                                // incremented on this path.
                                var Nodefilepath = m_TempFolderPath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".txt";
                                var filepath = m_TempFolderPath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".json";
                                File.AppendAllText(Nodefilepath, auditRequest);
                                try
                                {
                                    if (!File.Exists(filepath))
                                    {
                                        File.Move(Nodefilepath, filepath);
                                    }
                                }
                                catch (Exception e)
                                {

                                }
                            }
                            // Loop repeatedly and fetch the next page from the last timestamp
                            if (auditRequest.EndsWith("\"has_more\": true}"))
                            {
                                // The last "timestamp": entry gives the next start time. Skipping
                                // position + 13 passes the 11-character key plus a space and the
                                // opening quote, so for "timestamp": "<value>", the text up to the
                                // next quote-comma becomes start_time.
                                int position = auditRequest.LastIndexOf("timestamp\":");
                                if (position != -1)
                                {
                                    auditRequest = auditRequest.Remove(0, position + 13);
                                    int index = auditRequest.IndexOf("\",");
                                    if (index != -1)
                                    {
                                        start_time = auditRequest.Remove(index);
                                    }
                                }
                                // should continue fetching the logs
                            }
                            else if (auditRequest.EndsWith("\"has_more\": false}"))
                            {
                                break; // no more rest of the results to fetch
                            }
                            else
                            {
                                status = "Error: unwanted Format for JSON Output string encountered";
                                File.AppendAllText(DeleteFlagFilePath, "Delete");
                                return status;
                            }
                            // One-second pause before the next page request.
                            Thread.Sleep(1000);
                        }
                    }
                }
                catch (Exception e)
                {
                    status = e.ToString();
                    File.AppendAllText(DeleteFlagFilePath, "Delete");
                    return status;
                }
                // Reached only after the has_more false break; the final flag and "Success"
                // follow.
                GC.Collect();
            }
            catch (Exception ex)
            {
                status = ex.ToString();
                File.AppendAllText(DeleteFlagFilePath, "Delete");
                return status;
            }
            File.AppendAllText(DeleteFlagFilePath, "Delete");
            return "Success";
        }

        ///Method Validates the IP Address and Port Number. 
        /// Returns False if invalid or if already in use
        public bool ValidateAuthentication(string InputType, string PortNumber, string CertificatePath, string NotApplicable1, string SyslogFolderPath, string NotApplicable3, string NotApplicable4, string NotApplicable5, out string UserListjson)
        {
            // Returns true only when a client connects within 20 seconds and the exchange raises
            // no exception. UserListjson is set only when the first received line is not empty.
            bool blSyslogSuccessfull = true;
            ErrorString = "Error: Unknown";
            UserListjson = "";
            Chilkat.Socket incomingSocket = null;
            Chilkat.Rest http = new Chilkat.Rest();
            WriteErrorLog("Enter in ValidateAuthentication  ");
            try
            {
                // Any string automatically begins a fully-functional 30-day trial.
                Chilkat.Global glob = new Chilkat.Global();

                blSyslogSuccessfull = glob.UnlockBundle("CHILKAT_UNLOCK_CODE");
                if (blSyslogSuccessfull != true)
                {
                    ErrorString = "License failure, Please contact sales@vendor.example.";
                    WriteErrorLog("Chilkat License Failed");
                    return blSyslogSuccessfull;
                }
                // Assigns the listenSocket field, not a local, and both socket handles are closed
                // on every exit after a successful bind.
                listenSocket = new Chilkat.Socket();
                int iPortNumber = Convert.ToInt32(PortNumber);
                // A port counts as taken when any active UDP listener already uses it, before the
                // TCP bind is even attempted.
                bool bPortInUse = IPGlobalProperties.GetIPGlobalProperties().GetActiveUdpListeners().Any(p => p.Port == iPortNumber);
                if (bPortInUse == true)
                {
                    ErrorString = "Given Port No is already in use.";
                    WriteErrorLog("Given Port No is already in use.");
                    return false;
                }
                int backlog = 25;
                blSyslogSuccessfull = listenSocket.BindAndListen(iPortNumber, backlog);
                if (blSyslogSuccessfull != true)
                {
                    ErrorString = "Given Port No is already in use.";
                    WriteErrorLog("Given Port No is already in use.");
                    listenSocket.Close(100);
                    return false;
                }
                // Waits up to 20 seconds for one test connection; LastMethodSuccess reports the
                // timeout.
                incomingSocket = listenSocket.AcceptNextConnection(20000);
                if (listenSocket.LastMethodSuccess != true)
                {
                    ErrorString = "Connection time out. Could not connect with the input port.";
                    WriteErrorLog("Connection time out. Could not connect with the input port.");
                    if (incomingSocket != null)
                    {
                        incomingSocket.Close(100);
                    }
                    if (listenSocket != null)
                    {
                        listenSocket.Close(100);
                    }
                    return false;
                }

                // Set some timeouts, in milliseconds
                incomingSocket.MaxReadIdleMs = 10000;
                incomingSocket.MaxSendIdleMs = 10000;


                // Builds a wrapper of the form <HostName>ip</HostName><Time>local time</Time>,
                // which is joined with the message below.
                string strhostname = "<HostName>" + incomingSocket.RemoteIpAddress.ToString() + "</HostName>";
                DateTime headerdatetime = DateTime.Now;
                string strheaderTime = "<Time>" + headerdatetime.ToString() + "</Time>";


                // Read what the client has sent..
                string strmessagereceived = incomingSocket.ReceiveString();
                // Only the first non-empty line of the received text is used. If nothing arrives,
                // words is empty, words[0] throws, and the catch reports a connection time-out.
                string[] words = strmessagereceived.Split("\r\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                strmessagereceived = words[0];
                strSysLogMessage = strmessagereceived;
                if (strmessagereceived != "")
                {
                    string strmessage = "<Message>" + strmessagereceived + "</Message>";
                    strmessagereceived = strhostname + strheaderTime + strmessage;
                    UDP udp = new UDP();
                    // The tagged sample goes through UDP.CreateJsonFile with the given folder, and
                    // ParseJson turns the result into the text returned through UserListjson.
                    string lCreateJsonFile = udp.CreateJsonFile(strmessagereceived, SyslogFolderPath);
                    UserListjson = ParseJson(lCreateJsonFile);
                }

                if (incomingSocket != null)
                {
                    incomingSocket.Close(100);
                }
                if (listenSocket != null)
                {
                    listenSocket.Close(100);
                }
            }
            catch (Exception ex)
            {
                if (incomingSocket != null)
                {
                    incomingSocket.Close(100);
                }
                if (listenSocket != null)
                {
                    listenSocket.Close(100);
                }
                // Every exception in this method is reported with the time-out message, whatever
                // caused it.
                ErrorString = "Connection time out. Could not connect with the input port.";
                return false;
            }
            return true;
        }

        List<string> AllColumnListItems = new List<string>();
        /// <summary>
        /// Set only by ValidateAuthentication; StartAudit listens on its own local socket.
        /// </summary>
        Chilkat.Socket listenSocket = null;
        /// <summary>
        /// Set by StartAudit to the current local year before any connection is accepted.
        /// </summary>
        string year = "";
        // Connection threads handle one received chunk at a time: they share the node fields, the counter and the temp copies.
        object m_ProcessLock = new object();
        /// <summary>
        /// Thread body for one accepted connection. It repeats receive, pause, then handle the
        /// chunk under the lock until the socket disconnects, and each handled chunk ends with a
        /// flagged folder and a new folder path.
        /// </summary>
        public void Processsocket(object data)
        {
            Chilkat.Socket incomingSocket = (Chilkat.Socket)data;
            // The accept loop sets the field anew for the next connection; this one keeps its own folder.
            string m_TempFolderPath = this.m_TempFolderPath;

            try
            {
                // Loop until there are no more bytes or input event.
                while (incomingSocket.IsConnected)
                {
                    // The 100 ms pause runs outside the lock, so other connections can write
                    // during it.
                    string strmessageReceived = incomingSocket.ReceiveString();
                    Thread.Sleep(100);
                    lock (m_ProcessLock)
                    {
                        string strMessage = "";

                        // Runs again for every chunk, before any record is built.
                        GetSelectedColumnValues();
                        string OutDevicefilepath = OutPutFolderPath + "\\DeviceName.dat";
                        string tempfilepath = OutPutFolderPath + "\\DeviceName_temp_2.txt";
                        // The device file is copied to a temp file and read from the copy. Under
                        // the lock, threads never share that copy. Only its first line counts,
                        // with NUL characters removed.
                        File.Copy(OutDevicefilepath, tempfilepath, true);
                        string devicename = "";
                        if (File.Exists(tempfilepath))
                        {
                            var strdevicenames = File.ReadAllLines(tempfilepath);
                            devicename = strdevicenames[0];
                            devicename = devicename.Replace("\0", "");
                        }
                        if (File.Exists(tempfilepath))
                        {
                            File.Delete(tempfilepath);
                        }
                        string[] strExceptionItems = new string[10];
                        // Only these five device types use LogFilter.dat: each line, trimmed and
                        // without NULs, becomes a substring whose presence drops a log line.
                        if (devicename == "Sophos XG" || devicename == "Dell Sonicwall" || devicename == "QNAP Turbo NAS" || devicename == "Cohesity" || devicename == "Endpoint Protector")
                        {
                            string Exceptionfilepath = OutPutFolderPath + "\\LogFilter.dat";
                            string Exceptiontempfilepath = OutPutFolderPath + "\\LogFilter_temp1.txt";
                            File.Copy(Exceptionfilepath, Exceptiontempfilepath, true);
                            if (File.Exists(Exceptiontempfilepath))
                            {
                                var duplicatestrings = File.ReadAllLines(Exceptiontempfilepath);
                                // The array is resized to the number of filter lines, so a file
                                // with no lines gives an empty array and nothing is filtered out.
                                Array.Resize(ref strExceptionItems, duplicatestrings.Length);

                                for (int count = 0; count < duplicatestrings.Length; count++)
                                {
                                    string inputstring = duplicatestrings[count];
                                    inputstring = inputstring.Trim();
                                    inputstring = inputstring.Replace("\0", "");
                                    strExceptionItems[count] = inputstring;
                                }
                            }
                            if (File.Exists(Exceptiontempfilepath))
                            {
                                File.Delete(Exceptiontempfilepath);
                            }
                        }
                        if (strmessageReceived != null)
                        {
                            if (!Directory.Exists(m_TempFolderPath))
                            {
                                Directory.CreateDirectory(m_TempFolderPath);
                            }
                            // Resets the counter when it is a multiple of the file limit (0, 1000,
                            // 2000…), so file numbers restart after that many records.
                            if (m_iJSONFileCount % nLimitFiles == 0)
                            {
                                m_iJSONFileCount = 0;
                            }
                            if (!String.IsNullOrEmpty(strmessageReceived))
                            {
                                Chilkat.JsonObject jsonReceived = new Chilkat.JsonObject();
                                // "With Column" sends each line through the parser for the
                                // detected device; "Without Column" first reshapes a line with
                                // ParseJsonOutputMessageWithColumnName. Any other MessageType
                                // writes no records, but the folder is still flagged below.
                                if (MessageType == "With Column")
                                {
                                    // Splitting on both CR and LF with empty entries removed gives
                                    // one item per log line for either line-ending style.
                                    string[] words = strmessageReceived.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                                    foreach (var item in words)
                                    {
                                        if (devicename == "FortiNet")
                                        {
                                            // For this device only lines marked type="event" are
                                            // kept, and performance statistics messages are
                                            // skipped.
                                            if (item.Contains($" type=\"event\" ") && !item.Contains("msg=\"Performance statistics:"))
                                            {
                                                ParseJsonOutPutMessageForFortiNetDevice(item, item);
                                            }
                                            else continue;
                                        }
                                        else if (devicename == "Sophos XG")
                                        {
                                            // For this device a line must pass the filter list and
                                            // carry one of the three listed device_name values.
                                            if (!containsWords(item, strExceptionItems) && (item.Contains("device_name=\"XG210\"") || item.Contains("device_name=\"XG430\"") || item.Contains("device_name=\"XG230\"")))
                                            {
                                                ParseJsonOutPutMessageForSophosXGDevice(item, item);
                                            }
                                            else continue;
                                        }
                                        else if (devicename == "Dell Sonicwall")
                                        {
                                            if (!containsWords(item, strExceptionItems))
                                            {
                                                ParseJsonOutPutMessageForSonicwallDevice(item, item);
                                            }
                                            else continue;
                                        }
                                        else if (devicename == "QNAP Turbo NAS")
                                        {
                                            if (!containsWords(item, strExceptionItems))
                                            {
                                                ParseJsonOutPutMessageForQNAPTurboNASDevice(item, item);
                                            }
                                            else continue;
                                        }
                                        else if (devicename == "Cohesity")
                                        {
                                            if (!containsWords(item, strExceptionItems))
                                            {
                                                ParseJsonOutPutMessageForCohesityDevice(item, item);
                                            }
                                            else continue;
                                        }
                                        else if (devicename == "Endpoint Protector")
                                        {
                                            if (!containsWords(item, strExceptionItems))
                                            {
                                                ParseJsonOutPutMessageForEndpointProtectorDevice(item, item);
                                            }
                                            else continue;
                                        }
                                        else
                                        {
                                            // Any device name without a branch of its own,
                                            // including an empty one, uses the generic parser.
                                            ParseJsonOutPutMessage(item, item);
                                        }
                                        // The record is built from the shared node fields right
                                        // after parsing, while the lock is still held.
                                        strMessage = WriteColumnNameWithValues(nodeWho, nodeWhen, nodeWhat, nodeWhere, nodeFrom, nodeOperation, nodeObjectName, nodeObjectType, nodeSeverity);
                                        jsonReceived.Load(strMessage);
                                        jsonReceived.EmitCompact = false;

                                        // Same .txt-then-rename pattern as the REST pull; if a
                                        // .json of that name already exists the .txt file stays,
                                        // and move errors are ignored.
                                        var strNodeFilePath = m_TempFolderPath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".txt";
                                        var strFilePath = m_TempFolderPath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".json";
                                        File.AppendAllText(strNodeFilePath, strMessage);
                                        try
                                        {
                                            if (!File.Exists(strFilePath))
                                            {
                                                File.Move(strNodeFilePath, strFilePath);
                                            }
                                        }
                                        catch (Exception e)
                                        {

                                        }
                                        m_iJSONFileCount++;

                                        // The flag is written when the counter reaches 999 in the
                                        // middle of a chunk. Later records in the same chunk keep
                                        // going into that folder, which is flagged again at chunk
                                        // end only if no flag exists yet.
                                        if (m_iJSONFileCount == (nLimitFiles - 1))
                                        {
                                            var DeleteFlagFilePath = m_TempFolderPath + "\\DeleteFlag.txt";
                                            File.AppendAllText(DeleteFlagFilePath, "Delete");
                                        }
                                        var strdt = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                                        var strinsertstatus = "Data Collection Successful on : " + strdt;
                                        // Both registry values are refreshed after every record
                                        // written, so they show the time of the latest record.
                                        WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, strinsertstatus);
                                        WriteStatusintoRegistry(ComponentName, CloudComponentName, "DP_DB", "DP_DB", strdt);
                                    }
                                }

                                else if (MessageType == "Without Column")
                                {
                                    string[] words1 = strmessageReceived.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                                    foreach (var item in words1)
                                    {
                                        string stringinputMessage = ParseJsonOutputMessageWithColumnName(item);
                                        // An empty result from the reshaping call skips the line
                                        // with no file and no status update.
                                        if (stringinputMessage != "")
                                        {
                                            ParseJsonOutPutMessage(stringinputMessage, item);
                                            strMessage = WriteColumnNameWithValues(nodeWho, nodeWhen, nodeWhat, nodeWhere, nodeFrom, nodeOperation, nodeObjectName, nodeObjectType, nodeSeverity);
                                            jsonReceived.Load(strMessage);
                                            jsonReceived.EmitCompact = false;

                                            var strNodeFilePath = m_TempFolderPath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".txt";
                                            var strFilePath = m_TempFolderPath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".json";
                                            File.AppendAllText(strNodeFilePath, strMessage);
                                            try
                                            {
                                                if (!File.Exists(strFilePath))
                                                {
                                                    File.Move(strNodeFilePath, strFilePath);
                                                }
                                            }
                                            catch (Exception e)
                                            {

                                            }
                                            m_iJSONFileCount++;

                                            if (m_iJSONFileCount == (nLimitFiles - 1))
                                            {
                                                var DeleteFlagFilePath = m_TempFolderPath + "\\DeleteFlag.txt";
                                                File.AppendAllText(DeleteFlagFilePath, "Delete");
                                            }
                                            var strdt = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                                            var strinsertstatus = "Data Collection Successful on : " + strdt;
                                            WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, strinsertstatus);
                                            WriteStatusintoRegistry(ComponentName, CloudComponentName, "DP_DB", "DP_DB", strdt);
                                        }
                                    }
                                }
                            }
                            // Every non-null chunk ends by flagging its folder, even when no
                            // records were written, as long as the folder exists.
                            if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                            {
                                var DeleteFlagFilePath = m_TempFolderPath + "\\DeleteFlag.txt";
                                if (!File.Exists(DeleteFlagFilePath))
                                {
                                    File.AppendAllText(DeleteFlagFilePath, "Delete");
                                }
                                // The flagged folder is handed over; the next chunk opens a new one.
                                m_TempFolderPath = OutFolderPath + "\\" + DateTime.Now.Ticks.ToString();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure stops this connection only: ErrorString is set, the current folder is
                // flagged and the host is notified. The accept loop keeps running.
                ErrorString = ex.ToString();
                if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                {
                    var DeleteFlagFilePath = m_TempFolderPath + "\\DeleteFlag.txt";
                    if (!File.Exists(DeleteFlagFilePath))
                    {
                        File.AppendAllText(DeleteFlagFilePath, "Delete");
                    }
                }
                StopNotification(ComponentName);
            }
        }

        #endregion
        /// <summary>
        /// Returns true as soon as any item occurs as a substring of inputstring, and false for an
        /// empty items array.
        /// </summary>
        public static bool containsWords(string inputstring, string[] items)
        {
            bool res = false;
            foreach (string item in items)
            {
                if (inputstring.Contains(item))
                {
                    res = true;
                    break;
                }
            }
            return res;
        }
    }
}
