/*
 * Turns one raw syslog line into nine string fields held by the partial class, nodeWho through
 * nodeSeverity, using ItemIn settings that name which key feeds each field. Both parsers follow
 * the same path: clear the fields, read severity, date and host from the syslog header, cut a
 * payload out of the message, then fill each field whose setting is not "N/A". A field is filled
 * either by looking its key up in the payload or by a fixed keyword such as hostname. One parser
 * reads a brace-delimited audit payload of key and value tokens; the other reads "[Key] value"
 * segments after a "[Log ID]" marker and rewrites most of its ItemIn settings into bracketed form
 * as it goes. Neither returns anything: exceptions are swallowed, and callers read the fields.
 */
using ConnectorInterfaces;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Clouds
{
    public partial class TCP : IConnector
    {
        /// <summary>
        /// Reads an audit line. The message parameter is parsed and has its quotes stripped, while
        /// Message is used only, untouched, for the CompleteSysLogMessage keyword of the What
        /// field. A field's setting names either a payload key or one of the keywords processname,
        /// Description, ClusterInfo and hostname. These keywords stand for the audit label found,
        /// the Description and ClusterInfo label values, and the header host.
        /// </summary>
        public void ParseJsonOutPutMessageForCohesityDevice(string message, string Message)
        {
            // Any exception that escapes the header try, such as a payload index past the last
            // token or a missing closing brace, lands in the empty catch at the end. Fields set
            // before it keep their values and the rest stay empty.
            try
            {
                // These are instance fields reused for every line, so clearing them first keeps a
                // disabled or unmatched field from carrying the previous line's value.
                nodeWho = nodeWhen = nodeWhat = nodeWhere = nodeFrom = nodeOperation = nodeObjectName = nodeObjectType = nodeSeverity = "";
                string json = "";
                string jsonDescription = "";
                string jsonClusterInfo = "";
                string processName = "";
                string hostName = "";
                bool isDateTimeAvailable = false;
                string dateTime = "";
                // For "<13>Oct  5 12:30:01 host ...", words are "<13>Oct", "5", "12:30:01" and
                // "host". RemoveEmptyEntries drops the empty token that the space-padded
                // single-digit day would otherwise leave.
                string[] words = message.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                // All steps that rely on the standard header layout sit in this try. Any failure,
                // such as a prefix with no '>' or a first token pair that is no date, leaves
                // isDateTimeAvailable false and takes hostName from the second token instead. A
                // line of one token makes that fallback throw as well, ending in the outer catch.
                try
                {

                    if (words[0].Contains("\""))
                    {
                        words[0] = words[0].Replace("\"", "");
                    }

                    // A syslog priority prefix such as "<13>Oct" gives priority "13" and
                    // GetSeverity(13). words[0] is then cut down to "Oct" so the date parse below
                    // sees a plain month.
                    if (words[0].Contains("<"))
                    {

                        int priorityEnd = words[0].IndexOf('>', 0);
                        string priority = words[0].Substring(0, priorityEnd);
                        priority = priority.Remove(0, 1);
                        nodeSeverity = GetSeverity(int.Parse(priority));
                        words[0] = words[0].Substring(priorityEnd + 1);
                    }
                    else
                    {
                        // A line without a priority prefix gets Medium here, before the date
                        // check, so the value survives even when the header try fails later.
                        nodeSeverity = "Medium";
                    }
                    // Only the month and day tokens form the date checked below, for example "Oct
                    // 5"; the time token is not part of the check.
                    string dt = words[0] + " " + words[1];
                    if (dt.Contains("\""))
                    {
                        dt = dt.Replace("\"", "");
                    }
                    // The parsed value is not kept. The parse only decides whether the first two
                    // tokens form a date, and a throw here skips the header date and host below.
                    DateTime d = DateTime.Parse(dt, CultureInfo.InvariantCulture);
                    if (words[0].Contains("\""))
                    {
                        words[0] = words[0].Replace("\"", "");
                    }
                    // Syslog month names are English, so the date check above and the month names
                    // here use the invariant culture, whatever the server's culture is. Title
                    // casing uses en-US: "OCT" becomes "Oct", which is index 9, so monthIndex is 10 and
                    // month is "10". A name that is not found gives index -1, so monthIndex is 0 and month
                    // is "00".
                    string[] monthNameArray = CultureInfo.InvariantCulture.DateTimeFormat.AbbreviatedMonthNames;
                    TextInfo ti = new CultureInfo("en-US", false).TextInfo;
                    string str = ti.ToTitleCase(words[0].ToLower());
                    int monthIndex = Array.IndexOf(monthNameArray, str) + 1;
                    string month = monthIndex.ToString("0#");
                    // The day token is copied as written, so "Oct 5 12:30:01" gives year + "-10-5
                    // 12:30:01", with no zero padding on the day.
                    dateTime = year + "-" + month + "-" + words[1] + " " + words[2];
                    isDateTimeAvailable = true;
                    // With only three tokens, this index throws after the date flag is already
                    // set. The header date is then still used, while the catch sets hostName to
                    // the day token.
                    hostName = words[3];
                }
                catch (Exception) { hostName = words[1]; }
                // Quotes are removed from the whole message before any label is searched, so
                // quoted and unquoted lines match the same labels.
                if (message.Contains("\""))
                {
                    message = message.Replace("\"", "");
                }
                // The payload runs from just after the opening brace to the next '}', so nested
                // braces are not followed. With no '}' after it, the negative length makes
                // Substring throw into the outer catch.
                if (message.Contains("filesystem_audit: {"))
                {
                    string subString = "filesystem_audit: {";
                    int valueStart = message.IndexOf(subString, 0) + subString.Length;
                    int valueEnd = message.IndexOf("}", valueStart + 1);
                    json = message.Substring(valueStart, valueEnd - valueStart);
                    if (json.Contains("\""))
                    {
                        json = json.Replace("\"", "");
                    }
                    json = json.Trim();
                    processName = "filesystem_audit";
                }
                // This label is tested after the filesystem one, so a line carrying both ends up
                // with the cluster payload and processName.
                if (message.Contains("cluster_audit: {"))
                {
                    string subString = "cluster_audit: {";
                    int valueStart = message.IndexOf(subString, 0) + subString.Length;
                    int valueEnd = message.IndexOf("}", valueStart + 1);
                    json = message.Substring(valueStart, valueEnd - valueStart);
                    processName = "cluster_audit";
                    if (json.Contains("\""))
                    {
                        json = json.Replace("\"", "");
                    }
                    json = json.Trim();
                }
                if (message.Contains("Description :"))
                {
                    string subString = "Description :";
                    int valueStart = message.IndexOf(subString, 0) + subString.Length;
                    // The description stops at the first comma after the label, or runs to the end
                    // of the message when it is the last field.
                    int valueEnd = message.IndexOf(",", valueStart + 1);
                    if (valueEnd == -1)
                    {
                        valueEnd = message.Length;
                    }
                    jsonDescription = message.Substring(valueStart, valueEnd - valueStart);
                    if (jsonDescription.Contains("\""))
                    {
                        jsonDescription = jsonDescription.Replace("\"", "");
                    }
                    jsonDescription = jsonDescription.Trim();
                }
                // ClusterInfo runs to the end of the message with every '}' removed, including one
                // that closes an audit payload the label sits in.
                if (message.Contains("ClusterInfo :"))
                {
                    string subString = "ClusterInfo :";
                    int valueStart = message.IndexOf(subString, 0) + subString.Length;
                    jsonClusterInfo = message.Substring(valueStart, message.Length - valueStart);
                    if (jsonClusterInfo.Contains("\""))
                    {
                        jsonClusterInfo = jsonClusterInfo.Replace("\"", "");
                    }
                    if (jsonClusterInfo.Contains("}"))
                    {
                        jsonClusterInfo = jsonClusterInfo.Replace("}", "");
                    }
                    jsonClusterInfo = jsonClusterInfo.Trim();
                }

                // Tokens are split on spaces and on the Seperator setting, and a lookup takes the
                // token two places after the key, skipping the one between. For tokens user, =,
                // alice, the key user yields alice. With no audit label, json is empty, no tokens
                // exist and every payload lookup misses.
                string[] payloadParts = json.Split(new string[] { " ", Seperator }, StringSplitOptions.RemoveEmptyEntries);

                // A setting of "N/A" switches the field off, leaving the empty string from the
                // reset.
                if (ItemInWho != "N/A")
                {
                    // The presence test is on the tokens, as IndexOf needs an exact token. If the
                    // key is too close to the end, the index runs past the array and the outer
                    // catch ends parsing.
                    if (payloadParts.Contains(ItemInWho))
                    {
                        int index = Array.IndexOf(payloadParts, ItemInWho);
                        nodeWho = payloadParts[index + 2];
                    }
                    // The keyword checks come after the payload lookup, so a keyword overrides a
                    // payload key of the same name.
                    if (ItemInWho == "processname")
                    {
                        nodeWho = processName;
                    }
                    if (ItemInWho == "Description")
                    {
                        nodeWho = jsonDescription;
                    }
                    if (ItemInWho == "ClusterInfo")
                    {
                        nodeWho = jsonClusterInfo;
                    }
                    if (ItemInWho == "hostname")
                    {
                        nodeWho = hostName;
                    }
                    if (nodeWho.Contains("\""))
                    {
                        nodeWho = nodeWho.Replace("\"", "");
                    }

                }
                if (ItemInWhen != "N/A")
                {
                    // Timestamp takes the first payload token; an empty payload makes this index
                    // throw into the outer catch.
                    if (ItemInWhen == "Timestamp")
                    {
                        nodeWhen = payloadParts[0];

                    }
                    if (payloadParts.Contains(ItemInWhen))
                    {
                        int index = Array.IndexOf(payloadParts, ItemInWhen);
                        nodeWhen = payloadParts[index + 2];
                    }
                    // A header date overrides both the Timestamp token and any payload value, so
                    // those matter only for lines whose header did not parse.
                    if (isDateTimeAvailable)
                    {
                        nodeWhen = dateTime;
                    }
                    if (nodeWhen.Contains("\""))
                    {
                        nodeWhen = nodeWhen.Replace("\"", "");
                    }
                    // With no usable header date, severity is derived again from the first token's
                    // priority prefix, or set to Medium when none was read above.
                    if (!isDateTimeAvailable)
                    {
                        // If the header pass had already cut the prefix from words[0] before the
                        // date failed, no '<' is left here. The severity read then is kept, since
                        // the else branch only fills an empty one.
                        if (words[0].Contains("<"))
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
                    isDateTimeAvailable = false;
                }
                if (ItemInWhat != "N/A")
                {
                    if (payloadParts.Contains(ItemInWhat))
                    {
                        int index = Array.IndexOf(payloadParts, ItemInWhat);
                        nodeWhat = payloadParts[index + 2];
                        if (nodeWhat.Contains("\""))
                        {
                            nodeWhat = nodeWhat.Replace("\"", "");
                        }
                    }
                    if (ItemInWhat == "processname")
                    {
                        nodeWhat = processName;
                    }
                    if (ItemInWhat == "Description")
                    {
                        nodeWhat = jsonDescription;
                    }
                    if (ItemInWhat == "ClusterInfo")
                    {
                        nodeWhat = jsonClusterInfo;
                    }
                    if (ItemInWhat == "hostname")
                    {
                        nodeWhat = hostName;
                    }
                    // This is matched with Contains, so any setting that includes the keyword
                    // takes the untouched Message parameter rather than the quote-stripped
                    // message. TrimEnd removes trailing newline characters in any order, such as
                    // "\r\n" on Windows.
                    if (ItemInWhat.Contains("CompleteSysLogMessage"))
                    {
                        nodeWhat = Message;
                        nodeWhat = nodeWhat.TrimEnd(Environment.NewLine.ToCharArray());
                    }
                }

                // Where, From, Operation, ObjectName and ObjectType repeat the Who block's steps,
                // each with its own setting and field.
                if (ItemInWhere != "N/A")
                {
                    if (payloadParts.Contains(ItemInWhere))
                    {
                        int index = Array.IndexOf(payloadParts, ItemInWhere);
                        nodeWhere = payloadParts[index + 2];
                    }
                    if (ItemInWhere == "processname")
                    {
                        nodeWhere = processName;
                    }
                    if (ItemInWhere == "Description")
                    {
                        nodeWhere = jsonDescription;
                    }
                    if (ItemInWhere == "ClusterInfo")
                    {
                        nodeWhere = jsonClusterInfo;
                    }
                    if (ItemInWhere == "hostname")
                    {
                        nodeWhere = hostName;
                    }
                    if (nodeWhere.Contains("\""))
                    {
                        nodeWhere = nodeWhere.Replace("\"", "");
                    }
                }

                if (ItemInFrom != "N/A")
                {
                    if (payloadParts.Contains(ItemInFrom))
                    {
                        int index = Array.IndexOf(payloadParts, ItemInFrom);
                        nodeFrom = payloadParts[index + 2];
                    }
                    if (ItemInFrom == "processname")
                    {
                        nodeFrom = processName;
                    }
                    if (ItemInFrom == "Description")
                    {
                        nodeFrom = jsonDescription;
                    }
                    if (ItemInFrom == "ClusterInfo")
                    {
                        nodeFrom = jsonClusterInfo;
                    }
                    if (ItemInFrom == "hostname")
                    {
                        nodeFrom = hostName;
                    }
                    if (nodeFrom.Contains("\""))
                    {
                        nodeFrom = nodeFrom.Replace("\"", "");
                    }
                }

                if (ItemInOperation != "N/A")
                {
                    if (payloadParts.Contains(ItemInOperation))
                    {
                        int index = Array.IndexOf(payloadParts, ItemInOperation);
                        nodeOperation = payloadParts[index + 2];
                    }
                    if (ItemInOperation == "processname")
                    {
                        nodeOperation = processName;
                    }
                    if (ItemInOperation == "Description")
                    {
                        nodeOperation = jsonDescription;
                    }
                    if (ItemInOperation == "ClusterInfo")
                    {
                        nodeOperation = jsonClusterInfo;
                    }
                    if (ItemInOperation == "hostname")
                    {
                        nodeOperation = hostName;
                    }
                    if (nodeOperation.Contains("\""))
                    {
                        nodeOperation = nodeOperation.Replace("\"", "");
                    }
                }
                if (ItemInObjectName != "N/A")
                {
                    if (payloadParts.Contains(ItemInObjectName))
                    {
                        int index = Array.IndexOf(payloadParts, ItemInObjectName);
                        nodeObjectName = payloadParts[index + 2];
                    }
                    if (ItemInObjectName == "processname")
                    {
                        nodeObjectName = processName;
                    }
                    if (ItemInObjectName == "Description")
                    {
                        nodeObjectName = jsonDescription;
                    }
                    if (ItemInObjectName == "ClusterInfo")
                    {
                        nodeObjectName = jsonClusterInfo;
                    }
                    if (ItemInObjectName == "hostname")
                    {
                        nodeObjectName = hostName;
                    }
                    if (nodeObjectName.Contains("\""))
                    {
                        nodeObjectName = nodeObjectName.Replace("\"", "");
                    }
                }
                if (ItemInObjectType != "N/A")
                {
                    if (payloadParts.Contains(ItemInObjectType))
                    {
                        int index = Array.IndexOf(payloadParts, ItemInObjectType);
                        nodeObjectType = payloadParts[index + 2];
                    }
                    if (ItemInObjectType == "processname")
                    {
                        nodeObjectType = processName;
                    }
                    if (ItemInObjectType == "Description")
                    {
                        nodeObjectType = jsonDescription;
                    }
                    if (ItemInObjectType == "ClusterInfo")
                    {
                        nodeObjectType = jsonClusterInfo;
                    }
                    if (ItemInObjectType == "hostname")
                    {
                        nodeObjectType = hostName;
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
        /// Maps one device-control syslog line into nodeWho..nodeSeverity. Values are read from "[Key]
        /// value" segments that follow the "[Log ID]" marker.
        /// </summary>
        public void ParseJsonOutPutMessageForEndpointProtectorDevice(string message, string Message)
        {
            // As in the audit parser, an exception outside the header try ends in the empty catch
            // at the end, leaving fields not yet filled empty.
            try
            {
                // Cleared first so values from the previous line never leak into this one.
                nodeWho = nodeWhen = nodeWhat = nodeWhere = nodeFrom = nodeOperation = nodeObjectName = nodeObjectType = nodeSeverity = "";
                string json = "";
                string hostName = "";
                bool isDateTimeAvailable = false;
                string dateTime = "";
                string[] words = message.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                try
                {

                    if (words[0].Contains("\""))
                    {
                        words[0] = words[0].Replace("\"", "");
                    }

                    if (words[0].Contains("<"))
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
                    string dt = words[0] + " " + words[1];
                    if (dt.Contains("\""))
                    {
                        dt = dt.Replace("\"", "");
                    }
                    // This parse is only a check. When the first two tokens are no
                    // invariant-culture date, the catch takes words[1] as host and no header date
                    // is used.
                    DateTime d = DateTime.Parse(dt, CultureInfo.InvariantCulture);
                    if (words[0].Contains("\""))
                    {
                        words[0] = words[0].Replace("\"", "");
                    }
                    string[] monthNameArray = CultureInfo.InvariantCulture.DateTimeFormat.AbbreviatedMonthNames;
                    TextInfo ti = new CultureInfo("en-US", false).TextInfo;
                    string str = ti.ToTitleCase(words[0].ToLower());
                    // Syslog month names are English, read in the invariant culture whatever the
                    // server's culture is; one not found gives "00". For example, "Oct" gives "10".
                    int monthIndex = Array.IndexOf(monthNameArray, str) + 1;
                    string month = monthIndex.ToString("0#");
                    // The day is copied as written: "Oct 5 09:14:02" gives year + "-10-5
                    // 09:14:02".
                    dateTime = year + "-" + month + "-" + words[1] + " " + words[2];
                    isDateTimeAvailable = true;
                    // hostName holds the fourth header token, which the hostname
                    // keyword returns below.
                    hostName = words[3];
                }
                catch (Exception) { hostName = words[1] ; }
                // Quotes are stripped before the key checks, so settings are compared with the
                // unquoted text.
                if (message.Contains("\""))
                {
                    message = message.Replace("\"", "");
                }
                // The payload is everything after the first "[Log ID]" marker. Without the marker,
                // json stays empty and no key lookup can succeed.
                if (message.Contains("[Log ID]"))
                {
                    string subString = "[Log ID]";
                    // valueStart lands just past the marker: "[Log ID]" is 8 characters, so for a
                    // message starting with it the payload starts at index 8.
                    int valueStart = message.IndexOf(subString, 0) + subString.Length;
                    json = message.Substring(valueStart, message.Length - valueStart);
                    if (json.Contains("\""))
                    {
                        json = json.Replace("\"", "");
                    }
                    json = json.Trim();
                }
                // Parts are split only on the Seperator setting, not on spaces, so each part keeps
                // a whole "[Key] value" segment with its inner spaces. For a part "[User] alice
                // smith" and setting User, the value is "alice smith".
                string[] payloadParts = json.Split(new string[] { Seperator }, StringSplitOptions.RemoveEmptyEntries);

                if (ItemInWho != "N/A")
                {
                    // Presence is tested on the whole message with a substring match, so a key
                    // found only outside the payload, or only without brackets, passes here.
                    // FindIndex then returns -1, and the indexing throws into the outer catch.
                    if (ItemInWho != "hostname" && message.Contains(ItemInWho))
                    {
                        // The key is wrapped in brackets in the setting itself, so the change
                        // persists for later lines. From then on, the presence test above looks
                        // for the bracketed form. The hostname keyword is no bracketed key and
                        // skips this lookup.
                        if (!ItemInWho.Contains("["))
                        {
                            ItemInWho = "[" + ItemInWho+ "]";
                        }
                        // The first part that contains the bracketed key is used; any text before
                        // the key in that part is dropped and the rest is trimmed.
                        int index = Array.FindIndex(payloadParts, 0, element => element.Contains(ItemInWho));
                        int subStringIndex = payloadParts[index].IndexOf(ItemInWho, 0);
                        // For the part "[User] alice", subStringIndex is 0 and the value starts at
                        // index 6, the length of "[User]".
                        string substring = payloadParts[index].Substring(subStringIndex + ItemInWho.Length);
                        substring = substring.Trim();
                        nodeWho = substring;
                    }
                    if (ItemInWho == "hostname")
                    {
                        nodeWho = hostName;
                    }
                    if (nodeWho.Contains("\""))
                    {
                        nodeWho = nodeWho.Replace("\"", "");
                    }

                }
                if (ItemInWhen != "N/A")
                {
                    if (ItemInWhen == "Timestamp")
                    {
                        // Timestamp takes the first part: the text right after "[Log ID]" up to
                        // the first separator.
                        nodeWhen = payloadParts[0];

                    }
                    // When keeps the exact-part lookup with the value two parts after the key, and
                    // its setting is never wrapped in brackets.
                    if (payloadParts.Contains(ItemInWhen))
                    {
                        int index = Array.IndexOf(payloadParts, ItemInWhen);
                        nodeWhen = payloadParts[index + 2];
                    }
                    // As in the audit parser, a header date overrides both values above.
                    if (isDateTimeAvailable)
                    {
                        nodeWhen = dateTime;
                    }
                    if (nodeWhen.Contains("\""))
                    {
                        nodeWhen = nodeWhen.Replace("\"", "");
                    }
                    // With no usable header date, severity is derived again from the first token,
                    // or set to Medium when none was read above.
                    if (!isDateTimeAvailable)
                    {
                        if (words[0].Contains("<"))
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
                    isDateTimeAvailable = false;
                }
                if (ItemInWhat != "N/A")
                {
                    if (ItemInWhat != "hostname" && message.Contains(ItemInWhat))
                    {
                        if (!ItemInWhat.Contains("["))
                        {
                            ItemInWhat = "[" + ItemInWhat + "]";
                        }
                        int index = Array.FindIndex(payloadParts, 0, element => element.Contains(ItemInWhat));
                        int subStringIndex = payloadParts[index].IndexOf(ItemInWhat, 0);

                        string substring = payloadParts[index].Substring(subStringIndex + ItemInWhat.Length);
                        substring = substring.Trim();
                        nodeWhat = substring;
                        if (nodeWhat.Contains("\""))
                        {
                            nodeWhat = nodeWhat.Replace("\"", "");
                        }
                    }
                    if (ItemInWhat == "hostname")
                    {
                        nodeWhat = hostName;
                    }
                    // Contains still matches after the setting has been wrapped as
                    // "[CompleteSysLogMessage]". The untouched Message parameter, minus trailing
                    // newline characters, replaces any value found above.
                    if (ItemInWhat.Contains("CompleteSysLogMessage"))
                    {
                        nodeWhat = Message;
                        nodeWhat = nodeWhat.TrimEnd(Environment.NewLine.ToCharArray());
                    }
                }

                // Where, From, Operation, ObjectName and ObjectType follow the Who block, each
                // wrapping its own setting in brackets on first use.
                if (ItemInWhere != "N/A")
                {
                    if (ItemInWhere != "hostname" && message.Contains(ItemInWhere))
                    {
                        if (!ItemInWhere.Contains("["))
                        {
                            ItemInWhere = "[" + ItemInWhere + "]";
                        }
                        int index = Array.FindIndex(payloadParts, 0, element => element.Contains(ItemInWhere));
                        int subStringIndex = payloadParts[index].IndexOf(ItemInWhere, 0);

                        string substring = payloadParts[index].Substring(subStringIndex + ItemInWhere.Length);
                        substring = substring.Trim();
                        nodeWhere = substring;
                    }
                    if (ItemInWhere == "hostname")
                    {
                        nodeWhere = hostName;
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
                        int index = Array.FindIndex(payloadParts, 0, element => element.Contains(ItemInFrom));
                        int subStringIndex = payloadParts[index].IndexOf(ItemInFrom, 0);
                        string substring = payloadParts[index].Substring(subStringIndex + ItemInFrom.Length);
                        substring = substring.Trim();
                        nodeFrom = substring;
                    }
                    if (ItemInFrom == "hostname")
                    {
                        nodeFrom = hostName;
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
                        int index = Array.FindIndex(payloadParts, 0, element => element.Contains(ItemInOperation));
                        int subStringIndex = payloadParts[index].IndexOf(ItemInOperation, 0);
                        string substring = payloadParts[index].Substring(subStringIndex + ItemInOperation.Length);
                        substring = substring.Trim();
                        nodeOperation = substring;
                    }
                    if (ItemInOperation == "hostname")
                    {
                        nodeOperation = hostName;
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
                        int index = Array.FindIndex(payloadParts, 0, element => element.Contains(ItemInObjectName));
                        int subStringIndex = payloadParts[index].IndexOf(ItemInObjectName, 0);
                        string substring = payloadParts[index].Substring(subStringIndex + ItemInObjectName.Length);
                        substring = substring.Trim();
                        nodeObjectName = substring;
                    }
                    if (ItemInObjectName == "hostname")
                    {
                        nodeObjectName = hostName;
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
                        int index = Array.FindIndex(payloadParts, 0, element => element.Contains(ItemInObjectType));
                        int subStringIndex = payloadParts[index].IndexOf(ItemInObjectType, 0);
                        string substring = payloadParts[index].Substring(subStringIndex + ItemInObjectType.Length);
                        substring = substring.Trim();
                        nodeObjectType = substring;
                    }
                    if (ItemInObjectType == "hostname")
                    {
                        nodeObjectType = hostName;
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
