/*
 * Compares two JSON trees and writes application log lines. CompareObjects walks the source
 * object's properties and hands nested objects back to itself and arrays to CompareArrays, which
 * compares element by element and hands object elements back to CompareObjects. Both return a
 * StringBuilder of newline-terminated difference lines, which the caller concatenates.
 * WriteErrorLog appends a timestamped line to a log file and then deletes oversized text files,
 * using GetFileSizeInMB to measure them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Dynamic;
using System.IO;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ConnectorInterfaces;
using Chilkat;
using System.Net.NetworkInformation;

namespace Clouds
{
    public partial class TCP : ConnectorInterfaces.IConnector
    {
        /// <summary>
        /// Cached log base directory, filled on the first WriteErrorLog call and reused for the
        /// life of the process.
        /// </summary>
        private static string m_LogPath = "";
        public static bool bflag = false;
        /// <summary>
        /// Only the keys of source are visited, so keys that exist only in target produce no line.
        /// Each reported line names just the key, without its parent path.
        /// </summary>
        public static StringBuilder CompareObjects(JObject source, JObject target)
        {
            StringBuilder sb = new StringBuilder();
            foreach (var property in source)
            {
                if (property.Value.Type == JTokenType.Object)
                {
                    if (target.GetValue(property.Key) == null)
                    {
                        sb.Append("Key " + property.Key + " not found" + Environment.NewLine);
                    }
                    else if (target.GetValue(property.Key).Type != JTokenType.Object)
                    {
                        sb.Append("Key " + property.Key + " is not an object in target" + Environment.NewLine);
                    }
                    else
                    {
                        // Nested objects are diffed recursively and their lines are appended in
                        // place.
                        sb.Append(CompareObjects(property.Value.ToObject<JObject>(), target.GetValue(property.Key).ToObject<JObject>()));
                    }
                }
                else if (property.Value.Type == JTokenType.Array)
                {
                    if (target.GetValue(property.Key) == null)
                    {
                        sb.Append("Key " + property.Key + " not found" + Environment.NewLine);
                    }
                    else if (target.GetValue(property.Key).Type != JTokenType.Array)
                    {
                        sb.Append("Key " + property.Key + " is not an array in target" + Environment.NewLine);
                    }
                    else
                    {
                        sb.Append(CompareArrays(property.Value.ToObject<JArray>(), target.GetValue(property.Key).ToObject<JArray>(), property.Key));
                    }
                }
                else
                {
                    var Source_Value = property.Value;
                    var Target_Value = target.GetValue(property.Key);
                    if (Target_Value == null)
                    {
                        sb.Append("Key " + property.Key + " not found" + Environment.NewLine);
                    }
                    else if (!JToken.DeepEquals(Source_Value, Target_Value))
                    {
                        // Scalars, nulls and mismatched primitive types all go through DeepEquals
                        // here, so 1 and "1" differ.
                        sb.Append("Key " + property.Key + ": " + property.Value + " !=  " + target.Property(property.Key).Value + Environment.NewLine);
                    }
                }
            }
            return sb;
        }

        /// <summary>
        /// Compares by position up to source.Count only, so extra trailing target elements are
        /// ignored.
        /// </summary>
        public static StringBuilder CompareArrays(JArray source, JArray target, string arrayName = "")
        {
            StringBuilder sb = new StringBuilder();
            for (var index = 0; index < source.Count; index++)
            {
                var item = source[index];
                // A source object is diffed key by key when the target slot holds an object or is
                // past the end. Any other target type falls through to the whole-value comparison
                // below.
                if (item.Type == JTokenType.Object && (index >= target.Count || target[index].Type == JTokenType.Object))
                {
                    // A missing target element becomes an empty object, so every key of the source
                    // element is reported as "not found".
                    JToken target_item = (index >= target.Count) ? new JObject() : target[index];
                    sb.Append(CompareObjects(item.ToObject<JObject>(), target_item.ToObject<JObject>()));
                }
                else
                {
                    // A missing scalar element is compared with an empty string. For example,
                    // source [1,2] and target [1] under name "ids" yields "Key ids[1]: 2 != ".
                    var Target_item = (index >= target.Count) ? "" : target[index];
                    if (!JToken.DeepEquals(item, Target_item))
                    {
                        if (string.IsNullOrEmpty(arrayName))
                        {
                            sb.Append("Index " + index + ": " + item + " != " + Target_item + Environment.NewLine);
                        }
                        else
                        {
                            sb.Append("Key " + arrayName + "[" + index + "]: " + item + " != " + Target_item + Environment.NewLine);
                        }
                    }
                }
            }
            return sb;

        }
        /// <summary>
        /// Generic method to append the processed errors to the specified log file
        /// </summary>
        /// <param name="Errors">Errors.</param>
        internal static void WriteErrorLog(string Errors)
        {
            try
            {
                if (string.IsNullOrEmpty(m_LogPath))
                {
                    // Defaults to the folder containing the executing assembly.
                    m_LogPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                }
                // Builds the path with a Windows backslash separator.
                string folderpath = m_LogPath + "\\UALogs";
                if (!Directory.Exists(folderpath))
                {
                    Directory.CreateDirectory(folderpath);
                }
                // After the append, any .txt file in the folder larger than 1 MB is deleted,
                // including Log.txt itself, so the log restarts once it grows past that size.
                File.AppendAllText(folderpath + "\\Log.txt", DateTime.Now.ToString() + "    " + Errors + Environment.NewLine);
                // delete the txt files if its more than 1mb
                IEnumerable<string> files = Directory.EnumerateFiles(folderpath, "*.txt");
                foreach (string filepath in files)
                {
                    if (File.Exists(filepath) && TCP.GetFileSizeInMB(filepath) > 1)
                        File.Delete(filepath);
                }
            }
            catch { }
        }

        /// <summary>
        /// Returns the file size in MB when file path is passed.
        /// </summary>
        /// <returns>The file size in MB.</returns>
        /// <param name="str_FilePath">File path.</param>
        internal static double GetFileSizeInMB(string str_FilePath)
        {
            double b_Return = 0;
            try
            {
                FileInfo fi = new FileInfo(str_FilePath);
                long l_FileInBytes = fi.Length;
                // Bytes divided by 1024 twice in float. For example, 1,572,864 bytes gives 1.5,
                // and the caller's "> 1" test deletes a file only above 1,048,576 bytes.
                b_Return = (l_FileInBytes / 1024f) / 1024f;
            }
            catch (Exception)
            {
            }
            // Returns 0 if the file cannot be read, so such files are never deleted.
            return b_Return;
        }
    }
}
