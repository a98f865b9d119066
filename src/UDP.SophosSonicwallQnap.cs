/*
 * Turns one syslog text line into nine node* string fields, the last being nodeSeverity, using
 * three parsers for three line layouts. The ItemIn* mapping fields name which key in the line
 * feeds which output, and the value "N/A" leaves an output unmapped. Each parser clears the
 * outputs, pulls out values that can contain spaces by their own delimiters, and splits the line
 * into tokens. For each mapped output it takes the token after the mapped key, or a pre-extracted
 * value where the key is one of the known multi-word fields. A leading "<n>" priority prefix goes
 * through GetSeverity, with "Medium" when there is none, and every exception is swallowed, so a
 * failure partway leaves later fields empty.
 */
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
            // The catch is empty. Any exception, such as a missing closing quote making IndexOf
            // return -1 and Substring throw, stops parsing at that point. The caller then sees
            // only the node fields set before the failure.
            try
            {
                // The outputs are instance fields shared across calls, so all nine are reset
                // first. A field that is unmapped, or whose key is absent from this line, then
                // reads "" instead of keeping the previous line's value.
                this.nodeWho = this.nodeWhen = this.nodeWhat = this.nodeWhere = this.nodeFrom = this.nodeOperation = this.nodeObjectName = this.nodeObjectType = this.nodeSeverity = "";
                // These three hold quoted values that may contain spaces. The generic token lookup
                // below would return only their first word, so outputs mapped to msg, user or
                // log_type take these values instead.
                string msgValue = "";
                string userValue = "";
                string logTypeValue = "";
                // The Contains test and IndexOf below both act on the first occurrence of the key
                // text in the whole line.
                if (message.Contains("msg="))
                {
                    string startString = "msg=";
                    // startIndex lands just after the equals sign, normally on the opening quote.
                    // The search for the closing quote starts one character later to step over it.
                    // Example: for msg="Login failed" the substring is the opening quote followed
                    // by Login failed, and the Replace below leaves Login failed.
                    int startIndex = message.IndexOf(startString) + startString.Length;
                    int endIndex = message.IndexOf("\"", startIndex + 1);
                    msgValue = message.Substring(startIndex, endIndex - startIndex);
                    // Substring keeps the opening quote, so this removes it together with any
                    // other quote characters inside the value.
                    if (msgValue.Contains("\""))
                    {
                        msgValue = msgValue.Replace("\"", "");
                    }
                }
                if (message.Contains("user="))
                {
                    string startString = "user=";
                    // Same extraction as msg. Because the search starts at startIndex + 1, an
                    // unquoted value ends at the next quote found anywhere later in the line.
                    int startIndex = message.IndexOf(startString) + startString.Length;
                    int endIndex = message.IndexOf("\"", startIndex + 1);
                    userValue = message.Substring(startIndex, endIndex - startIndex);
                    if (userValue.Contains("\""))
                    {
                        userValue = userValue.Replace("\"", "");
                    }
                }
                // If no quote follows the key, endIndex is -1, the length passed to Substring is
                // negative and it throws. The outer catch absorbs that before any mapped output is
                // filled, so all nine fields stay "".
                if (message.Contains("log_type="))
                {
                    string startString = "log_type=";
                    int startIndex = message.IndexOf(startString) + startString.Length;
                    int endIndex = message.IndexOf("\"", startIndex + 1);
                    logTypeValue = message.Substring(startIndex, endIndex - startIndex);
                    if (logTypeValue.Contains("\""))
                    {
                        logTypeValue = logTypeValue.Replace("\"", "");
                    }
                }
                // The line is cut on spaces and on the configured Seperator. When Seperator is the
                // text between a key and its value, the key becomes a token of its own and its
                // value the next token, which is what the Array.IndexOf lookups rely on.
                string[] separator = new string[2]
                {
          " ",
          this.Seperator
                };
                // RemoveEmptyEntries drops the empty pieces left by runs of separators. Token
                // positions therefore count only non-empty pieces, which matters for the fixed
                // positions used for the date.
                string[] tokens = message.Split(separator, StringSplitOptions.RemoveEmptyEntries);
                // The literal string N/A marks an output as unmapped and skips its whole block.
                if (this.ItemInWho != "N/A")
                {
                    // Contains is a substring test on the whole line, while Array.IndexOf then
                    // needs a token exactly equal to the key. The value is the token right after
                    // that token.
                    if (message.Contains(this.ItemInWho))
                    {
                        int index = Array.IndexOf(tokens, this.ItemInWho);
                        this.nodeWho = tokens[index + 1];
                        // For the three pre-extracted keys the single following token is replaced
                        // by the whole quoted value, so a value with several words is kept intact.
                        if (this.ItemInWho == "msg")
                            this.nodeWho = msgValue;
                        if (this.ItemInWho == "user")
                            this.nodeWho = userValue;
                        if (this.ItemInWho == "log_type")
                            this.nodeWho = logTypeValue;
                    }
                    // Quote stripping sits outside the Contains test, so it also runs on the empty
                    // string when the key is missing.
                    if (this.nodeWho.Contains("\""))
                        this.nodeWho = this.nodeWho.Replace("\"", "");
                }
                if (this.ItemInWhen != "N/A")
                {
                    // Only the mapping value datetime builds a date. Any other mapping that is not
                    // N/A leaves nodeWhen empty but still reaches the severity step below.
                    if (this.ItemInWhen == "datetime")
                    {
                        // The date is built from fixed token positions 3 and 5 joined by one
                        // space, with position 4 skipped, so it depends on the exact field order
                        // of this layout. A line with fewer than six tokens throws here, and the
                        // remaining outputs stay empty.
                        this.nodeWhen = tokens[3] + " " + tokens[5];
                    }
                    if (this.nodeWhen.Contains("\""))
                        this.nodeWhen = this.nodeWhen.Replace("\"", "");
                    // Severity is worked out only inside the When block, so nodeSeverity stays "" when
                    // When is mapped to N/A.
                    if (tokens[0].Contains("<"))
                    {
                        // Example: a first token <134>Jan gives priorityEnd 4. Substring(0, 4) is
                        // <134, Remove(0, 1) leaves 134, and int.Parse passes 134 to GetSeverity.
                        // A token with < but no > makes IndexOf return -1, and Substring throws.
                        int priorityEnd = tokens[0].IndexOf('>', 0);
                        string priority = tokens[0].Substring(0, priorityEnd).Remove(0, 1);
                        this.nodeSeverity = this.GetSeverity(int.Parse(priority));
                        // Strips the priority prefix from the first token so later lookups see the
                        // bare token. It runs after nodeWhen is read, which uses positions 3 and 5.
                        tokens[0] = tokens[0].Substring(priorityEnd + 1);
                    }
                    else
                        this.nodeSeverity = "Medium";
                }
                // nodeWhat is the only output that can also receive the whole raw line, through
                // the CompleteSysLogMessage mapping checked after the token lookup.
                if (this.ItemInWhat != "N/A")
                {
                    if (message.Contains(this.ItemInWhat))
                    {
                        // Lookups from here on run after the When block. When When is mapped,
                        // tokens[0] has already lost its <n> prefix, and when it is not, tokens[0]
                        // still carries it.
                        int index = Array.IndexOf(tokens, this.ItemInWhat);
                        this.nodeWhat = tokens[index + 1];
                        if (this.ItemInWhat == "msg")
                            this.nodeWhat = msgValue;
                        if (this.ItemInWhat == "user")
                            this.nodeWhat = userValue;
                        if (this.ItemInWhat == "log_type")
                            this.nodeWhat = logTypeValue;
                        // Unlike the Who block, quote stripping for What sits inside the Contains
                        // test. When the key is missing, nodeWhat is still "" at this point.
                        if (this.nodeWhat.Contains("\""))
                            this.nodeWhat = this.nodeWhat.Replace("\"", "");
                    }
                    // Contains is used here, not equality, so any mapping text that includes
                    // CompleteSysLogMessage matches. It runs after the token lookup and so
                    // overrides it with the second argument.
                    if (this.ItemInWhat.Contains("CompleteSysLogMessage"))
                    {
                        this.nodeWhat = Message;
                        // TrimEnd removes every trailing character that appears in
                        // Environment.NewLine, in any order. The stored text therefore ends
                        // without a line break.
                        this.nodeWhat = this.nodeWhat.TrimEnd(Environment.NewLine.ToCharArray());
                    }
                }
                // Where, From, Operation, ObjectName and ObjectType repeat the Who lookup. Here
                // the N/A test and the key test are joined, so quote stripping runs only when the
                // key was found.
                if (this.ItemInWhere != "N/A" && message.Contains(this.ItemInWhere))
                {
                    int index = Array.IndexOf(tokens, this.ItemInWhere);
                    this.nodeWhere = tokens[index + 1];
                    if (this.ItemInWhere == "msg")
                        this.nodeWhere = msgValue;
                    if (this.ItemInWhere == "user")
                        this.nodeWhere = userValue;
                    if (this.ItemInWhere == "log_type")
                        this.nodeWhere = logTypeValue;
                    if (this.nodeWhere.Contains("\""))
                        this.nodeWhere = this.nodeWhere.Replace("\"", "");
                }
                // If two outputs map to the same key, both get the same value, because every
                // lookup starts again from the first matching token.
                if ((this.ItemInFrom != "N/A" && message.Contains(this.ItemInFrom)))
                {
                    int index = Array.IndexOf(tokens, this.ItemInFrom);
                    this.nodeFrom = tokens[index + 1];
                    if (this.ItemInFrom == "msg")
                        this.nodeFrom = msgValue;
                    if (this.ItemInFrom == "user")
                        this.nodeFrom = userValue;
                    if (this.ItemInFrom == "log_type")
                        this.nodeFrom = logTypeValue;
                    if (this.nodeFrom.Contains("\""))
                        this.nodeFrom = this.nodeFrom.Replace("\"", "");
                }
                // Only the keys msg, user and log_type yield a multi-word value. Any other key
                // yields just the one token after it.
                if ((this.ItemInOperation != "N/A" && message.Contains(this.ItemInOperation)))
                {
                    int index = Array.IndexOf(tokens, this.ItemInOperation);
                    this.nodeOperation = tokens[index + 1];
                    if (this.ItemInOperation == "msg")
                        this.nodeOperation = msgValue;
                    if (this.ItemInOperation == "user")
                        this.nodeOperation = userValue;
                    if (this.ItemInOperation == "log_type")
                        this.nodeOperation = logTypeValue;
                    if (this.nodeOperation.Contains("\""))
                        this.nodeOperation = this.nodeOperation.Replace("\"", "");
                }
                // Each block is independent, so the order of these blocks matters only in that an
                // exception in one leaves all later outputs at "".
                if ((this.ItemInObjectName != "N/A" && message.Contains(this.ItemInObjectName)))
                {
                    int index = Array.IndexOf(tokens, this.ItemInObjectName);
                    this.nodeObjectName = tokens[index + 1];
                    if (this.ItemInObjectName == "msg")
                        this.nodeObjectName = msgValue;
                    if (this.ItemInObjectName == "user")
                        this.nodeObjectName = userValue;
                    if (this.ItemInObjectName == "log_type")
                        this.nodeObjectName = logTypeValue;
                    if (this.nodeObjectName.Contains("\""))
                        this.nodeObjectName = this.nodeObjectName.Replace("\"", "");
                }
                // This is the last output filled. It keeps the reset value "" whenever any earlier
                // step has thrown.
                if ((this.ItemInObjectType != "N/A" && message.Contains(this.ItemInObjectType)))
                {
                    int index = Array.IndexOf(tokens, this.ItemInObjectType);
                    this.nodeObjectType = tokens[index + 1];
                    if (this.ItemInObjectType == "msg")
                        this.nodeObjectType = msgValue;
                    if (this.ItemInObjectType == "user")
                        this.nodeObjectType = userValue;
                    if (this.ItemInObjectType == "log_type")
                        this.nodeObjectType = logTypeValue;
                    if (this.nodeObjectType.Contains("\""))
                        this.nodeObjectType = this.nodeObjectType.Replace("\"", "");
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Follows the same flow as the parser above for a layout whose multi-word quoted values
        /// are msg and note. The date is found by trying two adjacent token pairs. The first
        /// argument is parsed, and the second is used only for the CompleteSysLogMessage mapping.
        /// </summary>
        public void ParseJsonOutPutMessageForSonicwallDevice(string message, string Message)
        {
            // An empty catch again ends parsing at the first exception and leaves whatever outputs
            // were already set.
            try
            {
                // Resets all nine shared outputs so that nothing from the previous line survives a
                // partial parse.
                this.nodeWho = this.nodeWhen = this.nodeWhat = this.nodeWhere = this.nodeFrom = this.nodeOperation = this.nodeObjectName = this.nodeObjectType = this.nodeSeverity = "";
                string msgValue = "";
                // Only msg and note are extracted whole in this layout. Mappings to user or
                // log_type fall back to the single token after the key.
                string noteValue = "";
                if (message.Contains("msg="))
                {
                    string startString = "msg=";
                    // Uses the same quote-bounded extraction as above. A missing closing quote
                    // throws here, before any output is set.
                    int startIndex = message.IndexOf(startString) + startString.Length;
                    int endIndex = message.IndexOf("\"", startIndex + 1);
                    msgValue = message.Substring(startIndex, endIndex - startIndex);
                    if (msgValue.Contains("\""))
                    {
                        msgValue = msgValue.Replace("\"", "");
                    }
                }
                if (message.Contains("note="))
                {
                    string startString = "note=";
                    // Example: in note="Drop packet" the start points at the opening quote, and
                    // the closing quote is found from one character later. The Replace then leaves
                    // Drop packet.
                    int startIndex = message.IndexOf(startString) + startString.Length;
                    int endIndex = message.IndexOf("\"", startIndex + 1);
                    noteValue = message.Substring(startIndex, endIndex - startIndex);
                    if (noteValue.Contains("\""))
                    {
                        noteValue = noteValue.Replace("\"", "");
                    }
                }
                // The line is split on Seperator and on spaces, dropping empty pieces, so a key
                // separated from its value becomes a token that Array.IndexOf can match exactly.
                string[] separator = new string[2]
                {
                    Seperator,
                    " "
                };
                string[] tokens = message.Split(separator, StringSplitOptions.RemoveEmptyEntries);
                if (this.ItemInWho != "N/A")
                {
                    // Outputs mapped to msg or note get the whole extracted value. Any other key
                    // gets the single token after it.
                    if (message.Contains(this.ItemInWho))
                    {
                        int index = Array.IndexOf(tokens, this.ItemInWho);
                        this.nodeWho = tokens[index + 1];
                        if (this.ItemInWho == "msg")
                            this.nodeWho = msgValue;
                        if (this.ItemInWho == "note")
                            this.nodeWho = noteValue;
                    }
                    // This stripping runs even when the key was not found, in which case it acts
                    // on "".
                    if (this.nodeWho.Contains("\""))
                        this.nodeWho = this.nodeWho.Replace("\"", "");
                }
                if (this.ItemInWhen != "N/A")
                {
                    // The date position varies in this layout, so two adjacent pairs are tried:
                    // tokens 5 and 6, then tokens 6 and 7. The line needs at least eight tokens,
                    // or the indexing throws and every later output stays empty.
                    if (this.ItemInWhen == "datetime")
                    {
                        string dateAt5 = tokens[5] + " " + tokens[6];
                        string dateAt6 = tokens[6] + " " + tokens[7];
                        // Quotes are removed only from the copies that are test-parsed. nodeWhen
                        // is assigned from the raw tokens and loses its quotes just after this
                        // block.
                        if (dateAt5.Contains("\""))
                        {
                            dateAt5 = dateAt5.Replace("\"", "");
                        }
                        if (dateAt6.Contains("\""))
                        {
                            dateAt6 = dateAt6.Replace("\"", "");
                        }
                        DateTime dateTime;
                        // TryParse uses the current culture, so which pair is accepted depends on
                        // the machine's regional date settings. The parsed DateTime itself is not
                        // kept, only the token text.
                        if (DateTime.TryParse(dateAt5, out dateTime))
                        {
                            nodeWhen = tokens[5] + " " + tokens[6];
                        }
                        // When both candidates parse, the 6+7 pair wins because it is assigned
                        // last. When neither parses, nodeWhen stays "".
                        if (DateTime.TryParse(dateAt6, out dateTime))
                        {
                            nodeWhen = tokens[6] + " " + tokens[7];
                        }
                    }
                    if (this.nodeWhen.Contains("\""))
                        this.nodeWhen = this.nodeWhen.Replace("\"", "");
                    // Severity is decoded exactly as in the first parser, and again only when When
                    // is mapped. Otherwise nodeSeverity stays "".
                    if (tokens[0].Contains("<"))
                    {
                        // Example: <134>Jan gives priorityEnd 4 and priority text 134. tokens[0]
                        // becomes Jan, so later lookups see the first token without its prefix.
                        int priorityEnd = tokens[0].IndexOf('>', 0);
                        string priority = tokens[0].Substring(0, priorityEnd).Remove(0, 1);
                        this.nodeSeverity = this.GetSeverity(int.Parse(priority));
                        tokens[0] = tokens[0].Substring(priorityEnd + 1);
                    }
                    else
                        this.nodeSeverity = "Medium";
                }
                // What uses the same lookup. The CompleteSysLogMessage check after it can replace
                // the token value with the whole second argument.
                if (this.ItemInWhat != "N/A")
                {
                    if (message.Contains(this.ItemInWhat))
                    {
                        int index = Array.IndexOf(tokens, this.ItemInWhat);
                        this.nodeWhat = tokens[index + 1];
                        if (this.ItemInWhat == "msg")
                            this.nodeWhat = msgValue;
                        if (this.ItemInWhat == "note")
                            this.nodeWhat = noteValue;
                        if (this.nodeWhat.Contains("\""))
                            this.nodeWhat = this.nodeWhat.Replace("\"", "");
                    }
                    // Matches any mapping containing CompleteSysLogMessage and stores the whole
                    // second argument without its trailing newline characters.
                    if (this.ItemInWhat.Contains("CompleteSysLogMessage"))
                    {
                        this.nodeWhat = Message;
                        this.nodeWhat = this.nodeWhat.TrimEnd(Environment.NewLine.ToCharArray());
                    }
                }
                // Where, like the fields after it, is filled only when its mapping is not N/A and
                // the key text appears somewhere in the line.
                if (this.ItemInWhere != "N/A" && message.Contains(this.ItemInWhere))
                {
                    int index = Array.IndexOf(tokens, this.ItemInWhere);
                    this.nodeWhere = tokens[index + 1];
                    if (this.ItemInWhere == "msg")
                        this.nodeWhere = msgValue;
                    if (this.ItemInWhere == "note")
                        this.nodeWhere = noteValue;
                    if (this.nodeWhere.Contains("\""))
                        this.nodeWhere = this.nodeWhere.Replace("\"", "");
                }
                // From gets msg or note whole. For any other key it gets the one following token,
                // with quotes removed.
                if ((this.ItemInFrom != "N/A" && message.Contains(this.ItemInFrom)))
                {
                    int index = Array.IndexOf(tokens, this.ItemInFrom);
                    this.nodeFrom = tokens[index + 1];
                    if (this.ItemInFrom == "msg")
                        this.nodeFrom = msgValue;
                    if (this.ItemInFrom == "note")
                        this.nodeFrom = noteValue;
                    if (this.nodeFrom.Contains("\""))
                        this.nodeFrom = this.nodeFrom.Replace("\"", "");
                }
                // nodeOperation is filled by the same rule. It stays "" if an earlier block threw.
                if ((this.ItemInOperation != "N/A" && message.Contains(this.ItemInOperation)))
                {
                    int index = Array.IndexOf(tokens, this.ItemInOperation);
                    this.nodeOperation = tokens[index + 1];
                    if (this.ItemInOperation == "msg")
                        this.nodeOperation = msgValue;
                    if (this.ItemInOperation == "note")
                        this.nodeOperation = noteValue;
                    if (this.nodeOperation.Contains("\""))
                        this.nodeOperation = this.nodeOperation.Replace("\"", "");
                }
                // ObjectName lookups see tokens[0] with its <n> prefix removed only if the When
                // block ran.
                if ((this.ItemInObjectName != "N/A" && message.Contains(this.ItemInObjectName)))
                {
                    int index = Array.IndexOf(tokens, this.ItemInObjectName);
                    this.nodeObjectName = tokens[index + 1];
                    if (this.ItemInObjectName == "msg")
                        this.nodeObjectName = msgValue;
                    if (this.ItemInObjectName == "note")
                        this.nodeObjectName = noteValue;
                    if (this.nodeObjectName.Contains("\""))
                        this.nodeObjectName = this.nodeObjectName.Replace("\"", "");
                }
                // This is the last output for this layout. An exception in any earlier block
                // leaves it at the reset value.
                if ((this.ItemInObjectType != "N/A" && message.Contains(this.ItemInObjectType)))
                {
                    int index = Array.IndexOf(tokens, this.ItemInObjectType);
                    this.nodeObjectType = tokens[index + 1];
                    if (this.ItemInObjectType == "msg")
                        this.nodeObjectType = msgValue;
                    if (this.ItemInObjectType == "note")
                        this.nodeObjectType = noteValue;
                    if (this.nodeObjectType.Contains("\""))
                        this.nodeObjectType = this.nodeObjectType.Replace("\"", "");
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Parses a layout whose header may carry a month-name date, a time and a hostname,
        /// followed by labelled fields such as Users: and Source IP:. Unlike the other layouts,
        /// severity is taken from the header whether or not When is mapped. Mappings can also name
        /// hostname or one of the labels, with the label written without its colon.
        /// </summary>
        public void ParseJsonOutPutMessageForQNAPTurboNASDevice(string message, string Message)
        {
            // This outer try with an empty catch wraps only the resets and locals. The parsing
            // itself runs in the nested try below, which also swallows every exception.
            try
            {
                this.nodeWho = this.nodeWhen = this.nodeWhat = this.nodeWhere = this.nodeFrom = this.nodeOperation = this.nodeObjectName = this.nodeObjectType = this.nodeSeverity = "";

                // There is one local per labelled field, and each stays "" when its label is
                // missing from the line.
                string ownerOfItem1 = "";
                string sourceIpOfOwner = "";
                string sourcecomputerName = "";
                string connectionType = "";
                string accessedResource = "";
                string fileAction = "";
                string fileApplication = "";
                string activityCategory = "";
                string content = "";
                // datetimeFormatted becomes true only when the header date passed the parse test
                // and was rebuilt into fileTimeAndDate. The When block uses it to choose between
                // that value and the raw first token.
                bool datetimeFormatted = false;
                string fileTimeAndDate = "";
                string[] messageTokens;
                string hostname = "";

                try
                {
                    // The line is split on spaces only, because the labelled fields are found by
                    // searching for their labels rather than by token position.
                    string[] tokens = message.Split(new string[1] { " " }, StringSplitOptions.RemoveEmptyEntries);

                    // This inner try treats the header as dated. Any exception, including a header
                    // pair that DateTime.Parse rejects, jumps to the catch, which takes the
                    // hostname from a different position.
                    try
                    {
                        // Quotes are removed from the first token before the priority check, so a
                        // quoted first token still decodes.
                        if (tokens[0].Contains("\""))
                            tokens[0] = tokens[0].Replace("\"", "");
                        string firstToken = tokens[0];
                        if (tokens[0].Contains("<"))
                        {
                            // Example: <134>Jan yields priority 134 for GetSeverity, and tokens[0]
                            // becomes Jan. Severity is set before the date test, so it survives
                            // when the date test fails.
                            int priorityEnd = tokens[0].IndexOf('>', 0);
                            string priority = firstToken.Substring(0, priorityEnd).Remove(0, 1);
                            this.nodeSeverity = this.GetSeverity(int.Parse(priority));
                            tokens[0] = tokens[0].Substring(priorityEnd + 1);
                        }
                        else
                            this.nodeSeverity = "Medium";
                        // The stripped first token and the second token form the candidate date,
                        // for example a month abbreviation and a day number.
                        string dateAndTime = tokens[0] + " " + tokens[1];
                        if (dateAndTime.Contains("\""))
                            dateAndTime = dateAndTime.Replace("\"", "");
                        // The parse result is discarded, so this call only tests the pair. An
                        // unparseable pair throws and sends control to the catch, leaving
                        // datetimeFormatted false.
                        DateTime.Parse(dateAndTime);
                        if (tokens[0].Contains("\""))
                            tokens[0] = tokens[0].Replace("\"", "");
                        // Title-casing the lower-cased token with en-US rules turns JAN or jan
                        // into Jan. The result is then looked up in the current culture's
                        // abbreviated month names.
                        string[] abbreviatedMonthNames = CultureInfo.CurrentCulture.DateTimeFormat.AbbreviatedMonthNames;
                        TextInfo textInfo = new CultureInfo("en-US", false).TextInfo;
                        string monthName = textInfo.ToTitleCase(tokens[0].ToLower());
                        // The array index is zero-based, so adding 1 gives the month number. The
                        // 0# format pads it to two digits: Jan at index 0 becomes 01, and Dec at
                        // index 11 becomes 12.
                        int monthIndex = Array.IndexOf(abbreviatedMonthNames, monthName) + 1;
                        string monthNumber = monthIndex.ToString("0#");
                        // Builds year-month-day and time from the year field, the padded month,
                        // token 1 as the day exactly as written, and token 2 as the time.
                        var date = year + "-" + monthNumber + "-" + tokens[1] + " " + tokens[2];
                        fileTimeAndDate = date;
                        datetimeFormatted = true;
                        // In a dated header the hostname follows the month, day and time, so it
                        // sits at position 3.
                        hostname = tokens[3];
                    }
                    catch (Exception ex)
                    {
                        // For an undated header the hostname is taken from position 1. If the line
                        // has fewer than two tokens this throws, and the enclosing catch ends
                        // parsing.
                        hostname = tokens[1];
                    }

                    // Each label's value runs from just after the colon to the next comma, then
                    // has its quotes removed and is trimmed. Example: Users: admin, Source IP:
                    // gives admin.
                    if (message.Contains("Users:"))
                    {
                        string startString = "Users:";
                        int startIndex = message.IndexOf(startString) + startString.Length;
                        int endIndex = message.IndexOf(",", startIndex + 1);
                        ownerOfItem1 = message.Substring(startIndex, endIndex - startIndex);
                        if (ownerOfItem1.Contains("\""))
                            ownerOfItem1 = ownerOfItem1.Replace("\"", "");
                        ownerOfItem1 = ownerOfItem1.Trim();
                    }

                    // When a comma-bounded label is last in the line with no comma after it,
                    // IndexOf returns -1 and Substring throws. Every mapped output then stays "".
                    if (message.Contains("Source IP:"))
                    {
                        string startString = "Source IP:";
                        int startIndex = message.IndexOf(startString) + startString.Length;
                        int endIndex = message.IndexOf(",", startIndex + 1);
                        sourceIpOfOwner = message.Substring(startIndex, endIndex - startIndex);
                        if (sourceIpOfOwner.Contains("\""))
                            sourceIpOfOwner = sourceIpOfOwner.Replace("\"", "");
                        sourceIpOfOwner = sourceIpOfOwner.Trim();
                    }

                    // Computer name uses the same comma-bounded rule, and its label contains a
                    // space, so it can only be reached through the override below.
                    if (message.Contains("Computer name:"))
                    {
                        string startString = "Computer name:";
                        int startIndex = message.IndexOf(startString) + startString.Length;
                        int endIndex = message.IndexOf(",", startIndex + 1);
                        sourcecomputerName = message.Substring(startIndex, endIndex - startIndex);
                        if (sourcecomputerName.Contains("\""))
                            sourcecomputerName = sourcecomputerName.Replace("\"", "");
                        sourcecomputerName = sourcecomputerName.Trim();
                    }

                    // Connection type follows the same rule, and the value is trimmed of the space
                    // that normally follows the colon.
                    if (message.Contains("Connection type:"))
                    {
                        string startString = "Connection type:";
                        int startIndex = message.IndexOf(startString) + startString.Length;
                        int endIndex = message.IndexOf(",", startIndex + 1);
                        connectionType = message.Substring(startIndex, endIndex - startIndex);
                        if (connectionType.Contains("\""))
                            connectionType = connectionType.Replace("\"", "");
                        connectionType = connectionType.Trim();
                    }

                    // Accessed resources ends at the first comma after it, so a resource list that
                    // itself contains commas keeps only its first entry.
                    if (message.Contains("Accessed resources:"))
                    {
                        string startString = "Accessed resources:";
                        int startIndex = message.IndexOf(startString) + startString.Length;
                        int endIndex = message.IndexOf(",", startIndex + 1);
                        accessedResource = message.Substring(startIndex, endIndex - startIndex);
                        if (accessedResource.Contains("\""))
                            accessedResource = accessedResource.Replace("\"", "");
                        accessedResource = accessedResource.Trim();
                    }

                    // Action and Content are read to the end of the line instead of to a comma.
                    // They keep any commas inside them and anything that follows them.
                    if (message.Contains("Action:"))
                    {
                        string startString = "Action:";
                        int startIndex = message.IndexOf(startString) + startString.Length;
                        fileAction = message.Substring(startIndex, message.Length - startIndex);
                        if (fileAction.Contains("\""))
                            fileAction = fileAction.Replace("\"", "");
                        fileAction = fileAction.Trim();
                    }

                    // Application and Category use the same comma-bounded rule as Users.
                    if (message.Contains("Application:"))
                    {
                        string startString = "Application:";
                        int startIndex = message.IndexOf(startString) + startString.Length;
                        int endIndex = message.IndexOf(",", startIndex + 1);
                        fileApplication = message.Substring(startIndex, endIndex - startIndex);
                        if (fileApplication.Contains("\""))
                            fileApplication = fileApplication.Replace("\"", "");
                        fileApplication = fileApplication.Trim();
                    }

                    if (message.Contains("Category:"))
                    {
                        string startString = "Category:";
                        int startIndex = message.IndexOf(startString) + startString.Length;
                        int endIndex = message.IndexOf(",", startIndex + 1);
                        activityCategory = message.Substring(startIndex, endIndex - startIndex);
                        if (activityCategory.Contains("\""))
                            activityCategory = activityCategory.Replace("\"", "");
                        activityCategory = activityCategory.Trim();
                    }

                    // Content is read to the end of the line, like Action. If both labels are
                    // present, the one that appears earlier also contains the other.
                    if (message.Contains("Content:"))
                    {
                        string startString = "Content:";
                        int startIndex = message.IndexOf(startString) + startString.Length;
                        content = message.Substring(startIndex, message.Length - startIndex);
                        if (content.Contains("\""))
                            content = content.Replace("\"", "");
                        content = content.Trim();
                    }

                    string[] separator = new string[1] { " " };
                    // The message is split again because token 0 of tokens was changed by the
                    // priority stripping above. messageTokens still has the "<n>" prefix.
                    messageTokens = message.Split(separator, StringSplitOptions.RemoveEmptyEntries);

                    // Each mapped output first takes the token after an exactly matching token,
                    // then is overwritten when the mapping names one of the labels or hostname.
                    // Multi-word labels such as Source IP can never equal a single space-split
                    // token, so they get their value only from these overrides.
                    if (this.ItemInWho != "N/A")
                    {
                        if (message.Contains(this.ItemInWho))
                        {
                            int index = Array.IndexOf(messageTokens, this.ItemInWho);
                            this.nodeWho = messageTokens[index + 1];
                        }
                        // The override checks sit outside the Contains test. A mapped label that
                        // is missing from the line therefore sets the output to "".
                        if (this.ItemInWho == "Users")
                            this.nodeWho = ownerOfItem1;
                        if (this.ItemInWho == "Source IP")
                            this.nodeWho = sourceIpOfOwner;
                        if (this.ItemInWho == "Computer name")
                            this.nodeWho = sourcecomputerName;
                        if (this.ItemInWho == "Connection type")
                            this.nodeWho = connectionType;
                        if (this.ItemInWho == "Accessed resources")
                            this.nodeWho = accessedResource;
                        if (this.ItemInWho == "Action")
                            this.nodeWho = fileAction;
                        if (this.ItemInWho == "Application")
                            this.nodeWho = fileApplication;
                        if (this.ItemInWho == "Category")
                            this.nodeWho = activityCategory;
                        if (this.ItemInWho == "Content")
                            this.nodeWho = content;
                        // hostname is the header value taken from position 3 when the date parsed,
                        // or from position 1 otherwise.
                        if (ItemInWho == "hostname")
                            nodeWho = hostname;

                        if (this.nodeWho.Contains("\""))
                            this.nodeWho = this.nodeWho.Replace("\"", "");
                    }

                    if (this.ItemInWhen != "N/A")
                    {
                        // With the datetime mapping, nodeWhen starts as the raw first token, which
                        // still carries any <n> prefix.
                        if (this.ItemInWhen == "datetime")
                            this.nodeWhen = messageTokens[0];
                        // When the header parsed, the rebuilt date replaces the raw token whatever
                        // ItemInWhen is, as long as it is not N/A.
                        if (datetimeFormatted)
                            this.nodeWhen = fileTimeAndDate;
                        if (this.nodeWhen.Contains("\""))
                            this.nodeWhen = this.nodeWhen.Replace("\"", "");

                        // When the header was dated, severity has already been set above.
                        // Otherwise the priority is decoded from the still-prefixed first token of
                        // messageTokens.
                        if (!datetimeFormatted)
                        {
                            if (messageTokens[0].Contains("<"))
                            {
                                // Example: <134>Jan gives priorityEnd 4 and priority 134, the same
                                // value the header step produced from tokens.
                                int priorityEnd = messageTokens[0].IndexOf('>', 0);
                                string priority = messageTokens[0].Substring(0, priorityEnd).Remove(0, 1);
                                this.nodeSeverity = this.GetSeverity(int.Parse(priority));
                                // The same prefix length is cut from nodeWhen, so a raw "<134>Jan"
                                // becomes "Jan". This relies on nodeWhen having been copied from that
                                // token just above.
                                this.nodeWhen = this.nodeWhen.Remove(0, priorityEnd + 1);
                                messageTokens[0] = messageTokens[0].Substring(priorityEnd + 1);
                            }
                            else
                                this.nodeSeverity = "Medium";
                        }
                        datetimeFormatted = false;
                    }

                    // What uses the same lookup and label overrides. The CompleteSysLogMessage
                    // mapping is checked last and replaces everything with the whole second
                    // argument minus its trailing newline characters.
                    if (this.ItemInWhat != "N/A")
                    {
                        if (message.Contains(this.ItemInWhat))
                        {
                            int index = Array.IndexOf(messageTokens, this.ItemInWhat);
                            this.nodeWhat = messageTokens[index + 1];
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
                            this.nodeWhat = accessedResource;
                        if (this.ItemInWhat == "Action")
                            this.nodeWhat = fileAction;
                        if (this.ItemInWhat == "Application")
                            this.nodeWhat = fileApplication;
                        if (this.ItemInWhat == "Category")
                            this.nodeWhat = activityCategory;
                        if (this.ItemInWhat == "Content")
                            this.nodeWhat = content;
                        // A mapping of hostname takes the header hostname rather than any token
                        // lookup.
                        if (ItemInWhat == "hostname")
                            nodeWhat = hostname;

                        if (this.nodeWhat.Contains("\""))
                            this.nodeWhat = this.nodeWhat.Replace("\"", "");
                        // Contains is used, so any mapping text that includes
                        // CompleteSysLogMessage selects the raw line, even after a label override.
                        if (this.ItemInWhat.Contains("CompleteSysLogMessage"))
                        {
                            this.nodeWhat = Message;
                            this.nodeWhat = this.nodeWhat.TrimEnd(Environment.NewLine.ToCharArray());
                        }
                    }

                    // Where follows the Who pattern: a token lookup when the key text appears,
                    // then label and hostname overrides.
                    if (this.ItemInWhere != "N/A")
                    {
                        if (message.Contains(this.ItemInWhere))
                        {
                            int index = Array.IndexOf(messageTokens, this.ItemInWhere);
                            this.nodeWhere = messageTokens[index + 1];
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
                            this.nodeWhere = accessedResource;
                        if (this.ItemInWhere == "Action")
                            this.nodeWhere = fileAction;
                        if (this.ItemInWhere == "Application")
                            this.nodeWhere = fileApplication;
                        if (this.ItemInWhere == "Category")
                            this.nodeWhere = activityCategory;
                        if (this.ItemInWhere == "Content")
                            this.nodeWhere = content;
                        if (ItemInWhere == "hostname")
                            nodeWhere = hostname;
                        if (this.nodeWhere.Contains("\""))
                            this.nodeWhere = this.nodeWhere.Replace("\"", "");
                    }

                    // From follows the same pattern. A label mapping whose label is absent leaves
                    // "".
                    if (this.ItemInFrom != "N/A")
                    {
                        if (message.Contains(this.ItemInFrom))
                        {
                            int index = Array.IndexOf(messageTokens, this.ItemInFrom);
                            this.nodeFrom = messageTokens[index + 1];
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
                            this.nodeFrom = accessedResource;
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

                    // Operation follows the same pattern. Action is a common label here, and its
                    // value runs to the end of the line.
                    if (this.ItemInOperation != "N/A")
                    {
                        if (message.Contains(this.ItemInOperation))
                        {
                            int index = Array.IndexOf(messageTokens, this.ItemInOperation);
                            this.nodeOperation = messageTokens[index + 1];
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
                            this.nodeOperation = accessedResource;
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

                    // ObjectName follows the same pattern. A mapping of Accessed resources returns
                    // only the text up to the next comma.
                    if (this.ItemInObjectName != "N/A")
                    {
                        if (message.Contains(this.ItemInObjectName))
                        {
                            int index = Array.IndexOf(messageTokens, this.ItemInObjectName);
                            this.nodeObjectName = messageTokens[index + 1];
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
                            this.nodeObjectName = accessedResource;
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

                    // ObjectType is the last output. Any exception in an earlier step leaves it at
                    // "" from the reset at the top.
                    if (this.ItemInObjectType != "N/A")
                    {
                        if (message.Contains(this.ItemInObjectType))
                        {
                            int index = Array.IndexOf(messageTokens, this.ItemInObjectType);
                            this.nodeObjectType = messageTokens[index + 1];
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
                            this.nodeObjectType = accessedResource;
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
