/*
 * Reads connection details for a remote server from DeviceInfo.dat, connects to that server, and
 * writes the server's user accounts and their SIDs to UserDetails.txt in the same folder. The
 * password line is turned back into text by DecryptString before WNetAddConnection2 uses it.
 * Account names come from NetQueryDisplayInformation, and each name is then looked up through
 * NetUserGetInfo to get its SID. The file also holds recursive JSON comparers that build text
 * reports of differences, and an error logger that keeps its file under about 10 MB.
 */
using ConnectorInterfaces;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace Clouds
{
    public partial class UDP : IConnector
    {
        #region Events Required by Agent
        /// <summary>
        /// Takes the folder that holds DeviceInfo.dat and receives UserDetails.txt. Connection
        /// failures throw IOException carrying the Win32 error code, but errors while writing the
        /// output are swallowed.
        /// </summary>
        public void GetUserInfo(string folderPath)
        {
            IntPtr buffer = IntPtr.Zero;
            uint rCount = 0;
            uint hResume = 0;
            uint nRet = ERROR_MORE_DATA;
            ArrayList userList = new ArrayList();
            ArrayList userNameList = new ArrayList();
            ArrayList userSIDList = new ArrayList();
            NET_DISPLAY_USER nduInfo = new NET_DISPLAY_USER();
            USER_INFO_23 userInfo = new USER_INFO_23();
            IntPtr userInfoPtr = IntPtr.Zero;
            string SidString = "";

            string InitFilePath = folderPath + "\\DeviceInfo.dat";
            string addr = "";
            string userName = "";
            string password = "";

            if (File.Exists(InitFilePath))
            {
                string[] data = File.ReadAllLines(InitFilePath);
                // The file must have exactly three lines: address, user name and encoded password.
                // Any other line count leaves all three values empty.
                if (data.Length == 3)
                {
                    addr = data[0];
                    addr = addr.Replace("\0", "");
                    userName = data[1];
                    userName = userName.Replace("\0", "");
                    // Null characters are also stripped inside DecryptString, so the password line
                    // is cleaned the same way as the other two.
                    password = DecryptString(data[2]);

                }
            }

            // The address is turned into a UNC server name, so an address "host" becomes "\\host".
            // If DeviceInfo.dat is missing, the name is just the two backslashes.
            addr = "\\\\" + addr;

            NETRESOURCE netResource = new NETRESOURCE();

            netResource.dwScope = 0;
            netResource.dwType = ResourceType.RESOURCETYPE_ANY;
            netResource.dwDisplayType = ResourceDisplayType.RESOURCEDISPLAYTYPE_GENERIC;
            netResource.dwUsage = 0;
            netResource.lpLocalName = "";
            netResource.lpRemoteName = addr;
            netResource.lpComment = "";
            netResource.lpProvider = "";

            // Forces off any existing connection to the server before reconnecting with the file's
            // credentials. ERROR_NOT_CONNECTED is accepted, because having nothing to cancel is
            // the normal case.
            int Error = WNetCancelConnection2(addr, CONNECT_UPDATE_PROFILE, true);
            if (Error != NO_ERROR && Error != ERROR_NOT_CONNECTED)
                throw new IOException("Error in connection", Error);
            Error = WNetAddConnection2(netResource, password, userName, 0);
            if (Error != NO_ERROR)
                throw new IOException("Error in connection", Error);


            // Pages through the account list until the API stops reporting ERROR_MORE_DATA.
            do
            {
                // Level 1 asks for user account entries, starting at hResume. The count 10 and the
                // length 24 are the requested entry count and preferred buffer size.
                nRet = NetQueryDisplayInformation(addr, 1, hResume, 10, 24, out rCount, out buffer);

                if (rCount > 0)
                {
                    if (buffer != IntPtr.Zero)
                    {
                        // Only the first NET_DISPLAY_USER in the returned buffer is read on each
                        // pass. Its usri1_next_index then becomes the starting index for the next
                        // call.
                        nduInfo = (NET_DISPLAY_USER)Marshal.PtrToStructure(buffer, typeof(NET_DISPLAY_USER));
                        userList.Add(Marshal.PtrToStringUni(nduInfo.usri1_name));
                    }
                    hResume = nduInfo.usri1_next_index;
                    if (buffer != IntPtr.Zero)
                    {
                        // The API allocates the buffer, so it is released here after the entry has
                        // been copied out.
                        NetApiBufferFree(buffer);
                    }
                }
            }
            while (nRet == ERROR_MORE_DATA);
            {
                // A fixed root entry is always the first line of the output, ahead of any
                // enumerated account.
                string Root = "UserName:root,UserSID:S-1-22-1-0";
                userSIDList.Add(Root);

                foreach (string users in userList)
                {
                    // Level 23 returns a USER_INFO_23 that includes the account SID. Accounts
                    // whose lookup does not return NERR_Success are left out of the output.
                    int ntstatus = NetUserGetInfo(addr, users, 23, out userInfoPtr);
                    if (ntstatus == NERR_Success)
                    {

                        userInfo = (USER_INFO_23)Marshal.PtrToStructure(userInfoPtr, typeof(USER_INFO_23));

                        // SidString is passed by ref and then used to build the
                        // "UserName:x,UserSID:y" line for this account.
                        ConvertSidToStringSid(userInfo.usri23_user_sid, ref SidString);

                        userNameList.Add(SidString);
                        string UserNameAndUSerSID = "UserName:" + users + ",UserSID:" + SidString;
                        userSIDList.Add(UserNameAndUSerSID);

                    }
                }
                string path = folderPath;
                try
                {
                    string localfile = "";
                    // Nothing is written when the folder path is empty or does not exist as a
                    // directory.
                    if (path != "")
                    {
                        if (Directory.Exists(path))
                        {
                            localfile = path + "\\" + "UserDetails.txt";
                            if (!File.Exists(localfile))
                            {
                                foreach (string user in userSIDList)
                                {
                                    File.AppendAllText(localfile, user, Encoding.Unicode);
                                    File.AppendAllText(localfile, "\n", Encoding.Unicode);
                                }
                            }
                            else
                            {
                                // An existing UserDetails.txt is deleted first, so the appends
                                // below rebuild it from scratch instead of adding to old content.
                                // Each entry is written in UTF-16, followed by a newline.
                                File.Delete(localfile);
                                foreach (string user in userSIDList)
                                {
                                    File.AppendAllText(localfile, user, Encoding.Unicode);
                                    File.AppendAllText(localfile, "\n", Encoding.Unicode);
                                }
                            }
                        }

                    }
                }
                catch (Exception e)
                {
                }
            }
        }

        /// <summary>
        /// The sequential Unicode layout mirrors the level 23 user record: three string pointers,
        /// the flags, then the SID pointer that ConvertSidToStringSid reads.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct USER_INFO_23
        {
            public string usri23_name;
            public string usri23_full_name;
            public string usri23_usr_comment;
            public int usri1008_flags;
            public IntPtr usri23_user_sid;
        }
        public enum ResourceScope : int
        {
            RESOURCE_CONNECTED = 1,
            RESOURCE_GLOBALNET = 2,
            RESOURCE_REMEMBERED = 3,
            RESOURCE_RECENT = 4,
            RESOURCE_CONTEXT = 5
        }
        public enum ResourceType : int
        {
            RESOURCETYPE_ANY = 0,
            RESOURCETYPE_DISK = 1,
            RESOURCETYPE_PRINT = 2,
            RESOURCETYPE_RESERVED = 8,
            RESOURCETYPE_UNKNOWN = -1
        }

        public enum ResourceDisplayType : int
        {
            RESOURCEDISPLAYTYPE_GENERIC = 0,
            RESOURCEDISPLAYTYPE_DOMAIN = 1,
            RESOURCEDISPLAYTYPE_SERVER = 2,
            RESOURCEDISPLAYTYPE_SHARE = 3,
            RESOURCEDISPLAYTYPE_FILE = 4,
            RESOURCEDISPLAYTYPE_GROUP = 5,
            RESOURCEDISPLAYTYPE_NETWORK = 6,
            RESOURCEDISPLAYTYPE_ROOT = 7,
            RESOURCEDISPLAYTYPE_SHAREADMIN = 8,
            RESOURCEDISPLAYTYPE_DIRECTORY = 9,
            RESOURCEDISPLAYTYPE_TREE = 10,
            RESOURCEDISPLAYTYPE_NDSCONTAINER = 11
        }

        public enum ResourceUsage : int
        {
            RESOURCEUSAGE_CONNECTABLE = 0x00000001,
            RESOURCEUSAGE_CONTAINER = 0x00000002,
            RESOURCEUSAGE_NOLOCALDEVICE = 0x00000004,
            RESOURCEUSAGE_SIBLING = 0x00000008,
            RESOURCEUSAGE_ATTACHED = 0x00000010,
            /// <summary>
            /// Combines the connectable, container and attached flags, giving 0x13.
            /// </summary>
            RESOURCEUSAGE_ALL = (RESOURCEUSAGE_CONNECTABLE
                                  | RESOURCEUSAGE_CONTAINER
                                  | RESOURCEUSAGE_ATTACHED),
        }
        /// <summary>
        /// Matches the level 1 display record. The name, comment and full-name fields are pointers
        /// into the API buffer, so they are only valid until NetApiBufferFree runs.
        /// </summary>
        public struct NET_DISPLAY_USER
        {
            public IntPtr usri1_name;
            public IntPtr usri1_comment;
            public uint usri1_flags;
            public IntPtr usri1_full_name;
            public uint usri1_user_id;
            public uint usri1_next_index;
        }
        /// <summary>
        /// Record shape for group entries of the same display-information API.
        /// </summary>
        public struct NET_DISPLAY_GROUP
        {
            public IntPtr grp_name;
            public IntPtr grp_comment;
            public int grp_group_id;
            public int grp_attributes;
            public int grp_next_index;
        }
        /// <summary>
        /// Record shape for machine entries of the same display-information API.
        /// </summary>
        public struct NET_DISPLAY_MACHINE
        {
            public IntPtr usri2_name;
            public IntPtr usri2_comment;
            public int usri2_flags;
            public int usri2_user_id;
            public int usri2_next_index;
        }
        /// <summary>
        /// Declared as a class, so the marshaller passes it to WNetAddConnection2 as a pointer to
        /// the structure.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private class NETRESOURCE
        {
            public ResourceScope dwScope;
            public ResourceType dwType;
            public ResourceDisplayType dwDisplayType;
            public ResourceUsage dwUsage;
            public string lpLocalName;
            public string lpRemoteName;
            public string lpComment;
            public string lpProvider;
        }
        /// <summary>
        /// Walks only the keys of source, so keys that exist only in target are never reported.
        /// Objects and arrays are compared recursively, and every finding is one line of text in
        /// the returned builder.
        /// </summary>
        public static StringBuilder CompareObjects(
           JObject source, JObject target)
        {
            StringBuilder _Res = new StringBuilder();

            foreach (KeyValuePair<string, JToken> sourcePair in source)
            {
                if (sourcePair.Value.Type == JTokenType.Object)
                {
                    if (target.GetValue(sourcePair.Key) == null)
                    {
                        _Res.Append("Key " + sourcePair.Key + " not found" + Environment.NewLine);
                        continue;
                    }
                    if (target.GetValue(sourcePair.Key).Type != JTokenType.Object)
                    {
                        _Res.Append("Key " + sourcePair.Key + " is not an object in target" + Environment.NewLine);
                        continue;
                    }

                    // Differences found inside nested objects are appended without the parent key
                    // name, so their lines show only the inner key.
                    _Res.Append(
                        CompareObjects(
                            sourcePair.Value.ToObject<JObject>(),
                            target.GetValue(sourcePair.Key).ToObject<JObject>()));
                }
                else if (sourcePair.Value.Type == JTokenType.Array)
                {
                    if (target.GetValue(sourcePair.Key) == null)
                    {
                        _Res.Append("Key " + sourcePair.Key + " not found" + Environment.NewLine);
                        continue;
                    }
                    if (target.GetValue(sourcePair.Key).Type != JTokenType.Array)
                    {
                        _Res.Append("Key " + sourcePair.Key + " is not an array in target" + Environment.NewLine);
                        continue;
                    }

                    _Res.Append(
                        CompareArrays(
                            sourcePair.Value.ToObject<JArray>(),
                            target.GetValue(sourcePair.Key).ToObject<JArray>(),
                            sourcePair.Key));
                }
                else
                {
                    var sourceValue = sourcePair.Value;
                    var targetToken = target.GetValue(sourcePair.Key);
                    if (targetToken == null)
                    {
                        _Res.Append("Key " + sourcePair.Key + " not found" + Environment.NewLine);
                        continue;
                    }

                    // Scalars are compared with DeepEquals. For example, source {"a":1} against
                    // target {"a":2} adds "Key a: 1 !=  2".
                    if (!JToken.DeepEquals(sourceValue, targetToken))
                        _Res.Append(
                        "Key " + sourcePair.Key + ": "
                            + sourcePair.Value
                            + " !=  "
                            + target.Property(sourcePair.Key).Value
                            + Environment.NewLine);
                }
            }
            return _Res;
        }
        /// <summary>
        /// Compares elements by position, for as many elements as source has. Extra elements at the
        /// end of target are ignored.
        /// </summary>
        public static StringBuilder CompareArrays(
            JArray source, JArray target,
            string arrayName = "")
        {
            StringBuilder _Res = new StringBuilder();

            for (int i = 0; i < source.Count; i++)
            {
                var s = source[i];
                // An object element is compared key by key when target has an object at that index
                // or has no element there. A missing target element is replaced by an empty
                // JObject, so every key of the source object is reported as "not found".
                if (s.Type == JTokenType.Object && (i >= target.Count || target[i].Type == JTokenType.Object))
                {
                    var t = (i >= target.Count ?
                                new JObject() :
                                target[i]);
                    _Res.Append(
                        CompareObjects(
                            s.ToObject<JObject>(),
                            t.ToObject<JObject>()));
                    continue;
                }
                // Any other missing target element is compared with an empty string. For example,
                // source [1,2,3] against target [1,5] with arrayName "n" adds "Key n[1]: 2 != 5"
                // and "Key n[2]: 3 != ".
                var tv = (i >= target.Count) ?
                            "" :
                            target[i];
                if (!JToken.DeepEquals(s, tv))
                {
                    if (string.IsNullOrEmpty(arrayName))
                        _Res.Append("Index " + i + ": " + s + " != " + tv + Environment.NewLine);
                    else
                        _Res.Append("Key " + arrayName + "[" + i + "]: " + s + " != " + tv + Environment.NewLine);
                }
            }
            return _Res;
        }

        #endregion Events Required by Agent

        #region Other Useful Methods Region

        /// <summary>
        /// Appends one timestamped line per call. All exceptions are swallowed, so logging never
        /// throws to the caller.
        /// </summary>
        public void WriteErrorLog(string strErrorFilePath, string errLog)
        {
            try
            {
                // Delete error log, if it exceeds 10 MB
                if (File.Exists(strErrorFilePath))
                {
                    // GetFileSizeInMB returns 0 when the size cannot be read, so such a file is
                    // never deleted here.
                    if (GetFileSizeInMB(strErrorFilePath) > 10)
                    {
                        File.Delete(strErrorFilePath);
                    }
                }

                // Create error log, if doesn't exists
                if (!File.Exists(strErrorFilePath))
                {
                    File.Create(strErrorFilePath).Dispose();
                }

                // Write error to log
                TextWriter tw = new StreamWriter(strErrorFilePath, true);
                // The timestamp uses the current culture's default DateTime format, followed by
                // three spaces and the message.
                tw.WriteLine(DateTime.Now.ToString() + "   " + errLog);
                tw.Close();
            }
            catch (Exception ex)
            {
            }
        }
        // Retrieves the size of the File in MB
        public double GetFileSizeInMB(string str_FilePath)
        {
            double double_FileSize = 0;
            try
            {
                // Get the size of the File in double 
                FileInfo obj_FileInfo = new FileInfo(str_FilePath);
                long long_FileSize = obj_FileInfo.Length;
                // Converts bytes to megabytes in float arithmetic. For example, 15,728,640 bytes
                // gives 15.0. The result stays 0 if reading the file info fails.
                double_FileSize = ((((long_FileSize / 1024f) / 1024f)));
            }
            catch (Exception ex)
            {
            }
            return double_FileSize;
        }

        /// <summary>
        /// Reverses the text, then reads it two characters at a time as hexadecimal bytes. Each
        /// byte is XORed with a constant, and the low eight bits of the result become one output
        /// character.
        /// </summary>
        public static string DecryptString(string input)
        {
            input = input.Replace("\0", "");

            // Because the text is reversed before pairing, "ab12" is read as the pairs "21" and
            // "ba".
            input = new string(input.Reverse().ToArray());
            var ret = "";
            while (input.Length > 0)
            {
                // With an odd length, the last piece is a single hex digit. Any character that is
                // not a hex digit makes Convert.ToByte throw.
                var part = input.Length > 1 ? input.Substring(0, 2) : input;
                input = input.Length > 2 ? input.Substring(2) : "";
                int temp = Convert.ToByte(part, 0x10);
                temp = temp ^ 9000;
                // The cast keeps only the low eight bits, so only the constant's low byte affects
                // the result, and every output character lies in the range 0 to 255.
                byte decipheredByte = (byte)temp;
                ret = ret + (char)decipheredByte;

            }
            return ret;
        }

        #endregion Other Useful Methods Region
    }
}
