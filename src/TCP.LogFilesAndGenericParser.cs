/*
 * Reads every .txt file in the Logs folder under the output folder, turns each line into a set of
 * field values and writes each result as its own JSON file in a tick-named temp folder.
 * ParseLogsFiles drives the loop and deletes each source file once all its lines have been
 * handled. ParseJsonOutPutMessage resets and fills the shared node fields (nodeWho, nodeWhen and
 * the rest) from one line, and WriteColumnNameWithValues then builds the output text from them, so
 * the parse call has to come first. m_TempFolderPath and m_iJSONFileCount carry over between lines
 * and calls, and a status timestamp is written to the registry after each line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using System.IO;
using Microsoft.Win32;
using Chilkat;
using ConnectorInterfaces;

namespace Clouds
{
    public partial class TCP : IConnector
    {
        /// <summary>
        /// The branch is chosen by MessageType: "With Column" lines are parsed as they are,
        /// "Without Column" lines first get column names added, and any other value does nothing. A
        /// source file is deleted only after every line in it has gone through the loop.
        /// </summary>
        public void ParseLogsFiles()
        {
            string FinalMessageToBeWritten = "";
            JsonObject jsonObject = new JsonObject();

            if (MessageType == "With Column")
            {

                // No separator is added here, so an output folder path ending in a backslash, such
                // as X\, gives X\Logs.
                string AllLogFilesFolderpath = OutPutFolderPath + "Logs";
                // Only .txt files directly inside the Logs folder are listed, not those in
                // subfolders.
                foreach (string FilePath in Directory.EnumerateFiles(AllLogFilesFolderpath, "*.txt"))
                {
                    string[] AllLines = File.ReadAllLines(FilePath);

                    foreach (string Message in AllLines)
                    {
                        // The same line is passed twice: the first copy is reshaped with column
                        // labels, and the second is kept raw for the CompleteSysLogMessage case.
                        ParseJsonOutPutMessage(Message, Message);
                        FinalMessageToBeWritten = WriteColumnNameWithValues(nodeWho, nodeWhen, nodeWhat, nodeWhere, nodeFrom, nodeOperation, nodeObjectName, nodeObjectType, nodeSeverity);
                        jsonObject.Load(FinalMessageToBeWritten);
                        jsonObject.EmitCompact = false;
                        // A new tick-named folder is named when there is no current one. The write
                        // below relies on the catch to create that folder when it does not exist yet.
                        if (!Directory.Exists(m_TempFolderPath))
                        {
                            m_TempFolderPath = OutFolderPath + "\\" + DateTime.Now.Ticks.ToString();
                        }
                        // Each name reads DateTime.Now.Ticks separately, so the .txt and .json
                        // names can differ in their tick part. The text is written under the .txt
                        // name and only then moved to the .json name, so a .json file appears only
                        // after its content is written.
                        string tempfilepath = m_TempFolderPath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".txt";
                        string path = m_TempFolderPath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".json";
                        try
                        {
                            File.AppendAllText(tempfilepath, FinalMessageToBeWritten);
                        }
                        catch (Exception e)
                        {
                            // After a failed write, a fresh tick-named folder is created and the
                            // write is retried once there. A second failure is not caught and
                            // leaves the method.
                            m_TempFolderPath = OutFolderPath + "\\" + DateTime.Now.Ticks.ToString();
                            if (!Directory.Exists(m_TempFolderPath))
                            {
                                Directory.CreateDirectory(m_TempFolderPath);
                            }
                            // The count resets only if it is a multiple of nLimitFiles at that
                            // moment; with nLimitFiles 500, a count of 1000 becomes 0 but 999
                            // stays. An nLimitFiles of 0 makes the modulo throw.
                            if (m_iJSONFileCount % nLimitFiles == 0)
                            {
                                m_iJSONFileCount = 0;
                            }
                            tempfilepath = m_TempFolderPath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".txt";
                            path = m_TempFolderPath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".json";
                            File.AppendAllText(tempfilepath, FinalMessageToBeWritten);
                        }

                        try
                        {
                            // If the .json name already exists, the move is skipped and the .txt
                            // file stays. Move errors are ignored.
                            if (!(File.Exists(path)))
                            {
                                File.Move(tempfilepath, path);
                            }
                        }
                        catch (Exception)
                        {

                        }

                        // The count rises once per line. The flag file check is an equality test,
                        // so it fires on the step from 998 to 999 and again only if the count is
                        // reset and climbs back.
                        m_iJSONFileCount++;
                        if (m_iJSONFileCount == 999)
                        {

                            string Flagpath = m_TempFolderPath + "\\DeleteFlag.txt";
                            File.AppendAllText(Flagpath, "Delete");
                        }
                        {
                            DateTime myDateTime = DateTime.Now;

                            // Month comes first and the hour uses the 24-hour clock.
                            string format = myDateTime.ToString("MM/dd/yyyy HH:mm:ss");
                            string Text_Collection_Success = "Data Collection Successful on : " + format;
                            // Both status values are written for every line, not once per file:
                            // the first holds the success text with the time, the second the bare
                            // time.
                            WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, Text_Collection_Success);
                            WriteStatusintoRegistry(ComponentName, CloudComponentName, "DP_DB", "DP_DB", format);
                        }

                    }
                    File.Delete(FilePath);
                }
            }
            else if (MessageType == "Without Column")
            {
                string AllLogFilesFolderpath = OutPutFolderPath + "Logs";
                foreach (string FilePath in Directory.EnumerateFiles(AllLogFilesFolderpath, "*.txt"))
                {
                    string[] AllLines = File.ReadAllLines(FilePath);

                    foreach (string Message in AllLines)
                    {
                        string MessageWithColumnHeader = ParseJsonOutputMessageWithColumnName(Message);
                        // An empty result means the column names could not be added, and the line
                        // is skipped.
                        if (MessageWithColumnHeader != "")
                        {
                            // The raw line is passed second so that CompleteSysLogMessage can
                            // still use it unchanged.
                            ParseJsonOutPutMessage(MessageWithColumnHeader, Message);
                        }
                        else continue;
                        FinalMessageToBeWritten = WriteColumnNameWithValues(nodeWho, nodeWhen, nodeWhat, nodeWhere, nodeFrom, nodeOperation, nodeObjectName, nodeObjectType, nodeSeverity);
                        jsonObject.Load(FinalMessageToBeWritten);
                        jsonObject.EmitCompact = false;
                        // This branch writes straight to the current m_TempFolderPath with no
                        // fallback folder, so that folder has to exist already.
                        string tempfilepath = m_TempFolderPath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".txt";
                        string path = m_TempFolderPath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".json";
                        File.AppendAllText(tempfilepath, FinalMessageToBeWritten);
                        try
                        {
                            if (!(File.Exists(path)))
                            {
                                File.Move(tempfilepath, path);
                            }
                        }
                        catch (Exception)
                        {

                        }


                        m_iJSONFileCount++;
                        if (m_iJSONFileCount == 999)
                        {

                            string Flagpath = m_TempFolderPath + "\\DeleteFlag.txt";
                            File.AppendAllText(Flagpath, "Delete");
                        }
                        
                        string format = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                        string Text_Collection_Success = "Data Collection Successful on : " + format;
                        WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, Text_Collection_Success);
                        WriteStatusintoRegistry(ComponentName, CloudComponentName, "DP_DB", "DP_DB", format);
                    }
                    // Reached only once every line of this file has been processed.
                    File.Delete(FilePath);
                }

            }
        }
    
        /// <summary>
        /// The first argument is the text that gets split into tokens, and the second is the
        /// untouched line. Any exception is swallowed, so fields filled before the failure keep
        /// their values and the rest stay empty.
        /// </summary>
        public void ParseJsonOutPutMessage(string message, string Message)
        {
            nodeWho = nodeWhen = nodeWhat = nodeWhere = nodeFrom = nodeOperation = nodeObjectName = nodeObjectType = nodeSeverity = "";
            try
            {
                if (MessageType == "With Column")
                {
                    // The line is split at spaces into at most four parts, and the first three
                    // words get the labels AllColumnListItems[0..2]. With labels L0, L1, L2,
                    // Seperator "=" and the line "a b c rest", the text becomes "L0=a L1=b L2=c
                    // rest". With exactly three words, the whole line stays after the labels, and
                    // with fewer words readText[2] throws, so every field stays empty.
                    string[] readText = message.Split(new string[] { " " }, 4, StringSplitOptions.None);
                    if (readText.Length == 4)
                    {
                        message = readText[3];
                    }
                    var Seg = AllColumnListItems[0] + Seperator + readText[0] + " " + AllColumnListItems[1] + Seperator + readText[1] + " " + AllColumnListItems[2] + Seperator + readText[2] + " ";
                    message = Seg + " " + message;
                }
                string deviceNameFile = OutPutFolderPath + "\\DeviceName.dat";
                string deviceNameCopy = OutPutFolderPath + "\\DeviceName_temp1.txt";
                // The device name is read from a copy of DeviceName.dat: the first line only, with
                // null characters removed, and the copy is deleted afterwards. A missing source
                // file or an empty copy throws and ends the parse.
                File.Copy(deviceNameFile, deviceNameCopy, true);
                String device_name = "";
                if (File.Exists(deviceNameCopy))
                {
                    String[] Tempdevicename = File.ReadAllLines(deviceNameCopy);
                    device_name = Tempdevicename[0];
                    device_name = device_name.Replace("\0", "");
                }
                if (File.Exists(deviceNameCopy))
                {
                    File.Delete(deviceNameCopy);
                }
                string[] messageTokens;
                String Seperator2 = "";
                // Tokens are split on a space ("With Column") or "*", plus Seperator, and empty
                // tokens are dropped. With "=", the text "L0=a L1=b" gives L0, a, L1, b, so each
                // label is followed by its value.
                if (MessageType == "With Column")
                {
                    Seperator2 = " ";
                }
                else
                {
                    Seperator2 = "*";
                }
                string[] SeperatorSplitter = { Seperator2, Seperator };
                messageTokens = message.Split(SeperatorSplitter, StringSplitOptions.RemoveEmptyEntries);

                // "N/A" turns a field off. If the label is the last token, index + 1 is out of
                // range and the throw ends the parse.
                if (ItemInWho != "N/A")
                {
                    if (messageTokens.Contains(ItemInWho))
                    {
                        // The label has to be a split token of its own, as Array.IndexOf needs. The
                        // value is taken as the token right after the label.
                        int index = Array.IndexOf(messageTokens, ItemInWho);
                        nodeWho = messageTokens[index + 1];

                    }
                    // For this device name, Who is replaced by the text between the first ":" and
                    // the next "," of any UserDetails.txt line that contains it. For example,
                    // "id:svc1,x" gives "svc1". A later matching line overwrites an earlier one,
                    // and a matching line with no comma after the colon throws.
                    if (device_name == "Dell EMC Isilon")
                    {

                        string serviceuser = "";
                        string userDetailsPath = OutPutFolderPath + "\\UserDetails.txt";

                        if (File.Exists(userDetailsPath))
                        {
                            string[] userDetailLines = File.ReadAllLines(userDetailsPath);
                            foreach (string newstring in userDetailLines)
                            {
                                string userLine = newstring;
                                userLine = userLine.Replace("\0", "");

                                if (nodeWho != "" && userLine.Contains(nodeWho))
                                {
                                    string FinalRequiredMessage = userLine;
                                    serviceuser = FinalRequiredMessage.Substring(FinalRequiredMessage.IndexOf(":") + 1);
                                    serviceuser = serviceuser.Substring(0, serviceuser.IndexOf(","));
                                }
                            }
                        }
                        // If no match is found, user details are fetched again into the same file
                        // and the search is repeated once. When both searches fail, nodeWho ends up
                        // empty.
                        if (serviceuser == "")
                        {
                            Clouds.UDP userDetails = new UDP();
                            userDetails.GetUserInfo(OutPutFolderPath);
                            if (File.Exists(userDetailsPath))
                            {
                                string[] userDetailLines = File.ReadAllLines(userDetailsPath);
                                foreach (string newstring in userDetailLines)
                                {
                                    string userLine = newstring;
                                    userLine = userLine.Replace("\0", "");

                                    if (nodeWho != "" && userLine.Contains(nodeWho))
                                    {
                                        string FinalRequiredMessage = userLine;
                                        serviceuser = FinalRequiredMessage.Substring(FinalRequiredMessage.IndexOf(":") + 1);
                                        serviceuser = serviceuser.Substring(0, serviceuser.IndexOf(","));
                                    }
                                }
                            }
                        }
                        nodeWho = serviceuser;

                    }
                }
                if (ItemInWhen != "N/A")
                {
                    // This test looks for the label anywhere in the text, not as a whole token. If
                    // it appears only inside a token, IndexOf returns -1 and the first token is
                    // taken. If it does not appear at all, the first token is used as well.
                    if (message.Contains(ItemInWhen))
                    {
                        int index = Array.IndexOf(messageTokens, ItemInWhen);
                        nodeWhen = messageTokens[index + 1];

                    }
                    else
                    {
                        nodeWhen = messageTokens[0];
                    }

                    // A leading priority is removed and turned into a severity. For "<13>abc",
                    // priorityEnd is 3, the priority becomes "13", GetSeverity(13) is called and
                    // nodeWhen becomes "abc". A priority that is not a number throws and is
                    // swallowed.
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
                    if (messageTokens.Contains(ItemInWhat))
                    {
                        int index = Array.IndexOf(messageTokens, ItemInWhat);
                        nodeWhat = messageTokens[index + 1];

                    }
                    // This overrides any label match with the raw line, with any trailing \r or \n
                    // characters trimmed.
                    if (ItemInWhat.Contains("CompleteSysLogMessage"))
                    {
                        nodeWhat = Message;
                        nodeWhat = nodeWhat.TrimEnd(Environment.NewLine.ToCharArray());
                    }
                }

                if (ItemInWhere != "N/A")
                {
                    if (messageTokens.Contains(ItemInWhere))
                    {
                        int index = Array.IndexOf(messageTokens, ItemInWhere);
                        nodeWhere = messageTokens[index + 1];
                    }
                }
                if (ItemInFrom != "N/A")
                {
                    if (messageTokens.Contains(ItemInFrom))
                    {
                        int index = Array.IndexOf(messageTokens, ItemInFrom);
                        nodeFrom = messageTokens[index + 1];
                    }
                }

                if (ItemInOperation != "N/A")
                {
                    if (messageTokens.Contains(ItemInOperation))
                    {
                        int index = Array.IndexOf(messageTokens, ItemInOperation);
                        nodeOperation = messageTokens[index + 1];
                    }
                    // For this device name, OPEN becomes CREATED whenever "CREATED" appears
                    // anywhere in the text.
                    if (device_name == "Dell EMC Isilon")
                    {
                        if (nodeOperation == "OPEN" && message.Contains("CREATED"))
                        {
                            nodeOperation = "CREATED";

                        }
                    }
                }

                if (ItemInObjectName != "N/A")
                {
                    if (messageTokens.Contains(ItemInObjectName))
                    {
                        int index = Array.IndexOf(messageTokens, ItemInObjectName);
                        nodeObjectName = messageTokens[index + 1];
                    }
                }
                if (ItemInObjectType != "N/A")
                {
                    if (messageTokens.Contains(ItemInObjectType))
                    {
                        int index = Array.IndexOf(messageTokens, ItemInObjectType);
                        nodeObjectType = messageTokens[index + 1];
                    }
                    // For this device name, "DIR" anywhere in the text sets the type to "Folder",
                    // even if the label was not found.
                    if (device_name == "Dell EMC Isilon")
                    {
                        if (message.Contains("DIR"))
                        {
                            nodeObjectType = "Folder";

                        }
                    }
                }

            }
            catch (Exception)
            {
            }
        }
    }
}
