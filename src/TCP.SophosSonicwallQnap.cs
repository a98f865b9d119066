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
        /// Fills node1 to node8 from a Sophos XG syslog line, and node9 with the severity. The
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
                node1 = node2 = node3 = node4 = node5 = node6 = node7 = node8 = node9 = "";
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
                        node1 = totalLogMsg[VarWho + 1];
                        if (ItemInWho == "msg") { node1 = msgpair; }
                        if (ItemInWho == "user") { node1 = usrpair; }
                        if (ItemInWho == "log_type") { node1 = log_type_pair; }
                    }
                    if (node1.Contains("\""))
                    {
                        node1 = node1.Replace("\"", "");
                    }
                }

                if (IteminWhen != "N/A")
                {
                    if (IteminWhen == "datetime")
                    {
                        // Takes the date from token 3 and the time from token 5, so this depends
                        // on a fixed token layout after splitting. A line with fewer than six
                        // tokens throws here.
                        node2 = totalLogMsg[3] + " " + totalLogMsg[5];
                    }
                    if (node2.Contains("\""))
                    {
                        node2 = node2.Replace("\"", "");
                    }
                    // Severity is worked out only inside the When block. If IteminWhen is "N/A",
                    // node9 stays empty.
                    if (totalLogMsg[0].Contains("<"))
                    {
                        // Reads the syslog priority in front of the first token. For "<134>Jul",
                        // ind is 4, the slice is "<134", and removing the first character leaves
                        // "134", which goes to GetSeverity. A missing '>' or a non-numeric
                        // priority throws.
                        int ind = totalLogMsg[0].IndexOf('>', 0);
                        string a = totalLogMsg[0].Substring(0, ind);
                        a = a.Remove(0, 1);
                        node9 = GetSeverity(int.Parse(a));
                        // The priority is cut from token 0 so that later whole-token lookups see
                        // the bare token. The date was already built from tokens 3 and 5, which
                        // this does not change.
                        totalLogMsg[0] = totalLogMsg[0].Substring(ind + 1);
                    }
                    else
                    {
                        // Lines without a "<" prefix get a fixed "Medium" severity.
                        node9 = "Medium";
                    }
                }

                if (IteminWhat != "N/A")
                {
                    if (message.Contains(IteminWhat))
                    {
                        int VarWho = Array.IndexOf(totalLogMsg, IteminWhat);
                        node3 = totalLogMsg[VarWho + 1];
                        if (IteminWhat == "msg") { node3 = msgpair; }
                        if (IteminWhat == "user") { node3 = usrpair; }
                        if (IteminWhat == "log_type") { node3 = log_type_pair; }
                        if (node3.Contains("\""))
                        {
                            node3 = node3.Replace("\"", "");
                        }
                    }
                    // CompleteSysLogMessage replaces any value found above with the whole second
                    // argument. Trailing CR and LF characters are trimmed off, but the rest of the
                    // text is kept as it is.
                    if (IteminWhat.Contains("CompleteSysLogMessage"))
                    {
                        node3 = Message;
                        node3 = node3.ToString().TrimEnd(Environment.NewLine.ToCharArray());
                    }
                }

                if (IteminWhere != "N/A")
                {
                    if (message.Contains(IteminWhere))
                    {
                        int VarWho = Array.IndexOf(totalLogMsg, IteminWhere);
                        node4 = totalLogMsg[VarWho + 1];
                        if (IteminWhere == "msg") { node4 = msgpair; }
                        if (IteminWhere == "user") { node4 = usrpair; }
                        if (IteminWhere == "log_type") { node4 = log_type_pair; }
                        if (node4.Contains("\""))
                        {
                            node4 = node4.Replace("\"", "");
                        }
                    }
                }

                if (IteminFrom != "N/A")
                {
                    if (message.Contains(IteminFrom))
                    {
                        int VarWho = Array.IndexOf(totalLogMsg, IteminFrom);
                        node5 = totalLogMsg[VarWho + 1];
                        if (IteminFrom == "msg") { node5 = msgpair; }
                        if (IteminFrom == "user") { node5 = usrpair; }
                        if (IteminFrom == "log_type") { node5 = log_type_pair; }
                        if (node5.Contains("\""))
                        {
                            node5 = node5.Replace("\"", "");
                        }
                    }
                }

                if (IteminOperation != "N/A")
                {
                    if (message.Contains(IteminOperation))
                    {
                        int VarWho = Array.IndexOf(totalLogMsg, IteminOperation);
                        node6 = totalLogMsg[VarWho + 1];
                        if (IteminOperation == "msg") { node6 = msgpair; }
                        if (IteminOperation == "user") { node6 = usrpair; }
                        if (IteminOperation == "log_type") {node6 = log_type_pair; }
                        if (node6.Contains("\""))
                        {
                            node6 = node6.Replace("\"", "");
                        }
                    }
                }

                if (IteminObjectName != "N/A")
                {
                    if (message.Contains(IteminObjectName))
                    {
                        int VarWho = Array.IndexOf(totalLogMsg, IteminObjectName);
                        node7 = totalLogMsg[VarWho + 1];
                        if (IteminObjectName == "msg") { node7 = msgpair; }
                        if (IteminObjectName == "user") { node7 = usrpair; }
                        if (IteminObjectName == "log_type") {node7 = log_type_pair; }
                        if (node7.Contains("\""))
                        {
                            node7 = node7.Replace("\"", "");
                        }
                    }
                }

                if (ItmeinObjectType != "N/A")
                {
                    if (message.Contains(ItmeinObjectType))
                    {
                        int VarWho = Array.IndexOf(totalLogMsg, ItmeinObjectType);
                        node8 = totalLogMsg[VarWho + 1];
                        if (ItmeinObjectType == "msg") { node8 = msgpair; }
                        if (ItmeinObjectType == "user") { node8 = usrpair; }
                        if (ItmeinObjectType == "log_type") { node8 = log_type_pair; }
                        if (node8.Contains("\""))
                        {
                            node8 = node8.Replace("\"", "");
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
                node1 = node2 = node3 = node4 = node5 = node6 = node7 = node8 = node9 = "";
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
                        node1 = totalLogMsg[VarWho + 1];
                        if (ItemInWho == "msg") { node1 = msgpair; }
                        if (ItemInWho == "note") { node1 = notepair; }
                    }
                    if (node1.Contains("\""))
                    {
                        node1 = node1.Replace("\"", "");
                    }
                }

                if (IteminWhen != "N/A")
                {
                    if (IteminWhen == "datetime")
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
                            node2 = totalLogMsg[5] + " " + totalLogMsg[6];
                        }
                        // This check runs after the first one. When both pairs parse as dates, the
                        // 6 and 7 pair wins. When neither parses, node2 stays empty. A line with
                        // fewer than eight tokens throws at the lines above, before any date is
                        // set.
                        if (DateTime.TryParse(s2, out dt))
                        {
                            node2 = totalLogMsg[6] + " " + totalLogMsg[7];
                        }
                    }
                    if (node2.Contains("\""))
                    {
                        node2 = node2.Replace("\"", "");
                    }
                    if (totalLogMsg[0].Contains("<"))
                    {
                        int ind = totalLogMsg[0].IndexOf('>', 0);
                        string a = totalLogMsg[0].Substring(0, ind);
                        a = a.Remove(0, 1);
                        // Same priority extraction as in the Sophos parser. "<30>id=..." gives
                        // "30" to GetSeverity.
                        node9 = GetSeverity(int.Parse(a));
                        totalLogMsg[0] = totalLogMsg[0].Substring(ind + 1);
                    }
                    else
                    {
                        node9 = "Medium";
                    }
                }

                if (IteminWhat != "N/A")
                {
                    if (message.Contains(IteminWhat))
                    {
                        int VarWho = Array.IndexOf(totalLogMsg, IteminWhat);
                        node3 = totalLogMsg[VarWho + 1];
                        if (IteminWhat == "msg") { node3 = msgpair; }
                        if (IteminWhat == "note") { node3 = notepair; }
                        if (node3.Contains("\""))
                        {
                            node3 = node3.Replace("\"", "");
                        }
                    }
                    if (IteminWhat.Contains("CompleteSysLogMessage"))
                    {
                        node3 = Message;
                        node3 = node3.ToString().TrimEnd(Environment.NewLine.ToCharArray());
                    }
                }

                if (IteminWhere != "N/A")
                {
                    if (message.Contains(IteminWhere))
                    {
                        int VarWho = Array.IndexOf(totalLogMsg, IteminWhere);
                        node4 = totalLogMsg[VarWho + 1];
                        if (IteminWhere == "msg") { node4 = msgpair; }
                        if (IteminWhere == "note") { node4 = notepair; }
                        if (node4.Contains("\""))
                        {
                            node4 = node4.Replace("\"", "");
                        }
                    }
                }

                if (IteminFrom != "N/A")
                {
                    if (message.Contains(IteminFrom))
                    {
                        int VarWho = Array.IndexOf(totalLogMsg, IteminFrom);
                        node5 = totalLogMsg[VarWho + 1];
                        if (IteminFrom == "msg") { node5 = msgpair; }
                        if (IteminFrom == "note") { node5 = notepair; }
                        if (node5.Contains("\""))
                        {
                            node5 = node5.Replace("\"", "");
                        }
                    }
                }

                if (IteminOperation != "N/A")
                {
                    if (message.Contains(IteminOperation))
                    {
                        int VarWho = Array.IndexOf(totalLogMsg, IteminOperation);
                        node6 = totalLogMsg[VarWho + 1];
                        if (IteminOperation == "msg") { node6 = msgpair; }
                        if (IteminOperation == "note") { node6 = notepair; }
                        if (node6.Contains("\""))
                        {
                            node6 = node6.Replace("\"", "");
                        }
                    }
                }

                if (IteminObjectName != "N/A")
                {
                    if (message.Contains(IteminObjectName))
                    {
                        int VarWho = Array.IndexOf(totalLogMsg, IteminObjectName);
                        node7 = totalLogMsg[VarWho + 1];
                        if (IteminObjectName == "msg") { node7 = msgpair; }
                        if (IteminObjectName == "note") { node7 = notepair; }
                        if (node7.Contains("\""))
                        {
                            node7 = node7.Replace("\"", "");
                        }
                    }
                }

                if (ItmeinObjectType != "N/A")
                {
                    if (message.Contains(ItmeinObjectType))
                    {
                        int VarWho = Array.IndexOf(totalLogMsg, ItmeinObjectType);
                        node8 = totalLogMsg[VarWho + 1];
                        if (ItmeinObjectType == "msg") { node8 = msgpair; }
                        if (ItmeinObjectType == "note") { node8 = notepair; }
                        if (node8.Contains("\""))
                        {
                            node8 = node8.Replace("\"", "");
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
                node1 = node2 = node3 = node4 = node5 = node6 = node7 = node8 = node9 = "";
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
                        node9 = GetSeverity(int.Parse(a));
                        totalLogmessage[0] = totalLogmessage[0].Substring(ind + 1);
                    }
                    else
                    {
                        node9 = "Medium";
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
                        node1 = totalLogMsg[firstInWho + 1];
                    }
                    if (ItemInWho == "Users") { node1 = p; }
                    if (ItemInWho == "Source IP") { node1 = s; }
                    if (ItemInWho == "Computer name") { node1 = ac; }
                    if (ItemInWho == "Connection type") { node1 = ct; }
                    if (ItemInWho == "Accessed resources") { node1 = ar; }
                    if (ItemInWho == "Action") { node1 = ap; }
                    if (ItemInWho == "Application") { node1 = app; }
                    if (ItemInWho == "Category") { node1 = cat; }
                    if (ItemInWho == "Content") { node1 = cont; }
                    // "hostname" is not a label in the text. It selects the host token chosen by
                    // the date test above.
                    if (ItemInWho == "hostname") { node1 = hostname; }
                    if (node1.Contains("\""))
                    {
                        node1 = node1.Replace("\"", "");
                    }
                }

                if (IteminWhen != "N/A")
                {
                    if (IteminWhen == "datetime")
                    {
                        // Token 0 is only a fallback date, used when the date test above failed.
                        node2 = totalLogMsg[0];
                    }
                    
                    
                    // When the date test passed, the rebuilt date always replaces the token-0
                    // value, and severity was already set in the inner try.
                    if (peakdate) { node2 = newDate; }
                    if (node2.Contains("\""))
                    {
                        node2 = node2.Replace("\"", "");
                    }

                    if(peakdate == false)
                    {
                        if (totalLogMsg[0].Contains("<"))
                        {
                            int ind = totalLogMsg[0].IndexOf('>', 0);
                            string a = totalLogMsg[0].Substring(0, ind);
                            a = a.Remove(0, 1);
                            node9 = GetSeverity(int.Parse(a));
                            // Without a date layout, the priority prefix is cut from node2 as
                            // well when node2 holds that token (datetime), using the '>' position
                            // found in the quote-free token. For "<14>test", node2 becomes "test".
                            if (IteminWhen == "datetime") { node2 = node2.Remove(0, ind + 1); }
                            totalLogMsg[0] = totalLogMsg[0].Substring(ind + 1);
                        }
                        else
                        {
                            node9 = "Medium";
                        }
                    }
                    // Clears the flag after use. It is local to this call, so the reset has no
                    // effect beyond this point.
                    peakdate = false;
                }

                if (IteminWhat != "N/A")
                {
                    if (message.Contains(IteminWhat))
                    {
                        int firstInWhat = Array.IndexOf(totalLogMsg, IteminWhat);
                        node3 = totalLogMsg[firstInWhat + 1];
                    }
                    if (IteminWhat == "Users") { node3 = p; }
                    if (IteminWhat == "Source IP") { node3 = s; }
                    if (IteminWhat == "Computer name") { node3 = ac; }
                    if (IteminWhat == "Connection type") { node3 = ct; }
                    if (IteminWhat == "Accessed resources") { node3 = ar; }
                    if (IteminWhat == "Action") { node3 = ap; }
                    if (IteminWhat == "Application") { node3 = app; }
                    if (IteminWhat == "Category") { node3 = cat; }
                    if (IteminWhat == "Content") { node3 = cont; }
                    if (IteminWhat == "hostname") { node3 = hostname; }
                    if (node3.Contains("\""))
                    {
                        node3 = node3.Replace("\"", "");
                    }

                    // Checked last so that the full message always wins over a label value. Only
                    // trailing newline characters are trimmed.
                    if (IteminWhat.Contains("CompleteSysLogMessage"))
                    {
                        node3 = Message;
                        node3 = node3.ToString().TrimEnd(Environment.NewLine.ToCharArray());
                    }
                }

                if (IteminWhere != "N/A")
                {
                    if (message.Contains(IteminWhere))
                    {
                        int firstInWhere = Array.IndexOf(totalLogMsg, IteminWhere);
                        node4 = totalLogMsg[firstInWhere + 1];
                    }
                    if (IteminWhere == "Users") { node4 = p; }
                    if (IteminWhere == "Source IP") { node4 = s; }
                    if (IteminWhere == "Computer name") { node4 = ac; }
                    if (IteminWhere == "Connection type") { node4 = ct; }
                    if (IteminWhere == "Accessed resources") { node4 = ar; }
                    if (IteminWhere == "Action") { node4 = ap; }
                    if (IteminWhere == "Application") { node4 = app; }
                    if (IteminWhere == "Category") { node4 = cat; }
                    if (IteminWhere == "Content") { node4 = cont; }
                    if (IteminWhere == "hostname") { node4 = hostname; }
                    if (node4.Contains("\""))
                    {
                        node4 = node4.Replace("\"", "");
                    }
                }

                if (IteminFrom != "N/A")
                {
                    if (message.Contains(IteminFrom))
                    {
                        int firstInFrom = Array.IndexOf(totalLogMsg, IteminFrom);
                        node5 = totalLogMsg[firstInFrom + 1];
                    }
                    if (IteminFrom == "Users") { node5 = p; }
                    if (IteminFrom == "Source IP") { node5 = s; }
                    if (IteminFrom == "Computer name") { node5 = ac; }
                    if (IteminFrom == "Connection type") { node5 = ct; }
                    if (IteminFrom == "Accessed resources") { node5 = ar; }
                    if (IteminFrom == "Action") { node5 = ap; }
                    if (IteminFrom == "Application") { node5 = app; }
                    if (IteminFrom == "Category") { node5 = cat; }
                    if (IteminFrom == "Content") { node5 = cont; }
                    if (IteminFrom == "hostname") { node5 = hostname; }
                    if (node5.Contains("\""))
                    {
                        node5 = node5.Replace("\"", "");
                    }
                }

                if (IteminOperation != "N/A")
                {
                    if (message.Contains(IteminOperation))
                    {
                        int firstInOperation = Array.IndexOf(totalLogMsg, IteminOperation);
                        node6 = totalLogMsg[firstInOperation + 1];
                    }
                    if (IteminOperation == "Users") { node6 = p; }
                    if (IteminOperation == "Source IP") { node6 = s; }
                    if (IteminOperation == "Computer name") { node6 = ac; }
                    if (IteminOperation == "Connection type") { node6 = ct; }
                    if (IteminOperation == "Accessed resources") { node6 = ar; }
                    if (IteminOperation == "Action") { node6 = ap; }
                    if (IteminOperation == "Application") { node6 = app; }
                    if (IteminOperation == "Category") { node6 = cat; }
                    if (IteminOperation == "Content") { node6 = cont; }
                    if (IteminOperation == "hostname") { node6 = hostname; }
                    if (node6.Contains("\""))
                    {
                        node6 = node6.Replace("\"", "");
                    }
                }

                if (IteminObjectName != "N/A")
                {
                    if (message.Contains(IteminObjectName))
                    {
                        int firstInObjectName = Array.IndexOf(totalLogMsg, IteminObjectName);
                        node7 = totalLogMsg[firstInObjectName + 1];
                    }
                    if (IteminObjectName == "Users") { node7 = p; }
                    if (IteminObjectName == "Source IP") { node7 = s; }
                    if (IteminObjectName == "Computer name") { node7 = ac; }
                    if (IteminObjectName == "Connection type") { node7 = ct; }
                    if (IteminObjectName == "Accessed resources") { node7 = ar; }
                    if (IteminObjectName == "Action") { node7 = ap; }
                    if (IteminObjectName == "Application") { node7 = app; }
                    if (IteminObjectName == "Category") { node7 = cat; }
                    if (IteminObjectName == "Content") { node7 = cont; }
                    if (IteminObjectName == "hostname") { node7 = hostname; }
                    if (node7.Contains("\""))
                    {
                        node7 = node7.Replace("\"", "");
                    }
                }

                if (ItmeinObjectType != "N/A")
                {
                    if (message.Contains(ItmeinObjectType))
                    {
                        int firstInobjectType = Array.IndexOf(totalLogMsg, ItmeinObjectType);
                        node8 = totalLogMsg[firstInobjectType + 1];
                    }
                    if (ItmeinObjectType == "Users") { node8 = p; }
                    if (ItmeinObjectType == "Source IP") { node8 = s; }
                    if (ItmeinObjectType == "Computer name") { node8 = ac; }
                    if (ItmeinObjectType == "Connection type") { node8 = ct; }
                    if (ItmeinObjectType == "Accessed resources") { node8 = ar; }
                    if (ItmeinObjectType == "Action") { node8 = ap; }
                    if (ItmeinObjectType == "Application") { node8 = app; }
                    if (ItmeinObjectType == "Category") { node8 = cat; }
                    if (ItmeinObjectType == "Content") { node8 = cont; }
                    if (ItmeinObjectType == "hostname") { node8 = hostname; }
                    if (node8.Contains("\""))
                    {
                        node8 = node8.Replace("\"", "");
                    }
                }
             
            }
            catch (Exception)
            {
            }
        }

    }
}
