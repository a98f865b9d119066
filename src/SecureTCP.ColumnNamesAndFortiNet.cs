/*
 * Turns one raw log line into either a flat string of name-value pairs joined by "*", or a set of
 * string fields from nodeWho to nodeSeverity. ParseJsonOutputMessageWithColumnName first reads a
 * device name from DeviceName.dat in OutPutFolderPath and picks a parser by it. "vmware" lines are
 * taken apart by keyword and word position. Lines from other devices have their Seperator-joined
 * values matched in order to the names in AllColumnListItems. Both methods depend on class state
 * (AllColumnListItems, Seperator, OutPutFolderPath and the ItemIn* keys), which must be set before
 * they are called. Their parsing runs inside catch-all handlers that keep whatever was built
 * before the failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using ConnectorInterfaces;
using Chilkat;
using System.Dynamic;
using Newtonsoft.Json;

namespace Clouds
{
    public partial class SecureTCP: IConnector
    {
        /// <summary>
        /// Returns the formatted line, or "" when it should be dropped. That happens when the
        /// device file can't be read, when a vmware line lacks " Event " or the keywords below, or
        /// when its event is "Creating". If parsing throws part way, the pairs appended so far are
        /// returned, so callers can get a string with only some columns.
        /// </summary>
        public string ParseJsonOutputMessageWithColumnName(string message)
        {
            // The device name is read from a copy of DeviceName.dat rather than the file itself,
            // and the copy is deleted after reading.
            string DeviceNamePath = OutPutFolderPath + "\\DeviceName.dat";
            string tempdeviceName = OutPutFolderPath + "\\DeviceName_temp.txt";
            string deviceName = "";
            try
            {
                // The overwrite flag lets the copy succeed even when a temp file from an earlier
                // call still exists.
                File.Copy(DeviceNamePath, tempdeviceName, true);
                if (File.Exists(tempdeviceName) == true)
                {

                    string[] devicename = File.ReadAllLines(tempdeviceName);
                    // Only the first line is used. An empty file makes index 0 throw, which the
                    // catch below turns into "".
                    deviceName = devicename[0];
                    // NUL characters are stripped so that the exact, case-sensitive comparisons
                    // with "vmware" and "Dell EMC Isilon" can match.
                    deviceName = deviceName.Replace("\0", "");
                }
            }
            catch(Exception ex)
            {
                // Any failure here, including a missing DeviceName.dat, drops the whole message.
                return "";
            }
            if (File.Exists(tempdeviceName) == true)
            {
                File.Delete(tempdeviceName);
            }
            
            string FormattedMessage = "";
            // The vmware branch writes "=" between names and values itself, while the other branch
            // uses Seperator.
            if (deviceName== "vmware")
            {
                
                try
                {
                    
                    // A vmware line without " Event " falls to the else near the end of this
                    // branch and returns "".
                    if (message.Contains(" Event "))
                    {
                        string[] messages = Regex.Split(message, Environment.NewLine);
                        // Trailing carriage-return and line-feed characters are removed, so the
                        // last word picked from event3 below carries no line ending.
                        message = message.TrimEnd(Environment.NewLine.ToCharArray());
                        string[] messageMulltiline = Regex.Split(message, Environment.NewLine);
                        // Lines with user=, logged or unreachable are parsed here. Lines with vpxd
                        // but none of those go to the other parser, and anything else is dropped.
                        // A line matching both tests is handled here because this test comes
                        // first.
                        if (message.Contains(" Event ") && (message.Contains(" user=") || message.Contains(" logged ") || message.Contains(" unreachable")))
                        {
                                // IndexOf finds the first "Event" anywhere in the line, which need
                                // not be the same occurrence that passed the " Event " test.
                                int IndexofEvent = message.IndexOf("Event");

                                int IndexofEventOccurrence = message.IndexOf(' ', (message.IndexOf(' ') + 1));

                                string[] spaceSeparator = { " " }; // What to seperate by 
                                // With a count of 10 and empty entries removed, the line yields at
                                // most ten words, and the tenth holds the whole remainder. Fewer
                                // than nine words make index 8 throw, and the catch then returns
                                // "", since nothing has been appended yet.
                                String[] resultInAction = message.Split(spaceSeparator, 10, StringSplitOptions.RemoveEmptyEntries);
                                String actionWord = resultInAction[8].Replace("]", "");

                                // event2 is the text after the first ":" that follows "Event",
                                // skipping the colon and the one character after it. For "...
                                // Event 42: vm01 on host esx1 in DC1 is starting" it is "vm01 on
                                // host esx1 in DC1 is starting".
                                string Event1 = message.Substring(IndexofEvent);
                                IndexofEvent = Event1.IndexOf(":");
                                string event2 = Event1.Substring(IndexofEvent + 2);

                                // Unlike the split above, empty entries are kept, so a double
                                // space adds an empty word and shifts every index-based pick
                                // below.
                                string[] event3 = event2.Split(spaceSeparator, StringSplitOptions.None);


                                // For a login whose ninth word is "Event", the user part of
                                // event2's second word, cut before "@", replaces it as column 6.
                                // With no "@", Substring(0, -1) throws and the catch returns "".
                                if (actionWord == "Event" && event2.Contains("logged in "))
                                {
                                    actionWord = event3[1];
                                    int IndexofUser = actionWord.IndexOf("@");

                                    actionWord = actionWord.Substring(0, IndexofUser);
                                    actionWord = AllColumnListItems[6] + "=" + actionWord;
                                }

                                // The base record maps words 0, 1, 2 and 4 to columns 0 to 3,
                                // skips words 3 and 5, and appends words 6 and 7 and actionWord
                                // without column names. Exactly one branch below then adds columns
                                // 7 to 10. Branches are tested in order and the first match wins,
                                // so a line holding both "starting" and "logged in" is treated as
                                // start/stop.
                                FormattedMessage =
                                    AllColumnListItems[0]
                                    + "=" + resultInAction[0]
                                    + "*" + AllColumnListItems[1] + "=" + resultInAction[1]
                                    + "*" + AllColumnListItems[2] + "=" + resultInAction[2]
                                    + "*" + AllColumnListItems[3] + "=" + resultInAction[4]
                                    + "*" + resultInAction[6] + "*" + resultInAction[7] + "*" + actionWord + "*";

                                //If start|stop|sucessfully start / stop

                                if (event2.Contains("stopping") || event2.Contains("starting") || event2.Contains("suspended") || event2.Contains("resumed"))
                                {
                                    // Worked example for event2 "vm01 on host esx1 in DC1 is
                                    // starting", split into 8 words. Column 7 is the last word,
                                    // "starting". Column 8 is the text before "on", "vm01". Column
                                    // 9 is " host esx1", which becomes "esx1" once "host" is
                                    // removed and the value trimmed. Column 10 is word 8-3=5,
                                    // "DC1".
                                    FormattedMessage = FormattedMessage
                                   + AllColumnListItems[7] + "="
                                   + event3[event3.Length - 1]
                                   + "*";
                                    int indexOfon = event2.IndexOf("on");

                                    string runMachineName = event2.Substring(0, indexOfon);
                                    runMachineName = runMachineName.Trim();


                                    FormattedMessage = FormattedMessage
                                       + AllColumnListItems[8] + "="
                                       + runMachineName
                                       + "*";



                                    int IndexOfon = event2.IndexOf("on") + "on".Length;
                                    int Indexofin = event2.IndexOf(" in ");

                                    // If " in " is missing, Indexofin is -1 and the length goes
                                    // negative, so Substring throws and the columns appended so
                                    // far are returned.
                                    string DestinationMachine = event2.Substring(IndexOfon, Indexofin - IndexOfon);
                                    DestinationMachine = DestinationMachine.Trim();

                                    if (DestinationMachine.StartsWith("host "))
                                    {
                                        // Only the word "host" is removed here; the space after it
                                        // is cut by the Trim that follows.
                                        DestinationMachine = DestinationMachine.Remove(0, "host".Length);
                                    }
                                    DestinationMachine = DestinationMachine.Trim();
                                    FormattedMessage = FormattedMessage
                                       + AllColumnListItems[9] + "="
                                       + DestinationMachine + "*";


                                    // Column 10 is the third word from the end of event2.
                                    FormattedMessage = FormattedMessage
                                     + AllColumnListItems[10] + "="
                                     + event3[event3.Length - 3]
                                     + "*";

                                }
                                else if (event2.Contains(" logged out ") || event2.Contains("logged in"))
                                {
                                    // The two checks are independent. Each needs spaces around the
                                    // phrase, so an event2 ending in "logged in" enters this
                                    // branch but adds no column 7.
                                    if (event2.Contains(" logged out "))
                                    {
                                        FormattedMessage = FormattedMessage
                                     + AllColumnListItems[7] + "=" + "logged out" + "*";

                                    }
                                    if (event2.Contains(" logged in "))
                                    {
                                        FormattedMessage = FormattedMessage
                                     + AllColumnListItems[7] + "=" + "logged in" + "*";

                                    }



                                    // Column 8 is the first two words of event2 joined by a space,
                                    // for example a user and the next word.
                                    FormattedMessage = FormattedMessage
                                   + AllColumnListItems[8] + "="
                                   + event3[0]
                                   + " "
                                   + event3[1]
                                   + "*";


                                }

                                else if (event2.Contains(" reboot "))
                                {
                                    // Fixed positions are used here: column 8 is the fifth word,
                                    // and columns 9 and 10 are the third-from-last and last words.
                                    // An event2 of fewer than five words throws at event3[4].
                                    FormattedMessage = FormattedMessage
                                      + AllColumnListItems[7] + "=" + "reboot" + "*";

                                    FormattedMessage = FormattedMessage
                                      + AllColumnListItems[8] + "="
                                      + event3[4]
                                      + "*";

                                    FormattedMessage = FormattedMessage
                                      + AllColumnListItems[9] + "="
                                     + event3[event3.Length - 3]
                                     + "*"

                                     + AllColumnListItems[10] + "="
                                     + event3[event3.Length - 1]
                                     + "*";

                                }
                                else if (event2.Contains(" shut down "))
                                {


                                    // This case cuts columns 8 to 10 from between phrases instead
                                    // of taking words by position.
                                    if (event2.Contains(" Failed to power off the virtual machine"))
                                    {
                                        FormattedMessage = FormattedMessage
                                     + AllColumnListItems[7] + "=" + "shut down" + "*";

                                        int indexOfcannot = event2.IndexOf("cannot");

                                        // Everything before "cannot" is kept untrimmed, so column
                                        // 8 keeps its trailing space.
                                        string failedMachineName = event2.Substring(0, indexOfcannot);
                                        FormattedMessage = FormattedMessage
                                          + AllColumnListItems[8] + "="
                                          + failedMachineName
                                          + "*";


                                        // Column 9 runs from just after the first "the" in event2
                                        // to the first " on ", trimmed.
                                        int IndexOfthe = event2.IndexOf("the") + "the".Length;
                                        int Indexofon = event2.IndexOf(" on ");

                                        string errorSource = event2.Substring(IndexOfthe, Indexofon - IndexOfthe);
                                        errorSource = errorSource.Trim();
                                        FormattedMessage = FormattedMessage
                                          + AllColumnListItems[9] + "="
                                          + errorSource
                                          + "*";


                                        // Column 10 runs from just after the first "on" to the
                                        // first " in ", trimmed. A missing " in " makes Substring
                                        // throw, and the earlier columns are returned.
                                        int IndexOfon = event2.IndexOf("on") + "on".Length;
                                        int Indexofin = event2.IndexOf(" in ");

                                        string operatedFolder = event2.Substring(IndexOfon, Indexofin - IndexOfon);
                                        operatedFolder = operatedFolder.Trim();


                                        FormattedMessage = FormattedMessage
                                         + AllColumnListItems[10] + "="
                                         + operatedFolder
                                         + "*";


                                    }
                                    else
                                    {
                                        FormattedMessage = FormattedMessage
                                   + AllColumnListItems[7] + "=" + "shut down" + "*";



                                        // Ordinary shut-downs use the same positions as logins for
                                        // column 8, and the same as reboots for columns 9 and 10.
                                        FormattedMessage = FormattedMessage
                                       + AllColumnListItems[8] + "="
                                       + event3[0]
                                       + " "
                                       + event3[1] + "*";


                                        FormattedMessage = FormattedMessage
                                        + AllColumnListItems[9] + "="
                                        + event3[event3.Length - 3]
                                        + "*"

                                        + AllColumnListItems[10] + "="
                                        + event3[event3.Length - 1]
                                        + "*";
                                    }


                                }
                                else if (event2.Contains("Reconfigured"))
                                {
                                    FormattedMessage = FormattedMessage
                                   + AllColumnListItems[7] + "=" + "Reconfigured" + "*";

                                 
                                    int IndexOfReconfigured = event2.IndexOf("Reconfigured") + "Reconfigured".Length;
                                    int Indexofon = event2.IndexOf(" on ");

                                    // The text between "Reconfigured" and " on " is not trimmed,
                                    // so "Reconfigured vm01 on ..." gives " vm01" with its leading
                                    // space.
                                    string resources = event2.Substring(IndexOfReconfigured, Indexofon - IndexOfReconfigured);
                                    FormattedMessage = FormattedMessage
                                       + AllColumnListItems[8] + "="
                                       + resources
                                       + "*";


                                    FormattedMessage = FormattedMessage
                                      + AllColumnListItems[9] + "="
                                      + event3[event3.Length - 3]
                                      + "*"
                                      + AllColumnListItems[10] + "="
                                      + event3[event3.Length - 1]
                                      + "*";


                                }
                                else if (event2.Contains("Renamed"))
                                {
                                    FormattedMessage = FormattedMessage
                                     + AllColumnListItems[7] + "=" + "Renamed" + "*";


                                    int IndexOfRenamed = event2.IndexOf("Renamed") + "Renamed".Length;
                                    int Indexofon = event2.IndexOf(" from ");

                                    // Column 8 is the untrimmed text between "Renamed" and " from
                                    // ".
                                    string Oldmachinename = event2.Substring(IndexOfRenamed, Indexofon - IndexOfRenamed);
                                    FormattedMessage = FormattedMessage
                                       + AllColumnListItems[8] + "="
                                       + Oldmachinename
                                       + "*";



                                    // Column 9 runs from the first "to" in event2 to " in ". The
                                    // index variables from the step above are reused for the new
                                    // bounds.
                                    IndexOfRenamed = event2.IndexOf("to") + "to".Length;
                                    Indexofon = event2.IndexOf(" in ");

                                    string NewMachineName = event2.Substring(IndexOfRenamed, Indexofon - IndexOfRenamed);
                                    NewMachineName = NewMachineName.Trim();
                                    FormattedMessage = FormattedMessage
                                       + AllColumnListItems[9] + "="
                                       + NewMachineName
                                       + "*";



                                    // Column 10 is the last word of event2.
                                    FormattedMessage = FormattedMessage
                                       + AllColumnListItems[10] + "="
                                       + event3[event3.Length - 1]
                                      + "*";

                                   
                                }
                                else if (event2.Contains(" reset"))
                                {
                                    FormattedMessage = FormattedMessage
                                     + AllColumnListItems[7] + "=" + "reset" + "*";

                                    int indexOfon = event2.IndexOf("on");

                                    // Column 8 is the text before the first "on", trimmed, as in
                                    // the start/stop case.
                                    string VM_Machine_Name = event2.Substring(0, indexOfon);
                                    VM_Machine_Name = VM_Machine_Name.Trim();


                                    FormattedMessage = FormattedMessage
                                       + AllColumnListItems[8] + "="
                                       + VM_Machine_Name
                                       + "*";

                                    // Reset lines take column 9 from the fifth word from the end
                                    // and column 10 from the third word from the end.
                                    FormattedMessage = FormattedMessage
                                     + AllColumnListItems[9] + "="
                                     + event3[event3.Length - 5]
                                     + "*"
                                     + AllColumnListItems[10] + "="
                                     + event3[event3.Length - 3]
                                     + "*";
                                }
                                else if (event2.Contains(" unreachable"))
                                {
                                    FormattedMessage = FormattedMessage
                                    + AllColumnListItems[7] + "=" + "Remote logging" + "*";

                                    // Column 8 is the third word of event2. Columns 9 and 10 are
                                    // fixed, and column 10 is left empty.
                                    FormattedMessage = FormattedMessage
                                       + AllColumnListItems[8] + "="
                                       + event3[2]
                                       + "*";
                                    FormattedMessage = FormattedMessage
                                      + AllColumnListItems[9] + "=" + "unreachable" + "*"
                                      + AllColumnListItems[10] + "=" + "*";
                                }
                                else if (event2.Contains("Permission"))
                                {

                                    int indexOffor = event2.IndexOf("for");

                                    // Column 7 is the trimmed text before the first "for".
                                    string role = event2.Substring(0, indexOffor);
                                    role = role.Trim();


                                    FormattedMessage = FormattedMessage
                                       + AllColumnListItems[7] + "="
                                       + role
                                       + "*";

                                    int indexOfafterfor = event2.IndexOf("for") + "for".Length;
                                    int indexOfon = event2.IndexOf(" on ");

                                    // Column 8 runs from just after "for" up to " on ". It is not
                                    // trimmed, so it starts with a space.
                                    string Username = event2.Substring(indexOfafterfor, indexOfon - indexOfafterfor);



                                    FormattedMessage = FormattedMessage
                                      + AllColumnListItems[8] + "="
                                      + Username
                                      + "*";

                                    FormattedMessage = FormattedMessage
                                      + AllColumnListItems[9] + "=" + "role" + "*"
                                      + AllColumnListItems[10] + "=" + " " + "*";


                                }
                                else if (event2.Contains("Account"))
                                {
                                    int indexOfafterfor = event2.IndexOf("was") + "was".Length;
                                    int indexOfon = event2.IndexOf(" on ");

                                    // Column 7 is the untrimmed text between "was" and the first "
                                    // on ". Column 8 is the trimmed text between "Account" and "
                                    // was ".
                                    string UserStatus = event2.Substring(indexOfafterfor, indexOfon - indexOfafterfor);

                                    FormattedMessage = FormattedMessage
                                     + AllColumnListItems[7] + "="
                                     + UserStatus
                                     + "*";

                                    indexOfafterfor = event2.IndexOf("Account") + "Account".Length;
                                    indexOfon = event2.IndexOf(" was ");

                                    string UserName = event2.Substring(indexOfafterfor, indexOfon - indexOfafterfor);
                                    UserName = UserName.Trim();

                                    FormattedMessage = FormattedMessage
                                      + AllColumnListItems[8] + "="
                                      + UserName
                                      + "*";

                                    FormattedMessage = FormattedMessage
                                     + AllColumnListItems[9] + "=" + "Account" + "*"
                                     + AllColumnListItems[10] + "=" + " " + "*";

                                }
                                else if (event2.Contains("Password "))
                                {

                                    int indexOfafterfor = event2.IndexOf("was") + "was".Length;
                                    int indexOfon = event2.IndexOf(" for ");

                                    // Column 7 is the text between "was" and " for ", prefixed
                                    // with "Password ". It keeps the leading space that follows
                                    // "was".
                                    string PasswordReset = event2.Substring(indexOfafterfor, indexOfon - indexOfafterfor);
                                    PasswordReset = "Password " + PasswordReset;

                                    FormattedMessage = FormattedMessage
                                     + AllColumnListItems[7] + "="
                                     + PasswordReset
                                     + "*";

                                    indexOfafterfor = event2.IndexOf("account") + "account".Length;
                                    indexOfon = event2.IndexOf(" on ");

                                    // Column 8 runs from after "account", lower-case, to " on ",
                                    // so this branch also needs that word. Without it IndexOf
                                    // gives -1, and the text from index 6 is taken instead.
                                    string UserName = event2.Substring(indexOfafterfor, indexOfon - indexOfafterfor);
                                    UserName = UserName.Trim();

                                    FormattedMessage = FormattedMessage
                                      + AllColumnListItems[8] + "="
                                      + UserName
                                      + "*";

                                    FormattedMessage = FormattedMessage
                                   + AllColumnListItems[9] + "=" + "User" + "*"
                                   + AllColumnListItems[10] + "=" + " " + "*";

                                }
                                else if (event2.Contains("enabled"))
                                {
                                    FormattedMessage = FormattedMessage
                                     + AllColumnListItems[7] + "=" + "enabled" + "*";

                                    // Column 8 is only the first word. Columns 9 and 10 hold a
                                    // single space rather than being empty.
                                    FormattedMessage = FormattedMessage
                                     + AllColumnListItems[8] + "="
                                     + event3[0]
                                     + "*";


                                    FormattedMessage = FormattedMessage
                                      + AllColumnListItems[9] + "=" + " " + "*"
                                      + AllColumnListItems[10] + "=" + " " + "*";
                                }
                                else if (event2.Contains("Firewall"))
                                {
                                    string FirewallRule = "";
                                    string inputline = event2;


                                    // The lazy pattern matches each single-quoted run, quotes
                                    // included, and the loop keeps the last one. With no quotes,
                                    // FirewallRule stays empty.
                                    Regex re = new Regex("'" + ".*?" + "'");
                                    MatchCollection matches = re.Matches(inputline);
                                    foreach (var match1 in matches)
                                    {
                                        FirewallRule = match1.ToString();
                                    }

                                    FormattedMessage = FormattedMessage
                                     + AllColumnListItems[7] + "="
                                    + FirewallRule
                                     + "*";


                                    int indexof = event2.IndexOf(" set ");
                                    // Column 8 runs from " set " to the first occurrence of
                                    // event2's last word. Substring throws if that word first
                                    // appears before " set ", or if " set " is absent.
                                    int Indexofrule = event2.IndexOf(event3[event3.Length - 1]);

                                    string Firewallcnfigstatus = event2.Substring(indexof, Indexofrule - indexof);
                                    Firewallcnfigstatus = Firewallcnfigstatus.Trim();
                                    FormattedMessage = FormattedMessage
                                        + AllColumnListItems[8] + "="
                                        + Firewallcnfigstatus
                                        + "*";

                                    FormattedMessage = FormattedMessage
                                      + AllColumnListItems[9] + "=" + "Firewall configuration" + "*"
                                      + AllColumnListItems[10] + "=" + " " + "*";


                                }
                                else
                                {

                                    // For any other event, column 7 is the first word of event2.
                                    FormattedMessage = FormattedMessage
                            + AllColumnListItems[7] + "="
                            + event3[0]
                            + "*";


                                    // "Creating" events are dropped even though the base columns
                                    // were already built.
                                    if (event3[0] == "Creating")
                                    {
                                        FormattedMessage = "";
                                        return FormattedMessage;
                                    }
                                    if (event3[0] == "Created")
                                    {
                                        int IndexOfCreated = event2.IndexOf("Created") + "Created".Length;
                                        int Indexofon = event2.IndexOf(" on ");

                                        // For "Created", column 8 is the untrimmed text up to " on
                                        // ". Every other fallback event gets a single space.
                                        string resources = event2.Substring(IndexOfCreated, Indexofon - IndexOfCreated);
                                        FormattedMessage = FormattedMessage
                                       + AllColumnListItems[8] + "="
                                       + resources
                                       + "*";
                                    }
                                    else
                                    {
                                        FormattedMessage = FormattedMessage + AllColumnListItems[8] + "=" + " " + "*";
                                    }
                                    FormattedMessage = FormattedMessage + AllColumnListItems[9] + "=" + " " + "*" + AllColumnListItems[10] + "=" + " " + "*";

                                }

                        }
                        else if (message.Contains(" Event ") && message.Contains(" vpxd "))
                        {
                            // vpxd lines are passed to the vmware parser, with the trimmed line
                            // given as both arguments.
                            FormattedMessage = ParseJsonOutPutMessageForvmwareDevice(message, message);

                        }
                        else
                        {
                            FormattedMessage = "";
                            return FormattedMessage;
                        }

                    }
                        else
                        {

                            FormattedMessage = "";
                            return FormattedMessage;
                        }
                    
                }
                catch (Exception ex)
                {
                    // Whatever was appended before the exception is returned, so the result may
                    // end after any column.
                    return FormattedMessage;
                }
            }
            else
            {
                try
                {
                    
                    string[] spaceSeparator = { " " }; // What to seperate by 
                    // The line is split into at most four parts on single spaces, and the fourth
                    // holds the rest. With fewer than three parts, parts[2] throws and the catch
                    // returns "".
                    String[] parts = message.Split(spaceSeparator, 4, StringSplitOptions.None);

                    FormattedMessage = (AllColumnListItems[0] + Seperator + parts[0] + "*" + AllColumnListItems[1] + Seperator + parts[1] + "*" + AllColumnListItems[2] + Seperator + parts[2] + "*");

                    // Every part that contains Seperator is split and mapped, and each one
                    // restarts the mapping at column 3. That includes the first three parts, which
                    // have already been written as columns 0 to 2.
                    foreach (string value1 in parts)
                    {
                        if (value1.Contains(Seperator))
                        {

                            var columnsize = AllColumnListItems.Count;
                            string[] columnSeparator = { Seperator }; // What to seperate by 
                            String[] result = value1.Split(columnSeparator, StringSplitOptions.None);
                            string ColumnName = "";
                            int k = 3;

                            for (int i1 = 0; i1 < result.Length; i1++)
                            {
                                // Value i1 gets column k + i1. More values than columns makes the
                                // list index throw, and the catch returns the pairs written so
                                // far.
                                ColumnName = AllColumnListItems[k + i1];
                                if (deviceName == "Dell EMC Isilon")
                                {
                                    // For Isilon lines, an all-digit value at position 8 or 11 is
                                    // dropped, and lowering k passes its column to the next value.
                                    // With k=3, column 11 is skipped at i1=8 and then given to
                                    // i1=9 (2+9). An empty value counts as all-digit.
                                    if (i1 == 8 && result[i1].All(Char.IsDigit))
                                    {
                                        k= k - 1;
                                    }
                                    else if (i1 == 11 && result[i1].All(Char.IsDigit))
                                    {
                                        k = k - 1;
                                    }
                                    else
                                    {
                                        FormattedMessage = FormattedMessage + ColumnName + Seperator + result[i1] + "*";
                                    }
                                    
                                }
                                else
                                {
                                    FormattedMessage = FormattedMessage + ColumnName + Seperator + result[i1] + "*";
                                }
                            }
                        }
                    }
                   
                }
                catch (Exception ex)
                {
                    return FormattedMessage;
                }

            }
            // For the non-vmware branch this is the base columns 0 to 2 followed by every mapped
            // pair, each ending in "*".
            return FormattedMessage;
        }
        /// <summary>
        /// Results go into the fields nodeWho to nodeSeverity rather than a return value: who, when, what,
        /// where, from, operation, object name, object type and severity. Any exception is
        /// swallowed and leaves the nodes filled up to that point.
        /// </summary>
        public  void ParseJsonOutPutMessageForFortiNetDevice(string message, string Message)
        {
            try
            {
               
                // All nodes are cleared first, so a parse that fails part way never leaves values
                // from a previous message.
                nodeWho = nodeWhen = nodeWhat = nodeWhere = nodeFrom = nodeOperation = nodeObjectName = nodeObjectType = nodeSeverity = "";
                var msg_str = "";
                var user_str = "";
                if (message.Contains("msg="))
                {

                    string open = "msg=", close = "\"";
                    int start = message.IndexOf(open, 0) + open.Length;
                    // The search for the closing quote starts one past the value start, so the
                    // quote right after "msg=" is not taken as the end. For msg="Admin login" the
                    // cut is "Admin login with a leading quote, which the Replace removes. With no
                    // later quote, end is -1, Substring throws, and every node stays empty.
                    int end = message.IndexOf(close, start + 1);
                    msg_str = message.Substring(start, end - start);
                    if (msg_str.Contains("\""))
                    {
                        msg_str = msg_str.Replace("\"", "");
                    }
                }
                if (message.Contains("user="))
                {

                    string open = "user=", close = "\"";
                    int start = message.IndexOf(open, 0) + open.Length;
                    int end = message.IndexOf(close, start + 1);
                    // The user value is cut the same way as msg, ending at the next quote anywhere
                    // after "user=".
                    user_str = message.Substring(start, end - start);
                    if (user_str.Contains("\""))
                    {
                        user_str = user_str.Replace("\"", "");
                    }
                }
                if (message.Contains("\""))
                {
                    // Quotes are stripped from the working copy before splitting. The second
                    // parameter, Message, keeps the original text.
                    message = message.Replace("\"", "");
                }
                string seperator = " ";
                // Splitting on both spaces and Seperator turns a key joined to its value into two
                // adjacent words, which is why each lookup below takes index + 1.
                string[] substrings = message.Split(new string[] { seperator, Seperator }, StringSplitOptions.RemoveEmptyEntries);


                // "N/A" disables a field. The value is the token after the exact key token, while
                // the Contains test only checks for a substring anywhere; a key that is no token
                // leaves the node empty.
                if (ItemInWho!="N/A" && message.Contains(ItemInWho))
                {
                    // If the key is the last word, index + 1 runs past the end and throws. The
                    // catch then leaves this node and all later ones empty.
                    int indexInWho = Array.IndexOf(substrings, ItemInWho);
                    if (indexInWho != -1)
                        nodeWho = substrings[indexInWho + 1];
                    // For msg and user, the full quoted value from above replaces the single word
                    // taken by position, which would hold only the first word of a multi-word
                    // value.
                    if (ItemInWho == "msg")
                    {
                        nodeWho = msg_str;
                    }

                    if (ItemInWho == "user")
                    {
                        nodeWho = user_str;
                    }
                }
                // The severity in nodeSeverity is filled only when a "when" key is configured. Otherwise
                // it stays empty.
                if(ItemInWhen != "N/A")
                {
                    if (ItemInWhen == "datetime")
                    {
                        // The "datetime" key ignores its own position and joins words 1 and 3,
                        // skipping word 2.
                        nodeWhen = substrings[1] + " " + substrings[3];
                    }
                    else
                    {
                        int indexInWhen = Array.IndexOf(substrings, ItemInWhen);
                        if (indexInWhen != -1)
                            nodeWhen = substrings[indexInWhen + 1];
                    }
                    if (substrings[0].Contains("<"))
                    {
                        // For a first word such as "<189>...", the text up to '>' is "<189".
                        // Dropping its first character leaves "189", which is parsed and passed to
                        // GetSeverity. A missing '>', a '<' that isn't the first character, or
                        // non-digits make this throw, leaving What through ObjectType empty.
                        int priorityEnd = substrings[0].IndexOf('>', 0);
                        string priority = substrings[0].Substring(0, priorityEnd);
                        priority=priority.Remove(0, 1);
                        int level = int.Parse(priority);
                        nodeSeverity = GetSeverity(level);
                        
                    }
                    else
                    {
                        nodeSeverity = "Medium";
                    }
                }
                if (ItemInWhat != "N/A")
                {
                    if (message.Contains(ItemInWhat))
                    {
                        int indexInWhat = Array.IndexOf(substrings, ItemInWhat);
                        if (indexInWhat != -1)
                            nodeWhat = substrings[indexInWhat + 1];
                        if (ItemInWhat == "msg")
                        {
                            nodeWhat = msg_str;
                        }
                        if (ItemInWhat == "user")
                        {
                            nodeWhat = user_str;
                        }
                    }
                    // This test runs after the token lookup and overrides it. It needs no match in
                    // the message, and it uses the untouched Message argument with trailing
                    // line-break characters trimmed.
                    if (ItemInWhat.Contains("CompleteSysLogMessage"))
                    {
                        nodeWhat = Message;
                        nodeWhat = nodeWhat.TrimEnd(Environment.NewLine.ToCharArray());
                    }
                }
                // Where, From, Operation, ObjectName and ObjectType below follow the same rules as
                // Who, each reading the same word array independently.
                if (ItemInWhere != "N/A" && message.Contains(ItemInWhere))
                {
                    int indexInWhere = Array.IndexOf(substrings, ItemInWhere);
                    if (indexInWhere != -1)
                        nodeWhere = substrings[indexInWhere + 1];
                    if (ItemInWhere == "msg")
                    {
                        nodeWhere = msg_str;
                    }
                    if (ItemInWhere == "user")
                    {
                        nodeWhere = user_str;
                    }
                }
                if (ItemInFrom != "N/A" && message.Contains(ItemInFrom))
                {
                    // If two ItemIn keys share a value, their nodes get the same word, since
                    // nothing here marks a word as used.
                    int indexInFrom = Array.IndexOf(substrings, ItemInFrom);
                    if (indexInFrom != -1)
                        nodeFrom = substrings[indexInFrom + 1];
                    if (ItemInFrom == "msg")
                    {
                        nodeFrom = msg_str;
                    }
                    if (ItemInFrom == "user")
                    {
                        nodeFrom = user_str;
                    }
                }
                if (ItemInOperation != "N/A" && message.Contains(ItemInOperation))
                {
                    // A key that matches as a substring but is never a whole word leaves
                    // nodeOperation empty unless the key is msg or user.
                    int indexInOperation = Array.IndexOf(substrings, ItemInOperation);
                    if (indexInOperation != -1)
                        nodeOperation = substrings[indexInOperation + 1];
                    if (ItemInOperation == "msg")
                    {
                        nodeOperation = msg_str;
                    }
                    if (ItemInOperation == "user")
                    {
                        nodeOperation = user_str;
                    }
                }
                if (ItemInObjectName != "N/A" && message.Contains(ItemInObjectName))
                {
                    // Every lookup uses the first matching word, so a key repeated in the line
                    // always yields the value after its first occurrence.
                    int indexInObjectName = Array.IndexOf(substrings, ItemInObjectName);
                    if (indexInObjectName != -1)
                        nodeObjectName = substrings[indexInObjectName + 1];
                    if (ItemInObjectName == "msg")
                    {
                        nodeObjectName = msg_str;
                    }
                    if (ItemInObjectName == "user")
                    {
                        nodeObjectName = user_str;
                    }
                }
                if (ItemInObjectType != "N/A" && message.Contains(ItemInObjectType))
                {
                    // This lookup runs last, so an exception in any earlier step skips it and
                    // leaves nodeObjectType empty.
                    int indexInObjectType = Array.IndexOf(substrings, ItemInObjectType);
                    if (indexInObjectType != -1)
                        nodeObjectType = substrings[indexInObjectType + 1];
                    if (ItemInObjectType == "msg")
                    {
                        nodeObjectType = msg_str;
                    }
                    if (ItemInObjectType == "user")
                    {
                        nodeObjectType = user_str;
                    }
                }
            }
            catch (Exception ex)
            {

            }


        }
        
    }


}
