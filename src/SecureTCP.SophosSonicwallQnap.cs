/*
 * Turns one raw syslog line from a firewall or NAS into the shared string fields nodeWho through
 * nodeObjectType plus nodeSeverity, guided by the configured ItemIn* names. Each parser clears
 * those fields, pre-extracts a few labelled values, and splits the line into tokens. Then, for
 * every item not set to "N/A", it takes either the token after an exactly matching name or a
 * pre-extracted value, and strips double quotes. Severity, when read, comes from a leading "<n>"
 * priority through GetSeverity, or is "Medium" without one. Any exception ends a parse, keeping
 * the fields set so far.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using ConnectorInterfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
namespace Clouds
{
    public partial class SecureTCP : IConnector  //defines an object of type SecureTCP with type IConnector
    {
        /// <summary>
        /// Maps the configured who, when, what, where, from, operation, object name and object type
        /// items onto nodeWho to nodeObjectType, with severity in nodeSeverity. message is the text that gets parsed.
        /// Message is emitted whole only when what is "CompleteSysLogMessage". Any exception ends
        /// parsing silently, and fields not yet reached stay empty.
        /// </summary>
        public void ParseJsonOutPutMessageForSophosXGDevice(string message, string Message)
        {
            try
            {
                // All nine output fields are cleared before anything can throw, so a failed parse
                // never leaves values from the previous call behind.
                nodeWho = nodeWhen = nodeWhat = nodeWhere = nodeFrom = nodeOperation = nodeObjectName = nodeObjectType = nodeSeverity = "";
                // These hold the quoted values of the msg, user and log_type keys. Each stays
                // empty when its key is absent, and is used only when a mapped item name equals
                // that key exactly.
                string Msg = "", User = "", TypeOfLog = "";

                if (message.Contains("msg="))
                {
                    string extractMsg = "msg=";
                    // The start index lands on the character right after "msg=", normally the
                    // opening quote. The end search starts one past it, so for msg followed by a
                    // quoted Login ok the substring is the opening quote plus Login ok, and the
                    // quote removal below leaves Login ok. IndexOf finds the first "msg=" in the
                    // line, even inside a longer key. If no closing quote follows, the length is
                    // negative, Substring throws, and the catch ends the method with every field
                    // still empty.
                    int extractindex1 = message.IndexOf(extractMsg, 0) + extractMsg.Length;
                    int extractIndex2 = message.IndexOf("\"", extractindex1 + 1);
                    Msg = message.Substring(extractindex1, extractIndex2 - extractindex1);
                    // Only the leading quote can be inside the substring, because the end index
                    // stops before the closing quote. An unquoted value instead runs up to the
                    // next quote anywhere later in the line.
                    if (Msg.Contains("\""))
                    {
                        Msg = Msg.Replace("\"", "");
                    }
                }

                if (message.Contains("user="))
                {
                    string extractUser = "user=";
                    // Same quote-bounded extraction as msg, applied to the first "user=" in the
                    // line. A missing closing quote throws here and ends the method.
                    int extractindex3 = message.IndexOf(extractUser, 0) + extractUser.Length;
                    int extractIndex4 = message.IndexOf("\"", extractindex3 + 1);
                    User = message.Substring(extractindex3, extractIndex4 - extractindex3);
                    if (User.Contains("\""))
                    {
                        User = User.Replace("\"", "");
                    }
                }

                if (message.Contains("log_type="))
                {
                    string extractLogType = "log_type=";
                    // Same extraction again for log_type. All three run before tokenising, so
                    // their values are ready for every item block below.
                    int extractindex5 = message.IndexOf(extractLogType, 0) + extractLogType.Length;
                    int extractIndex6 = message.IndexOf("\"", extractindex5 + 1);
                    TypeOfLog = message.Substring(extractindex5, extractIndex6 - extractindex5);
                    if (TypeOfLog.Contains("\""))
                    {
                        TypeOfLog = TypeOfLog.Replace("\"", "");
                    }
                }

                // Tokens are split on spaces and on the configured Seperator, and empty entries
                // are dropped. The positional reads below (tokens[3], tokens[5], tokens[0]) depend on
                // this exact token layout.
                string[] separtor2 = { " ", Seperator };
                string[] tokens = message.Split(separtor2, StringSplitOptions.RemoveEmptyEntries);
                //who
                if (ItemInWho != "N/A")
                {
                    // Contains is a plain substring test on the whole line, so it also passes when
                    // the name appears only inside a longer token. In that case the lookup below
                    // falls back as its comment describes.
                    if (message.Contains(ItemInWho))
                    {
                        // Array.IndexOf needs a token exactly equal to the mapped name. A
                        // key=value token such as "user=bob" is not equal to "user", so the index
                        // is -1 and tokens[0] is read instead. For "msg", "user" and "log_type" the
                        // pre-extracted quoted values below replace whatever was read.
                        int indexInWho = Array.IndexOf(tokens, ItemInWho);
                        // When the name is the last token, the index plus one equals tokens.Length
                        // and this read throws, ending the method with when, what and the rest
                        // still empty.
                        nodeWho = tokens[indexInWho + 1];
                        if (ItemInWho == "msg")
                        {
                            nodeWho = Msg;
                        }
                        if (ItemInWho == "user")
                        {
                            nodeWho = User;
                        }
                        if (ItemInWho == "log_type")
                        {
                            nodeWho = TypeOfLog;
                        }
                    }
                    // The quote strip sits outside the Contains check, so it also runs when
                    // nodeWho was left empty.
                    if (nodeWho.Contains("\""))
                    {
                        nodeWho = nodeWho.Replace("\"", "");
                    }

                }

                //when
                if (ItemInWhen != "N/A")
                {
                    // Only the exact name datetime fills nodeWhen. Any other non-"N/A" value
                    // leaves it empty but still lets the severity step below run.
                    if (ItemInWhen == "datetime")
                    {
                        // Tokens 3 and 5 are joined with one space, skipping token 4. A line with
                        // fewer than six tokens makes this read throw, so severity and every later
                        // field stay empty.
                        nodeWhen = tokens[3] + " " + tokens[5];
                    }
                    if (nodeWhen.Contains("\""))
                    {
                        nodeWhen = nodeWhen.Replace("\"", "");
                    }
                    // The syslog PRI prefix, such as "<134>", is glued to the first token.
                    // Severity is set only inside the when block, so when is "N/A" nodeSeverity stays
                    // empty.
                    if (tokens[0].Contains("<"))
                    {
                        // A "<" with no later ">" in the token gives -1 here, and Substring(0, -1)
                        // then throws, ending the method.
                        int priorityEnd = tokens[0].IndexOf('>', 0);
                        // For "<134>date" the index of '>' is 4, Substring(0,4) gives "<134", and
                        // Remove(0,1) leaves "134" for GetSeverity. int.Parse throws on a
                        // non-numeric PRI, and the outer catch ends the method.
                        string PRI = tokens[0].Substring(0, priorityEnd);
                        PRI = PRI.Remove(0, 1);
                        nodeSeverity = GetSeverity(int.Parse(PRI));
                        // The prefix is stripped only after the who lookup has already run, so a
                        // who fallback to tokens[0] still carries "<134>".
                        tokens[0] = tokens[0].Substring(priorityEnd + 1);
                    }
                    else
                    {
                        // Without a "<" in the first token there is no priority to read, so the
                        // fixed label Medium is used.
                        nodeSeverity = "Medium";
                    }
                }

                //what
                if (ItemInWhat != "N/A")
                {
                    if (message.Contains(ItemInWhat))
                    {
                        // Unlike who, this lookup and the ones after it see tokens[0] without the
                        // PRI prefix, but only when when is not "N/A" and a prefix was present.
                        int indexInWhat = Array.IndexOf(tokens, ItemInWhat);
                        nodeWhat = tokens[indexInWhat + 1];
                        if (ItemInWhat == "msg")
                        {
                            nodeWhat = Msg;
                        }
                        if (ItemInWhat == "user")
                        {
                            nodeWhat = User;
                        }
                        if (ItemInWhat == "log_type")
                        {
                            nodeWhat = TypeOfLog;
                        }
                        if (nodeWhat.Contains("\""))
                        {
                            nodeWhat = nodeWhat.Replace("\"", "");
                        }
                    }
                    // Contains, not equality, is used here, and the check runs after the lookup.
                    // Any item name holding this text therefore replaces whatever value was found
                    // above.
                    if (ItemInWhat.Contains("CompleteSysLogMessage"))
                    {
                        nodeWhat = Message;
                        // TrimEnd removes any run of the characters in Environment.NewLine from
                        // the end, in any order, so trailing line breaks of the raw text are
                        // dropped.
                        nodeWhat = nodeWhat.TrimEnd(Environment.NewLine.ToCharArray());
                    }
                }

                //where
                if (ItemInWhere != "N/A")
                {
                    if (message.Contains(ItemInWhere))
                    {
                        // Same exact-token lookup as what, with the same msg, user and log_type
                        // overrides. There is no CompleteSysLogMessage case for where.
                        int indexInWhere = Array.IndexOf(tokens, ItemInWhere);
                        nodeWhere = tokens[indexInWhere + 1];
                        if (ItemInWhere == "msg")
                        {
                            nodeWhere = Msg;
                        }
                        if (ItemInWhere == "user")
                        {
                            nodeWhere = User;
                        }
                        if (ItemInWhere == "log_type")
                        {
                            nodeWhere = TypeOfLog;
                        }
                        if (nodeWhere.Contains("\""))
                        {
                            nodeWhere = nodeWhere.Replace("\"", "");
                        }
                    }
                }

                //from
                if (ItemInFrom != "N/A")
                {
                    if (message.Contains(ItemInFrom))
                    {
                        // From follows the same pattern. A name found only as part of a key=value
                        // token yields tokens[0], unless it is one of the three pre-extracted
                        // keys.
                        int indexInFrom = Array.IndexOf(tokens, ItemInFrom);
                        nodeFrom = tokens[indexInFrom + 1];
                        if (ItemInFrom == "msg")
                        {
                            nodeFrom = Msg;
                        }
                        if (ItemInFrom == "user")
                        {
                            nodeFrom = User;
                        }
                        if (ItemInFrom == "log_type")
                        {
                            nodeFrom = TypeOfLog;
                        }
                        if (nodeFrom.Contains("\""))
                        {
                            nodeFrom = nodeFrom.Replace("\"", "");
                        }
                    }
                }

                //operation
                if (ItemInOperation != "N/A")
                {
                    if (message.Contains(ItemInOperation))
                    {
                        // Operation uses the same lookup. If two items map to the same name they
                        // receive the same value, since each lookup finds the first exact match.
                        int indexInOperation = Array.IndexOf(tokens, ItemInOperation);
                        nodeOperation = tokens[indexInOperation + 1];
                        if (ItemInOperation == "msg")
                        {
                            nodeOperation = Msg;
                        }
                        if (ItemInOperation == "user")
                        {
                            nodeOperation = User;
                        }
                        if (ItemInOperation == "log_type")
                        {
                            nodeOperation = TypeOfLog;
                        }
                        if (nodeOperation.Contains("\""))
                        {
                            nodeOperation = nodeOperation.Replace("\"", "");
                        }
                    }
                }

                //object name
                if (ItemInObjectName != "N/A")
                {
                    if (message.Contains(ItemInObjectName))
                    {
                        // Object name uses the same lookup and override steps. Here, as in what,
                        // where and from, quote stripping runs only inside the Contains branch,
                        // unlike the who block.
                        int indexInObjectName = Array.IndexOf(tokens, ItemInObjectName);
                        nodeObjectName = tokens[indexInObjectName + 1];
                        if (ItemInObjectName == "msg")
                        {
                            nodeObjectName = Msg;
                        }
                        if (ItemInObjectName == "user")
                        {
                            nodeObjectName = User;
                        }
                        if (ItemInObjectName == "log_type")
                        {
                            nodeObjectName = TypeOfLog;
                        }
                        if (nodeObjectName.Contains("\""))
                        {
                            nodeObjectName = nodeObjectName.Replace("\"", "");
                        }
                    }
                }

                //object Type
                if (ItemInObjectType != "N/A")
                {
                    if (message.Contains(ItemInObjectType))
                    {
                        // Object type is the last item, so an exception in any earlier block skips
                        // it and leaves it empty from the reset.
                        int indexInObjectType = Array.IndexOf(tokens, ItemInObjectType);
                        nodeObjectType = tokens[indexInObjectType + 1];
                        if (ItemInObjectType == "msg")
                        {
                            nodeObjectType = Msg;
                        }
                        if (ItemInObjectType == "user")
                        {
                            nodeObjectType = User;
                        }
                        if (ItemInObjectType == "log_type")
                        {
                            nodeObjectType = TypeOfLog;
                        }
                        if (nodeObjectType.Contains("\""))
                        {
                            nodeObjectType = nodeObjectType.Replace("\"", "");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The caller gets no exception or status. A failed parse shows only as fields left
                // empty.
                return;
            }

        }

        /// <summary>
        /// Parses a key=value syslog line the same way as the Sophos parser, with msg and note as
        /// the pre-extracted quoted keys and the timestamp found by trying two token positions.
        /// Results go into the same node fields, and any exception returns with the fields set so
        /// far.
        /// </summary>
        public void ParseJsonOutPutMessageForSonicwallDevice(string message, string Message)
        {
            try
            {
                // Cleared first, as in the other parsers, so no value from an earlier line
                // survives a failed parse.
                nodeWho = nodeWhen = nodeWhat = nodeWhere = nodeFrom = nodeOperation = nodeObjectName = nodeObjectType = nodeSeverity = "";
                // Quoted values for the msg and note keys, left empty when the key is absent. They
                // replace the token lookup only for items named exactly msg or note.
                string Msg = "", Note = "";

                if (message.Contains("msg="))
                {
                    string extractMsg = "msg=";
                    int extractindex1 = message.IndexOf(extractMsg, 0) + extractMsg.Length;
                    // Same quote-bounded extraction as in the Sophos parser. The end search starts
                    // one past the opening quote, and a missing closing quote throws, ending the
                    // method with all fields empty.
                    int extractIndex2 = message.IndexOf("\"", extractindex1 + 1);
                    Msg = message.Substring(extractindex1, extractIndex2 - extractindex1);
                    if (Msg.Contains("\""))
                    {
                        Msg = Msg.Replace("\"", "");
                    }
                }
                if (message.Contains("note="))
                {
                    string extractNote = "note=";
                    int extractindex3 = message.IndexOf(extractNote, 0) + extractNote.Length;
                    // Same extraction for the first "note=" in the line.
                    int extractIndex4 = message.IndexOf("\"", extractindex3 + 1);
                    Note = message.Substring(extractindex3, extractIndex4 - extractindex3);
                    if (Note.Contains("\""))
                    {
                        Note = Note.Replace("\"", "");
                    }
                }

                // Splits on the configured Seperator and on spaces and drops empty pieces, so the
                // date positions below count only non-empty tokens.
                string[] separtor2 = {Seperator, " "};
                string[] tokens = message.Split(separtor2, StringSplitOptions.RemoveEmptyEntries);
                //who
                if (ItemInWho != "N/A")
                {
                    if (message.Contains(ItemInWho))
                    {
                        // A mapped name must be a whole token. Otherwise the index is -1 and
                        // tokens[0] is read, unless "msg" or "note" overrides it.
                        int indexInWho = Array.IndexOf(tokens, ItemInWho);
                        // When the mapped name is the last token, this read goes past the end and
                        // throws, leaving every later field empty.
                        nodeWho = tokens[indexInWho + 1];
                        if (ItemInWho == "msg")
                        {
                            nodeWho = Msg;
                        }
                        if (ItemInWho == "note")
                        {
                            nodeWho = Note;
                        }
                    }
                    // Runs even when the name was not found, where it only sees the empty string.
                    if (nodeWho.Contains("\""))
                    {
                        nodeWho = nodeWho.Replace("\"", "");
                    }

                }

                //when
                if (ItemInWhen != "N/A")
                {
                    if (ItemInWhen == "datetime")
                    {
                        // Two candidate timestamp positions are tried, 5+6 and 6+7. Reading
                        // tokens[7] throws on messages with fewer than eight tokens, even when
                        // positions 5+6 would have parsed.
                        var testParseDate5 = tokens[5] + " " + tokens[6];
                        var testParseDate6 = tokens[6] + " " + tokens[7];
                        // Quotes are removed only from the test strings. The value stored below is
                        // rebuilt from the raw tokens and cleaned by the quote strip after this
                        // block.
                        if (testParseDate5.Contains("\""))
                        {
                            testParseDate5 = testParseDate5.Replace("\"", "");
                        }
                        if (testParseDate6.Contains("\""))
                        {
                            testParseDate6 = testParseDate6.Replace("\"", "");
                        }

                        DateTime parseDateTime;
                        // DateTime.TryParse without a culture argument uses the process's current
                        // culture, so which pair is accepted can differ between machines.
                        if (DateTime.TryParse(testParseDate5, out parseDateTime))
                        {
                            nodeWhen = tokens[5] + " " + tokens[6];
                        }
                        // This check runs after the 5+6 check without an else. When both pairs
                        // parse, the 6+7 pair wins. When neither parses, nodeWhen stays empty.
                        if (DateTime.TryParse(testParseDate6, out parseDateTime))
                        {
                            nodeWhen = tokens[6] + " " + tokens[7];
                        }
                    }
                    if (nodeWhen.Contains("\""))
                    {
                        nodeWhen = nodeWhen.Replace("\"", "");
                    }
                    if (tokens[0].Contains("<"))
                    {
                        // This strips the PRI the same way as the other parser, for example "<14>"
                        // gives 14 for GetSeverity. It happens after who has already read from
                        // tokens.
                        int priorityEnd = tokens[0].IndexOf('>', 0);
                        string PRI = tokens[0].Substring(0, priorityEnd);
                        PRI = PRI.Remove(0, 1);
                        nodeSeverity = GetSeverity(int.Parse(PRI));
                        tokens[0] = tokens[0].Substring(priorityEnd + 1);
                    }
                    else
                    {
                        // Medium is used when the first token carries no "<".
                        nodeSeverity = "Medium";
                    }

                }

                //what
                if (ItemInWhat != "N/A")
                {
                    if (message.Contains(ItemInWhat))
                    {
                        // Lookups from here on see tokens[0] with the PRI prefix removed, but only
                        // when when is not "N/A" and a prefix was found.
                        int indexInWhat = Array.IndexOf(tokens, ItemInWhat);
                        nodeWhat = tokens[indexInWhat + 1];
                        if (ItemInWhat == "msg")
                        {
                            nodeWhat = Msg;
                        }
                        if (ItemInWhat == "note")
                        {
                            nodeWhat = Note;
                        }
                        if (nodeWhat.Contains("\""))
                        {
                            nodeWhat = nodeWhat.Replace("\"", "");
                        }
                    }
                    // As in the Sophos parser, this replaces any value found above whenever the
                    // item name contains CompleteSysLogMessage, and it uses the unparsed Message
                    // argument.
                    if (ItemInWhat.Contains("CompleteSysLogMessage"))
                    {
                        nodeWhat = Message;
                        // Trailing line-break characters are trimmed so the stored text does not
                        // end with them.
                        nodeWhat = nodeWhat.TrimEnd(Environment.NewLine.ToCharArray());
                    }
                }

                //where
                if (ItemInWhere != "N/A")
                {
                    if (message.Contains(ItemInWhere))
                    {
                        // Where, from, operation, object name and object type all repeat this
                        // lookup, with msg and note as the only overrides.
                        int indexInWhere = Array.IndexOf(tokens, ItemInWhere);
                        nodeWhere = tokens[indexInWhere + 1];
                        if (ItemInWhere == "msg")
                        {
                            nodeWhere = Msg;
                        }
                        if (ItemInWhere == "note")
                        {
                            nodeWhere = Note;
                        }
                        if (nodeWhere.Contains("\""))
                        {
                            nodeWhere = nodeWhere.Replace("\"", "");
                        }
                    }
                }

                //from
                if (ItemInFrom != "N/A")
                {
                    if (message.Contains(ItemInFrom))
                    {
                        // An item name that appears only inside a key=value token gets tokens[0]
                        // here, because no token equals the bare name.
                        int indexInFrom = Array.IndexOf(tokens, ItemInFrom);
                        nodeFrom = tokens[indexInFrom + 1];
                        if (ItemInFrom == "msg")
                        {
                            nodeFrom = Msg;
                        }
                        if (ItemInFrom == "note")
                        {
                            nodeFrom = Note;
                        }
                        if (nodeFrom.Contains("\""))
                        {
                            nodeFrom = nodeFrom.Replace("\"", "");
                        }
                    }
                }

                //operation
                if (ItemInOperation != "N/A")
                {
                    if (message.Contains(ItemInOperation))
                    {
                        // If the mapped name appears more than once as a whole token,
                        // Array.IndexOf returns the first, so the value is the token after its
                        // first occurrence.
                        int indexInOperation = Array.IndexOf(tokens, ItemInOperation);
                        nodeOperation = tokens[indexInOperation + 1];
                        if (ItemInOperation == "msg")
                        {
                            nodeOperation = Msg;
                        }
                        if (ItemInOperation == "note")
                        {
                            nodeOperation = Note;
                        }
                        if (nodeOperation.Contains("\""))
                        {
                            nodeOperation = nodeOperation.Replace("\"", "");
                        }
                    }
                }

                //object name
                if (ItemInObjectName != "N/A")
                {
                    if (message.Contains(ItemInObjectName))
                    {
                        // Quote stripping sits inside the Contains branch, so an item absent from
                        // the line keeps the empty string from the reset.
                        int indexInObjectName = Array.IndexOf(tokens, ItemInObjectName);
                        nodeObjectName = tokens[indexInObjectName + 1];
                        if (ItemInObjectName == "msg")
                        {
                            nodeObjectName = Msg;
                        }
                        if (ItemInObjectName == "note")
                        {
                            nodeObjectName = Note;
                        }
                        if (nodeObjectName.Contains("\""))
                        {
                            nodeObjectName = nodeObjectName.Replace("\"", "");
                        }
                    }
                }

                //object Type
                if (ItemInObjectType != "N/A")
                {
                    if (message.Contains(ItemInObjectType))
                    {
                        // Last item of the parse, so a throw in any earlier block leaves it empty.
                        int indexInObjectType = Array.IndexOf(tokens, ItemInObjectType);
                        nodeObjectType = tokens[indexInObjectType + 1];
                        if (ItemInObjectType == "msg")
                        {
                            nodeObjectType = Msg;
                        }
                        if (ItemInObjectType == "note")
                        {
                            nodeObjectType = Note;
                        }
                        if (nodeObjectType.Contains("\""))
                        {
                            nodeObjectType = nodeObjectType.Replace("\"", "");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Errors such as a short token array or a bad PRI end here silently. Fields
                // assigned before the throw keep their values.
                return;
            }

        }

        /// <summary>
        /// Parses a QNAP-style line made of a header (priority, month, day, time, hostname) and a
        /// body of "Label: value," pairs. The header is read in its own try, so a bad header still
        /// lets the labels be extracted. Mapped items are resolved by label name, and the rebuilt
        /// timestamp is used for when.
        /// </summary>
        public void ParseJsonOutPutMessageForQNAPTurboNASDevice(string message, string Message)
        {
            try
            {
                // All output fields are cleared first. nodeSeverity may then be set by the header
                // block and again by the when block.
                nodeWho = nodeWhen = nodeWhat = nodeWhere = nodeFrom = nodeOperation = nodeObjectName = nodeObjectType = nodeSeverity = "";
                // One variable per recognised body label, plus the hostname from the header. Each
                // stays empty when its label is missing.
                string Users = "", SourceIP = "", ComputerName = "", ConnectionType = "", AccessedResources = "", Action = "", Application = "", Category = "", Content = "", hostname ="";
                // datetime records whether the header date steps completed, and todaysTime holds
                // the timestamp rebuilt from them.
                bool datetime = false;
                string todaysTime="";

                string[] separtor2 = { " " };
                // Only spaces separate tokens here; the configured Seperator plays no part in this
                // parser.
                string[] tokens = message.Split(separtor2, StringSplitOptions.RemoveEmptyEntries);
                // The header steps share this inner try. A missing ">", a non-numeric priority or
                // an unparseable date skips to the inner catch instead of ending the method.
                try
                {
                    // Quotes are removed from the first token before the "<" test, so a quoted PRI
                    // prefix is still recognised.
                    if (tokens[0].Contains("\""))
                    {
                        tokens[0] = tokens[0].Replace("\"", "");
                    }
                    if (tokens[0].Contains("<"))
                    {
                        // If the token has "<" but no ">", this is -1 and Substring throws into
                        // the inner catch, with severity still empty.
                        int priorityEnd = tokens[0].IndexOf('>', 0);
                        string PRI = tokens[0].Substring(0, priorityEnd);
                        PRI = PRI.Remove(0, 1);
                        // When this succeeds, nodeSeverity is already set here. The when block later
                        // recomputes severity only if the date parse failed.
                        nodeSeverity = GetSeverity(int.Parse(PRI));
                        tokens[0] = tokens[0].Substring(priorityEnd + 1);
                    }
                    else
                    {
                        // Medium when no priority prefix is present. The when block can change
                        // this later only if the header steps fail.
                        nodeSeverity = "Medium";
                    }

                    // After the prefix is stripped, the first two tokens are expected to be the
                    // month name and the day, so this pair is checked as a date before the
                    // timestamp is rebuilt.
                    var testParseDate5 = tokens[0] + " " + tokens[1];
                    if(testParseDate5.Contains("\""))
                    {
                        testParseDate5 = testParseDate5.Replace("\"", "");
                    }

                    DateTime dDate;
                    // Parse uses the invariant culture and throws when the pair is not a date,
                    // sending control to the inner catch with datetime still false.
                    dDate = DateTime.Parse(testParseDate5, CultureInfo.InvariantCulture);
                    if (tokens[0].Contains("\""))
                    {
                        tokens[0] = tokens[0].Replace("\"", "");
                    }
                    // Syslog month names are English, so they come from the invariant culture and are
                    // title-cased with en-US rules: "OCT" becomes "Oct".
                    string[] monthNames = CultureInfo.InvariantCulture.DateTimeFormat.AbbreviatedMonthNames; // get all the month names 
                    TextInfo textInfo = new CultureInfo("en-US", false).TextInfo;
                    var month = textInfo.ToTitleCase(tokens[0].ToLower());
                    // IndexOf is zero-based, so Oct at index 9 gives month 10. A token not found
                    // in the abbreviated list gives -1, so workMonths is 0.
                    int workMonths = Array.IndexOf(monthNames, month) + 1;  // get month number by the name given
                    // The "0#" format pads to two digits, so 3 becomes "03", 12 stays "12", and 0
                    // becomes "00".
                    var monthValue = workMonths.ToString("0#");
                    // The year comes from the class field year, because syslog timestamps do not
                    // carry one. With tokens "Mar","5","10:02:01" this gives year-03-5 10:02:01. The
                    // day is not padded.
                    todaysTime = year + "-" + monthValue + "-" + tokens[1] + " " + tokens[2];
                    // Set only after the date steps succeed. The when block uses it to choose
                    // todaysTime over the raw first token.
                    datetime = true;
                    // With month, day and time in tokens 0 to 2, the hostname is the fourth token.
                    // A line with only three tokens throws here after datetime is already true,
                    // and the catch then takes tokens[1] as hostname.
                    hostname = tokens[3];

                }
                catch(Exception e)
                {
                    // Any header failure uses tokens[1] as hostname. A line with fewer than two
                    // tokens throws again inside this catch, and the outer catch ends the method.
                    hostname = tokens[1];
                }

                if (message.Contains("Users:"))
                {
                    string extractMsg = "Users:";
                    // Each label value runs from just after the colon to the next comma, then
                    // loses its quotes and surrounding spaces, so "Users: admin, Source IP: ..."
                    // gives admin. The comma search starts one past the colon, so a comma directly
                    // after it is skipped. If no comma follows, the length is negative, Substring
                    // throws, and the method ends before any item is mapped.
                    int extractindex1 = message.IndexOf(extractMsg, 0) + extractMsg.Length;
                    int extractIndex2 = message.IndexOf(",", extractindex1 + 1);
                    Users = message.Substring(extractindex1, extractIndex2 - extractindex1);
                    if (Users.Contains("\""))
                    {
                        Users = Users.Replace("\"", "");
                    }
                    Users = Users.Trim();
                }
                if (message.Contains("Source IP:"))
                {
                    string extractNote = "Source IP:";
                    // Same comma-bounded extraction. IndexOf takes the first occurrence of the
                    // label text, even when it is part of a longer phrase.
                    int extractindex3 = message.IndexOf(extractNote, 0) + extractNote.Length;
                    int extractIndex4 = message.IndexOf(",", extractindex3 + 1);
                    SourceIP = message.Substring(extractindex3, extractIndex4 - extractindex3);
                    if (SourceIP.Contains("\""))
                    {
                        SourceIP = SourceIP.Replace("\"", "");
                    }
                    SourceIP = SourceIP.Trim();
                }
                if (message.Contains("Computer name:"))
                {
                    string extractNote = "Computer name:";
                    // Computer name follows the same pattern, and is trimmed so the space after
                    // the colon is removed.
                    int extractindex3 = message.IndexOf(extractNote, 0) + extractNote.Length;
                    int extractIndex4 = message.IndexOf(",", extractindex3 + 1);
                    ComputerName = message.Substring(extractindex3, extractIndex4 - extractindex3);
                    if (ComputerName.Contains("\""))
                    {
                        ComputerName = ComputerName.Replace("\"", "");
                    }
                    ComputerName = ComputerName.Trim();
                }
                if (message.Contains("Connection type:"))
                {
                    string extractNote = "Connection type:";
                    // Connection type, same comma-bounded pattern.
                    int extractindex3 = message.IndexOf(extractNote, 0) + extractNote.Length;
                    int extractIndex4 = message.IndexOf(",", extractindex3 + 1);
                    ConnectionType = message.Substring(extractindex3, extractIndex4 - extractindex3);
                    if (ConnectionType.Contains("\""))
                    {
                        ConnectionType = ConnectionType.Replace("\"", "");
                    }
                    ConnectionType = ConnectionType.Trim();
                }
                if (message.Contains("Accessed resources:"))
                {
                    string extractNote = "Accessed resources:";
                    // Accessed resources, same pattern. A value that itself contains a comma is
                    // cut at that comma.
                    int extractindex3 = message.IndexOf(extractNote, 0) + extractNote.Length;
                    int extractIndex4 = message.IndexOf(",", extractindex3 + 1);
                    AccessedResources = message.Substring(extractindex3, extractIndex4 - extractindex3);
                    if (AccessedResources.Contains("\""))
                    {
                        AccessedResources = AccessedResources.Replace("\"", "");
                    }
                    AccessedResources = AccessedResources.Trim();
                }
                if (message.Contains("Action:"))
                {
                    string extractNote = "Action:";
                    int extractindex3 = message.IndexOf(extractNote, 0) + extractNote.Length;
                    // Action, unlike the comma-bounded labels, runs to the end of the line, so any
                    // labels written after it become part of its value.
                    Action = message.Substring(extractindex3, message.Length - extractindex3);
                    if (Action.Contains("\""))
                    {
                        Action = Action.Replace("\"", "");
                    }
                    Action = Action.Trim();
                }
                if (message.Contains("Application:"))
                {
                    string extractNote = "Application:";
                    int extractindex3 = message.IndexOf(extractNote, 0) + extractNote.Length;
                    // Application uses the comma-bounded form again. A line ending with this label
                    // and no comma after it throws and ends the method.
                    int extractIndex4 = message.IndexOf(",", extractindex3 + 1);
                    Application = message.Substring(extractindex3, extractIndex4 - extractindex3);
                    if (Application.Contains("\""))
                    {
                        Application = Application.Replace("\"", "");
                    }
                    Application = Application.Trim();
                }
                if (message.Contains("Category:"))
                {
                    string extractNote = "Category:";
                    int extractindex3 = message.IndexOf(extractNote, 0) + extractNote.Length;
                    // Category, same comma-bounded pattern.
                    int extractIndex4 = message.IndexOf(",", extractindex3 + 1);
                    Category = message.Substring(extractindex3, extractIndex4 - extractindex3);
                    if (Category.Contains("\""))
                    {
                        Category = Category.Replace("\"", "");
                    }
                    Category = Category.Trim();
                }
                if (message.Contains("Content:"))
                {
                    string extractNote = "Content:";
                    int extractindex3 = message.IndexOf(extractNote, 0) + extractNote.Length;
                    // Content runs to the end of the line like Action. When both are present,
                    // whichever comes first also swallows the other.
                    Content = message.Substring(extractindex3, message.Length - extractindex3);
                    if (Content.Contains("\""))
                    {
                        Content = Content.Replace("\"", "");
                    }
                    Content = Content.Trim();
                }
                string[] separtor3 = { " " };
                // This is a fresh split of the unmodified message, so messageTokens[0] still carries any PRI
                // prefix stripped from tokens earlier.
                string[] messageTokens = message.Split(separtor3, StringSplitOptions.RemoveEmptyEntries);
                //who
                if (ItemInWho != "N/A")
                {
                    if (message.Contains(ItemInWho))
                    {
                        // The token lookup works on messageTokens. For a label name it usually
                        // finds no exact token and reads messageTokens[0], which the matching
                        // label branch below then overwrites.
                        int indexInWho = Array.IndexOf(messageTokens, ItemInWho);
                        // As in the other parsers, a name that is the last token makes this read
                        // go past the end and end the method.
                        nodeWho = messageTokens[indexInWho + 1];
                    }
                    // The label overrides sit outside the Contains test, so a configured label
                    // missing from the line still sets the item, to the empty label value.
                    if (ItemInWho == "Users")
                    {
                        nodeWho = Users;
                    }
                    if (ItemInWho == "Source IP")
                    {
                        nodeWho = SourceIP;
                    }
                    if (ItemInWho == "Computer name")
                    {
                        nodeWho = ComputerName;
                    }
                    if (ItemInWho == "Connection type")
                    {
                        nodeWho = ConnectionType;
                    }
                    if (ItemInWho == "Accessed resources")
                    {
                        nodeWho = AccessedResources;
                    }
                    if (ItemInWho == "Action")
                    {
                        nodeWho = Action;
                    }
                    if (ItemInWho == "Application")
                    {
                        nodeWho = Application;
                    }
                    if (ItemInWho == "Category")
                    {
                        nodeWho = Category;
                    }
                    if (ItemInWho == "Content")
                    {
                        nodeWho = Content;
                    }
                    // hostname is tokens[3] when the header parsed and tokens[1] when it failed,
                    // so this item depends on the header layout.
                    if (ItemInWho == "hostname")
                    {
                        nodeWho = hostname;
                    }
                    // Quotes are stripped whichever branch set the value; the label values already
                    // had theirs removed.
                    if (nodeWho.Contains("\""))
                    {
                        nodeWho = nodeWho.Replace("\"", "");
                    }
                }

                //when
                if (ItemInWhen != "N/A")
                {
                    if (ItemInWhen == "datetime")
                    {
                        // messageTokens[0] is used as the raw fallback time. When the date parsed, it is
                        // replaced just below by the rebuilt string.
                        nodeWhen = messageTokens[0];
                    }
                    if(datetime)
                    {
                        nodeWhen = todaysTime;
                    }
                    if (nodeWhen.Contains("\""))
                    {
                        nodeWhen = nodeWhen.Replace("\"", "");
                    }
                    // Only when the date parse failed is PRI handled here, from messageTokens[0]. The
                    // earlier block may already have set nodeSeverity before it threw.
                    if (!datetime)
                    {
                        if (messageTokens[0].Contains("<"))
                        {
                            int priorityEnd = messageTokens[0].IndexOf('>', 0);
                            string PRI = messageTokens[0].Substring(0, priorityEnd);
                            PRI = PRI.Remove(0, 1);
                            nodeSeverity = GetSeverity(int.Parse(PRI));
                            // nodeWhen holds messageTokens[0] only when when is "datetime", and is empty
                            // otherwise. Removing priorityEnd+1 characters then drops the "<n>" prefix, so
                            // "<30>text" gives "text".
                            if (nodeWhen != "")
                                nodeWhen = nodeWhen.Remove(0, priorityEnd + 1);
                            // Stripping the prefix here means later fallback reads of
                            // messageTokens[0] get the text without "<n>", but only when the
                            // header parse failed.
                            messageTokens[0] = messageTokens[0].Substring(priorityEnd + 1);
                        }
                        else
                        {
                            // This runs only when the header date failed. After a successful
                            // header the severity set there is kept.
                            nodeSeverity = "Medium";
                        }
                    }
                    datetime = false;
                }

                //what
                if (ItemInWhat != "N/A")
                {
                    if (message.Contains(ItemInWhat))
                    {
                        // Multi-word label names never equal a single token, so for them this
                        // lookup gives -1 and reads messageTokens[0] before the label value overwrites it.
                        int indexInWhat = Array.IndexOf(messageTokens, ItemInWhat);
                        // For a single-word label such as Users, the token in the line is "Users:"
                        // with its colon. It still does not match, so this fallback read happens
                        // before the override.
                        nodeWhat = messageTokens[indexInWhat + 1];
                    }
                    if (ItemInWhat == "Users")
                    {
                        nodeWhat = Users;
                    }
                    if (ItemInWhat == "Source IP")
                    {
                        nodeWhat = SourceIP;
                    }
                    if (ItemInWhat == "Computer name")
                    {
                        nodeWhat = ComputerName;
                    }
                    if (ItemInWhat == "Connection type")
                    {
                        nodeWhat = ConnectionType;
                    }
                    if (ItemInWhat == "Accessed resources")
                    {
                        nodeWhat = AccessedResources;
                    }
                    if (ItemInWhat == "Action")
                    {
                        nodeWhat = Action;
                    }
                    if (ItemInWhat == "Application")
                    {
                        nodeWhat = Application;
                    }
                    if (ItemInWhat == "Category")
                    {
                        nodeWhat = Category;
                    }
                    if (ItemInWhat == "Content")
                    {
                        nodeWhat = Content;
                    }
                    if (ItemInWhat == "hostname")
                    {
                        nodeWhat = hostname;
                    }
                    if (nodeWhat.Contains("\""))
                    {
                        nodeWhat = nodeWhat.Replace("\"", "");
                    }
                    // As in the other parsers, this check comes last and replaces any label value
                    // whenever the item name contains CompleteSysLogMessage.
                    if (ItemInWhat.Contains("CompleteSysLogMessage"))
                    {
                        nodeWhat = Message;
                        nodeWhat = nodeWhat.TrimEnd(Environment.NewLine.ToCharArray());
                    }
                }

                //where
                if (ItemInWhere != "N/A")
                {
                    if (message.Contains(ItemInWhere))
                    {
                        // Where repeats the who steps exactly: the token lookup under Contains,
                        // then label overrides outside it, then quote removal.
                        int indexInWhere = Array.IndexOf(messageTokens, ItemInWhere);
                        nodeWhere = messageTokens[indexInWhere + 1];
                    }
                    if (ItemInWhere == "Users")
                    {
                        nodeWhere = Users;
                    }
                    if (ItemInWhere == "Source IP")
                    {
                        nodeWhere = SourceIP;
                    }
                    if (ItemInWhere == "Computer name")
                    {
                        nodeWhere = ComputerName;
                    }
                    if (ItemInWhere == "Connection type")
                    {
                        nodeWhere = ConnectionType;
                    }
                    if (ItemInWhere == "Accessed resources")
                    {
                        nodeWhere = AccessedResources;
                    }
                    if (ItemInWhere == "Action")
                    {
                        nodeWhere = Action;
                    }
                    if (ItemInWhere == "Application")
                    {
                        nodeWhere = Application;
                    }
                    if (ItemInWhere == "Category")
                    {
                        nodeWhere = Category;
                    }
                    if (ItemInWhere == "Content")
                    {
                        nodeWhere = Content;
                    }
                    if (ItemInWhere == "hostname")
                    {
                        nodeWhere = hostname;
                    }
                    if (nodeWhere.Contains("\""))
                    {
                        nodeWhere = nodeWhere.Replace("\"", "");
                    }
                }

                //from
                if (ItemInFrom != "N/A")
                {
                    if (message.Contains(ItemInFrom))
                    {
                        // From uses the same steps. If the when block stripped the PRI from
                        // messageTokens[0], a fallback read here gets the stripped text, while who
                        // got the raw one.
                        int indexInFrom = Array.IndexOf(messageTokens, ItemInFrom);
                        nodeFrom = messageTokens[indexInFrom + 1];
                    }
                    if (ItemInFrom == "Users")
                    {
                        nodeFrom = Users;
                    }
                    if (ItemInFrom == "Source IP")
                    {
                        nodeFrom = SourceIP;
                    }
                    if (ItemInFrom == "Computer name")
                    {
                        nodeFrom = ComputerName;
                    }
                    if (ItemInFrom == "Connection type")
                    {
                        nodeFrom = ConnectionType;
                    }
                    if (ItemInFrom == "Accessed resources")
                    {
                        nodeFrom = AccessedResources;
                    }
                    if (ItemInFrom == "Action")
                    {
                        nodeFrom = Action;
                    }
                    if (ItemInFrom == "Application")
                    {
                        nodeFrom = Application;
                    }
                    if (ItemInFrom == "Category")
                    {
                        nodeFrom = Category;
                    }
                    if (ItemInFrom == "Content")
                    {
                        nodeFrom = Content;
                    }
                    if (ItemInFrom == "hostname")
                    {
                        nodeFrom = hostname;
                    }
                    if (nodeFrom.Contains("\""))
                    {
                        nodeFrom = nodeFrom.Replace("\"", "");
                    }
                }

                //operation
                if (ItemInOperation != "N/A")
                {
                    if (message.Contains(ItemInOperation))
                    {
                        // Operation, same steps. Mapping it to Action or Content gives the rest of
                        // the line from that label onward.
                        int indexInOperation = Array.IndexOf(messageTokens, ItemInOperation);
                        nodeOperation = messageTokens[indexInOperation + 1];
                    }
                    if (ItemInOperation == "Users")
                    {
                        nodeOperation = Users;
                    }
                    if (ItemInOperation == "Source IP")
                    {
                        nodeOperation = SourceIP;
                    }
                    if (ItemInOperation == "Computer name")
                    {
                        nodeOperation = ComputerName;
                    }
                    if (ItemInOperation == "Connection type")
                    {
                        nodeOperation = ConnectionType;
                    }
                    if (ItemInOperation == "Accessed resources")
                    {
                        nodeOperation = AccessedResources;
                    }
                    if (ItemInOperation == "Action")
                    {
                        nodeOperation = Action;
                    }
                    if (ItemInOperation == "Application")
                    {
                        nodeOperation = Application;
                    }
                    if (ItemInOperation == "Category")
                    {
                        nodeOperation = Category;
                    }
                    if (ItemInOperation == "Content")
                    {
                        nodeOperation = Content;
                    }
                    if (ItemInOperation == "hostname")
                    {
                        nodeOperation = hostname;
                    }
                    if (nodeOperation.Contains("\""))
                    {
                        nodeOperation = nodeOperation.Replace("\"", "");
                    }
                }

                //object name
                if (ItemInObjectName != "N/A")
                {
                    if (message.Contains(ItemInObjectName))
                    {
                        // Object name, same steps. Mapping it to hostname gives the header-derived
                        // host rather than any body value.
                        int indexInObjectName = Array.IndexOf(messageTokens, ItemInObjectName);
                        nodeObjectName = messageTokens[indexInObjectName + 1];
                    }
                    if (ItemInObjectName == "Users")
                    {
                        nodeObjectName = Users;
                    }
                    if (ItemInObjectName == "Source IP")
                    {
                        nodeObjectName = SourceIP;
                    }
                    if (ItemInObjectName == "Computer name")
                    {
                        nodeObjectName = ComputerName;
                    }
                    if (ItemInObjectName == "Connection type")
                    {
                        nodeObjectName = ConnectionType;
                    }
                    if (ItemInObjectName == "Accessed resources")
                    {
                        nodeObjectName = AccessedResources;
                    }
                    if (ItemInObjectName == "Action")
                    {
                        nodeObjectName = Action;
                    }
                    if (ItemInObjectName == "Application")
                    {
                        nodeObjectName = Application;
                    }
                    if (ItemInObjectName == "Category")
                    {
                        nodeObjectName = Category;
                    }
                    if (ItemInObjectName == "Content")
                    {
                        nodeObjectName = Content;
                    }
                    if (ItemInObjectName == "hostname")
                    {
                        nodeObjectName = hostname;
                    }
                    if (nodeObjectName.Contains("\""))
                    {
                        nodeObjectName = nodeObjectName.Replace("\"", "");
                    }
                }

                //object Type
                if (ItemInObjectType != "N/A")
                {
                    if (message.Contains(ItemInObjectType))
                    {
                        // Object type is the last mapping, so any throw earlier in the method
                        // leaves it empty from the reset.
                        int indexInObjectType = Array.IndexOf(messageTokens, ItemInObjectType);
                        nodeObjectType = messageTokens[indexInObjectType + 1];
                    }
                    if (ItemInObjectType == "Users")
                    {
                        nodeObjectType = Users;
                    }
                    if (ItemInObjectType == "Source IP")
                    {
                        nodeObjectType = SourceIP;
                    }
                    if (ItemInObjectType == "Computer name")
                    {
                        nodeObjectType = ComputerName;
                    }
                    if (ItemInObjectType == "Connection type")
                    {
                        nodeObjectType = ConnectionType;
                    }
                    if (ItemInObjectType == "Accessed resources")
                    {
                        nodeObjectType = AccessedResources;
                    }
                    if (ItemInObjectType == "Action")
                    {
                        nodeObjectType = Action;
                    }
                    if (ItemInObjectType == "Application")
                    {
                        nodeObjectType = Application;
                    }
                    if (ItemInObjectType == "Category")
                    {
                        nodeObjectType = Category;
                    }
                    if (ItemInObjectType == "Content")
                    {
                        nodeObjectType = Content;
                    }
                    if (ItemInObjectType == "hostname")
                    {
                        nodeObjectType = hostname;
                    }
                    if (nodeObjectType.Contains("\""))
                    {
                        nodeObjectType = nodeObjectType.Replace("\"", "");
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions from the body extraction or the mappings end here. Those in the
                // header were already handled by the inner catch, except one thrown from inside
                // that catch.
                return;
            }

        }
    }
}
