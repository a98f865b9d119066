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
        /// items onto node1 to node8, with severity in node9. message is the text that gets parsed.
        /// Message is emitted whole only when what is "CompleteSysLogMessage". Any exception ends
        /// parsing silently, and fields not yet reached stay empty.
        /// </summary>
        public void ParseJsonOutPutMessageForSophosXGDevice(string message, string Message)
        {
            try
            {
                // All nine output fields are cleared first, so an exception part-way through
                // leaves every field not yet reached as an empty string rather than a value from
                // the previous message.
                node1 = node2 = node3 = node4 = node5 = node6 = node7 = node8 = node9 = "";
                string Msg = "", User = "", TypeOfLog = "";

                if (message.Contains("msg="))
                {
                    string extractMsg = "msg=";
                    // Only the first occurrence of "msg=" is used. A key such as "srcmsg=" earlier
                    // in the line would also match this text.
                    int extractindex1 = message.IndexOf(extractMsg, 0) + extractMsg.Length;
                    // The search for the closing quote starts one character past the value's
                    // start, so the opening quote after "msg=" is skipped. For msg="Login ok" the
                    // substring is "Login ok with its leading quote still on, which the Replace
                    // below removes. If no closing quote follows, IndexOf gives -1, Substring
                    // throws, and the outer catch ends the method.
                    int extractIndex2 = message.IndexOf("\"", extractindex1 + 1);
                    Msg = message.Substring(extractindex1, extractIndex2 - extractindex1);
                    if (Msg.Contains("\""))
                    {
                        Msg = Msg.Replace("\"", "");
                    }
                }

                if (message.Contains("user="))
                {
                    string extractUser = "user=";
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
                    int extractindex5 = message.IndexOf(extractLogType, 0) + extractLogType.Length;
                    int extractIndex6 = message.IndexOf("\"", extractindex5 + 1);
                    TypeOfLog = message.Substring(extractindex5, extractIndex6 - extractindex5);
                    if (TypeOfLog.Contains("\""))
                    {
                        TypeOfLog = TypeOfLog.Replace("\"", "");
                    }
                }

                // Tokens are split on spaces and on the configured Seperator, and empty entries
                // are dropped. The positional reads below (node[3], node[5], node[0]) depend on
                // this exact token layout.
                string[] separtor2 = { " ", Seperator };
                string[] node = message.Split(separtor2, StringSplitOptions.RemoveEmptyEntries);
                //who
                if (ItemInWho != "N/A")
                {
                    // message.Contains matches substrings. A mapped name can pass this check and
                    // still fail the exact-token lookup on the next line.
                    if (message.Contains(ItemInWho))
                    {
                        // Array.IndexOf needs a token exactly equal to the mapped name. A
                        // key=value token such as "user=bob" is not equal to "user", so the index
                        // is -1 and node[0] is read instead. For "msg", "user" and "log_type" the
                        // pre-extracted quoted values below replace whatever was read.
                        int indexInWho = Array.IndexOf(node, ItemInWho);
                        node1 = node[indexInWho + 1];
                        if (ItemInWho == "msg")
                        {
                            node1 = Msg;
                        }
                        if (ItemInWho == "user")
                        {
                            node1 = User;
                        }
                        if (ItemInWho == "log_type")
                        {
                            node1 = TypeOfLog;
                        }
                    }
                    if (node1.Contains("\""))
                    {
                        node1 = node1.Replace("\"", "");
                    }

                }

                //when
                if (IteminWhen != "N/A")
                {
                    if (IteminWhen == "datetime")
                    {
                        // The timestamp is taken from fixed token positions 3 and 5. A message
                        // with fewer than six tokens throws here, and the catch leaves who filled
                        // but when and later fields empty.
                        node2 = node[3] + " " + node[5];
                    }
                    if (node2.Contains("\""))
                    {
                        node2 = node2.Replace("\"", "");
                    }
                    // The syslog PRI prefix, such as "<134>", is glued to the first token.
                    // Severity is set only inside the when block, so when is "N/A" node9 stays
                    // empty.
                    if (node[0].Contains("<"))
                    {
                        int index = node[0].IndexOf('>', 0);
                        // For "<134>date" the index of '>' is 4, Substring(0,4) gives "<134", and
                        // Remove(0,1) leaves "134" for GetSeverity. Int32.Parse throws on a
                        // non-numeric PRI, and the outer catch ends the method.
                        string PRI = node[0].Substring(0, index);
                        PRI = PRI.Remove(0, 1);
                        node9 = GetSeverity(Int32.Parse(PRI));
                        // The prefix is stripped only after the who lookup has already run, so a
                        // who fallback to node[0] still carries "<134>".
                        node[0] = node[0].Substring(index + 1);
                    }
                    else
                    {
                        // With no PRI prefix, severity defaults to "Medium".
                        node9 = "Medium";
                    }
                }

                //what
                if (IteminWhat != "N/A")
                {
                    if (message.Contains(IteminWhat))
                    {
                        int indexInWhat = Array.IndexOf(node, IteminWhat);
                        node3 = node[indexInWhat + 1];
                        if (IteminWhat == "msg")
                        {
                            node3 = Msg;
                        }
                        if (IteminWhat == "user")
                        {
                            node3 = User;
                        }
                        if (IteminWhat == "log_type")
                        {
                            node3 = TypeOfLog;
                        }
                        if (node3.Contains("\""))
                        {
                            node3 = node3.Replace("\"", "");
                        }
                    }
                    // "CompleteSysLogMessage" uses the second parameter, Message, rather than the
                    // split text. It replaces any what value found above, and trailing CR/LF
                    // characters are trimmed off.
                    if (IteminWhat.Contains("CompleteSysLogMessage"))
                    {
                        node3 = Message;
                        // TrimEnd with NewLine characters removes any trailing run of '\r' and
                        // '\n', in any order.
                        node3 = node3.ToString().TrimEnd(Environment.NewLine.ToCharArray());
                    }
                }

                //where
                if (IteminWhere != "N/A")
                {
                    if (message.Contains(IteminWhere))
                    {
                        int indexInWhere = Array.IndexOf(node, IteminWhere);
                        node4 = node[indexInWhere + 1];
                        if (IteminWhere == "msg")
                        {
                            node4 = Msg;
                        }
                        if (IteminWhere == "user")
                        {
                            node4 = User;
                        }
                        if (IteminWhere == "log_type")
                        {
                            node4 = TypeOfLog;
                        }
                        if (node4.Contains("\""))
                        {
                            node4 = node4.Replace("\"", "");
                        }
                    }
                }

                //from
                if (IteminFrom != "N/A")
                {
                    if (message.Contains(IteminFrom))
                    {
                        int indexInFrom = Array.IndexOf(node, IteminFrom);
                        node5 = node[indexInFrom + 1];
                        if (IteminFrom == "msg")
                        {
                            node5 = Msg;
                        }
                        if (IteminFrom == "user")
                        {
                            node5 = User;
                        }
                        if (IteminFrom == "log_type")
                        {
                            node5 = TypeOfLog;
                        }
                        if (node5.Contains("\""))
                        {
                            node5 = node5.Replace("\"", "");
                        }
                    }
                }

                //operation
                if (IteminOperation != "N/A")
                {
                    if (message.Contains(IteminOperation))
                    {
                        int indexInOperation = Array.IndexOf(node, IteminOperation);
                        node6 = node[indexInOperation + 1];
                        if (IteminOperation == "msg")
                        {
                            node6 = Msg;
                        }
                        if (IteminOperation == "user")
                        {
                            node6 = User;
                        }
                        if (IteminOperation == "log_type")
                        {
                            node6 = TypeOfLog;
                        }
                        if (node6.Contains("\""))
                        {
                            node6 = node6.Replace("\"", "");
                        }
                    }
                }

                //object name
                if (IteminObjectName != "N/A")
                {
                    if (message.Contains(IteminObjectName))
                    {
                        int index = Array.IndexOf(node, IteminObjectName);
                        node7 = node[index + 1];
                        if (IteminObjectName == "msg")
                        {
                            node7 = Msg;
                        }
                        if (IteminObjectName == "user")
                        {
                            node7 = User;
                        }
                        if (IteminObjectName == "log_type")
                        {
                            node7 = TypeOfLog;
                        }
                        if (node7.Contains("\""))
                        {
                            node7 = node7.Replace("\"", "");
                        }
                    }
                }

                //object Type
                if (ItmeinObjectType != "N/A")
                {
                    if (message.Contains(ItmeinObjectType))
                    {
                        int index = Array.IndexOf(node, ItmeinObjectType);
                        node8 = node[index + 1];
                        if (ItmeinObjectType == "msg")
                        {
                            node8 = Msg;
                        }
                        if (ItmeinObjectType == "user")
                        {
                            node8 = User;
                        }
                        if (ItmeinObjectType == "log_type")
                        {
                            node8 = TypeOfLog;
                        }
                        if (node8.Contains("\""))
                        {
                            node8 = node8.Replace("\"", "");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                return;
            }

        }

        /// <summary>
        /// Same field mapping as the other device parser, but with quoted msg and note values as
        /// the special names. The timestamp position is found by trial parsing.
        /// </summary>
        public void ParseJsonOutPutMessageForSonicwallDevice(string message, string Message)
        {
            try
            {
                node1 = node2 = node3 = node4 = node5 = node6 = node7 = node8 = node9 = "";
                string Msg = "", Note = "";

                if (message.Contains("msg="))
                {
                    string extractMsg = "msg=";
                    int extractindex1 = message.IndexOf(extractMsg, 0) + extractMsg.Length;
                    // The search begins after the opening quote, so the value runs up to the
                    // closing quote. The leading quote is then removed by the Replace below.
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
                    int extractIndex4 = message.IndexOf("\"", extractindex3 + 1);
                    Note = message.Substring(extractindex3, extractIndex4 - extractindex3);
                    if (Note.Contains("\""))
                    {
                        Note = Note.Replace("\"", "");
                    }
                }

                // Same separators as the other parser, listed in the reverse order. Because empty
                // entries are dropped, the token positions are the same either way.
                string[] separtor2 = {Seperator, " "};
                string[] node = message.Split(separtor2, StringSplitOptions.RemoveEmptyEntries);
                //who
                if (ItemInWho != "N/A")
                {
                    if (message.Contains(ItemInWho))
                    {
                        // A mapped name must be a whole token. Otherwise the index is -1 and
                        // node[0] is read, unless "msg" or "note" overrides it.
                        int indexInWho = Array.IndexOf(node, ItemInWho);
                        node1 = node[indexInWho + 1];
                        if (ItemInWho == "msg")
                        {
                            node1 = Msg;
                        }
                        if (ItemInWho == "note")
                        {
                            node1 = Note;
                        }
                    }
                    if (node1.Contains("\""))
                    {
                        node1 = node1.Replace("\"", "");
                    }

                }

                //when
                if (IteminWhen != "N/A")
                {
                    if (IteminWhen == "datetime")
                    {
                        // Two candidate timestamp positions are tried, 5+6 and 6+7. Reading
                        // node[7] throws on messages with fewer than eight tokens, even when
                        // positions 5+6 would have parsed.
                        var testParseDate5 = node[5] + " " + node[6];
                        var testParseDate6 = node[6] + " " + node[7];
                        if (testParseDate5.Contains("\""))
                        {
                            testParseDate5 = testParseDate5.Replace("\"", "");
                        }
                        if (testParseDate6.Contains("\""))
                        {
                            testParseDate6 = testParseDate6.Replace("\"", "");
                        }

                        DateTime parseDateTime;
                        // DateTime.TryParse uses the current culture, so which pair parses can
                        // change with the host's regional settings.
                        if (DateTime.TryParse(testParseDate5, out parseDateTime))
                        {
                            // The unstripped tokens are stored here. Their quotes are removed just
                            // below.
                            node2 = node[5] + " " + node[6];
                        }
                        // This check runs after the 5+6 check without an else. When both pairs
                        // parse, the 6+7 pair wins. When neither parses, node2 stays empty.
                        if (DateTime.TryParse(testParseDate6, out parseDateTime))
                        {
                            node2 = node[6] + " " + node[7];
                        }
                    }
                    if (node2.Contains("\""))
                    {
                        node2 = node2.Replace("\"", "");
                    }
                    if (node[0].Contains("<"))
                    {
                        // This strips the PRI the same way as the other parser, for example "<14>"
                        // gives 14 for GetSeverity. It happens after who has already read from
                        // node.
                        int index = node[0].IndexOf('>', 0);
                        string PRI = node[0].Substring(0, index);
                        PRI = PRI.Remove(0, 1);
                        node9 = GetSeverity(Int32.Parse(PRI));
                        node[0] = node[0].Substring(index + 1);
                    }
                    else
                    {
                        // Without a PRI prefix, severity defaults to "Medium".
                        node9 = "Medium";
                    }

                }

                //what
                if (IteminWhat != "N/A")
                {
                    if (message.Contains(IteminWhat))
                    {
                        int indexInWhat = Array.IndexOf(node, IteminWhat);
                        node3 = node[indexInWhat + 1];
                        if (IteminWhat == "msg")
                        {
                            node3 = Msg;
                        }
                        if (IteminWhat == "note")
                        {
                            node3 = Note;
                        }
                        if (node3.Contains("\""))
                        {
                            node3 = node3.Replace("\"", "");
                        }
                    }
                    // Any value found above is replaced by the whole raw Message, with trailing
                    // newline characters trimmed.
                    if (IteminWhat.Contains("CompleteSysLogMessage"))
                    {
                        node3 = Message;
                        node3 = node3.ToString().TrimEnd(Environment.NewLine.ToCharArray());
                    }
                }

                //where
                if (IteminWhere != "N/A")
                {
                    if (message.Contains(IteminWhere))
                    {
                        int indexInWhere = Array.IndexOf(node, IteminWhere);
                        node4 = node[indexInWhere + 1];
                        if (IteminWhere == "msg")
                        {
                            node4 = Msg;
                        }
                        if (IteminWhere == "note")
                        {
                            node4 = Note;
                        }
                        if (node4.Contains("\""))
                        {
                            node4 = node4.Replace("\"", "");
                        }
                    }
                }

                //from
                if (IteminFrom != "N/A")
                {
                    if (message.Contains(IteminFrom))
                    {
                        int indexInFrom = Array.IndexOf(node, IteminFrom);
                        node5 = node[indexInFrom + 1];
                        if (IteminFrom == "msg")
                        {
                            node5 = Msg;
                        }
                        if (IteminFrom == "note")
                        {
                            node5 = Note;
                        }
                        if (node5.Contains("\""))
                        {
                            node5 = node5.Replace("\"", "");
                        }
                    }
                }

                //operation
                if (IteminOperation != "N/A")
                {
                    if (message.Contains(IteminOperation))
                    {
                        int indexInOperation = Array.IndexOf(node, IteminOperation);
                        node6 = node[indexInOperation + 1];
                        if (IteminOperation == "msg")
                        {
                            node6 = Msg;
                        }
                        if (IteminOperation == "note")
                        {
                            node6 = Note;
                        }
                        if (node6.Contains("\""))
                        {
                            node6 = node6.Replace("\"", "");
                        }
                    }
                }

                //object name
                if (IteminObjectName != "N/A")
                {
                    if (message.Contains(IteminObjectName))
                    {
                        int index = Array.IndexOf(node, IteminObjectName);
                        node7 = node[index + 1];
                        if (IteminObjectName == "msg")
                        {
                            node7 = Msg;
                        }
                        if (IteminObjectName == "note")
                        {
                            node7 = Note;
                        }
                        if (node7.Contains("\""))
                        {
                            node7 = node7.Replace("\"", "");
                        }
                    }
                }

                //object Type
                if (ItmeinObjectType != "N/A")
                {
                    if (message.Contains(ItmeinObjectType))
                    {
                        int index = Array.IndexOf(node, ItmeinObjectType);
                        node8 = node[index + 1];
                        if (ItmeinObjectType == "msg")
                        {
                            node8 = Msg;
                        }
                        if (ItmeinObjectType == "note")
                        {
                            node8 = Note;
                        }
                        if (node8.Contains("\""))
                        {
                            node8 = node8.Replace("\"", "");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                return;
            }

        }

        /// <summary>
        /// The QNAP parser splits on spaces only and pulls labelled "Label: value," pairs out of
        /// the text. Mapped names such as "Users" or "Source IP" select those values. The leading
        /// month/day/time tokens are rebuilt into a year-month-day time string.
        /// </summary>
        public void ParseJsonOutPutMessageForQNAPTurboNASDevice(string message, string Message)
        {
            try
            {
                node1 = node2 = node3 = node4 = node5 = node6 = node7 = node8 = node9 = "";
                string Users = "", SourceIP = "", ComputerName = "", ConnectionType = "", AccessedResources = "", Action = "", Application = "", Category = "", Content = "", hostname ="";
                bool datetime = false;
                string todaysTime="";

                string[] separtor2 = { " " };
                string[] node = message.Split(separtor2, StringSplitOptions.RemoveEmptyEntries);
                // A failure in the date and hostname block is caught here. hostname then falls
                // back to token 1 and datetime stays false, so the when block later takes its own
                // path.
                try
                {
                    // Quotes come off before the PRI check so a quoted first token still shows its
                    // "<".
                    if (node[0].Contains("\""))
                    {
                        node[0] = node[0].Replace("\"", "");
                    }
                    if (node[0].Contains("<"))
                    {
                        int index = node[0].IndexOf('>', 0);
                        string PRI = node[0].Substring(0, index);
                        PRI = PRI.Remove(0, 1);
                        // When this succeeds, node9 is already set here. The when block later
                        // recomputes severity only if the date parse failed.
                        node9 = GetSeverity(Int32.Parse(PRI));
                        node[0] = node[0].Substring(index + 1);
                    }
                    else
                    {
                        node9 = "Medium";
                    }

                    var testParseDate5 = node[0] + " " + node[1];
                    if(testParseDate5.Contains("\""))
                    {
                        testParseDate5 = testParseDate5.Replace("\"", "");
                    }

                    DateTime dDate;
                    // DateTime.Parse throws on anything it cannot read as "month day". This throw
                    // is the signal that the message has no leading timestamp, and it sends
                    // control to the fallback hostname below.
                    dDate = DateTime.Parse(testParseDate5, CultureInfo.InvariantCulture);
                    if (node[0].Contains("\""))
                    {
                        node[0] = node[0].Replace("\"", "");
                    }
                    // Syslog month names are English, so they come from the invariant culture and are
                    // title-cased with en-US rules: "OCT" becomes "Oct".
                    string[] monthNames = CultureInfo.InvariantCulture.DateTimeFormat.AbbreviatedMonthNames; // get all the month names 
                    TextInfo textInfo = new CultureInfo("en-US", false).TextInfo;
                    var month = textInfo.ToTitleCase(node[0].ToLower());
                    // IndexOf gives -1 when the name is not found, so workMonths becomes 0 and is
                    // formatted as "00".
                    int workMonths = Array.IndexOf(monthNames, month) + 1;  // get month number by the name given
                    // "0#" pads to two digits, so 3 becomes "03" and 11 becomes "11".
                    var monthValue = workMonths.ToString("0#");
                    // The year comes from the class field year, because syslog timestamps do not
                    // carry one. With node "Mar","5","10:02:01" this gives year-03-5 10:02:01. The
                    // day is not padded.
                    todaysTime = year + "-" + monthValue + "-" + node[1] + " " + node[2];
                    datetime = true;
                    // Token 3 is the hostname only in the layout "month day time host".
                    hostname = node[3];

                }
                catch(Exception e)
                {
                    // When there is no parsable date, the hostname is assumed to be the second
                    // token.
                    hostname = node[1];
                }

                if (message.Contains("Users:"))
                {
                    string extractMsg = "Users:";
                    int extractindex1 = message.IndexOf(extractMsg, 0) + extractMsg.Length;
                    // The value runs to the next comma. The search starts one character past the
                    // label, so "Users:" followed directly by a comma would skip that comma. A
                    // missing comma throws, and the outer catch ends the method.
                    int extractIndex2 = message.IndexOf(",", extractindex1 + 1);
                    Users = message.Substring(extractindex1, extractIndex2 - extractindex1);
                    if (Users.Contains("\""))
                    {
                        Users = Users.Replace("\"", "");
                    }
                    // Trim removes the space that follows the colon.
                    Users = Users.Trim();
                }
                if (message.Contains("Source IP:"))
                {
                    string extractNote = "Source IP:";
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
                    // Action, like Content below, runs to the end of the message instead of to a
                    // comma, so it takes in any later labelled pairs.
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
                    Content = message.Substring(extractindex3, message.Length - extractindex3);
                    if (Content.Contains("\""))
                    {
                        Content = Content.Replace("\"", "");
                    }
                    Content = Content.Trim();
                }
                string[] separtor3 = { " " };
                // This is a fresh split of the unmodified message, so nod[0] still carries any PRI
                // prefix stripped from node earlier.
                string[] nod = message.Split(separtor3, StringSplitOptions.RemoveEmptyEntries);
                //who
                if (ItemInWho != "N/A")
                {
                    // The exact-token lookup runs first and the label matches below override it.
                    // Multi-word labels such as "Source IP" can never match a single token, so for
                    // them only the label match applies.
                    if (message.Contains(ItemInWho))
                    {
                        int indexInWho = Array.IndexOf(nod, ItemInWho);
                        node1 = nod[indexInWho + 1];
                    }
                    if (ItemInWho == "Users")
                    {
                        node1 = Users;
                    }
                    if (ItemInWho == "Source IP")
                    {
                        node1 = SourceIP;
                    }
                    if (ItemInWho == "Computer name")
                    {
                        node1 = ComputerName;
                    }
                    if (ItemInWho == "Connection type")
                    {
                        node1 = ConnectionType;
                    }
                    if (ItemInWho == "Accessed resources")
                    {
                        node1 = AccessedResources;
                    }
                    if (ItemInWho == "Action")
                    {
                        node1 = Action;
                    }
                    if (ItemInWho == "Application")
                    {
                        node1 = Application;
                    }
                    if (ItemInWho == "Category")
                    {
                        node1 = Category;
                    }
                    if (ItemInWho == "Content")
                    {
                        node1 = Content;
                    }
                    // "hostname" selects the value chosen by the date block: token 3 after a
                    // parsed date, otherwise token 1.
                    if (ItemInWho == "hostname")
                    {
                        node1 = hostname;
                    }
                    if (node1.Contains("\""))
                    {
                        node1 = node1.Replace("\"", "");
                    }
                }

                //when
                if (IteminWhen != "N/A")
                {
                    if (IteminWhen == "datetime")
                    {
                        // nod[0] is used as the raw fallback time. When the date parsed, it is
                        // replaced just below by the rebuilt string.
                        node2 = nod[0];
                    }
                    if(datetime)
                    {
                        node2 = todaysTime;
                    }
                    if (node2.Contains("\""))
                    {
                        node2 = node2.Replace("\"", "");
                    }
                    // Only when the date parse failed is PRI handled here, from nod[0]. The
                    // earlier block may already have set node9 before it threw.
                    if (!datetime)
                    {
                        if (nod[0].Contains("<"))
                        {
                            int index = nod[0].IndexOf('>', 0);
                            string PRI = nod[0].Substring(0, index);
                            PRI = PRI.Remove(0, 1);
                            node9 = GetSeverity(Int32.Parse(PRI));
                            // node2 holds nod[0] only when when is "datetime", and is empty
                            // otherwise. Removing index+1 characters then drops the "<n>" prefix, so
                            // "<30>text" gives "text".
                            if (node2 != "")
                                node2 = node2.Remove(0, index + 1);
                            nod[0] = nod[0].Substring(index + 1);
                        }
                        else
                        {
                            // Without a PRI prefix, severity defaults to "Medium".
                            node9 = "Medium";
                        }
                    }
                    // This resets the local flag only. It has no effect after this block.
                    datetime = false;
                }

                //what
                if (IteminWhat != "N/A")
                {
                    if (message.Contains(IteminWhat))
                    {
                        // Multi-word label names never equal a single token, so for them this
                        // lookup gives -1 and reads nod[0] before the label value overwrites it.
                        int indexInWhat = Array.IndexOf(nod, IteminWhat);
                        node3 = nod[indexInWhat + 1];
                    }
                    if (IteminWhat == "Users")
                    {
                        node3 = Users;
                    }
                    if (IteminWhat == "Source IP")
                    {
                        node3 = SourceIP;
                    }
                    if (IteminWhat == "Computer name")
                    {
                        node3 = ComputerName;
                    }
                    if (IteminWhat == "Connection type")
                    {
                        node3 = ConnectionType;
                    }
                    if (IteminWhat == "Accessed resources")
                    {
                        node3 = AccessedResources;
                    }
                    if (IteminWhat == "Action")
                    {
                        node3 = Action;
                    }
                    if (IteminWhat == "Application")
                    {
                        node3 = Application;
                    }
                    if (IteminWhat == "Category")
                    {
                        node3 = Category;
                    }
                    if (IteminWhat == "Content")
                    {
                        node3 = Content;
                    }
                    if (IteminWhat == "hostname")
                    {
                        node3 = hostname;
                    }
                    if (node3.Contains("\""))
                    {
                        node3 = node3.Replace("\"", "");
                    }
                    // This is checked last, so the raw Message with trailing newlines trimmed
                    // takes precedence over every other what mapping.
                    if (IteminWhat.Contains("CompleteSysLogMessage"))
                    {
                        node3 = Message;
                        node3 = node3.ToString().TrimEnd(Environment.NewLine.ToCharArray());
                    }
                }

                //where
                if (IteminWhere != "N/A")
                {
                    if (message.Contains(IteminWhere))
                    {
                        // Same precedence as who: the positional token first, then a matching
                        // label value.
                        int indexInWhere = Array.IndexOf(nod, IteminWhere);
                        node4 = nod[indexInWhere + 1];
                    }
                    if (IteminWhere == "Users")
                    {
                        node4 = Users;
                    }
                    if (IteminWhere == "Source IP")
                    {
                        node4 = SourceIP;
                    }
                    if (IteminWhere == "Computer name")
                    {
                        node4 = ComputerName;
                    }
                    if (IteminWhere == "Connection type")
                    {
                        node4 = ConnectionType;
                    }
                    if (IteminWhere == "Accessed resources")
                    {
                        node4 = AccessedResources;
                    }
                    if (IteminWhere == "Action")
                    {
                        node4 = Action;
                    }
                    if (IteminWhere == "Application")
                    {
                        node4 = Application;
                    }
                    if (IteminWhere == "Category")
                    {
                        node4 = Category;
                    }
                    if (IteminWhere == "Content")
                    {
                        node4 = Content;
                    }
                    if (IteminWhere == "hostname")
                    {
                        node4 = hostname;
                    }
                    if (node4.Contains("\""))
                    {
                        node4 = node4.Replace("\"", "");
                    }
                }

                //from
                if (IteminFrom != "N/A")
                {
                    if (message.Contains(IteminFrom))
                    {
                        // Same precedence as who: the positional token first, then a matching
                        // label value.
                        int indexInFrom = Array.IndexOf(nod, IteminFrom);
                        node5 = nod[indexInFrom + 1];
                    }
                    if (IteminFrom == "Users")
                    {
                        node5 = Users;
                    }
                    if (IteminFrom == "Source IP")
                    {
                        node5 = SourceIP;
                    }
                    if (IteminFrom == "Computer name")
                    {
                        node5 = ComputerName;
                    }
                    if (IteminFrom == "Connection type")
                    {
                        node5 = ConnectionType;
                    }
                    if (IteminFrom == "Accessed resources")
                    {
                        node5 = AccessedResources;
                    }
                    if (IteminFrom == "Action")
                    {
                        node5 = Action;
                    }
                    if (IteminFrom == "Application")
                    {
                        node5 = Application;
                    }
                    if (IteminFrom == "Category")
                    {
                        node5 = Category;
                    }
                    if (IteminFrom == "Content")
                    {
                        node5 = Content;
                    }
                    if (IteminFrom == "hostname")
                    {
                        node5 = hostname;
                    }
                    if (node5.Contains("\""))
                    {
                        node5 = node5.Replace("\"", "");
                    }
                }

                //operation
                if (IteminOperation != "N/A")
                {
                    if (message.Contains(IteminOperation))
                    {
                        // Same precedence as who: the positional token first, then a matching
                        // label value.
                        int indexInOperation = Array.IndexOf(nod, IteminOperation);
                        node6 = nod[indexInOperation + 1];
                    }
                    if (IteminOperation == "Users")
                    {
                        node6 = Users;
                    }
                    if (IteminOperation == "Source IP")
                    {
                        node6 = SourceIP;
                    }
                    if (IteminOperation == "Computer name")
                    {
                        node6 = ComputerName;
                    }
                    if (IteminOperation == "Connection type")
                    {
                        node6 = ConnectionType;
                    }
                    if (IteminOperation == "Accessed resources")
                    {
                        node6 = AccessedResources;
                    }
                    if (IteminOperation == "Action")
                    {
                        node6 = Action;
                    }
                    if (IteminOperation == "Application")
                    {
                        node6 = Application;
                    }
                    if (IteminOperation == "Category")
                    {
                        node6 = Category;
                    }
                    if (IteminOperation == "Content")
                    {
                        node6 = Content;
                    }
                    if (IteminOperation == "hostname")
                    {
                        node6 = hostname;
                    }
                    if (node6.Contains("\""))
                    {
                        node6 = node6.Replace("\"", "");
                    }
                }

                //object name
                if (IteminObjectName != "N/A")
                {
                    if (message.Contains(IteminObjectName))
                    {
                        // Same precedence as who: the positional token first, then a matching
                        // label value.
                        int index = Array.IndexOf(nod, IteminObjectName);
                        node7 = nod[index + 1];
                    }
                    if (IteminObjectName == "Users")
                    {
                        node7 = Users;
                    }
                    if (IteminObjectName == "Source IP")
                    {
                        node7 = SourceIP;
                    }
                    if (IteminObjectName == "Computer name")
                    {
                        node7 = ComputerName;
                    }
                    if (IteminObjectName == "Connection type")
                    {
                        node7 = ConnectionType;
                    }
                    if (IteminObjectName == "Accessed resources")
                    {
                        node7 = AccessedResources;
                    }
                    if (IteminObjectName == "Action")
                    {
                        node7 = Action;
                    }
                    if (IteminObjectName == "Application")
                    {
                        node7 = Application;
                    }
                    if (IteminObjectName == "Category")
                    {
                        node7 = Category;
                    }
                    if (IteminObjectName == "Content")
                    {
                        node7 = Content;
                    }
                    if (IteminObjectName == "hostname")
                    {
                        node7 = hostname;
                    }
                    if (node7.Contains("\""))
                    {
                        node7 = node7.Replace("\"", "");
                    }
                }

                //object Type
                if (ItmeinObjectType != "N/A")
                {
                    if (message.Contains(ItmeinObjectType))
                    {
                        // Same precedence as who: the positional token first, then a matching
                        // label value.
                        int index = Array.IndexOf(nod, ItmeinObjectType);
                        node8 = nod[index + 1];
                    }
                    if (ItmeinObjectType == "Users")
                    {
                        node8 = Users;
                    }
                    if (ItmeinObjectType == "Source IP")
                    {
                        node8 = SourceIP;
                    }
                    if (ItmeinObjectType == "Computer name")
                    {
                        node8 = ComputerName;
                    }
                    if (ItmeinObjectType == "Connection type")
                    {
                        node8 = ConnectionType;
                    }
                    if (ItmeinObjectType == "Accessed resources")
                    {
                        node8 = AccessedResources;
                    }
                    if (ItmeinObjectType == "Action")
                    {
                        node8 = Action;
                    }
                    if (ItmeinObjectType == "Application")
                    {
                        node8 = Application;
                    }
                    if (ItmeinObjectType == "Category")
                    {
                        node8 = Category;
                    }
                    if (ItmeinObjectType == "Content")
                    {
                        node8 = Content;
                    }
                    if (ItmeinObjectType == "hostname")
                    {
                        node8 = hostname;
                    }
                    if (node8.Contains("\""))
                    {
                        node8 = node8.Replace("\"", "");
                    }
                }
            }
            catch (Exception e)
            {
                return;
            }

        }
    }
}
