using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Clouds;
using Xunit;

namespace Clouds.Tests
{
    /// <summary>
    /// Issue 8: the Isilon user lookup (UDP.GetUserInfo) over the network API stand-in
    /// (stubs/netapi), whose user list is this machine's accounts with SIDs S-1-22-1-uid.
    /// </summary>
    [Collection("Connectors")]
    public class IsilonTests
    {
        /// <summary>A folder with DeviceInfo.dat as the agent writes it: address, user, encoded password.</summary>
        static string NewDeviceFolder(string parent)
        {
            File.WriteAllLines(Path.Combine(parent, "DeviceInfo.dat"), new[] { "localhost", "admin", Type3.EncryptString("secret") });
            return parent;
        }

        /// <summary>An account of this machine other than root, as "name:uid"; one is made only if none exists.</summary>
        static string OtherAccount()
        {
            string line = File.ReadAllLines("/etc/passwd").Select(l => l.Split(':')).Where(f => f.Length > 2 && f[2] != "0").Select(f => f[0] + ":" + f[2]).FirstOrDefault();
            if (line != null)
                return line;
            Process.Start("useradd", "-M isilontest").WaitForExit();
            return OtherAccount();
        }

        [Fact]
        public void GetUserInfoWritesRootAndTheMachinesAccounts()
        {
            string folder = NewDeviceFolder(Directory.GetParent(Shared.NewOutputFolder().TrimEnd('/')).FullName);
            string[] other = OtherAccount().Split(':');

            new UDP().GetUserInfo(folder);

            string[] lines = File.ReadAllLines(Path.Combine(folder, "UserDetails.txt"));
            Assert.Equal("UserName:root,UserSID:S-1-22-1-0", lines[0]);
            Assert.Contains("UserName:" + other[0] + ",UserSID:S-1-22-1-" + other[1], lines);
        }

        [Theory]
        // A line without the user's SID gets no user name.
        [InlineData("isilon 2026-12-13 12:00:00 user=S-1-22-1-0 op=OPEN", "root")]
        [InlineData("isilon 2026-12-13 12:00:00 op=OPEN", "N/A")]
        public void IsilonDatagramGetsTheUserNameForItsSid(string line, string user)
        {
            UdpTests.Session s = new UdpTests.Session("With Column", "=");
            NewDeviceFolder(s.Parent);
            Assert.True(s.Connector.StartAudit(s.Output));
            try
            {
                Assert.StartsWith("<Who>" + user + "</Who>\n", s.Record("Dell EMC Isilon", "user|N/A|N/A|N/A|N/A|N/A|N/A|N/A", line));
            }
            finally
            {
                s.Connector.StopAudit();
            }
        }
    }
}
