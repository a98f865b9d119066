/*
 * Turns syslog text into files for later pickup. The per-device receivers first load substring
 * filters from LogFilter.dat. They then read a fixed input file from OutPutFolderPath and hand
 * each unfiltered line to a device parser that fills the nine node fields. ProcessIncomingMessages
 * does the same for one received message using ParseJsonOutPutMessage, then re-arms the socket
 * receive. Every path renders the node fields with WriteColumnNameWithValues and writes a .txt
 * file that is renamed to .json inside m_TempFolderPath, with m_iJSONFileCount numbering the
 * files. A DeleteFlag.txt then marks the folder, and a new tick-named folder takes its place.
 */
using ConnectorInterfaces;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
namespace Clouds
{
    public partial class UDP : IConnector
    {

        #region QNAP Turbo NAS

        /// <summary>
        /// Does work only when MessageType is "With Column" and DeviceName equals the exact string
        /// tested below; any other input returns without reading files. Failures loading filters or
        /// reading and deleting the input reach the outer catch. Failures while writing one line
        /// are swallowed inside the loop, so the remaining lines are still processed.
        /// </summary>
        private void UDPReceiverForQNAPTurboNAS(string DeviceName)
        {
            // Non-empty means the current line passed the filter and was parsed, so its output
            // must be written.
            string temp = "";
            // Starts as ten null entries, which containsWords skips. It is resized to the filter
            // file's line count once the copy is read.
            string[] filterWords = new string[10];
            try
            {
                // Called before MessageType is compared, so the comparison sees whatever this call
                // leaves in the shared fields.
                GetSelectedColumnValues();
                if (MessageType == "With Column")
                {
                    temp = "";
                    // Reset again inside the branch, so an empty filter file yields no filtering
                    // rather than stale words.
                    filterWords = new string[10];
                    if (DeviceName == "QNAP Turbo NAS")
                    {
                        //Read filter items 
                        string strFilterPath = OutPutFolderPath + "\\LogFilter.dat";
                        string strTempFilterPath = OutPutFolderPath + "\\LogFilter_temp.txt";

                        // File.Copy throws if LogFilter.dat does not exist. The outer catch then
                        // writes the delete flag and raises StopNotification, and the input file is not deleted,
                        // so it is read again on the next run. The lines are read from the copy,
                        // not the original.
                        File.Copy(strFilterPath, strTempFilterPath, true);
                        // File.Copy above has already thrown if the source was missing, so this
                        // check only guards the read against the copy vanishing in between.
                        if (File.Exists(strTempFilterPath))
                        {
                            string[] strArr = File.ReadAllLines(strTempFilterPath);
                            // The array is sized to the exact line count. For example, a
                            // three-line filter file gives three entries, and an empty file gives
                            // a zero-length array that filters nothing.
                            Array.Resize(ref filterWords, strArr.Length);
                            for (int i = 0; i < strArr.Length; i++)
                            {
                                string line = strArr[i];
                                // Trim runs before the NUL removal, and NUL is not whitespace. So
                                // "\0 ab" is left untouched by Trim and becomes " ab" after
                                // Replace, keeping the leading space.
                                line = line.Trim();
                                line = line.Replace("\0", "");
                                // The @ on the identifier does not change the value; the cleaned
                                // line is stored as is.
                                filterWords[i] = @line;
                            }
                        }
                        //delete temp filter file 
                        if (File.Exists(strTempFilterPath))
                            File.Delete(strTempFilterPath);

                        // No separator is added here, unlike the filter path. The file name is
                        // appended directly to OutPutFolderPath, so that value must already end
                        // with a backslash for the file to be found inside the folder.
                        string strPath = OutPutFolderPath + "Sysazo-2020-05-18.txt";
                        if (File.Exists(strPath))
                        {
                            // The whole file is read into memory first. It is deleted only after
                            // the loop has finished with every line.
                            string[] lines = File.ReadAllLines(strPath);
                            {
                                foreach (string line in lines)
                                {

                                    string strOutput = line;
                                    // Stripping NULs lets a line made only of NULs become empty,
                                    // and the next check skips it.
                                    if (strOutput.Contains("\0"))
                                    {
                                        strOutput = strOutput.Replace("\0", "");
                                    }
                                    //Don't Process message if it already contains items which defined into quarantine item file 
                                    if (strOutput != "")
                                    {
                                        // Matching is by substring. A filter word "abc" drops any
                                        // line containing "xabcx" as well as an exact "abc".
                                        if (!containsWords(strOutput, filterWords))
                                        {
                                            // The line is passed as both arguments. The parser
                                            // fills nodeWho to nodeSeverity, which
                                            // WriteColumnNameWithValues reads below.
                                            ParseJsonOutPutMessageForQNAPTurboNASDevice(strOutput, strOutput);
                                            // Marks this line for writing. The else branch clears
                                            // the mark so a filtered line is not written with the
                                            // previous line's node values.
                                            temp = strOutput;
                                        }
                                        else
                                            temp = "";
                                    }
                                    // Each line gets its own try, so one failed write or rename
                                    // does not stop the remaining lines.
                                    try
                                    {


                                        // Only a line that passed the filter and was parsed
                                        // reaches the output writer.
                                        if (temp != "")
                                        {
                                            // The text written to disk is this rendered string. It
                                            // must be built after the parse call above has filled
                                            // the node fields for this line.
                                            string messages = WriteColumnNameWithValues(nodeWho, nodeWhen, nodeWhat, nodeWhere, nodeFrom, nodeOperation, nodeObjectName, nodeObjectType, nodeSeverity);
                                            //Fix For Security Issue
                                            if (!Directory.Exists(m_TempFolderPath))
                                            {
                                                // The folder is created on demand. After each switch
                                                // to a new tick-named path, the first written line
                                                // creates it.
                                                Directory.CreateDirectory(m_TempFolderPath);
                                            }
                                            // Wraps the counter before it is used in a name. With
                                            // nLimitFiles 500, the counts go 0..499 in names; the
                                            // value 500 left after an increment is turned back
                                            // into 0 here.
                                            if (m_iJSONFileCount % nLimitFiles == 0)
                                                m_iJSONFileCount = 0;

                                            // A line that set temp is never empty, so this holds
                                            // for every line that reaches here.
                                            if (!string.IsNullOrEmpty(strOutput))
                                            {
                                                Chilkat.JsonObject json = new Chilkat.JsonObject();
                                                json.Load(messages);
                                                json.EmitCompact = false;
                                                // The count and a tick value form each name. Ticks
                                                // is read separately for each name, so the .txt and
                                                // .json names may differ in their tick part; the two
                                                // files are linked only by the rename below.
                                                string txtFile = m_TempFolderPath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".txt";
                                                string jsonfileName = m_TempFolderPath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".json";
                                                try
                                                {
                                                    // AppendAllText creates the file when it is absent
                                                    // and adds to it when a file of the same name
                                                    // already exists.
                                                    File.AppendAllText(txtFile, messages);
                                                }
                                                catch (Exception)
                                                {
                                                    // Error handling: switch to a new temp folder
                                                    m_TempFolderPath = OutFolderPath + "\\" + DateTime.Now.Ticks.ToString();

                                                    //Fix For Security Issue
                                                    if (!Directory.Exists(m_TempFolderPath))
                                                    {
                                                        Directory.CreateDirectory(m_TempFolderPath);
                                                    }
                                                    if (m_iJSONFileCount % nLimitFiles == 0)
                                                        m_iJSONFileCount = 0;

                                                    txtFile = m_TempFolderPath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".txt";
                                                    jsonfileName = m_TempFolderPath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".json";
                                                    // This is a single retry in the new folder. If it
                                                    // also throws, the exception reaches the per-line
                                                    // catch and this line's output is lost.
                                                    File.AppendAllText(txtFile, messages);
                                                }
                                                try
                                                {
                                                    // When the .json name is already taken, the text
                                                    // stays under its .txt name. A failed Move is
                                                    // swallowed with the same result.
                                                    if (!File.Exists(jsonfileName))
                                                    {
                                                        // May throw "The process cannot access the file" at following line
                                                        File.Move(txtFile, jsonfileName);
                                                    }
                                                }
                                                catch (Exception)
                                                { }

                                                // Incremented whether or not the rename succeeded,
                                                // so a skipped rename still uses up a number.
                                                m_iJSONFileCount++;

                                                // Depending on number of files service can parse data while processing the ZIP/TEMP files like process the data before processing the TEMP files or run the Service in INTERACT mode
                                                if (m_iJSONFileCount == 999)
                                                {
                                                    // At 999 files the folder is flagged as ready for
                                                    // pickup; AppendAllText adds another "Delete" to the
                                                    // flag if it is already there.
                                                    string strDeleteFlagFile = m_TempFolderPath + "\\DeleteFlag.txt";
                                                    File.AppendAllText(strDeleteFlagFile, "Delete");
                                                }
                                                // The month/day/year and 24-hour time string is
                                                // shared by both status writes so they carry the
                                                // same moment.
                                                string messageToWriteInRegistry = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                                                string messageAdditionalInfo = "Data Collection Successful on : " + messageToWriteInRegistry;
                                                // The first write records a success message under
                                                // AG_COMM; the second records only the timestamp
                                                // under DP_DB. Both run once for every line written.
                                                WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, messageAdditionalInfo);
                                                WriteStatusintoRegistry(ComponentName, CloudComponentName, "DP_DB", "DP_DB", messageToWriteInRegistry);
                                            }
                                        }
                                        //Process all messages without sleeping thread for receive other remaning UDP messages
                                        if (m_TempFolderPath != "")
                                        {
                                            //Fix For Security Issue
                                            if (Directory.Exists(m_TempFolderPath))
                                            {
                                                // The flag is written after every line, even
                                                // filtered ones, once the folder exists. Each folder
                                                // is therefore marked for pickup as soon as it holds
                                                // data, and the next line opens a new folder.
                                                string strDeleteFlagFile = m_TempFolderPath + "\\DeleteFlag.txt";
                                                if (!File.Exists(strDeleteFlagFile))
                                                {
                                                    File.AppendAllText(strDeleteFlagFile, "Delete");
                                                }
                                                // The new folder sits under OutFolderPath, which is
                                                // separate from the OutPutFolderPath used for input.
                                                // It is created only when the next line is written.
                                                m_TempFolderPath = OutFolderPath + "\\" + DateTime.Now.Ticks.ToString();
                                            }
                                        }

                                    }
                                    catch (Exception ex)
                                    {

                                    }

                                }
                            }
                        }
                        // Reached after the loop even if some lines failed inside it, so failed
                        // lines are not read again. An exception that escapes the loop skips this
                        // deletion.
                        if (File.Exists(strPath))
                        {
                            // Deleting the input keeps the next run from writing the same lines
                            // twice.
                            File.Delete(strPath);
                        }
                    }

                }

            }
            catch (Exception ex)
            {
                //To notify an error message 
                if (m_TempFolderPath != "")
                {
                    //Fix For Security Issue
                    if (Directory.Exists(m_TempFolderPath))
                    {
                        // The flag is added only if absent, so this path never appends a second
                        // "Delete" to an existing flag.
                        string strDeleteFlagFile = m_TempFolderPath + "\\DeleteFlag.txt";
                        if (!File.Exists(strDeleteFlagFile))
                        {
                            File.AppendAllText(strDeleteFlagFile, "Delete");
                        }
                    }
                }
                // After the flag is written, StopNotification is raised with ComponentName as the error
                // notification for this component.
                StopNotification(ComponentName);
            }
        }

        #endregion QNAP Turbo NAS

        #region Cohesity

        /// <summary>
        /// Works like the first receiver in this file, with its own device name, input file name
        /// and per-line parser. Filters, output naming, folder rotation, status writes and error
        /// handling behave the same way.
        /// </summary>
        private void UDPReceiverForCohesity(string DeviceName)
        {
            // Non-empty marks a line that passed the filter and must be written.
            string temp = "";
            string[] filterWords = new string[10];
            try
            {
                // Runs before the MessageType check, as in the first receiver.
                GetSelectedColumnValues();
                if (MessageType == "With Column")
                {
                    temp = "";
                    filterWords = new string[10];
                    if (DeviceName == "Cohesity")
                    {
                        //Read filter items 
                        string strFilterPath = OutPutFolderPath + "\\LogFilter.dat";
                        string strTempFilterPath = OutPutFolderPath + "\\LogFilter_temp.txt";

                        // Throws when LogFilter.dat is missing. The outer catch then flags the
                        // folder and raises StopNotification, and the input file is kept for the
                        // next run.
                        File.Copy(strFilterPath, strTempFilterPath, true);
                        if (File.Exists(strTempFilterPath))
                        {
                            string[] strArr = File.ReadAllLines(strTempFilterPath);
                            // Sized to the filter file's line count; zero lines means no line is
                            // filtered.
                            Array.Resize(ref filterWords, strArr.Length);
                            for (int i = 0; i < strArr.Length; i++)
                            {
                                string line = strArr[i];
                                line = line.Trim();
                                // Trim runs before NUL removal, so spaces hidden behind a leading
                                // NUL survive.
                                line = line.Replace("\0", "");
                                filterWords[i] = @line;
                            }
                        }
                        //delete temp filter file 
                        if (File.Exists(strTempFilterPath))
                            File.Delete(strTempFilterPath);

                        // As in the first receiver, no separator is inserted between folder and
                        // file name.
                        string strPath = OutPutFolderPath + "CohesitySyslog.txt";
                        if (File.Exists(strPath))
                        {
                            string[] lines = File.ReadAllLines(strPath);
                            {
                                foreach (string line in lines)
                                {

                                    string strOutput = line;
                                    // NULs are removed before the empty check, so a NUL-only line
                                    // is skipped.
                                    if (strOutput.Contains("\0"))
                                    {
                                        strOutput = strOutput.Replace("\0", "");
                                    }
                                    //Don't Process message if it already contains items which defined into quarantine item file 
                                    if (strOutput != "")
                                    {
                                        // Filtered by substring match against every non-empty
                                        // filter word.
                                        if (!containsWords(strOutput, filterWords))
                                        {
                                            // The same line is passed as both arguments, and the
                                            // parser fills the node fields that are rendered just
                                            // below.
                                            ParseJsonOutPutMessageForCohesityDevice(strOutput, strOutput);
                                            temp = strOutput;
                                        }
                                        else
                                            temp = "";
                                    }
                                    try
                                    {


                                        if (temp != "")
                                        {
                                            // Must follow the parse call so the rendered text
                                            // belongs to this line.
                                            string messages = WriteColumnNameWithValues(nodeWho, nodeWhen, nodeWhat, nodeWhere, nodeFrom, nodeOperation, nodeObjectName, nodeObjectType, nodeSeverity);
                                            //Fix For Security Issue
                                            if (!Directory.Exists(m_TempFolderPath))
                                            {
                                                Directory.CreateDirectory(m_TempFolderPath);
                                            }
                                            // Wraps the counter at each multiple of nLimitFiles
                                            // before it is used in a file name.
                                            if (m_iJSONFileCount % nLimitFiles == 0)
                                                m_iJSONFileCount = 0;

                                            if (!string.IsNullOrEmpty(strOutput))
                                            {
                                                Chilkat.JsonObject json = new Chilkat.JsonObject();
                                                json.Load(messages);
                                                json.EmitCompact = false;
                                                // The two names read Ticks separately, so their tick
                                                // parts can differ.
                                                string txtFile = m_TempFolderPath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".txt";
                                                string jsonfileName = m_TempFolderPath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".json";
                                                try
                                                {
                                                    File.AppendAllText(txtFile, messages);
                                                }
                                                catch (Exception)
                                                {
                                                    // Error handling: switch to a new temp folder
                                                    m_TempFolderPath = OutFolderPath + "\\" + DateTime.Now.Ticks.ToString();

                                                    //Fix For Security Issue
                                                    if (!Directory.Exists(m_TempFolderPath))
                                                    {
                                                        Directory.CreateDirectory(m_TempFolderPath);
                                                    }
                                                    if (m_iJSONFileCount % nLimitFiles == 0)
                                                        m_iJSONFileCount = 0;

                                                    txtFile = m_TempFolderPath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".txt";
                                                    jsonfileName = m_TempFolderPath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".json";
                                                    // A second failure here reaches the per-line catch
                                                    // and this line's output is lost.
                                                    File.AppendAllText(txtFile, messages);
                                                }
                                                try
                                                {
                                                    // An existing .json name, or a failed Move, leaves
                                                    // the text under its .txt name.
                                                    if (!File.Exists(jsonfileName))
                                                    {
                                                        // May throw "The process cannot access the file" at following line
                                                        File.Move(txtFile, jsonfileName);
                                                    }
                                                }
                                                catch (Exception)
                                                { }

                                                // Counts the file even when the rename was skipped.
                                                m_iJSONFileCount++;

                                                // Depending on number of files service can parse data while processing the ZIP/TEMP files like process the data before processing the TEMP files or run the Service in INTERACT mode
                                                if (m_iJSONFileCount == 999)
                                                {
                                                    string strDeleteFlagFile = m_TempFolderPath + "\\DeleteFlag.txt";
                                                    // Reached only when nLimitFiles is at least 999,
                                                    // because smaller limits reset the count before it
                                                    // can get there.
                                                    File.AppendAllText(strDeleteFlagFile, "Delete");
                                                }
                                                string messageToWriteInRegistry = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                                                string messageAdditionalInfo = "Data Collection Successful on : " + messageToWriteInRegistry;
                                                // Status is recorded for every written line, first
                                                // as the success message and then as the bare
                                                // timestamp.
                                                WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, messageAdditionalInfo);
                                                WriteStatusintoRegistry(ComponentName, CloudComponentName, "DP_DB", "DP_DB", messageToWriteInRegistry);
                                            }
                                        }
                                        //Process all messages without sleeping thread for receive other remaning UDP messages
                                        if (m_TempFolderPath != "")
                                        {
                                            //Fix For Security Issue
                                            if (Directory.Exists(m_TempFolderPath))
                                            {
                                                // Written after every line once the folder exists,
                                                // so each folder is closed after its first write.
                                                string strDeleteFlagFile = m_TempFolderPath + "\\DeleteFlag.txt";
                                                if (!File.Exists(strDeleteFlagFile))
                                                {
                                                    File.AppendAllText(strDeleteFlagFile, "Delete");
                                                }
                                                // The next written line creates this new tick-named
                                                // folder under OutFolderPath.
                                                m_TempFolderPath = OutFolderPath + "\\" + DateTime.Now.Ticks.ToString();
                                            }
                                        }

                                    }
                                    catch (Exception ex)
                                    {

                                    }

                                }
                            }
                        }
                        // The input is deleted after the loop even if some lines failed, so those
                        // lines are not retried.
                        if (File.Exists(strPath))
                        {
                            File.Delete(strPath);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                //To notify an error message 
                if (m_TempFolderPath != "")
                {
                    //Fix For Security Issue
                    if (Directory.Exists(m_TempFolderPath))
                    {
                        // The outer catch also flags the current folder so its files can still be
                        // picked up.
                        string strDeleteFlagFile = m_TempFolderPath + "\\DeleteFlag.txt";
                        if (!File.Exists(strDeleteFlagFile))
                        {
                            File.AppendAllText(strDeleteFlagFile, "Delete");
                        }
                    }
                }
                // Raised after the flag, with ComponentName identifying the failing component.
                StopNotification(ComponentName);
            }
        }

        #endregion Cohesity

        #region Endpoint Protector

        /// <summary>
        /// Same flow as the two receivers above, with its own device name, input file name and
        /// per-line parser. The filter list, output files, counter, folder rotation and registry
        /// status are shared with them through the same instance fields.
        /// </summary>
        private void UDPReceiverForEndpointProtector(string DeviceName)
        {
            // Set only for lines that pass the filter; it decides whether output is written.
            string temp = "";
            string[] filterWords = new string[10];
            try
            {
                // Runs before MessageType is tested.
                GetSelectedColumnValues();
                if (MessageType == "With Column")
                {
                    temp = "";
                    filterWords = new string[10];
                    if (DeviceName == "Endpoint Protector")
                    {
                        //Read filter items 
                        string strFilterPath = OutPutFolderPath + "\\LogFilter.dat";
                        string strTempFilterPath = OutPutFolderPath + "\\LogFilter_temp.txt";

                        // A missing LogFilter.dat throws here and sends control to the outer catch
                        // before any line is read.
                        File.Copy(strFilterPath, strTempFilterPath, true);
                        if (File.Exists(strTempFilterPath))
                        {
                            string[] strArr = File.ReadAllLines(strTempFilterPath);
                            // With an empty filter file the array has no entries and every
                            // non-empty line is parsed.
                            Array.Resize(ref filterWords, strArr.Length);
                            for (int i = 0; i < strArr.Length; i++)
                            {
                                string line = strArr[i];
                                line = line.Trim();
                                line = line.Replace("\0", "");
                                filterWords[i] = @line;
                            }
                        }
                        //delete temp filter file 
                        if (File.Exists(strTempFilterPath))
                            File.Delete(strTempFilterPath);

                        // Joined without a separator, so OutPutFolderPath must end with one.
                        string strPath = OutPutFolderPath + "Sysazo-2020-06-01.txt";
                        if (File.Exists(strPath))
                        {
                            string[] lines = File.ReadAllLines(strPath);
                            {
                                foreach (string line in lines)
                                {

                                    string strOutput = line;
                                    // A line of only NULs becomes empty and is skipped.
                                    if (strOutput.Contains("\0"))
                                    {
                                        strOutput = strOutput.Replace("\0", "");
                                    }
                                    //Don't Process message if it already contains items which defined into quarantine item file 
                                    if (strOutput != "")
                                    {
                                        // Any non-empty filter word found as a substring drops the
                                        // whole line.
                                        if (!containsWords(strOutput, filterWords))
                                        {
                                            // The line is given as both the text to split and the
                                            // raw message; the parser sets the node fields used
                                            // below.
                                            ParseJsonOutPutMessageForEndpointProtectorDevice(strOutput, strOutput);
                                            temp = strOutput;
                                        }
                                        else
                                            temp = "";
                                    }
                                    try
                                    {


                                        if (temp != "")
                                        {
                                            // Rendered from the node fields just set, so it must
                                            // stay after the parse call.
                                            string messages = WriteColumnNameWithValues(nodeWho, nodeWhen, nodeWhat, nodeWhere, nodeFrom, nodeOperation, nodeObjectName, nodeObjectType, nodeSeverity);
                                            //Fix For Security Issue
                                            if (!Directory.Exists(m_TempFolderPath))
                                            {
                                                Directory.CreateDirectory(m_TempFolderPath);
                                            }
                                            // With nLimitFiles 500, names cycle through counts
                                            // 0..499.
                                            if (m_iJSONFileCount % nLimitFiles == 0)
                                                m_iJSONFileCount = 0;

                                            if (!string.IsNullOrEmpty(strOutput))
                                            {
                                                Chilkat.JsonObject json = new Chilkat.JsonObject();
                                                json.Load(messages);
                                                json.EmitCompact = false;
                                                string txtFile = m_TempFolderPath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".txt";
                                                string jsonfileName = m_TempFolderPath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".json";
                                                try
                                                {
                                                    // If this append fails, the catch moves to a new
                                                    // folder and tries once more.
                                                    File.AppendAllText(txtFile, messages);
                                                }
                                                catch (Exception)
                                                {
                                                    // Error handling: switch to a new temp folder
                                                    m_TempFolderPath = OutFolderPath + "\\" + DateTime.Now.Ticks.ToString();

                                                    //Fix For Security Issue
                                                    if (!Directory.Exists(m_TempFolderPath))
                                                    {
                                                        Directory.CreateDirectory(m_TempFolderPath);
                                                    }
                                                    if (m_iJSONFileCount % nLimitFiles == 0)
                                                        m_iJSONFileCount = 0;

                                                    txtFile = m_TempFolderPath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".txt";
                                                    jsonfileName = m_TempFolderPath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".json";
                                                    // A second failure drops this line's output through
                                                    // the per-line catch.
                                                    File.AppendAllText(txtFile, messages);
                                                }
                                                try
                                                {
                                                    // The rename happens only when the .json name is
                                                    // free; otherwise the .txt file remains.
                                                    if (!File.Exists(jsonfileName))
                                                    {
                                                        // May throw "The process cannot access the file" at following line
                                                        File.Move(txtFile, jsonfileName);
                                                    }
                                                }
                                                catch (Exception)
                                                { }

                                                // Advanced even if the rename was skipped or failed.
                                                m_iJSONFileCount++;

                                                // Depending on number of files service can parse data while processing the ZIP/TEMP files like process the data before processing the TEMP files or run the Service in INTERACT mode
                                                if (m_iJSONFileCount == 999)
                                                {
                                                    string strDeleteFlagFile = m_TempFolderPath + "\\DeleteFlag.txt";
                                                    // Reached only when nLimitFiles is at least 999.
                                                    File.AppendAllText(strDeleteFlagFile, "Delete");
                                                }
                                                string messageToWriteInRegistry = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                                                string messageAdditionalInfo = "Data Collection Successful on : " + messageToWriteInRegistry;
                                                WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, messageAdditionalInfo);
                                                // The DP_DB entry holds the bare timestamp, while
                                                // the AG_COMM entry above carries the success
                                                // message.
                                                WriteStatusintoRegistry(ComponentName, CloudComponentName, "DP_DB", "DP_DB", messageToWriteInRegistry);
                                            }
                                        }
                                        //Process all messages without sleeping thread for receive other remaning UDP messages
                                        if (m_TempFolderPath != "")
                                        {
                                            //Fix For Security Issue
                                            if (Directory.Exists(m_TempFolderPath))
                                            {
                                                string strDeleteFlagFile = m_TempFolderPath + "\\DeleteFlag.txt";
                                                if (!File.Exists(strDeleteFlagFile))
                                                {
                                                    File.AppendAllText(strDeleteFlagFile, "Delete");
                                                }
                                                // Each line that found the folder present rotates to
                                                // a new tick-named folder.
                                                m_TempFolderPath = OutFolderPath + "\\" + DateTime.Now.Ticks.ToString();
                                            }
                                        }

                                    }
                                    catch (Exception ex)
                                    {

                                    }

                                }
                            }
                        }
                        // Deleted after the loop regardless of per-line failures; an exception
                        // that escapes the loop keeps the file.
                        if (File.Exists(strPath))
                        {
                            File.Delete(strPath);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                //To notify an error message 
                if (m_TempFolderPath != "")
                {
                    //Fix For Security Issue
                    if (Directory.Exists(m_TempFolderPath))
                    {
                        string strDeleteFlagFile = m_TempFolderPath + "\\DeleteFlag.txt";
                        if (!File.Exists(strDeleteFlagFile))
                        {
                            // The flag lets the folder already written be picked up even though
                            // processing stopped.
                            File.AppendAllText(strDeleteFlagFile, "Delete");
                        }
                    }
                }
                // Reported after the folder is flagged, so the files written so far are not left
                // unmarked.
                StopNotification(ComponentName);
            }
        }

        #endregion

        #region Generic Methods

        /// <summary>
        /// Method for checking items which presents into input string
        /// </summary>
        /// <param name="inputstring"></param>
        /// <param name="items"></param>
        /// <returns></returns>
        public static bool containsWords(string inputstring, string[] items)
        {
            // Ends up true as soon as one item is found; stays false when items is empty.
            bool blnReturn = false;

            foreach (string item in items)
            {
                // Null and empty items are skipped because every string contains "", which would
                // otherwise make every input match. The unfilled slots of a fresh filter array are
                // null.
                if (string.IsNullOrEmpty(item))
                    continue;
                // string.Contains(string) is an ordinal, case-sensitive substring test. For
                // example, items {"", "Error"} matches "disk Error" but not "disk error".
                if (inputstring.Contains(item))
                {
                    blnReturn = true;
                    // The first match settles the result, so the remaining items are not examined.
                    break;
                }
            }
            return blnReturn;
        }

        /// <summary>
        /// Serialize received output here, as JSON format is accepted as an input
        /// </summary>
        /// <param name="OutPut"></param>
        public void ProcessIncomingMessages(string OutPut)
        {
            // Stays empty unless a parse happened; empty means nothing is written, though the
            // receive is still re-armed below.
            string temp = "";
            try
            {
                GetSelectedColumnValues();
                // "With Column" parses the raw message directly, with the same text as both
                // arguments.
                if (MessageType == "With Column")
                {
                    ParseJsonOutPutMessage(OutPut, OutPut);
                    temp = OutPut;
                }
                // The two checks are separate ifs. Any MessageType other than these two values
                // leaves temp empty, so the message is dropped without a write.
                if (MessageType == "Without Column")
                {
                    // The message is first converted by ParseJsonOutputMessageWithColumnName. An
                    // empty result means no parse and no write.
                    temp = ParseJsonOutputMessageWithColumnName(OutPut);
                    if (temp != "")
                    {
                        // The converted text is split for values while the raw message is kept for
                        // the full-message option.
                        ParseJsonOutPutMessage(temp, OutPut);
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure before writing flags the current folder so its earlier files can still
                // be collected.
                if (m_TempFolderPath != "")
                {
                    //Fix For Security Issue
                    if (Directory.Exists(m_TempFolderPath))
                    {
                        string strDeleteFlagFile = m_TempFolderPath + "\\DeleteFlag.txt";
                        if (!File.Exists(strDeleteFlagFile))
                        {
                            File.AppendAllText(strDeleteFlagFile, "Delete");
                        }
                    }
                }
                StopNotification(ComponentName);
                // Returning here skips the BeginReceive calls below, so this path does not arm
                // another receive.
                return;
            }
            //Fetch column header into seperate method
            try
            {
                // The messages string is built from nodeWho to nodeSeverity as set by the last parse.
                string messages = WriteColumnNameWithValues(nodeWho, nodeWhen, nodeWhat, nodeWhere, nodeFrom, nodeOperation, nodeObjectName, nodeObjectType, nodeSeverity);
                // Only a message that was actually parsed is written.
                if (temp != "")
                {
                    //Fix For Security Issue
                    if (!Directory.Exists(m_TempFolderPath))
                    {
                        Directory.CreateDirectory(m_TempFolderPath);
                    }
                    // Wraps the file counter at every multiple of nLimitFiles before it is used in
                    // a name.
                    if (m_iJSONFileCount % nLimitFiles == 0)
                        m_iJSONFileCount = 0;

                    // The raw message must be non-empty as well as parsed for a file to be
                    // written.
                    if (!string.IsNullOrEmpty(OutPut))
                    {
                        Chilkat.JsonObject json = new Chilkat.JsonObject();
                        json.Load(messages);
                        json.EmitCompact = false;
                        // Count plus a tick value makes each name. Ticks is read twice, so the
                        // .txt and .json tick parts may differ.
                        string txtFile = m_TempFolderPath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".txt";
                        string jsonfileName = m_TempFolderPath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".json";
                        try
                        {
                            // If this append fails, a new tick-named folder is made under
                            // OutFolderPath and the write is tried once there.
                            File.AppendAllText(txtFile, messages);
                        }
                        catch (Exception ex)
                        {
                            // Error handling: switch to a new temp folder
                            m_TempFolderPath = OutFolderPath + "\\" + DateTime.Now.Ticks.ToString();

                            //Fix For Security Issue
                            if (!Directory.Exists(m_TempFolderPath))
                            {
                                Directory.CreateDirectory(m_TempFolderPath);
                            }
                            if (m_iJSONFileCount % nLimitFiles == 0)
                                m_iJSONFileCount = 0;

                            txtFile = m_TempFolderPath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".txt";
                            jsonfileName = m_TempFolderPath + "\\Sysazo_" + m_iJSONFileCount + "_" + DateTime.Now.Ticks + ".json";
                            // A failure here jumps to the outer catch, which still re-arms the
                            // receive.
                            File.AppendAllText(txtFile, messages);
                        }
                        try
                        {
                            // An existing .json name or a failed Move leaves the text under its
                            // .txt name.
                            if (!File.Exists(jsonfileName))
                            {
                                // May throw "The process cannot access the file" at following line
                                File.Move(txtFile, jsonfileName);
                            }
                        }
                        catch (Exception ex)
                        { }

                        // Counted even when the rename did not happen.
                        m_iJSONFileCount++;

                        // Depending on number of files service can parse data while processing the ZIP/TEMP files like process the data before processing the TEMP files or run the Service in INTERACT mode
                        if (m_iJSONFileCount == 999)
                        {
                            string strDeleteFlagFile = m_TempFolderPath + "\\DeleteFlag.txt";
                            File.AppendAllText(strDeleteFlagFile, "Delete");
                        }
                        // The same timestamp goes into both registry writes below.
                        string messageToWriteInRegistry = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                        string messageAdditionalInfo = "Data Collection Successful on : " + messageToWriteInRegistry;
                        WriteStatusintoRegistry(ComponentName, CloudComponentName, "AG_COMM", ComponentName, messageAdditionalInfo);
                        WriteStatusintoRegistry(ComponentName, CloudComponentName, "DP_DB", "DP_DB", messageToWriteInRegistry);
                    }
                }
                //Process all messages without sleeping thread for receive other remaning UDP messages
                if (m_TempFolderPath != "")
                {
                    //Fix For Security Issue
                    if (Directory.Exists(m_TempFolderPath))
                    {
                        // The flag is written once per folder, after the first message that finds
                        // the folder present.
                        string strDeleteFlagFile = m_TempFolderPath + "\\DeleteFlag.txt";
                        if (!File.Exists(strDeleteFlagFile))
                        {
                            File.AppendAllText(strDeleteFlagFile, "Delete");
                        }
                        // Each received message that finds the folder present moves later output
                        // into a fresh tick-named folder.
                        m_TempFolderPath = OutFolderPath + "\\" + DateTime.Now.Ticks.ToString();
                    }
                }
                // Arms the next asynchronous receive with UDPReceiver as callback and the client
                // as state, so messages keep arriving one after another.
                udp.BeginReceive(new AsyncCallback(UDPReceiver), udp);
            }
            catch (Exception ex)
            {
                // A failed write loses only this event: the receive is armed again, unless the
                // client is closed.
                try
                {
                    udp.BeginReceive(new AsyncCallback(UDPReceiver), udp);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Parse input JSON message
        /// </summary>
        /// <param name="message"></param>
        /// <param name="Message"></param>
        public void ParseJsonOutPutMessage(string message, string Message)
        {
            // Fills nodeWho to nodeSeverity from a syslog line. Values are found by splitting the line and
            // taking the token that follows each configured label. Every failure is swallowed, so
            // whatever nodes were already set remain.
            try
            {                
                // All nine fields are cleared before parsing, so a label not found in this line
                // leaves its field empty rather than holding the previous line's value.
                nodeWho = nodeWhen = nodeWhat = nodeWhere = nodeFrom = nodeOperation = nodeObjectName = nodeObjectType = nodeSeverity = "";
                if (MessageType == "With Column")
                {
                    // The line is split into at most 4 parts. The first three space-separated
                    // tokens are relabelled with the first three column names and Seperator, and
                    // the rest is kept as is. For example, "a b c rest" becomes "C0=a C1=b C2=c
                    // rest" when Seperator is "=". A line with fewer than three spaces throws on
                    // parts[2].
                    string[] parts = message.Split(new char[] { ' ' }, 4);
                    // With fewer than four parts, message stays whole. For example, "a b c" is
                    // kept and so appears again after the labelled header.
                    if (parts.Length == 4)
                    {
                        message = (parts[3]);
                    }
                    string labelledHeader = AllColumnListItems[0] + Seperator + parts[0] + " " + AllColumnListItems[1] + Seperator + parts[1] + " " + AllColumnListItems[2] + Seperator + parts[2] + " ";
                    // The header already ends in a space, so two spaces separate it from the rest;
                    // RemoveEmptyEntries below drops the empty token this leaves.
                    message = labelledHeader + " " + message;
                }
                //Get device name 
                string strDeviceNameFilePath = OutPutFolderPath + "\\DeviceName.dat";
                string strDeviceNameTempFilePath = OutPutFolderPath + "\\DeviceName_temp1.txt";
                // A missing DeviceName.dat throws here. The catch then leaves every field empty,
                // since they were cleared above.
                File.Copy(strDeviceNameFilePath, strDeviceNameTempFilePath, true);
                string strDeviceName = "";
                if (File.Exists(strDeviceNameTempFilePath))
                {
                    string[] strArr = File.ReadAllLines(strDeviceNameTempFilePath);
                    // Only the first line is used, and an empty file throws here with the same
                    // effect.
                    strDeviceName = strArr[0];
                    strDeviceName = strDeviceName.Replace("\0", "");
                }

                //delete temp Device Name Temp file 
                if (File.Exists(strDeviceNameTempFilePath))
                    File.Delete(strDeviceNameTempFilePath);

                string strSpace = "";
                if (MessageType == "With Column")
                {
                    strSpace = " ";
                }
                else { strSpace = "*"; }
                // The line is split on both the space (or "*" in the other mode) and Seperator.
                // For example, with Seperator "=", "user=bob op=OPEN" gives tokens user, bob, op,
                // OPEN, and label "user" yields "bob".
                string[] separators = new string[] { strSpace, Seperator };
                string[] messageTokens = message.Split(separators, StringSplitOptions.RemoveEmptyEntries);
                // "N/A" disables a field, and it stays empty.
                if (ItemInWho != "N/A")
                {
                    // Linq's Contains here compares whole tokens exactly, so a label embedded in a
                    // longer token does not match.
                    if (messageTokens.Contains(ItemInWho))
                    {
                        // Only a label that is a whole token is looked up. A label that is the
                        // last token throws.
                        int index = Array.IndexOf(messageTokens, ItemInWho);
                        nodeWho = messageTokens[index + 1];
                    }
                    // The lookup below runs only when the device name read from DeviceName.dat
                    // equals this exact string.
                    if (strDeviceName == "Dell EMC Isilon")
                    {
                        string strUserName = "";
                        //Get user info from user details file 
                        string userDetailsPath = OutPutFolderPath + "\\UserDetails.txt";
                        // A missing UserDetails.txt skips this pass and goes straight to the
                        // GetUserInfo retry.
                        if (File.Exists(userDetailsPath))
                        {
                            string[] lns = File.ReadAllLines(userDetailsPath);
                            {
                                foreach (string ln in lns)
                                {
                                    string userLine = ln;
                                    userLine = userLine.Replace("\0", "");
                                    // Each line containing nodeWho sets the user name to the text
                                    // between the first ":" and the next ",", and the last such
                                    // line wins. A matching line with no "," after the ":" throws.
                                    if (nodeWho != "" && userLine.Contains(nodeWho))
                                    {
                                        string str = userLine;
                                        // For example, a matching line "id:alice,more" gives
                                        // "alice" (text after the first ":" up to the next ",").
                                        strUserName = str.Substring(str.IndexOf(":") + 1);
                                        strUserName = strUserName.Substring(0, strUserName.IndexOf(","));
                                    }
                                }
                            }
                        }
                        if (strUserName == "")
                        {
                            // When no match is found, GetUserInfo is called with OutPutFolderPath
                            // and the lookup is repeated. If it still finds nothing, nodeWho ends up
                            // empty.
                            GetUserInfo(OutPutFolderPath);
                            if (File.Exists(userDetailsPath))
                            {
                                string[] lns = File.ReadAllLines(userDetailsPath);
                                {
                                    foreach (string ln in lns)
                                    {
                                        string userLine = ln;
                                        userLine = userLine.Replace("\0", "");
                                        if (nodeWho != "" && userLine.Contains(nodeWho))
                                        {
                                            string str = userLine;
                                            strUserName = str.Substring(str.IndexOf(":") + 1);
                                            strUserName = strUserName.Substring(0, strUserName.IndexOf(","));
                                        }
                                    }
                                }
                            }
                        }
                        // Replaces the token value even when no user name was found, so the field
                        // becomes empty in that case.
                        nodeWho = strUserName;
                    }
                }

                if (ItemInWhen != "N/A")
                {
                    // This check tests the label as a substring of the whole message rather than
                    // as a token. If the label occurs only inside a longer token, IndexOf gives -1
                    // and index + 1 is 0, so the first token is taken.
                    if (message.Contains(ItemInWhen))
                    {
                        int index = Array.IndexOf(messageTokens, ItemInWhen);
                        nodeWhen = messageTokens[index + 1];
                    }
                    else
                        nodeWhen = messageTokens[0];

                    if (nodeWhen.Contains("<"))
                    {
                        // A leading "<n>" priority is removed and mapped through GetSeverity into
                        // nodeSeverity. For example, "<134>Jan" gives int.Parse("134") and nodeWhen "Jan".
                        // A "<" with no ">" after it, or a value that is not a number, throws.
                        int priorityEnd = nodeWhen.IndexOf('>', 0);
                        string priority = nodeWhen.Substring(0, priorityEnd);
                        // Substring kept "<134"; removing the first character leaves the digits
                        // for int.Parse.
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
                        // Holds the token after the label unless the full-message option below
                        // replaces it.
                        nodeWhat = messageTokens[index + 1];
                    }
                    if (ItemInWhat.Contains("CompleteSysLogMessage"))
                    {
                        // The second argument, the unsplit original message, is used rather than
                        // the relabelled text, so the header added in "With Column" mode is not
                        // included.
                        nodeWhat = Message;
                        // TrimEnd removes any trailing run of the newline characters, not only one
                        // complete newline sequence.
                        nodeWhat = nodeWhat.TrimEnd(Environment.NewLine.ToCharArray());
                    }
                }

                if (ItemInWhere != "N/A")
                {
                    if (messageTokens.Contains(ItemInWhere))
                    {
                        int index = Array.IndexOf(messageTokens, ItemInWhere);
                        // The value is the single token after the label, so a value containing a
                        // separator is cut at it.
                        nodeWhere = messageTokens[index + 1];
                    }
                }


                if (ItemInFrom != "N/A")
                {
                    if (messageTokens.Contains(ItemInFrom))
                    {
                        int index = Array.IndexOf(messageTokens, ItemInFrom);
                        // Left empty when the label is absent from the tokens.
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
                    //Based on customer requirement, need to get CREATED event instead of OPEN
                    if (strDeviceName == "Dell EMC Isilon")
                    {
                        // "CREATED" is a substring test on the whole message, so it can match
                        // anywhere in the line.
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
                        // Only the token right after the label is taken; the rest of a multi-token
                        // value is lost.
                        nodeObjectName = messageTokens[index + 1];
                    }
                }
                if (ItemInObjectType != "N/A")
                {
                    if (messageTokens.Contains(ItemInObjectType))
                    {
                        int index = Array.IndexOf(messageTokens, ItemInObjectType);
                        // Holds the token after the label unless the override below applies.
                        nodeObjectType = messageTokens[index + 1];
                    }

                    //Based on customer requirement passing "Folder" as object type when Folder is accessed (DIR is not a proper object type)
                    if (strDeviceName == "Dell EMC Isilon")
                    {
                        // A substring test: any "DIR" anywhere in the message, including inside a
                        // longer word, sets the type and overrides the token value.
                        if (message.Contains("DIR"))
                        {
                            nodeObjectType = "Folder";
                        }
                    }
                }
            }
            catch (Exception ex) { }
        }



        #endregion
    }
}
