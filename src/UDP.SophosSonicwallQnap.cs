using ConnectorInterfaces;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Mail;
using System.Net.Sockets;

namespace Clouds
{
    public partial class UDP : IConnector
    {
        /// <summary>
        /// Fills node1..node9 from one Sophos XG line as mapped by ItemInWho..ItmeinObjectType:
        /// node1 who, node2 when, node3 what, node4 where, node5 from, node6 operation, node7
        /// object name, node8 object type, node9 severity. "message" is parsed; "Message" is used
        /// only for the CompleteSysLogMessage mapping.
        /// </summary>
        public void ParseJsonOutPutMessageForSophosXGDevice(string message, string Message)
        {
            // Any exception ends parsing and is swallowed. Fields filled before the failure keep
            // their values, and the rest stay "".
            try
            {
                // All nine fields are cleared first, so anything not mapped or not found comes out
                // as "" rather than a value left over from the previous message.
                this.node1 = this.node2 = this.node3 = this.node4 = this.node5 = this.node6 = this.node7 = this.node8 = this.node9 = "";
                string str1 = "";
                string str2 = "";
                string str3 = "";
                // msg, user and log_type are read by key because their quoted values can hold
                // spaces, which the token split below would break apart.
                if (message.Contains("msg="))
                {
                    string str4 = "msg=";
                    int num1 = message.IndexOf(str4) + str4.Length;
                    // The search starts one past the value start so it skips the opening quote.
                    // For msg="Login ok" this takes "\"Login ok", and the Replace below gives
                    // Login ok.
                    int num2 = message.IndexOf("\"", num1 + 1);
                    // With no closing quote IndexOf returns -1 and Substring throws, which sends
                    // control to the catch.
                    str1 = message.Substring(num1, num2 - num1);
                    if (str1.Contains("\""))
                    {
                        str1 = str1.Replace("\"", "");
                    }
                }
                if (message.Contains("user="))
                {
                    string str4 = "user=";
                    int num1 = message.IndexOf(str4) + str4.Length;
                    int num2 = message.IndexOf("\"", num1 + 1);
                    str2 = message.Substring(num1, num2 - num1);
                    if (str2.Contains("\""))
                    {
                        str2 = str2.Replace("\"", "");
                    }
                }
                if (message.Contains("log_type="))
                {
                    string str4 = "log_type=";
                    int num1 = message.IndexOf(str4) + str4.Length;
                    int num2 = message.IndexOf("\"", num1 + 1);
                    str3 = message.Substring(num1, num2 - num1);
                    if (str3.Contains("\""))
                    {
                        str3 = str3.Replace("\"", "");
                    }
                }
                // Tokens are split on spaces and on the configured Seperator. A mapped field name
                // is matched only as a whole token, and its value is the token after it.
                string[] separator = new string[2]
                {
          " ",
          this.Seperator
                };
                string[] strArray = message.Split(separator, StringSplitOptions.RemoveEmptyEntries);
                if (this.ItemInWho != "N/A")
                {
                    if (message.Contains(this.ItemInWho))
                    {
                        // The exact token is looked up here, while the guard above only checks a
                        // substring anywhere in the message.
                        int index = Array.IndexOf<string>(strArray, this.ItemInWho);
                        this.node1 = strArray[index + 1];
                        // Quoted keys override the token value with the value read by key, so a
                        // value with spaces is kept whole.
                        if (this.ItemInWho == "msg")
                            this.node1 = str1;
                        if (this.ItemInWho == "user")
                            this.node1 = str2;
                        if (this.ItemInWho == "log_type")
                            this.node1 = str3;
                    }
                    if (this.node1.Contains("\""))
                        this.node1 = this.node1.Replace("\"", "");
                }
                if (this.IteminWhen != "N/A")
                {
                    // For Sophos the timestamp is taken from fixed token positions 3 and 5, joined
                    // by a space.
                    if (this.IteminWhen == "datetime")
                    {
                        this.node2 = strArray[3] + " " + strArray[5];
                    }
                    if (this.node2.Contains("\""))
                        this.node2 = this.node2.Replace("\"", "");
                    // Severity is worked out only inside the When block, so node9 stays "" when
                    // When is mapped to N/A.
                    if (strArray[0].Contains("<"))
                    {
                        // Example: for "<134>x", '>' is at index 4, Substring(0,4) is "<134", and
                        // Remove(0,1) leaves "134", which is passed to GetSeverity as 134.
                        int num1 = strArray[0].IndexOf('>', 0);
                        string s = strArray[0].Substring(0, num1);
                        string str4 = s.Remove(0, 1);
                        this.node9 = this.GetSeverity(int.Parse(str4));
                        // Strips the priority prefix from the first token so later lookups see the
                        // bare token. It runs after node2 is read, which uses positions 3 and 5.
                        strArray[0] = strArray[0].Substring(num1 + 1);
                    }
                    else
                        this.node9 = "Medium";
                }
                if (this.IteminWhat != "N/A")
                {
                    if (message.Contains(this.IteminWhat))
                    {
                        int index = Array.IndexOf<string>(strArray, this.IteminWhat);
                        this.node3 = strArray[index + 1];
                        if (this.IteminWhat == "msg")
                            this.node3 = str1;
                        if (this.IteminWhat == "user")
                            this.node3 = str2;
                        if (this.IteminWhat == "log_type")
                            this.node3 = str3;
                        if (this.node3.Contains("\""))
                            this.node3 = this.node3.Replace("\"", "");
                    }
                    // CompleteSysLogMessage replaces any earlier What value with the whole second
                    // argument.
                    if (this.IteminWhat.Contains("CompleteSysLogMessage"))
                    {
                        this.node3 = Message;
                        // TrimEnd takes a char set, so any trailing run of CR and LF characters is
                        // removed, not just one newline sequence.
                        this.node3 = this.node3.ToString().TrimEnd(Environment.NewLine.ToCharArray());
                    }
                }
                if (this.IteminWhere != "N/A" && message.Contains(this.IteminWhere))
                {
                    int index = Array.IndexOf<string>(strArray, this.IteminWhere);
                    this.node4 = strArray[index + 1];
                    if (this.IteminWhere == "msg")
                        this.node4 = str1;
                    if (this.IteminWhere == "user")
                        this.node4 = str2;
                    if (this.IteminWhere == "log_type")
                        this.node4 = str3;
                    if (this.node4.Contains("\""))
                        this.node4 = this.node4.Replace("\"", "");
                }
                if ((this.IteminFrom != "N/A" && message.Contains(this.IteminFrom)))
                {
                    int index = Array.IndexOf<string>(strArray, this.IteminFrom);
                    this.node5 = strArray[index + 1];
                    if (this.IteminFrom == "msg")
                        this.node5 = str1;
                    if (this.IteminFrom == "user")
                        this.node5 = str2;
                    if (this.IteminFrom == "log_type")
                        this.node5 = str3;
                    if (this.node5.Contains("\""))
                        this.node5 = this.node5.Replace("\"", "");
                }
                if ((this.IteminOperation != "N/A" && message.Contains(this.IteminOperation)))
                {
                    int index = Array.IndexOf<string>(strArray, this.IteminOperation);
                    this.node6 = strArray[index + 1];
                    if (this.IteminOperation == "msg")
                        this.node6 = str1;
                    if (this.IteminOperation == "user")
                        this.node6 = str2;
                    if (this.IteminOperation == "log_type")
                        this.node6 = str3;
                    if (this.node6.Contains("\""))
                        this.node6 = this.node6.Replace("\"", "");
                }
                if ((this.IteminObjectName != "N/A" && message.Contains(this.IteminObjectName)))
                {
                    int index = Array.IndexOf<string>(strArray, this.IteminObjectName);
                    this.node7 = strArray[index + 1];
                    if (this.IteminObjectName == "msg")
                        this.node7 = str1;
                    if (this.IteminObjectName == "user")
                        this.node7 = str2;
                    if (this.IteminObjectName == "log_type")
                        this.node7 = str3;
                    if (this.node7.Contains("\""))
                        this.node7 = this.node7.Replace("\"", "");
                }
                if ((this.ItmeinObjectType != "N/A" && message.Contains(this.ItmeinObjectType)))
                {
                    int index = Array.IndexOf<string>(strArray, this.ItmeinObjectType);
                    this.node8 = strArray[index + 1];
                    if (this.ItmeinObjectType == "msg")
                        this.node8 = str1;
                    if (this.ItmeinObjectType == "user")
                        this.node8 = str2;
                    if (this.ItmeinObjectType == "log_type")
                        this.node8 = str3;
                    if (this.node8.Contains("\""))
                        this.node8 = this.node8.Replace("\"", "");
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Same field mapping as the Sophos parser, for SonicWall lines. The quoted keys here are
        /// msg and note.
        /// </summary>
        public void ParseJsonOutPutMessageForSonicwallDevice(string message, string Message)
        {
            try
            {
                // All fields are cleared so a message that fails part way does not carry values
                // over from the previous one.
                this.node1 = this.node2 = this.node3 = this.node4 = this.node5 = this.node6 = this.node7 = this.node8 = this.node9 = "";
                string str1 = "";
                string str2 = "";
                if (message.Contains("msg="))
                {
                    string str3 = "msg=";
                    int num1 = message.IndexOf(str3) + str3.Length;
                    // Skips the opening quote. For note="a b" this takes "\"a b", and the quote is
                    // removed below.
                    int num2 = message.IndexOf("\"", num1 + 1);
                    str1 = message.Substring(num1, num2 - num1);
                    if (str1.Contains("\""))
                    {
                        str1 = str1.Replace("\"", "");
                    }
                }
                if (message.Contains("note="))
                {
                    string str3 = "note=";
                    int num1 = message.IndexOf(str3) + str3.Length;
                    int num2 = message.IndexOf("\"", num1 + 1);
                    str2 = message.Substring(num1, num2 - num1);
                    if (str2.Contains("\""))
                    {
                        str2 = str2.Replace("\"", "");
                    }
                }
                // The separator order differs from the Sophos parser, but both split on the same
                // two strings.
                string[] separator = new string[2]
                {
                    Seperator,
                    " "
                };
                string[] strArray = message.Split(separator, StringSplitOptions.RemoveEmptyEntries);
                if (this.ItemInWho != "N/A")
                {
                    if (message.Contains(this.ItemInWho))
                    {
                        int index = Array.IndexOf<string>(strArray, this.ItemInWho);
                        this.node1 = strArray[index + 1];
                        if (this.ItemInWho == "msg")
                            this.node1 = str1;
                        if (this.ItemInWho == "note")
                            this.node1 = str2;
                    }
                    if (this.node1.Contains("\""))
                        this.node1 = this.node1.Replace("\"", "");
                }
                if (this.IteminWhen != "N/A")
                {
                    if (this.IteminWhen == "datetime")
                    {
                        // Two candidate timestamps are tried, from tokens 5+6 and from tokens 6+7.
                        // The quoted text is tested, while the unquoted tokens are stored and then
                        // stripped of quotes below.
                        string s = strArray[5] + " " + strArray[6];
                        string s2 = strArray[6] + " " + strArray[7];
                        if (s.Contains("\""))
                        {
                            s = s.Replace("\"", "");
                        }
                        if (s2.Contains("\""))
                        {
                            s2 = s2.Replace("\"", "");
                        }
                        DateTime dateTime;
                        if (DateTime.TryParse(s, out dateTime))
                        {
                            node2 = strArray[5] + " " + strArray[6];
                        }
                        // When both candidates parse, the 6+7 pair wins because it is assigned
                        // last. When neither parses, node2 stays "".
                        if (DateTime.TryParse(s2, out dateTime))
                        {
                            node2 = strArray[6] + " " + strArray[7];
                        }
                    }
                    if (this.node2.Contains("\""))
                        this.node2 = this.node2.Replace("\"", "");
                    // The priority is parsed the same way as in the Sophos parser. "<134>" gives
                    // 134 for GetSeverity, and without "<" the severity is Medium.
                    if (strArray[0].Contains("<"))
                    {
                        int num1 = strArray[0].IndexOf('>', 0);
                        string s = strArray[0].Substring(0, num1);
                        string str3 = s.Remove(0, 1);
                        this.node9 = this.GetSeverity(int.Parse(str3));
                        strArray[0] = strArray[0].Substring(num1 + 1);
                    }
                    else
                        this.node9 = "Medium";
                }
                if (this.IteminWhat != "N/A")
                {
                    if (message.Contains(this.IteminWhat))
                    {
                        int index = Array.IndexOf<string>(strArray, this.IteminWhat);
                        this.node3 = strArray[index + 1];
                        if (this.IteminWhat == "msg")
                            this.node3 = str1;
                        if (this.IteminWhat == "note")
                            this.node3 = str2;
                        if (this.node3.Contains("\""))
                            this.node3 = this.node3.Replace("\"", "");
                    }
                    // The whole raw line is used instead of a field, with trailing CR/LF
                    // characters trimmed.
                    if (this.IteminWhat.Contains("CompleteSysLogMessage"))
                    {
                        this.node3 = Message;
                        this.node3 = this.node3.ToString().TrimEnd(Environment.NewLine.ToCharArray());
                    }
                }
                if (this.IteminWhere != "N/A" && message.Contains(this.IteminWhere))
                {
                    int index = Array.IndexOf<string>(strArray, this.IteminWhere);
                    this.node4 = strArray[index + 1];
                    if (this.IteminWhere == "msg")
                        this.node4 = str1;
                    if (this.IteminWhere == "note")
                        this.node4 = str2;
                    if (this.node4.Contains("\""))
                        this.node4 = this.node4.Replace("\"", "");
                }
                if ((this.IteminFrom != "N/A" && message.Contains(this.IteminFrom)))
                {
                    int index = Array.IndexOf<string>(strArray, this.IteminFrom);
                    this.node5 = strArray[index + 1];
                    if (this.IteminFrom == "msg")
                        this.node5 = str1;
                    if (this.IteminFrom == "note")
                        this.node5 = str2;
                    if (this.node5.Contains("\""))
                        this.node5 = this.node5.Replace("\"", "");
                }
                if ((this.IteminOperation != "N/A" && message.Contains(this.IteminOperation)))
                {
                    int index = Array.IndexOf<string>(strArray, this.IteminOperation);
                    this.node6 = strArray[index + 1];
                    if (this.IteminOperation == "msg")
                        this.node6 = str1;
                    if (this.IteminOperation == "note")
                        this.node6 = str2;
                    if (this.node6.Contains("\""))
                        this.node6 = this.node6.Replace("\"", "");
                }
                if ((this.IteminObjectName != "N/A" && message.Contains(this.IteminObjectName)))
                {
                    int index = Array.IndexOf<string>(strArray, this.IteminObjectName);
                    this.node7 = strArray[index + 1];
                    if (this.IteminObjectName == "msg")
                        this.node7 = str1;
                    if (this.IteminObjectName == "note")
                        this.node7 = str2;
                    if (this.node7.Contains("\""))
                        this.node7 = this.node7.Replace("\"", "");
                }
                if ((this.ItmeinObjectType != "N/A" && message.Contains(this.ItmeinObjectType)))
                {
                    int index = Array.IndexOf<string>(strArray, this.ItmeinObjectType);
                    this.node8 = strArray[index + 1];
                    if (this.ItmeinObjectType == "msg")
                        this.node8 = str1;
                    if (this.ItmeinObjectType == "note")
                        this.node8 = str2;
                    if (this.node8.Contains("\""))
                        this.node8 = this.node8.Replace("\"", "");
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Fills the same nine fields from a QNAP Turbo NAS line. Its fields are "Label: value,"
        /// pairs rather than key=value pairs.
        /// </summary>
        public void ParseJsonOutPutMessageForQNAPTurboNASDevice(string message, string Message)
        {
            try
            {
                // Cleared up front so unmapped or missing fields come out as "".
                this.node1 = this.node2 = this.node3 = this.node4 = this.node5 = this.node6 = this.node7 = this.node8 = this.node9 = "";

                string ownerOfItem1 = "";
                string sourceIpOfOwner = "";
                string sourcecomputerName = "";
                string connectionType = "";
                string accesedResource = "";
                string fileAction = "";
                string fileApplication = "";
                string activityCategory = "";
                string content = "";
                bool datetimeFormatted = false;
                string fileTimeAndDate = "";
                string[] strArray2;
                string hostname = "";

                // The inner try covers all parsing. The outer one only catches what escapes it, so
                // both end silently with whatever was set.
                try
                {
                    // This first split is used only for the header: severity, date and hostname.
                    string[] strArray = message.Split(new string[1] { " " }, StringSplitOptions.RemoveEmptyEntries);

                    // This block decides between two header layouts. If any step throws, the line
                    // is treated as undated and the hostname is taken from token 1.
                    try
                    {
                        if (strArray[0].Contains("\""))
                            strArray[0] = strArray[0].Replace("\"", "");
                        string s = strArray[0];
                        if (strArray[0].Contains("<"))
                        {
                            int num1 = strArray[0].IndexOf('>', 0);
                            string s1 = s.Substring(0, num1);
                            string str4 = s1.Remove(0, 1);
                            // Same priority decoding as the other parsers: "<134>Jan" gives 134
                            // and leaves "Jan" in token 0.
                            this.node9 = this.GetSeverity(int.Parse(str4));
                            strArray[0] = strArray[0].Substring(num1 + 1);
                        }
                        else
                            this.node9 = "Medium";
                        string dateAndTime = strArray[0] + " " + strArray[1];
                        if (dateAndTime.Contains("\""))
                            dateAndTime = dateAndTime.Replace("\"", "");
                        // The result is discarded. Parse serves only as a check that tokens 0 and
                        // 1 form a date, throwing into the catch otherwise.
                        DateTime.Parse(dateAndTime);
                        if (strArray[0].Contains("\""))
                            strArray[0] = strArray[0].Replace("\"", "");
                        string[] abbreviatedMonthNames = CultureInfo.CurrentCulture.DateTimeFormat.AbbreviatedMonthNames;
                        TextInfo textInfo = new CultureInfo("en-US", false).TextInfo;
                        // Title-cases the month token so it can match the abbreviated names, for
                        // example "JAN" becomes "Jan".
                        string monthName1 = textInfo.ToTitleCase(strArray[0].ToLower());
                        // The lookup uses the current culture's month names and adds 1, so "Jan"
                        // gives 1.
                        int monthIndex = Array.IndexOf<string>(abbreviatedMonthNames, monthName1) + 1;
                        // The "0#" format pads to two digits: 1 becomes "01" and 12 stays "12".
                        string monthNumber = monthIndex.ToString("0#");
                        // This builds year-MM-day time, for example year + "-01-" + "5" + " " +
                        // "10:20:30". The day token is not padded.
                        var date = year + "-" + monthNumber + "-" + strArray[1] + " " + strArray[2];
                        fileTimeAndDate = date;
                        datetimeFormatted = true;
                        // In the dated layout tokens 0 to 2 are month, day and time, so the
                        // hostname is token 3.
                        hostname = strArray[3];
                    }
                    catch (Exception ex)
                    {
                        // In the undated layout the hostname is taken as token 1.
                        hostname = strArray[1];
                    }

                    if (message.Contains("Users:"))
                    {
                        string str4 = "Users:";
                        // Labelled values run from after the label up to the next comma, and are
                        // then stripped of quotes and trimmed. A label with no comma after it
                        // throws into the catch.
                        int num1 = message.IndexOf(str4) + str4.Length;
                        int num2 = message.IndexOf(",", num1 + 1);
                        ownerOfItem1 = message.Substring(num1, num2 - num1);
                        if (ownerOfItem1.Contains("\""))
                            ownerOfItem1 = ownerOfItem1.Replace("\"", "");
                        ownerOfItem1 = ownerOfItem1.Trim();
                    }

                    if (message.Contains("Source IP:"))
                    {
                        string str4 = "Source IP:";
                        int num1 = message.IndexOf(str4) + str4.Length;
                        int num2 = message.IndexOf(",", num1 + 1);
                        sourceIpOfOwner = message.Substring(num1, num2 - num1);
                        if (sourceIpOfOwner.Contains("\""))
                            sourceIpOfOwner = sourceIpOfOwner.Replace("\"", "");
                        sourceIpOfOwner = sourceIpOfOwner.Trim();
                    }

                    if (message.Contains("Computer name:"))
                    {
                        string str4 = "Computer name:";
                        int num1 = message.IndexOf(str4) + str4.Length;
                        int num2 = message.IndexOf(",", num1 + 1);
                        sourcecomputerName = message.Substring(num1, num2 - num1);
                        if (sourcecomputerName.Contains("\""))
                            sourcecomputerName = sourcecomputerName.Replace("\"", "");
                        sourcecomputerName = sourcecomputerName.Trim();
                    }

                    if (message.Contains("Connection type:"))
                    {
                        string str4 = "Connection type:";
                        int num1 = message.IndexOf(str4) + str4.Length;
                        int num2 = message.IndexOf(",", num1 + 1);
                        connectionType = message.Substring(num1, num2 - num1);
                        if (connectionType.Contains("\""))
                            connectionType = connectionType.Replace("\"", "");
                        connectionType = connectionType.Trim();
                    }

                    if (message.Contains("Accessed resources:"))
                    {
                        string str4 = "Accessed resources:";
                        int num1 = message.IndexOf(str4) + str4.Length;
                        int num2 = message.IndexOf(",", num1 + 1);
                        accesedResource = message.Substring(num1, num2 - num1);
                        if (accesedResource.Contains("\""))
                            accesedResource = accesedResource.Replace("\"", "");
                        accesedResource = accesedResource.Trim();
                    }

                    if (message.Contains("Action:"))
                    {
                        string str4 = "Action:";
                        int num1 = message.IndexOf(str4) + str4.Length;
                        // Action is read to the end of the message, so it takes in everything that
                        // follows it, commas included.
                        fileAction = message.Substring(num1, message.Length - num1);
                        if (fileAction.Contains("\""))
                            fileAction = fileAction.Replace("\"", "");
                        fileAction = fileAction.Trim();
                    }

                    if (message.Contains("Application:"))
                    {
                        string str4 = "Application:";
                        int num1 = message.IndexOf(str4) + str4.Length;
                        int num2 = message.IndexOf(",", num1 + 1);
                        fileApplication = message.Substring(num1, num2 - num1);
                        if (fileApplication.Contains("\""))
                            fileApplication = fileApplication.Replace("\"", "");
                        fileApplication = fileApplication.Trim();
                    }

                    if (message.Contains("Category:"))
                    {
                        string str4 = "Category:";
                        int num1 = message.IndexOf(str4) + str4.Length;
                        int num2 = message.IndexOf(",", num1 + 1);
                        activityCategory = message.Substring(num1, num2 - num1);
                        if (activityCategory.Contains("\""))
                            activityCategory = activityCategory.Replace("\"", "");
                        activityCategory = activityCategory.Trim();
                    }

                    if (message.Contains("Content:"))
                    {
                        string str4 = "Content:";
                        int num1 = message.IndexOf(str4) + str4.Length;
                        // Like Action, Content runs to the end of the message.
                        content = message.Substring(num1, message.Length - num1);
                        if (content.Contains("\""))
                            content = content.Replace("\"", "");
                        content = content.Trim();
                    }

                    string[] separator = new string[1] { " " };
                    // The message is split again because token 0 of strArray was changed by the
                    // priority stripping above. strArray2 still has the "<n>" prefix.
                    strArray2 = message.Split(separator, StringSplitOptions.RemoveEmptyEntries);

                    if (this.ItemInWho != "N/A")
                    {
                        if (message.Contains(this.ItemInWho))
                        {
                            // The generic token lookup runs first. The label checks below override
                            // it for known labels, because those values may hold spaces or be
                            // followed by a comma.
                            int index = Array.IndexOf<string>(strArray2, this.ItemInWho);
                            this.node1 = strArray2[index + 1];
                        }
                        if (this.ItemInWho == "Users")
                            this.node1 = ownerOfItem1;
                        if (this.ItemInWho == "Source IP")
                            this.node1 = sourceIpOfOwner;
                        if (this.ItemInWho == "Computer name")
                            this.node1 = sourcecomputerName;
                        if (this.ItemInWho == "Connection type")
                            this.node1 = connectionType;
                        if (this.ItemInWho == "Accessed resources")
                            this.node1 = accesedResource;
                        if (this.ItemInWho == "Action")
                            this.node1 = fileAction;
                        if (this.ItemInWho == "Application")
                            this.node1 = fileApplication;
                        if (this.ItemInWho == "Category")
                            this.node1 = activityCategory;
                        if (this.ItemInWho == "Content")
                            this.node1 = content;
                        // "hostname" is a pseudo-field that takes the header hostname chosen
                        // above.
                        if (ItemInWho == "hostname")
                            node1 = hostname;

                        if (this.node1.Contains("\""))
                            this.node1 = this.node1.Replace("\"", "");
                    }

                    if (this.IteminWhen != "N/A")
                    {
                        // Without a formatted date the raw first token is used. When the header
                        // parsed as a date, the built year-MM-day string replaces it.
                        if (this.IteminWhen == "datetime")
                            this.node2 = strArray2[0];
                        if (datetimeFormatted)
                            this.node2 = fileTimeAndDate;
                        if (this.node2.Contains("\""))
                            this.node2 = this.node2.Replace("\"", "");

                        // When the header was dated, severity has already been set above.
                        // Otherwise the priority is decoded from the still-prefixed first token of
                        // strArray2.
                        if (!datetimeFormatted)
                        {
                            if (strArray2[0].Contains("<"))
                            {
                                int num1 = strArray2[0].IndexOf('>', 0);
                                string s = strArray2[0].Substring(0, num1);
                                string str4 = s.Remove(0, 1);
                                this.node9 = this.GetSeverity(int.Parse(str4));
                                // The same prefix length is cut from node2, so a raw "<134>Jan"
                                // becomes "Jan". This relies on node2 having been copied from that
                                // token just above.
                                this.node2 = this.node2.Remove(0, num1 + 1);
                                strArray2[0] = strArray2[0].Substring(num1 + 1);
                            }
                            else
                                this.node9 = "Medium";
                        }
                        // Reset after use so the flag cannot affect anything that runs later.
                        datetimeFormatted = false;
                    }

                    if (this.IteminWhat != "N/A")
                    {
                        if (message.Contains(this.IteminWhat))
                        {
                            int index = Array.IndexOf<string>(strArray2, this.IteminWhat);
                            this.node3 = strArray2[index + 1];
                        }
                        if (this.IteminWhat == "Users")
                            this.node3 = ownerOfItem1;
                        if (this.IteminWhat == "Source IP")
                            this.node3 = sourceIpOfOwner;
                        if (this.IteminWhat == "Computer name")
                            this.node3 = sourcecomputerName;
                        if (this.IteminWhat == "Connection type")
                            this.node3 = connectionType;
                        if (this.IteminWhat == "Accessed resources")
                            this.node3 = accesedResource;
                        if (this.IteminWhat == "Action")
                            this.node3 = fileAction;
                        if (this.IteminWhat == "Application")
                            this.node3 = fileApplication;
                        if (this.IteminWhat == "Category")
                            this.node3 = activityCategory;
                        if (this.IteminWhat == "Content")
                            this.node3 = content;
                        if (IteminWhat == "hostname")
                            node3 = hostname;

                        if (this.node3.Contains("\""))
                            this.node3 = this.node3.Replace("\"", "");
                        // This check runs after the quote stripping, so the full raw line, trimmed
                        // of trailing CR/LF, is stored with its quotes intact.
                        if (this.IteminWhat.Contains("CompleteSysLogMessage"))
                        {
                            this.node3 = Message;
                            this.node3 = this.node3.ToString().TrimEnd(Environment.NewLine.ToCharArray());
                        }
                    }

                    if (this.IteminWhere != "N/A")
                    {
                        if (message.Contains(this.IteminWhere))
                        {
                            int index = Array.IndexOf<string>(strArray2, this.IteminWhere);
                            this.node4 = strArray2[index + 1];
                        }
                        if (this.IteminWhere == "Users")
                            this.node4 = ownerOfItem1;
                        if (this.IteminWhere == "Source IP")
                            this.node4 = sourceIpOfOwner;
                        if (this.IteminWhere == "Computer name")
                            this.node4 = sourcecomputerName;
                        if (this.IteminWhere == "Connection type")
                            this.node4 = connectionType;
                        if (this.IteminWhere == "Accessed resources")
                            this.node4 = accesedResource;
                        if (this.IteminWhere == "Action")
                            this.node4 = fileAction;
                        if (this.IteminWhere == "Application")
                            this.node4 = fileApplication;
                        if (this.IteminWhere == "Category")
                            this.node4 = activityCategory;
                        if (this.IteminWhere == "Content")
                            this.node4 = content;
                        // Each of the remaining target fields follows the same override order: the
                        // token after the label first, then the comma-delimited label value, then
                        // hostname.
                        if (IteminWhere == "hostname")
                            node4 = hostname;
                        if (this.node4.Contains("\""))
                            this.node4 = this.node4.Replace("\"", "");
                    }

                    if (this.IteminFrom != "N/A")
                    {
                        if (message.Contains(this.IteminFrom))
                        {
                            int index = Array.IndexOf<string>(strArray2, this.IteminFrom);
                            this.node5 = strArray2[index + 1];
                        }
                        if (this.IteminFrom == "Users")
                            this.node5 = ownerOfItem1;
                        if (this.IteminFrom == "Source IP")
                            this.node5 = sourceIpOfOwner;
                        if (this.IteminFrom == "Computer name")
                            this.node5 = sourcecomputerName;
                        if (this.IteminFrom == "Connection type")
                            this.node5 = connectionType;
                        if (this.IteminFrom == "Accessed resources")
                            this.node5 = accesedResource;
                        if (this.IteminFrom == "Action")
                            this.node5 = fileAction;
                        if (this.IteminFrom == "Application")
                            this.node5 = fileApplication;
                        if (this.IteminFrom == "Category")
                            this.node5 = activityCategory;
                        if (this.IteminFrom == "Content")
                            this.node5 = content;
                        if (IteminFrom == "hostname")
                            node5 = hostname;
                        if (this.node5.Contains("\""))
                            this.node5 = this.node5.Replace("\"", "");
                    }

                    if (this.IteminOperation != "N/A")
                    {
                        if (message.Contains(this.IteminOperation))
                        {
                            int index = Array.IndexOf<string>(strArray2, this.IteminOperation);
                            this.node6 = strArray2[index + 1];
                        }
                        if (this.IteminOperation == "Users")
                            this.node6 = ownerOfItem1;
                        if (this.IteminOperation == "Source IP")
                            this.node6 = sourceIpOfOwner;
                        if (this.IteminOperation == "Computer name")
                            this.node6 = sourcecomputerName;
                        if (this.IteminOperation == "Connection type")
                            this.node6 = connectionType;
                        if (this.IteminOperation == "Accessed resources")
                            this.node6 = accesedResource;
                        if (this.IteminOperation == "Action")
                            this.node6 = fileAction;
                        if (this.IteminOperation == "Application")
                            this.node6 = fileApplication;
                        if (this.IteminOperation == "Category")
                            this.node6 = activityCategory;
                        if (this.IteminOperation == "Content")
                            this.node6 = content;
                        if (IteminOperation == "hostname")
                            node6 = hostname;
                        if (this.node6.Contains("\""))
                            this.node6 = this.node6.Replace("\"", "");
                    }

                    if (this.IteminObjectName != "N/A")
                    {
                        if (message.Contains(this.IteminObjectName))
                        {
                            int index = Array.IndexOf<string>(strArray2, this.IteminObjectName);
                            this.node7 = strArray2[index + 1];
                        }
                        if (this.IteminObjectName == "Users")
                            this.node7 = ownerOfItem1;
                        if (this.IteminObjectName == "Source IP")
                            this.node7 = sourceIpOfOwner;
                        if (this.IteminObjectName == "Computer name")
                            this.node7 = sourcecomputerName;
                        if (this.IteminObjectName == "Connection type")
                            this.node7 = connectionType;
                        if (this.IteminObjectName == "Accessed resources")
                            this.node7 = accesedResource;
                        if (this.IteminObjectName == "Action")
                            this.node7 = fileAction;
                        if (this.IteminObjectName == "Application")
                            this.node7 = fileApplication;
                        if (this.IteminObjectName == "Category")
                            this.node7 = activityCategory;
                        if (this.IteminObjectName == "Content")
                            this.node7 = content;
                        if (IteminObjectName == "hostname")
                            node7 = hostname;
                        if (this.node7.Contains("\""))
                            this.node7 = this.node7.Replace("\"", "");
                    }

                    if (this.ItmeinObjectType != "N/A")
                    {
                        if (message.Contains(this.ItmeinObjectType))
                        {
                            int index = Array.IndexOf<string>(strArray2, this.ItmeinObjectType);
                            this.node8 = strArray2[index + 1];
                        }
                        if (this.ItmeinObjectType == "Users")
                            this.node8 = ownerOfItem1;
                        if (this.ItmeinObjectType == "Source IP")
                            this.node8 = sourceIpOfOwner;
                        if (this.ItmeinObjectType == "Computer name")
                            this.node8 = sourcecomputerName;
                        if (this.ItmeinObjectType == "Connection type")
                            this.node8 = connectionType;
                        if (this.ItmeinObjectType == "Accessed resources")
                            this.node8 = accesedResource;
                        if (this.ItmeinObjectType == "Action")
                            this.node8 = fileAction;
                        if (this.ItmeinObjectType == "Application")
                            this.node8 = fileApplication;
                        if (this.ItmeinObjectType == "Category")
                            this.node8 = activityCategory;
                        if (this.ItmeinObjectType == "Content")
                            this.node8 = content;
                        if (ItmeinObjectType == "hostname")
                            node8 = hostname;
                        if (this.node8.Contains("\""))
                            this.node8 = this.node8.Replace("\"", "");
                    }
                }
                catch (Exception ex)
                {
                }
            }
            catch (Exception ex)
            {
            }
        }
    }
}
