/*
 * Turns one syslog line into the shared members nodeWho, nodeWhen, nodeWhat, nodeWhere, nodeFrom,
 * nodeOperation, nodeObjectName, nodeObjectType and nodeSeverity, with one method per device
 * family. Both methods read the header the same way: an optional <PRI> prefix handed to
 * GetSeverity, a month-day-time stamp joined to the year member, and a host token. Each then cuts
 * a payload out of the line and, for each node whose Item* key is not "N/A", copies the value
 * found for that key. Results live only in these members, so each call overwrites the last and
 * callers read them before the next call.
 */
using System;

namespace Clouds
{
    public partial class SecureTCP : ConnectorInterfaces.IConnector
    {
        /// <summary>
        /// Fills nodeWho to nodeObjectType for one syslog line from a Cohesity device, and nodeSeverity with its
        /// severity. The Item* fields choose which key feeds each node. Any exception ends parsing
        /// silently, so nodes set before the failure keep their values and the rest stay empty.
        /// </summary>
        public void ParseJsonOutPutMessageForCohesityDevice(string message, string Message)
        {
            try
            {
                // Clearing all nine nodes first means a message that fails early never carries
                // values left over from the previous call.
                nodeWho = "";
                nodeWhen = "";
                nodeWhat = "";
                nodeWhere = "";
                nodeFrom = "";
                nodeOperation = "";
                nodeObjectName = "";
                nodeObjectType = "";
                nodeSeverity = "";

                // The payload pieces start empty, so a key whose section is absent from the
                // message yields an empty node rather than stale text.
                string jsonobjects = "";
                string descobjects = "";
                string clusterobjects = "";
                string audittype = "";
                bool Isrfc5424 = false;
                string rfc5545time = "";
                // RemoveEmptyEntries collapses runs of spaces, so a padded day such as "Mar  5"
                // still yields "Mar" and "5" at indexes 0 and 1.
                string[] words = message.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                string hostname;

                try
                {
                    // A leading double quote is dropped so the '<' test and the month lookup see
                    // the bare token.
                    if (words[0].Contains("\""))
                    {
                        words[0] = words[0].Replace("\"", "");
                    }
                    if (words[0].Contains("<"))// RFC5424 Severity calculation
                    {
                        // For "<134>Mar", priorityEnd is 4, priority becomes "134" and words[0] becomes "Mar".
                        // Without a '>', priorityEnd is -1 and Substring throws, which selects the
                        // fallback hostname.
                        int priorityEnd = words[0].IndexOf('>', 0);
                        string priority = words[0].Substring(0, priorityEnd);
                        priority = priority.Remove(0, 1);
                        // A non-numeric priority makes int.Parse throw, and the fallback branch
                        // then runs with nodeSeverity still empty.
                        nodeSeverity = GetSeverity(int.Parse(priority));
                        words[0] = words[0].Substring(priorityEnd + 1);
                    }
                    else
                    {
                        nodeSeverity = "Medium";
                    }
                    
                    // Month and day are rejoined, e.g. "Mar 5", and quotes removed, so that
                    // DateTime.Parse below serves as the test for a month-day stamp; if it throws,
                    // time and host are not taken from these positions.
                    string rfc5545Check = words[0] + " " + words[1];
                    if (rfc5545Check.Contains("\""))
                    {
                        rfc5545Check = rfc5545Check.Replace("\"", "");
                    }
                    DateTime dateTime = DateTime.Parse(rfc5545Check, System.Globalization.CultureInfo.InvariantCulture);
                    if (words[0].Contains("\""))
                    {
                        words[0] = words[0].Replace("\"", "");
                    }
                    // Syslog month names are English, so the date check above and the month names
                    // here use the invariant culture, whatever the server's culture is.
                    string[] monthList = System.Globalization.CultureInfo.InvariantCulture.DateTimeFormat.AbbreviatedMonthNames;
                    System.Globalization.TextInfo ti = new System.Globalization.CultureInfo("en-US", false).TextInfo;
                    // ToLower then ToTitleCase turns "MAR" or "mar" into "Mar", the form used in
                    // the invariant month names.
                    string rfc5545Month = ti.ToTitleCase(words[0].ToLower());
                    // IndexOf is zero-based, so "Mar" at index 2 becomes 3; a name not in the list
                    // gives -1 + 1 = 0.
                    int rfc5545Monthint = Array.IndexOf(monthList, rfc5545Month) + 1;
                    // The "0#" format pads to two digits: 3 becomes "03", 12 stays "12".
                    string rfc5545Monthstr = rfc5545Monthint.ToString("0#");
                    // For words Mar, 5 and 10:11:12 this gives year + "-03-5 10:11:12"; the day is
                    // used as received, without padding.
                    rfc5545time = year + "-" + rfc5545Monthstr + "-" + words[1] + " " + words[2];
                    Isrfc5424 = true;
                    // The host is the fourth token, after month, day and time, and is reached only
                    // when the stamp parsed; Isrfc5424 set above later makes nodeWhen use
                    // rfc5545time.
                    hostname = words[3];
                }
                catch (Exception)
                {
                    // Reached when any header step throws, such as a missing '>' or an unparsable
                    // month-day pair, and the second token is taken as host. With fewer than two
                    // tokens this throws too, and the outer catch leaves every node empty except
                    // any severity already set.
                    hostname = words[1];
                }

                // Quotes are removed from the whole message before the payload markers are
                // searched, so quoted payloads still match and extracted values come out without
                // quotes.
                if (message.Contains("\""))
                {
                    message = message.Replace("\"", "");
                }

                // The payload is the text between this marker and the next "}", trimmed:
                // "filesystem_audit: { user : alice }" gives "user : alice", and audittype records
                // which marker matched.
                if (message.Contains("filesystem_audit: {"))
                {
                    string EndSelector = "filesystem_audit: {";
                    int pos = message.IndexOf(EndSelector, 0) + EndSelector.Length;
                    // The closing brace is searched from pos + 1; if none follows, IndexOf returns
                    // -1, the length passed to Substring is negative, and the exception ends
                    // parsing with every node empty except severity.
                    int secEndSelectorPos = message.IndexOf("}", pos + 1);
                    jsonobjects = message.Substring(pos, (secEndSelectorPos) - (pos));
                    if (jsonobjects.Contains("\""))
                    {
                        jsonobjects = jsonobjects.Replace("\"", "");
                    }
                    jsonobjects = jsonobjects.Trim();
                    audittype = "filesystem_audit";
                }

                // This block runs after the filesystem block, so when both markers appear the
                // cluster payload and audittype replace the filesystem ones.
                if (message.Contains("cluster_audit: {"))
                {
                    string EndSelector = "cluster_audit: {";
                    int pos = message.IndexOf(EndSelector, 0) + EndSelector.Length;
                    int secEndSelectorPos = message.IndexOf("}", pos + 1);
                    jsonobjects = message.Substring(pos, (secEndSelectorPos) - (pos));
                    audittype = "cluster_audit";
                    if (jsonobjects.Contains("\""))
                    {
                        jsonobjects = jsonobjects.Replace("\"", "");
                    }
                    jsonobjects = jsonobjects.Trim();
                }

                if (message.Contains("Description :"))
                {
                    string EndSelector = "Description :";
                    int pos = message.IndexOf(EndSelector, 0) + EndSelector.Length;
                    // The description runs up to the next comma, or to the end of the message when
                    // it is the last field.
                    int secEndSelectorPos = message.IndexOf("," , pos + 1);
                    if (secEndSelectorPos == -1)
                        secEndSelectorPos = message.Length;
                    // Example: for "Description : disk full, Node : 2" the text between the marker
                    // and the comma trims to "disk full".
                    descobjects = message.Substring(pos, (secEndSelectorPos) - (pos));
                    if (descobjects.Contains("\""))
                    {
                        descobjects = descobjects.Replace("\"", "");
                    }
                    descobjects = descobjects.Trim();
                }

                // ClusterInfo takes everything after its marker to the end of the message, with
                // every '}' removed and the result trimmed, so a payload-closing brace does not
                // end up in the value.
                if (message.Contains("ClusterInfo :"))
                {
                    string EndSelector = "ClusterInfo :";
                    int pos = message.IndexOf(EndSelector, 0) + EndSelector.Length;
                    clusterobjects = message.Substring(pos, (message.Length) - (pos));
                    if (clusterobjects.Contains("\""))
                    {
                        clusterobjects = clusterobjects.Replace("\"", "");
                    }
                    if (clusterobjects.Contains("}"))
                    {
                        clusterobjects = clusterobjects.Replace("}", "");
                    }
                    clusterobjects =  clusterobjects.Trim();

                }

                string delimiter = " ";
                // Each value is read as the token two places after its key, so the layout must be
                // key, then one separator token, then value. A key that is not a whole token, or
                // has no value after it, leaves its node empty.
                string[] substrings = jsonobjects.Split(new string[] { delimiter, Seperator }, StringSplitOptions.RemoveEmptyEntries);
                // Example with Seperator "," and payload "user : alice, action : write": the
                // tokens are user, :, alice, action, :, write, so an ItemInWho of "user" sits at
                // index 0 and nodeWho becomes "alice".
                if (ItemInWho != "N/A")
                {
                    // message.Contains only tests that the key text occurs somewhere in the
                    // message; the value is taken only when Array.IndexOf finds the key as a whole
                    // token of the payload.
                    if (message.Contains(ItemInWho))
                    {
                        int indexInWho = Array.IndexOf(substrings, ItemInWho);
                        if (indexInWho != -1 && indexInWho + 2 < substrings.Length)
                            nodeWho = substrings[indexInWho + 2];
                        
                    }
                    // The names processname, Description, ClusterInfo and hostname are tested
                    // after the token lookup, so they replace whatever it found: processname gives
                    // the matched audit type, the next two the extracted sections, hostname the
                    // header host.
                    if(ItemInWho =="processname")
                    {
                        nodeWho = audittype;
                    }
                    if (ItemInWho == "Description")
                    {
                        nodeWho = descobjects;
                    }

                    if (ItemInWho == "ClusterInfo")
                    {
                        nodeWho = clusterobjects;
                    }
                    if (ItemInWho == "hostname")
                    {
                        nodeWho = hostname;
                    }
                    // The header host comes from words, which were split before quotes were
                    // removed from message, so this strip can still change a value.
                    if (nodeWho.Contains("\""))
                    {
                        nodeWho = nodeWho.Replace("\"", "");
                    }
                }
                if (ItemInWhen != "N/A")
                {
                    // nodeWhen is resolved in rising priority: the first payload token for
                    // "Timestamp", then the token-lookup value, then the header time when the
                    // header parsed.
                    if (ItemInWhen == "Timestamp")
                    {
                        // With an empty payload substrings has no elements, so this index throws
                        // and parsing stops with only nodeWho and severity set.
                        nodeWhen = substrings[0];                        
                    }
                    if (message.Contains(ItemInWhen))
                    {
                        int indexInWhen = Array.IndexOf(substrings, ItemInWhen);
                        if (indexInWhen != -1 && indexInWhen + 2 < substrings.Length)
                            nodeWhen = substrings[indexInWhen + 2];                       
                    }
                    // Whenever the header parsed, this replaces any payload value, so the header
                    // time always wins.
                    if (Isrfc5424) // Set time to rfc5424
                    {
                        nodeWhen = rfc5545time;
                    }

                    if (nodeWhen.Contains("\""))
                    {
                        nodeWhen = nodeWhen.Replace("\"", "");
                    }
                    // This repeats the severity step for messages whose header did not parse, when
                    // the header step set none. It only applies when ItemInWhen is configured.
                    if (!Isrfc5424) // message send from rfc3164
                    {
                        if (words[0].Contains("<"))// RFC5424 Severity calculation
                        {
                            if (words[0].Contains("\""))
                            {
                                words[0] = words[0].Replace("\"", "");
                            }
                            int priorityEnd = words[0].IndexOf('>', 0);
                            string priority = words[0].Substring(0, priorityEnd);
                            priority = priority.Remove(0, 1);
                            nodeSeverity = GetSeverity(int.Parse(priority));
                            words[0] = words[0].Substring(priorityEnd + 1);
                        }
                        else if (nodeSeverity == "")
                        {
                            nodeSeverity = "Medium";
                        }
                    }
                    Isrfc5424 = false;

                }
                // nodeWhat follows the same key rules as nodeWho, with one more: a key containing
                // "CompleteSysLogMessage" returns the whole line.
                if (ItemInWhat != "N/A")
                {
                    if (message.Contains(ItemInWhat))
                    {
                        int indexInWhat = Array.IndexOf(substrings, ItemInWhat);
                        if (indexInWhat != -1 && indexInWhat + 2 < substrings.Length)
                            nodeWhat = substrings[indexInWhat + 2];
                        if (nodeWhat.Contains("\""))
                        {
                            nodeWhat = nodeWhat.Replace("\"", "");
                        }
                    }



                    if (ItemInWhat == "processname")
                    {
                        nodeWhat = audittype;
                    }
                    if (ItemInWhat == "Description")
                    {
                        nodeWhat = descobjects;
                    }
                    if (ItemInWhat == "ClusterInfo")
                    {
                        nodeWhat = clusterobjects;
                    }
                    if (ItemInWhat == "hostname")
                    {
                        nodeWhat = hostname;
                    }
                    // Contains rather than equality, so any key that includes this text selects
                    // the full line; it is tested last and overrides the other choices.
                    if (ItemInWhat.Contains("CompleteSysLogMessage"))
                    {
                        // Message, the second argument, is used rather than the quote-stripped
                        // local message, so its quotes are kept; TrimEnd removes any trailing
                        // characters of Environment.NewLine, both '\r' and '\n' where that is
                        // "\r\n".
                        nodeWhat = Message;                        
                        nodeWhat = nodeWhat.TrimEnd(Environment.NewLine.ToCharArray());                       
                    }  
                }

                // nodeWhere and the four nodes after it repeat the nodeWho steps with their own
                // Item* key, each ending with a quote strip.
                if (ItemInWhere != "N/A")
                {
                    if (message.Contains(ItemInWhere))
                    {
                        int indexInWhere = Array.IndexOf(substrings, ItemInWhere);
                        if (indexInWhere != -1 && indexInWhere + 2 < substrings.Length)
                            nodeWhere = substrings[indexInWhere + 2];                       
                    }
                    if (ItemInWhere == "processname")
                    {
                        nodeWhere = audittype;
                    }
                    if(ItemInWhere == "Description")
                    {
                        nodeWhere = descobjects;
                    }

                    if (ItemInWhere == "ClusterInfo")
                    {
                        nodeWhere = clusterobjects;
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
                if (ItemInFrom != "N/A")
                {
                    if (message.Contains(ItemInFrom))
                    {
                        int indexInFrom = Array.IndexOf(substrings, ItemInFrom);
                        if (indexInFrom != -1 && indexInFrom + 2 < substrings.Length)
                            nodeFrom = substrings[indexInFrom + 2];
                    }
                    if (ItemInFrom == "processname")
                    {
                        nodeFrom = audittype;
                    }
                    if (ItemInFrom == "Description")
                    {
                        nodeFrom = descobjects;
                    }

                    if (ItemInFrom == "ClusterInfo")
                    {
                        nodeFrom = clusterobjects;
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
                if (ItemInOperation != "N/A")
                {
                    if (message.Contains(ItemInOperation))
                    {
                        int indexInOperation = Array.IndexOf(substrings, ItemInOperation);
                        if (indexInOperation != -1 && indexInOperation + 2 < substrings.Length)
                            nodeOperation = substrings[indexInOperation + 2];
                    }
                    if (ItemInOperation == "processname")
                    {
                        nodeOperation = audittype;
                    }
                    if (ItemInOperation == "Description")
                    {
                        nodeOperation = descobjects;
                    }

                    if (ItemInOperation == "ClusterInfo")
                    {
                        nodeOperation = clusterobjects;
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
                if (ItemInObjectName != "N/A")
                {
                    if (message.Contains(ItemInObjectName))
                    {
                        int indexInObjectName = Array.IndexOf(substrings, ItemInObjectName);
                        if (indexInObjectName != -1 && indexInObjectName + 2 < substrings.Length)
                            nodeObjectName = substrings[indexInObjectName + 2];
                    }
                    if (ItemInObjectName == "processname")
                    {
                        nodeObjectName = audittype;
                    }
                    if (ItemInObjectName == "Description")
                    {
                        nodeObjectName = descobjects;
                    }

                    if (ItemInObjectName == "ClusterInfo")
                    {
                        nodeObjectName = clusterobjects;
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
                // nodeObjectType is filled last, so an exception in any earlier block leaves it
                // with the empty value from the reset.
                if (ItemInObjectType != "N/A")
                {
                    if (message.Contains(ItemInObjectType))
                    {
                        int indexInObjectType = Array.IndexOf(substrings, ItemInObjectType);
                        if (indexInObjectType != -1 && indexInObjectType + 2 < substrings.Length)
                            nodeObjectType = substrings[indexInObjectType + 2];
                    }
                    if (ItemInObjectType == "processname")
                    {
                        nodeObjectType = audittype;
                    }
                    if (ItemInObjectType == "Description")
                    {
                        nodeObjectType = descobjects;
                    }

                    if (ItemInObjectType == "ClusterInfo")
                    {
                        nodeObjectType = clusterobjects;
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
            catch (Exception)
            {
               
            }
        }

        /// <summary>
        /// Parses one syslog line into the same nodes as the method above, with the same header
        /// handling and the same silent catch. The payload is everything after "[Log ID]", split
        /// only on Seperator, and most keys are matched in bracketed form such as "[User]" inside
        /// those pieces, the value being the rest of the piece after the key.
        /// </summary>
        public void ParseJsonOutPutMessageForEndpointProtectorDevice(string message, string Message)
        {
            try
            {
                nodeWho = "";
                nodeWhen = "";
                nodeWhat = "";
                nodeWhere = "";
                nodeFrom = "";
                nodeOperation = "";
                nodeObjectName = "";
                nodeObjectType = "";
                nodeSeverity = "";

                // The payload stays empty when "[Log ID]" is absent; substrings is then empty, so
                // any bracketed lookup or Timestamp read throws and ends parsing.
                string jsonobjects="";
                bool Isrfc5424 = false;
                string rfc5545time="";
                string[] words = message.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                string hostname;

                // Header parsing matches the first method: severity from <PRI>, month and day
                // checked by DateTime.Parse, time and host from words 1 to 3, and the second word
                // as host when any step throws.
                try
                {
                    if (words[0].Contains("\""))
                    {
                        words[0] = words[0].Replace("\"", "");
                    }
                    if (words[0].Contains("<"))// RFC5424 Severity calculation
                    {
                        int priorityEnd = words[0].IndexOf('>', 0);
                        string priority = words[0].Substring(0, priorityEnd);
                        priority = priority.Remove(0, 1);
                        nodeSeverity = GetSeverity(int.Parse(priority));
                        words[0] = words[0].Substring(priorityEnd + 1);
                    }
                    else
                    {
                        nodeSeverity = "Medium";
                    }

                    string rfc5545Check = words[0] + " " + words[1];
                    if (rfc5545Check.Contains("\""))
                    {
                        rfc5545Check = rfc5545Check.Replace("\"", "");
                    }
                    DateTime dateTime = DateTime.Parse(rfc5545Check, System.Globalization.CultureInfo.InvariantCulture);
                    if (words[0].Contains("\""))
                    {
                        words[0] = words[0].Replace("\"", "");
                    }
                    string[] monthList = System.Globalization.CultureInfo.InvariantCulture.DateTimeFormat.AbbreviatedMonthNames;
                    System.Globalization.TextInfo ti = new System.Globalization.CultureInfo("en-US", false).TextInfo;
                    string rfc5545Month = ti.ToTitleCase(words[0].ToLower());
                    int rfc5545Monthint = Array.IndexOf(monthList, rfc5545Month) + 1;
                    string rfc5545Monthstr = rfc5545Monthint.ToString("0#");
                    rfc5545time = year + "-" + rfc5545Monthstr + "-" + words[1] + " " + words[2];
                    Isrfc5424 = true;
                    hostname = words[3];
                }
                catch (Exception)
                {
                    hostname = words[1];
                }



                // Quotes are removed before the payload is cut, so bracketed keys and their values
                // carry none.
                if (message.Contains("\""))
                {
                    message = message.Replace("\"", "");
                }
                if (message.Contains("[Log ID]"))
                {
                    string EndSelector = "[Log ID]";
                    int pos = message.IndexOf(EndSelector, 0) + EndSelector.Length;
                    // The payload is not closed by a brace: it runs from just after "[Log ID]" to
                    // the end of the message, trimmed.
                    jsonobjects = message.Substring(pos, (message.Length) - (pos));
                    if (jsonobjects.Contains("\""))
                    {
                        jsonobjects = jsonobjects.Replace("\"", "");
                    }
                    jsonobjects = jsonobjects.Trim();
                }

                // Splitting only on Seperator keeps spaces inside each piece, so one piece holds a
                // bracketed key and its whole value. Example with Seperator "|" and payload
                // "12|[User] alice|[Computer] pc1": the pieces are "12", "[User] alice" and
                // "[Computer] pc1".
                string[] substrings = jsonobjects.Split(new string[] {Seperator}, StringSplitOptions.RemoveEmptyEntries);
                if (ItemInWho != "N/A")
                {
                    // The Contains test uses the key as configured, and "hostname" is excluded so
                    // it is never wrapped in brackets and instead takes the header host below.
                    if (ItemInWho != "hostname" && message.Contains(ItemInWho))
                    {
                        if (!ItemInWho.Contains("["))
                        {
                            // This assigns ItemInWho itself, so after the first such call the
                            // stored key is "[User]" and later messages are tested with the
                            // bracketed form; a key already containing '[' is left as is.
                            ItemInWho = "[" + ItemInWho + "]";
                        }
                        // FindIndex returns the first piece containing the key anywhere in it;
                        // when none does it returns -1, the indexing on the next line throws, and
                        // this and every later node stay empty.
                        int indexInWho = Array.FindIndex(substrings, 0, element => element.Contains(ItemInWho));
                        int pos1 = substrings[indexInWho].IndexOf(ItemInWho, 0);
                        // The value is the rest of that piece after the key, trimmed: "[User]
                        // alice" gives "alice".
                        string temp = substrings[indexInWho].Substring(pos1 + ItemInWho.Length);
                        temp = temp.Trim();
                        nodeWho = temp;
                    }
                    // The bracketed lookup above is skipped for "hostname", which takes the header's
                    // host.
                    if (ItemInWho == "hostname")
                    {
                        nodeWho = hostname;
                    }
                    if (nodeWho.Contains("\""))
                    {
                        nodeWho = nodeWho.Replace("\"", "");
                    }
                }
                // nodeWhen does not use the bracketed lookup: the key must equal a whole piece and
                // the value is the piece two places later, and the header time replaces it when
                // the header parsed.
                if (ItemInWhen != "N/A")
                {
                    if (ItemInWhen == "Timestamp")
                    {
                        // The first piece is the text right after "[Log ID]" up to the first
                        // Seperator, "12" in the example above.
                        nodeWhen = substrings[0];
                    }
                    if (message.Contains(ItemInWhen))
                    {
                        int indexInWhen = Array.IndexOf(substrings, ItemInWhen);
                        if (indexInWhen != -1 && indexInWhen + 2 < substrings.Length)
                            nodeWhen = substrings[indexInWhen + 2];
                    }
                    if (Isrfc5424) // Set time to rfc5424
                    {
                        nodeWhen = rfc5545time;
                    }

                    if (nodeWhen.Contains("\""))
                    {
                        nodeWhen = nodeWhen.Replace("\"", "");
                    }
                    // Severity is recomputed only for headers that did not parse, when the header
                    // step set none, and only when ItemInWhen is configured.
                    if (!Isrfc5424) // message send from rfc3164
                    {
                        if (words[0].Contains("<"))// RFC5424 Severity calculation
                        {
                            if (words[0].Contains("\""))
                            {
                                words[0] = words[0].Replace("\"", "");
                            }
                            int priorityEnd = words[0].IndexOf('>', 0);
                            string priority = words[0].Substring(0, priorityEnd);
                            priority = priority.Remove(0, 1);
                            nodeSeverity = GetSeverity(int.Parse(priority));
                            words[0] = words[0].Substring(priorityEnd + 1);
                        }
                        else if (nodeSeverity == "")
                        {
                            nodeSeverity = "Medium";
                        }
                    }
                    Isrfc5424 = false;

                }
                // nodeWhat uses the bracketed lookup plus the full-line choice; the quote strip
                // here runs only on a lookup value.
                if (ItemInWhat != "N/A")
                {
                    if (ItemInWhat != "hostname" && message.Contains(ItemInWhat))
                    {
                        if (!ItemInWhat.Contains("["))
                        {
                            ItemInWhat = "[" + ItemInWhat + "]";
                        }
                        int indexInWhat = Array.FindIndex(substrings, 0, element => element.Contains(ItemInWhat));
                        int pos1 = substrings[indexInWhat].IndexOf(ItemInWhat, 0);
                        string temp = substrings[indexInWhat].Substring(pos1 + ItemInWhat.Length);
                        temp = temp.Trim();
                        nodeWhat = temp;
                        if (nodeWhat.Contains("\""))
                        {
                            nodeWhat = nodeWhat.Replace("\"", "");
                        }
                    }



                    if (ItemInWhat == "hostname")
                    {
                        nodeWhat = hostname;
                    }
                    // Tested after the lookup, so a key containing "CompleteSysLogMessage"
                    // replaces any found value with the second argument, trailing newline
                    // characters removed and quotes kept.
                    if (ItemInWhat.Contains("CompleteSysLogMessage"))
                    {
                        nodeWhat = Message;
                        nodeWhat = nodeWhat.TrimEnd(Environment.NewLine.ToCharArray());
                    }
                }

                // nodeWhere and the four nodes after it repeat the nodeWho steps, each rewriting
                // its own Item* key to bracketed form on first use.
                if (ItemInWhere != "N/A")
                {
                    if (ItemInWhere != "hostname" && message.Contains(ItemInWhere))
                    {
                        if (!ItemInWhere.Contains("["))
                        {
                            ItemInWhere = "[" + ItemInWhere + "]";
                        }
                        int indexInWhere = Array.FindIndex(substrings, 0, element => element.Contains(ItemInWhere));
                        int pos1 = substrings[indexInWhere].IndexOf(ItemInWhere, 0);
                        string temp = substrings[indexInWhere].Substring(pos1 + ItemInWhere.Length);
                        temp = temp.Trim();
                        nodeWhere = temp;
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
                if (ItemInFrom != "N/A")
                {
                    if (ItemInFrom != "hostname" && message.Contains(ItemInFrom))
                    {
                        if (!ItemInFrom.Contains("["))
                        {
                            ItemInFrom = "[" + ItemInFrom + "]";
                        }
                        int indexInFrom = Array.FindIndex(substrings, 0, element => element.Contains(ItemInFrom));
                        int pos1 = substrings[indexInFrom].IndexOf(ItemInFrom, 0);
                        string temp = substrings[indexInFrom].Substring(pos1 + ItemInFrom.Length);
                        temp = temp.Trim();
                        nodeFrom = temp;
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
                if (ItemInOperation != "N/A")
                {
                    if (ItemInOperation != "hostname" && message.Contains(ItemInOperation))
                    {
                        if (!ItemInOperation.Contains("["))
                        {
                            ItemInOperation = "[" + ItemInOperation + "]";
                        }
                        int indexInOperation = Array.FindIndex(substrings, 0, element => element.Contains(ItemInOperation));
                        int pos1 = substrings[indexInOperation].IndexOf(ItemInOperation, 0);
                        string temp = substrings[indexInOperation].Substring(pos1 + ItemInOperation.Length);
                        temp = temp.Trim();
                        nodeOperation = temp;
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
                if (ItemInObjectName != "N/A")
                {
                    if (ItemInObjectName != "hostname" && message.Contains(ItemInObjectName))
                    {
                        if (!ItemInObjectName.Contains("["))
                        {
                            ItemInObjectName = "[" + ItemInObjectName + "]";
                        }
                        int indexInObjectName = Array.FindIndex(substrings, 0, element => element.Contains(ItemInObjectName));
                        int pos1 = substrings[indexInObjectName].IndexOf(ItemInObjectName, 0);
                        string temp = substrings[indexInObjectName].Substring(pos1 + ItemInObjectName.Length);
                        temp = temp.Trim();
                        nodeObjectName = temp;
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
                if (ItemInObjectType != "N/A")
                {
                    if (ItemInObjectType != "hostname" && message.Contains(ItemInObjectType))
                    {
                        if (!ItemInObjectType.Contains("["))
                        {
                            ItemInObjectType = "[" + ItemInObjectType + "]";
                        }
                        // As with the other nodes, a key found in the message but in no payload
                        // piece makes FindIndex return -1, and the exception leaves nodeObjectType
                        // empty.
                        int indexInObjectType = Array.FindIndex(substrings, 0, element => element.Contains(ItemInObjectType));
                        int pos1 = substrings[indexInObjectType].IndexOf(ItemInObjectType, 0);
                        string temp = substrings[indexInObjectType].Substring(pos1 + ItemInObjectType.Length);
                        temp = temp.Trim();
                        nodeObjectType = temp;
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
            catch (Exception)
            {

            }
        }

    }
}
