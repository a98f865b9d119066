/*
 * Turns single syslog lines into nine fields of this partial class, nodeWho through nodeSeverity,
 * with one parser per line layout. The first parser reads a brace-delimited audit block and splits
 * it on spaces and Seperator. The second reads bracketed keys after a "[Log ID]" marker and splits
 * only on Seperator. Both clear all nine fields, turn the priority and date header into a
 * severity, a rebuilt timestamp built from the year field, and a host token, then fill each field
 * from its ItemIn key; a key of "N/A" leaves its field empty. The ItemIn keys, Seperator and year
 * are read from class state, so they must be set before either call.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Globalization;
using System.Net.Sockets;
using System.Linq;
using ConnectorInterfaces;

namespace Clouds
{
    public partial class UDP: IConnector
    {
        #region custom Functions
        /// <summary>
        /// Parses one syslog line from the backup cluster into nodeWho..nodeSeverity (who, when, what,
        /// where, from, operation, object name, object type, severity). "message" is parsed;
        /// "Message" is the raw text used only for CompleteSysLogMessage. Any exception is
        /// swallowed, so fields set before a failure keep their values and later ones stay "".
        /// </summary>
        public void ParseJsonOutPutMessageForCohesityDevice(string message, string Message)
        {
            try
            {
                // Clearing all nine fields first keeps values from the previous line out of this
                // one, even when parsing fails early.
                nodeWho = nodeWhen = nodeWhat = nodeWhere = nodeFrom = nodeOperation = nodeObjectName = nodeObjectType = nodeSeverity = "";
                string messageDetails = "";
                string ClusterInformation = "";
                string Statuscheck = "";
                string ClusterName = "";
                string HostName = "";
                bool timestampmodified = false;
                string modifiedTimestamp = "";
                // RemoveEmptyEntries collapses runs of spaces, so "Jan  5" still yields "Jan" and
                // "5" as words[0] and words[1]. An empty or all-space message gives no words, so
                // words[0] throws in the inner try, words[1] throws again in its catch, and the
                // outer catch leaves every field empty. A null message makes Split throw before
                // the inner try, with the same result.
                string[] words = message.Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                try
                {
                    // A leading quote is removed so that a quoted line still shows its "<"
                    // priority prefix.
                    if (words[0].Contains("\""))
                    {
                        words[0] = words[0].Replace("\"", "");
                    }
                // The priority is read from the first word. For "<14>Jan", priorityEnd is 3,
                // Substring(0, 3) is "<14", removing the first character gives "14",
                // GetSeverity(14) sets the severity, and words[0] becomes "Jan". A "<" with no ">"
                // gives IndexOf -1, so Substring throws and control moves to the catch below with
                // the severity still empty.
                if (words[0].Contains("<"))
                {
                    int priorityEnd = words[0].IndexOf('>', 0);
                    var priority = words[0].Substring(0, priorityEnd);
                    priority = priority.Remove(0, 1);
                    nodeSeverity = GetSeverity(int.Parse(priority));
                    words[0] = words[0].Substring(priorityEnd + 1);
                }
                else
                    nodeSeverity = "Medium";

                // The month and day words are joined for the date check that follows.
                string dateTimeText = words[0] + " " + words[1];
                if (dateTimeText.Contains("\""))
                {
                    dateTimeText = dateTimeText.Replace("\"", "");
                }
                 // DateTime.Parse acts as the gate for the header layout. If the two words do not
                 // parse as a date in the current culture, it throws, the rebuild below is
                 // skipped, and the catch sets HostName from words[1].
                 DateTime dtDateTime = DateTime.Parse(dateTimeText);
                if (words[0].Contains("\""))
                {
                    words[0] = words[0].Replace("\"", "");
                }
                // The month number is the position of the title-cased word in the current
                // culture's abbreviated month names, plus one. "JAN" is lowered and title-cased to
                // "Jan", found at index 0, which gives 1 and the text "01" from the "0#" format. A
                // word missing from the list gives -1 + 1 = 0 and "00".
                string[] abbreviatedMonthNames = CultureInfo.CurrentCulture.DateTimeFormat.AbbreviatedMonthNames;
                TextInfo textInfo = new CultureInfo("en-US", false).TextInfo;
                string monthName = textInfo.ToTitleCase(words[0].ToLower());
                int monthIndex = Array.IndexOf(abbreviatedMonthNames, monthName) + 1;
                string monthNumber = monthIndex.ToString("0#");
                // For "<14>Jan 5 10:20:30 host1" this gives year + "-01-5 10:20:30". The day word
                // is copied as it stands, so it is not zero-padded.
                modifiedTimestamp = year+ "-" + monthNumber + "-" + words[1] + " " + words[2];
                timestampmodified = true;
                // The fourth word is taken as the host, "host1" in the example above, and is
                // returned for the "hostname" pseudo-key.
                HostName = words[3];
                }
                catch (Exception e)
                {
                    // When the header has no parseable date, the second word becomes the host.
                    // With fewer than two words this throws through to the outer catch.
                    HostName = words[1];
                }
            
            // Quotes are stripped from the whole message before the marker searches, so quoted
            // markers and values still match.
            if (message.Contains('\"'))
            {
                message = message.Replace("\"", "");
            }
            // The audit body is the text between the marker and the next "}". The search starts
            // one character past the body start, so a "}" right after the "{" is skipped. With no
            // later "}", end is -1, Substring gets a negative length and throws, and the call ends
            // with only the header fields set.
            if (message.Contains("filesystem_audit: {"))
            {
                string startString = "filesystem_audit: {";
                int start = message.IndexOf(startString, 0) + startString.Length;
                int end = message.IndexOf("}", start + 1);
                messageDetails = message.Substring(start, end - start);
                if (messageDetails.Contains("\""))
                {
                    messageDetails = messageDetails.Replace("\"", "");
                }
                messageDetails = messageDetails.Trim();
                // ClusterName records which marker was found and is returned for the "processname"
                // pseudo-key.
                ClusterName = "filesystem_audit";
            }
            // If both markers appear, this block runs second, so the cluster audit body and name
            // replace the file system ones.
            if (message.Contains("cluster_audit: {"))
            {
                string startString = "cluster_audit: {";
                int start = message.IndexOf(startString, 0) + startString.Length;
                int end = message.IndexOf("}", start + 1);
                messageDetails = message.Substring(start, end - start);
                ClusterName = "cluster_audit";
                if (messageDetails.Contains("\""))
                {
                    messageDetails = messageDetails.Replace("\"", "");
                }
                messageDetails = messageDetails.Trim();
            }
            // Statuscheck is the text from "Description :" up to the next comma, trimmed. With no
            // later comma, end is -1 and Substring throws.
            if (message.Contains("Description :"))
            {
                string startString = "Description :";
                int start = message.IndexOf(startString, 0) + startString.Length;
                int end = message.IndexOf(",", start + 1);
                Statuscheck = message.Substring(start, end - start);
                if (Statuscheck.Contains("\""))
                {
                    Statuscheck= Statuscheck.Replace("\"", "");
                }
                Statuscheck= Statuscheck.Trim();

            }
            // ClusterInformation runs from "ClusterInfo :" to the end of the message, with every
            // "}" removed, not only the closing one.
            if (message.Contains("ClusterInfo :"))
            {
                string startString = "ClusterInfo :";
                int start = message.IndexOf(startString, 0) + startString.Length;
                ClusterInformation = message.Substring(start, message.Length - start);
                if (ClusterInformation.Contains("\""))
                {
                    ClusterInformation = ClusterInformation.Replace("\"", "");
                }
                if (ClusterInformation.Contains("}"))
                {
                    ClusterInformation = ClusterInformation.Replace("}", "");
                }
                ClusterInformation = ClusterInformation.Trim();
            }
            string space = " ";
            // The body is split on spaces and Seperator together. The lookups below take the value
            // two tokens after the key, skipping the token between them: for tokens ["user", ":",
            // "alice"], a key of "user" gives "alice". A key in the last two positions pushes the
            // index past the end and throws. With no marker, the body is "" and split is empty, so
            // only the pseudo-keys give values.
            string[] split = messageDetails.Split(new[] { space, Seperator }, StringSplitOptions.RemoveEmptyEntries);
                if (ItemInWho != "N/A")
                {
                    // The key is looked up only when it is a whole token of split, so a key found
                    // only inside another token gives nothing.
                    if (split.Contains(ItemInWho))
                    {
                        var indexInWho = Array.IndexOf(split, ItemInWho);
                        // If the key occurs more than once, Array.IndexOf takes its first
                        // occurrence.
                        nodeWho = split[indexInWho + 2];
                    }
                    // The pseudo-key checks come after the token lookup, so processname,
                    // Description, ClusterInfo and hostname override any token match. What, Where,
                    // From, Operation, ObjectName and ObjectType repeat this order.
                    if (ItemInWho == "processname")
                    {
                        nodeWho = ClusterName;
                    }
                    if (ItemInWho == "Description")
                    {
                        nodeWho = Statuscheck;
                    }
                    if (ItemInWho == "ClusterInfo")
                    {
                        nodeWho = ClusterInformation;
                    }
                    if (ItemInWho == "hostname")
                    {
                        nodeWho = HostName;
                    }
                    if (nodeWho.Contains("\""))
                    {
                        nodeWho = nodeWho.Replace("\"", "");
                    }

                }
                // The severity recheck near the end of this block runs only when a when-key is
                // configured. With "N/A", a severity left empty by a failed header stays empty.
                if (ItemInWhen != "N/A")
                {
                    // "Timestamp" takes the first body token. If the body is empty, split[0]
                    // throws and every later field stays empty.
                    if (ItemInWhen == "Timestamp")
                    {
                        nodeWhen = split[0];
                    }
                    if (split.Contains(ItemInWhen))
                    {
                        var indexInWhen = Array.IndexOf(split, ItemInWhen);
                        nodeWhen = split[indexInWhen + 2];
                    }
                    // A timestamp rebuilt from the header overrides both lookups above.
                    if (timestampmodified == true)
                        nodeWhen = modifiedTimestamp;
                    if (nodeWhen.Contains("\""))
                    {
                        nodeWhen = nodeWhen.Replace("\"", "");
                    }
                    // When the header timestamp failed, the severity is parsed again from
                    // words[0] if the earlier attempt threw before stripping it; a severity
                    // already read from the prefix is kept.
                    if(timestampmodified==false)
                    {
                        if (words[0].Contains("<"))
                        {
                        if (words[0].Contains("\""))
                        {
                            words[0] = words[0].Replace("\"", "");
                        }
                        int priorityEnd = words[0].IndexOf('>', 0);
                        var priority = words[0].Substring(0, priorityEnd);
                        priority = priority.Remove(0, 1);
                        nodeSeverity = GetSeverity(int.Parse(priority));
                        words[0] = words[0].Substring(priorityEnd + 1);
                    }
                    else if (nodeSeverity == "")
                        nodeSeverity = "Medium";
                    }
                    timestampmodified = false;
                }
                // Same lookup and pseudo-key order as nodeWho, with the raw-message key checked
                // last.
                if (ItemInWhat != "N/A")
                {
                    if (split.Contains(ItemInWhat))
                    {
                        var indexInWhat = Array.IndexOf(split, ItemInWhat);
                        nodeWhat = split[indexInWhat + 2];
                        if (nodeWhat.Contains("\""))
                        {
                            nodeWhat = nodeWhat.Replace("\"", "");
                        }
                    }
                    if (ItemInWhat == "processname")
                    {
                        nodeWhat = ClusterName;
                    }
                    if (ItemInWhat == "Description")
                    {
                        nodeWhat = Statuscheck;
                    }
                    if (ItemInWhat == "ClusterInfo")
                    {
                        nodeWhat = ClusterInformation;
                    }
                    if (ItemInWhat == "hostname")
                    {
                        nodeWhat = HostName;
                    }
                // Uses Contains rather than equality, so any key that includes this text outputs
                // the raw message minus trailing newline characters. It overrides every other
                // result for nodeWhat.
                if (ItemInWhat.Contains("CompleteSysLogMessage"))
                {
                    nodeWhat = Message;
                    nodeWhat = nodeWhat.TrimEnd(Environment.NewLine.ToCharArray());
                    }
                }
                // Same token lookup, pseudo-key overrides and quote removal as nodeWho.
                if (ItemInWhere != "N/A")
                {
                    if (split.Contains(ItemInWhere))
                    {
                        var indexInWhere = Array.IndexOf(split, ItemInWhere);
                        nodeWhere = split[indexInWhere + 2];
                    }
                    if (ItemInWhere == "processname")
                    {
                        nodeWhere = ClusterName;
                    }
                    if (ItemInWhere == "Description")
                    {
                        nodeWhere = Statuscheck;
                    }
                    if (ItemInWhere == "ClusterInfo")
                    {
                        nodeWhere = ClusterInformation;
                    }
                    if (ItemInWhere == "hostname")
                    {
                        nodeWhere = HostName;
                    }
                    if (nodeWhere.Contains("\""))
                    {
                        nodeWhere = nodeWhere.Replace("\"", "");
                    }
                }
                // Same order as nodeWho. A key lying in the last two tokens throws here and leaves
                // Operation, ObjectName and ObjectType empty.
                if (ItemInFrom != "N/A")
                {
                    if (split.Contains(ItemInFrom))
                    {
                        var indexInFrom = Array.IndexOf(split, ItemInFrom);
                        nodeFrom = split[indexInFrom + 2];
                    }
                    if (ItemInFrom == "processname")
                    {
                        nodeFrom = ClusterName;
                    }
                    if (ItemInFrom == "Description")
                    {
                        nodeFrom = Statuscheck;
                    }
                    if (ItemInFrom == "ClusterInfo")
                    {
                        nodeFrom = ClusterInformation;
                    }
                    if (ItemInFrom == "hostname")
                    {
                        nodeFrom = HostName;
                    }
                    if (nodeFrom.Contains("\""))
                    {
                        nodeFrom = nodeFrom.Replace("\"", "");
                    }
                }
                // Same order as nodeWho. A failure here leaves ObjectName and ObjectType empty.
                if (ItemInOperation != "N/A")
                {
                    if (split.Contains(ItemInOperation))
                    {
                        var indexInOperation = Array.IndexOf(split, ItemInOperation);
                        nodeOperation = split[indexInOperation + 2];
                    }
                    if (ItemInOperation == "processname")
                    {
                        nodeOperation = ClusterName;
                    }
                    if (ItemInOperation == "Description")
                    {
                        nodeOperation = Statuscheck;
                    }
                    if (ItemInOperation == "ClusterInfo")
                    {
                        nodeOperation = ClusterInformation;
                    }
                    if (ItemInOperation == "hostname")
                    {
                        nodeOperation = HostName;
                    }
                    if (nodeOperation.Contains("\""))
                    {
                        nodeOperation = nodeOperation.Replace("\"", "");
                    }
                }
                // Same order as nodeWho. A failure here leaves only ObjectType empty.
                if (ItemInObjectName != "N/A")
                {
                    if (split.Contains(ItemInObjectName))
                    {
                        var indexInObjectName = Array.IndexOf(split, ItemInObjectName);
                        nodeObjectName = split[indexInObjectName + 2];
                    }
                    if (ItemInObjectName == "processname")
                    {
                        nodeObjectName = ClusterName;
                    }
                    if (ItemInObjectName == "Description")
                    {
                        nodeObjectName = Statuscheck;
                    }
                    if (ItemInObjectName == "ClusterInfo")
                    {
                        nodeObjectName = ClusterInformation;
                    }
                    if (ItemInObjectName == "hostname")
                    {
                        nodeObjectName = HostName;
                    }
                    if (nodeObjectName.Contains("\""))
                    {
                        nodeObjectName = nodeObjectName.Replace("\"", "");
                    }
                }
                // Last field, filled the same way as nodeWho. A failure here leaves only this
                // field empty.
                if (ItemInObjectType != "N/A")
                {
                    if (split.Contains(ItemInObjectType))
                    {
                        var indexInObjectType = Array.IndexOf(split, ItemInObjectType);
                        nodeObjectType = split[indexInObjectType + 2];
                    }
                    if (ItemInObjectType == "processname")
                    {
                        nodeObjectType = ClusterName;
                    }
                    if (ItemInObjectType == "Description")
                    {
                        nodeObjectType = Statuscheck;
                    }
                    if (ItemInObjectType == "ClusterInfo")
                    {
                        nodeObjectType = ClusterInformation;
                    }
                    if (ItemInObjectType == "hostname")
                    {
                        nodeObjectType = HostName;
                    }
                    if (nodeObjectType.Contains("\""))
                    {
                        nodeObjectType = nodeObjectType.Replace("\"", "");
                    }
                }
            }
            catch (Exception e)
            {
            }
        }
        /// <summary>
        /// Parses one syslog line whose details follow a "[Log ID]" marker as bracketed keys, such
        /// as "[User] bob", into the same nine fields. Header handling matches the audit-line
        /// parser. Field lookups instead find the key as a substring inside a Seperator-delimited
        /// item. Any exception is swallowed, so fields set before it keep their values and later
        /// ones stay "".
        /// </summary>
        public void ParseJsonOutPutMessageForEndpointProtectorDevice(string message, string Message)
        {
            try
            {
                // Clearing first keeps values from the previous line out of this one when parsing
                // stops early.
                nodeWho = nodeWhen = nodeWhat = nodeWhere = nodeFrom = nodeOperation = nodeObjectName = nodeObjectType = nodeSeverity = "";
                string HostName = "";
                string messageDetails = "";
                bool timestampmodified = false;
                string modifiedTimestamp = "";
                string[] words = message.Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                try
                {
                    if (words[0].Contains("\""))
                    {
                        words[0] = words[0].Replace("\"", "");
                    }
                    if (words[0].Contains("<"))
                    {
                        // Same priority read as the audit-line parser: "<14>Jan" gives
                        // GetSeverity(14) and leaves "Jan" in words[0]. Without a "<", the
                        // severity is "Medium".
                        int priorityEnd = words[0].IndexOf('>', 0);
                        var priority = words[0].Substring(0, priorityEnd);
                        priority = priority.Remove(0, 1);
                        nodeSeverity = GetSeverity(int.Parse(priority));
                        words[0] = words[0].Substring(priorityEnd + 1);
                    }
                    else
                        nodeSeverity = "Medium";

                    string dateTimeText = words[0] + " " + words[1];
                    if (dateTimeText.Contains("\""))
                    {
                        dateTimeText = dateTimeText.Replace("\"", "");
                    }
                    // A date that fails to parse skips the timestamp rebuild and makes the second
                    // word the host.
                    DateTime dtDateTime = DateTime.Parse(dateTimeText);
                    if (words[0].Contains("\""))
                    {
                        words[0] = words[0].Replace("\"", "");
                    }
                    string[] abbreviatedMonthNames = CultureInfo.CurrentCulture.DateTimeFormat.AbbreviatedMonthNames;
                    TextInfo textInfo = new CultureInfo("en-US", false).TextInfo;
                    string monthName = textInfo.ToTitleCase(words[0].ToLower());
                    int monthIndex = Array.IndexOf(abbreviatedMonthNames, monthName) + 1;
                    // The month number is the index in the current culture's abbreviated names
                    // plus one, so "Jan" gives "01" and an unknown word gives "00".
                    string monthNumber = monthIndex.ToString("0#");
                    modifiedTimestamp = year + "-" + monthNumber + "-" + words[1] + " " + words[2];
                    timestampmodified = true;
                    // The host token is the fourth header word. It is returned for the "hostname"
                    // pseudo-key.
                    HostName = words[3];
                }
                catch (Exception e)
                {
                    // If fewer than two words exist, this throws to the outer catch with all
                    // fields empty.
                    HostName = words[1];
                }

                if (message.Contains('\"'))
                {
                message = message.Replace("\"", "");
            }
                // The details are everything after "[Log ID]". Without that marker messageDetails
                // stays "" and split is empty. Any key that then passes the message check below
                // throws at split[-1], except hostname.
                if (message.Contains("[Log ID]"))
                {
                    string startString = "[Log ID]";
                    int start = message.IndexOf(startString, 0) + startString.Length;
                    messageDetails = message.Substring(start, message.Length - start);
                if (messageDetails.Contains("\""))
                {
                    messageDetails = messageDetails.Replace("\"", "");
                }
                messageDetails = messageDetails.Trim();
                }

                // Only Seperator splits here, so an item such as "[User] bob " keeps its inner
                // spaces until the value is trimmed.
                string[] split = messageDetails.Split(new[] { Seperator }, StringSplitOptions.RemoveEmptyEntries);
                if (ItemInWho != "N/A")
                {
                    // The presence check runs on the whole quote-free message, not on the details.
                    // A key that appears only in the header still reaches FindIndex, which then
                    // finds no match.
                    if (ItemInWho != "hostname" && message.Contains(ItemInWho))
                    {
                    // The bracketed key is written back to the ItemInWho field itself. From the
                    // next call on, the check above looks for "[User]" rather than "User". A key
                    // that already contains "[" is used as given.
                    if(!ItemInWho.Contains("["))
                        ItemInWho = "[" + ItemInWho + "]";
                        // The first element containing "[key]" is used, and the value is the rest
                        // of that element after the key. For example, "[User] bob " gives "bob".
                        // If no element matches, indexInWho is -1 and split[-1] throws.
                        var indexInWho = Array.FindIndex(split, element => element.Contains(ItemInWho));
                        var index = split[indexInWho].IndexOf(ItemInWho,0);
                        var result = split[indexInWho].Substring(index+ ItemInWho.Length);
                        result = result.Trim();
                        nodeWho = result;
                    }
                    // The "hostname" pseudo-key is not looked up as "[hostname]"; the check below
                    // gives it the host token.
                    if (ItemInWho == "hostname")
                    {
                        nodeWho = HostName;
                    }
                    if (nodeWho.Contains("\""))
                    {
                        nodeWho = nodeWho.Replace("\"", "");
                    }

                }
                if (ItemInWhen != "N/A")
                {
                    // Here split[0] is the whole first Seperator item after "[Log ID]", not a
                    // single word.
                    if (ItemInWhen == "Timestamp")
                    {
                        nodeWhen = split[0];
                    }
                    // Unlike the other fields, "when" still uses the exact-token key+2 rule from
                    // the backup-cluster format, taken only when the key is a whole item.
                    if (split.Contains(ItemInWhen))
                    {
                        var indexInWhen = Array.IndexOf(split, ItemInWhen);
                        nodeWhen = split[indexInWhen + 2];
                    }
                    // A timestamp rebuilt from the header overrides both lookups above.
                    if (timestampmodified == true)
                        nodeWhen = modifiedTimestamp;
                    if (nodeWhen.Contains("\""))
                    {
                        nodeWhen = nodeWhen.Replace("\"", "");
                    }
                    // As in the audit-line parser, a "<" left in words[0] after a failed header is
                    // read again. This happens only when a when-key is configured.
                    if (timestampmodified == false)
                    {
                        if (words[0].Contains("<"))
                        {
                            if (words[0].Contains("\""))
                            {
                                words[0] = words[0].Replace("\"", "");
                            }
                            int priorityEnd = words[0].IndexOf('>', 0);
                            var priority = words[0].Substring(0, priorityEnd);
                            priority = priority.Remove(0, 1);
                            nodeSeverity = GetSeverity(int.Parse(priority));
                            words[0] = words[0].Substring(priorityEnd + 1);
                        }
                        else if (nodeSeverity == "")
                            nodeSeverity = "Medium";
                    }
                    timestampmodified = false;
                }
                if (ItemInWhat != "N/A")
                {
                    // If the key text is "CompleteSysLogMessage" and the message contains it, the
                    // key is bracketed. The bracketed form still contains that text, so the
                    // raw-message check at the end of this branch still applies.
                    if (ItemInWhat != "hostname" && message.Contains(ItemInWhat))
                    {
                    if (!ItemInWhat.Contains("["))
                        ItemInWhat = "[" + ItemInWhat + "]";
                    var indexInWhat = Array.FindIndex(split, element => element.Contains(ItemInWhat));
                    var index= split[indexInWhat].IndexOf(ItemInWhat,0);
                    var result = split[indexInWhat].Substring(index+ ItemInWhat.Length);
                        result = result.Trim();
                        nodeWhat = result;
                        if (nodeWhat.Contains("\""))
                        {
                            nodeWhat = nodeWhat.Replace("\"", "");
                        }
                    }
                    if (ItemInWhat == "hostname")
                    {
                        nodeWhat = HostName;
                    }
                    // The raw second argument replaces any lookup result. TrimEnd removes any run
                    // of trailing Environment.NewLine characters: carriage returns and line feeds
                    // on Windows, line feeds elsewhere.
                    if (ItemInWhat.Contains("CompleteSysLogMessage"))
                    {
                        nodeWhat = Message;
                        nodeWhat = nodeWhat.TrimEnd(Environment.NewLine.ToCharArray());
                    }
                }
                // Same bracketing and first-matching-item lookup as nodeWho. The bracketed key is
                // stored back in ItemInWhere.
                if (ItemInWhere != "N/A")
                {
                    if (ItemInWhere != "hostname" && message.Contains(ItemInWhere))
                    {
                    if (!ItemInWhere.Contains("["))
                        ItemInWhere = "[" + ItemInWhere + "]";
                    var indexInWhere = Array.FindIndex(split, element => element.Contains(ItemInWhere));
                    var index= split[indexInWhere].IndexOf(ItemInWhere,0);
                    var result = split[indexInWhere].Substring(index+ ItemInWhere.Length);
                         result = result.Trim();
                        nodeWhere = result;
                    }
                    if (ItemInWhere == "hostname")
                    {
                        nodeWhere = HostName;
                    }
                    if (nodeWhere.Contains("\""))
                    {
                        nodeWhere = nodeWhere.Replace("\"", "");
                    }
                }
                // Same bracketing and lookup as nodeWho. A key found in the message but in no item
                // throws here and leaves the fields after it empty.
                if (ItemInFrom != "N/A")
                {
                    if (ItemInFrom != "hostname" && message.Contains(ItemInFrom))
                    {
                    if (!ItemInFrom.Contains("["))
                        ItemInFrom = "[" + ItemInFrom + "]";
                    var indexInFrom = Array.FindIndex(split, element => element.Contains(ItemInFrom));
                    var index= split[indexInFrom].IndexOf(ItemInFrom,0);
                    var result = split[indexInFrom].Substring(index + ItemInFrom.Length);
                    result = result.Trim();
                        nodeFrom = result;
                    }
                    if (ItemInFrom == "hostname")
                    {
                        nodeFrom = HostName;
                    }
                    if (nodeFrom.Contains("\""))
                    {
                        nodeFrom = nodeFrom.Replace("\"", "");
                    }
                }
                // Same bracketing and lookup as nodeWho, with "hostname" excluded from bracketing
                // so it keeps returning the host token.
                if (ItemInOperation != "N/A")
                {
                    if (ItemInOperation != "hostname" && message.Contains(ItemInOperation))
                    {
                    if (!ItemInOperation.Contains("["))
                        ItemInOperation = "[" + ItemInOperation + "]";
                    var indexInOperation = Array.FindIndex(split, element => element.Contains(ItemInOperation));
                    var index= split[indexInOperation].IndexOf(ItemInOperation,0);
                     var result = split[indexInOperation].Substring(index+ ItemInOperation.Length);
                        result = result.Trim();
                        nodeOperation = result;
                    }
                    if (ItemInOperation == "hostname")
                    {
                        nodeOperation = HostName;
                    }
                    if (nodeOperation.Contains("\""))
                    {
                        nodeOperation = nodeOperation.Replace("\"", "");
                    }
                }
                // Same bracketing and lookup as nodeWho. The rewritten key persists in
                // ItemInObjectName across calls.
                if (ItemInObjectName != "N/A")
                {
                    if (ItemInObjectName != "hostname" && message.Contains(ItemInObjectName))
                    {
                    if (!ItemInObjectName.Contains("["))
                        ItemInObjectName = "[" + ItemInObjectName + "]";
                    var indexInObjectName = Array.FindIndex(split, element => element.Contains(ItemInObjectName));
                    var index= split[indexInObjectName].IndexOf(ItemInObjectName,0);
                     var result = split[indexInObjectName].Substring(index+ ItemInObjectName.Length);
                        result = result.Trim();
                        nodeObjectName = result;
                    }
                    if (ItemInObjectName == "hostname")
                    {
                        nodeObjectName = HostName;
                    }
                    if (nodeObjectName.Contains("\""))
                    {
                        nodeObjectName = nodeObjectName.Replace("\"", "");
                    }
                }
                if (ItemInObjectType != "N/A")
                {
                    if (ItemInObjectType != "hostname" && message.Contains(ItemInObjectType))
                    {
                    if (!ItemInObjectType.Contains("["))
                        ItemInObjectType = "[" + ItemInObjectType + "]";
                        // If several items contain the key, the first one wins. The value is
                        // everything after the key's first occurrence within that item, trimmed.
                        var indexInObjectType = Array.FindIndex(split, element => element.Contains(ItemInObjectType));
                        var index= split[indexInObjectType].IndexOf(ItemInObjectType,0);
                        var result = split[indexInObjectType].Substring(index+ ItemInObjectType.Length);
                        result = result.Trim();
                        nodeObjectType = result;
                    }
                    if (ItemInObjectType == "hostname")
                    {
                        nodeObjectType = HostName;
                    }
                    if (nodeObjectType.Contains("\""))
                    {
                        nodeObjectType = nodeObjectType.Replace("\"", "");
                    }
                }
            }
            catch (Exception e)
            {
            }
        }
        #endregion

    }
}
