/*
 * Collects event records from a REST endpoint and listens for one syslog datagram on a UDP port,
 * writing the results to files. CollectDelayedEvents strips XML-style tags from its string
 * arguments and requests a fixed UTC window one page at a time. Each page is saved as a JSON file
 * in a new per-run folder, and a delete flag file marks when the run has ended.
 * ValidateAuthentication receives a single datagram and passes it through CreateJsonFile (which
 * writes .dat, .xml and .json files) and then ParseJson. It also stores the raw text in
 * strSysLogMessage, which GetNodeInformation later returns, so GetNodeInformation has data only
 * after a successful receive. pingCloud, ErrorCodeParse, GetUsersDetail and
 * WriteStatusintoRegistry are standalone helpers; pingCloud also gates both REST calls.
 */
using ConnectorInterfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Xml;
using Chilkat;
using Console = System.Console;

namespace Clouds
{
    public partial class UDP : IConnector
    {
        /// <summary>
        /// Raw text of the last datagram ValidateAuthentication received. It stays empty until a
        /// receive succeeds, and GetNodeInformation returns it.
        /// </summary>
        string strSysLogMessage = "";

        /// <summary>
        /// Arguments arrive wrapped in tags such as
        /// &lt;AuthenticationToken&gt;…&lt;/AuthenticationToken&gt;, and each value is cut out by a
        /// fixed prefix length. The method returns "Success", an "Error: …" text, the REST
        /// library's LastErrorText or an exception's full text, so callers must inspect the string
        /// itself.
        /// </summary>
        public string CollectDelayedEvents(string authenticationString, string outFolderPath, string endPointString, string logPathString, string requestType, string headerKeyName, string headerkeyValue, string parameterKeyName, string parameterkeyValue)
        {
            string retStatus = "Success";
            // A subfolder named by the current tick count keeps each run's output apart.
            // DeleteFlag.txt and TimeFile.txt are created inside it.
            string filepath = outFolderPath + @"\" + DateTime.Now.Ticks.ToString();
            if (!(Directory.Exists(filepath)))
            {
                Directory.CreateDirectory(filepath);
            }
            string delFilePath = filepath + @"\DeleteFlag.txt";
            string timefilePath = filepath + @"\TimeFile.txt";

            string startTime;
            string endTime;
            // The window ends 10 minutes before now and starts 70 minutes before now. For example,
            // at 12:30 UTC it runs from 11:20 to 12:20 in the format yyyy-MM-ddTHH:mm:ssZ.
            DateTime timeSample = DateTime.UtcNow;
            DateTime timeSample1 = timeSample.AddHours(-1);
            DateTime timeSample2 = timeSample1.AddMinutes(-10);
            startTime = timeSample2.ToString("yyyy-MM-ddTHH:mm:ssZ");
            endTime = DateTime.UtcNow.AddMinutes(-10).ToString("yyyy-MM-ddTHH:mm:ssZ");
            // TimeFile.txt holds the first start time and the end time on two lines. Later page
            // start times are not written to it.
            File.AppendAllText(timefilePath, startTime);
            File.AppendAllText(timefilePath, "\r\n");
            File.AppendAllText(timefilePath, endTime);
            try
            {
                // The ping goes to the endPointString parameter, but the connection below uses the
                // tag-stripped EndPointName member. From here on, every return, including success,
                // appends "Delete" to DeleteFlag.txt.
                if (pingCloud(endPointString) != IPStatus.Success)
                {
                    retStatus = "Error: Failed to ping Cloud";
                    File.AppendAllText(delFilePath, "Delete");
                    return retStatus;
                }
                // Only empty strings are checked here; a null property passes and then fails in
                // the Substring calls. When several values are empty, ErrorString keeps the last
                // one checked, and the method returns it.
                if (authenticationString == "" || EndPointName == "" || LogPath == "" || RequestType == "")
                {
                    if (EndPointName == "")
                    {
                        ErrorString = "Error: Got Null EndPoint String";
                    }
                    if (authenticationString == "")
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
                    File.AppendAllText(delFilePath, "Delete");
                    return ErrorString;
                }

                // The offsets are the opening tag lengths: "<AuthenticationToken>" is 21
                // characters, "<EndPoint>" 10, "<LogPath>" 9 and "<RequestType>" 13. Without the
                // closing tag, IndexOf gives -1 and a negative length, so Substring throws
                // ArgumentOutOfRangeException. The outer catch then returns the exception text.
                string authToken = authenticationString.Substring(21, authenticationString.IndexOf("</AuthenticationToken>") - 21);
                string endpoint = EndPointName.Substring(10, EndPointName.IndexOf("</EndPoint>") - 10);
                string lPath = LogPath.Substring(9, LogPath.IndexOf("</LogPath>") - 9);
                string hRequest = RequestType.Substring(13, RequestType.IndexOf("</RequestType>") - 13);
              
                try
                {
                    // Each pass sends one page request. A new Rest object is built and the headers
                    // and parameters are added again on every pass. The loop leaves only by break
                    // when has_more is false, or by a return.
                    while ((true))
                    {
                        var rest = new Rest();

                        // Any string unlocks the component for the 1st 30-days.
                        var glob = new Global();
                        // A failed unlock ends the run with a licensing error before any
                        // connection is attempted.
                        bool success = glob.UnlockBundle("YOUR_CHILKAT_UNLOCK_CODE");
                        if (success != true)
                        {
                            retStatus = "Error: Chilkat Licensing Error";
                            File.AppendAllText(delFilePath, "Delete");
                            return retStatus;
                        }
                        bool bTls = true;
                        int port = 443;
                        bool bAutoReconnect = true;
                        // Connects with TLS on port 443 to the host taken from EndPointName, with
                        // automatic reconnect enabled.
                        success = rest.Connect(endpoint, port, bTls, bAutoReconnect);
                        if (success != true)
                        {
                            retStatus = "Error: Unable to Connect to API endpoint";
                            File.AppendAllText(delFilePath, "Delete");
                            return retStatus;
                        }
                        // Builds a body like {"limit": n, "time": {"start_time": s, "end_time":
                        // e}}. AddObjectAt(-1) appends at the end, so ObjectAt(Size - 1) returns
                        // the new "time" object.
                        JsonObject req = new JsonObject();
                        req.AppendInt("limit", nLimitRecords);
                        req.AddObjectAt(-1, "time");
                        JsonObject time = req.ObjectAt(req.Size - 1);
                        time.AddStringAt(-1, "start_time", startTime);
                        time.AddStringAt(-1, "end_time", endTime);
                        

                        // "<HeaderNameInfo>" is 16 characters and "<HeaderKeyValueInfo>" is 20.
                        string headerNames = headerKeyName.Substring(16, headerKeyName.IndexOf("</HeaderNameInfo>") - 16);
                        string headerValues = headerkeyValue.Substring(20, headerkeyValue.IndexOf("</HeaderKeyValueInfo>") - 20);
                        string[] headerKeyNameInfo = { "," };
                        string[] headerKeyValueInfo = { "," };
                        // RemoveEmptyEntries turns "a,,b" into ["a","b"]. Names and values pair up
                        // by index, so more names than values throws IndexOutOfRangeException,
                        // which the catch below turns into a returned error.
                        string[] headerkeyNameInfoarr = headerNames.Split(headerKeyNameInfo, StringSplitOptions.RemoveEmptyEntries);
                        string[] headerkeyValueInfoarr = headerValues.Split(headerKeyValueInfo, StringSplitOptions.RemoveEmptyEntries);
                        // Loop for Custom Parameters
                        for (int count = 0; count < headerkeyNameInfoarr.Length; count++)
                        {
                            rest.AddHeader(headerkeyNameInfoarr[count], headerkeyValueInfoarr[count]);
                        }

                        // The token is sent exactly as given, with no "Bearer " prefix, unlike
                        // GetUsersDetail.
                        rest.AddHeader("Authorization", authToken);
                        // "<ParameterNameInfo>" is 19 characters and "<ParameterKeyValueInfo>" is
                        // 23. The same index pairing applies, here as query parameters.
                        string parameterNames = parameterKeyName.Substring(19, parameterKeyName.IndexOf("</ParameterNameInfo>") - 19);
                        string parameterValues = parameterkeyValue.Substring(23, parameterkeyValue.IndexOf("</ParameterKeyValueInfo>") - 23);
                        string[] parameterKeyNameInfo = { "," };
                        string[] parameterKeyValueInfo = { "," };
                        string[] parameterkeyNameInfoarr = parameterNames.Split(parameterKeyNameInfo, StringSplitOptions.RemoveEmptyEntries);
                        string[] parameterkeyValueInfoarr = parameterValues.Split(parameterKeyValueInfo, StringSplitOptions.RemoveEmptyEntries);
                        // Loop for Custom Parameters
                        for (int count = 0; count < parameterkeyNameInfoarr.Length; count++)
                        {
                            rest.AddQueryParam(parameterkeyNameInfoarr[count], parameterkeyValueInfoarr[count]);
                        }

                        // hRequest is the HTTP verb and lPath the request path. The response body
                        // comes back as a string.
                        string sbResponseBody = rest.FullRequestString(hRequest, lPath, req.Emit());

                        if (sbResponseBody == null)
                        {
                            retStatus = "Error: Null JSON Output Encountered";
                            File.AppendAllText(delFilePath, "Delete");
                            return retStatus;
                        }
                        // This branch returns rest.LastErrorText, not the retStatus it sets.
                        if (sbResponseBody.StartsWith("Error"))
                        {
                            retStatus = "Error: Erroneous JSON Output Encountered";
                            File.AppendAllText(delFilePath, "Delete");
                            return rest.LastErrorText;
                        }
                        int responseStatusCode = rest.ResponseStatusCode;
                        // Any status of 400 or above fails the run. This check runs only after the
                        // body checks have passed.
                        if (responseStatusCode > 399)
                        {
                            retStatus = "Error: REST error response code encountered";
                            File.AppendAllText(delFilePath, "Delete");
                            return retStatus;
                        }
                        if (!string.IsNullOrEmpty(sbResponseBody))
                        {
                            JsonObject json = new JsonObject();
                            json.Load(sbResponseBody);
                            json.EmitCompact = false;
                            // Each name reads DateTime.Now.Ticks separately, so the two tick
                            // values may differ. The text goes to the .txt name first and is
                            // renamed to .json unless that file already exists. A failed move is
                            // ignored and leaves the .txt file. m_iJSONFileCount is not changed
                            // here.
                            string filename = filepath + @"\Lepide_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".txt";
                            string jsonfilename = filepath + @"\Lepide_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".json";
                            File.AppendAllText(filename, sbResponseBody);
                            try
                            {
                                if (!File.Exists(jsonfilename))
                                {
                                    File.Move(filename, jsonfilename);
                                }
                            }
                            catch (Exception e)
                            {
                            }

                        }
                        // The page end must match exactly, including the space after the colon.
                        // Another page causes the last timestamp in the body to become the next
                        // start_time, while endTime stays fixed.
                        if (sbResponseBody.EndsWith(@"""has_more"": true}"))
                        {
                            int index = sbResponseBody.LastIndexOf(@"timestamp"":");
                            if (index != (-1))
                            {
                                // index + 13 skips `timestamp": "`, which is 11 characters plus a
                                // space and a quote. For `"timestamp": "X", "id"`, the text first
                                // starts at `X", "id"`, and cutting at `",` leaves X.
                                sbResponseBody = sbResponseBody.Remove(0, index + 13);
                                int index1 = sbResponseBody.IndexOf(@""",");
                                if (index1 != (-1))
                                {
                                    startTime = sbResponseBody.Remove(index1);
                                }
                            }
                        }
                        else if (sbResponseBody.EndsWith(@"""has_more"": false}"))
                        {
                            break;
                        }
                        else
                        {
                            retStatus = "Error: unwanted Format for JSON Output string encountered";
                            File.AppendAllText(delFilePath, "Delete");
                            return retStatus;
                        }
                        // Waits one second between page requests.
                        System.Threading.Thread.Sleep(1000);
                    }

                }
                catch (Exception e)
                {
                    // Any exception from the request loop returns its full text, including the
                    // stack trace.
                    retStatus = e.ToString();
                    File.AppendAllText(delFilePath, "Delete");
                    return retStatus;

                }

                // Runs only after the loop ends through has_more false.
                GC.Collect();
            }
            catch (Exception e)
            {
                retStatus = e.ToString();
                File.AppendAllText(delFilePath, "Delete");
                return retStatus;
            }


            File.AppendAllText(delFilePath, "Delete");
            return "Success";
        }

        /// <summary>
        /// Checks that the port is free, binds it, and waits for one datagram. The datagram is
        /// turned into syslog files and UserListjson. Every failure inside the try sets ErrorString
        /// to the same timeout message and returns false.
        /// </summary>
        public bool ValidateAuthentication(string InputType, string PortNumber, string CertificatePath, string NotApplicable1, string SyslogFolderPath, string NotApplicable3, string NotApplicable4, string NotApplicable5, out string UserListjson)
        {
            bool flagValue = true;
            ErrorString = "Error: Unknown";
            UserListjson = "";
            // This conversion is outside the try, so a non-numeric PortNumber throws to the
            // caller.
            int d_PortNumber = Convert.ToInt32(PortNumber);
            try
            {

                PortNumber = d_PortNumber.ToString();
                int Port = d_PortNumber;
                // True means some active UDP listener already holds the port, so a true value here
                // is the failure case.
                bool isAvailable = IPGlobalProperties.GetIPGlobalProperties()
                   .GetActiveUdpListeners()
                   .Any(p => p.Port == Port);
                if (isAvailable)
                {
                    ErrorString = "Given Port No is already in use.";
                    return false;
                }
                // The client is stored in the shared receivingUdpClient field, which Processsocket
                // also reads.
                receivingUdpClient = new UdpClient(d_PortNumber);
                IPEndPoint remoteEndpoint = new IPEndPoint(IPAddress.Any, 0);
                // With a 10000 ms timeout, a missing datagram makes Receive throw a
                // SocketException. A bind failure on the line above lands in the same catch.
                receivingUdpClient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, 10000);
                byte[] receiveBytes = receivingUdpClient.Receive(ref remoteEndpoint);

                // ASCII decoding turns any byte above 127 into '?'.
                string returnData = Encoding.ASCII.GetString(receiveBytes);
                strSysLogMessage = returnData;

                string HostName = "<HostName>" + remoteEndpoint.Address.ToString() + "</HostName>";

                DateTime CurrentTime = DateTime.Now;
                string Time = "<Time>" + CurrentTime.ToString() + "</Time>";
                // An empty datagram skips the file writing and leaves UserListjson as "", yet the
                // method still returns true.
                if (returnData != "")
                {
                    string messages = "<Message>" + returnData + "</Message>";
                    returnData = HostName + Time + messages;
                    string Json = CreateJsonFile(returnData, SyslogFolderPath);
                    UserListjson = ParseJson(Json);
                }
                if (receivingUdpClient != null)
                {
                    receivingUdpClient.Close();
                }
            }
            catch (Exception e)
            {
                if (receivingUdpClient != null)
                {
                    receivingUdpClient.Close();
                }
                ErrorString = "Connection time out. Could not connect with the input port.";
                return false;
            }
            return flagValue;
        }

        /// <summary>
        /// The object argument must be an IPEndPoint, and receivingUdpClient must already be open.
        /// The loop overwrites receivedMessage with each datagram and ends only when Receive
        /// throws, for example after the client is closed.
        /// </summary>
        public void Processsocket(object data)
        {
            IPEndPoint remoteEndPoint = (IPEndPoint)data;
            while (true)
            {
                byte[] receiveBytes = receivingUdpClient.Receive(ref remoteEndPoint);
                receivedMessage = Encoding.ASCII.GetString(receiveBytes);
            }
        }

        /// <summary>
        /// Writes the host, time and message to Syslog.dat, rebuilds them as Syslog.xml, and
        /// converts that to JSON. The JSON is saved as Syslog.json and also returned. All three
        /// files are replaced on each call.
        /// </summary>
        public string CreateJsonFile(string ReceivedMessage, string SysLogFolderPath)
        {
            string HostName = "";
            string Time = "";
            string Message = "";
            string[] stringSeparators = new string[] { "<HostName>", "</HostName>", "<Time>", "</Time>", "<Message>", "</Message>" };
            // For "<HostName>h</HostName><Time>t</Time><Message>m</Message>" the split gives
            // ["h","t","m"].
            var messageParts1 = ReceivedMessage.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);
            // Any other part count leaves all three fields empty. An empty message gives two
            // parts, and a message containing one of the tags gives more than three.
            if (messageParts1.Length == 3)
            {
                HostName = messageParts1[0];
                Time = messageParts1[1];
                Message = messageParts1[2];
            }
            string SysLogFilePath = SysLogFolderPath + @"\Syslog.dat";

            // Both branches write the same three lines. Deleting first makes the append-mode
            // writer produce a fresh file.
            if (File.Exists(SysLogFilePath))
            {
                File.Delete(SysLogFilePath);
                using (StreamWriter writer = new StreamWriter(SysLogFilePath, true))
                {
                    writer.WriteLine("HostName: " + HostName);
                    writer.WriteLine("Time: " + Time);
                    writer.WriteLine("SysLog Message: " + Message);
                    writer.Close();
                }
            }
            else if (!File.Exists(SysLogFilePath))
            {
                using (StreamWriter writer = new StreamWriter(SysLogFilePath, true))
                {
                    writer.WriteLine("HostName: " + HostName);
                    writer.WriteLine("Time: " + Time);
                    writer.WriteLine("SysLog Message: " + Message);
                    writer.Close();
                }
            }

            string SysLogFilePathXML = SysLogFolderPath + @"\Syslog.xml";
            XmlDocument xmlDocument = new XmlDocument();

            XmlNode Logs = xmlDocument.AppendChild(xmlDocument.CreateElement("Logs"));
            XmlNode SysLogs = Logs.AppendChild(xmlDocument.CreateElement("SysLogs"));

            string line;


            // Only lines containing a known prefix become elements, so extra lines of a multi-line
            // message are dropped. The three checks run in turn on the already-stripped line, so a
            // line holding more than one prefix yields more than one element.
            using (StreamReader streamReader = new StreamReader(SysLogFilePath))
            {
                while ((line = streamReader.ReadLine()) != null)
                {
                    if (line != "" && line != null)
                    {
                        if (line.Contains("HostName: "))
                        {
                            line = line.Replace("HostName: ", "");
                            XmlNode NewHostName = SysLogs.AppendChild(xmlDocument.CreateElement("HostName"));
                            NewHostName.InnerText = line;
                        }
                        if (line.Contains("Time: "))
                        {
                            line = line.Replace("Time: ", "");
                            XmlNode NewTime = SysLogs.AppendChild(xmlDocument.CreateElement("Time"));
                            NewTime.InnerText = line;
                        }
                        if (line.Contains("SysLog Message: "))
                        {
                            line = line.Replace("SysLog Message: ", "");
                            XmlNode NewMessages = SysLogs.AppendChild(xmlDocument.CreateElement("Messages"));
                            NewMessages.InnerText = line;
                        }
                    }
                }
            }

            xmlDocument.Save(SysLogFilePathXML);

            XmlDocument doc = new XmlDocument();
            doc.Load(SysLogFilePathXML);
            // The result looks like
            // {"Logs":{"SysLogs":{"HostName":"…","Time":"…","Messages":"…"}}}. Repeated element
            // names become a JSON array.
            string jsonText = JsonConvert.SerializeXmlNode(doc);
            string SysLogFilePathJSON = SysLogFolderPath + @"\Syslog.json";
            // The file gets a trailing newline from WriteLine; the returned text does not.
            if (File.Exists(SysLogFilePathJSON))
            {
                File.Delete(SysLogFilePathJSON);
                using (StreamWriter writer = new StreamWriter(SysLogFilePathJSON, true))
                {
                    writer.WriteLine(jsonText);
                    writer.Close();
                }
            }
            else if (!File.Exists(SysLogFilePathJSON))
            {
                using (StreamWriter writer = new StreamWriter(SysLogFilePathJSON, true))
                {
                    writer.WriteLine(jsonText);
                    writer.Close();
                }
            }
            return jsonText;
            
        }

        /// <summary>
        /// Returns the input re-indented. A JSON object goes through JObject.Parse. Any other input
        /// is copied token by token into an indented writer.
        /// </summary>
        public string ParseJson(string jsonText)
        {
            JToken obj = null;

            try
            {
                obj = JObject.Parse(jsonText);
                return obj.ToString();
            }
            catch (Exception e)
            {
                // Reached when the text is not a JSON object, e.g. "[1,2]", which still comes back
                // indented.
                using (var sr = new StringReader(jsonText))
                {
                    using (var sw = new StringWriter())
                    {
                        using (var reader = new JsonTextReader(sr) { CloseInput = true })
                        using (var writer = new JsonTextWriter(sw) { Formatting = Newtonsoft.Json.Formatting.Indented })
                        {
                            try
                            {
                                // If the reader hits invalid JSON partway through, the error is
                                // swallowed and whatever was written so far is returned. Empty
                                // input gives "".
                                writer.WriteToken(reader);
                            }
                            catch
                            {

                            }

                        }
                        return sw.ToString();
                    }
                }
            }

        }
        /// <summary>
        /// Any JSON token counts as valid, including arrays and bare values such as 5. Any parse
        /// exception gives false.
        /// </summary>
        public bool ValidateJSON(string s)
        {
            try
            {
                JToken.Parse(s);
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// 204, 400, 403 and 404 share one prompt, and 401, 405, 500 and 503 have their own. Any
        /// other code, e.g. 502, gets the default "not responding" text.
        /// </summary>
        public string ErrorCodeParse(int errorCode)
        {
            string errorCodePrompt = "";
            switch (errorCode)
            {
                case 204:
                    errorCodePrompt = "Please provide a valid input.";
                    break;
                case 400:
                    errorCodePrompt = "Please provide a valid input.";
                    break;
                case 401:
                    errorCodePrompt = "User is not authorized. Please provide a valid input.";
                    break;
                case 403:
                    errorCodePrompt = "Please provide a valid input.";
                    break;
                case 404:
                    errorCodePrompt = "Please provide a valid input.";
                    break;
                case 405:
                    errorCodePrompt = "Given request type is not allowed. Please provide a valid input.";
                    break;
                case 500:
                    errorCodePrompt = "Cloud component is not responding for this request. Please provide a valid input.";
                    break;
                case 503:
                    errorCodePrompt = "Cloud component is unavailable.";
                    break;
                default:
                    errorCodePrompt = "Cloud component is not responding to this request. Please provide a valid input.";
                    break;
            }
            return errorCodePrompt;
        }

        /// <summary>
        /// Get the LogIn Users Detail
        /// </summary>
        /// <param name="endPointString"></param>
        /// <param name="authenticationString"></param>
        /// <returns></returns>
        public string GetUsersDetail(string endPointString, string authenticationString)
        {
            // This runs before the ping and outside the try, so a value without the closing tag
            // throws to the caller.
            string authToken = authenticationString.Substring(21, authenticationString.IndexOf("</AuthenticationToken>") - 21);
            string userListJSON = "";
            // A failed ping returns "" without any request.
            if (pingCloud(endPointString) == IPStatus.Success)
            {
                Rest rest = new Rest();
                try
                {
                    // Any string unlocks the component for the 1st 30-days.
                    var glob = new Global();
                    var success = glob.UnlockBundle("YOUR_CHILKAT_UNLOCK_CODE");
                    if (success)
                    {
                        var bTls = true;
                        var port = 443;
                        var bAutoReconnect = true;
                        // Connects to endPointString exactly as passed, with no tag stripping.
                        success = rest.Connect(endPointString, port, bTls, bAutoReconnect);
                        if (success)
                        {
                            JsonObject req = new JsonObject();
                            // Explicitly add the Authorization header with an Bearer token.
                            rest.AddHeader("Content-Type", "application/json");
                            rest.AddHeader("Authorization", "Bearer " + authToken);
                            // Sends a POST whose body is the emitted empty JsonObject.
                            var responseJson = rest.FullRequestString("POST", @"/2/team/members/list", req.Emit());
                            var responseStatusCode = rest.ResponseStatusCode;
                            // Only status 200 with a non-error body is kept. Unlock, connect and
                            // status failures all leave "".
                            if (responseJson != null && !responseJson.StartsWith("Error") && responseStatusCode == 200)
                            {
                                userListJSON = responseJson;
                            }
                            
                        }
                    }

                }
                catch (Exception exc)
                {
                    // Exceptions also return "", so callers cannot tell failure from an empty
                    // result.
                    return "";
                }
            }
            return userListJSON;
        }

        /// <summary>
        ///  To ping the cloud domain name first
        /// </summary>
        /// <param name="EndPointName"></param>
        public IPStatus pingCloud(string EndPointName)
        {
            try
            {
                Ping ping = new Ping();
                PingOptions po = new PingOptions();
                string host = EndPointName;
                byte[] buffer = new byte[32];
                int timeout = 3000;

                PingReply pr = ping.Send(host, timeout, buffer, po);

                // At most three sends, so a host that keeps timing out costs about 9 seconds. Any
                // other status returns at once.
                if (pr.Status == IPStatus.TimedOut)
                {
                    pr = ping.Send(host, timeout, buffer, po);

                    if (pr.Status == IPStatus.TimedOut)
                    {
                        pr = ping.Send(host, timeout, buffer, po);
                    }
                }
                return pr.Status;
            }
            catch (Exception ex)
            {
                // Any exception, such as an unresolvable host name, is reported as BadDestination.
                return IPStatus.BadDestination;
            }
        }

        /// <summary>
        /// Writes the status string into registry while connector fetching logs
        /// </summary>
        /// <param name="strComponentName"></param>
        /// <param name="strComponentType"></param>
        /// <param name="strNode"></param>
        /// <param name="strKeyName"></param>
        /// <param name="strKeyValue"></param>
        /// <returns></returns>
        public bool WriteStatusintoRegistry(string strComponentName, string strComponentType, string strNode, string strKeyName, string strKeyValue)
        {
            if (Environment.Is64BitOperatingSystem)
            {
                // On a 64-bit OS the chain starts under SOFTWARE\Wow6432Node. OpenSubKey returns
                // null for a missing key, which would throw on the next call.
                var subkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node", true);
                // CreateSubKey opens an existing key, so repeated calls reuse the same keys. The
                // fixed suite name is nested inside itself, giving
                // name\name\ActLogs\component\type\node.
                subkey.CreateSubKey("SysazoAuditor Suite");
                subkey = subkey.OpenSubKey("SysazoAuditor Suite", true);
                subkey.CreateSubKey(@"SysazoAuditor Suite");
                subkey = subkey.OpenSubKey(@"SysazoAuditor Suite", true);
                subkey.CreateSubKey(@"ActLogs");
                subkey = subkey.OpenSubKey(@"ActLogs", true);
                subkey.CreateSubKey(strComponentName);
                subkey = subkey.OpenSubKey(strComponentName, true);
                subkey.CreateSubKey(strComponentType);
                subkey = subkey.OpenSubKey(strComponentType, true);
                subkey.CreateSubKey(strNode);
                subkey = subkey.OpenSubKey(strNode, true);
                // Stores the value as a string, replacing any earlier value under the same name.
                subkey.SetValue(strKeyName, strKeyValue);
            }
            else
            {
                // On a 32-bit OS the same chain is built under Software.
                var subkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software", true);
                subkey.CreateSubKey("SysazoAuditor Suite");
                subkey = subkey.OpenSubKey("SysazoAuditor Suite", true);
                subkey.CreateSubKey(@"SysazoAuditor Suite");
                subkey = subkey.OpenSubKey(@"SysazoAuditor Suite", true);
                subkey.CreateSubKey(@"ActLogs");
                subkey = subkey.OpenSubKey(@"ActLogs", true);
                subkey.CreateSubKey(strComponentName);
                subkey = subkey.OpenSubKey(strComponentName, true);
                subkey.CreateSubKey(strComponentType);
                subkey = subkey.OpenSubKey(strComponentType, true);
                subkey.CreateSubKey(strNode);
                subkey = subkey.OpenSubKey(strNode, true);
                subkey.SetValue(strKeyName, strKeyValue);
            }
            return true;
        }

        /// <summary>
        /// Get the LogInformations in node wise
        /// </summary>
        /// <param name="jsonStr"></param>
        /// <returns></returns>
        public List<string> GetNodeInformation(string jsonStr)
        {
            List<string> nodeList = new List<string>();
            if (strSysLogMessage != "")
            {
                nodeList.Add(strSysLogMessage);
            }
            return nodeList;
        }
    }
}
