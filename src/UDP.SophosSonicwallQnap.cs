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
        /// Fills nodeWho..nodeSeverity from one Sophos XG line as mapped by ItemInWho..ItemInObjectType.
        /// "message" is parsed; "Message" is used only for the CompleteSysLogMessage mapping.
        /// </summary>
        public void ParseJsonOutPutMessageForSophosXGDevice(string message, string Message)
        {
            // Any exception ends parsing and is swallowed. Fields filled before the failure keep
            // their values, and the rest stay "".
            try
            {
                // All nine fields are cleared first, so anything not mapped or not found comes out
                // as "" rather than a value left over from the previous message.
                this.nodeWho = this.nodeWhen = this.nodeWhat = this.nodeWhere = this.nodeFrom = this.nodeOperation = this.nodeObjectName = this.nodeObjectType = this.nodeSeverity = "";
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
                        this.nodeWho = strArray[index + 1];
                        // Quoted keys override the token value with the value read by key, so a
                        // value with spaces is kept whole.
                        if (this.ItemInWho == "msg")
                            this.nodeWho = str1;
                        if (this.ItemInWho == "user")
                            this.nodeWho = str2;
                        if (this.ItemInWho == "log_type")
                            this.nodeWho = str3;
                    }
                    if (this.nodeWho.Contains("\""))
                        this.nodeWho = this.nodeWho.Replace("\"", "");
                }
                if (this.ItemInWhen != "N/A")
                {
                    // For Sophos the timestamp is taken from fixed token positions 3 and 5, joined
                    // by a space.
                    if (this.ItemInWhen == "datetime")
                    {
                        this.nodeWhen = strArray[3] + " " + strArray[5];
                    }
                    if (this.nodeWhen.Contains("\""))
                        this.nodeWhen = this.nodeWhen.Replace("\"", "");
                    // Severity is worked out only inside the When block, so nodeSeverity stays "" when
                    // When is mapped to N/A.
                    if (strArray[0].Contains("<"))
                    {
                        // Example: for "<134>x", '>' is at index 4, Substring(0,4) is "<134", and
                        // Remove(0,1) leaves "134", which is passed to GetSeverity as 134.
                        int num1 = strArray[0].IndexOf('>', 0);
                        string s = strArray[0].Substring(0, num1);
                        string str4 = s.Remove(0, 1);
                        this.nodeSeverity = this.GetSeverity(int.Parse(str4));
                        // Strips the priority prefix from the first token so later lookups see the
                        // bare token. It runs after nodeWhen is read, which uses positions 3 and 5.
                        strArray[0] = strArray[0].Substring(num1 + 1);
                    }
                    else
                        this.nodeSeverity = "Medium";
                }
                if (this.ItemInWhat != "N/A")
                {
                    if (message.Contains(this.ItemInWhat))
                    {
                        int index = Array.IndexOf<string>(strArray, this.ItemInWhat);
                        this.nodeWhat = strArray[index + 1];
                        if (this.ItemInWhat == "msg")
                            this.nodeWhat = str1;
                        if (this.ItemInWhat == "user")
                            this.nodeWhat = str2;
                        if (this.ItemInWhat == "log_type")
                            this.nodeWhat = str3;
                        if (this.nodeWhat.Contains("\""))
                            this.nodeWhat = this.nodeWhat.Replace("\"", "");
                    }
                    // CompleteSysLogMessage replaces any earlier What value with the whole second
                    // argument.
                    if (this.ItemInWhat.Contains("CompleteSysLogMessage"))
                    {
                        this.nodeWhat = Message;
                        // TrimEnd takes a char set, so any trailing run of CR and LF characters is
                        // removed, not just one newline sequence.
                        this.nodeWhat = this.nodeWhat.TrimEnd(Environment.NewLine.ToCharArray());
                    }
                }
                if (this.ItemInWhere != "N/A" && message.Contains(this.ItemInWhere))
                {
                    int index = Array.IndexOf<string>(strArray, this.ItemInWhere);
                    this.nodeWhere = strArray[index + 1];
                    if (this.ItemInWhere == "msg")
                        this.nodeWhere = str1;
                    if (this.ItemInWhere == "user")
                        this.nodeWhere = str2;
                    if (this.ItemInWhere == "log_type")
                        this.nodeWhere = str3;
                    if (this.nodeWhere.Contains("\""))
                        this.nodeWhere = this.nodeWhere.Replace("\"", "");
                }
                if ((this.ItemInFrom != "N/A" && message.Contains(this.ItemInFrom)))
                {
                    int index = Array.IndexOf<string>(strArray, this.ItemInFrom);
                    this.nodeFrom = strArray[index + 1];
                    if (this.ItemInFrom == "msg")
                        this.nodeFrom = str1;
                    if (this.ItemInFrom == "user")
                        this.nodeFrom = str2;
                    if (this.ItemInFrom == "log_type")
                        this.nodeFrom = str3;
                    if (this.nodeFrom.Contains("\""))
                        this.nodeFrom = this.nodeFrom.Replace("\"", "");
                }
                if ((this.ItemInOperation != "N/A" && message.Contains(this.ItemInOperation)))
                {
                    int index = Array.IndexOf<string>(strArray, this.ItemInOperation);
                    this.nodeOperation = strArray[index + 1];
                    if (this.ItemInOperation == "msg")
                        this.nodeOperation = str1;
                    if (this.ItemInOperation == "user")
                        this.nodeOperation = str2;
                    if (this.ItemInOperation == "log_type")
                        this.nodeOperation = str3;
                    if (this.nodeOperation.Contains("\""))
                        this.nodeOperation = this.nodeOperation.Replace("\"", "");
                }
                if ((this.ItemInObjectName != "N/A" && message.Contains(this.ItemInObjectName)))
                {
                    int index = Array.IndexOf<string>(strArray, this.ItemInObjectName);
                    this.nodeObjectName = strArray[index + 1];
                    if (this.ItemInObjectName == "msg")
                        this.nodeObjectName = str1;
                    if (this.ItemInObjectName == "user")
                        this.nodeObjectName = str2;
                    if (this.ItemInObjectName == "log_type")
                        this.nodeObjectName = str3;
                    if (this.nodeObjectName.Contains("\""))
                        this.nodeObjectName = this.nodeObjectName.Replace("\"", "");
                }
                if ((this.ItemInObjectType != "N/A" && message.Contains(this.ItemInObjectType)))
                {
                    int index = Array.IndexOf<string>(strArray, this.ItemInObjectType);
                    this.nodeObjectType = strArray[index + 1];
                    if (this.ItemInObjectType == "msg")
                        this.nodeObjectType = str1;
                    if (this.ItemInObjectType == "user")
                        this.nodeObjectType = str2;
                    if (this.ItemInObjectType == "log_type")
                        this.nodeObjectType = str3;
                    if (this.nodeObjectType.Contains("\""))
                        this.nodeObjectType = this.nodeObjectType.Replace("\"", "");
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
                this.nodeWho = this.nodeWhen = this.nodeWhat = this.nodeWhere = this.nodeFrom = this.nodeOperation = this.nodeObjectName = this.nodeObjectType = this.nodeSeverity = "";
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
                        this.nodeWho = strArray[index + 1];
                        if (this.ItemInWho == "msg")
                            this.nodeWho = str1;
                        if (this.ItemInWho == "note")
                            this.nodeWho = str2;
                    }
                    if (this.nodeWho.Contains("\""))
                        this.nodeWho = this.nodeWho.Replace("\"", "");
                }
                if (this.ItemInWhen != "N/A")
                {
                    if (this.ItemInWhen == "datetime")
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
                            nodeWhen = strArray[5] + " " + strArray[6];
                        }
                        // When both candidates parse, the 6+7 pair wins because it is assigned
                        // last. When neither parses, nodeWhen stays "".
                        if (DateTime.TryParse(s2, out dateTime))
                        {
                            nodeWhen = strArray[6] + " " + strArray[7];
                        }
                    }
                    if (this.nodeWhen.Contains("\""))
                        this.nodeWhen = this.nodeWhen.Replace("\"", "");
                    // The priority is parsed the same way as in the Sophos parser. "<134>" gives
                    // 134 for GetSeverity, and without "<" the severity is Medium.
                    if (strArray[0].Contains("<"))
                    {
                        int num1 = strArray[0].IndexOf('>', 0);
                        string s = strArray[0].Substring(0, num1);
                        string str3 = s.Remove(0, 1);
                        this.nodeSeverity = this.GetSeverity(int.Parse(str3));
                        strArray[0] = strArray[0].Substring(num1 + 1);
                    }
                    else
                        this.nodeSeverity = "Medium";
                }
                if (this.ItemInWhat != "N/A")
                {
                    if (message.Contains(this.ItemInWhat))
                    {
                        int index = Array.IndexOf<string>(strArray, this.ItemInWhat);
                        this.nodeWhat = strArray[index + 1];
                        if (this.ItemInWhat == "msg")
                            this.nodeWhat = str1;
                        if (this.ItemInWhat == "note")
                            this.nodeWhat = str2;
                        if (this.nodeWhat.Contains("\""))
                            this.nodeWhat = this.nodeWhat.Replace("\"", "");
                    }
                    // The whole raw line is used instead of a field, with trailing CR/LF
                    // characters trimmed.
                    if (this.ItemInWhat.Contains("CompleteSysLogMessage"))
                    {
                        this.nodeWhat = Message;
                        this.nodeWhat = this.nodeWhat.TrimEnd(Environment.NewLine.ToCharArray());
                    }
                }
                if (this.ItemInWhere != "N/A" && message.Contains(this.ItemInWhere))
                {
                    int index = Array.IndexOf<string>(strArray, this.ItemInWhere);
                    this.nodeWhere = strArray[index + 1];
                    if (this.ItemInWhere == "msg")
                        this.nodeWhere = str1;
                    if (this.ItemInWhere == "note")
                        this.nodeWhere = str2;
                    if (this.nodeWhere.Contains("\""))
                        this.nodeWhere = this.nodeWhere.Replace("\"", "");
                }
                if ((this.ItemInFrom != "N/A" && message.Contains(this.ItemInFrom)))
                {
                    int index = Array.IndexOf<string>(strArray, this.ItemInFrom);
                    this.nodeFrom = strArray[index + 1];
                    if (this.ItemInFrom == "msg")
                        this.nodeFrom = str1;
                    if (this.ItemInFrom == "note")
                        this.nodeFrom = str2;
                    if (this.nodeFrom.Contains("\""))
                        this.nodeFrom = this.nodeFrom.Replace("\"", "");
                }
                if ((this.ItemInOperation != "N/A" && message.Contains(this.ItemInOperation)))
                {
                    int index = Array.IndexOf<string>(strArray, this.ItemInOperation);
                    this.nodeOperation = strArray[index + 1];
                    if (this.ItemInOperation == "msg")
                        this.nodeOperation = str1;
                    if (this.ItemInOperation == "note")
                        this.nodeOperation = str2;
                    if (this.nodeOperation.Contains("\""))
                        this.nodeOperation = this.nodeOperation.Replace("\"", "");
                }
                if ((this.ItemInObjectName != "N/A" && message.Contains(this.ItemInObjectName)))
                {
                    int index = Array.IndexOf<string>(strArray, this.ItemInObjectName);
                    this.nodeObjectName = strArray[index + 1];
                    if (this.ItemInObjectName == "msg")
                        this.nodeObjectName = str1;
                    if (this.ItemInObjectName == "note")
                        this.nodeObjectName = str2;
                    if (this.nodeObjectName.Contains("\""))
                        this.nodeObjectName = this.nodeObjectName.Replace("\"", "");
                }
                if ((this.ItemInObjectType != "N/A" && message.Contains(this.ItemInObjectType)))
                {
                    int index = Array.IndexOf<string>(strArray, this.ItemInObjectType);
                    this.nodeObjectType = strArray[index + 1];
                    if (this.ItemInObjectType == "msg")
                        this.nodeObjectType = str1;
                    if (this.ItemInObjectType == "note")
                        this.nodeObjectType = str2;
                    if (this.nodeObjectType.Contains("\""))
                        this.nodeObjectType = this.nodeObjectType.Replace("\"", "");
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
                this.nodeWho = this.nodeWhen = this.nodeWhat = this.nodeWhere = this.nodeFrom = this.nodeOperation = this.nodeObjectName = this.nodeObjectType = this.nodeSeverity = "";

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
                            this.nodeSeverity = this.GetSeverity(int.Parse(str4));
                            strArray[0] = strArray[0].Substring(num1 + 1);
                        }
                        else
                            this.nodeSeverity = "Medium";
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
                            this.nodeWho = strArray2[index + 1];
                        }
                        if (this.ItemInWho == "Users")
                            this.nodeWho = ownerOfItem1;
                        if (this.ItemInWho == "Source IP")
                            this.nodeWho = sourceIpOfOwner;
                        if (this.ItemInWho == "Computer name")
                            this.nodeWho = sourcecomputerName;
                        if (this.ItemInWho == "Connection type")
                            this.nodeWho = connectionType;
                        if (this.ItemInWho == "Accessed resources")
                            this.nodeWho = accesedResource;
                        if (this.ItemInWho == "Action")
                            this.nodeWho = fileAction;
                        if (this.ItemInWho == "Application")
                            this.nodeWho = fileApplication;
                        if (this.ItemInWho == "Category")
                            this.nodeWho = activityCategory;
                        if (this.ItemInWho == "Content")
                            this.nodeWho = content;
                        // "hostname" is a pseudo-field that takes the header hostname chosen
                        // above.
                        if (ItemInWho == "hostname")
                            nodeWho = hostname;

                        if (this.nodeWho.Contains("\""))
                            this.nodeWho = this.nodeWho.Replace("\"", "");
                    }

                    if (this.ItemInWhen != "N/A")
                    {
                        // Without a formatted date the raw first token is used. When the header
                        // parsed as a date, the built year-MM-day string replaces it.
                        if (this.ItemInWhen == "datetime")
                            this.nodeWhen = strArray2[0];
                        if (datetimeFormatted)
                            this.nodeWhen = fileTimeAndDate;
                        if (this.nodeWhen.Contains("\""))
                            this.nodeWhen = this.nodeWhen.Replace("\"", "");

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
                                this.nodeSeverity = this.GetSeverity(int.Parse(str4));
                                // The same prefix length is cut from nodeWhen, so a raw "<134>Jan"
                                // becomes "Jan". This relies on nodeWhen having been copied from that
                                // token just above.
                                this.nodeWhen = this.nodeWhen.Remove(0, num1 + 1);
                                strArray2[0] = strArray2[0].Substring(num1 + 1);
                            }
                            else
                                this.nodeSeverity = "Medium";
                        }
                        // Reset after use so the flag cannot affect anything that runs later.
                        datetimeFormatted = false;
                    }

                    if (this.ItemInWhat != "N/A")
                    {
                        if (message.Contains(this.ItemInWhat))
                        {
                            int index = Array.IndexOf<string>(strArray2, this.ItemInWhat);
                            this.nodeWhat = strArray2[index + 1];
                        }
                        if (this.ItemInWhat == "Users")
                            this.nodeWhat = ownerOfItem1;
                        if (this.ItemInWhat == "Source IP")
                            this.nodeWhat = sourceIpOfOwner;
                        if (this.ItemInWhat == "Computer name")
                            this.nodeWhat = sourcecomputerName;
                        if (this.ItemInWhat == "Connection type")
                            this.nodeWhat = connectionType;
                        if (this.ItemInWhat == "Accessed resources")
                            this.nodeWhat = accesedResource;
                        if (this.ItemInWhat == "Action")
                            this.nodeWhat = fileAction;
                        if (this.ItemInWhat == "Application")
                            this.nodeWhat = fileApplication;
                        if (this.ItemInWhat == "Category")
                            this.nodeWhat = activityCategory;
                        if (this.ItemInWhat == "Content")
                            this.nodeWhat = content;
                        if (ItemInWhat == "hostname")
                            nodeWhat = hostname;

                        if (this.nodeWhat.Contains("\""))
                            this.nodeWhat = this.nodeWhat.Replace("\"", "");
                        // This check runs after the quote stripping, so the full raw line, trimmed
                        // of trailing CR/LF, is stored with its quotes intact.
                        if (this.ItemInWhat.Contains("CompleteSysLogMessage"))
                        {
                            this.nodeWhat = Message;
                            this.nodeWhat = this.nodeWhat.TrimEnd(Environment.NewLine.ToCharArray());
                        }
                    }

                    if (this.ItemInWhere != "N/A")
                    {
                        if (message.Contains(this.ItemInWhere))
                        {
                            int index = Array.IndexOf<string>(strArray2, this.ItemInWhere);
                            this.nodeWhere = strArray2[index + 1];
                        }
                        if (this.ItemInWhere == "Users")
                            this.nodeWhere = ownerOfItem1;
                        if (this.ItemInWhere == "Source IP")
                            this.nodeWhere = sourceIpOfOwner;
                        if (this.ItemInWhere == "Computer name")
                            this.nodeWhere = sourcecomputerName;
                        if (this.ItemInWhere == "Connection type")
                            this.nodeWhere = connectionType;
                        if (this.ItemInWhere == "Accessed resources")
                            this.nodeWhere = accesedResource;
                        if (this.ItemInWhere == "Action")
                            this.nodeWhere = fileAction;
                        if (this.ItemInWhere == "Application")
                            this.nodeWhere = fileApplication;
                        if (this.ItemInWhere == "Category")
                            this.nodeWhere = activityCategory;
                        if (this.ItemInWhere == "Content")
                            this.nodeWhere = content;
                        // Each of the remaining target fields follows the same override order: the
                        // token after the label first, then the comma-delimited label value, then
                        // hostname.
                        if (ItemInWhere == "hostname")
                            nodeWhere = hostname;
                        if (this.nodeWhere.Contains("\""))
                            this.nodeWhere = this.nodeWhere.Replace("\"", "");
                    }

                    if (this.ItemInFrom != "N/A")
                    {
                        if (message.Contains(this.ItemInFrom))
                        {
                            int index = Array.IndexOf<string>(strArray2, this.ItemInFrom);
                            this.nodeFrom = strArray2[index + 1];
                        }
                        if (this.ItemInFrom == "Users")
                            this.nodeFrom = ownerOfItem1;
                        if (this.ItemInFrom == "Source IP")
                            this.nodeFrom = sourceIpOfOwner;
                        if (this.ItemInFrom == "Computer name")
                            this.nodeFrom = sourcecomputerName;
                        if (this.ItemInFrom == "Connection type")
                            this.nodeFrom = connectionType;
                        if (this.ItemInFrom == "Accessed resources")
                            this.nodeFrom = accesedResource;
                        if (this.ItemInFrom == "Action")
                            this.nodeFrom = fileAction;
                        if (this.ItemInFrom == "Application")
                            this.nodeFrom = fileApplication;
                        if (this.ItemInFrom == "Category")
                            this.nodeFrom = activityCategory;
                        if (this.ItemInFrom == "Content")
                            this.nodeFrom = content;
                        if (ItemInFrom == "hostname")
                            nodeFrom = hostname;
                        if (this.nodeFrom.Contains("\""))
                            this.nodeFrom = this.nodeFrom.Replace("\"", "");
                    }

                    if (this.ItemInOperation != "N/A")
                    {
                        if (message.Contains(this.ItemInOperation))
                        {
                            int index = Array.IndexOf<string>(strArray2, this.ItemInOperation);
                            this.nodeOperation = strArray2[index + 1];
                        }
                        if (this.ItemInOperation == "Users")
                            this.nodeOperation = ownerOfItem1;
                        if (this.ItemInOperation == "Source IP")
                            this.nodeOperation = sourceIpOfOwner;
                        if (this.ItemInOperation == "Computer name")
                            this.nodeOperation = sourcecomputerName;
                        if (this.ItemInOperation == "Connection type")
                            this.nodeOperation = connectionType;
                        if (this.ItemInOperation == "Accessed resources")
                            this.nodeOperation = accesedResource;
                        if (this.ItemInOperation == "Action")
                            this.nodeOperation = fileAction;
                        if (this.ItemInOperation == "Application")
                            this.nodeOperation = fileApplication;
                        if (this.ItemInOperation == "Category")
                            this.nodeOperation = activityCategory;
                        if (this.ItemInOperation == "Content")
                            this.nodeOperation = content;
                        if (ItemInOperation == "hostname")
                            nodeOperation = hostname;
                        if (this.nodeOperation.Contains("\""))
                            this.nodeOperation = this.nodeOperation.Replace("\"", "");
                    }

                    if (this.ItemInObjectName != "N/A")
                    {
                        if (message.Contains(this.ItemInObjectName))
                        {
                            int index = Array.IndexOf<string>(strArray2, this.ItemInObjectName);
                            this.nodeObjectName = strArray2[index + 1];
                        }
                        if (this.ItemInObjectName == "Users")
                            this.nodeObjectName = ownerOfItem1;
                        if (this.ItemInObjectName == "Source IP")
                            this.nodeObjectName = sourceIpOfOwner;
                        if (this.ItemInObjectName == "Computer name")
                            this.nodeObjectName = sourcecomputerName;
                        if (this.ItemInObjectName == "Connection type")
                            this.nodeObjectName = connectionType;
                        if (this.ItemInObjectName == "Accessed resources")
                            this.nodeObjectName = accesedResource;
                        if (this.ItemInObjectName == "Action")
                            this.nodeObjectName = fileAction;
                        if (this.ItemInObjectName == "Application")
                            this.nodeObjectName = fileApplication;
                        if (this.ItemInObjectName == "Category")
                            this.nodeObjectName = activityCategory;
                        if (this.ItemInObjectName == "Content")
                            this.nodeObjectName = content;
                        if (ItemInObjectName == "hostname")
                            nodeObjectName = hostname;
                        if (this.nodeObjectName.Contains("\""))
                            this.nodeObjectName = this.nodeObjectName.Replace("\"", "");
                    }

                    if (this.ItemInObjectType != "N/A")
                    {
                        if (message.Contains(this.ItemInObjectType))
                        {
                            int index = Array.IndexOf<string>(strArray2, this.ItemInObjectType);
                            this.nodeObjectType = strArray2[index + 1];
                        }
                        if (this.ItemInObjectType == "Users")
                            this.nodeObjectType = ownerOfItem1;
                        if (this.ItemInObjectType == "Source IP")
                            this.nodeObjectType = sourceIpOfOwner;
                        if (this.ItemInObjectType == "Computer name")
                            this.nodeObjectType = sourcecomputerName;
                        if (this.ItemInObjectType == "Connection type")
                            this.nodeObjectType = connectionType;
                        if (this.ItemInObjectType == "Accessed resources")
                            this.nodeObjectType = accesedResource;
                        if (this.ItemInObjectType == "Action")
                            this.nodeObjectType = fileAction;
                        if (this.ItemInObjectType == "Application")
                            this.nodeObjectType = fileApplication;
                        if (this.ItemInObjectType == "Category")
                            this.nodeObjectType = activityCategory;
                        if (this.ItemInObjectType == "Content")
                            this.nodeObjectType = content;
                        if (ItemInObjectType == "hostname")
                            nodeObjectType = hostname;
                        if (this.nodeObjectType.Contains("\""))
                            this.nodeObjectType = this.nodeObjectType.Replace("\"", "");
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
