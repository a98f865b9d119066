/*
 * Cuts a syslog-style event line into a '*'-separated string of name=value pairs, where each name
 * is taken by position from AllColumnListItems and each value is cut from the line. The same
 * partial class also maps a syslog priority to a severity label, loads column names and a custom
 * mapping from text files under OutPutFolderPath, formats nine fields as tagged lines, and stops
 * the audit. AllColumnListItems, which GetAllColumnList fills, must hold at least 11 names before
 * any line is parsed, because every recognised line indexes it up to position 10. With fewer
 * names, each parse fails into the catch and returns an empty string. Parsing sets nodeSeverity
 * when the line starts with a priority, and sets nodeOperation for lifecycle events. These are
 * side effects on state shared with the rest of the class. GetSelectedColumnValues reads the
 * ItemIn fields from the same tag layout that WriteColumnNameWithValues writes for its first eight
 * fields.
 */
using System;
using System.IO;
using System.Collections.Generic;
using ConnectorInterfaces;
using System.Text.RegularExpressions;
using System.Linq;
using Newtonsoft.Json;

namespace Clouds
{
    public partial class UDP : IConnector
    {
        /// <summary>
        /// Returns either an empty string or name=value pairs, each ended by '*'. Columns 0 to 3
        /// and 6 come from fixed token positions for every recognised line. Columns 7 to 10 come
        /// from the first branch whose phrase the description contains. The tests run in order with
        /// case-sensitive Contains, so the earliest match wins. For example, a description holding
        /// both 'starting' and 'logged in' goes to the lifecycle branch.
        /// </summary>
        public string ParseJsonOutPutMessageForvmwareDevice(string message, string Message)
        {
            string columnValues = "";

            try
            {
                // TrimEnd removes any trailing run of the characters that make up
                // Environment.NewLine, in any order, not just one whole newline.
                message = message.TrimEnd(Environment.NewLine.ToCharArray());

                // Lines without the exact token ' Event ', spaces included, skip all parsing and
                // return an empty string. A parse failure gives the same result.
                if (message.Contains(" Event "))
                {

                    //Create the substring
                    string[] substrings = message.Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);

                    // A leading "<n>" is the syslog priority glued to the first token. Example:
                    // "<14>2024…" gives priorityEnd = 3, priority "<14", and after Remove it
                    // becomes "14".
                    if (substrings[0].Contains("<"))
                    {
                        // A first token with '<' but no '>' makes priorityEnd -1, so Substring
                        // throws and the line yields an empty string.
                        int priorityEnd = substrings[0].IndexOf('>', 0);

                        string priority = substrings[0].Substring(0, priorityEnd);

                        priority = priority.Remove(0, 1);

                        // nodeSeverity receives the severity rating as a side effect. int.Parse throws
                        // on non-digits, and the catch then drops the line.
                        nodeSeverity = GetSeverity(int.Parse(priority));

                        // The first token keeps only what follows '>', and the priority moves onto
                        // the second token. Column 0 below therefore gets it back in brackets, so
                        // a second token 'B' becomes '<14>B'.
                        substrings[0] = substrings[0].Substring(priorityEnd + 1);

                        substrings[1] = "<" + priority + ">" + substrings[1];
                    }

                    // This split works on the untouched message, not on the edited tokens. Its
                    // limit of ten parts leaves element 9 holding everything after the ninth
                    // token, inner spaces included. A line with fewer than ten tokens has no
                    // element 9 and ends in the catch.
                    string[] substrings1 = message.Split(new[] { " " }, 10, StringSplitOptions.RemoveEmptyEntries);

                    string[] val = { "[", "]" };
                    // Splitting on both '[' and ']' with empties removed gives the text inside and
                    // between bracket pairs as alternating fields. The cap of 15 leaves any
                    // further brackets unsplit inside the last field. Indexes 4, 8, 9 and 10 are
                    // read below, so fewer than 11 fields throws and the line yields an empty
                    // string.
                    string[] bracketFields = substrings1[9].Split(val, 15, StringSplitOptions.RemoveEmptyEntries);

                    // The single '&' evaluates both sides, so fields 9 and 10 must both exist. A
                    // lone-space field 9 takes field 10's value, and when both are lone spaces
                    // field 9 becomes empty. The second test sees field 9 after the first may have
                    // changed it, so it fires only when field 10 is also a space.
                    if (bracketFields[9] == " " & bracketFields[10] != " ")
                    {
                        bracketFields[9] = bracketFields[10];
                    }
                    if (bracketFields[10] == " " & bracketFields[9] == " ")
                    {
                        bracketFields[9] = "";
                    }
                    string description = bracketFields[bracketFields.Length - 1];

                    // A ']' can remain only in the last field, when the 15-field cap left the rest
                    // of the line unsplit. Any '[' stays in the text.
                    if (description.Contains("]"))
                    {
                        description = description.Replace("]", "");
                    }
                    // StringSplitOptions.None keeps empty entries, so doubled or trailing spaces
                    // produce empty words. These shift the positions counted from the end. That is
                    // why several branches test a picked word for "" and fall back to bracket
                    // field 9.
                    string[] descriptionWords = description.Split(new[] { " " }, StringSplitOptions.None);

                    // Tokens 1 to 4 of the first split fill columns 0 to 3, and bracket field 8
                    // fills column 6. Columns 4 and 5 are not written by this method. Every branch
                    // below appends to this prefix, and if AllColumnListItems has fewer than 11
                    // entries this line throws.
                    columnValues = AllColumnListItems[0] + "=" + substrings[1] + "*" +
                        AllColumnListItems[1] + "=" + substrings[2] + "*" +
                        AllColumnListItems[2] + "=" + substrings[3] + "*" +
                        AllColumnListItems[3] + "=" + substrings[4] + "*" +
                        AllColumnListItems[6] + "=" + bracketFields[8] + "*";



                    // Trace for 'vm01 on host esx01 in dc01 is stopping'. Column 7 and
                    // nodeOperation get 'stopping' and column 8 gets 'vm01'. Column 9 gets 'host
                    // esx01', which becomes 'esx01' after 'host' is cut and the text trimmed.
                    // Column 10 gets 'dc01', the third word from the end. A missing ' on ' or ' in
                    // ' makes a Substring length negative, and the line yields an empty string.
                    if (description.Contains("stopping") || description.Contains("starting") || description.Contains("suspended") || description.Contains("resumed"))
                    {
                        // The last word is both column 7 and nodeOperation in this branch, not a fixed
                        // action label.
                        string serverValue = descriptionWords[descriptionWords.Length - 1];
                        if (serverValue.Contains("]"))
                        {
                            serverValue = serverValue.Replace("]", "");
                        }

                        columnValues = columnValues + AllColumnListItems[7] + "=" + serverValue + "*";

                        nodeOperation = descriptionWords[descriptionWords.Length - 1];

                        // Column 8 is the text before the first " on ". Column 9 is the text between
                        // that " on " and " in ", with a leading "host" removed. Column 10 is the
                        // third word from the end.
                        int startIndex = description.IndexOf(" on ");

                        string resultString = description.Substring(0, startIndex);

                        resultString = resultString.Trim();

                        columnValues = columnValues + AllColumnListItems[8] + "=" + resultString + "*";

                        int startIndex1 = description.IndexOf(" on ") + " on ".Length;
                        int endIndex1 = description.IndexOf(" in ");
                        string resultString1 = description.Substring(startIndex1, endIndex1 - startIndex1);
                        resultString1 = resultString1.Trim();

                        // Contains looks anywhere in the span, but Remove always drops the first
                        // four characters. The word is stripped correctly only when the span
                        // begins with 'host'. The Trim that follows removes the space left after
                        // it.
                        if (resultString1.Contains("host "))
                        {
                            resultString1 = resultString1.Remove(0, "host".Length);
                        }
                        resultString1 = resultString1.Trim();

                        // When the span between " on " and " in " is blank, bracket field 9 is used
                        // for column 9. The same fallback appears in several branches below.
                        if (resultString1 == "")
                        {
                            resultString1 = bracketFields[9];
                        }

                        columnValues = columnValues + AllColumnListItems[9] + "=" + resultString1 + "*";

                        columnValues = columnValues + AllColumnListItems[10] + "=" + descriptionWords[descriptionWords.Length - 3] + "*";
                        return columnValues;
                    }

                    else if (description.Contains("Cannot login "))
                    {
                        // Column 7 is the fixed text 'login denied' whatever the rest of the
                        // description says.
                        columnValues = columnValues + AllColumnListItems[7] + "=" + "login denied" + "*";

                        string resultString = "";
                        // Column 8 is the text between the first '@' and the first ':', so 'Cannot
                        // login user@hostA: denied' gives 'hostA'. Without '@' column 8 stays
                        // empty. A ':' before the '@', or no ':' at all, gives a negative length
                        // and the line yields an empty string.
                        if (description.Contains("@"))
                        {

                            int findpos = description.IndexOf("@");
                            int findpos1 = description.IndexOf(":");
                            resultString = description.Substring(findpos + 1, findpos1 - findpos - 1);
                        }

                        // This branch fills column 9 with bracket field 9 as adjusted above, and
                        // writes no column 10.
                        columnValues = columnValues + AllColumnListItems[8] + "=" + resultString + "*" + AllColumnListItems[9] + "=" + bracketFields[9] + "*";
                        return columnValues;
                    }


                    else if (description.Contains(" logged out ") || description.Contains("logged in"))
                    {

                        // The outer test accepts 'logged in' without surrounding spaces, but this
                        // test and the next need spaces on both sides. A description ending in
                        // 'logged in' therefore adds no column 7. A description containing both
                        // phrases adds two column 7 pairs.
                        if (description.Contains(" logged out "))
                        {
                            columnValues = columnValues + AllColumnListItems[7] + "=" + "logged out" + "*";
                        }
                        if (description.Contains(" logged in "))
                        {
                            columnValues = columnValues + AllColumnListItems[7] + "=" + "logged in" + "*";
                        }
                        // Column 8 joins the first two words, and columns 9 and 10 are not
                        // written. A one-word description throws here and yields an empty string.
                        columnValues = columnValues + AllColumnListItems[8] + "=" + descriptionWords[0] + " " + descriptionWords[1] + "*";
                        return columnValues;
                    }
                    else if (description.Contains(" reboot "))
                    {
                        columnValues = columnValues + AllColumnListItems[7] + "=" + "reboot" + "*";

                        // Column 8 is the fifth word, column 9 the third word from the end and
                        // column 10 the last word. Fewer than five words throws.
                        columnValues = columnValues + AllColumnListItems[8] + "=" + descriptionWords[4] + "*";
                        string value = descriptionWords[descriptionWords.Length - 3];
                        if (value == "")
                        {
                            value = bracketFields[9];
                        }
                        columnValues = columnValues + AllColumnListItems[9] + "=" + value + "*" + AllColumnListItems[10] + "=" + descriptionWords[descriptionWords.Length - 1] + "*";
                        return columnValues;
                    }

                    else if (description.Contains(" shut down ") || description.Contains(" powered off"))
                    {

                        // This sub-case is reached only when the outer test matched ' shut down '
                        // or ' powered off'. It is tested first, so it wins over the plain powered
                        // off layout.
                        if (description.Contains(" Failed to power off the virtual machine"))
                        {
                            columnValues = columnValues + AllColumnListItems[7] + "=" + "shut down" + "*";
                            // IndexOf finds 'cannot' anywhere, even inside a longer word. Column 8
                            // is all text before it, untrimmed, and a missing 'cannot' throws.
                            int endpos2 = description.IndexOf("cannot");

                            string resultString = description.Substring(0, endpos2);

                            columnValues = columnValues + AllColumnListItems[8] + "=" + resultString + "*";


                            // Column 9 starts after the first "the" and column 10 after the first
                            // " on ". Both end at " in ".
                            int startpos3 = description.IndexOf("the") + "the".Length;
                            int endpos3 = description.IndexOf(" on ");
                            string resultString2 = description.Substring(startpos3, endpos3 - startpos3);
                            resultString2 = resultString2.Trim();
                            if (resultString2 == "")
                            {
                                resultString2 = bracketFields[9];
                            }
                            columnValues = columnValues + AllColumnListItems[9] + "=" + resultString2 + "*";

                            startpos3 = description.IndexOf(" on ") + " on ".Length;
                            endpos3 = description.IndexOf(" in ");
                            string resultString3 = description.Substring(startpos3, endpos3 - startpos3);
                            resultString3 = resultString3.Trim();

                            columnValues = columnValues + AllColumnListItems[10] + "=" + resultString3 + "*";


                        }
                        else if (description.Contains(" powered off"))
                        {


                            // Column 8 is the text before the first ' on '. Column 9 is bracket
                            // field 9, with no search in the description. Column 10 is the text
                            // between ' on ' and ' in '.
                            columnValues = columnValues + AllColumnListItems[7] + "=" + "Powered off" + "*";
                            int startpos = 0;
                            int endpos = description.IndexOf(" on ");

                            string resultString = description.Substring(startpos, endpos - startpos);
                            resultString = resultString.Trim();

                            columnValues = columnValues + AllColumnListItems[8] + "=" + resultString + "*";


                            columnValues = columnValues + AllColumnListItems[9] + "=" + bracketFields[9] + "*";


                            startpos = description.IndexOf(" on ") + " on ".Length;
                            endpos = description.IndexOf(" in ");
                            string resultString1 = description.Substring(startpos, endpos - startpos);
                            resultString1 = resultString1.Trim();

                            columnValues = columnValues + AllColumnListItems[10] + "=" + resultString1 + "*";

                        }
                        else
                        {

                            // Fallback for ' shut down ' lines without the two phrases above.
                            // Column 8 is the first two words. Column 9 is the third word from the
                            // end, or bracket field 9 when that word is empty. Column 10 is the
                            // last word.
                            columnValues = columnValues + AllColumnListItems[7] + "=" + "shut down" + "*";

                            columnValues = columnValues + AllColumnListItems[8] + "=" + descriptionWords[0] + " " + descriptionWords[1] + "*";

                            string value = descriptionWords[descriptionWords.Length - 3];
                            if (value == "")
                            {
                                value = bracketFields[9];
                            }
                            columnValues = columnValues + AllColumnListItems[9] + "=" + value + "*" + AllColumnListItems[10] + "=" + descriptionWords[descriptionWords.Length - 1] + "*";
                        }
                        return columnValues;
                    }

                    else if (description.Contains(" powered on"))
                    {

                        // Same layout as the powered off case. For 'vm01 on esx01 in dc01 is
                        // powered on', column 8 is 'vm01' and column 10 is 'esx01', the text
                        // between the first ' on ' and ' in '.
                        columnValues = columnValues + AllColumnListItems[7] + "=" + "Powered On" + "*";
                        int startpos = 0;
                        int endpos = description.IndexOf(" on ");

                        string resultString = description.Substring(startpos, endpos - startpos);
                        resultString = resultString.Trim();

                        columnValues = columnValues + AllColumnListItems[8] + "=" + resultString + "*";


                        columnValues = columnValues + AllColumnListItems[9] + "=" + bracketFields[9] + "*";


                        startpos = description.IndexOf(" on ") + " on ".Length;
                        endpos = description.IndexOf(" in ");
                        string resultString1 = description.Substring(startpos, endpos - startpos);
                        resultString1 = resultString1.Trim();

                        columnValues = columnValues + AllColumnListItems[10] + "=" + resultString1 + "*";
                        return columnValues;
                    }

                    else if (description.Contains("Reconfigured"))
                    {
                        columnValues = columnValues + AllColumnListItems[7] + "=" + "Reconfigured" + "*";

                        // Column 8 is not trimmed, so 'Reconfigured vm01 on esx01 in dc01' gives '
                        // vm01' with its leading space. Column 9 is the third word from the end,
                        // 'esx01', and column 10 is the last word, 'dc01'.
                        int startpos = description.IndexOf("Reconfigured") + "Reconfigured".Length;
                        int endpos = description.IndexOf(" on ");
                        string resultString = description.Substring(startpos, endpos - startpos);
                        columnValues = columnValues + AllColumnListItems[8] + "=" + resultString + "*";

                        string value = descriptionWords[descriptionWords.Length - 3];
                        if (value == "")
                        {
                            value = bracketFields[9];
                        }
                        columnValues = columnValues + AllColumnListItems[9] + "=" + value + "*" + AllColumnListItems[10] + "=" + descriptionWords[descriptionWords.Length - 1] + "*";
                        return columnValues;
                    }
                    else if (description.Contains("Renamed"))
                    {
                        columnValues = columnValues + AllColumnListItems[7] + "=" + "Renamed" + "*";

                        // Column 8 is the untrimmed text between 'Renamed' and the first ' from ',
                        // so it starts with a space. If ' from ' is missing or comes before
                        // 'Renamed', the call throws and the line yields an empty string.
                        int startpos = description.IndexOf("Renamed") + "Renamed".Length;
                        int endpos = description.IndexOf(" from ");
                        string resultString = description.Substring(startpos, endpos - startpos);
                        columnValues = columnValues + AllColumnListItems[8] + "=" + resultString + "*";

                        // The new name is read from the first " to " up to " in ". Column 8 holds
                        // the text between "Renamed" and " from ".
                        startpos = description.IndexOf(" to ") + " to ".Length;
                        endpos = description.IndexOf(" in ");
                        string resultString1 = description.Substring(startpos, endpos - startpos);
                        resultString1 = resultString1.Trim();
                        if (resultString1 == "")
                        {
                            resultString1 = bracketFields[9];
                        }

                        columnValues = columnValues + AllColumnListItems[9] + "=" + resultString1 + "*";

                        columnValues = columnValues + AllColumnListItems[10] + "=" + descriptionWords[descriptionWords.Length - 1] + "*";
                        return columnValues;
                    }

                    else if (description.Contains(" reset"))
                    {
                        columnValues = columnValues + AllColumnListItems[7] + "=" + "reset" + "*";

                        // ' reset' also matches longer words that begin with it. For 'vm01 on
                        // esx01 in dc01 is reset', column 8 is 'vm01'. Column 9 is the fifth word
                        // from the end, 'esx01', with the bracket fallback, and column 10 is the
                        // third word from the end, 'dc01'.
                        int lastIndex = description.IndexOf(" on ");

                        string resultString = description.Substring(0, lastIndex);
                        resultString = resultString.Trim();

                        columnValues = columnValues + AllColumnListItems[8] + "=" + resultString + "*";

                        string value = descriptionWords[descriptionWords.Length - 5];
                        if (value == "")
                        {
                            value = bracketFields[9];
                        }
                        columnValues = columnValues + AllColumnListItems[9] + "=" + value + "*" + AllColumnListItems[10] + "=" + descriptionWords[descriptionWords.Length - 3] + "*";
                        return columnValues;
                    }

                    else if (description.Contains(" unreachable"))
                    {
                        // Column 7 is the fixed label 'Remote logging' and column 8 the third
                        // word. Column 9 is the fixed 'unreachable' and column 10 is empty; fewer
                        // than three words throws.
                        columnValues = columnValues + AllColumnListItems[7] + "=" + "Remote logging" + "*";

                        columnValues = columnValues + AllColumnListItems[8] + "=" + descriptionWords[2] + "*";
                        columnValues = columnValues + AllColumnListItems[9] + "=" + "unreachable" + "*" + AllColumnListItems[10] + "=" + "*";
                        return columnValues;
                    }

                    else if (description.Contains("Permission"))
                    {
                        // IndexOf matches the letters 'for' anywhere, even inside another word.
                        // Column 7 is everything before that first match, trimmed. Column 8 runs
                        // from just after it to the first ' on ' and keeps its leading space.
                        // Column 10 here, and in the Account, Password, enabled and Firewall
                        // branches, is a single space rather than empty.
                        int endpos2 = description.IndexOf("for");

                        string resultString2 = description.Substring(0, endpos2);
                        resultString2 = resultString2.Trim();

                        columnValues = columnValues + AllColumnListItems[7] + "=" + resultString2 + "*";

                        endpos2 = description.IndexOf("for") + "for".Length;
                        int endpos3 = description.IndexOf(" on ");
                        string resultString3 = description.Substring(endpos2, endpos3 - endpos2);
                        columnValues = columnValues + AllColumnListItems[8] + "=" + resultString3 + "*";

                        columnValues = columnValues + AllColumnListItems[9] + "=" + "role" + "*" + AllColumnListItems[10] + "= " + "*";
                        return columnValues;
                    }

                    else if (description.Contains("Account "))
                    {
                        // Column 7 runs from after the first 'was' to ' on ', untrimmed; 'was' may
                        // sit inside another word. Column 8 is the trimmed name between 'Account'
                        // and ' was '. So 'Account svc01 was created on esx01' gives ' created'
                        // and 'svc01'.
                        int endpos = description.IndexOf("was") + "was".Length;
                        int endpos1 = description.IndexOf(" on ");
                        string resultString = description.Substring(endpos, endpos1 - endpos);
                        columnValues = columnValues + AllColumnListItems[7] + "=" + resultString + "*";

                        endpos = description.IndexOf("Account") + "Account".Length;
                        endpos1 = description.IndexOf(" was ");
                        string resultString1 = description.Substring(endpos, endpos1 - endpos);
                        resultString1 = resultString1.Trim();
                        columnValues = columnValues + AllColumnListItems[8] + "=" + resultString1 + "*";

                        columnValues = columnValues + AllColumnListItems[9] + "=" + "Account" + "*" + AllColumnListItems[10] + "= " + "*";
                        return columnValues;
                    }

                    else if (description.Contains("Password "))
                    {
                        // 'Password was changed for account svc01 on esx01' gives column 7
                        // 'Password  changed', where the untrimmed leading space doubles the gap.
                        // Column 8 is 'svc01', found after lowercase 'account'. Lines containing
                        // 'Account ' are caught by the branch above first.
                        int endpos = description.IndexOf("was") + "was".Length;
                        int endpos1 = description.IndexOf(" for ");
                        string resultString = description.Substring(endpos, endpos1 - endpos);
                        resultString = "Password " + resultString;
                        columnValues = columnValues + AllColumnListItems[7] + "=" + resultString + "*";

                        endpos = description.IndexOf("account") + "account".Length;
                        endpos1 = description.IndexOf(" on ");
                        string resultString1 = description.Substring(endpos, endpos1 - endpos);
                        resultString1 = resultString1.Trim();
                        columnValues = columnValues + AllColumnListItems[8] + "=" + resultString1 + "*";

                        columnValues = columnValues + AllColumnListItems[9] + "=" + "User" + "*" + AllColumnListItems[10] + "= " + "*";
                        return columnValues;
                    }

                    else if (description.Contains("enabled"))
                    {
                        // Any description containing 'enabled' stops here, before the Firewall
                        // test. Column 8 is the first word, and columns 9 and 10 are single
                        // spaces.
                        columnValues = columnValues + AllColumnListItems[7] + "=" + "enabled" + "*";
                        columnValues = columnValues + AllColumnListItems[8] + "=" + descriptionWords[0] + "*";
                        columnValues = columnValues + AllColumnListItems[9] + "= " + "*" + AllColumnListItems[10] + "= " + "*";
                        return columnValues;
                    }

                    else if (description.Contains("Firewall"))
                    {
                        string lastQuoted = "";
                        string firewallText = description;
                        // The lazy pattern matches each single-quoted span separately, and the
                        // loop keeps only the last one, quotes included. With no match, column 7
                        // is empty. So "Firewall rule 'ssh' set to 'true'" gives "'true'" for
                        // column 7.
                        Regex rgx1 = new Regex("'.*?'");
                        MatchCollection matches = rgx1.Matches(firewallText);
                        foreach (var match in matches)
                        {
                            lastQuoted = match.ToString();
                        }
                        columnValues = columnValues + AllColumnListItems[7] + "=" + lastQuoted + "*";

                        int endpos = description.IndexOf(" set ");
                        // Column 8 runs from ' set ' to the first occurrence of the last word,
                        // trimmed, giving 'set to' in the example above. A missing ' set ' throws,
                        // as does a last word that first appears before it, and the line yields an
                        // empty string.
                        int endpos1 = description.IndexOf(descriptionWords[descriptionWords.Length - 1]);
                        string resultString = description.Substring(endpos, endpos1 - endpos);
                        resultString = resultString.Trim();
                        columnValues = columnValues + AllColumnListItems[8] + "=" + resultString + "*";

                        columnValues = columnValues + AllColumnListItems[9] + "=" + "Firewall configuration" + "*" + AllColumnListItems[10] + "= " + "*";
                        return columnValues;
                    }

                    else if (description.Contains(" Power Off "))

                    {
                        // This branch and the next four add only column 7. They then fall through
                        // to the shared tail below instead of returning.
                        columnValues = columnValues + AllColumnListItems[7] + "=" + "Power Off" + "*";
                    }

                    else if (description.Contains(" Power On "))
                    {
                        columnValues = columnValues + AllColumnListItems[7] + "=" + "Power On" + "*";
                    }

                    else if (description.Contains(" powering On"))
                    {
                        columnValues = columnValues + AllColumnListItems[7] + "=" + "powering On" + "*";
                    }
                    else if (description.Contains(" Suspend "))
                    {
                        columnValues = columnValues + AllColumnListItems[7] + "=" + "Suspend" + "*";
                    }
                    else
                    {
                        // Descriptions that matched no phrase take bracket field 4 as column 7.
                        columnValues = columnValues + AllColumnListItems[7] + "=" + bracketFields[4] + "*";
                    }

                    // The tail runs only after the five non-returning branches above. A
                    // description starting with 'Creating' throws away everything built so far and
                    // returns empty. One starting with 'Created' gets the untrimmed text up to '
                    // on ' as column 8, and any other gets a single space.
                    if (descriptionWords[0] == "Creating")
                    {
                        columnValues = "";
                        return columnValues;
                    }

                    else if (descriptionWords[0] == "Created")
                    {
                        int endpos2 = description.IndexOf("Created") + "Created".Length;
                        int endpos3 = description.IndexOf(" on ");
                        string resultString3 = description.Substring(endpos2, endpos3 - endpos2);

                        columnValues = columnValues + AllColumnListItems[8] + "=" + resultString3 + "*";
                    }

                    else
                    {
                        columnValues = columnValues + AllColumnListItems[8] + "= " + "*";
                    }

                    // Column 9 is bracket field 9 as adjusted near the top, and column 10 is a
                    // single space.
                    columnValues = columnValues + AllColumnListItems[9] + "=" + bracketFields[9] + "*" + AllColumnListItems[10] + "= " + "*";

                    return columnValues;
                }

                else
                {
                    return "";
                }
            }
            catch (Exception e)
            {
                // Every exception, whether from indexing, Substring or int.Parse, returns the same
                // empty string as a non-matching line. Callers cannot tell the two cases apart.
                return "";
            }
        }


        /// <summary>
        /// Builds nine tag-wrapped lines joined by '\n', with no trailing newline, in the order of
        /// the parameters. Values are inserted as they are, without escaping. A null argument
        /// throws at its Trim call.
        /// </summary>
        public string WriteColumnNameWithValues(string Who, string When, string What, string Where, string From, string Operation, string ObjectName, string ObjectType, string Severity)
        {
            string returnvalue = "";

            Who = Who.Trim();
            When = When.Trim();
            What = What.Trim();
            Where = Where.Trim();
            From = From.Trim();

            // Operation is trimmed but has no 'N/A' default, so an empty operation gives an empty
            // Operation tag, unlike the other eight fields.
            Operation = Operation.Trim();

            ObjectName = ObjectName.Trim();
            ObjectType = ObjectType.Trim();
            Severity = Severity.Trim();


            if (Who == "")
            {
                Who = "N/A";
            }

            if (When == "")
            {
                When = "N/A";
            }

            if (What == "")
            {
                What = "N/A";
            }

            if (Where == "")
            {
                Where = "N/A";
            }

            if (From == "")
            {
                From = "N/A";
            }

            if (ObjectName == "")
            {
                ObjectName = "N/A";
            }

            if (ObjectType == "")
            {
                ObjectType = "N/A";
            }

            if (Severity == "")
            {
                Severity = "N/A";
            }

            returnvalue = "<Who>" + Who + "</Who>\n" +
                          "<When>" + When + "</When>\n" +
                          "<What>" + What + "</What>\n" +
                          "<Where>" + Where + "</Where>\n" +
                          "<From>" + From + "</From>\n" +
                          "<Operation>" + Operation + "</Operation>\n" +
                          "<ObjectName>" + ObjectName + "</ObjectName>\n" +
                          "<ObjectType>" + ObjectType + "</ObjectType>\n" +
                          "<Severity>" + Severity + "</Severity>" ;
            return returnvalue;
        }

        /// <summary>
        /// A syslog priority is facility times eight plus severity, so the remainder modulo 8 is
        /// the severity code, with 0 the most severe. Codes 0 to 2 give High, 3 and 4 give Medium,
        /// and 5 to 7 give Low. Priority 14 gives 6, Low, and priority 34 gives 2, High. A negative
        /// value keeps its sign under % and reaches the default, Low.
        /// </summary>
        public string GetSeverity(int value)
        {
            string returnValue = "";

            int result = value % 8;


            switch (result)
            {
                case 0:
                    returnValue = "High";
                    break;
                case 1:
                    returnValue = "High";
                    break;
                case 2:
                    returnValue = "High";
                    break;
                case 3:
                    returnValue = "Medium";
                    break;
                case 4:
                    returnValue = "Medium";
                    break;
                case 5:
                    returnValue = "Low";
                    break;
                case 6:
                    returnValue = "Low";
                    break;
                case 7:
                    returnValue = "Low";
                    break;
                default:
                    returnValue = "Low";
                    break;
            }

            return returnValue;
        }

        /// <summary>
        /// Fills AllColumnListItems with one entry per line of AllCloumnList.txt, and each line's
        /// position is the column index the parser uses. The list is cleared first. A missing or
        /// unreadable file leaves it empty, and every later parse then returns an empty string.
        /// </summary>
        public void GetAllColumnList()
        {
            AllColumnListItems.Clear();
            try
            {
                string sourceFile = OutPutFolderPath + "\\AllCloumnList.txt";
                if (File.Exists(sourceFile))
                {
                    string[] allLines = File.ReadAllLines(sourceFile);
                    foreach (string line in allLines)
                    {
                        string addline = line;
                        // NUL characters are removed before storing. Blank lines are still added,
                        // so they keep the indexes of later columns in place.
                        addline = addline.Replace("\0", "");
                        AllColumnListItems.Add(addline);
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Resets the eight ItemIn fields and refills them from CustomMapping.txt through a
        /// temporary copy. The file must have exactly eight lines in the order Who, When, What,
        /// Where, From, Operation, ObjectName, ObjectType. Any other line count leaves all eight
        /// fields empty, and an empty line leaves its own field empty.
        /// </summary>
        public void GetSelectedColumnValues()
        {
            string sourceFile = OutPutFolderPath + "\\CustomMapping.txt";
            string sourceFileTemp = OutPutFolderPath + "\\CustomMapping_temp.txt";

            // The copy runs before the try, so a missing CustomMapping.txt throws to the caller
            // before any field is reset. Overwrite is on, so a temp file left by an earlier run is
            // replaced.
            File.Copy(sourceFile, sourceFileTemp, true);

            try
            {
                ItemInWho = "";
                ItemInWhen = "";
                ItemInWhat = "";
                ItemInWhere = "";
                ItemInFrom = "";
                ItemInOperation = "";
                ItemInObjectName = "";
                ItemInObjectType = "";
                if (File.Exists(sourceFileTemp))
                {
                    string[] allLines = File.ReadAllLines(sourceFileTemp);
                    if (allLines.Length == 8)
                    {
                        if (allLines[0] != "")
                        {
                            string addline = allLines[0];
                            addline = addline.Replace("\0", "");
                            // Each offset is the length of the opening tag, so each line must
                            // begin exactly with its tag. '<Who>admin</Who>' gives Substring(5, 10
                            // - 5) = 'admin'. A missing closing tag gives a negative length and
                            // jumps to the catch, which keeps fields already filled.
                            ItemInWho = addline.Substring(5, addline.IndexOf("</Who>") - 5);
                        }

                        if (allLines[1] != "")
                        {
                            string addline = allLines[1];
                            addline = addline.Replace("\0", "");
                            ItemInWhen = addline.Substring(6, addline.IndexOf("</When>") - 6);
                        }

                        if (allLines[2] != "")
                        {
                            string addline = allLines[2];
                            addline = addline.Replace("\0", "");
                            ItemInWhat = addline.Substring(6, addline.IndexOf("</What>") - 6);
                        }

                        if (allLines[3] != "")
                        {
                            string addline = allLines[3];
                            addline = addline.Replace("\0", "");
                            ItemInWhere = addline.Substring(7, addline.IndexOf("</Where>") - 7);
                        }

                        if (allLines[4] != "")
                        {
                            string addline = allLines[4];
                            addline = addline.Replace("\0", "");
                            ItemInFrom = addline.Substring(6, addline.IndexOf("</From>") - 6);
                        }

                        if (allLines[5] != "")
                        {
                            string addline = allLines[5];
                            addline = addline.Replace("\0", "");
                            // 11 is the length of '<Operation>', and the 12 used below is the
                            // length of '<ObjectName>' and '<ObjectType>'.
                            ItemInOperation = addline.Substring(11, addline.IndexOf("</Operation>") - 11);
                        }

                        if (allLines[6] != "")
                        {
                            string addline = allLines[6];
                            addline = addline.Replace("\0", "");
                            ItemInObjectName = addline.Substring(12, addline.IndexOf("</ObjectName>") - 12);
                        }

                        if (allLines[7] != "")
                        {
                            string addline = allLines[7];
                            addline = addline.Replace("\0", "");
                            ItemInObjectType = addline.Substring(12, addline.IndexOf("</ObjectType>") - 12);
                        }
                    }
                }
                // The delete is reached only when every line parsed, since any exception above
                // skips it and leaves the temp file in place.
                if (File.Exists(sourceFileTemp))
                {
                    File.Delete(sourceFileTemp);
                }
            }
            catch (Exception)
            {

            }
        }
        public bool StopAudit()
        {
            // Clears the continue flag, closes the receiving client as UDPReceiver's own catch
            // does, which ends the receive chain, and always reports true.
            m_bContinueAudit = false;
            // The null check lets StopAudit run even when no receiving client was ever created.
            if (udp != null)
            {
                udp.Close();
            }
            return true;
        }
    }
}
