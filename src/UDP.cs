/*
 * Listens for UDP text messages on a configured port and turns each one into a JSON record file.
 * StartAudit slices the port, certificate, password and separator out of tag-wrapped property
 * strings, binds a static UdpClient and arms an asynchronous receive chain. UDPReceiver then
 * handles each datagram: it decodes it, reads the current device name and filter words from files
 * in the parent output folder, hands the text to a device-specific or generic parser that fills
 * the node fields, and writes the result as a .txt file renamed to .json inside a tick-named batch
 * folder that is flagged with DeleteFlag.txt. Two replay methods push the lines of a saved data
 * file through the same parse-and-write steps and then delete that file. The batch folder path,
 * the file counter and the node fields are shared by all of these paths, so a record's values live
 * only from its parse to its write. The rest declares Windows network and security API imports.
 */
using ConnectorInterfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using Newtonsoft.Json;
using System.Data;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using Newtonsoft.Json.Linq;
namespace Clouds
{
    public partial class UDP : ConnectorInterfaces.IConnector
    {
       
        public const int nLimitRecords = 1000;
        /// <summary>
        /// Batch size for output files. m_iJSONFileCount is reset to 0 whenever it is a multiple of
        /// this value, and the batch folder is flagged when the count reaches this value minus one,
        /// which is 999.
        /// </summary>
        public const int nLimitFiles = 1000;
        /// <summary>
        /// Win32 access rights and result codes, written as the platform's header values. NO_ERROR
        /// and NERR_Success are both 0, the success result of the mpr.dll and Netapi32.dll calls
        /// declared below.
        /// </summary>
        private const int READ_CONTROL = 0x00020000;
        private const int TOKEN_QUERY = 8;
        private const int ERROR_MORE_DATA = 0x00EA;
        private const int NERR_TRUE = 1;
        private const int RPC_S_SERVER_UNAVAILABLE = 1722;
        private const int ERROR_ACCESS_DENIED = 5;
        private const int ERROR_INVALID_LEVEL = 124;
        private const int NERR_Success = 0;
        private const int RESOURCETYPE_ANY = 0;
        private const int CONNECT_INTERACTIVE = 0x00000008;
        private const int CONNECT_PROMPT = 0x00000010;
        internal const int CONNECT_PROFILE_UPDATE = 0x1;
        private const int CONNECT_UPDATE_PROFILE = 0x00000001;
        private const int NO_ERROR = 0;
        private const int ERROR_NOT_CONNECTED = 2250;
        private bool m_bContinueAudit;
        /// <summary>
        /// Running record number used in every output file name. The socket callback and both
        /// replay methods each increment it after a write, and each wraps it back to 0 before a
        /// write.
        /// </summary>
        int m_iJSONFileCount = 0;
        /// <summary>
        /// Current batch folder, OutFolderPath plus DateTime.Now.Ticks. It stays "" until
        /// StartAudit binds the port, which is why every flagging step tests for "" first. The
        /// folder itself is created only on the first write into it.
        /// </summary>
        string m_TempFolderPath = "";
        /// <summary>
        /// Start time in UTC "yyyy-MM-ddTHH:mm:ssZ" form, taken from the timestamp file when its
        /// text parses, otherwise from the current time.
        /// </summary>
        string strstartTime = "";
        string lAuthenticationString;
        string lEndPointName;
        string lLogPath;
        string lRequestType;
        /// <summary>
        /// Passed as the second argument to every WriteStatusintoRegistry call in this class.
        /// </summary>
        string CloudComponentName = "Universal";
        
        /// <summary>
        /// Carries the port number inside a tag pair. StartAudit slices it by fixed offset and does
        /// not parse it as XML.
        /// </summary>
        public string AuthenticationString { get; set; }
        public string ComponentName { get; set; }
        public string ErrorString { get; set; }
        public string RefreshToken { get; set; }

        public event Action<string> StopNotification;
        /// <summary>
        /// StartAudit copies this into MessageType, so it picks the parsing mode and not a network
        /// endpoint.
        /// </summary>
        public string EndPointName { get; set; }
        /// <summary>
        /// LogPath, RequestType and HeaderName are reused as carriers for the tag-wrapped
        /// certificate path, password and separator. StartAudit slices them in that order.
        /// </summary>
        public string LogPath { get; set; }
        public string RequestType { get; set; }
        public string HeaderName { get; set; }
        public string HeaderKeyValue { get; set; }
        public string ParameterName { get; set; }
        public string ParameterKeyValue { get; set; }
        /// <summary>
        /// Only "With Column" and "Without Column" lead to a parse. Any other value makes every
        /// datagram produce no record, but the receive chain keeps running.
        /// </summary>
        string MessageType;
        /// <summary>
        /// These four are set only by the tag slicing in StartAudit. The receive callback converts
        /// PortNumber again for each datagram.
        /// </summary>
        string PortNumber;
        string CertificatePath;
        string CertificatePassword;
        string Seperator;
        List<string> ObjNames = new List<string>();
        UdpClient receivingUdpClient;
        private string receivedMessage;
        string SyslogFolderPath;
        string ItemInWho;
        string ItemInWhen;
        string ItemInWhat;
        string ItemInWhere;
        string ItemInFrom;
        string ItemInOperation;
        string ItemInObjectName;
        string ItemInObjectType;
        /// <summary>
        /// Node fields hold the column values of the message parsed last. Every caller hands them
        /// as a set to WriteColumnNameWithValues right after its parse step.
        /// </summary>
        string nodeWho;
        string nodeWhen;
        string nodeWhat;
        string nodeWhere;
        string nodeFrom;
        string nodeOperation;
        string nodeObjectName;
        string nodeObjectType;
        string nodeSeverity;
        /// <summary>
        /// Static, so every instance of the class shares one client field. Each StartAudit
        /// overwrites it, while each receive callback works only with the client it was given as
        /// state.
        /// </summary>
        static UdpClient udp;
        /// <summary>
        /// outFolderPath with its last 7 characters cut off. DeviceName.dat, LogFilter.dat and the
        /// replay data files are looked up here.
        /// </summary>
        string OutPutFolderPath;
        /// <summary>
        /// Root under which the tick-named batch folders are made.
        /// </summary>
        string OutFolderPath;
        List<string> AllColumnListItems = new List<string>();
        string year;
        /// <summary>
        /// Prepares the settings and starts listening. It returns true once the first receive is
        /// armed, and false with ErrorString set on any caught failure. outFolderPath must have at
        /// least 7 characters: the Substring on the next line runs outside the try, so a shorter
        /// path throws straight to the caller. StopNotification is raised on every return path,
        /// including the successful one.
        /// </summary>
        public bool StartAudit(string outFolderPath)
        {
            ErrorString = "Error: Unknown";
            string connectorTimeStampText = outFolderPath.Substring(0, outFolderPath.Length - 7);
            connectorTimeStampText += "ConnectorTimeStamp.txt";
            OutFolderPath = outFolderPath;
            SyslogFolderPath = outFolderPath.Substring(0, outFolderPath.Length - 7) + "\\Syslog Audit";
            OutPutFolderPath = outFolderPath.Substring(0, outFolderPath.Length - 7);
                // EndPointName is reused as the message-type selector that UDPReceiver and the
                // replay methods test.
                MessageType = EndPointName;
            try
            {

                
                bool IsExists = false;
                // If the file exists but its text does not parse as a date, strstartTime keeps the
                // raw text. The else branch is skipped because the first branch was already taken.
                if (File.Exists(connectorTimeStampText))
                {

                    strstartTime = File.ReadAllText(connectorTimeStampText);
                    strstartTime.Trim();
                    DateTime dt;
                    if (DateTime.TryParse(strstartTime, out dt))
                    {
                        // A parsed local time is turned into UTC and given the Z suffix, so both
                        // branches produce the same text format.
                        strstartTime = dt.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ");
                        IsExists = true;
                    }


                }
                else if (!File.Exists(connectorTimeStampText) || !IsExists)
                {
                    // With no timestamp file, the current UTC time becomes the start time and is
                    // saved to the file.
                    strstartTime = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ");
                    File.WriteAllText(connectorTimeStampText, strstartTime);

                }

                // An empty AuthenticationString is reported here, before the tags are sliced.
                if (AuthenticationString == "")
                {
                    ErrorString = "Error: Got Null Port Number";
                    string Date_Time_For_LastSelfAudit = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                    string Statusofaudit = "Data Collection failed on : " + Date_Time_For_LastSelfAudit + ".\n Reason : Null Port Number Encountered in Connector Section";
                    // Records the failure text under the component's AG_COMM entry. After each
                    // written record, the same call is made with a success text.
                    WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, Statusofaudit);
                    // Puts a DeleteFlag.txt marker in the current batch folder if the folder
                    // exists and has no marker yet. The same check-and-append appears on every
                    // exit path, so a started batch is always marked finished before notification.
                    if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                    {
                        string tempDeleteFlagPath = m_TempFolderPath + "\\DeleteFlag.txt";
                        if (!File.Exists(tempDeleteFlagPath))
                        {
                            File.AppendAllText(tempDeleteFlagPath, "Delete");
                        }
                    }
                    // StopNotification is invoked without a null check, so a subscriber must be
                    // attached before StartAudit; otherwise this line throws.
                    StopNotification(ComponentName);
                    return false;
                }
                // AuthenticationString is expected to start with a 12-character opening tag and
                // contain "</PortNumber>"; the text between them is the port. If the closing tag
                // is missing, IndexOf returns -1, the length turns negative and Substring throws
                // to the catch below.
                PortNumber = AuthenticationString.Substring(12, AuthenticationString.IndexOf("</PortNumber>") - 12);
                // Same slicing as the port: 17, 10 and 11 are the lengths of "<CertificatePath>",
                // "<Password>" and "<Seperator>". A missing closing tag or a null property throws
                // to the outer catch, which sets ErrorString and returns false.
                CertificatePath = LogPath.Substring(17, LogPath.IndexOf("</CertificatePath>") - 17);
                CertificatePassword = RequestType.Substring(10, RequestType.IndexOf("</Password>") - 10);
                Seperator = HeaderName.Substring(11, HeaderName.IndexOf("</Seperator>") - 11);

                GetAllColumnList();
                DateTime date = DateTime.Now;
                year = date.Year.ToString();
                try
                {
                    // The loop runs once: it binds a UdpClient to the port, starts the receive
                    // chain, and breaks; the chain carries on asynchronously. A bind that fails
                    // throws a SocketException, which goes on to the outer catch.
                    while (true)
                    {
                        ErrorString = "Error: Unknown";
                        // A non-numeric port throws FormatException. A number outside 0 to 65535
                        // makes the UdpClient constructor throw. Both reach the outer catch.
                        int iPortNumber = Convert.ToInt32(PortNumber);
                        var isUsed = IPGlobalProperties.GetIPGlobalProperties()
                       .GetActiveUdpListeners()
                       .Any(p => p.Port == iPortNumber);
                        // Binds to every local address on that port. If another socket already
                        // holds the port, a SocketException follows.
                        udp = new UdpClient(iPortNumber);
                        // Names the first batch folder by the current ticks. UDPReceiver creates
                        // it only when it has a record to write.
                        m_TempFolderPath = OutFolderPath + "\\" + DateTime.Now.Ticks;
                        // Starts the asynchronous receive chain; UDPReceiver re-arms it after
                        // handling each datagram. The client rides along as the state.
                        udp.BeginReceive(new AsyncCallback(UDPReceiver), udp);
                        break;
                    }
                }
                catch (Exception)
                {
                    throw;
                }
                GC.Collect();
            }
            catch (Exception ex)
            {
                // Keeps the full exception text, stack trace included, for the caller to read.
                ErrorString = ex.ToString();
                if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                {
                    string tempDeleteFlagPath = m_TempFolderPath + "\\DeleteFlag.txt";
                    if (!File.Exists(tempDeleteFlagPath))
                    {
                        File.AppendAllText(tempDeleteFlagPath, "Delete");
                    }
                }
                StopNotification(ComponentName);
                return false;
            }
            // On success the timestamp file is removed, so the next StartAudit finds no file and
            // writes a fresh start time.
            File.Delete(connectorTimeStampText);
            if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
            {
                string tempDeleteFlagPath = m_TempFolderPath + "\\DeleteFlag.txt";
                if (!File.Exists(tempDeleteFlagPath))
                {
                    File.AppendAllText(tempDeleteFlagPath, "Delete");
                }
            }
            StopNotification(ComponentName);
            return true;  // Success!
        }

        /// <summary>
        /// Completion callback for one datagram. It runs on a thread-pool thread once BeginReceive
        /// finishes. It decodes the datagram, picks a parser by device name and message type,
        /// writes at most one record, and then arms the next receive on the same client. A failure
        /// before the write drops only this datagram, unless the client has been disposed.
        /// </summary>
        private void UDPReceiver(IAsyncResult res)
        {
            string strPlainText = "";
            string custToSplunkMessage = "";
            string strDeviceName = "";
            // The client this receive belongs to: after StopAudit and a new StartAudit the static
            // field holds the new client, which this callback must neither end nor close.
            UdpClient udp = (UdpClient)res.AsyncState;
            try
            {
                // The starting address is only a placeholder. EndReceive replaces it with the
                // sender's address and port.
                IPEndPoint RemoteIpEndPoint = new IPEndPoint(IPAddress.Any, Convert.ToInt32(PortNumber));
                byte[] received = udp.EndReceive(res, ref RemoteIpEndPoint);
                strPlainText = "";
                strDeviceName = "";
                // ASCII decoding turns each byte above 0x7F into '?', so non-ASCII text reaches
                // the parsers altered.
                strPlainText = Encoding.ASCII.GetString(received);
                // Runs for every datagram before any parser, so column selection is read fresh
                // each time.
                GetSelectedColumnValues();
                string DevicePath = OutPutFolderPath + "\\DeviceName.dat";
                string tempPath = OutPutFolderPath + "\\DeviceName_temp_2.txt";
                // Device and filter files are read through a fresh copy, so a writer holding the
                // originals does not block the read. If DeviceName.dat is missing, Copy throws and
                // the catch below drops this datagram.
                File.Copy(DevicePath, tempPath, true);
                if (File.Exists(tempPath))
                {
                    var lines = File.ReadAllLines(tempPath);
                    // Only the first line of DeviceName.dat is used. An empty file makes lines[0]
                    // throw, and the catch drops the datagram.
                    strDeviceName = lines[0];
                    // Removes NUL characters, which would otherwise stop the exact name
                    // comparisons below from matching.
                    strDeviceName = strDeviceName.Replace("\0", "");
                }
                if (File.Exists(tempPath))
                {
                    File.Delete(tempPath);
                }


                // Starts as ten null slots. It is replaced by the filter file's lines only for the
                // five device names tested next, and those are also the only branches that call
                // containsWords.
                string[] filterWords = new string[10];
                if (strDeviceName == "Sophos XG" || strDeviceName == "Dell Sonicwall" || strDeviceName == "QNAP Turbo NAS" || strDeviceName == "Cohesity" || strDeviceName == "Endpoint Protector")
                {
                    string path = OutPutFolderPath + "\\LogFilter.dat";
                    string tempPath1 = OutPutFolderPath + "\\LogFilter_temp.txt";
                    // If LogFilter.dat is missing, Copy throws and the datagram is dropped through
                    // the catch below.
                    File.Copy(path, tempPath1, true);
                    if (File.Exists(tempPath1))
                    {
                        var lines = File.ReadAllLines(tempPath1);
                        // The array is sized to the file's line count, so an empty filter file
                        // gives a zero-length word list.
                        Array.Resize(ref filterWords, lines.Length);
                        for (int i = 0; i < lines.Length; i++)
                        {
                            var line = lines[i];
                            line = line.Trim();
                            line = line.Replace("\0", "");
                            filterWords[i] = line;
                        }
                    }
                    if (File.Exists(tempPath1))
                    {
                        File.Delete(tempPath1);
                    }
                }
                // Each known device name has its own parser, and every other name falls to the
                // generic ParseJsonOutPutMessage. Each parser gets the same raw text in both
                // arguments and leaves its results in the node fields.
                if (MessageType == "With Column")
                {
                    if (strDeviceName == "FortiNet")
                    {
                        custToSplunkMessage = "";
                        // For this device name, only datagrams that carry the event type marker
                        // and are not the performance-statistics message are parsed. Everything
                        // else leaves the message empty, so no record is written.
                        if (strPlainText.Contains(" type=\"event\" ") && !strPlainText.Contains("msg=\"Performance statistics:"))
                        {
                            ParseJsonOutPutMessageForFortiNetDevice(strPlainText, strPlainText);
                            custToSplunkMessage = strPlainText;
                        }
                        else
                        {
                            custToSplunkMessage = "";
                        }
                    }
                    else if (strDeviceName == "Sophos XG")
                    {
                        custToSplunkMessage = "";
                        if (strPlainText != "")
                        {
                            // A match against any filter word drops the datagram. Only text with
                            // no match is parsed.
                            if (!containsWords(strPlainText, filterWords))
                            {
                                // Unfiltered text is still written only when it names one of these
                                // three device_name values. Otherwise the message stays empty.
                                if (strPlainText.Contains("device_name=\"XG210\"") || strPlainText.Contains("device_name=\"XG430\"") || strPlainText.Contains("device_name=\"XG230\""))
                                {
                                    ParseJsonOutPutMessageForSophosXGDevice(strPlainText, strPlainText);
                                    custToSplunkMessage = strPlainText;
                                }
                            }
                            else
                            {
                                custToSplunkMessage = "";
                            }
                        }
                    }
                    else if (strDeviceName == "Dell Sonicwall")
                    {
                        custToSplunkMessage = "";
                        if (strPlainText != "")
                        {
                            if (!containsWords(strPlainText, filterWords))
                            {
                                ParseJsonOutPutMessageForSonicwallDevice(strPlainText, strPlainText);
                                custToSplunkMessage = strPlainText;
                            }
                            else
                            {
                                custToSplunkMessage = "";
                            }
                        }
                    }
                    else if (strDeviceName == "QNAP Turbo NAS")
                    {
                        custToSplunkMessage = "";
                        if (strPlainText != "")
                        {
                            if (!containsWords(strPlainText, filterWords))
                            {
                                ParseJsonOutPutMessageForQNAPTurboNASDevice(strPlainText, strPlainText);
                                custToSplunkMessage = strPlainText;
                            }
                            else
                            {
                                custToSplunkMessage = "";
                            }
                        }
                    }
                    else if (strDeviceName == "Cohesity")
                    {
                        custToSplunkMessage = "";
                        if (strPlainText != "")
                        {
                            if (!containsWords(strPlainText, filterWords))
                            {
                                ParseJsonOutPutMessageForCohesityDevice(strPlainText, strPlainText);
                                custToSplunkMessage = strPlainText;
                            }
                            else
                            {
                                custToSplunkMessage = "";
                            }
                        }
                    }
                    else if (strDeviceName == "Endpoint Protector")
                    {
                        custToSplunkMessage = "";
                        if (strPlainText != "")
                        {
                            if (!containsWords(strPlainText, filterWords))
                            {
                                ParseJsonOutPutMessageForEndpointProtectorDevice(strPlainText, strPlainText);
                                custToSplunkMessage = strPlainText;
                            }
                            else
                            {
                                custToSplunkMessage = "";
                            }
                        }
                    }
                    else
                    {
                        // Fallback for any device name not listed above, with no filtering
                        // applied.
                        custToSplunkMessage = "";
                        ParseJsonOutPutMessage(strPlainText, strPlainText);
                        custToSplunkMessage = strPlainText;
                    }

                    
                }
                if (MessageType == "Without Column")
                {
                    custToSplunkMessage = "";
                    // In this mode the first parse builds the message text. An empty result means
                    // no record. A non-empty result is parsed again together with the raw text to
                    // fill the node fields.
                    custToSplunkMessage = ParseJsonOutputMessageWithColumnName(strPlainText);
                    if (custToSplunkMessage != "")
                    {
                        ParseJsonOutPutMessage(custToSplunkMessage, strPlainText);
                    }
                }


            }
            catch (Exception ex)
            {
                if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                {
                    string tempDeleteFlagPath = m_TempFolderPath + "\\DeleteFlag.txt";
                    if (!File.Exists(tempDeleteFlagPath))
                    {
                        File.AppendAllText(tempDeleteFlagPath, "Delete");
                    }
                }
                // The batch is flagged and subscribers are notified. Only a closed client
                // (StopAudit) ends the receive chain here; any other failure drops this datagram
                // and the receive is armed again below.
                StopNotification(ComponentName);
                if (ex is ObjectDisposedException && udp != null)
                {
                    udp.Close();
                    return;
                }
            }
            try
            {
                // The message variable is non-empty only when a parser accepted the datagram.
                // Everything else skips straight to flagging and re-arming.
                if (custToSplunkMessage != "")
                {
                    // nodeWho to nodeSeverity are instance fields set as a side effect of the parse calls
                    // above, so this must run after them and before the next datagram.
                    string messages = WriteColumnNameWithValues(nodeWho, nodeWhen, nodeWhat, nodeWhere, nodeFrom, nodeOperation, nodeObjectName, nodeObjectType, nodeSeverity);

                    if (!Directory.Exists(m_TempFolderPath))
                    {
                        Directory.CreateDirectory(m_TempFolderPath);
                    }
                    // Keeps the file number in the range 0 to 999. After the thousandth write the
                    // count is 1000, and it is reset to 0 here before the next name is built.
                    if (m_iJSONFileCount % nLimitFiles == 0)
                    {
                        m_iJSONFileCount = 0;
                    }

                    if (!string.IsNullOrEmpty(strPlainText))
                    {

                        Chilkat.JsonObject json = new Chilkat.JsonObject();
                        json.Load(messages);
                        json.EmitCompact = false;
                        string txtFile = "";
                        // Ticks are read separately for the .txt and .json names, so the two may
                        // differ. The .txt file is moved to whatever .json name was computed.
                        txtFile = m_TempFolderPath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".txt";
                        string jsonfileName = m_TempFolderPath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".json";
                        try
                        {
                            // The record is written under a .txt name first and only then renamed
                            // to .json, so a .json file appears with its full content at once.
                            File.AppendAllText(txtFile, messages);
                        }
                        catch (Exception)
                        {
                            // If the write fails, for example because the folder was taken away
                            // after being flagged, a new tick-named batch folder is started and
                            // the write is retried once. A second failure goes to the outer catch,
                            // which loses this event and receives on.
                            m_TempFolderPath = OutFolderPath + "\\" + DateTime.Now.Ticks;
                            if (!Directory.Exists(m_TempFolderPath))
                            {
                                Directory.CreateDirectory(m_TempFolderPath);
                            }
                            if (m_iJSONFileCount % nLimitFiles == 0)
                            {
                                m_iJSONFileCount = 0;
                            }
                            txtFile = m_TempFolderPath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".txt";
                            jsonfileName = m_TempFolderPath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".json";
                            File.AppendAllText(txtFile, messages);
                        }

                        try
                        {
                            // If a file with the .json name already exists, the move is skipped
                            // and the record stays behind as .txt.
                            if (!File.Exists(jsonfileName))
                            {
                                File.Move(txtFile, jsonfileName);
                            }
                        }
                        catch (Exception ex)
                        {

                            // Closing the client here makes the BeginReceive below throw
                            // ObjectDisposedException. The retry in the final catch then fails as
                            // well, so a failed rename ends the receive chain.
                            if (udp != null)
                            {
                                udp.Close();
                            }
                        }

                        // Counted only after a record has been written. A dropped or filtered
                        // datagram leaves the number unchanged.
                        m_iJSONFileCount++;
                        // At 999 files the batch folder is flagged for deletion and pickup.
                        if (m_iJSONFileCount == (nLimitFiles - 1))
                        {
                            string tempDeleteFlagPath = m_TempFolderPath + "\\DeleteFlag.txt";
                            File.AppendAllText(tempDeleteFlagPath, "Delete");
                        }

                        // Two status entries use the same local time: AG_COMM gets a readable
                        // success text and DP_DB gets the bare time.
                        string Date_Time_For_LastSelfAudit = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                        string Statusofaudit = "Data Collection Successful on : " + Date_Time_For_LastSelfAudit;
                        WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, Statusofaudit);
                        WriteStatusintoRegistry(ComponentName, CloudComponentName, "DP_DB", "DP_DB", Date_Time_For_LastSelfAudit);
                    }

                }

                // Because the flag is written after every datagram, each batch folder is closed
                // after its record, and the next record opens a new tick-named folder.
                if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                {
                    string tempDeleteFlagPath = m_TempFolderPath + "\\DeleteFlag.txt";
                    if (!File.Exists(tempDeleteFlagPath))
                    {
                        File.AppendAllText(tempDeleteFlagPath, "Delete");
                    }
                    // The next record gets a fresh folder name based on the current ticks. If the
                    // folder does not exist, the name is kept and reused.
                    m_TempFolderPath = OutFolderPath + "\\" + DateTime.Now.Ticks;
                }
                // Re-arming on the client this callback received keeps one outstanding receive per
                // client.
                udp.BeginReceive(new AsyncCallback(UDPReceiver), udp);
            }
            catch (Exception ex)
            {
                // A failed write loses only this event: the receive is armed again, and only a
                // closed client (StopAudit) ends the chain.
                try
                {
                    // The first BeginReceive in the try may be the call that failed. If this retry
                    // also throws, the client is closed and no further receive is armed.
                    udp.BeginReceive(new AsyncCallback(UDPReceiver), udp);
                }
                catch (Exception)
                {
                    if (udp != null)
                    {
                        udp.Close();
                    }
                }
            }
        }
        /// <summary>
        /// Replays a saved message file for one device name synchronously, without touching the
        /// socket. Each non-filtered line is parsed and written as its own record in its own batch
        /// folder, and the data file is deleted afterwards. Nothing happens unless MessageType is
        /// "With Column" and DeviceName matches exactly. Any failure outside the per-line handling
        /// flags the batch and raises StopNotification.
        /// </summary>
        private void UDPReceiverForSonicwall(string DeviceName)
        {
            string custToSplunkMessage = "";
            try
            {

                GetSelectedColumnValues();


                if (MessageType == "With Column")
                {
                    custToSplunkMessage = "";
                    string[] filterWords = new string[10];
                    if (DeviceName == "Dell Sonicwall")
                    {
                        string path = OutPutFolderPath + "\\LogFilter.dat";
                        string tempPath = OutPutFolderPath + "\\LogFilter_temp.txt";
                        // If the filter file is missing, Copy throws to the outer catch, and the
                        // data file is left in place.
                        File.Copy(path, tempPath, true);
                        if (File.Exists(tempPath))
                        {
                            var lines = File.ReadAllLines(tempPath);
                            Array.Resize(ref filterWords, lines.Length);
                            for (int i = 0; i < lines.Length; i++)
                            {
                                var line = lines[i];
                                line = line.Trim();
                                line = line.Replace("\0", "");
                                filterWords[i] = line;
                            }
                        }
                        if (File.Exists(tempPath))
                        {
                            File.Delete(tempPath);
                        }
                        // Every line of this file in the parent output folder is one candidate
                        // message.
                        string DataFilePath = OutPutFolderPath + "Dell Sonic Wall.txt";
                        if (File.Exists(DataFilePath))
                        {
                            var remainingLines = File.ReadAllLines(DataFilePath);
                            foreach (var item in remainingLines)
                            {
                                var msg = item;
                                // Removes NUL characters from each line before it is filtered and
                                // parsed.
                                if (msg.Contains("\0"))
                                {
                                    msg = msg.Replace("\0", "");
                                }
                                if (!containsWords(msg, filterWords))
                                {
                                    ParseJsonOutPutMessageForSonicwallDevice(msg, msg);
                                    custToSplunkMessage = msg;
                                }
                                else
                                {
                                    custToSplunkMessage = "";
                                }
                                // Errors while writing one line's record are swallowed here, so
                                // the loop goes on with the next line.
                                try
                                {
                                    if (custToSplunkMessage != "")
                                    {
                                        // Follows the same write, rename, count and status steps
                                        // as the socket path. The difference is that a failed
                                        // rename below is ignored and no socket is touched.
                                        string messages = WriteColumnNameWithValues(nodeWho, nodeWhen, nodeWhat, nodeWhere, nodeFrom, nodeOperation, nodeObjectName, nodeObjectType, nodeSeverity);

                                        if (!Directory.Exists(m_TempFolderPath))
                                        {
                                            Directory.CreateDirectory(m_TempFolderPath);
                                        }
                                        if (m_iJSONFileCount % nLimitFiles == 0)
                                        {
                                            m_iJSONFileCount = 0;
                                        }

                                        if (!string.IsNullOrEmpty(msg))
                                        {

                                            Chilkat.JsonObject json = new Chilkat.JsonObject();
                                            json.Load(messages);
                                            json.EmitCompact = false;
                                            string txtFile = "";

                                            txtFile = m_TempFolderPath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".txt";
                                            string jsonfileName = m_TempFolderPath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".json";

                                            try
                                            {
                                                File.AppendAllText(txtFile, messages);
                                            }
                                            catch (Exception)
                                            {
                                                m_TempFolderPath = OutFolderPath + "\\" + DateTime.Now.Ticks;
                                                if (!Directory.Exists(m_TempFolderPath))
                                                {
                                                    Directory.CreateDirectory(m_TempFolderPath);
                                                }
                                                if (m_iJSONFileCount % nLimitFiles == 0)
                                                {
                                                    m_iJSONFileCount = 0;
                                                }

                                                txtFile = m_TempFolderPath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".txt";
                                                jsonfileName = m_TempFolderPath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".json";
                                                File.AppendAllText(txtFile, messages);
                                            }

                                            try
                                            {
                                                if (!File.Exists(jsonfileName))
                                                {
                                                    File.Move(txtFile, jsonfileName);
                                                }
                                            }
                                            catch (Exception ex)
                                            {

                                            }
                                            m_iJSONFileCount++;
                                            if (m_iJSONFileCount == (nLimitFiles - 1))
                                            {
                                                string tempDeleteFlagPath = m_TempFolderPath + "\\DeleteFlag.txt";
                                                File.AppendAllText(tempDeleteFlagPath, "Delete");
                                            }

                                            string Date_Time_For_LastSelfAudit = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                                            string Statusofaudit = "Data Collection Successful on : " + Date_Time_For_LastSelfAudit;
                                            WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, Statusofaudit);
                                            WriteStatusintoRegistry(ComponentName, CloudComponentName, "DP_DB", "DP_DB", Date_Time_For_LastSelfAudit);
                                        }

                                    }

                                    // Flags the batch folder after every line and switches to a
                                    // new tick-named folder, so each replayed line ends up in a
                                    // separate batch.
                                    if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                                    {
                                        string tempDeleteFlagPath = m_TempFolderPath + "\\DeleteFlag.txt";
                                        if (!File.Exists(tempDeleteFlagPath))
                                        {
                                            File.AppendAllText(tempDeleteFlagPath, "Delete");
                                        }
                                        m_TempFolderPath = OutFolderPath + "\\" + DateTime.Now.Ticks;
                                    }

                                }
                                catch (Exception ex)
                                {


                                }
                            }
                        }
                        // The data file is deleted after the loop even if some lines failed. If
                        // reading it throws, the outer catch runs and the file remains for a later
                        // run.
                        if (File.Exists(DataFilePath))
                        {
                            File.Delete(DataFilePath);
                        }
                    }
                }

            }
            catch (Exception ex)
            {

                if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                {
                    string tempDeleteFlagPath = m_TempFolderPath + "\\DeleteFlag.txt";
                    if (!File.Exists(tempDeleteFlagPath))
                    {
                        File.AppendAllText(tempDeleteFlagPath, "Delete");
                    }
                }
                StopNotification(ComponentName);
            }
        }
        /// <summary>
        /// Replays a saved message file in the same way as the previous method, for a different
        /// device name. It adds a skip for empty lines and the same three device_name checks as the
        /// socket path, and it deletes the data file after the loop.
        /// </summary>
        private void UDPReceiverForSophosXG(string DeviceName)
        {
            string custToSplunkMessage = "";
            try
            {

                GetSelectedColumnValues();


                if (MessageType == "With Column")
                {
                    custToSplunkMessage = "";
                    string[] filterWords = new string[10];
                    if (DeviceName == "Sophos XG")
                    {
                        string path = OutPutFolderPath + "\\LogFilter.dat";
                        string tempPath = OutPutFolderPath + "\\LogFilter_temp.txt";
                        File.Copy(path, tempPath, true);
                        if (File.Exists(tempPath))
                        {
                            var lines = File.ReadAllLines(tempPath);
                            Array.Resize(ref filterWords, lines.Length);
                            for (int i = 0; i < lines.Length; i++)
                            {
                                var line = lines[i];
                                line = line.Trim();
                                line = line.Replace("\0", "");
                                filterWords[i] = line;
                            }
                        }
                        if (File.Exists(tempPath))
                        {
                            File.Delete(tempPath);
                        }
                        // Reads a file with this fixed name from the parent output folder.
                        string DataFilePath = OutPutFolderPath + "Sysazo-2020-05-18_1.txt";
                        if (File.Exists(DataFilePath))
                        {
                            var remainingLines = File.ReadAllLines(DataFilePath);
                            foreach (var item in remainingLines)
                            {
                                var msg = item;
                                if (msg.Contains("\0"))
                                {
                                    msg = msg.Replace("\0", "");
                                }

                                // An empty line leaves the message variable as the previous line
                                // set it. The IsNullOrEmpty(msg) check further down keeps that
                                // earlier record from being written a second time.
                                if (msg != "")
                                {
                                    if (!containsWords(msg, filterWords))
                                    {
                                        // Lines that pass the filter are still dropped unless they
                                        // carry one of these three device_name values.
                                        if (msg.Contains("device_name=\"XG210\"") || msg.Contains("device_name=\"XG430\"") || msg.Contains("device_name=\"XG230\""))
                                        {
                                            ParseJsonOutPutMessageForSophosXGDevice(msg, msg);
                                            custToSplunkMessage = msg;
                                        }
                                        else
                                        {
                                            custToSplunkMessage = "";
                                        }
                                    }
                                    else
                                    {
                                        custToSplunkMessage = "";
                                    }
                                }
                                try
                                {
                                    if (custToSplunkMessage != "")
                                    {
                                        // Uses node fields from this line's parse, so the parse
                                        // must happen first and the write must follow before the
                                        // next line.
                                        string messages = WriteColumnNameWithValues(nodeWho, nodeWhen, nodeWhat, nodeWhere, nodeFrom, nodeOperation, nodeObjectName, nodeObjectType, nodeSeverity);

                                        if (!Directory.Exists(m_TempFolderPath))
                                        {
                                            Directory.CreateDirectory(m_TempFolderPath);
                                        }
                                        if (m_iJSONFileCount % nLimitFiles == 0)
                                        {
                                            m_iJSONFileCount = 0;
                                        }

                                        if (!string.IsNullOrEmpty(msg))
                                        {

                                            Chilkat.JsonObject json = new Chilkat.JsonObject();
                                            json.Load(messages);
                                            json.EmitCompact = false;
                                            string txtFile = "";

                                            txtFile = m_TempFolderPath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".txt";
                                            string jsonfileName = m_TempFolderPath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".json";

                                            try
                                            {
                                                File.AppendAllText(txtFile, messages);
                                            }
                                            catch (Exception)
                                            {
                                                m_TempFolderPath = OutFolderPath + "\\" + DateTime.Now.Ticks;
                                                if (!Directory.Exists(m_TempFolderPath))
                                                {
                                                    Directory.CreateDirectory(m_TempFolderPath);
                                                }
                                                if (m_iJSONFileCount % nLimitFiles == 0)
                                                {
                                                    m_iJSONFileCount = 0;
                                                }

                                                txtFile = m_TempFolderPath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".txt";
                                                jsonfileName = m_TempFolderPath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".json";
                                                File.AppendAllText(txtFile, messages);
                                            }

                                            try
                                            {
                                                if (!File.Exists(jsonfileName))
                                                {
                                                    File.Move(txtFile, jsonfileName);
                                                }
                                            }
                                            catch (Exception ex)
                                            {

                                            }
                                            m_iJSONFileCount++;
                                            if (m_iJSONFileCount == (nLimitFiles - 1))
                                            {
                                                string tempDeleteFlagPath = m_TempFolderPath + "\\DeleteFlag.txt";
                                                File.AppendAllText(tempDeleteFlagPath, "Delete");
                                            }

                                            string Date_Time_For_LastSelfAudit = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                                            string Statusofaudit = "Data Collection Successful on : " + Date_Time_For_LastSelfAudit;
                                            WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, Statusofaudit);
                                            WriteStatusintoRegistry(ComponentName, CloudComponentName, "DP_DB", "DP_DB", Date_Time_For_LastSelfAudit);
                                        }

                                    }

                                    // As in the other replay method, every processed line closes
                                    // its batch folder and starts a new tick-named one.
                                    if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                                    {
                                        string tempDeleteFlagPath = m_TempFolderPath + "\\DeleteFlag.txt";
                                        if (!File.Exists(tempDeleteFlagPath))
                                        {
                                            File.AppendAllText(tempDeleteFlagPath, "Delete");
                                        }
                                        m_TempFolderPath = OutFolderPath + "\\" + DateTime.Now.Ticks;
                                    }

                                }
                                catch (Exception ex)
                                {


                                }
                            }
                        }
                        if (File.Exists(DataFilePath))
                        {
                            File.Delete(DataFilePath);
                        }
                    }
                }

            }
            catch (Exception ex)
            {

                if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                {
                    string tempDeleteFlagPath = m_TempFolderPath + "\\DeleteFlag.txt";
                    if (!File.Exists(tempDeleteFlagPath))
                    {
                        File.AppendAllText(tempDeleteFlagPath, "Delete");
                    }
                }
                StopNotification(ComponentName);
            }
        }
        /// <summary>
        /// Netapi32 calls return system-allocated buffers through out IntPtr, and each such buffer
        /// must be released with NetApiBufferFree.
        /// </summary>
        [DllImport("Netapi32.dll")]
        static extern uint NetQueryDisplayInformation(
        [MarshalAs(UnmanagedType.LPWStr)]string serverName,
        uint Level,
        uint ResumeHandle,
        uint EntriesRequested,
        uint prefMaxLength,
        out uint entriesRead,
        out IntPtr Buffer);
        /// <summary>
        /// Returns NERR_Success (0) on success. Any other value is a network-management error code,
        /// and BufPtr is then not a buffer to read.
        /// </summary>
        [DllImport("Netapi32.dll")]
        static extern int NetUserGetInfo(
        [MarshalAs(UnmanagedType.LPWStr)]string ServerName,
        [MarshalAs(UnmanagedType.LPWStr)]string UserName,
        int level,
        out IntPtr BufPtr);
        /// <summary>
        /// Converts the binary SID at Sid into string form. It returns false on failure, and
        /// because SetLastError is set the error can be read with Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool ConvertSidToStringSid(
        IntPtr Sid,
        [In, Out, MarshalAs(UnmanagedType.LPTStr)] ref string pStringSid);
        [DllImport("Netapi32.dll", SetLastError = true)]
        static extern int NetApiBufferFree(
        IntPtr Buffer);
        /// <summary>
        /// Display type for a network resource. The only member is the generic value 0.
        /// </summary>
        public enum ResourceDisplaytype : int
        {
            RESOURCEDISPLAYTYPE_GENERIC = 0x00000000,
        }
        /// <summary>
        /// Connects to the root of \\Hostname with the given user name and password and returns the
        /// WNetAddConnection3 result, where 0 (NO_ERROR) means success. Only dwType and
        /// lpRemoteName are filled, so, for example, "host1" becomes "\\host1". No owner window is
        /// passed, so the call has no window to attach a prompt to.
        /// </summary>
        public static int ConnectIPCWNetAddConnection3(string Hostname, string UserName, string Password)
        {
            NETRESOURCE netResource = new NETRESOURCE();
            netResource.dwType = ResourceType.RESOURCETYPE_ANY;
            netResource.lpRemoteName = @"\\" + Hostname;
            IntPtr ptr = IntPtr.Zero;
            string strPwdTemp = Password;
            int returnValue;
            returnValue = WNetAddConnection3(ptr, ref netResource, strPwdTemp, UserName, 0); //This connection is temporary
            return returnValue;
        }
        //Import required dll functions  Netapi32.dll , mpr.dll
        [DllImport("mpr.dll")]
        private static extern int WNetAddConnection2(NETRESOURCE netResource, string password, string username, uint flags);
        [DllImport("mpr.dll")]
        private static extern int WNetAddConnection3(IntPtr hWndOwner, ref UDP.NETRESOURCE lpNetResource, string lpPassword, string lpUserName, int dwFlags);
        /// <summary>
        /// Removes a network connection by name. When force is true, the connection is dropped even
        /// if files or jobs on it are still open.
        /// </summary>
        [DllImport("mpr.dll")]
        private static extern int WNetCancelConnection2(string name, int flags, bool force);
    }
}
