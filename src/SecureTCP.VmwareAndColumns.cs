/*
 * Turns one raw syslog event line into a flat string of "column=value*" pairs, using column names
 * loaded from a text file, and also reads a tag-per-line mapping file into per-column fields.
 * GetAllColumnList must fill AllColumnListItems before ParseJsonOutPutMessageForvmwareDevice runs,
 * because the parser looks up column names by position in that list. The parser sends the priority
 * prefix through GetSeverity and stores the result in the shared nodeSeverity field; some event
 * kinds also set nodeOperation. WriteColumnNameWithValues emits tag lines in the same order that
 * GetSelectedColumnValues reads them back by line index.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Resources;
using System.Text.RegularExpressions;
using ConnectorInterfaces;

namespace Clouds
{
    public partial class SecureTCP : IConnector
    {
        /// <summary>
        /// Returns "" when the text lacks " Event " or when any step throws. Otherwise it returns
        /// pairs separated by "*": columns 0-3 from words 1-4, column 6 from a bracketed field,
        /// then columns 7-10 filled by the first keyword branch that matches. AllColumnListItems
        /// needs at least 11 entries, or the lookup throws and the result is "".
        /// </summary>
        public string ParseJsonOutPutMessageForvmwareDevice(string message,string Message)
        {
            string ItemOutPut = "";
            try
            {
                // New Way to parse...
                //Split with keywords, Since this log message has not constant length so keywords are best way to split it.
                //new line splitters
                string[] mp = Regex.Split(message, Environment.NewLine);
                // TrimEnd treats the newline string as a set of characters, so any run of trailing
                // CR and LF characters is removed, in any order.
                message = message.TrimEnd(Environment.NewLine.ToCharArray());
                mp = Regex.Split(message, Environment.NewLine);

                // Only event lines are parsed. Any other text skips this block and returns the
                // initial "".
                if (message.Contains(" Event "))
                {
                    //String is split using given  characters
                    String[] spaceSepartor = { " " };

                    // Split message with given splitters
                    String[] SplittedPlaceItems = message.Split(spaceSepartor, StringSplitOptions.RemoveEmptyEntries);

                    // Priority/Severity/Value1
                    string ParseNode = SplittedPlaceItems[0];

                    // Handles a syslog priority prefix glued to the first token, e.g. "<166>host"
                    // gives priority = "166". The "<166>" prefix is then moved onto token 1 so that
                    // token carries it into the first output column.
                    if (ParseNode.Contains("<"))
                    {
                        // The prefix is taken as everything before the first '>', and Remove(0,1)
                        // then drops the leading '<'. This assumes '<' is the first character.
                        // With no '>', IndexOf returns -1, Substring throws, and the catch returns
                        // "".
                        int priorityEnd = ParseNode.IndexOf('>', 0);
                        string priority = ParseNode.Substring(0, priorityEnd);
                        priority = priority.Remove(0, 1);

                        // int.Parse throws on non-digit text, which also ends in "". The severity
                        // is kept in a field rather than in the returned string.
                        nodeSeverity = GetSeverity(int.Parse(priority));
 
                        ParseNode = ParseNode.Substring(priorityEnd + 1);
                        SplittedPlaceItems[1] = "<" + priority + ">" + SplittedPlaceItems[1];
                    }

                    // EventIdentifier
                    int EventIdentifier = message.IndexOf("Event");

                    //Second Space is the first keyword- Index position
                    int index = message.IndexOf(' ', message.IndexOf(' ') + 1);

                    // Split upto space  message splitters
                    String[] innerSpaceSepartor = { " " };

                    // With a limit of 10, element 9 holds the whole rest of the line after the
                    // ninth word, inner spaces included. A line with fewer than ten words has no
                    // element 9 and throws.
                    String[] ItemsinSquareValue3 = message.Split(innerSpaceSepartor, 10, StringSplitOptions.RemoveEmptyEntries);

                    String InMessage = ItemsinSquareValue3[9];
                    // [ & ] seperator
                    String[] separators = { "[", "]" };

                    // Splits that remainder on both '[' and ']' into at most 15 pieces. Piece 8
                    // becomes column 6, piece 9 is the fallback source value used by many
                    // branches, piece 4 is the fallback status, and the last piece is the free
                    // text parsed below.
                    String[] ValueInSquareValue3 = ItemsinSquareValue3[9].Split(separators, 15, StringSplitOptions.RemoveEmptyEntries);

                    // New FormaT
                    if (ValueInSquareValue3[9] == " " & ValueInSquareValue3[10] != " ")
                    {
                        ValueInSquareValue3[9] = ValueInSquareValue3[10];
                    }
                    if (ValueInSquareValue3[10] == " " & ValueInSquareValue3[9] == " ")
                    {
                        ValueInSquareValue3[9] = "";
                    }

                    // Because the split stops at 15 pieces, the last piece can still contain
                    // brackets. That is why a remaining ']' is stripped here.
                    string Values = ValueInSquareValue3[ValueInSquareValue3.Length - 1];
                    if (Values.Contains("]"))
                    {
                        Values = Values.Replace("]", "");
                    }

                    // StringSplitOptions.None keeps an empty word for each doubled space, so a
                    // word counted from the end can be "". The branches below test for "" and fall
                    // back to piece 9.
                    string[] ItemsValues = Values.Split(spaceSepartor, StringSplitOptions.None);

                    // Common prefix shared by every branch. Columns 4 and 5 are never written by
                    // this method.
                    ItemOutPut = AllColumnListItems[0] + "=" + SplittedPlaceItems[1] + "*" +
                        AllColumnListItems[1] + "=" + SplittedPlaceItems[2] + "*" + AllColumnListItems[2] + "=" + SplittedPlaceItems[3] + "*" + AllColumnListItems[3] 
                        + "=" + SplittedPlaceItems[4] + "*" + AllColumnListItems[6] + "=" + ValueInSquareValue3[8] + "*";

                    // The branches are tested in order and only the first match runs. For example,
                    // text containing both "Renamed" and " reset" is handled as Renamed.
                    if (Values.Contains("stopping") || Values.Contains("starting") || Values.Contains("suspended") || Values.Contains("resumed"))
                    {
                        string Last2Index = ItemsValues[ItemsValues.Length - 1];
                        if (Last2Index.Contains("]"))
                        {
                            Last2Index = Last2Index.Replace("]", "");
                        }

                        //<StatusID>
                        ItemOutPut += AllColumnListItems[7] + "=" + Last2Index + "*";

                        // This sets the nodeOperation field, not a local, to the last word of the text.
                        nodeOperation = ItemsValues[ItemsValues.Length - 1];

                        //<ActionID>
                        int actionID = Values.IndexOf("on");
                        // IndexOf("on") finds the first "on" anywhere, including inside a word,
                        // and Substring(0, -1) throws if there is none. Trace for "VM1 on host
                        // esx01 in DC1 is stopping": "on" is at 4, so the action is "VM1".
                        string actionIDValue = Values.Substring(0, actionID);
                        actionIDValue = actionIDValue.Trim();
                        ItemOutPut += AllColumnListItems[8] + "=" + actionIDValue + "*";

                        int sourceID = Values.IndexOf("on") + "on".Length;
                        int instatusID = Values.IndexOf(" in ");
                        // In the same trace, the source starts at 6 and " in " is at 17, giving "
                        // host esx01". Trimming and dropping the "host" word leaves "esx01".
                        string sourceIDValue = Values.Substring(sourceID, instatusID - sourceID);
                        sourceIDValue = sourceIDValue.Trim();
                        if (sourceIDValue.StartsWith("host "))
                        {
                            sourceIDValue = sourceIDValue.Remove(0, "host".Length);
                        }
                        sourceIDValue = sourceIDValue.Trim();
                        // An empty source, for example from doubled spaces, falls back to bracket
                        // piece 9.
                        if (sourceIDValue == "")
                        {
                            sourceIDValue = ValueInSquareValue3[9];
                        }
                        //<From>
                        ItemOutPut += AllColumnListItems[9] + "=" + sourceIDValue + "*";

                        //<Who>
                        ItemOutPut += AllColumnListItems[10] + "=" + ItemsValues[ItemsValues.Length - 3] + "*";
                    }
                    else if (Values.Contains("Cannot login "))
                    {
                        // Every login failure gets the fixed status "login denied", whatever the
                        // reason text says.
                        ItemOutPut += AllColumnListItems[7] + "=login denied" + "*";
                        string localMessage = "";

                        if (Values.Contains("@"))
                        {
                            int i = Values.IndexOf("@");
                            int nr = Values.IndexOf(":");
                            // Takes the text between the first '@' and the first ':'. For "Cannot
                            // login admin@hostA: reason" that is "hostA". If the first ':' comes
                            // before the '@', the length is negative and Substring throws.
                            localMessage = Values.Substring(i + 1, nr - i - 1);
                        }

                        //<ActionID>
                        ItemOutPut += AllColumnListItems[8] + "=" + localMessage + "*";

                        // Column 10 is not written in this branch.
                        ItemOutPut += AllColumnListItems[9] + "=" + ValueInSquareValue3[9] + "*";
                    }
                    else if (Values.Contains(" logged out ") || Values.Contains("logged in"))
                    {
                        // The outer test accepts "logged in" with no surrounding spaces, but the
                        // status checks need spaces on both sides. Text ending in "logged in"
                        // therefore gets no column 7, and columns 9 and 10 are never written in
                        // this branch.
                        if (Values.Contains(" logged out "))
                        {
                            ItemOutPut += AllColumnListItems[7] + "=logged out" + "*";
                        }
                        if (Values.Contains(" logged in "))
                        {
                            ItemOutPut += AllColumnListItems[7] + "=logged in" + "*";
                        }
                        //<ActionID>
                        ItemOutPut += AllColumnListItems[8] + "=" + ItemsValues[0] +" "+ ItemsValues[1] + "*";
                    }
                    else if (Values.Contains(" reboot "))
                    {
                        ItemOutPut += AllColumnListItems[7] + "=reboot" + "*";

                        //<ActionID>
                        ItemOutPut += AllColumnListItems[8] + "=" + ItemsValues[4] + "*";
                        // From is the third word from the end and Who is the last word. These
                        // fixed positions depend on the wording staying the same.
                        string fd = ItemsValues[ItemsValues.Length - 3];

                        if (fd == "")
                        {
                            fd = ValueInSquareValue3[9];
                        }
                        ItemOutPut += AllColumnListItems[9] + "=" + fd + "*"
                            + AllColumnListItems[10] + "=" + ItemsValues[ItemsValues.Length - 1] + "*";
                    }
                    else if (Values.Contains(" shut down ") || Values.Contains(" powered off"))
                    {
                        // This check runs before " powered off", so a failed power-off is reported
                        // as "shut down" and not as "Powered off".
                        if (Values.Contains(" Failed to power off the virtual machine"))
                        {
                            ItemOutPut += AllColumnListItems[7] + "=shut down" + "*";

                            // The action is everything before the first "cannot", not trimmed. It
                            // throws if "cannot" is absent.
                            int actionID = Values.IndexOf("cannot");
                            string actionIDValue = Values.Substring(0, actionID);
                            ItemOutPut += AllColumnListItems[8] + "=" + actionIDValue + "*";

                            // The object name runs from just after the first "the" to the first "
                            // on ". A "the" inside an earlier word shifts the start point.
                            int sourceID = Values.IndexOf("the") + "the".Length;
                            int instatusID = Values.IndexOf(" on ");
                            string sourceIDValue = Values.Substring(sourceID, instatusID - sourceID);
                            sourceIDValue = sourceIDValue.Trim();
                            if (sourceIDValue == "")
                            {
                                sourceIDValue = ValueInSquareValue3[9];
                            }
                            ItemOutPut += AllColumnListItems[9] + "=" + sourceIDValue + "*";

                            //<From>
                            sourceID = Values.IndexOf("on") + "on".Length;
                            instatusID = Values.IndexOf(" in ");
                            // The source text lies between the first "on" and the first " in ".
                            // Both keywords must appear, with "on" before " in ", or Substring
                            // throws.
                            string fromValue = Values.Substring(sourceID, instatusID - sourceID);
                            fromValue = fromValue.Trim();
                            ItemOutPut += AllColumnListItems[10] + "=" + fromValue + "*";
                        }
                        else if (Values.Contains(" powered off"))
                        {
                            ItemOutPut += AllColumnListItems[7] + "=Powered off" + "*";
                            // The action is all text before the first " on ", trimmed. Column 9 is
                            // always bracket piece 9 here, with no empty check.
                            int sourceID = 0;
                            int instatusID = Values.IndexOf(" on ");
                            string sourceIDValue = Values.Substring(sourceID, instatusID - sourceID);
                            sourceIDValue = sourceIDValue.Trim();
                            ItemOutPut += AllColumnListItems[8] + "=" + sourceIDValue + "*";

                            ItemOutPut += AllColumnListItems[9] + "=" + ValueInSquareValue3[9] + "*";

                            //<From>
                            sourceID = Values.IndexOf("on") + "on".Length;
                            instatusID = Values.IndexOf(" in ");
                            string fromValue = Values.Substring(sourceID, instatusID - sourceID);
                            fromValue = fromValue.Trim();
                            ItemOutPut += AllColumnListItems[10] + "=" + fromValue + "*";
                        }
                        else
                        {
                            // Plain shut-down text reuses the word-position layout of the reboot
                            // branch: the first two words are the action, the third word from the
                            // end is From, and the last word is Who.
                            ItemOutPut += AllColumnListItems[7] + "=shut down" + "*";

                            ItemOutPut += AllColumnListItems[8] + "=" + ItemsValues[0] + " " + ItemsValues[1] + "*";
                            string DestString2 = ItemsValues[ItemsValues.Length - 3];

                            if (DestString2 == "")
                            {
                                DestString2 = ValueInSquareValue3[9];
                            }
                            ItemOutPut += AllColumnListItems[9] + "=" + DestString2 + "*"
                                + AllColumnListItems[10] + "=" + ItemsValues[ItemsValues.Length - 1] + "*";
                        }
                    }
                    else if (Values.Contains(" powered on"))
                    {
                        // The phrase " powered on" itself contains " on " when a space follows it,
                        // so the action can end at the status phrase and not at a later " on ".
                        ItemOutPut += AllColumnListItems[7] + "=Powered On" + "*";

                        int sourceID = 0;
                        int instatusID = Values.IndexOf(" on ");
                        string sourceIDValue = Values.Substring(sourceID, instatusID - sourceID);
                        sourceIDValue = sourceIDValue.Trim();
                        ItemOutPut += AllColumnListItems[8] + "=" + sourceIDValue + "*";

                        ItemOutPut += AllColumnListItems[9] + "=" + ValueInSquareValue3[9] + "*";

                        //<From>
                        sourceID = Values.IndexOf("on") + "on".Length;
                        instatusID = Values.IndexOf(" in ");
                        string fromValue = Values.Substring(sourceID, instatusID - sourceID);
                        fromValue = fromValue.Trim();
                        ItemOutPut += AllColumnListItems[10] + "=" + fromValue + "*";
                    }
                    else if (Values.Contains("Reconfigured"))
                    {
                        ItemOutPut += AllColumnListItems[7] + "=Reconfigured" + "*";

                        int sourceID = Values.IndexOf("Reconfigured") + "Reconfigured".Length;
                        int instatusID = Values.IndexOf(" on ");
                        // The object text is not trimmed, so it keeps the space that follows
                        // "Reconfigured".
                        string sourceIDValue = Values.Substring(sourceID, instatusID - sourceID);
                        ItemOutPut += AllColumnListItems[8] + "=" + sourceIDValue + "*";

                        string DestString2 = ItemsValues[ItemsValues.Length - 3];

                        if (DestString2 == "")
                        {
                            DestString2 = ValueInSquareValue3[9];
                        }
                        ItemOutPut += AllColumnListItems[9] + "=" + DestString2 + "*"
                         + AllColumnListItems[10] + "=" + ItemsValues[ItemsValues.Length - 1] + "*";
                    }
                    else if (Values.Contains("Renamed"))
                    {
                        ItemOutPut += AllColumnListItems[7] + "=Renamed" + "*";

                        int sourceID = Values.IndexOf("Renamed") + "Renamed".Length;
                        int instatusID = Values.IndexOf(" from ");
                        // Takes the text between "Renamed" and " from ", untrimmed. " from " must
                        // follow "Renamed", or the length is negative and Substring throws.
                        string sourceIDValue = Values.Substring(sourceID, instatusID - sourceID);
                        ItemOutPut += AllColumnListItems[8] + "=" + sourceIDValue + "*";

                        // The new name starts after the first "to" anywhere in the text, which can
                        // fall inside an earlier word.
                        sourceID = Values.IndexOf("to") + "to".Length;
                        instatusID = Values.IndexOf(" in ");
                        string fromValue = Values.Substring(sourceID, instatusID - sourceID);
                        fromValue = fromValue.Trim();
                        if (fromValue == "")
                        {
                            fromValue = ValueInSquareValue3[9];
                        }
                        ItemOutPut += AllColumnListItems[9] + "=" + fromValue + "*";
                        ItemOutPut += AllColumnListItems[10] + "=" + ItemsValues[ItemsValues.Length - 1] + "*";
                    }
                    else if (Values.Contains(" reset"))
                    {
                        ItemOutPut += AllColumnListItems[7] + "=reset" + "*";
                        // The action is the text before the first "on", trimmed.
                        int sourceID = Values.IndexOf("on");
                        string sourceIDValue = Values.Substring(0, sourceID);
                        sourceIDValue = sourceIDValue.Trim();

                        ItemOutPut += AllColumnListItems[8] + "=" + sourceIDValue + "*";

                        // This branch counts from the end differently from the others: From is the
                        // fifth word from the end and Who is the third word from the end.
                        string DestString2 = ItemsValues[ItemsValues.Length - 5];

                        if (DestString2 == "")
                        {
                            DestString2 = ValueInSquareValue3[9];
                        }
                        ItemOutPut += AllColumnListItems[9] + "=" + DestString2 + "*"
                       + AllColumnListItems[10] + "=" + ItemsValues[ItemsValues.Length - 3] + "*";
                    }
                    else if (Values.Contains(" unreachable"))
                    {
                        // Unreachable messages are reported as a remote-logging status. The third
                        // word becomes the action, From is fixed to "unreachable", and Who is left
                        // empty.
                        ItemOutPut += AllColumnListItems[7] + "=Remote logging" + "*";

                        ItemOutPut += AllColumnListItems[8] + "=" + ItemsValues[2] + "*";

                        ItemOutPut += AllColumnListItems[9] + "=unreachable*" + AllColumnListItems[10] + "=*" ;
                    }
                    else if (Values.Contains("Permission"))
                    {
                        // The status is the text before the first "for", and the action is the
                        // text between "for" and " on ". From is fixed to "role".
                        int stringBetweenPosition1 = Values.IndexOf("for");
                        string stringBetweenPosition1Sub = Values.Substring(0, stringBetweenPosition1);
                        stringBetweenPosition1Sub = stringBetweenPosition1Sub.Trim();
                        ItemOutPut += AllColumnListItems[7] + "=" + stringBetweenPosition1Sub + "*";

                        int stringBetweenPosition2 = Values.IndexOf("for") + "for".Length;
                        int stringBetweenPosition3 = Values.IndexOf(" on ");
                        string stringBetweenPosition2Sub = Values.Substring(stringBetweenPosition2, stringBetweenPosition3 - stringBetweenPosition2);

                        ItemOutPut += AllColumnListItems[8] + "=" + stringBetweenPosition2Sub + "*";
                        ItemOutPut  += AllColumnListItems[9] + "=role*" + AllColumnListItems[10] + "= *";
                    }
                    else if (Values.Contains("Account "))
                    {
                        // The status is the text after "was" up to " on ". The account name is the
                        // trimmed text between "Account" and " was ".
                        int stringBetweenPosition2 = Values.IndexOf("was") + "was".Length;
                        int stringBetweenPosition3 = Values.IndexOf(" on ");
                        string stringBetweenPosition2Sub = Values.Substring(stringBetweenPosition2, stringBetweenPosition3 - stringBetweenPosition2);
                        ItemOutPut += AllColumnListItems[7] + "=" + stringBetweenPosition2Sub + "*";

                        stringBetweenPosition2 = Values.IndexOf("Account") + "Account".Length;
                        stringBetweenPosition3 = Values.IndexOf(" was ");
                        string stringBetweenPosition2Subs = Values.Substring(stringBetweenPosition2, stringBetweenPosition3 - stringBetweenPosition2);
                        stringBetweenPosition2Subs = stringBetweenPosition2Subs.Trim();
                        ItemOutPut += AllColumnListItems[8] + "=" + stringBetweenPosition2Subs + "*";
                        ItemOutPut+= AllColumnListItems[9] + "=Account*" + AllColumnListItems[10] + "= *";
                    }
                    else if (Values.Contains("Password "))
                    {
                        int stringBetweenPosition2 = Values.IndexOf("was") + "was".Length;
                        int stringBetweenPosition3 = Values.IndexOf(" for ");
                        // The status is "Password " plus the untrimmed text between "was" and "
                        // for ".
                        string stringBetweenPosition2Sub = Values.Substring(stringBetweenPosition2, stringBetweenPosition3 - stringBetweenPosition2);
                        stringBetweenPosition2Sub = "Password " + stringBetweenPosition2Sub;
                        ItemOutPut += AllColumnListItems[7] + "=" + stringBetweenPosition2Sub + "*";

                        // The lowercase "account" is searched here, unlike the capitalised
                        // "Account" in the branch above, which must not have matched for this
                        // branch to run.
                        stringBetweenPosition2 = Values.IndexOf("account") + "account".Length;
                        stringBetweenPosition3 = Values.IndexOf(" on ");
                        string stringBetweenPosition2Subs = Values.Substring(stringBetweenPosition2, stringBetweenPosition3 - stringBetweenPosition2);
                        stringBetweenPosition2Subs = stringBetweenPosition2Subs.Trim();

                        ItemOutPut += AllColumnListItems[8] + "=" + stringBetweenPosition2Subs + "*";
                        ItemOutPut+=  AllColumnListItems[9] + "=User*" + AllColumnListItems[10] + "= *";
                    }
                    else if (Values.Contains("enabled"))
                    {
                        ItemOutPut += AllColumnListItems[7] + "=enabled*";

                        // Only the first word is kept as the action. From and Who are single
                        // spaces.
                        ItemOutPut += AllColumnListItems[8] + "=" + ItemsValues[0] + "*";
                        ItemOutPut += AllColumnListItems[9] + "= *" + AllColumnListItems[10] + "= *";
                    }
                    else if (Values.Contains("Firewall"))
                    {
                        string quotedValue = "";
                        // The lazy pattern matches each single-quoted span separately. The loop
                        // keeps only the last one, quotes included, or "" if there is none.
                        Regex quotedRegex = new Regex("'.*?'");
                        MatchCollection quotedMatches = quotedRegex.Matches(Values);
                        foreach (Match quotedMatch in quotedMatches)
                        {
                            quotedValue = quotedMatch.ToString();
                        }
                        ItemOutPut += AllColumnListItems[7] + "=" + quotedValue + "*";

                        int setPosition = Values.IndexOf(" set ");
                        // This finds the first occurrence of the last word. If that word also
                        // appears before " set ", the length is negative and the catch returns "".
                        int lastItemPosition = Values.IndexOf(ItemsValues[ItemsValues.Length - 1]);
                        string setValue = Values.Substring(setPosition, lastItemPosition - setPosition);
                        setValue = setValue.Trim();
                        ItemOutPut += AllColumnListItems[8] + "=" + setValue + "*";
                        ItemOutPut += AllColumnListItems[9] + "=Firewall configuration*" + AllColumnListItems[10] + "= *";
                    }
                    else
                    {
                        // Fallback status comes from fixed phrases and then from bracket piece 4.
                        // The first phrase that matches wins.
                        if (Values.Contains(" Power Off "))
                        {
                            ItemOutPut += AllColumnListItems[7] + "=Power Off*";
                        }
                        else if (Values.Contains(" Power On "))
                        {
                            ItemOutPut += AllColumnListItems[7] + "=Power On*";
                        }
                        else if (Values.Contains(" powering On"))
                        {
                            ItemOutPut += AllColumnListItems[7] + "=powering On*";
                        }
                        else if (Values.Contains(" Suspend "))
                        {
                            ItemOutPut += AllColumnListItems[7] + "=Suspend*";
                        }
                        else
                        {
                            ItemOutPut += AllColumnListItems[7] + "=" + ValueInSquareValue3[4] + "*";
                        }

                        // Text starting with the word "Creating" drops the whole record, including
                        // the columns already built, by returning "".
                        if (ItemsValues[0] == "Creating")
                        {
                            ItemOutPut = "";
                            return ItemOutPut;
                        }
                        else if (ItemsValues[0] == "Created")
                        {
                            int stringBetweenPosition2 = Values.IndexOf("Created") + "Created".Length;
                            int stringBetweenPosition3 = Values.IndexOf(" on ");
                            // The object is the untrimmed text between "Created" and the first "
                            // on ".
                            string stringBetweenPosition1Sub = Values.Substring(stringBetweenPosition2, stringBetweenPosition3 - stringBetweenPosition2);

                            ItemOutPut += AllColumnListItems[8]+"=" + stringBetweenPosition1Sub + "*";
                        }
                        else
                        {
                            ItemOutPut += AllColumnListItems[8] + "= *";
                        }

                        // Column 9 falls back to bracket piece 9 without checking for empty, and
                        // Who is a single space.
                        ItemOutPut += AllColumnListItems[9]+"=" + ValueInSquareValue3[9] + "*" + 
                            AllColumnListItems[10]+"= *";
                    }
                }
            }
            catch(Exception ex)
            {
                // Any out-of-range index, negative Substring length, or parse failure above ends
                // here, so callers see "" and no exception.
                ItemOutPut = "";
            }
            return ItemOutPut;

        }
        /// <summary>
        /// Builds one "&lt;Tag&gt;value&lt;/Tag&gt;" line per argument, joined with "\n", with no
        /// trailing newline after the Severity line. Values are inserted as given, so characters
        /// such as '&lt;' or '&amp;' appear unchanged.
        /// </summary>
        public String WriteColumnNameWithValues(string Who, string When, string What, string Where, string From, string Operation, string ObjectName, string ObjectType,string Severity)
        {

            string ReturnResult = string.Empty;

            // The first eight tags follow the line order that GetSelectedColumnValues reads by
            // index: Who, When, What, Where, From, Operation, ObjectName, ObjectType.
            ReturnResult =
                 "<Who>" + Who + "</Who>\n" +
                                                          "<When>" + When + "</When>\n" +
                                                          "<What>" + What + "</What>\n" +
                                                          "<Where>" + Where + "</Where>\n" +
                                                          "<From>" + From + "</From>\n" +
                                                          "<Operation>" + Operation + "</Operation>\n" +
                                                          "<ObjectName>" + ObjectName + "</ObjectName>\n" +
                                                          "<ObjectType>" + ObjectType + "</ObjectType>\n" +
                                                          "<Severity>" + Severity + "</Severity>";
            return ReturnResult;
        }

        /// <summary>
        /// Maps a syslog priority number to a three-level label. The priority is facility times 8
        /// plus severity, so the remainder after dividing by 8 is the syslog severity.
        /// </summary>
        public string GetSeverity(int value)
        {
            string returnValue = "";
            // Example: priority 166 gives 166 % 8 = 6, which maps to "Low". Priority 10 gives 2,
            // which maps to "High".
            int severity =value % 8;

            switch (severity)
            {
                // Severities 0-2 map to "High", 3-4 to "Medium", and 5-7 to "Low".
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
                // This is reached only for negative input, because the C# remainder keeps the sign
                // of the dividend.
                default:
                    returnValue = "Low";
                    break;

            }

            return returnValue;
        }
        /// <summary>
        /// Reloads the column-name list from AllCloumnList.txt in OutPutFolderPath. The list
        /// position of each name is the index the parser uses, so line order in the file matters.
        /// </summary>
        public void GetAllColumnList()
        {
            // Clearing first means repeated calls replace the list instead of appending duplicate
            // names. If the file is missing or unreadable, the list stays empty and every later
            // parse returns "".
            AllColumnListItems.Clear();
            try
            {
                //To avoid hardcoded value of OutPutFolderPath. 
                string filePath = OutPutFolderPath + "\\AllCloumnList.txt";
                if (File.Exists(filePath))
                {
                    foreach (string line in File.ReadAllLines(filePath))
                    {
                        string tmpLine = line;
                        // Embedded NUL characters are removed so that names compare and print as
                        // plain text.
                        tmpLine = tmpLine.Replace("\0", "");
                        AllColumnListItems.Add(tmpLine);
                    }


                }




            }
            catch (Exception ex)
            {
            }

        }
        /// <summary>
        /// Reads the eight-line tag mapping in CustomMapping.txt into the ItemIn fields. It works
        /// on a temporary copy that is deleted afterwards.
        /// </summary>
        public void GetSelectedColumnValues()
        {
            //To avoid hardcoded value of OutPutFolderPath. 
            string filePath = OutPutFolderPath + "\\CustomMapping.txt";
            string filePathTemp = OutPutFolderPath + "\\CustomMapping_temp.txt";
            // The copy sits outside the try, so a missing CustomMapping.txt makes File.Copy throw
            // to the caller instead of being swallowed.
            File.Copy(filePath, filePathTemp,true);
            try
            {
                if (File.Exists(filePathTemp))
                {
                    string[] lines = File.ReadAllLines(filePathTemp);

                    // Any file without exactly eight lines is ignored, and all fields keep their
                    // earlier values.
                    if (lines.Length == 8)
                    {
                        // An empty line leaves that field unchanged.
                        if(lines[0]!="")
                        {
                            string tmpLine = lines[0];
                            tmpLine = tmpLine.Replace("\0", "");

                            // Each value is cut from the end of the opening tag to the closing
                            // tag, which assumes the tag starts the line. For "<Who>user</Who>",
                            // "</Who>" is at 9, so Substring(5, 4) gives "user".
                            ItemInWho = tmpLine.Substring(5, tmpLine.IndexOf("</Who>") - 5);
                        }
                        if (lines[1] != "")
                        {
                            string tmpLine = lines[1];
                            tmpLine = tmpLine.Replace("\0", "");
                            ItemInWhen = tmpLine.Substring(6, tmpLine.IndexOf("</When>") - 6);
                        }
                        if (lines[2] != "")
                        {
                            string tmpLine = lines[2];
                            tmpLine = tmpLine.Replace("\0", "");
                            ItemInWhat = tmpLine.Substring(6, tmpLine.IndexOf("</What>") - 6);
                        }
                        if (lines[3] != "")
                        {
                            string tmpLine = lines[3];
                            tmpLine = tmpLine.Replace("\0", "");
                            ItemInWhere = tmpLine.Substring(7, tmpLine.IndexOf("</Where>") - 7);
                        }
                        if (lines[4] != "")
                        {
                            string tmpLine = lines[4];
                            tmpLine = tmpLine.Replace("\0", "");
                            ItemInFrom = tmpLine.Substring(6, tmpLine.IndexOf("</From>") - 6);
                        }
                        if (lines[5] != "")
                        {
                            string tmpLine = lines[5];
                            tmpLine = tmpLine.Replace("\0", "");
                            // The start offsets are the opening-tag lengths: 5, 6, 6, 7, 6, 11, 12
                            // and 12 for the eight lines in order.
                            ItemInOperation = tmpLine.Substring(11, tmpLine.IndexOf("</Operation>") - 11);
                        }
                        if (lines[6] != "")
                        {
                            string tmpLine = lines[6];
                            tmpLine = tmpLine.Replace("\0", "");
                            ItemInObjectName = tmpLine.Substring(12, tmpLine.IndexOf("</ObjectName>") - 12);
                        }
                        if (lines[7] != "")
                        {
                            string tmpLine = lines[7];
                            tmpLine = tmpLine.Replace("\0", "");
                            ItemInObjectType = tmpLine.Substring(12, tmpLine.IndexOf("</ObjectType>") - 12);
                        }
                    }
                }
                

                if (File.Exists(filePathTemp))
                {
                    // The temporary copy is removed only when no earlier step threw. After an
                    // exception the catch swallows it, and the copy stays until the next call
                    // overwrites it.
                    File.Delete( filePathTemp);
                }
            }
            catch (Exception ex)
            {
            }
        }



    }
}
