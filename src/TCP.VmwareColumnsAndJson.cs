/*
 * Turns a VMware syslog line that contains " Event " into a flat "column=value*" string and sets
 * the shared fields nodeSeverity and nodeOperation along the way. Column names come from
 * AllColumnListItems, which GetAllColumnList fills from a text file, so that call must come first;
 * the parser reads indexes up to 10, and a short list makes it throw and return "".
 * GetSelectedColumnValues reads a tag-per-line mapping file into the ItemIn* fields, and
 * WriteColumnNameWithValues builds the same kind of tagged text. The remaining members are JSON
 * formatting and validation helpers, HTTP status texts, a ping check that tries up to three times,
 * and a Chilkat REST POST that is sent only after that ping succeeds.
 */
using System;
using System.IO;
using ConnectorInterfaces;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using Newtonsoft.Json.Linq;
using Chilkat;
using System.Text.RegularExpressions;

namespace Clouds
{
    public partial class TCP : IConnector
    {
        /// <summary>
        /// Builds the result as "name=value*" pairs. Columns 0–3 and 6 are written first, then
        /// columns 7–10 are chosen by keywords in the event text. Only the first matching branch of
        /// the else-if chain runs, so the order of the branches decides which keywords win. For
        /// example, a text holding both " powered off" and " reset" is handled as a shutdown. Any
        /// exception gives "".
        /// </summary>
        public String ParseJsonOutPutMessageForvmwareDevice(string message, String Message)
        {
            string ReturnString = "";
            string ResultString = "";
            try
            {
                string[] splitInputList, newSplitList;

                // Only lines with " Event ", spaces on both sides, are parsed. Every other line
                // gives "".
                if (message.Contains(" Event "))
                {
                    // Removes any trailing run of CR and LF characters, so the last word of the
                    // event text carries no line break.
                    message = message.TrimEnd(Environment.NewLine.ToCharArray());

                    if (message.Contains(" Event "))
                    {
                        // Empty entries are dropped, so runs of spaces do not shift the positions
                        // of the tokens. Tokens 1–4 feed the first four columns.
                        splitInputList = message.Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);

                        //Severity
                        if (splitInputList[0].Contains("<"))
                        {
                            // The syslog priority prefix, such as "<14>" glued to the first token,
                            // is read as an integer. int.Parse throws on a non-numeric value, and
                            // the whole method then returns "". For example, "<14>host" gives
                            // priority "14", then the severity for 14 % 8 = 6, and the first token
                            // becomes "host".
                            var priorityEnd = splitInputList[0].IndexOf('>', 0);
                            var priority = splitInputList[0].Substring(0, priorityEnd);
                            priority = priority.Remove(0, 1);
                            // nodeSeverity is a shared field that is set only when the priority
                            // prefix is present. Otherwise it keeps whatever value it had before.
                            nodeSeverity = GetSeverity(int.Parse(priority));
                            splitInputList[0] = splitInputList[0].Substring(priorityEnd + 1);
                            // Moves the priority onto token 1, so column 0 keeps the "<14>" prefix
                            // in front of its value.
                            splitInputList[1] = "<" + priority + ">" + splitInputList[1];
                        }

                        // Splits the original message again, capped at ten parts, so part 9 keeps
                        // everything after the first nine tokens, spaces included. A line with
                        // fewer than ten tokens throws here and the method returns "".
                        String[] splitTimeStamp = message.Split(new[] { " " }, 10, StringSplitOptions.RemoveEmptyEntries);

                        // Cuts that remainder at every '[' and ']', up to 15 pieces with empties
                        // dropped. Pieces 4, 8, 9 and 10 are read later, so fewer than eleven
                        // pieces makes the method return "".
                        newSplitList = splitTimeStamp[9].Split(new[] { "[", "]" }, 15, StringSplitOptions.RemoveEmptyEntries);
                        // A lone space between "] [" becomes piece 9. Piece 10 is moved into it so
                        // piece 9 holds a real value, because many branches fall back to piece 9
                        // when a name comes out empty.
                        if((newSplitList[9] == " ") && (newSplitList[10] != " "))
                        {
                            newSplitList[9] = newSplitList[10];
                        }
                        // When both pieces are single spaces, the fallback becomes an empty string
                        // rather than a space.
                        if ((newSplitList[10] == " ") && (newSplitList[9] == " "))
                        {
                            newSplitList[9] = "";
                        }

                        // The last bracket piece is the free-text event description that all the
                        // keyword tests below look at.
                        string lastString = newSplitList[newSplitList.Length - 1];
                        // Because the split is capped, the last piece can still hold unsplit
                        // brackets. Closing brackets are stripped here.
                        if (lastString.Contains("]"))
                        {
                            lastString = lastString.Replace("]", "");
                        }

                        // Uses StringSplitOptions.None, so consecutive spaces give empty entries
                        // and the word positions stay fixed. Branches read words counted from the
                        // start, and also from the end (Length-1, -3, -5).
                        String[] LastStringSplit = lastString.Split(new[] { " " }, StringSplitOptions.None);

                        // Common prefix for every branch: columns 0–3 come from space tokens 1–4,
                        // and column 6 comes from bracket piece 8. Columns 4 and 5 are not written
                        // by this method.
                        ReturnString = AllColumnListItems[0] + "=" + splitInputList[1] + "*" + AllColumnListItems[1] + "=" + splitInputList[2] + "*" + AllColumnListItems[2] + "=" + splitInputList[3] + "*" + AllColumnListItems[3] + "=" + splitInputList[4] + "*" + AllColumnListItems[6] + "=" + newSplitList[8] + "*";

                        // Column 7 and nodeOperation both get the last word of the text, held in
                        // VMName.
                        if (lastString.Contains("stopping") || lastString.Contains("starting") || lastString.Contains("suspended") || lastString.Contains("resumed"))
                        {
                            string VMName = LastStringSplit[LastStringSplit.Length - 1];
                            if (VMName.Contains("]"))
                            {
                                VMName = VMName.Replace("]", "");
                            }

                            ReturnString = ReturnString + AllColumnListItems[7] + "=" + VMName + "*";
                            nodeOperation = LastStringSplit[LastStringSplit.Length - 1];

                            // IndexOf("on") finds the first "on" anywhere, even inside a word. The
                            // trimmed text before it becomes column 8. If there is no "on",
                            // Substring gets -1, throws, and the method returns "". For example,
                            // "vm1 starting on host esx1 in DC" gives "vm1 starting".
                            int endindex = lastString.IndexOf("on");
                            string manipulatedMessage = lastString.Substring(0, endindex);
                            manipulatedMessage = manipulatedMessage.Trim();

                            ReturnString = ReturnString + AllColumnListItems[8] + "=" + manipulatedMessage + "*";

                            // Takes the text between the first "on" and " in ". In the same
                            // example, " host esx1 " is trimmed, the leading "host" is removed,
                            // and the result is trimmed again to "esx1". If " in " comes before
                            // "on", the length is negative and the method returns "".
                            var start = lastString.IndexOf("on") + "on".Length;
                            var end = lastString.IndexOf(" in ");
                            string Virtualcentername = lastString.Substring(start, end - start);
                            Virtualcentername = Virtualcentername.Trim();
                            if (Virtualcentername.Contains("host "))
                            {
                                Virtualcentername = Virtualcentername.Remove(0, "host".Length);
                            }
                            Virtualcentername = Virtualcentername.Trim();
                            // An empty host falls back to bracket piece 9.
                            if (Virtualcentername == "")
                            {
                                Virtualcentername = newSplitList[9];
                            }
                            ReturnString = ReturnString + AllColumnListItems[9] + "=" + Virtualcentername + "*";

                            // Column 10 is the third word from the end. In "vm1 starting on host
                            // esx1 in DC" that is "esx1".
                            ReturnString = ReturnString + AllColumnListItems[10] + "=" + LastStringSplit[LastStringSplit.Length - 3] + "*";

                        } // Virtual Machine Operation
                        else if (lastString.Contains("Cannot login "))
                        {
                            ReturnString = ReturnString + AllColumnListItems[7] + "=login denied*";
                            string Operation = "";
                            // Takes the text between the first '@' and the first ':'. For example,
                            // "Cannot login root@hostA: denied" gives "hostA". A ':' before the
                            // '@' gives a negative length, and the method returns "".
                            if (lastString.Contains("@"))
                            {
                                var start = lastString.IndexOf("@");
                                var end = lastString.IndexOf(":");
                                Operation = lastString.Substring(start + 1, end - start - 1);
                            }
                            ReturnString = ReturnString + AllColumnListItems[8] + "=" + Operation + "*" + AllColumnListItems[9] + "=" + newSplitList[9] + "*";
                        }  // User
                        else if (lastString.Contains(" logged out ") || lastString.Contains("logged in"))
                        {
                            if (lastString.Contains(" logged out "))
                            {
                                ReturnString = ReturnString + AllColumnListItems[7] + "=logged out" + "*";
                            }
                            if (lastString.Contains(" logged in "))
                            {
                                ReturnString = ReturnString + AllColumnListItems[7] + "=logged in" + "*";
                            }

                            // Column 8 is the first two words. A text of a single word throws and
                            // the method returns "".
                            ReturnString = ReturnString + AllColumnListItems[8] + "=" + LastStringSplit[0] + " " + LastStringSplit[1] + "*";
                        } // User login and logout
                        else if (lastString.Contains(" reboot "))
                        {
                            ReturnString = ReturnString + AllColumnListItems[7] + "=reboot" + "*";
                            // Column 8 is the fifth word (index 4). Column 9 is the third word
                            // from the end, or piece 9 if that word is empty. Column 10 is the
                            // last word.
                            ReturnString = ReturnString + AllColumnListItems[8] + "=" + LastStringSplit[4] + "*";
                            string vmname = LastStringSplit[LastStringSplit.Length - 3];
                            if (vmname == "")
                            {
                                vmname = newSplitList[9];
                            }
                            ReturnString = ReturnString + AllColumnListItems[9] + "=" + vmname + "*" + AllColumnListItems[10] + "=" + LastStringSplit[LastStringSplit.Length - 1] + "*";
                        }

                        else if (lastString.Contains(" shut down ") || lastString.Contains(" powered off"))
                        {
                            // The specific failure text is tested before " powered off", so a
                            // failed power-off never takes the plain powered-off path.
                            if (lastString.Contains(" Failed to power off the virtual machine"))
                            {
                                ReturnString = ReturnString + AllColumnListItems[7] + "=shut down" + "*";
                                // Column 8 is the untrimmed text before the first "cannot". That
                                // word must be present, or the method returns "".
                                var endindex = lastString.IndexOf("cannot");
                                var manipulatedMessage = lastString.Substring(0, endindex);

                                ReturnString = ReturnString + AllColumnListItems[8] + "=" + manipulatedMessage + "*";
                                // The name is the trimmed text between the first "the" and the
                                // first " on ". The host is found the same way as in the
                                // start/stop branch.
                                var start = lastString.IndexOf("the") + "the".Length;
                                var end = lastString.IndexOf(" on ");
                                string vmname = lastString.Substring(start, end - start);
                                vmname = vmname.Trim();
                                if (vmname == "")
                                {
                                    vmname = newSplitList[9];
                                }
                                ReturnString = ReturnString + AllColumnListItems[9] + "=" + vmname + "*";

                                start = lastString.IndexOf("on") + "on".Length;
                                end = lastString.IndexOf(" in ");
                                string virtualhostname = lastString.Substring(start, end - start);
                                virtualhostname = virtualhostname.Trim();
                                ReturnString = ReturnString + AllColumnListItems[10] + "=" + virtualhostname + "*";
                            }
                            else if (lastString.Contains(" powered off"))
                            {
                                ReturnString = ReturnString + AllColumnListItems[7] + "=Powered off" + "*";

                                // Takes the text before the first " on ". For "vm1 on esx1 in DC
                                // is powered off", column 8 is "vm1", column 9 is piece 9, and the
                                // host between the first "on" and " in " is "esx1".
                                var start1 = 0;
                                var end1 = lastString.IndexOf(" on ");
                                string operation = lastString.Substring(start1, end1 - start1);
                                operation = operation.Trim();
                                ReturnString = ReturnString + AllColumnListItems[8] + "=" + operation + "*";

                                ReturnString = ReturnString + AllColumnListItems[9] + "=" + newSplitList[9] + "*";

                                start1 = lastString.IndexOf("on") + "on".Length;
                                end1 = lastString.IndexOf(" in ");
                                string virtualhostname = lastString.Substring(start1, end1 - start1);
                                virtualhostname = virtualhostname.Trim();
                                ReturnString = ReturnString + AllColumnListItems[10] + "=" + virtualhostname + "*";
                            }
                            else
                            {
                                ReturnString = ReturnString + AllColumnListItems[7] + "=shut down" + "*";
                                ReturnString = ReturnString + AllColumnListItems[8] + "=" + LastStringSplit[0] + " " + LastStringSplit[1] + "*";
                                // Same word positions as the reboot branch: third from the end for
                                // column 9, last word for column 10.
                                string vmname = LastStringSplit[LastStringSplit.Length - 3];
                                if (vmname == "")
                                {
                                    vmname = newSplitList[9];
                                }

                                ReturnString = ReturnString + AllColumnListItems[9] + "=" + vmname + "*" + AllColumnListItems[10] + "=" + LastStringSplit[LastStringSplit.Length - 1] + "*";
                            }

                        }
                        else if (lastString.Contains(" powered on"))
                        {
                            ReturnString = ReturnString + AllColumnListItems[7] + "=Powered On" + "*";

                            // Parsed the same way as the powered-off case. For "vm1 on esx1 in DC
                            // is powered on", column 8 is "vm1" and column 10 is "esx1".
                            var start1 = 0;
                            var end1 = lastString.IndexOf(" on ");
                            string operation = lastString.Substring(start1, end1 - start1);
                            operation = operation.Trim();
                            ReturnString = ReturnString + AllColumnListItems[8] + "=" + operation + "*";

                            ReturnString = ReturnString + AllColumnListItems[9] + "=" + newSplitList[9] + "*";

                            start1 = lastString.IndexOf("on") + "on".Length;
                            end1 = lastString.IndexOf(" in ");
                            string virtualhostname = lastString.Substring(start1, end1 - start1);
                            virtualhostname = virtualhostname.Trim();
                            ReturnString = ReturnString + AllColumnListItems[10] + "=" + virtualhostname + "*";
                        }
                        else if (lastString.Contains("Reconfigured"))
                        {
                            ReturnString = ReturnString + AllColumnListItems[7] + "=Reconfigured" + "*";

                            // Column 8 keeps the leading space. For "Reconfigured vm1 on esx1 in
                            // DC", column 8 is " vm1", column 9 is "esx1" (third word from the
                            // end) and column 10 is "DC".
                            var start = lastString.IndexOf("Reconfigured") + "Reconfigured".Length;
                            var end = lastString.IndexOf(" on ");
                            string manipulatedMessage = lastString.Substring(start, end - start);
                            ReturnString = ReturnString + AllColumnListItems[8] + "=" + manipulatedMessage + "*";
                            string vmname = LastStringSplit[LastStringSplit.Length - 3];
                            if (vmname == "")
                            {
                                vmname = newSplitList[9];
                            }
                            ReturnString = ReturnString + AllColumnListItems[9] + "=" + vmname + "*" + AllColumnListItems[10] + "=" + LastStringSplit[LastStringSplit.Length - 1] + "*";
                        }
                        else if (lastString.Contains("Renamed"))
                        {
                            ReturnString = ReturnString + AllColumnListItems[7] + "=Renamed" + "*";
                            // For "Renamed vm1 from a to b in DC", column 8 is " vm1" and column 9
                            // is "b". That value is the text after the first "to", found even
                            // inside a word, up to " in ". Column 10 is "DC".
                            var start1 = lastString.IndexOf("Renamed") + "Renamed".Length;
                            var end1 = lastString.IndexOf(" from ");
                            string operation = lastString.Substring(start1, end1 - start1);
                            ReturnString = ReturnString + AllColumnListItems[8] + "=" + operation + "*";

                            start1 = lastString.IndexOf("to") + "to".Length;
                            end1 = lastString.IndexOf(" in ");
                            string vmname = lastString.Substring(start1, end1 - start1);
                            vmname = vmname.Trim();
                            if (vmname == "")
                            {
                                vmname = newSplitList[9];
                            }

                            ReturnString = ReturnString + AllColumnListItems[9] + "=" + vmname + "*";
                            ReturnString = ReturnString + AllColumnListItems[10] + "=" + LastStringSplit[LastStringSplit.Length - 1] + "*";
                        }
                        else if (lastString.Contains(" reset"))
                        {
                            if (lastString.Contains(" reset"))
                            {
                                ReturnString = ReturnString + AllColumnListItems[7] + "=reset" + "*";
                            }
                            // For "vm1 on esx1 in DC is reset", column 8 is "vm1", column 9 is the
                            // fifth word from the end ("esx1"), and column 10 is the third word
                            // from the end ("DC").
                            int endindex = lastString.IndexOf("on");
                            string manipulatedMessage = lastString.Substring(0, endindex);
                            manipulatedMessage = manipulatedMessage.Trim();

                            ReturnString = ReturnString + AllColumnListItems[8] + "=" + manipulatedMessage + "*";

                            string vmname = LastStringSplit[LastStringSplit.Length - 5];
                            if (vmname == "")
                            {
                                vmname = newSplitList[9];
                            }
                            ReturnString = ReturnString + AllColumnListItems[9] + "=" + vmname + "*" + AllColumnListItems[10] + "=" + LastStringSplit[LastStringSplit.Length - 3] + "*";

                        }
                        else if (lastString.Contains(" unreachable"))
                        {
                            ReturnString = ReturnString + AllColumnListItems[7] + "=Remote logging" + "*";
                            // Column 8 is the third word. Columns 9 and 10 are the fixed text
                            // "unreachable" and an empty value.
                            ReturnString = ReturnString + AllColumnListItems[8] + "=" + LastStringSplit[2] + "*";
                            ReturnString = ReturnString + AllColumnListItems[9] + "=unreachable" + "*" + AllColumnListItems[10] + "=" + "*";
                        }
                        else if (lastString.Contains("Permission"))
                        {
                            // For "Permission created for user1 on vm1", column 7 is "Permission
                            // created" and column 8 is " user1" with its space. Both "for" and "
                            // on " must be present, or the method returns "".
                            int endindex = lastString.IndexOf("for");
                            string action = lastString.Substring(0, endindex);
                            ReturnString = ReturnString + AllColumnListItems[7] + "=" + action.Trim() + "*";

                            var start1 = lastString.IndexOf("for") + "for".Length;
                            var end1 = lastString.IndexOf(" on ");
                            string PermissionForObject = lastString.Substring(start1, end1 - start1);

                            ReturnString = ReturnString + AllColumnListItems[8] + "=" + PermissionForObject + "*";
                            ReturnString = ReturnString + AllColumnListItems[9] + "=role" + "*" + AllColumnListItems[10] + "= " + "*";
                        }
                        else if (lastString.Contains("Account "))
                        {
                            // For "Account user1 was created on esx1", column 7 is " created"
                            // (untrimmed) and column 8 is "user1".
                            var start1 = lastString.IndexOf("was") + "was".Length;
                            var end1 = lastString.IndexOf(" on ");
                            string action = lastString.Substring(start1, end1 - start1);
                            ReturnString = ReturnString + AllColumnListItems[7] + "=" + action + "*";

                            start1 = lastString.IndexOf("Account") + "Account".Length;
                            end1 = lastString.IndexOf(" was ");
                            string accountName = lastString.Substring(start1, end1 - start1);
                            accountName = accountName.Trim();
                            ReturnString = ReturnString + AllColumnListItems[8] + "=" + accountName + "*";
                            ReturnString = ReturnString + AllColumnListItems[9] + "=Account" + "*" + AllColumnListItems[10] + "= " + "*";

                        }
                        else if (lastString.Contains("Password "))
                        {
                            // For "Password was changed for account user1 on esx1", the action "
                            // changed" keeps its leading space, so column 7 is "Password  changed"
                            // with two spaces. Column 8 is "user1", taken after the first
                            // lowercase "account". Text with a capital "Account " never gets here,
                            // because the branch above catches it first.
                            var start1 = lastString.IndexOf("was") + "was".Length;
                            var end1 = lastString.IndexOf(" for ");
                            string action = lastString.Substring(start1, end1 - start1);
                            action = "Password " + action;
                            ReturnString = ReturnString + AllColumnListItems[7] + "=" + action + "*";

                            start1 = lastString.IndexOf("account") + "account".Length;
                            end1 = lastString.IndexOf(" on ");
                            string accountName = lastString.Substring(start1, end1 - start1);
                            accountName = accountName.Trim();
                            ReturnString = ReturnString + AllColumnListItems[8] + "=" + accountName + "*";
                            ReturnString = ReturnString + AllColumnListItems[9] + "=User" + "*" + AllColumnListItems[10] + "= " + "*";

                        }
                        else if (lastString.Contains("enabled"))
                        {
                            ReturnString = ReturnString + AllColumnListItems[7] + "=enabled" + "*";
                            // Column 8 is the first word. Columns 9 and 10 are single spaces.
                            ReturnString = ReturnString + AllColumnListItems[8] + "=" + LastStringSplit[0] + "*";
                            ReturnString = ReturnString + AllColumnListItems[9] + "= " + "*" + AllColumnListItems[10] + "= " + "*";
                        }
                        else if (lastString.Contains("Firewall"))
                        {
                            string FirewallAction = "";
                            // The lazy pattern matches each single-quoted segment, and the loop
                            // keeps only the last one, quotes included. With no quotes, column 7
                            // is empty.
                            Regex MyRegex = new Regex(@"'.*?'");
                            MatchCollection Matches = MyRegex.Matches(lastString);
                            foreach (Match Match in Matches)
                            {
                                FirewallAction = Match.ToString();
                            }
                            ReturnString = ReturnString + AllColumnListItems[7] + "=" + FirewallAction + "*";
                            // Column 8 runs from the first " set " to the first occurrence of the
                            // last word. For "Firewall ruleset 'ssh' set to 'on' ok", column 7 is
                            // "'on'" and column 8 is "set to 'on'". Without " set ", start is -1
                            // and the method returns "".
                            int start1 = lastString.IndexOf(" set ");
                            int end1 = lastString.IndexOf(LastStringSplit[LastStringSplit.Length - 1]);
                            string FirewallConfiguration = lastString.Substring(start1, end1 - start1);
                            FirewallConfiguration = FirewallConfiguration.Trim();
                            ReturnString = ReturnString + AllColumnListItems[8] + "=" + FirewallConfiguration + "*";
                            ReturnString = ReturnString + AllColumnListItems[9] + "=Firewall configuration" + "*" + AllColumnListItems[10] + "= " + "*";
                        }
                        else
                        {
                            if (lastString.Contains(" Power Off "))
                            {
                                ReturnString = ReturnString + AllColumnListItems[7] + "=Power Off" + "*";
                            }
                            else if (lastString.Contains(" Power On "))
                            {
                                ReturnString = ReturnString + AllColumnListItems[7] + "=Power On" + "*";
                            }
                            else if (lastString.Contains(" powering On"))
                            {
                                ReturnString = ReturnString + AllColumnListItems[7] + "=powering On" + "*";
                            }
                            else if (lastString.Contains(" Suspend "))
                            {
                                ReturnString = ReturnString + AllColumnListItems[7] + "=Suspend" + "*";
                            }
                            else
                            {
                                // When no known keyword matches, column 7 falls back to bracket
                                // piece 4.
                                ReturnString = ReturnString + AllColumnListItems[7] + "=" + newSplitList[4] + "*";
                            }

                            // A text whose first word is "Creating" is dropped, so the caller gets
                            // "" just as for a line that could not be parsed.
                            if (LastStringSplit[0] == "Creating")
                            {
                                ReturnString = "";
                                return ReturnString;
                            }
                            else if (LastStringSplit[0] == "Created")
                            {
                                // Column 8 is the untrimmed text between "Created" and the first "
                                // on ".
                                var start = lastString.IndexOf("Created") + "Created".Length;
                                var end = lastString.IndexOf(" on ");
                                string actionResult = lastString.Substring(start, end - start);
                                ReturnString = ReturnString + AllColumnListItems[8] + "=" + actionResult + "*";
                            }
                            else
                            {
                                ReturnString = ReturnString + AllColumnListItems[8] + "= " + "*";
                            }
                            // Column 9 is bracket piece 9 and column 10 is a single space.
                            ReturnString = ReturnString + AllColumnListItems[9] + "=" + newSplitList[9] + "*" + AllColumnListItems[10] + "= " + "*";
                        }
                        return ReturnString;

                    }
                    else
                    {
                        ResultString = "";
                        return ResultString;
                    }
                }
                else
                {
                    ResultString = "";
                    return ResultString;
                }
            }
            catch (Exception Exception)
            {
                // Any parse failure, such as a short array, a negative substring length or a
                // non-numeric priority, lands here. nodeSeverity may already have been updated
                // before the failure.
                ResultString = "";
                return ResultString;
            }
        }
        /// <summary>
        /// Builds nine tag lines joined by "\n", with no trailing newline. Values are inserted as
        /// given, without escaping. The first eight tags are in the same order that
        /// GetSelectedColumnValues reads its file lines.
        /// </summary>
        public String WriteColumnNameWithValues(String Who, String When, String What, String Where, String From, String Operation, String ObjectName, String ObjectType, String Severity)
        {
            String str;

            str = "<Who>" + Who + "</Who>\n" + "<When>" + When + "</When>\n" + "<What>" + What + "</What>\n" + "<Where>" + Where + "</Where>\n" + "<From>" + From + "</From>\n" + "<Operation>" + Operation + "</Operation>\n" +
                "<ObjectName>" + ObjectName + "</ObjectName>\n" + "<ObjectType>" + ObjectType + "</ObjectType>\n" + "<Severity>" + Severity + "</Severity>";
            return str;
        }
        /// <summary>
        /// The priority modulo 8 is the syslog severity part of the priority. Remainders 0–2 map to
        /// High, 3–4 to Medium and 5–7 to Low. For example, 14 gives 6 (Low) and 11 gives 3
        /// (Medium). A negative input gives a negative remainder, which lands in the default case
        /// as Low.
        /// </summary>
        public String GetSeverity(int value)
        {
            string severity = "";
            int result = value % 8;
            switch (result)
            {
                case 0:
                    severity = "High";
                    break;
                case 1:
                    severity = "High";
                    break;
                case 2:
                    severity = "High";
                    break;
                case 3:
                    severity = "Medium";
                    break;
                case 4:
                    severity = "Medium";
                    break;
                case 5:
                    severity = "Low";
                    break;
                case 6:
                    severity = "Low";
                    break;
                case 7:
                    severity = "Low";
                    break;
                default:
                    severity = "Low";
                    break;
            }
            return severity;
        }
        public void GetAllColumnList()
        {
            // The list is cleared first. If the file is missing or unreadable the list stays
            // empty, and the parser then returns "" for every line.
            AllColumnListItems.Clear();
            try
            {
                string SamplePath = OutPutFolderPath + "\\AllCloumnList.txt";
                if (File.Exists(SamplePath))
                {
                    string[] AllLinesList = File.ReadAllLines(SamplePath);


                    foreach (String str in AllLinesList)
                    {
                        string line = str;

                        // NUL characters are stripped from each line. The line order sets the
                        // column index the parser uses, so at least eleven lines are needed.
                        line = line.Replace("\0", "");

                        AllColumnListItems.Add(line);
                    }
                }
            }
            catch (Exception ex)
            {


            }
        }
        public void GetSelectedColumnValues()
        {
            string FilePath = OutPutFolderPath + "\\CustomMapping.txt";
            string FilePathTemp = OutPutFolderPath + "\\CustomMapping_temp.txt";
            // The parser works on a copy, and overwrite is true so an older temp file is replaced.
            // The copy sits outside the try, so a missing CustomMapping.txt throws to the caller.
            File.Copy(FilePath, FilePathTemp, true);
            try
            {
                if (File.Exists(FilePathTemp))
                {
                    string[] ColumnValueListStatic = File.ReadAllLines(FilePathTemp);

                    // The file is read only when it has exactly eight lines. With any other count,
                    // or for an empty line, the ItemIn* fields keep their earlier values.
                    if (ColumnValueListStatic.Length == 8)
                    {
                        if (ColumnValueListStatic[0] != "")
                        {
                            string line = ColumnValueListStatic[0];
                            line = line.Replace("\0", "");

                            // Each value sits between the fixed-length opening tag and its closing
                            // tag, so "<Who>User</Who>" gives "User". A missing closing tag gives
                            // a negative length and throws. The remaining fields are then skipped
                            // and the temp file is not deleted.
                            ItemInWho = line.Substring(5, line.IndexOf("</Who>") - 5);
                        }

                        if (ColumnValueListStatic[1] != "")
                        {
                            string line = ColumnValueListStatic[1];

                            line = line.Replace("\0", "");
                            ItemInWhen = line.Substring(6, line.IndexOf("</When>") - 6);
                        }
                        if (ColumnValueListStatic[2] != "")
                        {
                            string line = ColumnValueListStatic[2];

                            line = line.Replace("\0", "");
                            ItemInWhat = line.Substring(6, line.IndexOf("</What>") - 6);
                        }

                        if (ColumnValueListStatic[3] != "")
                        {
                            string line = ColumnValueListStatic[3];

                            line = line.Replace("\0", "");
                            ItemInWhere = line.Substring(7, line.IndexOf("</Where>") - 7);
                        }
                        if (ColumnValueListStatic[4] != "")
                        {
                            string line = ColumnValueListStatic[4];

                            line = line.Replace("\0", "");
                            ItemInFrom = line.Substring(6, line.IndexOf("</From>") - 6);
                        }
                        if (ColumnValueListStatic[5] != "")
                        {
                            string line = ColumnValueListStatic[5];

                            line = line.Replace("\0", "");
                            // 11 is the length of "<Operation>". The same rule holds for the other
                            // fields: the offset is the length of the opening tag.
                            ItemInOperation = line.Substring(11, line.IndexOf("</Operation>") - 11);
                        }
                        if (ColumnValueListStatic[6] != "")
                        {
                            string line = ColumnValueListStatic[6];

                            line = line.Replace("\0", "");
                            ItemInObjectName = line.Substring(12, line.IndexOf("</ObjectName>") - 12);
                        }
                        if (ColumnValueListStatic[7] != "")
                        {
                            string line = ColumnValueListStatic[7];

                            line = line.Replace("\0", "");
                            ItemInObjectType = line.Substring(12, line.IndexOf("</ObjectType>") - 12);
                        }
                    }

                }
                if (File.Exists(FilePathTemp))
                {
                    File.Delete(FilePathTemp);
                }
            }
            catch (Exception ex)
            {

            }
        }
        public String ParseJson(string jsonText)
        {
            JObject parsedJson = null;
            try
            {
                // Object text is reindented through JObject. Anything else, such as an array or
                // malformed text, throws and goes to the token copier below.
                parsedJson = JObject.Parse(jsonText);
                return parsedJson.ToString();
            }
            catch (Exception eX)
            {
                using (var sw = new StringWriter())
                {
                    using (var jtw = new JsonTextWriter(sw) { Formatting = Formatting.Indented })
                    using (var jtr = new JsonTextReader(new StringReader(jsonText)))
                    {
                        // CloseInput makes disposing the reader also dispose the StringReader it
                        // wraps.
                        jtr.CloseInput = true;
                        try
                        {
                            // Copies the token stream with indentation. A read error is ignored,
                            // so the returned text can be empty or partial.
                            jtw.WriteToken(jtr);
                        }
                        catch (Exception ex1)
                        {
                        }
                    }
                    return sw.ToString();
                }
            }
        }
        public bool ValidateJSON(string s)
        {
            try
            {
                // Accepts any JSON token, including arrays and scalars. Any exception, null input
                // included, gives false.
                JToken.Parse(s);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        public String ErrorCodeParse(int errorCode)
        {
            String status = "";
            // Codes 204, 400, 403 and 404 share one text. Every unlisted code, 200 included, gets
            // the default text.
            switch (errorCode)
            {

                case 204:
                    status = "Please provide a valid input.";
                    break;
                case 400:
                    status = "Please provide a valid input.";
                    break;
                case 401:
                    status = "User is not authorized. Please provide a valid input.";
                    break;
                case 403:
                    status = "Please provide a valid input.";
                    break;
                case 404:
                    status = "Please provide a valid input.";
                    break;
                case 405:
                    status = "Given request type is not allowed. Please provide a valid input.";
                    break;
                case 500:
                    status = "Cloud component is not responding for this request. Please provide a valid input.";
                    break;
                case 503:
                    status = "Cloud component is unavailable.";
                    break;
                default:
                    status = "Cloud component is not responding to this request. Please provide a valid input.";
                    break;
            }
            return status;
        }
        public String GetUsersDetail(String endPointString, String authenticationString)
        {
            // 21 is the length of "<AuthenticationToken>". This runs outside the try, so a missing
            // closing tag throws to the caller.
            string authToken = authenticationString.Substring(21, authenticationString.IndexOf("</AuthenticationToken>") - 21);
            string responseBody = "";
            // The request is sent only when the ping succeeds. Otherwise the method returns "".
            if (pingCloud(endPointString) == IPStatus.Success)
            {

                Rest rest = new Rest();
                try
                {
                    Chilkat.Global myglob = new Global();
                    // Chilkat calls need the unlock to succeed first. If it fails, nothing is sent
                    // and "" is returned.
                    bool success = myglob.UnlockBundle("YOUR_CHILKAT_UNLOCK_CODE");
                    if (success == true)
                    {
                        // Connect..

                        bool bAutoReconnect = true;
                        int port = 443;
                        bool bTls = true;
                        // Connects over TLS on port 443 with auto-reconnect. If the connection
                        // fails, the result stays "".
                        if (rest.Connect(endPointString, port, bTls, bAutoReconnect))
                        {
                            Chilkat.JsonObject json = new JsonObject();
                            rest.AddHeader("Content-Type", "application/json");
                            rest.AddHeader("Authorization", "Bearer " + authToken);

                            string method = "POST";
                            string resource = "/2/team/members/list";

                            string respString;
                            // Sends POST with an empty JSON object as the body and the bearer
                            // token in the header.
                            respString = rest.FullRequestString(method, resource, json.Emit());
                            int respStatusCode = 0;
                            respStatusCode = rest.ResponseStatusCode;

                            // The body is kept only when it is non-null, does not start with
                            // "Error" and the status is 200. Every other response gives "".
                            if ((respString != null) && (!respString.StartsWith("Error")) && (respStatusCode == 200))
                            {
                                responseBody = respString;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    return "";
                }
            }
            return responseBody;
        }
        public IPStatus pingCloud(String EndPointName)
        {
            try
            {
                // Sends up to three echo requests with a 32-byte buffer and a 3000 ms timeout
                // each, so the worst case is about nine seconds.
                Ping ping = new Ping();
                string hostNameOrAddress = EndPointName;

                byte[] buffer = new byte[32];
                int timeout = 3000;
                PingOptions pingOptions = new PingOptions();
                PingReply reply = ping.Send(hostNameOrAddress, timeout, buffer, pingOptions);

                // Retries only on TimedOut. Any other status, success included, is returned at
                // once.
                if (reply.Status == IPStatus.TimedOut)
                {
                    reply = ping.Send(hostNameOrAddress, timeout, buffer, pingOptions);
                    if (reply.Status == IPStatus.TimedOut)
                    {
                        reply = ping.Send(hostNameOrAddress, timeout, buffer, pingOptions);
                    }
                }
                return reply.Status;
            }
            catch (Exception ex)
            {
                // Any exception from Ping, such as a name that cannot be resolved, is reported as
                // BadDestination.
                return IPStatus.BadDestination;
            }
        }
    }
}
