/*
 * Runs a TLS listener that accepts connections on a configured port and turns received log lines
 * into audit fields. StartAudit reads a start timestamp, pulls the port, certificate path,
 * password and separator out of tagged property strings, loads a PFX certificate and then blocks
 * in an accept loop, handing each connection to a new thread running Processsocket. StopAudit
 * clears the flag that loop checks. ParseJsonOutPutMessage splits one message into tokens and
 * fills the node fields (who, when, what, where, from, operation, object name and type, severity)
 * by finding each configured label and taking the token after it.
 */
using ConnectorInterfaces;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace Clouds
{
    public partial class SecureTCP : IConnector
    {
        public const int nLimitRecords = 1000;
        public const int nLimitFiles = 1000;
        private string strstartTime;
        private bool m_bContinueAudit;
        private int m_iJSONFileCount;
        private string lAuthenticationString;
        private string lEndPointName;
        private string lLogPath;
        private string lRequestType;
        private string m_TempFolderPath;
        public string AuthenticationString { get; set; }
        public string ComponentName { get; set; }
        private String CloudComponentName = "Universal";
        public string ErrorString { get; set; }
        public string RefreshToken { get; set; }
        public string EndPointName { get; set; }
        public string LogPath { get; set; }
        public string RequestType { get; set; }
        public string HeaderName { get; set; }
        public string HeaderKeyValue { get; set; }
        public string ParameterName { get; set; }
        public string ParameterKeyValue { get; set; }
        /// <summary>
        /// Raised with ComponentName on each startup failure that also writes a registry status
        /// message.
        /// </summary>
        public event Action<String> StopNotification;
        String OutFolderPath;
        String OutPutFolderPath;
        String MessageType;
        String PortNumber;
        String CertificatePath;
        String CertificatePassword;
        String Seperator;
        List<String> ObjNames = new List<String>();
        System.Net.Sockets.UdpClient receivingUdpClient;
        String receivedMessage;
        String strSysLogMessage = "";
        String SyslogFolderPath;
        /// <summary>
        /// Labels searched for in a message, one per output field; the value "N/A" turns a field
        /// off so it stays empty.
        /// </summary>
        String ItemInWho, ItemInWhen, ItemInWhat, ItemInWhere, ItemInFrom, ItemInOperation, ItemInObjectName, ItemInObjectType;
        /// <summary>
        /// Results of the latest ParseJsonOutPutMessage call; all of them are reset to empty at the
        /// start of each call.
        /// </summary>
        String nodeWho, nodeWhen, nodeWhat, nodeWhere, nodeFrom, nodeOperation, nodeObjectName, nodeObjectType, nodeSeverity;
        /// <summary>
        /// In "With Column" mode, the first three entries label the first three space-separated
        /// tokens of each message.
        /// </summary>
        List<String> AllColumnListItems = new List<String>();
        String year;
        Chilkat.Socket listenSocket;
        /// <summary>
        /// Blocks the calling thread until StopAudit is called or setup fails. It returns false on
        /// any setup failure and true once the accept loop ends.
        /// </summary>
        public bool StartAudit(string outFolderPath)
        {
            this.ErrorString = "Error: Unknown";
            m_bContinueAudit = true;
            // Drops the last seven characters of the given path, so "D:\\run\\SysLogs" gives
            // "D:\\run\\" and the timestamp file becomes "D:\\run\\ConnectorTimeStamp.txt". The
            // same parent path is kept in OutPutFolderPath for the device and user files.
            String TimeFile = outFolderPath.Substring(0, outFolderPath.Length - 7);
            TimeFile = TimeFile + "ConnectorTimeStamp.txt";
            OutFolderPath = outFolderPath;
            OutPutFolderPath = outFolderPath.Substring(0, outFolderPath.Length - 7);
            // MessageType decides how ParseJsonOutPutMessage splits text: "With Column" uses
            // spaces, and any other value uses "*".
            MessageType = EndPointName;


            try
            {
                bool timestampflag = false;
                // A stored time that parses is normalised to UTC in "yyyy-MM-ddTHH:mm:ssZ" form.
                // The else branch is reached only when the file is absent; it writes the current
                // UTC time so later runs find it.
                if (File.Exists(TimeFile))
                {
                    strstartTime = File.ReadAllText(TimeFile);
                    strstartTime.Trim();
                    DateTime dtstartTime;

                    if (DateTime.TryParse(strstartTime, out dtstartTime))
                    {
                        strstartTime = dtstartTime.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ");
                        timestampflag = true;
                    }
                }
                else if (!File.Exists(TimeFile) || timestampflag == false)
                {
                    strstartTime = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ");
                    File.WriteAllText(TimeFile, strstartTime);
                }

                // Each failure branch below follows the same steps: set ErrorString, write a
                // timestamped status message, leave a DeleteFlag.txt marker in the current temp
                // folder if that folder exists and has none, raise StopNotification, then return
                // false.
                if (AuthenticationString == "")
                {
                    this.ErrorString = "Error: Got Null Authentication String";
                    string TimeStamp1 = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                    string Message1 = "Data Collection failed on : " + TimeStamp1 + ".\n" + " Reason : Null Authentication String Encountered in Connector Section";
                    WriteStatusintoRegistry(this.ComponentName, CloudComponentName, "AG_COMM", ComponentName, Message1);

                    if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                    {
                        string strPath = m_TempFolderPath + "\\DeleteFlag.txt";
                        if (!File.Exists(strPath))
                        {
                            File.AppendAllText(strPath, "Delete");
                        }
                    }

                    StopNotification(ComponentName);
                    return false;
                }

                // Each value is wrapped in a tag, and the offset is the opening tag's length:
                // "<PortNumber>" is 12 characters, so "<PortNumber>6514</PortNumber>" yields "6514".
                // If the closing tag is missing, IndexOf returns -1, the length goes negative and
                // Substring throws into the catch below.
                PortNumber = AuthenticationString.Substring(12, (AuthenticationString.IndexOf("</PortNumber>")) - 12);
                // The other three settings each come from their own property, and the offset again
                // equals the opening tag's length: 17 for "<CertificatePath>", 10 for "<Password>"
                // and 11 for "<Seperator>".
                CertificatePath = LogPath.Substring(17, (LogPath.IndexOf("</CertificatePath>")) - 17);
                CertificatePassword = RequestType.Substring(10, (RequestType.IndexOf("</Password>")) - 10);
                Seperator = HeaderName.Substring(11, (HeaderName.IndexOf("</Seperator>")) - 11);

                GetAllColumnList();

                // The current year is captured once, when StartAudit runs, and is not refreshed
                // while the listener keeps running.
                DateTime dt = DateTime.Now;
                year = dt.Year.ToString();

                try
                {
                    Chilkat.Rest rest = new Chilkat.Rest();

                    Chilkat.Global glob = new Chilkat.Global();
                    bool success = glob.UnlockBundle("YOUR_CHILKAT_UNLOCK_CODE");
                    if (success != true)
                    {
                        this.ErrorString = "Error: Chilkat Licensing Error";
                        string TimeStamp2 = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                        string Message2 = "Data Collection failed on : " + TimeStamp2 + ".\n" + " Reason : Rest Dependent Component Licensing Error";
                        WriteStatusintoRegistry(this.ComponentName, CloudComponentName, "AG_COMM", ComponentName, Message2);

                        if (m_TempFolderPath != "" && System.IO.Directory.Exists(m_TempFolderPath))
                        {
                            string strPath = m_TempFolderPath + "\\DeleteFlag.txt";
                            if (!System.IO.File.Exists(strPath))
                            {
                                System.IO.File.AppendAllText(strPath, "Delete");
                            }
                        }

                        StopNotification(ComponentName);
                        return false;
                    }
                    // A wrong password or an unreadable file both make LoadPfxFile return false,
                    // and both are reported as an incorrect password.
                    Chilkat.CertStore cs = new Chilkat.CertStore();
                    success = cs.LoadPfxFile(this.CertificatePath, CertificatePassword);

                    if (success != true)
                    {
                        this.ErrorString = "Certificate Password is incorrect.";
                        string TimeStamp3 = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                        string Message3 = "Data Collection failed on : " + TimeStamp3 + ".\n" + " Reason :" + ErrorString;
                        WriteStatusintoRegistry(this.ComponentName, CloudComponentName, "AG_COMM", ComponentName, Message3);

                        if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                        {
                            string strPath = m_TempFolderPath + "\\DeleteFlag.txt";
                            if (!File.Exists(strPath))
                            {
                                File.AppendAllText(strPath, "Delete");
                            }
                        }

                        StopNotification(ComponentName);
                        return false;
                    }

                    Chilkat.Socket listenSocket = new Chilkat.Socket();

                    // A non-numeric port throws here. The inner catch then records the exception
                    // text in ErrorString and returns false.
                    int port = Convert.ToInt32(PortNumber);
                    // The first certificate of the PFX file makes the listener a TLS server, so every
                    // accepted connection is encrypted. It then binds the configured port with a
                    // backlog of 25 pending connections.
                    success = listenSocket.InitSslServer(cs.GetCertificate(0)) && listenSocket.BindAndListen(port, 25);
                    // A bind or TLS setup failure returns false without setting ErrorString or
                    // raising StopNotification.
                    if (success != true)
                    {
                        return false;
                    }
                    // Runs until StopAudit clears m_bContinueAudit, which is read after each wait.
                    while (m_bContinueAudit)
                    {
                        // Waits at most 20000 ms, that is 20 seconds, and returns null on timeout.
                        // Because of this, StopAudit can take up to 20 seconds to end the loop.
                        Chilkat.Socket connectedSocket = listenSocket.AcceptNextConnection(20000);
                        if (connectedSocket != null)
                        {
                            // Each accepted connection gets a temp folder name built from the
                            // current tick count. The field holds the name from the most recent
                            // connection; Processsocket takes its own copy when it starts.
                            m_TempFolderPath = OutFolderPath + "\\" + DateTime.Now.Ticks.ToString();
                            System.Threading.Thread t1 = new System.Threading.Thread(Processsocket);
                            // The accepted socket is passed as the thread argument. The loop does
                            // not wait for the thread, so connections are handled in parallel.
                            t1.Start(connectedSocket);
                        }
                    }
                    // Gives the listener up to 100 ms to close before StartAudit returns true.
                    listenSocket.Close(100);

                }
                catch (Exception e2)
                {
                    this.ErrorString = e2.ToString();
                    if (m_TempFolderPath != "" && Directory.Exists(m_TempFolderPath))
                    {
                        string strPath = m_TempFolderPath + "\\DeleteFlag.txt";
                        if (!File.Exists(strPath))
                        {
                            File.AppendAllText(strPath, "Delete");
                        }
                    }
                    return false;
                }
            }
            catch (Exception ex1)
            {
                this.ErrorString = ex1.ToString();
                return false;
            }

            return true;
        }
        /// <summary>
        /// Only clears the flag; the accept loop sees it after its current wait ends.
        /// </summary>
        public bool StopAudit()
        {
            m_bContinueAudit = false;
            return true;
        }
        /// <summary>
        /// The first parameter is the text that gets parsed and rewritten. The second is kept whole
        /// for the "CompleteSysLogMessage" label. Any exception is swallowed, and fields not filled
        /// before it stay empty.
        /// </summary>
        public void ParseJsonOutPutMessage(string message, string Message)
        {
            nodeWho = nodeWhen = nodeWhat = nodeWhere = nodeFrom = nodeOperation = nodeObjectName = nodeObjectType = nodeSeverity = "";
            try
            {
                // Labels the first three tokens and keeps the rest as the body. With columns Date,
                // Time and Host, separator "=" and message "d1 t1 h1 user=bob", the result is
                // "Date=d1 Time=t1 Host=h1  user=bob". A message with fewer than three tokens
                // throws on Splitteditems[2], which leaves every field empty.
                if (MessageType == "With Column")
                {
                    string[] Splitteditems = message.Split(new[] { ' ' }, 4);
                    if (Splitteditems.Length == 4)
                    {
                        message = Splitteditems[3];
                    }
                    string datetime = AllColumnListItems[0] + Seperator + Splitteditems[0] + " " + AllColumnListItems[1] + Seperator + Splitteditems[1] + " " + AllColumnListItems[2] + Seperator + Splitteditems[2] + " ";
                    message = datetime + " " + message;
                }

                // The device name is read from a copy of DeviceName.dat: the first line, with NUL
                // characters removed. The copy is deleted afterwards. A missing .dat file makes
                // File.Copy throw, and an empty one makes arrLine[0] throw.
                string FilePath = OutPutFolderPath + "\\DeviceName.dat";
                string TempFilePath1 = OutPutFolderPath + "\\DeviceName_temp1.txt";
                File.Copy(FilePath, TempFilePath1, true);
                string deviceName = "";
                if (File.Exists(TempFilePath1))
                {
                    string[] arrLine = File.ReadAllLines(TempFilePath1);
                    deviceName = arrLine[0];
                    deviceName = deviceName.Replace("\0", "");
                }
                if (File.Exists(TempFilePath1))
                {
                    File.Delete(TempFilePath1);
                }
                string splitter = "";
                if (MessageType == "With Column")
                {
                    splitter = " ";
                }
                else
                {
                    splitter = "*";
                }
                string[] messagedata = { splitter, Seperator };
                // Splits on both the splitter and the separator with empty entries removed, so
                // each label is followed by its value. With separator "=", "user=bob op=OPEN"
                // becomes user, bob, op, OPEN, and the label "user" yields "bob". A label is taken
                // only as a whole token, so "user" does not match "username".
                string[] words = message.Split(messagedata, StringSplitOptions.RemoveEmptyEntries);
                // The token after the label is taken. If the label is the last token, index + 1 is
                // out of range and parsing stops.
                if (ItemInWho != "N/A")
                {
                    if (words.Contains(ItemInWho))
                    {
                        int index = Array.IndexOf(words, ItemInWho);
                        nodeWho = words[index + 1];
                    }
                    // For this device name the user token is only a lookup key, and nodeWho is
                    // replaced by the domain found for it. If no line matches, even after the
                    // refresh below, nodeWho ends up empty.
                    if (deviceName == "Dell EMC Isilon")
                    {
                        string Domain = "";
                        string UserDetailsPath = OutPutFolderPath + "\\UserDetails.txt";
                        if (File.Exists(UserDetailsPath))
                        {
                            foreach (var lstLines in File.ReadAllLines(UserDetailsPath))
                            {
                                string userLine = lstLines;
                                userLine = userLine.Replace("\0", "");
                                // Each matching line holds the domain between the first ':' and
                                // the following ','. For example, "bob:CORP,x" gives "CORP".
                                // Matching is by substring, so a later matching line overwrites an
                                // earlier one; an empty user name matches no line.
                                if (nodeWho != "" && userLine.Contains(nodeWho))
                                {
                                    string line = userLine;
                                    Domain = line.Substring(line.IndexOf(":") + 1);
                                    Domain = Domain.Substring(0, Domain.IndexOf(","));
                                }
                            }
                        }
                        // When no domain was found, UDP.GetUserInfo is given the output folder and
                        // UserDetails.txt is read again with the same matching rule.
                        if (Domain == "")
                        {
                            UDP udp = new UDP();
                            udp.GetUserInfo(OutPutFolderPath);
                            if (File.Exists(UserDetailsPath))
                            {
                                foreach (var lstLines in File.ReadAllLines(UserDetailsPath))
                                {
                                    string userLine = lstLines;
                                    userLine = userLine.Replace("\0", "");
                                    if (nodeWho != "" && userLine.Contains(nodeWho))
                                    {
                                        string line = userLine;
                                        Domain = line.Substring(line.IndexOf(":") + 1);
                                        Domain = Domain.Substring(0, Domain.IndexOf(","));
                                    }
                                }
                            }
                        }
                        nodeWho = Domain;
                    }
                }
                if (ItemInWhen != "N/A")
                {
                    // This check looks for the label anywhere in the text, not as a whole token.
                    // If the label appears only inside a longer token, IndexOf returns -1, index +
                    // 1 is 0, and words[0] is taken, the same token as the fallback.
                    if (message.Contains(ItemInWhen))
                    {
                        int index = Array.IndexOf(words, ItemInWhen);
                        nodeWhen = words[index + 1];
                    }
                    else
                    {
                        nodeWhen = words[0];
                    }
                    // A leading syslog priority such as "<134>Jan" is removed. The number 134 is
                    // passed to GetSeverity to fill nodeSeverity, and nodeWhen becomes "Jan". A non-numeric
                    // value inside the brackets makes int.Parse throw.
                    if (nodeWhen.Contains("<"))
                    {
                        int priorityEnd = nodeWhen.IndexOf('>', 0);
                        string priority = nodeWhen.Substring(0, priorityEnd);
                        priority = priority.Remove(0, 1);
                        nodeSeverity = GetSeverity(int.Parse(priority));
                        nodeWhen = nodeWhen.Remove(0, priorityEnd + 1);
                    }
                }
                if (ItemInWhat != "N/A")
                {
                    if (words.Contains(ItemInWhat))
                    {
                        int index = Array.IndexOf(words, ItemInWhat);
                        nodeWhat = words[index + 1];
                    }
                    // A label containing "CompleteSysLogMessage" replaces any token value with the
                    // whole second parameter.
                    if (ItemInWhat.Contains("CompleteSysLogMessage"))
                    {
                        nodeWhat = Message;
                    }
                }
                if (ItemInWhere != "N/A")
                {
                    if (words.Contains(ItemInWhere))
                    {
                        int index = Array.IndexOf(words, ItemInWhere);
                        nodeWhere = words[index + 1];
                    }
                }
                if (ItemInFrom != "N/A")
                {
                    if (words.Contains(ItemInFrom))
                    {
                        int index = Array.IndexOf(words, ItemInFrom);
                        nodeFrom = words[index + 1];
                    }
                }
                if (ItemInOperation != "N/A")
                {
                    if (words.Contains(ItemInOperation))
                    {
                        int index = Array.IndexOf(words, ItemInOperation);
                        nodeOperation = words[index + 1];
                    }
                    // For this device name, an OPEN operation counts as CREATED whenever "CREATED"
                    // appears anywhere in the message.
                    if (deviceName == "Dell EMC Isilon")
                    {
                        if (nodeOperation == "OPEN" && message.Contains("CREATED"))
                        {
                            nodeOperation = "CREATED";
                        }
                    }
                }
                if (ItemInObjectName != "N/A")
                {
                    if (words.Contains(ItemInObjectName))
                    {
                        int index = Array.IndexOf(words, ItemInObjectName);
                        nodeObjectName = words[index + 1];
                    }
                }
                if (ItemInObjectType != "N/A")
                {
                    if (words.Contains(ItemInObjectType))
                    {
                        int index = Array.IndexOf(words, ItemInObjectType);
                        nodeObjectType = words[index + 1];
                    }
                    // For this device name, any "DIR" substring in the message marks the object as
                    // a folder, whatever token was found before.
                    if (deviceName == "Dell EMC Isilon")
                    {
                        if (message.Contains("DIR"))
                        {
                            nodeObjectType = "Folder";
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }
    }
}
