/*
 * Turns one syslog line, in one of three device log formats, into the who, when, what, where,
 * from, operation, object name, object type and severity fields that this partial class shares
 * with its other parts. Each parser clears those fields, pulls a few values out of the raw text by
 * searching for their keys, splits the line into tokens, and then fills each field whose Item
 * setting is not "N/A". A field gets either the token after the configured key or a pulled-out
 * value, with double quotes removed. Severity comes from the syslog priority prefix through
 * GetSeverity, or is "Medium" when no prefix is seen. Each parser catches and drops every
 * exception, so its results leave only through those fields and a malformed line leaves some of
 * them empty.
 */
using ConnectorInterfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;
using Chilkat;
using Newtonsoft.Json;
using System.Net.Sockets;

namespace Clouds
{
    public partial class TCP : IConnector
    {
        /// <summary>
        /// Fills nodeWho to nodeObjectType from a Sophos XG syslog line, and nodeSeverity with the severity. The
        /// Item* settings pick which key feeds each field, and "N/A" leaves a field empty. Any
        /// exception ends parsing silently, so fields set before the failure keep their values and
        /// later ones stay empty.
        /// </summary>
        public void ParseJsonOutPutMessageForSophosXGDevice(string message, string Message)
        {
            try
            {
                // Clearing all nine fields first means nothing carries over from the previously
                // parsed line, even when this call stops early.
                nodeWho = nodeWhen = nodeWhat = nodeWhere = nodeFrom = nodeOperation = nodeObjectName = nodeObjectType = nodeSeverity = "";
                // msg, user and log_type are pulled out by text search because their quoted values
                // can hold spaces, which the token split below would break apart; each stays empty
                // when its key is absent.
                string msgpair = "";
                string usrpair = "";
                string log_type_pair = "";

                if (message.Contains("msg="))
                {
                    string msg1 = "msg=";
                    // Index1 lands just past "msg=", normally on the opening quote, and the
                    // closing-quote search starts one place later so it skips that quote. For
                    // msg="Login ok" the slice is the opening quote plus Login ok, and the quote
                    // removal below leaves Login ok. If no quote follows, lastIndex is -1, the
                    // length is negative, Substring throws and the catch ends parsing with every
                    // field still empty.
                    int Index1 = message.IndexOf(msg1, 0) + msg1.Length;
                    int lastIndex = message.IndexOf("\"", Index1 + 1);
                    msgpair = message.Substring(Index1, (lastIndex - Index1));

                    if (msgpair.Contains("\""))
                    {
                        msgpair = msgpair.Replace("\"", "");
                    }
                }
                if (message.Contains("user="))
                {
                    string user = "user=";
                    // user is cut by the same quote-to-quote rule. IndexOf takes the first place
                    // the text user= occurs, which can be the tail of a longer key ending in those
                    // letters.
                    int Index1 = message.IndexOf(user, 0) + user.Length;
                    int lastIndex = message.IndexOf("\"", Index1 + 1);
                    usrpair = message.Substring(Index1, (lastIndex - Index1));

                    if (usrpair.Contains("\""))
                    {
                        usrpair = usrpair.Replace("\"", "");
                    }
                }
                if (message.Contains("log_type="))
                {
                    string log_type = "log_type=";
                    int Index1 = message.IndexOf(log_type, 0) + log_type.Length;
                    // An unquoted log_type value has no quote at its start, so the slice runs to
                    // the next quote anywhere later in the line and keeps everything in between,
                    // minus the quotes.
                    int lastIndex = message.IndexOf("\"", Index1 + 1);
                    log_type_pair = message.Substring(Index1, (lastIndex - Index1));

                    if (log_type_pair.Contains("\""))
                    {
                        log_type_pair = log_type_pair.Replace("\"", "");
                    }
                }
                var SeperatorOn = " ";
                // Splitting on both a space and the configured Seperator, with empty entries
                // dropped, gives the token array that every key lookup below searches. A value is
                // read as the token right after its key, so a key and its value must end up as
                // separate neighbouring tokens.
                var totalLogMsg = message.Split(new string[] { SeperatorOn, Seperator }, StringSplitOptions.RemoveEmptyEntries);

                // The Who block sets the pattern the later fields repeat: a whole-token lookup
                // guarded by a substring test, then overrides for the pulled-out keys, then quote
                // removal.
                if (ItemInWho != "N/A")
                {
                    if (message.Contains(ItemInWho))
                    {
                        // Array.IndexOf matches whole tokens only. The key text can be present in
                        // the message while no token equals it, for example "msg" inside
                        // "msg=...". IndexOf then returns -1 and index 0 is read. The overrides on
                        // the next lines replace that value for msg, user and log_type. A key that
                        // is the last token makes indexInWho + 1 out of range, which throws.
                        int indexInWho = Array.IndexOf(totalLogMsg, ItemInWho);
                        nodeWho = totalLogMsg[indexInWho + 1];
                        // These overrides run after the token read and win over it, so for msg,
                        // user and log_type the field holds the pulled-out value even when the
                        // lookup fell back to index 0. Who is read before the When block strips
                        // the priority, so such a fallback here yields the whole first token,
                        // priority included.
                        if (ItemInWho == "msg") { nodeWho = msgpair; }
                        if (ItemInWho == "user") { nodeWho = usrpair; }
                        if (ItemInWho == "log_type") { nodeWho = log_type_pair; }
                    }
                    // nodeWho was cleared at the start, so this strip outside the Contains test
                    // only ever touches a value set just above.
                    if (nodeWho.Contains("\""))
                    {
                        nodeWho = nodeWho.Replace("\"", "");
                    }
                }

                if (ItemInWhen != "N/A")
                {
                    // Only the exact setting "datetime" fills nodeWhen; any other setting except
                    // "N/A" leaves it empty but still lets severity be worked out below.
                    if (ItemInWhen == "datetime")
                    {
                        // Tokens 3 and 5 are joined and token 4 is skipped. A line with fewer than
                        // six tokens throws here, and the catch ends parsing with only nodeWho
                        // filled.
                        nodeWhen = totalLogMsg[3] + " " + totalLogMsg[5];
                    }
                    if (nodeWhen.Contains("\""))
                    {
                        nodeWhen = nodeWhen.Replace("\"", "");
                    }
                    // Severity is worked out only inside the When block. If ItemInWhen is "N/A",
                    // nodeSeverity stays empty.
                    if (totalLogMsg[0].Contains("<"))
                    {
                        // Reads the syslog priority in front of the first token. For "<134>Jul",
                        // priorityEnd is 4, the slice is "<134", and removing the first character leaves
                        // "134", which goes to GetSeverity. A missing '>' or a non-numeric
                        // priority throws.
                        int priorityEnd = totalLogMsg[0].IndexOf('>', 0);
                        string priority = totalLogMsg[0].Substring(0, priorityEnd);
                        priority = priority.Remove(0, 1);
                        nodeSeverity = GetSeverity(int.Parse(priority));
                        // Writing the stripped text back into token 0 lets the later lookups match
                        // it, and lets a lookup that falls back to index 0 read the bare word: for
                        // "<134>Jul", token 0 becomes "Jul".
                        totalLogMsg[0] = totalLogMsg[0].Substring(priorityEnd + 1);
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
                        int indexInWhat = Array.IndexOf(totalLogMsg, ItemInWhat);
                        nodeWhat = totalLogMsg[indexInWhat + 1];
                        if (ItemInWhat == "msg") { nodeWhat = msgpair; }
                        if (ItemInWhat == "user") { nodeWhat = usrpair; }
                        if (ItemInWhat == "log_type") { nodeWhat = log_type_pair; }
                        if (nodeWhat.Contains("\""))
                        {
                            nodeWhat = nodeWhat.Replace("\"", "");
                        }
                    }
                    // Contains is used rather than equality, so any What setting holding this text
                    // selects the whole line. It runs after the lookup and replaces its result.
                    // The text comes from the second parameter, not from the parsed message, with
                    // trailing characters of Environment.NewLine trimmed.
                    if (ItemInWhat.Contains("CompleteSysLogMessage"))
                    {
                        nodeWhat = Message;
                        nodeWhat = nodeWhat.TrimEnd(Environment.NewLine.ToCharArray());
                    }
                }

                if (ItemInWhere != "N/A")
                {
                    if (message.Contains(ItemInWhere))
                    {
                        int indexInWhere = Array.IndexOf(totalLogMsg, ItemInWhere);
                        // If ItemInWhere occurs only inside a token, the lookup returns -1 and
                        // token 0 is read. When the When block has run and stripped the priority,
                        // that token is the bare first word; otherwise it still begins with the
                        // priority.
                        nodeWhere = totalLogMsg[indexInWhere + 1];
                        if (ItemInWhere == "msg") { nodeWhere = msgpair; }
                        if (ItemInWhere == "user") { nodeWhere = usrpair; }
                        if (ItemInWhere == "log_type") { nodeWhere = log_type_pair; }
                        if (nodeWhere.Contains("\""))
                        {
                            nodeWhere = nodeWhere.Replace("\"", "");
                        }
                    }
                }

                if (ItemInFrom != "N/A")
                {
                    if (message.Contains(ItemInFrom))
                    {
                        int indexInFrom = Array.IndexOf(totalLogMsg, ItemInFrom);
                        nodeFrom = totalLogMsg[indexInFrom + 1];
                        if (ItemInFrom == "msg") { nodeFrom = msgpair; }
                        if (ItemInFrom == "user") { nodeFrom = usrpair; }
                        if (ItemInFrom == "log_type") { nodeFrom = log_type_pair; }
                        if (nodeFrom.Contains("\""))
                        {
                            nodeFrom = nodeFrom.Replace("\"", "");
                        }
                    }
                }

                // Operation, object name and object type use the same lookup, overrides and quote
                // strip as Where and From. Each block is independent of the others, so one key can
                // feed several fields.
                if (ItemInOperation != "N/A")
                {
                    if (message.Contains(ItemInOperation))
                    {
                        int indexInOperation = Array.IndexOf(totalLogMsg, ItemInOperation);
                        nodeOperation = totalLogMsg[indexInOperation + 1];
                        if (ItemInOperation == "msg") { nodeOperation = msgpair; }
                        if (ItemInOperation == "user") { nodeOperation = usrpair; }
                        if (ItemInOperation == "log_type") {nodeOperation = log_type_pair; }
                        if (nodeOperation.Contains("\""))
                        {
                            nodeOperation = nodeOperation.Replace("\"", "");
                        }
                    }
                }

                if (ItemInObjectName != "N/A")
                {
                    if (message.Contains(ItemInObjectName))
                    {
                        int indexInObjectName = Array.IndexOf(totalLogMsg, ItemInObjectName);
                        nodeObjectName = totalLogMsg[indexInObjectName + 1];
                        if (ItemInObjectName == "msg") { nodeObjectName = msgpair; }
                        if (ItemInObjectName == "user") { nodeObjectName = usrpair; }
                        if (ItemInObjectName == "log_type") {nodeObjectName = log_type_pair; }
                        if (nodeObjectName.Contains("\""))
                        {
                            nodeObjectName = nodeObjectName.Replace("\"", "");
                        }
                    }
                }

                if (ItemInObjectType != "N/A")
                {
                    if (message.Contains(ItemInObjectType))
                    {
                        int indexInObjectType = Array.IndexOf(totalLogMsg, ItemInObjectType);
                        // Object type is the last field filled; if its key is the last token,
                        // reading the next token throws, and the catch keeps every field set
                        // above.
                        nodeObjectType = totalLogMsg[indexInObjectType + 1];
                        if (ItemInObjectType == "msg") { nodeObjectType = msgpair; }
                        if (ItemInObjectType == "user") { nodeObjectType = usrpair; }
                        if (ItemInObjectType == "log_type") { nodeObjectType = log_type_pair; }
                        if (nodeObjectType.Contains("\""))
                        {
                            nodeObjectType = nodeObjectType.Replace("\"", "");
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Parses a line the same way as the method above, but pulls out msg and note instead of
        /// msg, user and log_type, and looks for the date at tokens 5 to 7 rather than at 3 and 5.
        /// </summary>
        public void ParseJsonOutPutMessageForSonicwallDevice(string message, string Message)
        {
            try
            {
                // Cleared first, so a line that fails part-way never shows values left over from
                // the previous line.
                nodeWho = nodeWhen = nodeWhat = nodeWhere = nodeFrom = nodeOperation = nodeObjectName = nodeObjectType = nodeSeverity = "";
                string msgpair = "";
                // note is pulled out for the same reason as msg: a quoted value with spaces would
                // be cut apart by the split.
                string notepair = "";

                if (message.Contains("msg="))
                {
                    string msg1 = "msg=";
                    int Index1 = message.IndexOf(msg1, 0) + msg1.Length;
                    int lastIndex = message.IndexOf("\"", Index1 + 1);
                    // Index1 is just past "msg=", normally on the opening quote, and the closing
                    // quote is searched for from one place later. If no quote follows, the
                    // negative length makes Substring throw, and the catch ends parsing with every
                    // field still empty.
                    msgpair = message.Substring(Index1, (lastIndex - Index1));

                    if (msgpair.Contains("\""))
                    {
                        msgpair = msgpair.Replace("\"", "");
                    }
                }

                if (message.Contains("note="))
                {
                    string note = "note=";
                    int Index1 = message.IndexOf(note, 0) + note.Length;
                    int lastIndex = message.IndexOf("\"", Index1 + 1);
                    // note is sliced the same way, starting from the first occurrence of note= in
                    // the line.
                    notepair = message.Substring(Index1, (lastIndex - Index1));

                    if (notepair.Contains("\""))
                    {
                        notepair = notepair.Replace("\"", "");
                    }
                }

                var SeperatorOn = " ";
                // Both a space and Seperator split the line, with empty entries dropped, so the
                // token positions used below count only non-empty pieces.
                var totalLogMsg = message.Split(new string[] {Seperator, SeperatorOn}, StringSplitOptions.RemoveEmptyEntries);

                if (ItemInWho != "N/A")
                {
                    if (message.Contains(ItemInWho))
                    {
                        // Who is read before the When block strips the priority. A key that is
                        // only part of a token gives -1 here, and the whole first token, priority
                        // included, is read until the msg or note override replaces it.
                        int indexInWho = Array.IndexOf(totalLogMsg, ItemInWho);
                        nodeWho = totalLogMsg[indexInWho + 1];
                        if (ItemInWho == "msg") { nodeWho = msgpair; }
                        if (ItemInWho == "note") { nodeWho = notepair; }
                    }
                    if (nodeWho.Contains("\""))
                    {
                        nodeWho = nodeWho.Replace("\"", "");
                    }
                }

                if (ItemInWhen != "N/A")
                {
                    if (ItemInWhen == "datetime")
                    {
                        // The quote removal applies only to the copies being parsed; nodeWhen gets
                        // the raw tokens, which lose their quotes in the strip below.
                        // DateTime.TryParse without a culture argument uses the current culture,
                        // so which pair is accepted can depend on the server's settings.
                        string dateAt5 = totalLogMsg[5] + " " + totalLogMsg[6];
                        string dateAt6 = totalLogMsg[6] + " " + totalLogMsg[7];
                        if (dateAt5.Contains("\"")) { dateAt5 = dateAt5.Replace("\"", ""); }
                        if (dateAt6.Contains("\"")) { dateAt6 = dateAt6.Replace("\"", ""); }
                        DateTime dt;
                        if (DateTime.TryParse(dateAt5, out dt))
                        {
                            nodeWhen = totalLogMsg[5] + " " + totalLogMsg[6];
                        }
                        // This check runs after the first one. When both pairs parse as dates, the
                        // 6 and 7 pair wins. When neither parses, nodeWhen stays empty. A line with
                        // fewer than eight tokens throws at the lines above, before any date is
                        // set.
                        if (DateTime.TryParse(dateAt6, out dt))
                        {
                            nodeWhen = totalLogMsg[6] + " " + totalLogMsg[7];
                        }
                    }
                    if (nodeWhen.Contains("\""))
                    {
                        nodeWhen = nodeWhen.Replace("\"", "");
                    }
                    // As in the Sophos parser, severity is read only inside the When block, so it
                    // stays empty when ItemInWhen is "N/A"; a first token without '<' gets
                    // "Medium".
                    if (totalLogMsg[0].Contains("<"))
                    {
                        int priorityEnd = totalLogMsg[0].IndexOf('>', 0);
                        string priority = totalLogMsg[0].Substring(0, priorityEnd);
                        priority = priority.Remove(0, 1);
                        nodeSeverity = GetSeverity(int.Parse(priority));
                        // After this write-back, a later lookup that falls back to index 0 reads
                        // the text after '>' instead of the priority.
                        totalLogMsg[0] = totalLogMsg[0].Substring(priorityEnd + 1);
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
                        int indexInWhat = Array.IndexOf(totalLogMsg, ItemInWhat);
                        nodeWhat = totalLogMsg[indexInWhat + 1];
                        if (ItemInWhat == "msg") { nodeWhat = msgpair; }
                        if (ItemInWhat == "note") { nodeWhat = notepair; }
                        if (nodeWhat.Contains("\""))
                        {
                            nodeWhat = nodeWhat.Replace("\"", "");
                        }
                    }
                    // Any What setting containing this text takes the whole line from the second
                    // parameter, with trailing Environment.NewLine characters trimmed, replacing
                    // the lookup result.
                    if (ItemInWhat.Contains("CompleteSysLogMessage"))
                    {
                        nodeWhat = Message;
                        nodeWhat = nodeWhat.TrimEnd(Environment.NewLine.ToCharArray());
                    }
                }

                if (ItemInWhere != "N/A")
                {
                    if (message.Contains(ItemInWhere))
                    {
                        int indexInWhere = Array.IndexOf(totalLogMsg, ItemInWhere);
                        // The remaining fields repeat the Who pattern, with the msg and note
                        // overrides winning over the token read.
                        nodeWhere = totalLogMsg[indexInWhere + 1];
                        if (ItemInWhere == "msg") { nodeWhere = msgpair; }
                        if (ItemInWhere == "note") { nodeWhere = notepair; }
                        if (nodeWhere.Contains("\""))
                        {
                            nodeWhere = nodeWhere.Replace("\"", "");
                        }
                    }
                }

                if (ItemInFrom != "N/A")
                {
                    if (message.Contains(ItemInFrom))
                    {
                        int indexInFrom = Array.IndexOf(totalLogMsg, ItemInFrom);
                        nodeFrom = totalLogMsg[indexInFrom + 1];
                        if (ItemInFrom == "msg") { nodeFrom = msgpair; }
                        if (ItemInFrom == "note") { nodeFrom = notepair; }
                        if (nodeFrom.Contains("\""))
                        {
                            nodeFrom = nodeFrom.Replace("\"", "");
                        }
                    }
                }

                if (ItemInOperation != "N/A")
                {
                    if (message.Contains(ItemInOperation))
                    {
                        int indexInOperation = Array.IndexOf(totalLogMsg, ItemInOperation);
                        nodeOperation = totalLogMsg[indexInOperation + 1];
                        if (ItemInOperation == "msg") { nodeOperation = msgpair; }
                        if (ItemInOperation == "note") { nodeOperation = notepair; }
                        if (nodeOperation.Contains("\""))
                        {
                            nodeOperation = nodeOperation.Replace("\"", "");
                        }
                    }
                }

                if (ItemInObjectName != "N/A")
                {
                    if (message.Contains(ItemInObjectName))
                    {
                        int indexInObjectName = Array.IndexOf(totalLogMsg, ItemInObjectName);
                        nodeObjectName = totalLogMsg[indexInObjectName + 1];
                        if (ItemInObjectName == "msg") { nodeObjectName = msgpair; }
                        if (ItemInObjectName == "note") { nodeObjectName = notepair; }
                        if (nodeObjectName.Contains("\""))
                        {
                            nodeObjectName = nodeObjectName.Replace("\"", "");
                        }
                    }
                }

                if (ItemInObjectType != "N/A")
                {
                    // Object type is the last field; a key that is the last token reads past the
                    // array end here, and the catch keeps the fields set above.
                    if (message.Contains(ItemInObjectType))
                    {
                        int indexInObjectType = Array.IndexOf(totalLogMsg, ItemInObjectType);
                        nodeObjectType = totalLogMsg[indexInObjectType + 1];
                        if (ItemInObjectType == "msg") { nodeObjectType = msgpair; }
                        if (ItemInObjectType == "note") { nodeObjectType = notepair; }
                        if (nodeObjectType.Contains("\""))
                        {
                            nodeObjectType = nodeObjectType.Replace("\"", "");
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Parses a line with an optional header of month, day, time and host after the priority,
        /// plus labelled values written as "Label: value,". The header supplies the date and
        /// hostname. The labels fill local values that an Item setting selects by the label name
        /// without its colon, or by "hostname".
        /// </summary>
        public void ParseJsonOutPutMessageForQNAPTurboNASDevice(string message, string Message)
        {
            try
            {
                // Cleared first, so fields from the previous line never survive a partial parse.
                nodeWho = nodeWhen = nodeWhat = nodeWhere = nodeFrom = nodeOperation = nodeObjectName = nodeObjectType = nodeSeverity = "";
                string space = " ";
                bool isDateTimeAvailable = false;
                // Every labelled value starts empty, so selecting a label the line lacks gives an
                // empty field rather than an error.
                string users = "", sourceIp = "", computerName = "", connectionType = "", accessedResources = "", action = "", application = "", category = "", content = "", newDate="", hostname = "";
                
                // Only spaces split this line; Seperator is not used by this parser.
                var totalLogmessage = message.Split(new string[] { space }, StringSplitOptions.RemoveEmptyEntries);

                // Header reading has its own try, so a line without the expected header still
                // reaches the label parsing. A failure skips the rest of the header and lets the
                // catch pick the hostname, and isDateTimeAvailable is true only when every header
                // step completes.
                try
                {
                    if (totalLogmessage[0].Contains("\"")) { totalLogmessage[0] = totalLogmessage[0].Replace("\"", ""); }

                    if (totalLogmessage[0].Contains("<"))
                    {
                        int priorityEnd = totalLogmessage[0].IndexOf('>', 0);
                        string priority = totalLogmessage[0].Substring(0, priorityEnd);
                        priority = priority.Remove(0, 1);
                        // Severity is set here, before the date check, so it holds even when the
                        // date fails. Unlike in the other two parsers, it does not depend on
                        // ItemInWhen.
                        nodeSeverity = GetSeverity(int.Parse(priority));
                        totalLogmessage[0] = totalLogmessage[0].Substring(priorityEnd + 1);
                    }
                    else
                    {
                        nodeSeverity = "Medium";
                    }

                    string dateAt0 = totalLogmessage[0] + " " + totalLogmessage[1];
                    if (dateAt0.Contains("\"")) { dateAt0 = dateAt0.Replace("\"", ""); }
                    // DateTime.Parse throws when tokens 0 and 1 don't read as a date, sending
                    // control to the catch. Only whether it succeeds matters, since newDate is
                    // built from the tokens below.
                    DateTime dTime = DateTime.Parse(dateAt0, System.Globalization.CultureInfo.InvariantCulture);
                    if (totalLogmessage[0].Contains("\"")) { totalLogmessage[0] = totalLogmessage[0].Replace("\"", ""); }
                    // Syslog month names are English, so the date check above and the month
                    // abbreviations here use the invariant culture, whatever the server's culture
                    // is. The token is title-cased with en-US rules: "JUL" becomes "Jul".
                    string[] monthNames = System.Globalization.CultureInfo.InvariantCulture.DateTimeFormat.AbbreviatedMonthNames;
                    System.Globalization.TextInfo textInfo = new System.Globalization.CultureInfo("en-US", false).TextInfo;
                    string TitleCaseStr = textInfo.ToTitleCase(totalLogmessage[0].ToLower());
                    // "Jul" is found at index 6, so monthIndex is 7 and the "0#" format gives
                    // "07"; a token missing from the list gives -1 + 1 = 0, written "00".
                    int monthIndex = Array.IndexOf(monthNames, TitleCaseStr) + 1;
                    string monthName = monthIndex.ToString("0#");
                    // The header tokens hold no year, so the value of year is put in front. The
                    // day token is used as written, so a one-digit day stays one digit, and token
                    // 2 supplies the time.
                    newDate = year + "-" + monthName + "-" + totalLogmessage[1] + " " + totalLogmessage[2];
                    isDateTimeAvailable = true;
                    // With month, day and time in tokens 0 to 2, token 3 is taken as the hostname.
                    hostname = totalLogmessage[3];
                }
                catch (Exception)
                {
                    // Without a readable header, token 1 is the hostname. A one-token line throws
                    // again here, and that exception reaches the outer catch, which ends parsing
                    // with nodeSeverity possibly already set.
                    hostname = totalLogmessage[1];
                }
             
                // A labelled value starts right after its label and ends at the next comma, found
                // from one place past the start. For "Users: admin, Source IP: ..." the slice is "
                // admin", trimmed to "admin". With no comma after the label, the negative length
                // throws, and the outer catch stops parsing before any field but nodeSeverity is
                // set.
                if (message.Contains("Users:"))
                {
                    string item = "Users:";
                    int Index1 = message.IndexOf(item, 0) + item.Length;
                    int lastIndex = message.IndexOf(",", Index1 + 1);
                    users = message.Substring(Index1, (lastIndex - Index1));

                    if (users.Contains("\""))
                    {
                        users = users.Replace("\"", "");
                    }
                    users = users.Trim();
                }

                // Each label is found at its first occurrence in the line, so a repeated label
                // yields only its first value.
                if (message.Contains("Source IP:"))
                {
                    string item = "Source IP:";
                    int Index1 = message.IndexOf(item, 0) + item.Length;
                    int lastIndex = message.IndexOf(",", Index1 + 1);
                    sourceIp = message.Substring(Index1, (lastIndex - Index1));

                    if (sourceIp.Contains("\""))
                    {
                        sourceIp = sourceIp.Replace("\"", "");
                    }
                    sourceIp = sourceIp.Trim();
                }

                if (message.Contains("Computer name:"))
                {
                    string item = "Computer name:";
                    int Index1 = message.IndexOf(item, 0) + item.Length;
                    int lastIndex = message.IndexOf(",", Index1 + 1);
                    computerName = message.Substring(Index1, (lastIndex - Index1));

                    if (computerName.Contains("\""))
                    {
                        computerName = computerName.Replace("\"", "");
                    }
                    computerName = computerName.Trim();
                }

                if (message.Contains("Connection type:"))
                {
                    string item = "Connection type:";
                    int Index1 = message.IndexOf(item, 0) + item.Length;
                    int lastIndex = message.IndexOf(",", Index1 + 1);
                    connectionType = message.Substring(Index1, (lastIndex - Index1));

                    if (connectionType.Contains("\""))
                    {
                        connectionType = connectionType.Replace("\"", "");
                    }
                    connectionType = connectionType.Trim();
                }

                // Because the value ends at the first comma, a comma-separated list of resources
                // keeps only its first entry.
                if (message.Contains("Accessed resources:"))
                {
                    string item = "Accessed resources:";
                    int Index1 = message.IndexOf(item, 0) + item.Length;
                    int lastIndex = message.IndexOf(",", Index1 + 1);
                    accessedResources = message.Substring(Index1, (lastIndex - Index1));

                    if (accessedResources.Contains("\""))
                    {
                        accessedResources = accessedResources.Replace("\"", "");
                    }
                    accessedResources = accessedResources.Trim();
                }

                // Action has no end marker: it runs to the end of the message, so any text after
                // it, later labels included, becomes part of the value.
                if (message.Contains("Action:"))
                {
                    string item = "Action:";
                    int Index1 = message.IndexOf(item, 0) + item.Length;
                    action = message.Substring(Index1, (message.Length - Index1));

                    if (action.Contains("\""))
                    {
                        action = action.Replace("\"", "");
                    }
                    action = action.Trim();
                }

                if (message.Contains("Application:"))
                {
                    string item = "Application:";
                    int Index1 = message.IndexOf(item, 0) + item.Length;
                    int lastIndex = message.IndexOf(",", Index1 + 1);
                    application = message.Substring(Index1, (lastIndex - Index1));

                    if (application.Contains("\""))
                    {
                        application = application.Replace("\"", "");
                    }
                    application = application.Trim();
                }

                if (message.Contains("Category:"))
                {
                    string item = "Category:";
                    int Index1 = message.IndexOf(item, 0) + item.Length;
                    int lastIndex = message.IndexOf(",", Index1 + 1);
                    category = message.Substring(Index1, (lastIndex - Index1));

                    if (category.Contains("\""))
                    {
                        category = category.Replace("\"", "");
                    }
                    category = category.Trim();
                }

                // Content is also read to the end of the message, so when Action comes earlier in
                // the line, action contains the Content text too.
                if (message.Contains("Content:"))
                {
                    string item = "Content:";
                    int Index1 = message.IndexOf(item, 0) + item.Length;
                    content = message.Substring(Index1, (message.Length - Index1));

                    if (content.Contains("\""))
                    {
                        content = content.Replace("\"", "");
                    }
                    content = content.Trim();
                }

                // This is a fresh split of the same line. Its token 0 still carries the priority
                // prefix and any quotes, because the edits made to the first array do not apply to
                // this one.
                var Separator = " ";
                var totalLogMsg = message.Split(new string[] { Separator }, StringSplitOptions.RemoveEmptyEntries);
                if (ItemInWho != "N/A")
                {
                    if (message.Contains(ItemInWho))
                    {
                        // Labels appear with a colon and some contain a space, so a key such as
                        // "Source IP" never equals a single space-split token. IndexOf then gives
                        // -1, token 0 is read, and the matching override below replaces it.
                        int indexInWho = Array.IndexOf(totalLogMsg, ItemInWho);
                        nodeWho = totalLogMsg[indexInWho + 1];
                    }
                    // These overrides sit outside the Contains test, so a selected label missing
                    // from the line still sets the field, to its empty default.
                    if (ItemInWho == "Users") { nodeWho = users; }
                    if (ItemInWho == "Source IP") { nodeWho = sourceIp; }
                    if (ItemInWho == "Computer name") { nodeWho = computerName; }
                    if (ItemInWho == "Connection type") { nodeWho = connectionType; }
                    if (ItemInWho == "Accessed resources") { nodeWho = accessedResources; }
                    if (ItemInWho == "Action") { nodeWho = action; }
                    if (ItemInWho == "Application") { nodeWho = application; }
                    if (ItemInWho == "Category") { nodeWho = category; }
                    if (ItemInWho == "Content") { nodeWho = content; }
                    if (ItemInWho == "hostname") { nodeWho = hostname; }
                    if (nodeWho.Contains("\""))
                    {
                        nodeWho = nodeWho.Replace("\"", "");
                    }
                }

                if (ItemInWhen != "N/A")
                {
                    if (ItemInWhen == "datetime")
                    {
                        // With "datetime", token 0 is the first guess, still carrying its priority
                        // prefix.
                        nodeWhen = totalLogMsg[0];
                    }
                    
                    
                    // A parsed header replaces nodeWhen with newDate for any When setting other
                    // than "N/A", not only "datetime".
                    if (isDateTimeAvailable) { nodeWhen = newDate; }
                    if (nodeWhen.Contains("\""))
                    {
                        nodeWhen = nodeWhen.Replace("\"", "");
                    }

                    // Severity is recomputed only when the header was not read; when it was, the
                    // value set in the header step stands.
                    if(isDateTimeAvailable == false)
                    {
                        if (totalLogMsg[0].Contains("<"))
                        {
                            int priorityEnd = totalLogMsg[0].IndexOf('>', 0);
                            string priority = totalLogMsg[0].Substring(0, priorityEnd);
                            priority = priority.Remove(0, 1);
                            nodeSeverity = GetSeverity(int.Parse(priority));
                            // Without a date layout, the priority prefix is cut from nodeWhen as
                            // well when nodeWhen holds that token (datetime), using the '>' position
                            // found in the quote-free token. For "<14>test", nodeWhen becomes "test".
                            if (ItemInWhen == "datetime") { nodeWhen = nodeWhen.Remove(0, priorityEnd + 1); }
                            totalLogMsg[0] = totalLogMsg[0].Substring(priorityEnd + 1);
                        }
                        else
                        {
                            nodeSeverity = "Medium";
                        }
                    }
                    isDateTimeAvailable = false;
                }

                // The What block applies the same label overrides as Who, then checks for the
                // full-line setting last, so that setting wins.
                if (ItemInWhat != "N/A")
                {
                    if (message.Contains(ItemInWhat))
                    {
                        int indexInWhat = Array.IndexOf(totalLogMsg, ItemInWhat);
                        nodeWhat = totalLogMsg[indexInWhat + 1];
                    }
                    if (ItemInWhat == "Users") { nodeWhat = users; }
                    if (ItemInWhat == "Source IP") { nodeWhat = sourceIp; }
                    if (ItemInWhat == "Computer name") { nodeWhat = computerName; }
                    if (ItemInWhat == "Connection type") { nodeWhat = connectionType; }
                    if (ItemInWhat == "Accessed resources") { nodeWhat = accessedResources; }
                    if (ItemInWhat == "Action") { nodeWhat = action; }
                    if (ItemInWhat == "Application") { nodeWhat = application; }
                    if (ItemInWhat == "Category") { nodeWhat = category; }
                    if (ItemInWhat == "Content") { nodeWhat = content; }
                    if (ItemInWhat == "hostname") { nodeWhat = hostname; }
                    if (nodeWhat.Contains("\""))
                    {
                        nodeWhat = nodeWhat.Replace("\"", "");
                    }

                    // Any What setting containing this text takes the whole line from the second
                    // parameter, with trailing Environment.NewLine characters trimmed. This
                    // replaces both the token value and any label value.
                    if (ItemInWhat.Contains("CompleteSysLogMessage"))
                    {
                        nodeWhat = Message;
                        nodeWhat = nodeWhat.TrimEnd(Environment.NewLine.ToCharArray());
                    }
                }

                // Where, From, Operation, ObjectName and ObjectType each map the same ten keys
                // independently, so one label can feed more than one field.
                if (ItemInWhere != "N/A")
                {
                    if (message.Contains(ItemInWhere))
                    {
                        int indexInWhere = Array.IndexOf(totalLogMsg, ItemInWhere);
                        nodeWhere = totalLogMsg[indexInWhere + 1];
                    }
                    if (ItemInWhere == "Users") { nodeWhere = users; }
                    if (ItemInWhere == "Source IP") { nodeWhere = sourceIp; }
                    if (ItemInWhere == "Computer name") { nodeWhere = computerName; }
                    if (ItemInWhere == "Connection type") { nodeWhere = connectionType; }
                    if (ItemInWhere == "Accessed resources") { nodeWhere = accessedResources; }
                    if (ItemInWhere == "Action") { nodeWhere = action; }
                    if (ItemInWhere == "Application") { nodeWhere = application; }
                    if (ItemInWhere == "Category") { nodeWhere = category; }
                    if (ItemInWhere == "Content") { nodeWhere = content; }
                    if (ItemInWhere == "hostname") { nodeWhere = hostname; }
                    if (nodeWhere.Contains("\""))
                    {
                        nodeWhere = nodeWhere.Replace("\"", "");
                    }
                }

                if (ItemInFrom != "N/A")
                {
                    if (message.Contains(ItemInFrom))
                    {
                        int indexInFrom = Array.IndexOf(totalLogMsg, ItemInFrom);
                        nodeFrom = totalLogMsg[indexInFrom + 1];
                    }
                    if (ItemInFrom == "Users") { nodeFrom = users; }
                    if (ItemInFrom == "Source IP") { nodeFrom = sourceIp; }
                    if (ItemInFrom == "Computer name") { nodeFrom = computerName; }
                    if (ItemInFrom == "Connection type") { nodeFrom = connectionType; }
                    if (ItemInFrom == "Accessed resources") { nodeFrom = accessedResources; }
                    if (ItemInFrom == "Action") { nodeFrom = action; }
                    if (ItemInFrom == "Application") { nodeFrom = application; }
                    if (ItemInFrom == "Category") { nodeFrom = category; }
                    if (ItemInFrom == "Content") { nodeFrom = content; }
                    if (ItemInFrom == "hostname") { nodeFrom = hostname; }
                    if (nodeFrom.Contains("\""))
                    {
                        nodeFrom = nodeFrom.Replace("\"", "");
                    }
                }

                if (ItemInOperation != "N/A")
                {
                    if (message.Contains(ItemInOperation))
                    {
                        int indexInOperation = Array.IndexOf(totalLogMsg, ItemInOperation);
                        nodeOperation = totalLogMsg[indexInOperation + 1];
                    }
                    if (ItemInOperation == "Users") { nodeOperation = users; }
                    if (ItemInOperation == "Source IP") { nodeOperation = sourceIp; }
                    if (ItemInOperation == "Computer name") { nodeOperation = computerName; }
                    if (ItemInOperation == "Connection type") { nodeOperation = connectionType; }
                    if (ItemInOperation == "Accessed resources") { nodeOperation = accessedResources; }
                    if (ItemInOperation == "Action") { nodeOperation = action; }
                    if (ItemInOperation == "Application") { nodeOperation = application; }
                    if (ItemInOperation == "Category") { nodeOperation = category; }
                    if (ItemInOperation == "Content") { nodeOperation = content; }
                    if (ItemInOperation == "hostname") { nodeOperation = hostname; }
                    if (nodeOperation.Contains("\""))
                    {
                        nodeOperation = nodeOperation.Replace("\"", "");
                    }
                }

                if (ItemInObjectName != "N/A")
                {
                    if (message.Contains(ItemInObjectName))
                    {
                        int indexInObjectName = Array.IndexOf(totalLogMsg, ItemInObjectName);
                        nodeObjectName = totalLogMsg[indexInObjectName + 1];
                    }
                    if (ItemInObjectName == "Users") { nodeObjectName = users; }
                    if (ItemInObjectName == "Source IP") { nodeObjectName = sourceIp; }
                    if (ItemInObjectName == "Computer name") { nodeObjectName = computerName; }
                    if (ItemInObjectName == "Connection type") { nodeObjectName = connectionType; }
                    if (ItemInObjectName == "Accessed resources") { nodeObjectName = accessedResources; }
                    if (ItemInObjectName == "Action") { nodeObjectName = action; }
                    if (ItemInObjectName == "Application") { nodeObjectName = application; }
                    if (ItemInObjectName == "Category") { nodeObjectName = category; }
                    if (ItemInObjectName == "Content") { nodeObjectName = content; }
                    if (ItemInObjectName == "hostname") { nodeObjectName = hostname; }
                    if (nodeObjectName.Contains("\""))
                    {
                        nodeObjectName = nodeObjectName.Replace("\"", "");
                    }
                }

                if (ItemInObjectType != "N/A")
                {
                    if (message.Contains(ItemInObjectType))
                    {
                        int indexInObjectType = Array.IndexOf(totalLogMsg, ItemInObjectType);
                        // Object type is the last field; if its key is the last token, this read
                        // goes past the array end, and the outer catch keeps every field set
                        // above.
                        nodeObjectType = totalLogMsg[indexInObjectType + 1];
                    }
                    if (ItemInObjectType == "Users") { nodeObjectType = users; }
                    if (ItemInObjectType == "Source IP") { nodeObjectType = sourceIp; }
                    if (ItemInObjectType == "Computer name") { nodeObjectType = computerName; }
                    if (ItemInObjectType == "Connection type") { nodeObjectType = connectionType; }
                    if (ItemInObjectType == "Accessed resources") { nodeObjectType = accessedResources; }
                    if (ItemInObjectType == "Action") { nodeObjectType = action; }
                    if (ItemInObjectType == "Application") { nodeObjectType = application; }
                    if (ItemInObjectType == "Category") { nodeObjectType = category; }
                    if (ItemInObjectType == "Content") { nodeObjectType = content; }
                    if (ItemInObjectType == "hostname") { nodeObjectType = hostname; }
                    if (nodeObjectType.Contains("\""))
                    {
                        nodeObjectType = nodeObjectType.Replace("\"", "");
                    }
                }
             
            }
            catch (Exception)
            {
            }
        }

    }
}
