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
                // Every field is reset first, so nothing carries over from the previous line when
                // a step below returns early or throws.
                nodeWho = nodeWhen = nodeWhat = nodeWhere = nodeFrom = nodeOperation = nodeObjectName = nodeObjectType = nodeSeverity = "";
                string msgpair = "";
                string usrpair = "";
                string log_type_pair = "";

                if (message.Contains("msg="))
                {
                    string msg1 = "msg=";
                    // The value starts right after "msg=" and runs to the next double quote,
                    // searched from one character further on. The opening quote is included and
                    // then stripped below. For msg="Login ok" the slice is "Login ok with its
                    // leading quote, which becomes Login ok. With no later quote, IndexOf gives
                    // -1, Substring throws, and the method ends.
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
                    int lastIndex = message.IndexOf("\"", Index1 + 1);
                    log_type_pair = message.Substring(Index1, (lastIndex - Index1));

                    if (log_type_pair.Contains("\""))
                    {
                        log_type_pair = log_type_pair.Replace("\"", "");
                    }
                }
                var SeperatorOn = " ";
                // The line is split on spaces and on the configured Seperator. A quoted value with
                // spaces is therefore spread over several tokens, which is why msg, user and
                // log_type are read from the raw message above rather than from these tokens.
                var totalLogMsg = message.Split(new string[] { SeperatorOn, Seperator }, StringSplitOptions.RemoveEmptyEntries);

                if (ItemInWho != "N/A")
                {
                    if (message.Contains(ItemInWho))
                    {
                        // Array.IndexOf matches whole tokens only. The key text can be present in
                        // the message while no token equals it, for example "msg" inside
                        // "msg=...". IndexOf then returns -1 and index 0 is read. The overrides on
                        // the next lines replace that value for msg, user and log_type. A key that
                        // is the last token makes VarWho + 1 out of range, which throws.
                        int VarWho = Array.IndexOf(totalLogMsg, ItemInWho);
                        nodeWho = totalLogMsg[VarWho + 1];
                        if (ItemInWho == "msg") { nodeWho = msgpair; }
                        if (ItemInWho == "user") { nodeWho = usrpair; }
                        if (ItemInWho == "log_type") { nodeWho = log_type_pair; }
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
                        // Takes the date from token 3 and the time from token 5, so this depends
                        // on a fixed token layout after splitting. A line with fewer than six
                        // tokens throws here.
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
                        // ind is 4, the slice is "<134", and removing the first character leaves
                        // "134", which goes to GetSeverity. A missing '>' or a non-numeric
                        // priority throws.
                        int ind = totalLogMsg[0].IndexOf('>', 0);
                        string a = totalLogMsg[0].Substring(0, ind);
                        a = a.Remove(0, 1);
                        nodeSeverity = GetSeverity(int.Parse(a));
                        // The priority is cut from token 0 so that later whole-token lookups see
                        // the bare token. The date was already built from tokens 3 and 5, which
                        // this does not change.
                        totalLogMsg[0] = totalLogMsg[0].Substring(ind + 1);
                    }
                    else
                    {
                        // Lines without a "<" prefix get a fixed "Medium" severity.
                        nodeSeverity = "Medium";
                    }
                }

                if (ItemInWhat != "N/A")
                {
                    if (message.Contains(ItemInWhat))
                    {
                        int VarWho = Array.IndexOf(totalLogMsg, ItemInWhat);
                        nodeWhat = totalLogMsg[VarWho + 1];
                        if (ItemInWhat == "msg") { nodeWhat = msgpair; }
                        if (ItemInWhat == "user") { nodeWhat = usrpair; }
                        if (ItemInWhat == "log_type") { nodeWhat = log_type_pair; }
                        if (nodeWhat.Contains("\""))
                        {
                            nodeWhat = nodeWhat.Replace("\"", "");
                        }
                    }
                    // CompleteSysLogMessage replaces any value found above with the whole second
                    // argument. Trailing CR and LF characters are trimmed off, but the rest of the
                    // text is kept as it is.
                    if (ItemInWhat.Contains("CompleteSysLogMessage"))
                    {
                        nodeWhat = Message;
                        nodeWhat = nodeWhat.ToString().TrimEnd(Environment.NewLine.ToCharArray());
                    }
                }

                if (ItemInWhere != "N/A")
                {
                    if (message.Contains(ItemInWhere))
                    {
                        int VarWho = Array.IndexOf(totalLogMsg, ItemInWhere);
                        nodeWhere = totalLogMsg[VarWho + 1];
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
                        int VarWho = Array.IndexOf(totalLogMsg, ItemInFrom);
                        nodeFrom = totalLogMsg[VarWho + 1];
                        if (ItemInFrom == "msg") { nodeFrom = msgpair; }
                        if (ItemInFrom == "user") { nodeFrom = usrpair; }
                        if (ItemInFrom == "log_type") { nodeFrom = log_type_pair; }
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
                        int VarWho = Array.IndexOf(totalLogMsg, ItemInOperation);
                        nodeOperation = totalLogMsg[VarWho + 1];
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
                        int VarWho = Array.IndexOf(totalLogMsg, ItemInObjectName);
                        nodeObjectName = totalLogMsg[VarWho + 1];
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
                        int VarWho = Array.IndexOf(totalLogMsg, ItemInObjectType);
                        nodeObjectType = totalLogMsg[VarWho + 1];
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
        /// Does the same as the Sophos parser for Sonicwall lines. Here the keys with quoted values
        /// are msg and note, and the date position is found by trying two layouts.
        /// </summary>
        public void ParseJsonOutPutMessageForSonicwallDevice(string message, string Message)
        {
            try
            {
                nodeWho = nodeWhen = nodeWhat = nodeWhere = nodeFrom = nodeOperation = nodeObjectName = nodeObjectType = nodeSeverity = "";
                string msgpair = "";
                string notepair = "";

                if (message.Contains("msg="))
                {
                    string msg1 = "msg=";
                    int Index1 = message.IndexOf(msg1, 0) + msg1.Length;
                    int lastIndex = message.IndexOf("\"", Index1 + 1);
                    // The value spans from after "msg=" to the next double quote, searched from
                    // one character past the start. A value with no closing quote throws and ends
                    // the method.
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
                    notepair = message.Substring(Index1, (lastIndex - Index1));

                    if (notepair.Contains("\""))
                    {
                        notepair = notepair.Replace("\"", "");
                    }
                }

                var SeperatorOn = " ";
                // The split order differs from the Sophos parser, but with RemoveEmptyEntries both
                // separators are applied, and the tokens are the same.
                var totalLogMsg = message.Split(new string[] {Seperator, SeperatorOn}, StringSplitOptions.RemoveEmptyEntries);

                if (ItemInWho != "N/A")
                {
                    if (message.Contains(ItemInWho))
                    {
                        int VarWho = Array.IndexOf(totalLogMsg, ItemInWho);
                        nodeWho = totalLogMsg[VarWho + 1];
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
                        // The date may sit at tokens 5 and 6 or at tokens 6 and 7. Each pair is
                        // parsed with the current culture.
                        string s1 = totalLogMsg[5] + " " + totalLogMsg[6];
                        string s2 = totalLogMsg[6] + " " + totalLogMsg[7];
                        if (s1.Contains("\"")) { s1 = s1.Replace("\"", ""); }
                        if (s2.Contains("\"")) { s2 = s2.Replace("\"", ""); }
                        DateTime dt;
                        if (DateTime.TryParse(s1, out dt))
                        {
                            nodeWhen = totalLogMsg[5] + " " + totalLogMsg[6];
                        }
                        // This check runs after the first one. When both pairs parse as dates, the
                        // 6 and 7 pair wins. When neither parses, nodeWhen stays empty. A line with
                        // fewer than eight tokens throws at the lines above, before any date is
                        // set.
                        if (DateTime.TryParse(s2, out dt))
                        {
                            nodeWhen = totalLogMsg[6] + " " + totalLogMsg[7];
                        }
                    }
                    if (nodeWhen.Contains("\""))
                    {
                        nodeWhen = nodeWhen.Replace("\"", "");
                    }
                    if (totalLogMsg[0].Contains("<"))
                    {
                        int ind = totalLogMsg[0].IndexOf('>', 0);
                        string a = totalLogMsg[0].Substring(0, ind);
                        a = a.Remove(0, 1);
                        // Same priority extraction as in the Sophos parser. "<30>id=..." gives
                        // "30" to GetSeverity.
                        nodeSeverity = GetSeverity(int.Parse(a));
                        totalLogMsg[0] = totalLogMsg[0].Substring(ind + 1);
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
                        int VarWho = Array.IndexOf(totalLogMsg, ItemInWhat);
                        nodeWhat = totalLogMsg[VarWho + 1];
                        if (ItemInWhat == "msg") { nodeWhat = msgpair; }
                        if (ItemInWhat == "note") { nodeWhat = notepair; }
                        if (nodeWhat.Contains("\""))
                        {
                            nodeWhat = nodeWhat.Replace("\"", "");
                        }
                    }
                    if (ItemInWhat.Contains("CompleteSysLogMessage"))
                    {
                        nodeWhat = Message;
                        nodeWhat = nodeWhat.ToString().TrimEnd(Environment.NewLine.ToCharArray());
                    }
                }

                if (ItemInWhere != "N/A")
                {
                    if (message.Contains(ItemInWhere))
                    {
                        int VarWho = Array.IndexOf(totalLogMsg, ItemInWhere);
                        nodeWhere = totalLogMsg[VarWho + 1];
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
                        int VarWho = Array.IndexOf(totalLogMsg, ItemInFrom);
                        nodeFrom = totalLogMsg[VarWho + 1];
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
                        int VarWho = Array.IndexOf(totalLogMsg, ItemInOperation);
                        nodeOperation = totalLogMsg[VarWho + 1];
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
                        int VarWho = Array.IndexOf(totalLogMsg, ItemInObjectName);
                        nodeObjectName = totalLogMsg[VarWho + 1];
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
                    if (message.Contains(ItemInObjectType))
                    {
                        int VarWho = Array.IndexOf(totalLogMsg, ItemInObjectType);
                        nodeObjectType = totalLogMsg[VarWho + 1];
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
        /// Fills the fields from a QNAP Turbo NAS line. Labelled values such as "Users:" are taken
        /// from the raw text up to the next comma. The configured key names come without the colon,
        /// for example "Users", and select these values.
        /// </summary>
        public void ParseJsonOutPutMessageForQNAPTurboNASDevice(string message, string Message)
        {
            try
            {
                nodeWho = nodeWhen = nodeWhat = nodeWhere = nodeFrom = nodeOperation = nodeObjectName = nodeObjectType = nodeSeverity = "";
                string space = " ";
                bool peakdate = false;
                string p = "", s = "", ac = "", ct = "", ar = "", ap = "", app = "", cat = "", cont = "", newDate="", hostname = "";
                
                var totalLogmessage = message.Split(new string[] { space }, StringSplitOptions.RemoveEmptyEntries);

                // The inner try decides between two layouts. If the leading tokens read as a date,
                // newDate is built and the host is token 3. If anything fails, the host is taken
                // from token 1 and the priority is handled again later in the When block.
                try
                {
                    if (totalLogmessage[0].Contains("\"")) { totalLogmessage[0] = totalLogmessage[0].Replace("\"", ""); }

                    if (totalLogmessage[0].Contains("<"))
                    {
                        int ind = totalLogmessage[0].IndexOf('>', 0);
                        string a = totalLogmessage[0].Substring(0, ind);
                        a = a.Remove(0, 1);
                        // Sets the severity from a leading priority before the date parse. For
                        // "<14>Jul", GetSeverity gets 14 and token 0 becomes "Jul".
                        nodeSeverity = GetSeverity(int.Parse(a));
                        totalLogmessage[0] = totalLogmessage[0].Substring(ind + 1);
                    }
                    else
                    {
                        nodeSeverity = "Medium";
                    }

                    string s1 = totalLogmessage[0] + " " + totalLogmessage[1];
                    if (s1.Contains("\"")) { s1 = s1.Replace("\"", ""); }
                    // This parse only tests whether tokens 0 and 1 form a date. Its result is not
                    // used. On failure, control goes to the catch below.
                    DateTime dTime = DateTime.Parse(s1, System.Globalization.CultureInfo.InvariantCulture);
                    if (totalLogmessage[0].Contains("\"")) { totalLogmessage[0] = totalLogmessage[0].Replace("\"", ""); }
                    // Syslog month names are English, so the date check above and the month
                    // abbreviations here use the invariant culture, whatever the server's culture
                    // is. The token is title-cased with en-US rules: "JUL" becomes "Jul".
                    string[] monthNames = System.Globalization.CultureInfo.InvariantCulture.DateTimeFormat.AbbreviatedMonthNames;
                    System.Globalization.TextInfo textInfo = new System.Globalization.CultureInfo("en-US", false).TextInfo;
                    string TitleCaseStr = textInfo.ToTitleCase(totalLogmessage[0].ToLower());
                    // No match gives IndexOf -1, so monthIndex is 0. The pattern "0#" always pads
                    // to two digits: 7 becomes "07" and no match becomes "00".
                    int monthIndex = Array.IndexOf(monthNames, TitleCaseStr) + 1;
                    string monthName = monthIndex.ToString("0#");
                    // Produces year-MM-day time from the field year. For "Jul 5 10:00:00" with
                    // year 2024, the result is 2024-07-5 10:00:00. The day is not padded.
                    newDate = year + "-" + monthName + "-" + totalLogmessage[1] + " " + totalLogmessage[2];
                    peakdate = true;
                    hostname = totalLogmessage[3];
                }
                catch (Exception)
                {
                    // Used when the date parse fails. This assumes the host follows the first
                    // token.
                    hostname = totalLogmessage[1];
                }
             
                if (message.Contains("Users:"))
                {
                    string item = "Users:";
                    int Index1 = message.IndexOf(item, 0) + item.Length;
                    // Each labelled value ends at the first comma after the label, searched from
                    // one character past the value start. The value is trimmed. If no comma
                    // follows, Substring throws and the whole method ends.
                    int lastIndex = message.IndexOf(",", Index1 + 1);
                    p = message.Substring(Index1, (lastIndex - Index1));

                    if (p.Contains("\""))
                    {
                        p = p.Replace("\"", "");
                    }
                    p = p.Trim();
                }

                if (message.Contains("Source IP:"))
                {
                    string item = "Source IP:";
                    int Index1 = message.IndexOf(item, 0) + item.Length;
                    int lastIndex = message.IndexOf(",", Index1 + 1);
                    s = message.Substring(Index1, (lastIndex - Index1));

                    if (s.Contains("\""))
                    {
                        s = s.Replace("\"", "");
                    }
                    s = s.Trim();
                }

                if (message.Contains("Computer name:"))
                {
                    string item = "Computer name:";
                    int Index1 = message.IndexOf(item, 0) + item.Length;
                    int lastIndex = message.IndexOf(",", Index1 + 1);
                    ac = message.Substring(Index1, (lastIndex - Index1));

                    if (ac.Contains("\""))
                    {
                        ac = ac.Replace("\"", "");
                    }
                    ac = ac.Trim();
                }

                if (message.Contains("Connection type:"))
                {
                    string item = "Connection type:";
                    int Index1 = message.IndexOf(item, 0) + item.Length;
                    int lastIndex = message.IndexOf(",", Index1 + 1);
                    ct = message.Substring(Index1, (lastIndex - Index1));

                    if (ct.Contains("\""))
                    {
                        ct = ct.Replace("\"", "");
                    }
                    ct = ct.Trim();
                }

                if (message.Contains("Accessed resources:"))
                {
                    string item = "Accessed resources:";
                    int Index1 = message.IndexOf(item, 0) + item.Length;
                    int lastIndex = message.IndexOf(",", Index1 + 1);
                    ar = message.Substring(Index1, (lastIndex - Index1));

                    if (ar.Contains("\""))
                    {
                        ar = ar.Replace("\"", "");
                    }
                    ar = ar.Trim();
                }

                if (message.Contains("Action:"))
                {
                    string item = "Action:";
                    int Index1 = message.IndexOf(item, 0) + item.Length;
                    // Action and Content have no comma end. Each runs to the end of the message,
                    // so anything after it, including other labels, becomes part of the value.
                    ap = message.Substring(Index1, (message.Length - Index1));

                    if (ap.Contains("\""))
                    {
                        ap = ap.Replace("\"", "");
                    }
                    ap = ap.Trim();
                }

                if (message.Contains("Application:"))
                {
                    string item = "Application:";
                    int Index1 = message.IndexOf(item, 0) + item.Length;
                    int lastIndex = message.IndexOf(",", Index1 + 1);
                    app = message.Substring(Index1, (lastIndex - Index1));

                    if (app.Contains("\""))
                    {
                        app = app.Replace("\"", "");
                    }
                    app = app.Trim();
                }

                if (message.Contains("Category:"))
                {
                    string item = "Category:";
                    int Index1 = message.IndexOf(item, 0) + item.Length;
                    int lastIndex = message.IndexOf(",", Index1 + 1);
                    cat = message.Substring(Index1, (lastIndex - Index1));

                    if (cat.Contains("\""))
                    {
                        cat = cat.Replace("\"", "");
                    }
                    cat = cat.Trim();
                }

                if (message.Contains("Content:"))
                {
                    string item = "Content:";
                    int Index1 = message.IndexOf(item, 0) + item.Length;
                    cont = message.Substring(Index1, (message.Length - Index1));

                    if (cont.Contains("\""))
                    {
                        cont = cont.Replace("\"", "");
                    }
                    cont = cont.Trim();
                }

                var Separator = " ";
                // This token list comes from the unchanged message. Its token 0 still carries any
                // priority prefix, even though totalLogmessage was stripped above.
                var totalLogMsg = message.Split(new string[] { Separator }, StringSplitOptions.RemoveEmptyEntries);
                if (ItemInWho != "N/A")
                {
                    if (message.Contains(ItemInWho))
                    {
                        // A configured key that does not match a whole token makes IndexOf return
                        // -1, and token 0 is read. The label overrides below then replace the
                        // value for known names.
                        int firstInWho = Array.IndexOf(totalLogMsg, ItemInWho);
                        nodeWho = totalLogMsg[firstInWho + 1];
                    }
                    if (ItemInWho == "Users") { nodeWho = p; }
                    if (ItemInWho == "Source IP") { nodeWho = s; }
                    if (ItemInWho == "Computer name") { nodeWho = ac; }
                    if (ItemInWho == "Connection type") { nodeWho = ct; }
                    if (ItemInWho == "Accessed resources") { nodeWho = ar; }
                    if (ItemInWho == "Action") { nodeWho = ap; }
                    if (ItemInWho == "Application") { nodeWho = app; }
                    if (ItemInWho == "Category") { nodeWho = cat; }
                    if (ItemInWho == "Content") { nodeWho = cont; }
                    // "hostname" is not a label in the text. It selects the host token chosen by
                    // the date test above.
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
                        // Token 0 is only a fallback date, used when the date test above failed.
                        nodeWhen = totalLogMsg[0];
                    }
                    
                    
                    // When the date test passed, the rebuilt date always replaces the token-0
                    // value, and severity was already set in the inner try.
                    if (peakdate) { nodeWhen = newDate; }
                    if (nodeWhen.Contains("\""))
                    {
                        nodeWhen = nodeWhen.Replace("\"", "");
                    }

                    if(peakdate == false)
                    {
                        if (totalLogMsg[0].Contains("<"))
                        {
                            int ind = totalLogMsg[0].IndexOf('>', 0);
                            string a = totalLogMsg[0].Substring(0, ind);
                            a = a.Remove(0, 1);
                            nodeSeverity = GetSeverity(int.Parse(a));
                            // Without a date layout, the priority prefix is cut from nodeWhen as
                            // well when nodeWhen holds that token (datetime), using the '>' position
                            // found in the quote-free token. For "<14>test", nodeWhen becomes "test".
                            if (ItemInWhen == "datetime") { nodeWhen = nodeWhen.Remove(0, ind + 1); }
                            totalLogMsg[0] = totalLogMsg[0].Substring(ind + 1);
                        }
                        else
                        {
                            nodeSeverity = "Medium";
                        }
                    }
                    // Clears the flag after use. It is local to this call, so the reset has no
                    // effect beyond this point.
                    peakdate = false;
                }

                if (ItemInWhat != "N/A")
                {
                    if (message.Contains(ItemInWhat))
                    {
                        int firstInWhat = Array.IndexOf(totalLogMsg, ItemInWhat);
                        nodeWhat = totalLogMsg[firstInWhat + 1];
                    }
                    if (ItemInWhat == "Users") { nodeWhat = p; }
                    if (ItemInWhat == "Source IP") { nodeWhat = s; }
                    if (ItemInWhat == "Computer name") { nodeWhat = ac; }
                    if (ItemInWhat == "Connection type") { nodeWhat = ct; }
                    if (ItemInWhat == "Accessed resources") { nodeWhat = ar; }
                    if (ItemInWhat == "Action") { nodeWhat = ap; }
                    if (ItemInWhat == "Application") { nodeWhat = app; }
                    if (ItemInWhat == "Category") { nodeWhat = cat; }
                    if (ItemInWhat == "Content") { nodeWhat = cont; }
                    if (ItemInWhat == "hostname") { nodeWhat = hostname; }
                    if (nodeWhat.Contains("\""))
                    {
                        nodeWhat = nodeWhat.Replace("\"", "");
                    }

                    // Checked last so that the full message always wins over a label value. Only
                    // trailing newline characters are trimmed.
                    if (ItemInWhat.Contains("CompleteSysLogMessage"))
                    {
                        nodeWhat = Message;
                        nodeWhat = nodeWhat.ToString().TrimEnd(Environment.NewLine.ToCharArray());
                    }
                }

                if (ItemInWhere != "N/A")
                {
                    if (message.Contains(ItemInWhere))
                    {
                        int firstInWhere = Array.IndexOf(totalLogMsg, ItemInWhere);
                        nodeWhere = totalLogMsg[firstInWhere + 1];
                    }
                    if (ItemInWhere == "Users") { nodeWhere = p; }
                    if (ItemInWhere == "Source IP") { nodeWhere = s; }
                    if (ItemInWhere == "Computer name") { nodeWhere = ac; }
                    if (ItemInWhere == "Connection type") { nodeWhere = ct; }
                    if (ItemInWhere == "Accessed resources") { nodeWhere = ar; }
                    if (ItemInWhere == "Action") { nodeWhere = ap; }
                    if (ItemInWhere == "Application") { nodeWhere = app; }
                    if (ItemInWhere == "Category") { nodeWhere = cat; }
                    if (ItemInWhere == "Content") { nodeWhere = cont; }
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
                        int firstInFrom = Array.IndexOf(totalLogMsg, ItemInFrom);
                        nodeFrom = totalLogMsg[firstInFrom + 1];
                    }
                    if (ItemInFrom == "Users") { nodeFrom = p; }
                    if (ItemInFrom == "Source IP") { nodeFrom = s; }
                    if (ItemInFrom == "Computer name") { nodeFrom = ac; }
                    if (ItemInFrom == "Connection type") { nodeFrom = ct; }
                    if (ItemInFrom == "Accessed resources") { nodeFrom = ar; }
                    if (ItemInFrom == "Action") { nodeFrom = ap; }
                    if (ItemInFrom == "Application") { nodeFrom = app; }
                    if (ItemInFrom == "Category") { nodeFrom = cat; }
                    if (ItemInFrom == "Content") { nodeFrom = cont; }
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
                        int firstInOperation = Array.IndexOf(totalLogMsg, ItemInOperation);
                        nodeOperation = totalLogMsg[firstInOperation + 1];
                    }
                    if (ItemInOperation == "Users") { nodeOperation = p; }
                    if (ItemInOperation == "Source IP") { nodeOperation = s; }
                    if (ItemInOperation == "Computer name") { nodeOperation = ac; }
                    if (ItemInOperation == "Connection type") { nodeOperation = ct; }
                    if (ItemInOperation == "Accessed resources") { nodeOperation = ar; }
                    if (ItemInOperation == "Action") { nodeOperation = ap; }
                    if (ItemInOperation == "Application") { nodeOperation = app; }
                    if (ItemInOperation == "Category") { nodeOperation = cat; }
                    if (ItemInOperation == "Content") { nodeOperation = cont; }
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
                        int firstInObjectName = Array.IndexOf(totalLogMsg, ItemInObjectName);
                        nodeObjectName = totalLogMsg[firstInObjectName + 1];
                    }
                    if (ItemInObjectName == "Users") { nodeObjectName = p; }
                    if (ItemInObjectName == "Source IP") { nodeObjectName = s; }
                    if (ItemInObjectName == "Computer name") { nodeObjectName = ac; }
                    if (ItemInObjectName == "Connection type") { nodeObjectName = ct; }
                    if (ItemInObjectName == "Accessed resources") { nodeObjectName = ar; }
                    if (ItemInObjectName == "Action") { nodeObjectName = ap; }
                    if (ItemInObjectName == "Application") { nodeObjectName = app; }
                    if (ItemInObjectName == "Category") { nodeObjectName = cat; }
                    if (ItemInObjectName == "Content") { nodeObjectName = cont; }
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
                        int firstInobjectType = Array.IndexOf(totalLogMsg, ItemInObjectType);
                        nodeObjectType = totalLogMsg[firstInobjectType + 1];
                    }
                    if (ItemInObjectType == "Users") { nodeObjectType = p; }
                    if (ItemInObjectType == "Source IP") { nodeObjectType = s; }
                    if (ItemInObjectType == "Computer name") { nodeObjectType = ac; }
                    if (ItemInObjectType == "Connection type") { nodeObjectType = ct; }
                    if (ItemInObjectType == "Accessed resources") { nodeObjectType = ar; }
                    if (ItemInObjectType == "Action") { nodeObjectType = ap; }
                    if (ItemInObjectType == "Application") { nodeObjectType = app; }
                    if (ItemInObjectType == "Category") { nodeObjectType = cat; }
                    if (ItemInObjectType == "Content") { nodeObjectType = cont; }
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
