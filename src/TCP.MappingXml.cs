/*
 * Rebuilds the category lists in ParserMetaData\Mapping.xml from the tagged lines of
 * CustomMapping.txt, both found under the folder passed in. UpdateMappingXMLFile first reads a
 * copy of the text file into eight lists, one per tag (Who, When, What, Where, From, Operation,
 * ObjectName, ObjectType), then deletes the copy. It then empties every XML element with one of
 * those names and gives each category under FieldsMapping a single FieldsSource. Into that it
 * writes one FieldSource per listed value, with one Name child per slash-separated part.
 * Mapping.xml is written only by the final Save, so an exception thrown earlier leaves that file
 * as it was.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;
using ConnectorInterfaces;

namespace Clouds
{
    public partial class TCP : IConnector
    {
        #region MappingFile
        /// <summary>
        /// filePath is a folder path without a trailing separator; the method appends
        /// "\\CustomMapping.txt" and "\\ParserMetaData\\Mapping.xml" to it. Both files must exist,
        /// since File.Copy and XmlDocument.Load throw otherwise and the exception leaves this
        /// method.
        /// </summary>
        public void UpdateMappingXMLFile(string filePath)
        {
            #region Variables
            // One list per tag, filled in file order. Values from several lines with the same tag
            // add up in one list, and the matching section below writes them out in that same
            // order.
            List<string> lstWho = new List<string>();
            List<string> lstWhen = new List<string>();
            List<string> lstWhat = new List<string>();
            List<string> lstWhere = new List<string>();
            List<string> lstFrom = new List<string>();
            List<string> lstOperation = new List<string>();
            List<string> lstObjectName = new List<string>();
            List<string> lstObjectType = new List<string>();
            #endregion
            
            #region  Get Source Mapping

            // Built with a literal backslash, so the path uses Windows separators.
            string path = filePath + "\\CustomMapping.txt";
            string temppath = filePath + "\\CustomMapping_temp.txt";

            // Overwrite is true, so a copy left from an earlier run is replaced instead of making
            // Copy throw. Parsing reads only this copy, so the reader never holds
            // CustomMapping.txt itself open.
            File.Copy(path, temppath, true);

            using (StreamReader readSettings = new StreamReader(temppath))
            {
                // Peek returns -1 at end of stream, so every line is read, including blank ones;
                // those match no tag and add nothing.
                while (readSettings.Peek() >= 0)
                {
                    string currentLine = readSettings.ReadLine();
                    // Trim runs before spaces are stripped, so it only removes tabs and line
                    // breaks. The Replace below then deletes every space, so field names can never contain
                    // spaces.
                    currentLine = currentLine.Trim();
                    // Null characters become spaces here so that the next Replace deletes them
                    // along with ordinary spaces.
                    currentLine = currentLine.Replace('\0', ' ');
                    // For example, "<Who> a , b </Who>" becomes "<Who>a,b</Who>" before the tag
                    // tests run.
                    currentLine = currentLine.Replace(" ", "");
                    // Only the opening tag is tested; the closing tag is optional, and any other
                    // text on the line stays in the value, so "x<Who>a</Who>" yields "xa". The
                    // eight tests are separate ifs, each editing the same string in turn, so a
                    // line is read as carrying one tag; with two tags, the second tag's text
                    // remains inside the first tag's values.
                    if (currentLine.Contains("<Who>"))
                    {
                        // Every occurrence of both the opening and the closing tag is removed,
                        // leaving only the comma-separated values.
                        currentLine = currentLine.Replace("<Who>", "");
                        currentLine = currentLine.Replace("</Who>", "");
                        // RemoveEmptyEntries drops the blanks left by doubled or trailing commas:
                        // "a,,b," gives "a" and "b", and "<Who></Who>" adds nothing to the list.
                        string[] strList = currentLine.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < strList.Length; i++)
                        {
                            lstWho.Add(strList[i]);
                        }
                    }
                    // Same extraction as for Who, into lstWhen.
                    if (currentLine.Contains("<When>"))
                    {
                        currentLine = currentLine.Replace("<When>", "");
                        currentLine = currentLine.Replace("</When>", "");
                        string[] strList = currentLine.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < strList.Length; i++)
                        {
                            lstWhen.Add(strList[i]);
                        }
                    }
                    if (currentLine.Contains("<What>"))
                    {
                        currentLine = currentLine.Replace("<What>", "");
                        currentLine = currentLine.Replace("</What>", "");
                        string[] strList = currentLine.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < strList.Length; i++)
                        {
                            lstWhat.Add(strList[i]);
                        }
                    }
                    if (currentLine.Contains("<Where>"))
                    {
                        currentLine = currentLine.Replace("<Where>", "");
                        currentLine = currentLine.Replace("</Where>", "");
                        string[] strList = currentLine.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < strList.Length; i++)
                        {
                            lstWhere.Add(strList[i]);
                        }
                    }
                    // Same extraction, into lstFrom; From values are later written under a From
                    // element that this method creates if it is missing.
                    if (currentLine.Contains("<From>"))
                    {
                        currentLine = currentLine.Replace("<From>", "");
                        currentLine = currentLine.Replace("</From>", "");
                        string[] strList = currentLine.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < strList.Length; i++)
                        {
                            lstFrom.Add(strList[i]);
                        }
                    }
                    if (currentLine.Contains("<Operation>"))
                    {
                        currentLine = currentLine.Replace("<Operation>", "");
                        currentLine = currentLine.Replace("</Operation>", "");
                        string[] strList = currentLine.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < strList.Length; i++)
                        {
                            lstOperation.Add(strList[i]);
                        }
                    }
                    // The test is for the full "<ObjectName>" text, so it does not collide with
                    // "<ObjectType>" or "<Operation>" despite the shared first letters.
                    if (currentLine.Contains("<ObjectName>"))
                    {
                        currentLine = currentLine.Replace("<ObjectName>", "");
                        currentLine = currentLine.Replace("</ObjectName>", "");
                        string[] strList = currentLine.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < strList.Length; i++)
                        {
                            lstObjectName.Add(strList[i]);
                        }
                    }
                    if (currentLine.Contains("<ObjectType>"))
                    {
                        currentLine = currentLine.Replace("<ObjectType>", "");
                        currentLine = currentLine.Replace("</ObjectType>", "");
                        string[] strList = currentLine.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < strList.Length; i++)
                        {
                            lstObjectType.Add(strList[i]);
                        }
                    }
                }
            }

            // remove temp file
            if (File.Exists(temppath))
            {
                // The delete runs after the using block has closed the reader on the copy, so the
                // file is no longer open when it is removed.
                File.Delete(temppath);
            }
            #endregion
            
            #region UpdatingMappingFile
            XmlDocument document = new XmlDocument();
            // With no resolver, Load fetches no external resources such as a referenced DTD.
            document.XmlResolver = null;
            // From here on, filePath holds the ParserMetaData folder, ending in a separator, so
            // docPath becomes folder\\ParserMetaData\\Mapping.xml.
            filePath = filePath + "\\ParserMetaData\\";
            string docPath = filePath + "Mapping.xml";
            // A malformed Mapping.xml makes Load throw here, before anything in the XML is
            // changed.
            document.Load(docPath);

            // GetElementsByTagName matches at any depth, not only direct children of
            // FieldsMapping, so every element with one of these names is cleared below.
            XmlNodeList lWho = document.GetElementsByTagName("Who");
            XmlNodeList lWhen = document.GetElementsByTagName("When");
            XmlNodeList lWhat = document.GetElementsByTagName("What");
            XmlNodeList lWhere = document.GetElementsByTagName("Where");
            XmlNodeList lOperation = document.GetElementsByTagName("Operation");
            XmlNodeList lFrom = document.GetElementsByTagName("From");
            XmlNodeList lObjectName = document.GetElementsByTagName("ObjectName");
            XmlNodeList lObjectType = document.GetElementsByTagName("ObjectType");

            // RemoveAll drops each element's children and attributes but keeps the element. This
            // clearing must run before the FieldsSource lookups below, which take the first match
            // in document order. If an old FieldsSource were still present, the new values would
            // go into it and not into the freshly appended one.
            foreach (XmlNode xmlNode in lWho)
            {
                xmlNode.RemoveAll();
            }
            foreach (XmlNode xmlNode in lWhen)
            {
                xmlNode.RemoveAll();
            }
            foreach (XmlNode xmlNode in lWhat)
            {
                xmlNode.RemoveAll();
            }
            foreach (XmlNode xmlNode in lWhere)
            {
                xmlNode.RemoveAll();
            }
            foreach (XmlNode xmlNode in lOperation)
            {
                xmlNode.RemoveAll();
            }
            foreach (XmlNode xmlNode in lFrom)
            {
                xmlNode.RemoveAll();
            }
            foreach (XmlNode xmlNode in lObjectName)
            {
                xmlNode.RemoveAll();
            }
            foreach (XmlNode xmlNode in lObjectType)
            {
                xmlNode.RemoveAll();
            }

            #region Who

                // The path is evaluated from the document node, so it matches only when the root
                // element is FieldsMapping. It returns the first Who child of that root, which the
                // loops above have already emptied.
                XmlElement itemNode = (XmlElement)document.SelectSingleNode("FieldsMapping/Who");
                if (itemNode != null)
                {
                    // Appended to the now empty Who, this becomes its only FieldsSource, so the
                    // lookup below finds it.
                    XmlNode valueNode = document.CreateElement("FieldsSource");
                    valueNode.InnerText = "";
                    itemNode.AppendChild(valueNode);
                }

                // The values are attached to whatever this lookup finds, and the loop dereferences
                // it for each entry. So Mapping.xml needs a FieldsMapping/Who element whenever
                // lstWho has entries; with an empty list nothing is written and no Who is created.
                XmlElement itemChildNode = (XmlElement)document.SelectSingleNode("FieldsMapping/Who/FieldsSource");
                if (itemChildNode != null)
                {
                    XmlNode valueChildNode = document.CreateElement("FieldsSource");
                    valueChildNode.InnerText = "";
                }

                // Each list entry becomes one FieldSource, and its slash-separated parts become
                // its Name children. "a/b" gives a FieldSource holding Name "a" then Name "b",
                // while "c" gives a single Name "c".
                for (int i = 0; i < lstWho.Count; i++)
                {
                    XmlNode valChildNode = document.CreateElement("FieldSource");
                    valChildNode.InnerText = "";
                    itemChildNode.AppendChild(valChildNode);

                    string val = lstWho[i];
                    if (val.Contains("/"))
                    {
                        // Empty pieces are dropped, so "a//b" still gives two Names, and an entry
                        // of just "/" gives a FieldSource with no Name at all.
                        string[] vals = val.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                        for (int j = 0; j < vals.Length; j++)
                        {
                            XmlNode nameNode = document.CreateElement("Name");
                            nameNode.InnerText = vals[j];
                            valChildNode.AppendChild(nameNode);
                        }
                    }
                    else
                    {
                        // Without a slash, the whole entry becomes the single Name.
                        XmlNode nameNode = document.CreateElement("Name");
                        nameNode.InnerText = val;
                        valChildNode.AppendChild(nameNode);
                    }
                }

            #endregion Who
            
            #region When
                // When follows the same steps as Who: an empty FieldsSource under the first,
                // already cleared When, then one FieldSource per entry of lstWhen.
                XmlElement itemNode1 = (XmlElement)document.SelectSingleNode("FieldsMapping/When");
                if (itemNode1 != null)
                {
                    XmlNode valueNode = document.CreateElement("FieldsSource");
                    valueNode.InnerText = "";
                    itemNode1.AppendChild(valueNode);
                }

                // As with Who, a non-empty lstWhen needs a FieldsMapping/When element, because the
                // loop dereferences this lookup.
                XmlElement itemChildNode1 = (XmlElement)document.SelectSingleNode("FieldsMapping/When/FieldsSource");
                if (itemChildNode1 != null)
                {
                    XmlNode valueChildNode = document.CreateElement("FieldsSource");
                    valueChildNode.InnerText = "";
                }

                for (int i = 0; i < lstWhen.Count; i++)
                {
                    XmlNode valChildNode = document.CreateElement("FieldSource");
                    valChildNode.InnerText = "";
                    itemChildNode1.AppendChild(valChildNode);

                    string val = lstWhen[i];
                    if (val.Contains("/"))
                    {
                        string[] vals = val.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                        for (int j = 0; j < vals.Length; j++)
                        {
                            XmlNode nameNode = document.CreateElement("Name");
                            nameNode.InnerText = vals[j];
                            valChildNode.AppendChild(nameNode);
                        }
                    }
                    else
                    {
                        XmlNode nameNode = document.CreateElement("Name");
                        nameNode.InnerText = val;
                        valChildNode.AppendChild(nameNode);
                    }
                }
            #endregion When

            #region What
                // What is rebuilt the same way, from lstWhat, and needs a FieldsMapping/What
                // element whenever lstWhat has entries.
                XmlElement itemNode2 = (XmlElement)document.SelectSingleNode("FieldsMapping/What");
                if (itemNode2 != null)
                {
                    XmlNode valueNode = document.CreateElement("FieldsSource");
                    valueNode.InnerText = "";
                    itemNode2.AppendChild(valueNode);
                }

                XmlElement itemChildNode2 = (XmlElement)document.SelectSingleNode("FieldsMapping/What/FieldsSource");
                if (itemChildNode2 != null)
                {
                    XmlNode valueChildNode = document.CreateElement("FieldsSource");
                    valueChildNode.InnerText = "";
                }

                for (int i = 0; i < lstWhat.Count; i++)
                {
                    XmlNode valChildNode = document.CreateElement("FieldSource");
                    valChildNode.InnerText = "";
                    itemChildNode2.AppendChild(valChildNode);

                    string val = lstWhat[i];
                    if (val.Contains("/"))
                    {
                        string[] vals = val.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                        for (int j = 0; j < vals.Length; j++)
                        {
                            XmlNode nameNode = document.CreateElement("Name");
                            nameNode.InnerText = vals[j];
                            valChildNode.AppendChild(nameNode);
                        }
                    }
                    else
                    {
                        XmlNode nameNode = document.CreateElement("Name");
                        nameNode.InnerText = val;
                        valChildNode.AppendChild(nameNode);
                    }
                }
            #endregion What

            #region Where
                // Where is rebuilt the same way, from lstWhere, under the first direct Where child
                // of the root.
                XmlElement itemNode3 = (XmlElement)document.SelectSingleNode("FieldsMapping/Where");
                if (itemNode3 != null)
                {
                    XmlNode valueNode = document.CreateElement("FieldsSource");
                    valueNode.InnerText = "";
                    itemNode3.AppendChild(valueNode);
                }

                XmlElement itemChildNode3 = (XmlElement)document.SelectSingleNode("FieldsMapping/Where/FieldsSource");
                if (itemChildNode3 != null)
                {
                    XmlNode valueChildNode = document.CreateElement("FieldsSource");
                    valueChildNode.InnerText = "";
                }

                for (int i = 0; i < lstWhere.Count; i++)
                {
                    XmlNode valChildNode = document.CreateElement("FieldSource");
                    valChildNode.InnerText = "";
                    itemChildNode3.AppendChild(valChildNode);

                    string val = lstWhere[i];
                    if (val.Contains("/"))
                    {
                        string[] vals = val.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                        for (int j = 0; j < vals.Length; j++)
                        {
                            XmlNode nameNode = document.CreateElement("Name");
                            nameNode.InnerText = vals[j];
                            valChildNode.AppendChild(nameNode);
                        }
                    }
                    else
                    {
                        XmlNode nameNode = document.CreateElement("Name");
                        nameNode.InnerText = val;
                        valChildNode.AppendChild(nameNode);
                    }
                }
            #endregion Where

            #region Operation
                // Operation is rebuilt the same way, from lstOperation; it is the last category
                // that relies on its element already being in Mapping.xml.
                XmlElement itemNode4 = (XmlElement)document.SelectSingleNode("FieldsMapping/Operation");
                if (itemNode4 != null)
                {
                    XmlNode valueNode = document.CreateElement("FieldsSource");
                    valueNode.InnerText = "";
                    itemNode4.AppendChild(valueNode);
                }

                XmlElement itemChildNode4 = (XmlElement)document.SelectSingleNode("FieldsMapping/Operation/FieldsSource");
                if (itemChildNode4 != null)
                {
                    XmlNode valueChildNode = document.CreateElement("FieldsSource");
                    valueChildNode.InnerText = "";
                }

                for (int i = 0; i < lstOperation.Count; i++)
                {
                    XmlNode valChildNode = document.CreateElement("FieldSource");
                    valChildNode.InnerText = "";
                    itemChildNode4.AppendChild(valChildNode);

                    string val = lstOperation[i];
                    if (val.Contains("/"))
                    {
                        string[] vals = val.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                        for (int j = 0; j < vals.Length; j++)
                        {
                            XmlNode nameNode = document.CreateElement("Name");
                            nameNode.InnerText = vals[j];
                            valChildNode.AppendChild(nameNode);
                        }
                    }
                    else
                    {
                        XmlNode nameNode = document.CreateElement("Name");
                        nameNode.InnerText = val;
                        valChildNode.AppendChild(nameNode);
                    }
                }
            #endregion Operation

            #region From
                // Unlike the five categories above, From, ObjectName and ObjectType get a new
                // category element appended to the end of FieldsMapping when there is none yet.
                XmlElement itemNode5 = (XmlElement)document.SelectSingleNode("FieldsMapping");
                // The existence test looks only for From as a direct child of the root. A From
                // placed anywhere else, though emptied above, does not stop a new one from being
                // appended here.
                if (itemNode5 != null && document.SelectSingleNode("FieldsMapping/From") == null)
                {
                    // The new element goes last among the root's children, after every category
                    // already present.
                    XmlNode valueNode = document.CreateElement("From");
                    valueNode.InnerText = "";
                    itemNode5.AppendChild(valueNode);
                }

                // SelectSingleNode returns the first From in document order: the one appended
                // above, or the cleared From that Mapping.xml already had.
                XmlElement itemChildNode5 = (XmlElement)document.SelectSingleNode("FieldsMapping/From");
                // When From already existed, it was emptied above, so this FieldsSource is its
                // only child.
                if (itemChildNode5 != null)
                {
                    XmlNode valueChildNode = document.CreateElement("FieldsSource");
                    valueChildNode.InnerText = "";
                    itemChildNode5.AppendChild(valueChildNode);
                }

                // Again the first match is taken, so this is the FieldsSource added to whichever
                // From the lookup above found.
                XmlElement itemChildNode6 = (XmlElement)document.SelectSingleNode("FieldsMapping/From/FieldsSource");
                if (itemChildNode6 != null)
                {
                    XmlNode valueChildNode = document.CreateElement("FieldsSource");
                    valueChildNode.InnerText = "";
                }

                // The steps above create From and its FieldsSource whenever the root is
                // FieldsMapping, so this loop always has a target in that case, even if
                // Mapping.xml had no From.
                for (int i = 0; i < lstFrom.Count; i++)
                {
                    XmlNode valChildNode = document.CreateElement("FieldSource");
                    valChildNode.InnerText = "";
                    itemChildNode6.AppendChild(valChildNode);

                    string val = lstFrom[i];
                    if (val.Contains("/"))
                    {
                        string[] vals = val.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                        for (int j = 0; j < vals.Length; j++)
                        {
                            XmlNode nameNode = document.CreateElement("Name");
                            nameNode.InnerText = vals[j];
                            valChildNode.AppendChild(nameNode);
                        }
                    }
                    else
                    {
                        XmlNode nameNode = document.CreateElement("Name");
                        nameNode.InnerText = val;
                        valChildNode.AppendChild(nameNode);
                    }
                }

                #endregion From

                #region ObjectName
                // ObjectName is handled like From: appended to the end of the root if absent,
                // given one FieldsSource, then filled from lstObjectName.
                XmlElement itemNode6 = (XmlElement)document.SelectSingleNode("FieldsMapping");
                if (itemNode6 != null && document.SelectSingleNode("FieldsMapping/ObjectName") == null)
                {
                    XmlNode valueNode = document.CreateElement("ObjectName");
                    valueNode.InnerText = "";
                    itemNode6.AppendChild(valueNode);
                }

                // As with From, this is the first direct ObjectName child: either the newly
                // appended one or the existing one, emptied above.
                XmlElement itemChildNode7 = (XmlElement)document.SelectSingleNode("FieldsMapping/ObjectName");
                if (itemChildNode7 != null)
                {
                    XmlNode valueChildNode = document.CreateElement("FieldsSource");
                    valueChildNode.InnerText = "";
                    itemChildNode7.AppendChild(valueChildNode);
                }

                XmlElement itemChildNode8 = (XmlElement)document.SelectSingleNode("FieldsMapping/ObjectName/FieldsSource");
                if (itemChildNode8 != null)
                {
                    XmlNode valueChildNode = document.CreateElement("FieldsSource");
                    valueChildNode.InnerText = "";
                }

                // One FieldSource per entry of lstObjectName, split on slashes into Name children
                // exactly as in the other categories.
                for (int i = 0; i < lstObjectName.Count; i++)
                {
                    XmlNode valChildNode = document.CreateElement("FieldSource");
                    valChildNode.InnerText = "";
                    itemChildNode8.AppendChild(valChildNode);

                    string val = lstObjectName[i];
                    if (val.Contains("/"))
                    {
                        string[] vals = val.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                        for (int j = 0; j < vals.Length; j++)
                        {
                            XmlNode nameNode = document.CreateElement("Name");
                            nameNode.InnerText = vals[j];
                            valChildNode.AppendChild(nameNode);
                        }
                    }
                    else
                    {
                        XmlNode nameNode = document.CreateElement("Name");
                        nameNode.InnerText = val;
                        valChildNode.AppendChild(nameNode);
                    }
                }

                #endregion ObjectName

                #region ObjectType
                // ObjectType is handled in the same way. When From, ObjectName and ObjectType are
                // all missing, they are appended in that order at the end of the root.
                XmlElement itemNode7 = (XmlElement)document.SelectSingleNode("FieldsMapping");
                if (itemNode7 != null && document.SelectSingleNode("FieldsMapping/ObjectType") == null)
                {
                    XmlNode valueNode = document.CreateElement("ObjectType");
                    valueNode.InnerText = "";
                    itemNode7.AppendChild(valueNode);
                }

                XmlElement itemChildNode9 = (XmlElement)document.SelectSingleNode("FieldsMapping/ObjectType");
                if (itemChildNode9 != null)
                {
                    XmlNode valueChildNode = document.CreateElement("FieldsSource");
                    valueChildNode.InnerText = "";
                    itemChildNode9.AppendChild(valueChildNode);
                }

                XmlElement itemChildNode10 = (XmlElement)document.SelectSingleNode("FieldsMapping/ObjectType/FieldsSource");
                if (itemChildNode10 != null)
                {
                    XmlNode valueChildNode = document.CreateElement("FieldsSource");
                    valueChildNode.InnerText = "";
                }

                // Fills the ObjectType FieldsSource from lstObjectType with the same FieldSource
                // and Name layout.
                for (int i = 0; i < lstObjectType.Count; i++)
                {
                    XmlNode valChildNode = document.CreateElement("FieldSource");
                    valChildNode.InnerText = "";
                    itemChildNode10.AppendChild(valChildNode);

                    string val = lstObjectType[i];
                    if (val.Contains("/"))
                    {
                        string[] vals = val.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                        for (int j = 0; j < vals.Length; j++)
                        {
                            XmlNode nameNode = document.CreateElement("Name");
                            nameNode.InnerText = vals[j];
                            valChildNode.AppendChild(nameNode);
                        }
                    }
                    else
                    {
                        XmlNode nameNode = document.CreateElement("Name");
                        nameNode.InnerText = val;
                        valChildNode.AppendChild(nameNode);
                    }
                }
                // This is the only write to Mapping.xml, and it replaces the file with the rebuilt
                // document. Every category is emptied before it is refilled, so a second run with
                // the same CustomMapping.txt produces the same elements again.
                document.Save(docPath);
            #endregion ObjectType
            #endregion
        }
        #endregion MappingFile
    }
}
