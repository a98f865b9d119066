/*
 * Rebuilds the field-source lists in ParserMetaData\Mapping.xml from tag lines in a
 * CustomMapping.txt file that sits in the folder passed in. UpdateMappingXMLFile first reads a
 * copy of the text file line by line. It collects comma-separated values for eight tags (Who,
 * When, What, Where, From, Operation, ObjectName, ObjectType) into one list per tag. It then loads
 * Mapping.xml and empties every element with those tag names. For each tag it appends one
 * FieldsSource under the matching child of the FieldsMapping root, with one FieldSource per value
 * and one Name per slash-separated part. The document is saved over the same path, so the text
 * file's content replaces the field sources Mapping.xml held before.
 */
using System;
using System.IO;
using System.Xml;
using Clouds;
using System.Collections.Generic;
using ConnectorInterfaces;

namespace Clouds
{
    public partial class SecureTCP : IConnector
    {
        #region Extension Functions

        /// <summary>
        /// Expects filePath to be a folder holding CustomMapping.txt, with Mapping.xml in its
        /// ParserMetaData subfolder. A missing file makes File.Copy or XmlDocument.Load throw, and
        /// no exception is caught here. Running it twice on the same text file gives the same XML.
        /// Each run empties the target elements before refilling them, and From, ObjectName and
        /// ObjectType are only created when absent.
        /// </summary>
        public void UpdateMappingXMLFile(string filePath)
        {
            // One list per tag, filled in the order lines appear in the text file. Values from
            // several lines with the same tag add up in one list, and duplicates are kept, so each
            // becomes its own FieldSource later.
            List<String> listWho = new List<String>();
            List<String> listWhen = new List<String>();
            List<String> listWhat = new List<String>();
            List<String> listWhere = new List<String>();
            List<String> listFrom = new List<String>();
            List<String> listOperation = new List<String>();
            List<String> listObjectName = new List<String>();
            List<String> listObjectType = new List<String>();

            // Both paths are built by appending a literal backslash and file name to filePath,
            // which ties them to Windows-style paths.
            string MetaPath = filePath + @"\CustomMapping.txt";
            string tempPath = filePath + @"\CustomMapping_temp.txt";

            // The reader below opens this copy rather than CustomMapping.txt itself. Overwrite is
            // true, so a copy left by an earlier call is replaced instead of making Copy throw.
            File.Copy(MetaPath , tempPath, true);

            //Read File Content and store in List collections
            using (StreamReader sr = new StreamReader(tempPath))
            {
                // Peek returns -1 only at the end of the stream, so every line is read, including
                // a last line with no newline.
                while (sr.Peek() >= 0)
                {
                    string line;
                    line = sr.ReadLine();
                    // Normalization order matters: trim, turn NUL characters into spaces, then
                    // strip every space. For example " <Who> user , host\0</Who>" becomes
                    // "<Who>user,host</Who>". Because all spaces are removed, no collected value
                    // can contain a space. Tabs inside the line are kept.
                    line = line.Trim();
                    line = line.Replace('\0', ' ');
                    line = line.Replace(" ", "");
                    // Each tag test is independent and removes only its own opening and closing
                    // tags, so any other text on the line stays in the values. For example
                    // "<Who>a/b,c</Who>" adds "a/b" and "c" to listWho. The slash is kept here and
                    // handled only when the XML is built.
                    if (line.Contains("<Who>"))
                    {
                        line = line.Replace("<Who>", "");
                        line = line.Replace("</Who>", "");
                        // RemoveEmptyEntries drops empty pieces, so "<Who></Who>" adds nothing and
                        // "a,,b" adds only "a" and "b".
                        string[] Wholst = line.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int l = 0; l < Wholst.Length; l++)
                        {
                            listWho.Add(Wholst[l]);
                        }
                    }
                    // When and Where are separate tests: a line holding "<Where>" does not contain
                    // "<When>", so each line feeds only the list of its own tag.
                    if (line.Contains("<When>"))
                    {
                        line = line.Replace("<When>", "");
                        line = line.Replace("</When>", "");
                        string[] Whenlst = line.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int l = 0; l < Whenlst.Length; l++)
                        {
                            listWhen.Add(Whenlst[l]);
                        }
                    }
                    if (line.Contains("<What>"))
                    {
                        line = line.Replace("<What>", "");
                        line = line.Replace("</What>", "");
                        string[] Whatlst = line.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int l = 0; l < Whatlst.Length; l++)
                        {
                            listWhat.Add(Whatlst[l]);
                        }
                    }
                    if (line.Contains("<Where>"))
                    {
                        line = line.Replace("<Where>", "");
                        line = line.Replace("</Where>", "");
                        string[] Wherelst = line.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int l = 0; l < Wherelst.Length; l++)
                        {
                            listWhere.Add(Wherelst[l]);
                        }
                    }
                    // From values are gathered here, but in the XML the From section is written
                    // after Operation.
                    if (line.Contains("<From>"))
                    {
                        line = line.Replace("<From>", "");
                        line = line.Replace("</From>", "");
                        string[] Fromlst = line.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int l = 0; l < Fromlst.Length; l++)
                        {
                            listFrom.Add(Fromlst[l]);
                        }
                    }
                    if (line.Contains("<Operation>"))
                    {
                        line = line.Replace("<Operation>", "");
                        line = line.Replace("</Operation>", "");
                        string[] Operationlst = line.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int l = 0; l < Operationlst.Length; l++)
                        {
                            listOperation.Add(Operationlst[l]);
                        }
                    }
                    if (line.Contains("<ObjectName>"))
                    {
                        line = line.Replace("<ObjectName>", "");
                        line = line.Replace("</ObjectName>", "");
                        string[] ObjectNamelst = line.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int l = 0; l < ObjectNamelst.Length; l++)
                        {
                            listObjectName.Add(ObjectNamelst[l]);
                        }
                    }
                    if (line.Contains("<ObjectType>"))
                    {
                        line = line.Replace("<ObjectType>", "");
                        line = line.Replace("</ObjectType>", "");
                        string[] ObjectTypelst = line.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int l = 0; l < ObjectTypelst.Length; l++)
                        {
                            listObjectType.Add(ObjectTypelst[l]);
                        }
                    }
                }
            }
                // This runs only after the using block has disposed the reader, so the copy is no
                // longer open when it is deleted. If reading throws, this is skipped and the copy
                // stays until the next call overwrites it.
                if (File.Exists(tempPath))
                {
                    File.Delete(tempPath);
                }

                //Parse Mapping xml file & update with content in list collections
                XmlDocument doc = new XmlDocument();
                // With no resolver, Load does not fetch external DTDs or entities that Mapping.xml
                // refers to.
                doc.XmlResolver = null;
                // filePath is reassigned here. From now on it names the ParserMetaData folder and
                // ends with a backslash, so the file name is simply appended.
                filePath = filePath + @"\ParserMetaData\";
                string pathname = filePath + @"Mapping.xml";
                // Load throws if Mapping.xml is missing or not well-formed. Nothing has been
                // written by then, so the existing file stays as it was.
                doc.Load(pathname);

                // Select to all nodes of Who, When, etc & remove all child nodes
                XmlNodeList whoNodes = doc.GetElementsByTagName("Who");
                // GetElementsByTagName matches at any depth, so every element with these names is
                // emptied, not only the direct children of FieldsMapping. Only the first one under
                // FieldsMapping is refilled below.
                XmlNodeList whenNodes = doc.GetElementsByTagName("When");
                XmlNodeList whatNodes = doc.GetElementsByTagName("What");
                XmlNodeList whereNodes = doc.GetElementsByTagName("Where");
                XmlNodeList operationNodes = doc.GetElementsByTagName("Operation"); 
                XmlNodeList fromNodes = doc.GetElementsByTagName("From");
                XmlNodeList objectNameNodes = doc.GetElementsByTagName("ObjectName");
                XmlNodeList objectTypeNodes = doc.GetElementsByTagName("ObjectType");

                // RemoveAll strips both the child nodes and the attributes of each matched
                // element. The elements themselves stay in their original positions, so the refill
                // below appends into elements that already sit in the right place.
                foreach (XmlNode node in whoNodes)
                {
                    node.RemoveAll();
                }
                foreach (XmlNode node in whenNodes)
                {
                    node.RemoveAll();
                }
                foreach (XmlNode node in whatNodes)
                {
                    node.RemoveAll();
                }
                foreach (XmlNode node in whereNodes)
                {
                    node.RemoveAll();
                }
                foreach (XmlNode node in operationNodes)
                {
                    node.RemoveAll();
                }
                foreach (XmlNode node in fromNodes)
                {
                    node.RemoveAll();
                }
                foreach (XmlNode node in objectNameNodes)
                {
                    node.RemoveAll();
                }
                foreach (XmlNode node in objectTypeNodes)
                {
                    node.RemoveAll();
                }

                // The path is relative to the document, so it matches only when FieldsMapping is
                // the root element, and it picks the first Who child.
                XmlElement root1 = (XmlElement)doc.SelectSingleNode("FieldsMapping/Who");
                // append a child node 
                if (root1 != null)
                {
                    XmlElement element = doc.CreateElement("FieldsSource");
                    element.InnerText = "";
                    root1.AppendChild(element);
                }

                // After the emptying above, the only FieldsSource under that Who is the one just
                // appended, so this selects it. If the document has no FieldsMapping/Who, root4 is
                // null here.
                XmlElement root4 = (XmlElement)doc.SelectSingleNode("FieldsMapping/Who/FieldsSource");
                if (root4 != null)
                {
                    XmlElement element = doc.CreateElement("FieldsSource");
                    element.InnerText = "";
                }

                // Each listWho value becomes one FieldSource, in list order. Mapping.xml must
                // contain FieldsMapping/Who whenever listWho is non-empty, because AppendChild is
                // called on root4 without a null check. With an empty list the Who element simply
                // stays empty.
                for (int i = 0; i < listWho.Count; i++)
                {
                    XmlElement FieldSource1 = doc.CreateElement("FieldSource");
                    FieldSource1.InnerText = "";
                    root4.AppendChild(FieldSource1);
                    string Value = listWho[i];

                    // A slash splits one value into several Name elements inside the same
                    // FieldSource. For example "a/b" gives FieldSource with Name "a" and Name "b",
                    // and "a//b" gives the same two names. A value of just "/" yields no pieces,
                    // so its FieldSource ends up with no Name at all.
                    if (Value.Contains("/"))
                    {
                        string[] piece = Value.Split(new[] { "/" }, StringSplitOptions.RemoveEmptyEntries);

                            for (int j = 0; j < piece.Length; j++)
                            {
                                XmlElement Name = doc.CreateElement("Name");
                                Name.InnerText = piece[j];
                                FieldSource1.AppendChild(Name);
                            }
                    }
                    else
                    {
                        // A value without a slash becomes a single Name holding the whole value.
                        XmlElement NameF1 = doc.CreateElement("Name");
                        NameF1.InnerText = Value;
                        FieldSource1.AppendChild(NameF1);
                    }

                }
                
                //When
                root1 = (XmlElement)doc.SelectSingleNode("FieldsMapping/When");
                // append a child node 
                if (root1 != null)
                {
                    XmlElement element = doc.CreateElement("FieldsSource");
                    element.InnerText = "";
                    root1.AppendChild(element);
                }

                // As with Who, this picks the FieldsSource just appended under When, or null if
                // the document has no FieldsMapping/When.
                root4 = (XmlElement)doc.SelectSingleNode("FieldsMapping/When/FieldsSource");
                if (root4 != null)
                {
                    XmlElement element = doc.CreateElement("FieldsSource");
                    element.InnerText = "";
                }

                // Same precondition as Who: FieldsMapping/When must exist when listWhen has
                // entries, since root4 is used unchecked.
                for (int j = 0; j < listWhen.Count; j++)
                {
                    XmlElement FieldSource1 = doc.CreateElement("FieldSource");
                    FieldSource1.InnerText = "";
                    root4.AppendChild(FieldSource1);
                    string Value10 = listWhen[j];

                    // The slash splitting matches Who. For example "date/time" gives two Name
                    // children under one FieldSource.
                    if (Value10.Contains("/"))
                    {
                        string[] piece10 = Value10.Split(new[] { "/" }, StringSplitOptions.RemoveEmptyEntries);

                        for (int v = 0; v < piece10.Length; v++)
                        {
                            XmlElement Name = doc.CreateElement("Name");
                            Name.InnerText = piece10[v];
                            FieldSource1.AppendChild(Name);
                        }
                    }
                    else
                    {
                        XmlElement NameF1 = doc.CreateElement("Name");
                        NameF1.InnerText = Value10;
                        FieldSource1.AppendChild(NameF1);
                    }
                }

                //What
                root1 = (XmlElement)doc.SelectSingleNode("FieldsMapping/What");
                // append a child node 
                if (root1 != null)
                {
                    XmlElement element = doc.CreateElement("FieldsSource");
                    element.InnerText = "";
                    root1.AppendChild(element);
                }

                // root5 plays the same role for What that root4 plays elsewhere: it is the freshly
                // appended FieldsSource, or null when What is missing.
                XmlElement root5 = (XmlElement)doc.SelectSingleNode("FieldsMapping/What/FieldsSource");
                if (root5 != null)
                {
                    XmlElement element = doc.CreateElement("FieldsSource");
                    element.InnerText = "";
                }

                // FieldsMapping/What must exist when listWhat is non-empty, because root5 is
                // appended to without a check.
                for (int i = 0; i < listWhat.Count; i++)
                {

                    XmlElement FieldSource1 = doc.CreateElement("FieldSource");
                    FieldSource1.InnerText = "";
                    root5.AppendChild(FieldSource1);

                    string Value1 = listWhat[i];

                        if (Value1.Contains("/"))
                        {
                            string[] piece1 = Value1.Split(new[] { "/" }, StringSplitOptions.RemoveEmptyEntries);

                            for (int k = 0; k < piece1.Length; k++)
                            {
                                XmlElement SubName1 = doc.CreateElement("Name");
                                SubName1.InnerText = piece1[k];
                                FieldSource1.AppendChild(SubName1);
                           }
                        }
                        else
                        {
                            XmlElement NameF1 = doc.CreateElement("Name");
                            NameF1.InnerText = Value1;
                            FieldSource1.AppendChild(NameF1);

                    }
                }

                //Where                
                root1 = (XmlElement)doc.SelectSingleNode("FieldsMapping/Where");                

                if (root1 != null)
                {
                    XmlElement element = doc.CreateElement("FieldsSource");
                    element.InnerText = "";
                    root1.AppendChild(element);
                }

                // root4 is reused again, now pointing at the new FieldsSource under Where.
                root4 = (XmlElement)doc.SelectSingleNode("FieldsMapping/Where/FieldsSource");
                
                if (root4 != null)
                {
                    XmlElement element = doc.CreateElement("FieldsSource");
                    element.InnerText = "";
                }

                // FieldsMapping/Where must exist when listWhere is non-empty, for the same reason
                // as the sections above.
                for (int i = 0; i < listWhere.Count; i++)
                {

                    XmlElement FieldSource1 = doc.CreateElement("FieldSource");
                    FieldSource1.InnerText = "";
                    root4.AppendChild(FieldSource1);

                    string Value1 = listWhere[i];

                        if (Value1.Contains("/"))
                        {
                            string[] piece1 = Value1.Split(new[] { "/" }, StringSplitOptions.RemoveEmptyEntries);

                            for (int k = 0; k < piece1.Length; k++)
                            {
                                XmlElement SubName1 = doc.CreateElement("Name");
                                SubName1.InnerText = piece1[k];
                                FieldSource1.AppendChild(SubName1);
                            }
                        }
                        else
                        {
                            XmlElement NameF1 = doc.CreateElement("Name");
                            NameF1.InnerText = Value1;
                            FieldSource1.AppendChild(NameF1);
                    }
                }

                //Operation                
                root1 = (XmlElement)doc.SelectSingleNode("FieldsMapping/Operation");
                // append a child node 
                if (root1 != null)
                {
                    XmlElement element = doc.CreateElement("FieldsSource");
                    element.InnerText = "";
                    root1.AppendChild(element);
                }

                // root10 is the new FieldsSource under Operation, or null when
                // FieldsMapping/Operation is absent.
                XmlElement root10 = (XmlElement)doc.SelectSingleNode("FieldsMapping/Operation/FieldsSource");
                
                if (root10 != null)
                {
                    XmlElement element = doc.CreateElement("FieldsSource");
                    element.InnerText = "";
                }

                // Operation is the last section that relies on Mapping.xml already having the
                // element; the three sections after it create their element when it is missing.
                for (int i = 0; i < listOperation.Count; i++)
                {

                    XmlElement FieldSource1 = doc.CreateElement("FieldSource");
                    FieldSource1.InnerText = "";
                    root10.AppendChild(FieldSource1);

                    string Value1 = listOperation[i];

                        if (Value1.Contains("/"))
                        {
                            string[] piece1 = Value1.Split(new[] { "/" }, StringSplitOptions.RemoveEmptyEntries);

                            for (int k = 0; k < piece1.Length; k++)
                            {
                                XmlElement SubName1 = doc.CreateElement("Name");
                                SubName1.InnerText = piece1[k];
                                FieldSource1.AppendChild(SubName1);
                            }
                        }
                        else
                        {
                            XmlElement NameF1 = doc.CreateElement("Name");
                            NameF1.InnerText = Value1;
                            FieldSource1.AppendChild(NameF1);

                    }
                }

                //From                
                root1 = (XmlElement)doc.SelectSingleNode("FieldsMapping");
                // append a child node 
                if (root1 != null && doc.SelectSingleNode("FieldsMapping/From") == null)
                {
                    // This appends a new From element under FieldsMapping only when none exists;
                    // an emptied From that Mapping.xml already had is reused.
                    XmlElement element = doc.CreateElement("From");
                    element.InnerText = "";
                    root1.AppendChild(element);
                }

                // This selects the first From element, the existing one or the one appended above.
                root1 = (XmlElement)doc.SelectSingleNode("FieldsMapping/From");
                // append a child node 
                if (root1 != null)
                {
                    // Once the root is FieldsMapping, a From element exists by this point, so this
                    // FieldsSource is added even when Mapping.xml had no From.
                    XmlElement element = doc.CreateElement("FieldsSource");
                    element.InnerText = "";
                    root1.AppendChild(element);
                }

                // Because the From selected above was emptied or newly created, the FieldsSource
                // found here is the one just appended.
                root4 = (XmlElement)doc.SelectSingleNode("FieldsMapping/From/FieldsSource");

                if (root4 != null)
                {
                    XmlElement element = doc.CreateElement("FieldsSource");
                    element.InnerText = "";
                }

                // A From element created above is placed at the end of FieldsMapping, after the
                // sections already present, so its FieldSource children land there.
                for (int i = 0; i < listFrom.Count; i++)
                {

                    XmlElement FieldSource1 = doc.CreateElement("FieldSource");
                    FieldSource1.InnerText = "";
                    root4.AppendChild(FieldSource1);

                    string Value1 = listFrom[i];

                    if (Value1.Contains("/"))
                    {
                        string[] piece1 = Value1.Split(new[] { "/" }, StringSplitOptions.RemoveEmptyEntries);

                        for (int k = 0; k < piece1.Length; k++)
                        {
                            XmlElement SubName1 = doc.CreateElement("Name");
                            SubName1.InnerText = piece1[k];
                            FieldSource1.AppendChild(SubName1);
                        }
                    }
                    else
                    {
                        XmlElement NameF1 = doc.CreateElement("Name");
                        NameF1.InnerText = Value1;
                        FieldSource1.AppendChild(NameF1);

                    }
                }

                //ObjectName                
                root1 = (XmlElement)doc.SelectSingleNode("FieldsMapping");
                // append a child node 
                if (root1 != null && doc.SelectSingleNode("FieldsMapping/ObjectName") == null)
                {
                    // This has the same append-when-missing pattern as From.
                    XmlElement element = doc.CreateElement("ObjectName");
                    element.InnerText = "";
                    root1.AppendChild(element);
                }

                root1 = (XmlElement)doc.SelectSingleNode("FieldsMapping/ObjectName");
                // append a child node 
                if (root1 != null)
                {
                    // This FieldsSource is appended to the existing ObjectName after it was
                    // emptied, or to the one just created.
                    XmlElement element = doc.CreateElement("FieldsSource");
                    element.InnerText = "";
                    root1.AppendChild(element);
                }

                root4 = (XmlElement)doc.SelectSingleNode("FieldsMapping/ObjectName/FieldsSource");

                if (root4 != null)
                {
                    XmlElement element = doc.CreateElement("FieldsSource");
                    element.InnerText = "";
                }

                // ObjectName values are written the same way as From, with one FieldSource per
                // value and one Name per slash-separated part.
                for (int i = 0; i < listObjectName.Count; i++)
                {

                    XmlElement FieldSource1 = doc.CreateElement("FieldSource");
                    FieldSource1.InnerText = "";
                    root4.AppendChild(FieldSource1);

                    string Value1 = listObjectName[i];

                    if (Value1.Contains("/"))
                    {
                        string[] piece1 = Value1.Split(new[] { "/" }, StringSplitOptions.RemoveEmptyEntries);

                        for (int k = 0; k < piece1.Length; k++)
                        {
                            XmlElement SubName1 = doc.CreateElement("Name");
                            SubName1.InnerText = piece1[k];
                            FieldSource1.AppendChild(SubName1);
                        }
                    }
                    else
                    {
                        XmlElement NameF1 = doc.CreateElement("Name");
                        NameF1.InnerText = Value1;
                        FieldSource1.AppendChild(NameF1);

                    }
                }

                //ObjectType                
                root1 = (XmlElement)doc.SelectSingleNode("FieldsMapping");
                // append a child node 
                if (root1 != null && doc.SelectSingleNode("FieldsMapping/ObjectType") == null)
                {
                    // This has the same append-when-missing pattern as From.
                    XmlElement element = doc.CreateElement("ObjectType");
                    element.InnerText = "";
                    root1.AppendChild(element);
                }

                root1 = (XmlElement)doc.SelectSingleNode("FieldsMapping/ObjectType");
                // append a child node 
                if (root1 != null)
                {
                    // Like From and ObjectName, ObjectType exists here whenever FieldsMapping is
                    // the root, so root4 below is non-null in that case.
                    XmlElement element = doc.CreateElement("FieldsSource");
                    element.InnerText = "";
                    root1.AppendChild(element);
                }

                root4 = (XmlElement)doc.SelectSingleNode("FieldsMapping/ObjectType/FieldsSource");

                if (root4 != null)
                {
                    XmlElement element = doc.CreateElement("FieldsSource");
                    element.InnerText = "";
                }

                // ObjectType values follow the same FieldSource and Name layout as every other
                // tag.
                for (int i = 0; i < listObjectType.Count; i++)
                {

                    XmlElement FieldSource1 = doc.CreateElement("FieldSource");
                    FieldSource1.InnerText = "";
                    root4.AppendChild(FieldSource1);

                    string Value1 = listObjectType[i];

                    if (Value1.Contains("/"))
                    {
                        string[] piece1 = Value1.Split(new[] { "/" }, StringSplitOptions.RemoveEmptyEntries);

                        for (int k = 0; k < piece1.Length; k++)
                        {
                            XmlElement SubName1 = doc.CreateElement("Name");
                            SubName1.InnerText = piece1[k];
                            FieldSource1.AppendChild(SubName1);
                        }
                    }
                    else
                    {
                        XmlElement NameF1 = doc.CreateElement("Name");
                        NameF1.InnerText = Value1;
                        FieldSource1.AppendChild(NameF1);

                    }
                }
                // Saving over the path that was loaded replaces Mapping.xml in place. This is the
                // only write to it, so an exception at any earlier step leaves the previous file
                // unchanged.
                doc.Save(pathname);
        }
        #endregion
    }
}
