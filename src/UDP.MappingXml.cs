/*
 * Rebuilds the source-field lists in ParserMetaData\Mapping.xml from the tag lines of
 * CustomMapping.txt, both located under the folder passed to UpdateMappingXMLFile. The method
 * reads a temporary copy of the text file line by line and gathers comma-separated values for
 * eight tags (Who, When, What, Where, From, Operation, ObjectName, ObjectType) into one list per
 * tag, then deletes the copy. It then loads Mapping.xml and empties every element with one of
 * those eight names. Under the matching child of FieldsMapping it appends a FieldsSource holding
 * one FieldSource per gathered value, with one Name per slash-separated part. The eight sections
 * run in a fixed nested order, and the document is written back over Mapping.xml once, after the
 * last section.
 */
#region Namespace
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using ConnectorInterfaces;
using Chilkat;
using System.Xml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;
#endregion

namespace Clouds {
    public partial class UDP : IConnector {
        #region method UpdateMappingXMLFile
        /// <summary>
        /// Takes the folder that holds both CustomMapping.txt and the ParserMetaData subfolder.
        /// Paths are built by appending a backslash and a file name, with no check for a trailing
        /// separator in filePath. Nothing is caught here, so an exception from File.Copy, reading,
        /// XmlDocument.Load or Save goes straight to the caller.
        /// </summary>
        public void UpdateMappingXMLFile(string filePath) {
            // One list per tag. Each is filled in the order its values appear in the text file,
            // first line first and left to right within a line, and duplicates are kept. That
            // order later becomes the order of the FieldSource elements written under the tag's
            // FieldsSource in Mapping.xml.
            List<string> Who = new List<string>();
            List<string> When = new List<string>();
            List<string> What = new List<string>();
            List<string> Where = new List<string>();
            // Collects the values of <From> lines. Its contents feed the From section near the end
            // of the XML rebuild.
            List<string> from = new List<string>();
            List<string> Operation = new List<string>();
            List<string> ObjectName = new List<string>();
            List<string> ObjectType = new List<string>();

            // Both files sit directly in filePath. The temp name is fixed, so every call uses the
            // same CustomMapping_temp.txt.
            string fullMappingFilePath = filePath + "\\CustomMapping.txt";
            string tempMappingFilePath = filePath + "\\CustomMapping_temp.txt";
            // Overwrite is true, so a CustomMapping_temp.txt left behind by an earlier call is
            // replaced rather than making the copy fail. If CustomMapping.txt itself is missing,
            // File.Copy throws and nothing below runs. All reading goes through this copy, not the
            // original.
            File.Copy(fullMappingFilePath, tempMappingFilePath, true);

            //This Section is for Extracting values in CustomMapping.txt
            using (StreamReader reader = new StreamReader(tempMappingFilePath)) {
                // Peek returns -1 at the end of the stream, so every line is visited, including
                // blank ones. A blank line matches no tag and changes no list.
                while (reader.Peek() >= 0) {
                    string sLine = reader.ReadLine();
                    // The cleanup runs in a fixed order: trim the ends, turn NUL characters into
                    // spaces, then remove every space character. NULs and inner spaces therefore
                    // both vanish, while tab characters inside the line are kept. Example: ' <Who>
                    // User Name , Host </Who>' becomes '<Who>UserName,Host</Who>', so no value
                    // read from the file can contain a space.
                    sLine = sLine.Trim();
                    sLine = sLine.Replace('\0', ' ');
                    sLine = sLine.Replace(" ", "");

                    // Each tag test is a plain, case-sensitive substring check, so '<who>' is
                    // ignored. Only the opening tag is required; the closing tag is removed if
                    // present. Values must share a line with their opening tag, because later
                    // lines without it match nothing. The eight tests run in turn on the same,
                    // already edited sLine. So '<Who>a</Who><When>b</When>' on one line adds
                    // 'a<When>b</When>' to Who and 'ab' to When.
                    if (sLine.Contains("<Who>")) {
                        sLine = sLine.Replace("<Who>", "");
                        sLine = sLine.Replace("</Who>", "");

                        // RemoveEmptyEntries drops the blanks left by doubled, leading or trailing
                        // commas. For example, 'a,,b,' yields 'a' and 'b'. An empty '<Who></Who>'
                        // line adds nothing to the list.
                        string[] WhoSplit = sLine.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

                        for (int i = 0; i < WhoSplit.Length; i++) {
                            // Each part is added as it stands, with no duplicate check. A value
                            // listed twice becomes two identical FieldSource entries in the XML.
                            Who.Add(WhoSplit[i]);
                        }
                    }
                    // Same extraction as for Who, with When values going into the When list. The
                    // six tests that follow repeat this pattern and differ only in tag text and
                    // target list.
                    if (sLine.Contains("<When>")) {
                        sLine = sLine.Replace("<When>", "");
                        sLine = sLine.Replace("</When>", "");

                        string[] WhenSplit = sLine.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < WhenSplit.Length; i++) {
                            When.Add(WhenSplit[i]);
                        }
                    }
                    // A line such as '<What>Event/Name,Action</What>' adds two entries here:
                    // 'Event/Name' and 'Action'. Slashes are kept at this stage and are only split
                    // when Name elements are built.
                    if (sLine.Contains("<What>")) {
                        sLine = sLine.Replace("<What>", "");
                        sLine = sLine.Replace("</What>", "");

                        string[] WhatSplit = sLine.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < WhatSplit.Length; i++) {
                            What.Add(WhatSplit[i]);
                        }
                    }
                    // Where values go through the same cleanup as every tag, so internal spaces
                    // are already gone before the split.
                    if (sLine.Contains("<Where>")) {
                        sLine = sLine.Replace("<Where>", "");
                        sLine = sLine.Replace("</Where>", "");

                        string[] WhereSplit = sLine.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < WhereSplit.Length; i++) {
                            Where.Add(WhereSplit[i]);
                        }
                    }
                    // The tag text is '<From>' with a capital F, while the list it fills is named
                    // from.
                    if (sLine.Contains("<From>")) {
                        sLine = sLine.Replace("<From>", "");
                        sLine = sLine.Replace("</From>", "");

                        string[] fromSplit = sLine.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < fromSplit.Length; i++) {
                            from.Add(fromSplit[i]);
                        }
                    }
                    // Operation values keep any '/' characters here as well; the slash only
                    // matters later, when the XML Name elements are made.
                    if (sLine.Contains("<Operation>")) {
                        sLine = sLine.Replace("<Operation>", "");
                        sLine = sLine.Replace("</Operation>", "");

                        string[] OperationSplit = sLine.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < OperationSplit.Length; i++) {
                            Operation.Add(OperationSplit[i]);
                        }
                    }
                    // '<ObjectName>' and '<ObjectType>' share the prefix '<Object' but are tested
                    // as complete tags. A line with one of them never feeds the other list.
                    if (sLine.Contains("<ObjectName>")) {
                        sLine = sLine.Replace("<ObjectName>", "");
                        sLine = sLine.Replace("</ObjectName>", "");

                        string[] ObjectNameSplit = sLine.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < ObjectNameSplit.Length; i++) {
                            ObjectName.Add(ObjectNameSplit[i]);
                        }
                    }
                    // This is the last tag test. A line matching none of the eight tags, such as a
                    // lone closing tag or free text, leaves all lists unchanged.
                    if (sLine.Contains("<ObjectType>")) {
                        sLine = sLine.Replace("<ObjectType>", "");
                        sLine = sLine.Replace("</ObjectType>", "");

                        string[] ObjectTypeSplit = sLine.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < ObjectTypeSplit.Length; i++) {
                            ObjectType.Add(ObjectTypeSplit[i]);
                        }
                    }
                }
            }

            // This runs after the using block has disposed the reader, so the copy is closed when
            // it is deleted. If reading threw, this line is not reached and the temp file stays on
            // disk until the next call overwrites it.
            if (File.Exists(tempMappingFilePath)) {
                File.Delete(tempMappingFilePath);
            }

            //This section is for Creating an XML Structure according to the values in CustomMapping.txt
            {
                // All edits below go to this in-memory document. Mapping.xml on disk changes only
                // at the single Save at the end of the ObjectType section.
                XmlDocument xmldoc = new XmlDocument();

                // filePath is reused from here on, now naming the ParserMetaData folder with a
                // trailing backslash. XMLPath therefore becomes the original folder +
                // \ParserMetaData\Mapping.xml.
                filePath += "\\ParserMetaData\\";
                {
                    string XMLPath = filePath + "Mapping.xml";
                    // Load throws if Mapping.xml is missing or is not well-formed XML. The temp
                    // copy has already been deleted by then, and the file on disk is left as it
                    // was.
                    xmldoc.Load(XMLPath);

                    // GetElementsByTagName matches elements with this exact, case-sensitive name
                    // at any depth in the document, not only direct children of FieldsMapping. All
                    // such elements are cleared below.
                    XmlNodeList Who1 = xmldoc.GetElementsByTagName("Who");
                    XmlNodeList When1 = xmldoc.GetElementsByTagName("When");
                    XmlNodeList What1 = xmldoc.GetElementsByTagName("What");
                    XmlNodeList Where1 = xmldoc.GetElementsByTagName("Where");
                    XmlNodeList Operation1 = xmldoc.GetElementsByTagName("Operation");
                    XmlNodeList From1 = xmldoc.GetElementsByTagName("From");
                    XmlNodeList ObjectName1 = xmldoc.GetElementsByTagName("ObjectName");
                    XmlNodeList ObjectType1 = xmldoc.GetElementsByTagName("ObjectType");

                    // RemoveAll drops each matched element's child nodes and attributes but leaves
                    // the element itself in place. Clearing comes before any new content is added,
                    // so each call replaces the earlier FieldsSource content instead of adding to
                    // it.
                    foreach (XmlNode node in Who1) {
                        node.RemoveAll();
                    }
                    foreach (XmlNode node in When1) {
                        node.RemoveAll();
                    }
                    foreach (XmlNode node in What1) {
                        node.RemoveAll();
                    }
                    foreach (XmlNode node in Where1) {
                        node.RemoveAll();
                    }
                    foreach (XmlNode node in Operation1) {
                        node.RemoveAll();
                    }
                    // Existing From elements are emptied here too. If Mapping.xml already has a
                    // From, the From section below therefore finds it empty, just like the Who
                    // through Operation elements.
                    foreach (XmlNode node in From1) {
                        node.RemoveAll();
                    }
                    // ObjectName and ObjectType elements are emptied in the same way. Their
                    // sections below can also start from an empty element, whether it was found or
                    // newly created.
                    foreach (XmlNode node in ObjectName1) {
                        node.RemoveAll();
                    }
                    foreach (XmlNode node in ObjectType1) {
                        node.RemoveAll();
                    }

                    //Who

                    {
                        // The path is resolved from the document node, so it only matches when
                        // FieldsMapping is the root element, and it returns the first Who child.
                        // Because that Who was emptied above, the FieldsSource appended next
                        // becomes its only child.
                        XmlElement Who_Element = (XmlElement)xmldoc.SelectSingleNode("FieldsMapping" + "/" + "Who");
                        {
                            if (Who_Element != null) {
                                XmlElement FieldsSource_Element = xmldoc.CreateElement("FieldsSource");
                                FieldsSource_Element.InnerText = string.Empty;
                                Who_Element.AppendChild(FieldsSource_Element);
                            }
                        }

                        // This finds the FieldsSource just appended to the first Who, since that
                        // element has no other children after clearing. The value loop below adds
                        // every FieldSource to it.
                        XmlElement FieldsSource_Element1 = (XmlElement)xmldoc.SelectSingleNode("FieldsMapping" + "/" + "Who" + "/" + "FieldsSource");
                        {
                            if (FieldsSource_Element1 != null) {
                                XmlElement FieldSource_Element = xmldoc.CreateElement("FieldsSource");
                                FieldSource_Element.InnerText = string.Empty;
                            }
                            {
                                // Each Who value becomes one FieldSource, and a value containing
                                // slashes gives one Name per part, in order. Example:
                                // 'User/Account' produces a FieldSource with Names User and
                                // Account, while 'Actor' produces one Name. When the Who list is
                                // empty, the loop does not run and Who keeps an empty
                                // FieldsSource.
                                for (int i = 0; i < Who.Count; i++) {
                                    XmlElement FieldSource_Element1 = xmldoc.CreateElement("FieldSource");
                                    FieldSource_Element1.InnerText = string.Empty;
                                    FieldsSource_Element1.AppendChild(FieldSource_Element1);
                                    string Who_String = Who[i];
                                    // Empty parts are dropped by the split, so '/a' gives the
                                    // single Name a and 'a//b' gives Names a and b. A value that
                                    // is only '/' leaves its FieldSource with no Name child at
                                    // all.
                                    if (Who_String.Contains("/")) {
                                        string[] WhoSplit = Who_String.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                                        for (int j = 0; j < WhoSplit.Length; j++) {
                                            XmlElement Name_Element = xmldoc.CreateElement("Name");
                                            Name_Element.InnerText = WhoSplit[j];
                                            FieldSource_Element1.AppendChild(Name_Element);
                                        }
                                    } else {
                                        XmlElement Name_Element = xmldoc.CreateElement("Name");
                                        Name_Element.InnerText = Who_String;
                                        FieldSource_Element1.AppendChild(Name_Element);
                                    }
                                }

                                //When

                                {
                                    // The When section sits inside the same block as the Who loop,
                                    // after it, and runs once after all Who values are written.
                                    // Every later section is nested the same way, each after the
                                    // previous section's loop. Like Who, this lookup only finds
                                    // When when it already exists under the root FieldsMapping.
                                    XmlElement When_Element = (XmlElement)xmldoc.SelectSingleNode("FieldsMapping" + "/" + "When");
                                    {
                                        if (When_Element != null) {
                                            XmlElement FieldsSource_Element = xmldoc.CreateElement("FieldsSource");
                                            FieldsSource_Element.InnerText = string.Empty;
                                            When_Element.AppendChild(FieldsSource_Element);
                                        }
                                    }
                                    // As with Who, this picks up the FieldsSource just appended to
                                    // the first When, which was emptied earlier and so has no
                                    // other children.
                                    XmlElement FieldsSource_Element2 = (XmlElement)xmldoc.SelectSingleNode("FieldsMapping" + "/" + "When" + "/" + "FieldsSource");
                                    {
                                        if (FieldsSource_Element2 != null) {
                                            XmlElement FieldSource_Element = xmldoc.CreateElement("FieldsSource");
                                            FieldSource_Element.InnerText = string.Empty;
                                        }
                                        {
                                            // Example: When values 'Date/Time' and 'Timestamp'
                                            // yield two FieldSource elements. The first holds
                                            // Names Date and Time; the second holds Name
                                            // Timestamp.
                                            for (int i = 0; i < When.Count; i++) {
                                                XmlElement FieldSource_Element2 = xmldoc.CreateElement("FieldSource");
                                                FieldSource_Element2.InnerText = string.Empty;
                                                FieldsSource_Element2.AppendChild(FieldSource_Element2);
                                                string When_String = When[i];
                                                if (When_String.Contains("/")) {
                                                    string[] WhenSplit = When_String.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                                                    for (int j = 0; j < WhenSplit.Length; j++) {
                                                        XmlElement Name_Element = xmldoc.CreateElement("Name");
                                                        Name_Element.InnerText = WhenSplit[j];
                                                        FieldSource_Element2.AppendChild(Name_Element);
                                                    }
                                                } else {
                                                    XmlElement Name_Element = xmldoc.CreateElement("Name");
                                                    Name_Element.InnerText = When_String;
                                                    FieldSource_Element2.AppendChild(Name_Element);
                                                }
                                            }

                                            //What

                                            XmlElement What_Element = (XmlElement)xmldoc.SelectSingleNode("FieldsMapping" + "/" + "What");
                                            {
                                                // What follows the same pattern. The five sections
                                                // Who, When, What, Where and Operation only look
                                                // their element up and rely on it already being
                                                // present in Mapping.xml. Only From, ObjectName and
                                                // ObjectType create theirs when it is missing.
                                                if (What_Element != null) {
                                                    XmlElement FieldsSource_Element = xmldoc.CreateElement("FieldsSource");
                                                    FieldsSource_Element.InnerText = string.Empty;
                                                    What_Element.AppendChild(FieldsSource_Element);
                                                }
                                            }
                                            // This resolves to the FieldsSource added just above,
                                            // because the first What under FieldsMapping was
                                            // emptied during clearing.
                                            XmlElement FieldsSource_Element3 = (XmlElement)xmldoc.SelectSingleNode("FieldsMapping" + "/" + "What" + "/" + "FieldsSource");
                                            {
                                                if (FieldsSource_Element3 != null) {
                                                    XmlElement FieldSource_Element = xmldoc.CreateElement("FieldsSource");
                                                    FieldSource_Element.InnerText = string.Empty;
                                                }
                                                {
                                                    // What values are written in the order they were
                                                    // read, across all <What> lines, so reordering the
                                                    // text file reorders these FieldSource elements.
                                                    for (int i = 0; i < What.Count; i++) {
                                                        XmlElement FieldSource_Element3 = xmldoc.CreateElement("FieldSource");
                                                        FieldSource_Element3.InnerText = string.Empty;
                                                        FieldsSource_Element3.AppendChild(FieldSource_Element3);
                                                        string What_String = What[i];
                                                        if (What_String.Contains("/")) {
                                                            string[] WhatSplit = What_String.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                                                            for (int j = 0; j < WhatSplit.Length; j++) {
                                                                XmlElement Name_Element = xmldoc.CreateElement("Name");
                                                                Name_Element.InnerText = WhatSplit[j];
                                                                FieldSource_Element3.AppendChild(Name_Element);
                                                            }
                                                        } else {
                                                            XmlElement Name_Element = xmldoc.CreateElement("Name");
                                                            Name_Element.InnerText = What_String;
                                                            FieldSource_Element3.AppendChild(Name_Element);
                                                        }
                                                    }

                                                    //Where

                                                    XmlElement Where_Element = (XmlElement)xmldoc.SelectSingleNode("FieldsMapping" + "/" + "Where");
                                                    {
                                                        // Where repeats the Who pattern exactly; only the
                                                        // tag name and the list differ.
                                                        if (Where_Element != null) {
                                                            XmlElement FieldsSource_Element = xmldoc.CreateElement("FieldsSource");
                                                            FieldsSource_Element.InnerText = string.Empty;
                                                            Where_Element.AppendChild(FieldsSource_Element);
                                                        }
                                                    }
                                                    // With the first Where emptied earlier, the only
                                                    // FieldsSource under it is the one just appended, so
                                                    // this lookup finds that one.
                                                    XmlElement FieldsSource_Element4 = (XmlElement)xmldoc.SelectSingleNode("FieldsMapping" + "/" + "Where" + "/" + "FieldsSource");
                                                    {
                                                        if (FieldsSource_Element4 != null) {
                                                            XmlElement FieldSource_Element = xmldoc.CreateElement("FieldsSource");
                                                            FieldSource_Element.InnerText = string.Empty;
                                                        }
                                                        {
                                                            // Values lost their spaces when read. A Where value
                                                            // written as 'Source Host/Port' in the text file
                                                            // becomes Names SourceHost and Port here.
                                                            for (int i = 0; i < Where.Count; i++) {
                                                                XmlElement FieldSource_Element4 = xmldoc.CreateElement("FieldSource");
                                                                FieldSource_Element4.InnerText = string.Empty;
                                                                FieldsSource_Element4.AppendChild(FieldSource_Element4);
                                                                string Where_String = Where[i];
                                                                if (Where_String.Contains("/")) {
                                                                    string[] WhereSplit = Where_String.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                                                                    for (int j = 0; j < WhereSplit.Length; j++) {
                                                                        XmlElement Name_Element = xmldoc.CreateElement("Name");
                                                                        Name_Element.InnerText = WhereSplit[j];
                                                                        FieldSource_Element4.AppendChild(Name_Element);
                                                                    }
                                                                } else {
                                                                    XmlElement Name_Element = xmldoc.CreateElement("Name");
                                                                    Name_Element.InnerText = Where_String;
                                                                    FieldSource_Element4.AppendChild(Name_Element);
                                                                }
                                                            }

                                                            //Operation

                                                            XmlElement Operation_Element = (XmlElement)xmldoc.SelectSingleNode("FieldsMapping" + "/" + "Operation");
                                                            {
                                                                // Operation is the last section that only looks its
                                                                // element up. It gets a FieldsSource if
                                                                // FieldsMapping already holds an Operation child.
                                                                if (Operation_Element != null) {
                                                                    XmlElement FieldsSource_Element = xmldoc.CreateElement("FieldsSource");
                                                                    FieldsSource_Element.InnerText = string.Empty;
                                                                    Operation_Element.AppendChild(FieldsSource_Element);
                                                                }
                                                            }
                                                            XmlElement FieldsSource_Element5 = (XmlElement)xmldoc.SelectSingleNode("FieldsMapping" + "/" + "Operation" + "/" + "FieldsSource");
                                                            {
                                                                // The lookup above yields the FieldsSource just
                                                                // appended to the emptied Operation. Each Operation
                                                                // value below becomes one FieldSource in it.
                                                                if (FieldsSource_Element5 != null) {
                                                                    XmlElement FieldSource_Element = xmldoc.CreateElement("FieldsSource");
                                                                    FieldSource_Element.InnerText = string.Empty;
                                                                }
                                                                {
                                                                    // Example: Operation values 'Create' and
                                                                    // 'Read/Write' produce one FieldSource with Name
                                                                    // Create and one with Names Read and Write.
                                                                    for (int i = 0; i < Operation.Count; i++) {
                                                                        XmlElement FieldSource_Element5 = xmldoc.CreateElement("FieldSource");
                                                                        FieldSource_Element5.InnerText = string.Empty;
                                                                        FieldsSource_Element5.AppendChild(FieldSource_Element5);
                                                                        string Operation_String = Operation[i];
                                                                        if (Operation_String.Contains("/")) {
                                                                            string[] OperationSplit = Operation_String.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                                                                            for (int j = 0; j < OperationSplit.Length; j++) {
                                                                                XmlElement Name_Element = xmldoc.CreateElement("Name");
                                                                                Name_Element.InnerText = OperationSplit[j];
                                                                                FieldSource_Element5.AppendChild(Name_Element);
                                                                            }
                                                                        } else {
                                                                            XmlElement Name_Element = xmldoc.CreateElement("Name");
                                                                            Name_Element.InnerText = Operation_String;
                                                                            FieldSource_Element5.AppendChild(Name_Element);
                                                                        }
                                                                    }

                                                                    //From

                                                                    XmlElement FromParent_Element = (XmlElement)xmldoc.SelectSingleNode("FieldsMapping");
                                                                    {
                                                                        // A From element is appended to FieldsMapping
                                                                        // when it has none yet.
                                                                        if (FromParent_Element != null && xmldoc.SelectSingleNode("FieldsMapping" + "/" + "From") == null) {
                                                                            // A newly created From is added as the last child of
                                                                            // FieldsMapping, after every element already there.
                                                                            XmlElement FromNew_Element = xmldoc.CreateElement("From");
                                                                            FromNew_Element.InnerText = string.Empty;
                                                                            FromParent_Element.AppendChild(FromNew_Element);
                                                                        }
                                                                    }
                                                                    // SelectSingleNode returns the first From in
                                                                    // document order: the cleared From that Mapping.xml
                                                                    // already had, or the one appended just above.
                                                                    XmlElement From_Element = (XmlElement)xmldoc.SelectSingleNode("FieldsMapping" + "/" + "From");
                                                                    {
                                                                        // Whether From already existed and was cleared, or
                                                                        // was just created, it has no children at this
                                                                        // point. The FieldsSource appended here is therefore
                                                                        // its only child, and the lookup below finds it.
                                                                        if (From_Element != null) {
                                                                            XmlElement FieldsSource_Element = xmldoc.CreateElement("FieldsSource");
                                                                            FieldsSource_Element.InnerText = string.Empty;
                                                                            From_Element.AppendChild(FieldsSource_Element);
                                                                        }
                                                                    }
                                                                    // This finds the FieldsSource just added to the
                                                                    // first From under the root.
                                                                    XmlElement FieldsSource_Element6 = (XmlElement)xmldoc.SelectSingleNode("FieldsMapping" + "/" + "From" + "/" + "FieldsSource");
                                                                    {
                                                                        if (FieldsSource_Element6 != null) {
                                                                            XmlElement FieldSource_Element = xmldoc.CreateElement("FieldsSource");
                                                                            FieldSource_Element.InnerText = string.Empty;
                                                                        }
                                                                        {
                                                                            // From values come from the list named from, filled
                                                                            // by <From> lines. Each value gives one FieldSource,
                                                                            // split on slashes like the other tags.
                                                                            for (int i = 0; i < from.Count; i++) {
                                                                                XmlElement FieldSource_Element6 = xmldoc.CreateElement("FieldSource");
                                                                                FieldSource_Element6.InnerText = string.Empty;
                                                                                FieldsSource_Element6.AppendChild(FieldSource_Element6);
                                                                                string From_String = from[i];
                                                                                if (From_String.Contains("/")) {
                                                                                    string[] FromSplit = From_String.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                                                                                    for (int j = 0; j < FromSplit.Length; j++) {
                                                                                        XmlElement Name_Element = xmldoc.CreateElement("Name");
                                                                                        Name_Element.InnerText = FromSplit[j];
                                                                                        FieldSource_Element6.AppendChild(Name_Element);
                                                                                    }
                                                                                } else {
                                                                                    XmlElement Name_Element = xmldoc.CreateElement("Name");
                                                                                    Name_Element.InnerText = From_String;
                                                                                    FieldSource_Element6.AppendChild(Name_Element);
                                                                                }
                                                                            }

                                                                            //ObjectName

                                                                            XmlElement ObjectNameParent_Element = (XmlElement)xmldoc.SelectSingleNode("FieldsMapping");
                                                                            {
                                                                                // This is the same create-if-missing step as for
                                                                                // From. If both were missing, ObjectName is appended
                                                                                // after the From created above, so new elements
                                                                                // appear at the end of FieldsMapping in the order
                                                                                // From, ObjectName, ObjectType.
                                                                                if (ObjectNameParent_Element != null && xmldoc.SelectSingleNode("FieldsMapping" + "/" + "ObjectName") == null) {
                                                                                    XmlElement ObjectNameNew_Element = xmldoc.CreateElement("ObjectName");
                                                                                    ObjectNameNew_Element.InnerText = string.Empty;
                                                                                    ObjectNameParent_Element.AppendChild(ObjectNameNew_Element);
                                                                                }
                                                                            }
                                                                            // The first ObjectName under the root is either the
                                                                            // emptied existing one or the one just created.
                                                                            // Either way it receives a single FieldsSource.
                                                                            XmlElement ObjectName_Element = (XmlElement)xmldoc.SelectSingleNode("FieldsMapping" + "/" + "ObjectName");
                                                                            {
                                                                                if (ObjectName_Element != null) {
                                                                                    XmlElement FieldsSource_Element = xmldoc.CreateElement("FieldsSource");
                                                                                    FieldsSource_Element.InnerText = string.Empty;
                                                                                    ObjectName_Element.AppendChild(FieldsSource_Element);
                                                                                }
                                                                            }
                                                                            // This resolves to the FieldsSource just appended,
                                                                            // since the ObjectName element had no children
                                                                            // before it.
                                                                            XmlElement FieldsSource_Element12 = (XmlElement)xmldoc.SelectSingleNode("FieldsMapping" + "/" + "ObjectName" + "/" + "FieldsSource");
                                                                            {
                                                                                if (FieldsSource_Element12 != null) {
                                                                                    XmlElement FieldSource_Element = xmldoc.CreateElement("FieldsSource");
                                                                                    FieldSource_Element.InnerText = string.Empty;
                                                                                }
                                                                                {
                                                                                    // Example: ObjectName values 'File/Path' and 'Host'
                                                                                    // give a FieldSource with Names File and Path,
                                                                                    // followed by one with Name Host.
                                                                                    for (int i = 0; i < ObjectName.Count; i++) {
                                                                                        XmlElement FieldSource_Element12 = xmldoc.CreateElement("FieldSource");
                                                                                        FieldSource_Element12.InnerText = string.Empty;
                                                                                        FieldsSource_Element12.AppendChild(FieldSource_Element12);
                                                                                        string ObjectName_String = ObjectName[i];
                                                                                        if (ObjectName_String.Contains("/")) {
                                                                                            string[] ObjectNameSplit = ObjectName_String.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                                                                                            for (int j = 0; j < ObjectNameSplit.Length; j++) {
                                                                                                XmlElement Name_Element = xmldoc.CreateElement("Name");
                                                                                                Name_Element.InnerText = ObjectNameSplit[j];
                                                                                                FieldSource_Element12.AppendChild(Name_Element);
                                                                                            }
                                                                                        } else {
                                                                                            XmlElement Name_Element = xmldoc.CreateElement("Name");
                                                                                            Name_Element.InnerText = ObjectName_String;
                                                                                            FieldSource_Element12.AppendChild(Name_Element);
                                                                                        }
                                                                                    }

                                                                                    //ObjectType

                                                                                    XmlElement ObjectTypeParent_Element = (XmlElement)xmldoc.SelectSingleNode("FieldsMapping");
                                                                                    {
                                                                                        // ObjectType gets the same treatment: it is appended
                                                                                        // as the last child of FieldsMapping only when the
                                                                                        // root has no ObjectType yet.
                                                                                        if (ObjectTypeParent_Element != null && xmldoc.SelectSingleNode("FieldsMapping" + "/" + "ObjectType") == null) {
                                                                                            XmlElement ObjectTypeNew_Element = xmldoc.CreateElement("ObjectType");
                                                                                            ObjectTypeNew_Element.InnerText = string.Empty;
                                                                                            ObjectTypeParent_Element.AppendChild(ObjectTypeNew_Element);
                                                                                        }
                                                                                    }
                                                                                    // ObjectType is empty at this point whether it was
                                                                                    // found or created, so the FieldsSource appended
                                                                                    // next is its only child.
                                                                                    XmlElement ObjectType_Element = (XmlElement)xmldoc.SelectSingleNode("FieldsMapping" + "/" + "ObjectType");
                                                                                    {
                                                                                        if (ObjectType_Element != null) {
                                                                                            XmlElement FieldsSource_Element = xmldoc.CreateElement("FieldsSource");
                                                                                            FieldsSource_Element.InnerText = string.Empty;
                                                                                            ObjectType_Element.AppendChild(FieldsSource_Element);
                                                                                        }
                                                                                    }
                                                                                    // This finds the FieldsSource just added under
                                                                                    // ObjectType; the final value loop appends to it.
                                                                                    XmlElement FieldsSource_Element13 = (XmlElement)xmldoc.SelectSingleNode("FieldsMapping" + "/" + "ObjectType" + "/" + "FieldsSource");
                                                                                    {
                                                                                        if (FieldsSource_Element13 != null) {
                                                                                            XmlElement FieldSource_Element = xmldoc.CreateElement("FieldsSource");
                                                                                            FieldSource_Element.InnerText = string.Empty;
                                                                                        }
                                                                                        {
                                                                                            // This is the last value loop. An empty ObjectType
                                                                                            // list leaves an empty FieldsSource, and the save
                                                                                            // below still runs.
                                                                                            for (int i = 0; i < ObjectType.Count; i++) {
                                                                                                XmlElement FieldSource_Element13 = xmldoc.CreateElement("FieldSource");
                                                                                                FieldSource_Element13.InnerText = string.Empty;
                                                                                                FieldsSource_Element13.AppendChild(FieldSource_Element13);
                                                                                                string ObjectType_String = ObjectType[i];
                                                                                                if (ObjectType_String.Contains("/")) {
                                                                                                    string[] ObjectTypeSplit = ObjectType_String.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                                                                                                    for (int j = 0; j < ObjectTypeSplit.Length; j++) {
                                                                                                        XmlElement Name_Element = xmldoc.CreateElement("Name");
                                                                                                        Name_Element.InnerText = ObjectTypeSplit[j];
                                                                                                        FieldSource_Element13.AppendChild(Name_Element);
                                                                                                    }
                                                                                                } else {
                                                                                                    XmlElement Name_Element = xmldoc.CreateElement("Name");
                                                                                                    Name_Element.InnerText = ObjectType_String;
                                                                                                    FieldSource_Element13.AppendChild(Name_Element);
                                                                                                }
                                                                                            }
                                                                                            // This is the only write to Mapping.xml, and it
                                                                                            // replaces the file at XMLPath with the whole edited
                                                                                            // document. It is reached only after all eight
                                                                                            // sections finish, so an exception in any earlier
                                                                                            // step leaves the file on disk unchanged.
                                                                                            xmldoc.Save(XMLPath);
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                }
            }
        }
        #endregion
    }
}
