/*
 * Turns one text log message into output fields in one of two ways.
 * ParseJsonOutputMessageWithColumnName reads a device name from the first line of DeviceName.dat
 * in OutPutFolderPath on every call. It then builds a "name=value*" string whose names come from
 * AllColumnListItems by position. For the "vmware" name it uses a fixed layout keyed on event
 * phrases, or passes other vpxd events to ParseJsonOutPutMessageForvmwareDevice; every other
 * device name gets a generic split on Seperator. ParseJsonOutPutMessageForFortiNetDevice returns
 * nothing and writes the shared node fields instead, taking each value as the token after the key
 * set in the matching ItemIn field. Both methods catch every exception: the first returns an empty
 * or partial string, the second keeps whatever nodes were already set.
 */
using System;
using System.Collections.Generic;
using ConnectorInterfaces;
using System.IO;
using Microsoft.Win32;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using System.Net.Sockets;
using System.Linq;
namespace Clouds
{
    public partial class UDP : IConnector
    {
        /// <summary>
        /// An empty return means the message is dropped, and every field in a non-empty return ends
        /// with '*'. The vmware layout joins each column name to its value with a literal '=',
        /// while the generic layout uses Seperator.
        /// </summary>
        public string ParseJsonOutputMessageWithColumnName(string message)
        { 
            // DeviceName.dat is copied to a temporary file and read from the copy. The copy
            // overwrites any earlier temporary file, and only its first line is used.
            string SourceFilePath = OutPutFolderPath+ "\\DeviceName.dat";
            string destFilePath = OutPutFolderPath + "\\DeviceName_temp.txt";
            string devicename = "";
                try
                {
                   
                    File.Copy(SourceFilePath, destFilePath, true);
                    if (File.Exists(destFilePath))
                    {
                        string[] arrLine = File.ReadAllLines(destFilePath);
                        devicename = arrLine[0];
                        //to remove null character at the end of the string
                        devicename = devicename.Replace("\0", "");
                    }

                }
                catch (Exception ex )
                {
                    // Any failure to copy or read the device name drops the message. The temporary
                    // copy is then not deleted, because the delete below is skipped by this
                    // return.
                    return "";
                }

                if (File.Exists(destFilePath))
            {
                File.Delete(destFilePath);
            }


            // The comparison is exact and case-sensitive, applied after NUL removal. Any other
            // value, including an empty one, goes to the generic split in the else branch.
            string columnValues = "";
            //vmware device type
            if (devicename == "vmware")
            {
                try
                {
                    string[] split;
                    if (message.Contains(" Event "))
                    {
                        split = Regex.Split(message, Environment.NewLine);
                        // Trailing CR and LF characters are removed so the last space-separated
                        // word of the event text carries no newline. Many branches below count
                        // split3 words from the end.
                        message = message.TrimEnd(Environment.NewLine.ToCharArray());
                        split = Regex.Split(message, Environment.NewLine);
                        if (message.Contains(" Event "))
                        {
                            // Only Event messages with a user= field, a logged phrase or an
                            // unreachable phrase get the column layout. Other Event messages fall
                            // through to the vpxd check below.
                            if (message.Contains(" user=") || message.Contains(" logged ") || message.Contains(" unreachable"))
                            {
                                string[] seperator = new string[] { " " };
                                string[] split2;
                                int eventIndex = message.IndexOf("Event");
                                int secondSpaceIndex = message.IndexOf(' ', message.IndexOf(' ') + 1);
                                // At most 10 words are taken, with empty entries dropped, so
                                // split2[9] holds the rest of the line. Fewer than nine words
                                // makes split2[8] throw, and the catch drops the message.
                                split2 = message.Split(seperator, 10, StringSplitOptions.RemoveEmptyEntries);
                                // The ninth word, with any ']' removed, is appended unnamed after
                                // the header fields unless the logged-in case below replaces it.
                                string type = split2[8].Replace("]", "");
                                string afterEvent = message.Substring(eventIndex);
                               int afterindex2=afterEvent.IndexOf(":");
                                // The event text starts two characters past the first ':' after
                                // the first "Event", skipping the colon and the space after it.
                                // With no ':', IndexOf gives -1 and the text starts one character
                                // after the E of "Event".
                                string afterEventMessage = afterEvent.Substring(afterindex2+2);
                                // Splitting on single spaces keeps empty entries, so a double
                                // space shifts every word position that split3 is indexed by.
                                string[] split3 = afterEventMessage.Split(seperator, StringSplitOptions.None);
                                // For a login, the user name replaces the ninth word: it is the
                                // second word of the event text up to its '@', written as column
                                // 6. Example: "User admin@host1 logged in as x" gives split3[1]
                                // "admin@host1" and type "C6=admin", where C6 is
                                // AllColumnListItems[6]. A second word without '@' makes Substring
                                // throw, and the message is dropped.
                                if (type == "Event" && afterEventMessage.Contains("logged in "))
                                {
                                    type = split3[1];
                                    int index4 = type.IndexOf("@");
                                    type = type.Substring(0, index4);
                                    type = AllColumnListItems[6] + "=" + type;
                                }
                                
                                // Header layout, with words w0 to w8 and Cn for
                                // AllColumnListItems[n]: "C0=w0*C1=w1*C2=w2*C3=w4*w6*w7*w8*".
                                // Words w3 and w5 are not written, and w6, w7 and the type carry
                                // no column name. The branches below then append columns 7 to 10.
                                // The first phrase matched wins, so the order of the checks
                                // decides the layout.
                                columnValues = AllColumnListItems[0] + "=" + split2[0]  + "*"+ AllColumnListItems[1] + "=" + split2[1] + "*" + AllColumnListItems[2] + "=" + split2[2] + "*" + AllColumnListItems[3] + "=" + split2[4] + "*" + split2[6] + "*" + split2[7] + "*" + type + "*";

                                // For power-state events, column 7 is the last word of the event
                                // text and column 10 is the third word from the end.
                                if ((afterEventMessage.Contains("stopping")) || (afterEventMessage.Contains("starting")) || (afterEventMessage.Contains("suspended")) || (afterEventMessage.Contains("resumed")))
                                {
                                    columnValues = columnValues + AllColumnListItems[7] + "="+ split3[split3.Length-1] + "*";
                                 
                                    // The target name is the text before the first " on ".
                                    int index0 = afterEventMessage.IndexOf(" on ");
                                    string afterevent1 = afterEventMessage.Substring(0, index0);
                                    afterevent1 = afterevent1.Trim();

                                    columnValues = columnValues + AllColumnListItems[8] + "=" + afterevent1 + "*";
                                    int ind0 = afterEventMessage.IndexOf(" on ") + (" on ").Length;
                                    int ind1 = afterEventMessage.IndexOf(" in ");
                                    // The host is the text between that " on " and " in ", with a
                                    // leading "host" word removed. If " in " is missing, the
                                    // length is negative and the message is dropped.
                                    string afterevent2 = afterEventMessage.Substring(ind0, ind1 - ind0);
                                    afterevent2 = afterevent2.Trim();
                                    // Remove(0, 4) drops the first four characters of the trimmed
                                    // text, and the second Trim removes the space that followed
                                    // them.
                                    if (afterevent2.Contains("host "))
                                    {
                                        afterevent2 = afterevent2.Remove(0, "host".Length);
                                    }
                                    afterevent2 = afterevent2.Trim();
                                    columnValues = columnValues + AllColumnListItems[9] + "=" + afterevent2 + "*";

                                    columnValues = columnValues + AllColumnListItems[10] + "=" + split3[split3.Length - 3] + "*";
                                } //logged in (or) logged out
                                else if ((afterEventMessage.Contains(" logged out ")) || (afterEventMessage.Contains("logged in")))
                                {
                                    // The two checks are separate and use the spaced forms. Column
                                    // 7 is written once for each spaced phrase found, and not at
                                    // all when only an unspaced "logged in" matched the else-if
                                    // above.
                                    if (afterEventMessage.Contains(" logged out "))
                                    {
                                        columnValues = columnValues + AllColumnListItems[7] + "=logged out*";
                                    }
                                    if (afterEventMessage.Contains(" logged in "))
                                    {
                                        columnValues = columnValues + AllColumnListItems[7] + "=logged in*";
                                    }

                                    // Column 8 is the first two words of the event text joined by
                                    // one space.
                                    columnValues = columnValues + AllColumnListItems[8] + "=" + split3[0] + " " + split3[1] + "*";

                                }//reboot
                                else if ((afterEventMessage.Contains(" reboot ")))
                                {
                                    columnValues = columnValues + AllColumnListItems[7] + "=reboot*";


                                    // Reboot events take column 8 from the fifth word, then
                                    // columns 9 and 10 from the third-from-last and last words.
                                    columnValues = columnValues + AllColumnListItems[8] + "=" + split3[4] + "*";


                                    columnValues = columnValues + AllColumnListItems[9] + "=" + split3[split3.Length - 3] + "*" + AllColumnListItems[10] + "=" + split3[split3.Length - 1] + "*";


                                } //shut down
                                else if ((afterEventMessage.Contains(" shut down ")))
                                {
                                   // The power-off failure text is parsed by substring positions.
                                   // Every other shut down message uses word positions, as in the
                                   // reboot case.
                                   if (afterEventMessage.Contains(" Failed to power off the virtual machine"))
                                    {
                                        columnValues = columnValues + AllColumnListItems[7] + "=shut down*";
                                        int index1 = afterEventMessage.IndexOf("cannot");
                                        // Column 8 is everything before the first "cannot", left
                                        // untrimmed so it keeps its trailing space. With no
                                        // "cannot", the -1 length throws and the message is
                                        // dropped.
                                        string afterevent1 = afterEventMessage.Substring(0, index1);
                                        columnValues = columnValues + AllColumnListItems[8] + "=" +afterevent1+ "*";
                                        // Column 9 runs from just after the first "the", which may
                                        // sit inside a longer word, up to the first " on ".
                                        int ind1 = afterEventMessage.IndexOf("the")+("the").Length;
                                        int ind2 = afterEventMessage.IndexOf(" on ");
                                        string afterEvent1 = afterEventMessage.Substring(ind1, ind2 - ind1);
                                        afterEvent1 = afterEvent1.Trim();
                                        columnValues = columnValues + AllColumnListItems[9] + "=" + afterEvent1 + "*";

                                        // The host runs from the " on " found above up to " in ".
                                        int ind0 = afterEventMessage.IndexOf(" on ") + (" on ").Length;
                                        int ind = afterEventMessage.IndexOf(" in ");
                                        string afterEvent2 = afterEventMessage.Substring(ind0, ind - ind0);
                                        afterEvent2 = afterEvent2.Trim();

                                        columnValues = columnValues + AllColumnListItems[10] + "=" + afterEvent2 + "*";
                                    }
                                    else {
                                        columnValues = columnValues + AllColumnListItems[7] + "=shut down*";


                                        columnValues = columnValues + AllColumnListItems[8] + "=" + split3[0] + " " + split3[1] + "*";


                                        columnValues = columnValues + AllColumnListItems[9] + "=" + split3[split3.Length - 3] + "*" + AllColumnListItems[10] + "=" + split3[split3.Length - 1] + "*";

                                    }
                                } //Reconfigure
                                else if ((afterEventMessage.Contains("Reconfigured")))
                                {
                                    columnValues = columnValues + AllColumnListItems[7] + "=Reconfigured*";

                                    // Column 8 is the text between "Reconfigured" and the first "
                                    // on ". It is not trimmed, so it keeps its leading space.
                                    int index0 = afterEventMessage.IndexOf("Reconfigured") + ("Reconfigured").Length;
                                    int index1 = afterEventMessage.IndexOf(" on ");
                                    string afterevent1 = afterEventMessage.Substring(index0, index1 - index0);
                                    columnValues = columnValues + AllColumnListItems[8] + "=" + afterevent1 + "*";


                                    columnValues = columnValues + AllColumnListItems[9] + "=" + split3[split3.Length - 3] + "*" + AllColumnListItems[10] + "=" + split3[split3.Length - 1] + "*";

                                }//Renamed
                                else if ((afterEventMessage.Contains("Renamed")))
                                {
                                    columnValues = columnValues + AllColumnListItems[7] + "=Renamed*";

                                    int index0 = afterEventMessage.IndexOf("Renamed") + ("Renamed").Length;
                                    int index1 = afterEventMessage.IndexOf(" from ");
                                    // The old name, between "Renamed" and " from ", is kept
                                    // untrimmed. The new name follows in column 9, and column 10
                                    // is the last word.
                                    string afterevent1 = afterEventMessage.Substring(index0, index1 - index0);
                                    columnValues = columnValues + AllColumnListItems[8] + "=" + afterevent1 + "*";

                                    // The new name runs from " to " up to " in ".
                                    index0 = afterEventMessage.IndexOf(" to ") + (" to ").Length;
                                    index1 = afterEventMessage.IndexOf(" in ");
                                    string afterevent2 = afterEventMessage.Substring(index0, index1 - index0);
                                    afterevent2 = afterevent2.Trim();

                                    columnValues = columnValues + AllColumnListItems[9] + "=" + afterevent2 + "*";

                                    columnValues = columnValues + AllColumnListItems[10] + "=" + split3[split3.Length - 1] + "*";

                                }
                                // For reset
                                else if ((afterEventMessage.Contains(" reset")))
                                {
                                    columnValues = columnValues + AllColumnListItems[7] + "=reset*";
                                    int index0 = afterEventMessage.IndexOf(" on ");
                                    string afterevent1 =afterEventMessage.Substring(0, index0);
                                    afterevent1 = afterevent1.Trim();
                                    columnValues = columnValues + AllColumnListItems[8] + "=" + afterevent1 + "*";


                                    // Reset events index from the end: column 9 is the fifth word
                                    // from the last and column 10 the third from the last. Event
                                    // text shorter than five words throws and is dropped.
                                    columnValues = columnValues + AllColumnListItems[9] + "=" + split3[split3.Length - 5] + "*" + AllColumnListItems[10] + "=" + split3[split3.Length - 3] + "*";

                                }
                                // For device unreachable
                                else if ((afterEventMessage.Contains(" unreachable")))
                                {

                                    // Unreachable events write fixed text: column 7 "Remote
                                    // logging", column 8 the third word, column 9 "unreachable"
                                    // and an empty column 10.
                                    columnValues = columnValues + AllColumnListItems[7] + "=Remote logging*";


                                    columnValues = columnValues + AllColumnListItems[8] + "=" + split3[2] + "*";


                                    columnValues = columnValues + AllColumnListItems[9] + "=unreachable*" + AllColumnListItems[10] + "=*";

                                }
                                // For role permission
                                else if ((afterEventMessage.Contains("Permission")))
                                {

                                    // Column 7 is the text before the first "for", and column 8 is
                                    // the untrimmed text from just after it up to " on ". Columns
                                    // 9 and 10 are the fixed "role" and a single space.
                                    int index0 = afterEventMessage.IndexOf("for");
                                    string afterevent1 = afterEventMessage.Substring(0, index0);
                                    afterevent1 = afterevent1.Trim();
                                    columnValues = columnValues + AllColumnListItems[7] + "=" + afterevent1 + "*";

                                    int ind0 = afterEventMessage.IndexOf("for") + ("for").Length;
                                    int ind1 = afterEventMessage.IndexOf(" on ");
                                    string afterevent2 = afterEventMessage.Substring(ind0, ind1 - ind0);

                                    columnValues = columnValues + AllColumnListItems[8] + "=" + afterevent2 + "*";


                                    columnValues = columnValues + AllColumnListItems[9] + "=role*" + AllColumnListItems[10] + "= *";

                                }
                                // For account
                                else if ((afterEventMessage.Contains("Account ")))
                                {

                                    // For account events, column 7 is the untrimmed text between
                                    // the first "was" and the first " on ". Column 8 is the
                                    // trimmed text between "Account" and " was ".
                                    int index0 = afterEventMessage.IndexOf("was") + ("was").Length;
                                    int index1 = afterEventMessage.IndexOf(" on ");
                                    string afterevent1 = afterEventMessage.Substring(index0, index1 - index0);

                                    columnValues = columnValues + AllColumnListItems[7] + "=" + afterevent1 + "*";

                                    index0 = afterEventMessage.IndexOf("Account") + ("Account").Length;
                                    index1 = afterEventMessage.IndexOf(" was ");
                                    string afterevent2 = afterEventMessage.Substring(index0, index1 - index0);
                                    afterevent2 = afterevent2.Trim();


                                    columnValues = columnValues + AllColumnListItems[8] + "=" + afterevent2 + "*";

                                    columnValues = columnValues + AllColumnListItems[9] + "=Account*" + AllColumnListItems[10] + "= *";

                                }
                                // For RESET PASSWORD
                                else if ((afterEventMessage.Contains("Password ")))
                                {

                                    // Column 7 is "Password " followed by the untrimmed text
                                    // between the first "was" and " for ". Column 8 is then
                                    // located after the lowercase "account", not the capitalised
                                    // word the branch above uses.
                                    int index0 = afterEventMessage.IndexOf("was") + ("was").Length;
                                    int index1 = afterEventMessage.IndexOf(" for ");
                                    string afterevent1 = afterEventMessage.Substring(index0, index1 - index0);
                                    afterevent1 = "Password " + afterevent1;

                                    columnValues = columnValues + AllColumnListItems[7] + "=" + afterevent1 + "*";

                                    index0 = afterEventMessage.IndexOf("account") + ("account").Length;
                                    index1 = afterEventMessage.IndexOf(" on ");
                                    string afterevent2 = afterEventMessage.Substring(index0, index1 - index0);
                                    afterevent2 = afterevent2.Trim();

                                    columnValues = columnValues + AllColumnListItems[8] + "=" + afterevent2 + "*";

                                    columnValues = columnValues + AllColumnListItems[9] + "=User*" + AllColumnListItems[10] + "= *";

                                }
                                // For Audit logging
                                else if ((afterEventMessage.Contains("enabled")))
                                {
                                    // For audit events, only the first word of the event text is
                                    // kept, as column 8.
                                    columnValues = columnValues + AllColumnListItems[7] + "=enabled*";
                                    columnValues = columnValues + AllColumnListItems[8] + "=" + split3[0] + "*";


                                    columnValues = columnValues + AllColumnListItems[9] + "= *" + AllColumnListItems[10] + "= *";

                                }
                                // For FIREWALL SETTINGS
                                else if ((afterEventMessage.Contains("Firewall")))
                                {
                                    string lastQuoted = "";
                                    string firewallText = afterEventMessage;
                                    // The lazy pattern matches each single-quoted run separately,
                                    // and the loop keeps the last one, quotes included. With no
                                    // quoted text, column 7 is empty.
                                    Regex rx = new Regex("'.*?'");

                                    MatchCollection matches;
                                    matches = rx.Matches(firewallText);
                                    foreach (var mat in matches)
                                        lastQuoted = mat.ToString();
                                    columnValues = columnValues + AllColumnListItems[7] + "=" + lastQuoted + "*";
                                    int index0 = afterEventMessage.IndexOf(" set ");
                                    // Column 8 runs from " set " to the first occurrence of the
                                    // last word, then is trimmed. Example: "... set 'a' to 'b'"
                                    // gives column 7 'b' and column 8 "set 'a' to". If that last
                                    // word occurs before " set ", the negative length throws and
                                    // the message is dropped.
                                    int index1 = afterEventMessage.IndexOf(split3[split3.Length - 1]);
                                    string afterevent1 = afterEventMessage.Substring(index0, index1 - index0);
                                    afterevent1 = afterevent1.Trim();


                                    columnValues = columnValues + AllColumnListItems[8] + "=" + afterevent1 + "*";

                                    columnValues = columnValues + AllColumnListItems[9] + "=Firewall configuration*" + AllColumnListItems[10] + "= *";

                                }
                                else
                                {
                                    // Any other event names column 7 after the first word of its
                                    // event text.
                                    columnValues = columnValues + AllColumnListItems[7] + "=" + split3[0] + "*";

                                    // Creating events are not reported: the empty return drops the
                                    // message.
                                    if (split3[0] == "Creating")
                                    {
                                        columnValues = "";
                                        return columnValues;
                                    }
                                    else if (split3[0] == "Created")
                                    {
                                        // Created events take column 8 from the untrimmed text
                                        // between "Created" and the first " on "; other first
                                        // words get a single space.
                                        int index0 = afterEventMessage.IndexOf("Created") + ("Created").Length;
                                        int index1 = afterEventMessage.IndexOf(" on ");
                                        string afterevent1 = afterEventMessage.Substring(index0, index1 - index0);

                                        columnValues = columnValues + AllColumnListItems[8] + "=" + afterevent1 + "*";
                                    }
                                    else
                                    {
                                        columnValues = columnValues + AllColumnListItems[8] + "= *";

                                    }
                                    columnValues = columnValues + AllColumnListItems[9] + "= *" + AllColumnListItems[10] + "= *";

                                }

                                // Every event that reached the column layout returns here, so the
                                // vpxd check below only sees messages that failed the phrase test.
                                return columnValues;
                            }
                        }

                        // Those remaining Event messages go to
                        // ParseJsonOutPutMessageForvmwareDevice only when they contain " vpxd ".
                        // Its result becomes this method's return value through the final return.
                        if (message.Contains(" Event ") && message.Contains(" vpxd "))
                        {
                             columnValues = ParseJsonOutPutMessageForvmwareDevice(message, message);
                        }
                        
                        else
                        {
                            return "";
                        }


                    }
                    else
                    {
                        // Messages without " Event " are dropped.
                        return "";
                    }

                }
                catch (Exception ex)
                {
                    // Any index or substring error while parsing an event drops the whole message
                    // rather than returning partial columns.
                    return "";
                }
            }
            else
            {
                try {


                    string[] seperator = new string[] { " " };
                    // The split keeps at most four parts, so the fourth part is the rest of the
                    // message, spaces included. With fewer than three spaces, split[1] or split[2]
                    // throws before anything is assigned, and the catch returns an empty string.
                    string[] split = message.Split(seperator, 4, StringSplitOptions.None);

                    // The first three space-separated words become columns 0 to 2, each joined to
                    // its name with Seperator.
                    columnValues = AllColumnListItems[0] + Seperator + split[0] + "*" + AllColumnListItems[1] + Seperator + split[1] + "*" + AllColumnListItems[2] + Seperator + split[2] + "*";
                    // Each part that contains Seperator, usually the fourth, is split on Seperator
                    // and its pieces fill columns from 3 upward. j restarts at 3 for every such
                    // part.
                    foreach (var s in split)
                    {
                        if (s.Contains(Seperator))
                        {
                            var FinalMessagescount = AllColumnListItems.Count;
                            string[] seperator1 = new[] { Seperator };
                            string[] split1;
                            split1 = s.Split(seperator1, StringSplitOptions.None);


                            string colname;
                            int j = 3;
                            for (int i = 0; i < split1.Length; i++)
                            {
                                // Piece i goes to column j+i. More pieces than column names makes
                                // the index throw, and the catch returns the columns built up to
                                // that point.
                                colname = AllColumnListItems[j+i];

                                // For this one device name, a digit-only piece at position 8 or 11
                                // is not written and j is lowered, so the next piece takes the
                                // skipped piece's column. Example: piece 8 is "42", so it is
                                // skipped, j becomes 2 and piece 9 goes to column 11 instead of
                                // 12. An empty piece also counts as digit-only, because All is
                                // true over no characters.
                                if (devicename == "Dell EMC Isilon")
                                {
                                    if ((i == 8) && (split1[i].All(char.IsDigit)))
                                    {
                                        j--;
                                    }
                                    else if ((i == 11) && (split1[i].All(char.IsDigit)))
                                    {
                                        j--;
                                    }
                                    else
                                    {
                                        columnValues = columnValues + colname + Seperator + split1[i] + "*";
                                    }
                                }
                                else
                                {
                                    columnValues = columnValues + colname + Seperator + split1[i] + "*";
                                }
                            }




                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure in the generic split returns the columns gathered so far instead
                    // of an empty string.
                    return columnValues;
                }

            }

            return columnValues;
        }
        /// <summary>
        /// Fills nodeWho to nodeSeverity (who, when, what, where, from, operation, object name, object type,
        /// severity) from key/value tokens. A field whose configured key is "N/A" stays empty. An
        /// exception leaves the nodes set before it and is not reported.
        /// </summary>
        public void ParseJsonOutPutMessageForFortiNetDevice(string message, string Message)
        {
            try
            {
                // The node fields are shared instance state. Clearing them first keeps a field
                // that is skipped or cut off by an exception from holding the previous message's
                // value.
                nodeWho = nodeWhen = nodeWhat = nodeWhere = nodeFrom = nodeOperation = nodeObjectName = nodeObjectType = nodeSeverity = "";
                string userValue = "";
                string msgValue = "";
                if (message.Contains("msg="))
                {
                    string startString = "msg=";
                    // The msg and user values are read before quotes are stripped, because they
                    // can hold spaces. The value runs from just after the key to the next quote
                    // following the opening quote, and then any remaining quotes are removed.
                    // Example: msg="login failed" gives login failed, where token splitting would
                    // give only login.
                    int startIndex = message.IndexOf(startString, 0) + startString.Length;
                    // An unquoted value can leave no later quote. The -1 end then gives a negative
                    // length, and the exception skips every node below, so all stay empty.
                    int endIndex = message.IndexOf("\"", startIndex + 1);
                    msgValue = message.Substring(startIndex, endIndex - startIndex);
                    if (msgValue.Contains("\""))
                    {
                        msgValue = msgValue.Replace("\"", "");
                    }
                }
                if (message.Contains("user="))
                {
                    string startString = "user=";
                    int startIndex = message.IndexOf(startString, 0) + startString.Length;
                    int endIndex = message.IndexOf("\"", startIndex + 1);
                    userValue = message.Substring(startIndex, endIndex - startIndex);
                    if (userValue.Contains("\""))
                    {
                        userValue = userValue.Replace("\"", "");
                    }
                }
                if (message.Contains("\""))
                {
                    message = message.Replace("\"", "");                    
                }
                // Splitting on both spaces and Seperator, with empties removed, makes each key and
                // its value neighbouring tokens. Example with Seperator "=": srcip=x gives the
                // tokens srcip and x.
                string[] arr = new string[] { " ", Seperator};
                var tokens = message.Split(arr, StringSplitOptions.RemoveEmptyEntries);
                // message.Contains matches any substring, but Array.IndexOf needs a whole token
                // equal to the key. When no token is equal, IndexOf gives -1 and tokens[0] is
                // taken. A key that is the last token makes index+1 out of range and ends parsing.
                if (ItemInWho != "N/A" && message.Contains(ItemInWho))
                {
                    int indexInWho = Array.IndexOf(tokens, ItemInWho);
                    nodeWho = tokens[indexInWho + 1];
                    // For msg and user, the token value holds only the first word, so it is
                    // replaced by the full value read above.
                    if (ItemInWho == "msg")
                    {
                        nodeWho = msgValue;
                    }
                    
                    else if (ItemInWho == "user")
                    {
                        nodeWho = userValue;
                    }
                  
                }
                if (ItemInWhen != "N/A")
                {
                    // For datetime, the value is the second and fourth tokens joined by a space.
                    // Example with Seperator "=": <189>date=D time=T gives the tokens <189>date,
                    // D, time, T and When "D T".
                    if (ItemInWhen == "datetime")
                    {
                        nodeWhen = tokens[1] + " " + tokens[3];
                    }
                    // Severity is set only inside this block, so it stays empty when the When key
                    // is "N/A". The priority is the first token's text before '>', minus its first
                    // character: <189>date gives 189, which is passed to GetSeverity.
                    if (tokens[0].Contains("<"))
                    {
                        int priorityEnd = tokens[0].IndexOf('>', 0);
                        string priority = tokens[0].Substring(0, priorityEnd);
                        priority = priority.Remove(0, 1);

                        // A non-numeric priority makes int.Parse throw, leaving What and every
                        // later field empty.
                        nodeSeverity = GetSeverity(int.Parse(priority));
                    }
                    else
                    {
                        // A first token without '<' carries no priority and gets the fixed Medium
                        // severity.
                        nodeSeverity = "Medium";
                    }
                }
                
                if (ItemInWhat != "N/A")
                {
                    if (message.Contains(ItemInWhat))
                    {
                        int indexInWhat = Array.IndexOf(tokens, ItemInWhat);
                        nodeWhat = tokens[indexInWhat + 1];
                        if (ItemInWhat == "msg")
                        {
                            nodeWhat = msgValue;
                        }
                       
                       else if (ItemInWhat == "user")
                        {
                            nodeWhat = userValue;
                        }
                    }
                    // A key containing CompleteSysLogMessage overrides any token value with the
                    // second parameter, with trailing CR and LF removed. That copy still has its
                    // quotes, because only message was stripped.
                    if (ItemInWhat.Contains("CompleteSysLogMessage"))
                    {
                        nodeWhat = Message;
                        nodeWhat = nodeWhat.TrimEnd(Environment.NewLine.ToCharArray());

                    }
                }
                
                // Where, From, Operation, ObjectName and ObjectType use the same key lookup and
                // the same msg and user overrides as Who.
                if (ItemInWhere != "N/A" && message.Contains(ItemInWhere))
                {
                   int indexInWhere = Array.IndexOf(tokens, ItemInWhere);                   
                    nodeWhere = tokens[indexInWhere + 1];                    
                    if (ItemInWhere == "msg")
                    {
                        nodeWhere = msgValue;
                    }
                    else if (ItemInWhere == "user")
                    {
                        nodeWhere = userValue;
                    }
                   
                }
                if (ItemInFrom != "N/A" && message.Contains(ItemInFrom))
                {
                    int indexInFrom = Array.IndexOf(tokens, ItemInFrom);
                    nodeFrom = tokens[indexInFrom + 1];
                    if (ItemInFrom == "msg")
                    {
                        nodeFrom = msgValue;
                    }
                     else if (ItemInFrom == "user")
                    {
                        nodeFrom = userValue;
                    }
                }
                if (ItemInOperation != "N/A" && message.Contains(ItemInOperation))
                {
                    int indexInOperation = Array.IndexOf(tokens, ItemInOperation);
                    nodeOperation = tokens[indexInOperation+1];
                    if (ItemInOperation == "msg")
                    {
                        nodeOperation = msgValue;
                    }
                    else if (ItemInOperation == "user")
                    {
                        nodeOperation = userValue;
                    }
                }
                if (ItemInObjectName != "N/A" && message.Contains(ItemInObjectName))
                {
                    int indexInObjectName = Array.IndexOf(tokens, ItemInObjectName);
                    nodeObjectName = tokens[indexInObjectName + 1];
                    if (ItemInObjectName == "msg")
                    {
                        nodeObjectName = msgValue;
                    }
                    else if (ItemInObjectName == "user")
                    {
                        nodeObjectName = userValue;
                    }
                }
                if (ItemInObjectType != "N/A" && message.Contains(ItemInObjectType))
                {
                    int indexInObjectType = Array.IndexOf(tokens, ItemInObjectType);
                    nodeObjectType = tokens[indexInObjectType + 1];
                    if (ItemInObjectType == "msg")
                    {
                        nodeObjectType = msgValue;
                    }
                    else if (ItemInObjectType == "user")
                    {
                        nodeObjectType = userValue;
                    }
                }
               
            }
            catch (Exception ex) { }

        }
    }
}
