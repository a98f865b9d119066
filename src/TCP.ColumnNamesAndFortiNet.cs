/*
 * Turns one raw syslog line into labelled fields in two ways. The first method reads a device name
 * from a file in OutPutFolderPath. It either parses event lines for one named device through a
 * fixed series of message shapes, or it splits other lines on the shared Seperator. Its output is
 * label, separator or '=', and value, with each pair ending in '*', and the labels come by
 * position from AllColumnListItems. The second method instead fills the shared nodeWho through
 * nodeSeverity fields by finding each configured ItemIn* key among the line's tokens and taking
 * the token after it. Both depend on class state set elsewhere: OutPutFolderPath,
 * AllColumnListItems, Seperator and the ItemIn* key names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using ConnectorInterfaces;
using Chilkat;
using System.Xml;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using System.Security.AccessControl;
using System.Security.Principal;
using Formatting = Newtonsoft.Json.Formatting;

namespace Clouds
{
    public partial class TCP : IConnector
    {
        /// <summary>
        /// Returns the '*'-terminated pair list for one message, or "" when the device-name file
        /// cannot be read, when an event line is skipped, or when the line fails before any pair is
        /// built. Labels are taken from AllColumnListItems by index, so the event branch needs at
        /// least eleven entries, and the split branch uses index 3 onward, one per field.
        /// </summary>
        public string ParseJsonOutputMessageWithColumnName(string message)
        {
            // The name is read from a copy of the file, not the file itself; the copy is
            // overwritten on each call and deleted after a successful read.
            string FileToCopy = OutPutFolderPath + "\\DeviceName.dat";
            string NewCopy = OutPutFolderPath + "\\DeviceName_temp.txt";
            string DeviceName = "";

            try
            {
                // Overwrite is true, so a temp file left from an earlier call does not make Copy
                // throw. A missing source file, or an empty one where txttext[0] is out of range,
                // lands in the catch, and the method returns "" before the cleanup below runs.
                File.Copy(FileToCopy, NewCopy, true);
                if (File.Exists(NewCopy))
                {
                    string[] txttext = File.ReadAllLines(NewCopy);
                    // Only the first line is used, and NUL characters are stripped from it, so a
                    // name padded with '\0' still compares equal to the literals tested below.
                    DeviceName = txttext[0];
                    DeviceName = DeviceName.Replace("\0", "");
                }
            }
            catch (Exception ex)
            {

                return "";
            }
            // Reached only on the success path, because the catch above returns first.
            if (File.Exists(NewCopy))
            {
                File.Delete(NewCopy);
            }

            string lastItem = "";
            string parse_Columns_By_Seperator = "";
            try
            {
                // An exact, case-sensitive match on the first device-name literal chooses the
                // event parser; every other name goes to the separator split in the else branch.
                if (DeviceName == "vmware")
                {
                    // In this branch, lines without ' Event ' give "".
                    if (message.Contains(" Event "))
                    {
                        string[] lines = Regex.Split(message, Environment.NewLine);
                        // Trailing CR and LF are trimmed before any splitting, so the last body
                        // word has no line break in it; several fields below take
                        // Columns_values[Length - 1].
                        message = message.TrimEnd(Environment.NewLine.ToCharArray());
                        string[] message_line = Regex.Split(message, Environment.NewLine);
                        if (message.Contains(" Event "))
                        {
                            // Only events with one of these three markers are parsed field by
                            // field, and they return at the end of this block. Other event lines
                            // fall through to the check after it.
                            if (message.Contains(" user=") || message.Contains(" logged ") || message.Contains(" unreachable"))
                            {
                                int eventIndex = message.IndexOf("Event");
                                int secondSpaceIndex = message.IndexOf(' ', message.IndexOf(' ') + 1);
                                // The line is split into at most 10 pieces with empties removed,
                                // so Columns[0] to Columns[8] are single header words and
                                // Columns[9] holds the rest of the line. With fewer than nine
                                // pieces, Columns[8] throws, and the catch returns "" because
                                // nothing has been appended yet.
                                string[] Columns = message.Split(new[] { " " }, 10, StringSplitOptions.RemoveEmptyEntries);
                                string CloumnsName = Columns[8].Replace("]", "");
                                // eventBody starts two characters past the first ':' after the
                                // first 'Event', so it skips ': '. For example, 'Event [7]: User
                                // root@host1 logged in as agent' gives eventBody 'User root@host1
                                // logged in as agent'.
                                string eventText = message.Substring(eventIndex);
                                int index = eventText.IndexOf(":");
                                string eventBody = eventText.Substring(index + 2);
                                string[] Columns_values = eventBody.Split(new[] { " " }, StringSplitOptions.None);
                                // When the header word is exactly 'Event' and the body reports a
                                // login, the column name becomes the user part of the second body
                                // word. With the example above, Columns_values[1] 'root@host1' is
                                // cut at '@' to 'root' and emitted as AllColumnListItems[6]=root.
                                // A second word without '@' makes Substring throw, and the method
                                // returns "".
                                if (CloumnsName == "Event" && eventBody.Contains("logged in "))
                                {
                                    CloumnsName = Columns_values[1];
                                    int index1 = CloumnsName.IndexOf("@");
                                    CloumnsName = CloumnsName.Substring(0, index1);
                                    CloumnsName = AllColumnListItems[6] + "=" + CloumnsName;
                                }

                                // Labels 0 to 3 take Columns 0, 1, 2 and 4. Columns[6], Columns[7]
                                // and the column name follow as bare '*'-terminated items with no
                                // label, and Columns[3] and Columns[5] are not emitted.
                                parse_Columns_By_Seperator = AllColumnListItems[0] + "=" + Columns[0] + "*" + AllColumnListItems[1]
                                    + "=" + Columns[1] + "*" + AllColumnListItems[2] + "=" + Columns[2] + "*" + AllColumnListItems[3] + "="
                                    + Columns[4] + "*" + Columns[6] + "*" + Columns[7] + "*" + CloumnsName + "*";

                                // These branches are tested in order and the first match wins, so
                                // a body holding both 'starting' and ' reboot ' is handled here.
                                // Most branches append labels 7 to 10. Every marker search that
                                // finds nothing returns -1, which makes Substring throw, and the
                                // catch then returns only the pairs built so far.
                                if (eventBody.Contains("stopping") || eventBody.Contains("starting") || eventBody.Contains("suspended") || eventBody.Contains("resumed"))
                                {

                                    // Label 7 is the last body word, such as 'stopping'.
                                    parse_Columns_By_Seperator = parse_Columns_By_Seperator + AllColumnListItems[7] + "=" + Columns_values[Columns_values.Length - 1] + "*";

                                    int endindex = eventBody.IndexOf("on");
                                    string itemAction = eventBody.Substring(0, endindex);
                                    itemAction = itemAction.Trim();
                                    parse_Columns_By_Seperator = parse_Columns_By_Seperator + AllColumnListItems[8] + "=" + itemAction + "*";

                                    // Label 9 is the text between the first 'on' and ' in '. For
                                    // the body 'vm1 on host esx1 in dc1 is stopping', label 8 is
                                    // 'vm1', this span is ' host esx1', and label 10,
                                    // Columns_values[8 - 3], is 'dc1'.
                                    int start = eventBody.IndexOf("on") + "on".Length;
                                    int end = eventBody.IndexOf(" in ");
                                    string devicehostname = eventBody.Substring(start, end - start);
                                    devicehostname = devicehostname.Trim();
                                    // The 'host' prefix is removed by its length and the rest is
                                    // trimmed again, so 'host esx1' becomes 'esx1'.
                                    if (devicehostname.Contains("host "))
                                    {
                                        devicehostname = devicehostname.Remove(0, "host".Length);
                                    }
                                    devicehostname = devicehostname.Trim();
                                    parse_Columns_By_Seperator = parse_Columns_By_Seperator + AllColumnListItems[9] + "=" + devicehostname + "*";

                                    parse_Columns_By_Seperator = parse_Columns_By_Seperator + AllColumnListItems[10] + "=" + Columns_values[Columns_values.Length - 3] + "*";
                                }
                                else if (eventBody.Contains(" logged out ") || eventBody.Contains("logged in"))
                                {
                                    // Both checks run, so a body containing both phrases gets
                                    // label 7 twice. These tests need a space after 'in' while the
                                    // branch test does not, so a body ending in 'logged in' gets
                                    // no label 7.
                                    if (eventBody.Contains(" logged out "))
                                    {
                                        parse_Columns_By_Seperator = parse_Columns_By_Seperator + AllColumnListItems[7] + "=logged out" + "*";
                                    }
                                    if (eventBody.Contains(" logged in "))
                                    {
                                        parse_Columns_By_Seperator = parse_Columns_By_Seperator + AllColumnListItems[7] + "=logged in" + "*";
                                    }


                                    // Label 8 is the first two body words joined by a space, such
                                    // as 'User root@host1'. This branch appends no labels 9 or 10.
                                    parse_Columns_By_Seperator = parse_Columns_By_Seperator + AllColumnListItems[8] + "=" + Columns_values[0] + " " + Columns_values[1] + "*";
                                }

                                else if (eventBody.Contains(" reboot "))
                                {

                                    // Labels 8, 9 and 10 use body words at fixed positions: index
                                    // 4, the third from the end, and the last. Fewer than five
                                    // words throws.
                                    parse_Columns_By_Seperator = parse_Columns_By_Seperator + AllColumnListItems[7] + "=reboot" + "*";
                                    parse_Columns_By_Seperator = parse_Columns_By_Seperator + AllColumnListItems[8] + "=" + Columns_values[4] + "*";

                                    parse_Columns_By_Seperator = parse_Columns_By_Seperator + AllColumnListItems[9] + "=" + Columns_values[Columns_values.Length - 3] + "*";
                                    parse_Columns_By_Seperator = parse_Columns_By_Seperator + AllColumnListItems[10] + "=" + Columns_values[Columns_values.Length - 1] + "*";
                                }
                                else if (eventBody.Contains(" shut down "))
                                {
                                    // A power-off failure is cut at literal words. Label 8 is the
                                    // text before 'cannot', label 9 the text between the first
                                    // 'the' and ' on ', and label 10 the text between the first
                                    // 'on' and ' in '.
                                    if (eventBody.Contains(" Failed to power off the virtual machine"))
                                    {

                                        parse_Columns_By_Seperator = parse_Columns_By_Seperator + AllColumnListItems[7] + "=shut down" + "*";

                                        int endindex = eventBody.IndexOf("cannot");
                                        string itemAction_actionresults = eventBody.Substring(0, endindex);
                                        parse_Columns_By_Seperator = parse_Columns_By_Seperator + AllColumnListItems[8] + "=" + itemAction_actionresults + "*";

                                        int start = eventBody.IndexOf("the") + "the".Length;
                                        int end = eventBody.IndexOf(" on ");
                                        string itemAction_objectname = eventBody.Substring(start, end - start);
                                        itemAction_objectname = itemAction_objectname.Trim();
                                        parse_Columns_By_Seperator = parse_Columns_By_Seperator + AllColumnListItems[9] + "=" + itemAction_objectname + "*";

                                        int start1 = eventBody.IndexOf("on") + "on".Length;
                                        int end1 = eventBody.IndexOf(" in ");
                                        string itemAction_objecttype = eventBody.Substring(start1, end1 - start1);
                                        itemAction_objecttype = itemAction_objecttype.Trim();
                                        parse_Columns_By_Seperator = parse_Columns_By_Seperator + AllColumnListItems[10] + "=" + itemAction_objecttype + "*";

                                    }
                                    else
                                    {
                                        // Other shutdown bodies use the first two words, the third
                                        // word from the end, and the last word, the same positions
                                        // as the login and reboot branches.
                                        parse_Columns_By_Seperator = parse_Columns_By_Seperator + AllColumnListItems[7] + "=shut down" + "*";

                                        parse_Columns_By_Seperator = parse_Columns_By_Seperator + AllColumnListItems[8] + "=" + Columns_values[0] + " " + Columns_values[1] + "*";

                                        parse_Columns_By_Seperator = parse_Columns_By_Seperator + AllColumnListItems[9] + "=" + Columns_values[Columns_values.Length - 3] + "*";

                                        parse_Columns_By_Seperator = parse_Columns_By_Seperator + AllColumnListItems[10] + "=" + Columns_values[Columns_values.Length - 1] + "*";
                                    }



                                }
                                else if (eventBody.Contains("Reconfigured"))
                                {
                                    // Label 8 is the untrimmed text between 'Reconfigured' and the
                                    // first ' on ', so it keeps its leading space.
                                    parse_Columns_By_Seperator = parse_Columns_By_Seperator + AllColumnListItems[7] + "=Reconfigured" + "*";

                                    int start = eventBody.IndexOf("Reconfigured") + "Reconfigured".Length;
                                    int end = eventBody.IndexOf(" on ");
                                    string itemAction_actionresults = eventBody.Substring(start, end - start);
                                    parse_Columns_By_Seperator = parse_Columns_By_Seperator + AllColumnListItems[8] + "=" + itemAction_actionresults + "*";

                                    parse_Columns_By_Seperator = parse_Columns_By_Seperator + AllColumnListItems[9] + "=" + Columns_values[Columns_values.Length - 3] + "*";
                                    parse_Columns_By_Seperator = parse_Columns_By_Seperator + AllColumnListItems[10] + "=" + Columns_values[Columns_values.Length - 1] + "*";



                                }

                                else if (eventBody.Contains("Renamed"))
                                {
                                    // Label 8 is the text between 'Renamed' and ' from '. Label 9
                                    // is the trimmed text between the first 'to' and ' in ', and
                                    // label 10 is the last word.
                                    parse_Columns_By_Seperator = parse_Columns_By_Seperator + AllColumnListItems[7] + "=Renamed" + "*";

                                    int start = eventBody.IndexOf("Renamed") + "Renamed".Length;
                                    int end = eventBody.IndexOf(" from ");
                                    string itemAction_actionresults = eventBody.Substring(start, end - start);
                                    parse_Columns_By_Seperator = parse_Columns_By_Seperator + AllColumnListItems[8] + "=" + itemAction_actionresults + "*";

                                    int start1 = eventBody.IndexOf("to") + "to".Length;
                                    int end1 = eventBody.IndexOf(" in ");
                                    string itemAction_objecttype = eventBody.Substring(start1, end1 - start1);
                                    itemAction_objecttype = itemAction_objecttype.Trim();
                                    parse_Columns_By_Seperator = parse_Columns_By_Seperator + AllColumnListItems[9] + "=" + itemAction_objecttype + "*";

                                    parse_Columns_By_Seperator = parse_Columns_By_Seperator + AllColumnListItems[10] + "=" + Columns_values[Columns_values.Length - 1] + "*";

                                }
                                else if (eventBody.Contains(" reset"))
                                {
                                    // Label 8 is the trimmed text before the first 'on'. Labels 9
                                    // and 10 are the fifth and third words from the end.
                                    parse_Columns_By_Seperator = parse_Columns_By_Seperator + AllColumnListItems[7] + "=reset" + "*";

                                    int endindex = eventBody.IndexOf("on");
                                    string itemAction = eventBody.Substring(0, endindex);
                                    itemAction = itemAction.Trim();
                                    parse_Columns_By_Seperator = parse_Columns_By_Seperator + AllColumnListItems[8] + "=" + itemAction + "*";

                                    parse_Columns_By_Seperator = parse_Columns_By_Seperator + AllColumnListItems[9] + "=" + Columns_values[Columns_values.Length - 5] + "*";
                                    parse_Columns_By_Seperator = parse_Columns_By_Seperator + AllColumnListItems[10] + "=" + Columns_values[Columns_values.Length - 3] + "*";
                                }


                                else if (eventBody.Contains(" unreachable"))
                                {
                                    // Label 7 is fixed text, label 8 is the third body word, label
                                    // 9 is 'unreachable', and label 10 is empty.
                                    parse_Columns_By_Seperator = parse_Columns_By_Seperator + AllColumnListItems[7] + "=Remote logging" + "*";
                                    parse_Columns_By_Seperator = parse_Columns_By_Seperator + AllColumnListItems[8] + "=" + Columns_values[2] + "*";
                                    parse_Columns_By_Seperator = parse_Columns_By_Seperator + AllColumnListItems[9] + "=unreachable" + "*" + AllColumnListItems[10] + "=" + "*";
                                }

                                else if (eventBody.Contains("Permission"))
                                {
                                    // Label 7 is the trimmed text before the first 'for', and
                                    // label 8 the untrimmed text between 'for' and ' on '. Label 9
                                    // is fixed as 'role', and label 10 is a single space.
                                    int endindex = eventBody.IndexOf("for");
                                    string itemAction = eventBody.Substring(0, endindex);
                                    itemAction = itemAction.Trim();
                                    parse_Columns_By_Seperator = parse_Columns_By_Seperator + AllColumnListItems[7] + "=" + itemAction + "*";


                                    int start = eventBody.IndexOf("for") + "for".Length;
                                    int end = eventBody.IndexOf(" on ");
                                    string itemAction_objectname = eventBody.Substring(start, end - start);
                                    parse_Columns_By_Seperator = parse_Columns_By_Seperator + AllColumnListItems[8] + "=" + itemAction_objectname + "*";


                                    parse_Columns_By_Seperator = parse_Columns_By_Seperator + AllColumnListItems[9] + "=role" + "*" + AllColumnListItems[10] + "= " + "*";
                                }

                                else if (eventBody.Contains("Account"))
                                {
                                    // Label 7 is the text between the first 'was' and ' on '.
                                    // Label 8 is the trimmed name between 'Account' and ' was '.
                                    int start = eventBody.IndexOf("was") + "was".Length;
                                    int end = eventBody.IndexOf(" on ");
                                    string itemAction = eventBody.Substring(start, end - start);
                                    parse_Columns_By_Seperator = parse_Columns_By_Seperator + AllColumnListItems[7] + "=" + itemAction + "*";


                                    start = eventBody.IndexOf("Account") + "Account".Length;
                                    end = eventBody.IndexOf(" was ");
                                    string itemAction_objectname = eventBody.Substring(start, end - start);
                                    itemAction_objectname = itemAction_objectname.Trim();
                                    parse_Columns_By_Seperator = parse_Columns_By_Seperator + AllColumnListItems[8] + "=" + itemAction_objectname + "*";

                                    parse_Columns_By_Seperator = parse_Columns_By_Seperator + AllColumnListItems[9] + "=Account" + "*" + AllColumnListItems[10] + "=" + " " + "*";
                                }

                                else if (eventBody.Contains("Password "))
                                {
                                    // This test runs after the case-sensitive 'Account' test, so a
                                    // body with both words is handled there. Here the object name
                                    // starts after lowercase 'account'.
                                    int start = eventBody.IndexOf("was") + "was".Length;
                                    int end = eventBody.IndexOf(" for ");
                                    string itemAction = eventBody.Substring(start, end - start);
                                    itemAction = "Password " + itemAction;
                                    parse_Columns_By_Seperator = parse_Columns_By_Seperator + AllColumnListItems[7] + "=" + itemAction + "*";


                                    start = eventBody.IndexOf("account") + "account".Length;
                                    end = eventBody.IndexOf(" on ");
                                    string itemAction_objectname = eventBody.Substring(start, end - start);
                                    itemAction_objectname = itemAction_objectname.Trim();
                                    parse_Columns_By_Seperator = parse_Columns_By_Seperator + AllColumnListItems[8] + "=" + itemAction_objectname + "*";

                                    parse_Columns_By_Seperator = parse_Columns_By_Seperator + AllColumnListItems[9] + "=User" + "*" + AllColumnListItems[10] + "=" + " " + "*";
                                }

                                else if (eventBody.Contains("enabled"))
                                {

                                    parse_Columns_By_Seperator = parse_Columns_By_Seperator + AllColumnListItems[7] + "=enabled" + "*";


                                    // Label 8 is the first body word; labels 9 and 10 are single
                                    // spaces.
                                    parse_Columns_By_Seperator = parse_Columns_By_Seperator + AllColumnListItems[8] + "=" + Columns_values[0] + "*";

                                    parse_Columns_By_Seperator = parse_Columns_By_Seperator + AllColumnListItems[9] + "=" + " " + "*" + AllColumnListItems[10] + "=" + " " + "*";
                                }

                                else if (eventBody.Contains("Firewall"))
                                {
                                    string firewall = "";
                                    // The non-greedy pattern matches each single-quoted span in
                                    // turn, and the loop keeps only the last one. Label 7 is
                                    // therefore the final quoted text with its quotes, or empty if
                                    // there is none.
                                    Regex regex = new Regex(@"\'.*?\'");
                                    MatchCollection m = regex.Matches(eventBody);
                                    foreach (var M in m)
                                    {
                                        firewall = M.ToString();
                                    }

                                    parse_Columns_By_Seperator = parse_Columns_By_Seperator + AllColumnListItems[7] + "=" + firewall + "*";


                                    // Label 8 runs from ' set ' up to the first occurrence of the
                                    // last body word, then is trimmed.
                                    int start = eventBody.IndexOf(" set ");
                                    int end = eventBody.IndexOf(Columns_values[Columns_values.Length - 1]);
                                    string itemAction_actionresults = eventBody.Substring(start, end - start);
                                    itemAction_actionresults = itemAction_actionresults.Trim();
                                    parse_Columns_By_Seperator = parse_Columns_By_Seperator + AllColumnListItems[8] + "=" + itemAction_actionresults + "*";


                                    parse_Columns_By_Seperator = parse_Columns_By_Seperator + AllColumnListItems[9] + "=" + "Firewall configuration" + "*" + AllColumnListItems[10] + "=" + " " + "*";
                                }

                                else
                                {
                                    // For any other body, label 7 is the first word.
                                    parse_Columns_By_Seperator = parse_Columns_By_Seperator + AllColumnListItems[7] + "=" + Columns_values[0] + "*";

                                    // A 'Creating' body throws away every pair built so far and
                                    // gives "", so no record is produced.
                                    if (Columns_values[0] == "Creating")
                                    {
                                        parse_Columns_By_Seperator = "";
                                        return parse_Columns_By_Seperator;
                                    }

                                    // For 'Created', label 8 is the text between 'Created' and the
                                    // first ' on '. Every other body gets a single space.
                                    if (Columns_values[0] == "Created")
                                    {
                                        int start = eventBody.IndexOf("Created") + "Created".Length;
                                        int end = eventBody.IndexOf(" on ");
                                        string itemActionResults = eventBody.Substring(start, end - start);
                                        parse_Columns_By_Seperator = parse_Columns_By_Seperator + AllColumnListItems[8] + "=" + itemActionResults + "*";
                                    }
                                    else
                                    {
                                        parse_Columns_By_Seperator = parse_Columns_By_Seperator + AllColumnListItems[8] + "= " + "*";
                                    }
                                    parse_Columns_By_Seperator = parse_Columns_By_Seperator + AllColumnListItems[9] + "=" + " " + "*" + AllColumnListItems[10] + "=" + " " + "*";


                                }
                                // Each matched event returns here, so the check below is reached
                                // only by event lines without the three markers tested above.
                                return parse_Columns_By_Seperator;


                            }
                        }
                        // Such lines go to a separate handler only if they also contain the second
                        // marker tested here; its return value, passed the trimmed message as both
                        // arguments, becomes the result. All other event lines give "".
                        if (message.Contains(" Event ") && message.Contains(" vpxd "))
                        {
                            parse_Columns_By_Seperator = ParseJsonOutPutMessageForvmwareDevice(message, message);
                        }
                        else
                        {
                            return "";
                        }

                    }
                    else
                    {
                        return "";
                    }

                }


                else
                {
                    // For the other devices, the line is split on spaces into at most four parts,
                    // so parts[3] holds the remainder. Parts 0 to 2 get labels 0 to 2 with
                    // Seperator. A line with fewer than three parts throws before assignment, and
                    // the method returns "".
                    string[] seperators = { " " };
                    string[] parts = message.Split(seperators, 4, StringSplitOptions.None);
                    parse_Columns_By_Seperator = AllColumnListItems[0] + Seperator + parts[0] + "*" + AllColumnListItems[1] + Seperator + parts[1] + "*" + AllColumnListItems[2] + Seperator + parts[2] + "*";
                    // Each part containing Seperator is split on it, and piece i gets label
                    // countTemp + i. With Seperator '|' and parts[3] 'a|b|c', labels 3, 4 and 5
                    // get a, b and c. Each such part starts again at label 3.
                    foreach (var part in parts)
                    {
                        if (part.Contains(Seperator))
                        {
                            int countlista = AllColumnListItems.Count;
                            string[] col = part.Split(new[] { Seperator }, StringSplitOptions.None);
                            lastItem = "";
                            int countTemp = 3;

                            for (int i = 0; i < col.Length; i++)
                            {
                                lastItem = AllColumnListItems[countTemp + i];

                                // For the second device-name literal, pieces 8 and 11 are dropped
                                // when they are all digits, and countTemp drops by one so later
                                // pieces shift down. If piece 8 is '42', piece 9 gets label 11
                                // instead of 12. An empty piece counts as all digits.
                                if (DeviceName == "Dell EMC Isilon")
                                {
                                    if (((i == 8) && ((col[i]).All(char.IsDigit) == true)))
                                    {
                                        countTemp--;
                                    }
                                    else if (((i == 11) && ((col[i]).All(char.IsDigit) == true)))
                                    { countTemp--; }
                                    else
                                    { parse_Columns_By_Seperator = parse_Columns_By_Seperator + lastItem + Seperator + col[i] + "*"; }

                                }
                                else
                                { parse_Columns_By_Seperator = parse_Columns_By_Seperator + lastItem + Seperator + col[i] + "*"; }

                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // Any exception, including an index past the end of AllColumnListItems or of a
                // split array, returns the pairs built before it.
                return parse_Columns_By_Seperator;
            }

            return parse_Columns_By_Seperator;
        }
        /// <summary>
        /// Fills nodeWho..nodeSeverity (who, when, what, where, from, operation, object name, object type,
        /// severity) from a key=value syslog line. Each configured key name is looked up as a
        /// token, and the token that follows it is used as the value. "N/A" turns a field off.
        /// </summary>
        public void ParseJsonOutPutMessageForFortiNetDevice(string message, string Message)
        {
            try
            {
                // All nine outputs are cleared first, so a field that is 'N/A' or not reached
                // stays empty instead of keeping the previous message's value.
                nodeWho = nodeWhen = nodeWhat = nodeWhere = nodeFrom = nodeOperation = nodeObjectName = nodeObjectType = nodeSeverity = "";
                string msg = "";
                string user = "";
                // msg and user are taken from the raw text before quotes are removed, because
                // their values may contain spaces that the token split would break apart.
                // 'msg="Admin login" x' gives the span '"Admin login', which becomes 'Admin login'
                // once the quote is removed. With no closing quote, Substring throws and every
                // field stays empty.
                if (message.Contains("msg="))
                {
                    string stringToStartAt = "msg=";
                    int startIndex = message.IndexOf(stringToStartAt, 0) + stringToStartAt.Length;
                    int endIndex = message.IndexOf("\"", startIndex + 1);
                    msg = message.Substring(startIndex, endIndex - startIndex);
                    if (msg.Contains("\""))
                    {
                        msg = msg.Replace("\"", "");
                    }
                }
                if (message.Contains("user="))
                {
                    string stringToStartAt = "user=";
                    int startIndex = message.IndexOf(stringToStartAt, 0) + stringToStartAt.Length;
                    int endIndex = message.IndexOf("\"", startIndex + 1);
                    user = message.Substring(startIndex, endIndex - startIndex);
                    if (user.Contains("\""))
                    {
                        user = user.Replace("\"", "");
                    }
                }
                if (message.Contains("\""))
                {
                    message = message.Replace("\"", "");
                }
                // Tokens are split on spaces and on Seperator with empties removed. With a
                // Seperator of '=', 'user=admin' gives the tokens 'user' and 'admin', so a key's
                // value is the token right after it.
                string[] seperators = { " ", Seperator };
                string[] tokens = message.Split(seperators, StringSplitOptions.RemoveEmptyEntries);
                int indexInWho;
                if ((ItemInWho != "N/A") && (message.Contains(ItemInWho)))
                {
                    // The key has to be a token of its own for this lookup. If message.Contains
                    // matches only inside a longer token, IndexOf returns -1 and tokens[0] is used
                    // as the value.
                    indexInWho = Array.IndexOf(tokens, ItemInWho);
                    // If the key is the last token, index + 1 is out of range, and the catch ends
                    // the whole parse, leaving this field and all later ones empty.
                    nodeWho = tokens[indexInWho + 1];
                    // For 'msg' and 'user', the next token would hold only the first word, so the
                    // full value captured above replaces it. The where, from, operation,
                    // object-name and object-type blocks below repeat this same lookup and
                    // override.
                    if (ItemInWho == "msg")
                    {
                        nodeWho = msg;
                    }
                    if (ItemInWho == "user")
                    {
                        nodeWho = user;
                    }
                }
                if (ItemInWhen != "N/A")
                {
                    // 'datetime' is a fixed-position rule rather than a key lookup: it joins
                    // tokens 1 and 3 with a space. There is no Contains check here, so a missing
                    // key gives index -1 and tokens[0] is used.
                    if (ItemInWhen == "datetime")
                    {
                        nodeWhen = tokens[1] + " " + tokens[3];
                    }
                    else
                    {
                        int indexInWhen = Array.IndexOf(tokens, ItemInWhen);
                        nodeWhen = tokens[indexInWhen + 1];
                    }
                    // Severity is set only inside this block, so it stays empty when ItemInWhen is
                    // 'N/A'. For a first token '<14>date=...', the text before '>' is '<14', the
                    // '<' is removed, and GetSeverity receives 14. A first token without '<' gives
                    // 'Medium', and a non-numeric priority makes int.Parse throw.
                    if (tokens[0].Contains("<"))
                    {
                        int priorityEnd = tokens[0].IndexOf('>', 0);
                        string priority = tokens[0].Substring(0, priorityEnd);
                        priority = priority.Remove(0, 1);

                        nodeSeverity = GetSeverity(int.Parse(priority));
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
                        int indexInWhat = Array.IndexOf(tokens, ItemInWhat);
                        nodeWhat = tokens[indexInWhat + 1];
                        if (ItemInWhat == "msg")
                        {
                            nodeWhat = msg;
                        }
                        if (ItemInWhat == "user")
                        {
                            nodeWhat = user;
                        }
                    }
                    // Any key containing 'CompleteSysLogMessage' makes the field the whole second
                    // argument with trailing line breaks trimmed. That argument keeps its quotes,
                    // unlike message, which had them removed above.
                    if (ItemInWhat.Contains("CompleteSysLogMessage"))
                    {
                        nodeWhat = Message;
                        nodeWhat = nodeWhat.TrimEnd(Environment.NewLine.ToCharArray());
                    }
                }
                if ((ItemInWhere != "N/A") && (message.Contains(ItemInWhere)))
                {
                    int indexInWhere = Array.IndexOf(tokens, ItemInWhere);
                    nodeWhere = tokens[indexInWhere + 1];
                    if (ItemInWhere == "msg")
                    {
                        nodeWhere = msg;
                    }
                    if (ItemInWhere == "user")
                    {
                        nodeWhere = user;
                    }
                }
                // Each field is looked up on its own, so two fields configured with the same key
                // both receive the same token.
                if ((ItemInFrom != "N/A") && (message.Contains(ItemInFrom)))
                {
                    int indexInFrom = Array.IndexOf(tokens, ItemInFrom);
                    nodeFrom = tokens[indexInFrom + 1];
                    if (ItemInFrom == "msg")
                    {
                        nodeFrom = msg;
                    }
                    if (ItemInFrom == "user")
                    {
                        nodeFrom = user;
                    }
                }
                if ((ItemInOperation != "N/A") && (message.Contains(ItemInOperation)))
                {
                    int indexInOperation = Array.IndexOf(tokens, ItemInOperation);
                    nodeOperation = tokens[indexInOperation + 1];
                    if (ItemInOperation == "msg")
                    {
                        nodeOperation = msg;
                    }
                    if (ItemInOperation == "user")
                    {
                        nodeOperation = user;
                    }
                }
                if ((ItemInObjectName != "N/A") && (message.Contains(ItemInObjectName)))
                {
                    int indexInObjectName = Array.IndexOf(tokens, ItemInObjectName);
                    nodeObjectName = tokens[indexInObjectName + 1];
                    if (ItemInObjectName == "msg")
                    {
                        nodeObjectName = msg;
                    }
                    if (ItemInObjectName == "user")
                    {
                        nodeObjectName = user;
                    }
                }
                // This is the last field filled. An exception in any earlier block skips it,
                // because a single try covers the whole method.
                if ((ItemInObjectType != "N/A") && (message.Contains(ItemInObjectType)))
                {
                    int indexInObjectType = Array.IndexOf(tokens, ItemInObjectType);
                    nodeObjectType = tokens[indexInObjectType + 1];
                    if (ItemInObjectType == "msg")
                    {
                        nodeObjectType = msg;
                    }
                    if (ItemInObjectType == "user")
                    {
                        nodeObjectType = user;
                    }
                }

            }
            catch (Exception ex)
            {

            }
        }
    }

}
