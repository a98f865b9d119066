/*
 * Compares two JSON trees and logs messages to a file. CompareObjects walks each source property,
 * recursing into nested objects and passing arrays to CompareArrays, which matches elements by
 * index and calls back into CompareObjects for object elements. Both return a StringBuilder with
 * one line per difference; properties or elements that exist only in the target are never
 * reported. WriteErrorLog appends a timestamped line to a UALogs folder and then uses
 * GetFileSizeInMB to delete oversized log files.
 */
#region NameSpaces

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Data;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

#endregion

namespace Clouds
{
    public partial class SecureTCP : ConnectorInterfaces.IConnector
    {
        #region variables

        /// <summary>
        /// Static, so one base log path is shared by every instance; it stays empty until the first
        /// WriteErrorLog call fills it with the executing assembly's directory.
        /// </summary>
        static string m_LogPath = "";

        #endregion

        #region Common routines
        public static StringBuilder CompareObjects(JObject source, JObject target)
        {
            StringBuilder sb = new StringBuilder();
            // enumerate source object properties
            foreach (var sourceProperty in source)
            {
                // check whether target object has the same property
                if (sourceProperty.Value.Type == JTokenType.Object)
                {
                    // for JSON objects - do recursive call
                    if (target.GetValue(sourceProperty.Key) == null)
                    {
                        sb.Append("Key " + sourceProperty.Key + " not found" + Environment.NewLine);
                    }
                    else if (target.GetValue(sourceProperty.Key).Type != JTokenType.Object)
                    {
                        sb.Append("Key " + sourceProperty.Key + " is not an object in target" + Environment.NewLine);
                    }
                    else
                    {
                        // The nested result is appended as is, so a difference deep in the tree is
                        // reported by its own key name, with no parent path.
                        sb.Append(CompareObjects(sourceProperty.Value.ToObject<JObject>(), target.GetValue(sourceProperty.Key).ToObject<JObject>()));
                    }
                }
                else if (sourceProperty.Value.Type == JTokenType.Array)
                {
                    // for JSON arrays - enumerate and call CompareArrays routine
                    if(target.GetValue(sourceProperty.Key) == null)
                    {
                        sb.Append("Key " + sourceProperty.Key + " not found" + Environment.NewLine);
                    }
                    else if (target.GetValue(sourceProperty.Key).Type != JTokenType.Array)
                    {
                        sb.Append("Key " + sourceProperty.Key + " is not an array in target" + Environment.NewLine);
                    }
                    else
                    {
                        sb.Append(CompareArrays(sourceProperty.Value.ToObject<JArray>(), target.GetValue(sourceProperty.Key).ToObject<JArray>(), sourceProperty.Key));
                    }
                }
                else
                {
                    // for values ([JsonValue]) - compare the tokens
                    var s = sourceProperty.Value;
                    // find the property of the same name
                    var t = target.GetValue(sourceProperty.Key);
                    // A source property missing from the target is reported, but the loop then
                    // moves on to the next property.
                    if (t == null)
                    {
                        sb.Append("Key " + sourceProperty.Key + " not found" + Environment.NewLine);
                    }
                    else if(!JToken.DeepEquals(s, t))
                    {
                        sb.Append("Key " + sourceProperty.Key + ": " + sourceProperty.Value + " !=  " + target.Property(sourceProperty.Key).Value + Environment.NewLine);
                    }
                }
            }
            // An empty builder means every source property matched.
            return sb;
        }

        //compares JArrays
        public static StringBuilder CompareArrays(JArray source, JArray target, string arrayName = "")
        {
            StringBuilder sb = new StringBuilder();
            // there are two options here:
            // A) arrays are the same
            // B) extra or missing elements or different order
            
            for (int i = 0; i < source.Count; i++)
            {
                
                var s = source[i];
                // An object element is compared as an object when the target either has no element
                // at that index or also has an object there. A missing element becomes an empty
                // JObject, so each of its keys is reported as "not found".
                if (s.Type == JTokenType.Object && (i >= target.Count || target[i].Type == JTokenType.Object))
                {
                    var t = i >= target.Count ? new JObject() : target[i]; 
                    sb.Append(CompareObjects(s.ToObject<JObject>(), t.ToObject<JObject>()));
                }
                else
                {
                    // When the target is shorter, the source element is compared with the string
                    // "". For example, source [1,2] and target [1] with arrayName "a" give "Key
                    // a[1]: 2 != ".
                    var t = i >= target.Count ? "" : target[i];
                    if (JToken.DeepEquals(s, t) == false)
                    {
                        if (String.IsNullOrEmpty(arrayName))
                        {
                            sb.Append("Index " + i + ": " + s + " != " + t + Environment.NewLine);
                        }
                        else
                        {
                            sb.Append("Key " + arrayName + "[" + i + "]: " + s + " != " + t + Environment.NewLine);
                        }

                    }
                }
            }

            return sb;

        }

        #endregion


        
        //Log path and file
        internal static void WriteErrorLog(string Errors)
        {

            // Any failure is swallowed, so writing to the log never throws back to the caller.
            try
            {
                // The path is set on the first call and reused afterwards.
                if (string.IsNullOrEmpty(m_LogPath))
                {
                    m_LogPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                }
                string ApplicationLocation = m_LogPath + "\\UALogs";
                if (!Directory.Exists(ApplicationLocation))
                {
                    Directory.CreateDirectory(ApplicationLocation);
                }
                // The entry is appended before the size check. If this write pushes Log.txt past 1
                // MB, the file is deleted together with the new entry in the same call.
                File.AppendAllText(ApplicationLocation + "\\Log.txt", DateTime.Now.ToString() + "    " + Errors + Environment.NewLine);

                // Every .txt file in the folder is checked, not only Log.txt.
                IEnumerable<string> files = Directory.EnumerateFiles(ApplicationLocation, "*.txt");
                foreach (string currentFile in files)
                {
                    if (File.Exists(currentFile) && GetFileSizeInMB(currentFile) > 1)
                    {
                        File.Delete(currentFile);
                    }
                }
            }
            catch { }
        }

        //get log file size in MB
        internal static double GetFileSizeInMB(string str_FilePath)
        {
            double dbFileSize = 0;
            try
            {
                FileInfo fInfo = new FileInfo(str_FilePath);
                long size = fInfo.Length;
                // Floating-point division, so 1,572,864 bytes gives 1.5, which is above the 1 MB
                // limit. If the file cannot be read, the method returns 0 and that file is never
                // deleted.
                dbFileSize = size / 1024.0f / 1024.0f;

            }
            catch (Exception)
            {

            }

            return dbFileSize;
        }
    }
}
