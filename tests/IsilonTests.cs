using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Clouds;
using ConnectorInterfaces;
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

        [Fact]
        public void IsilonDatagramGetsTheUserNameForItsSid()
        {
            string output = Shared.NewOutputFolder();
            string parent = NewDeviceFolder(Directory.GetParent(output.TrimEnd('/')).FullName);
            File.WriteAllText(Path.Combine(parent, "DeviceName.dat"), "Dell EMC Isilon\n");
            File.WriteAllLines(Path.Combine(parent, "AllCloumnList.txt"), new[] { "Host", "Date", "Time" });
            File.WriteAllLines(Path.Combine(parent, "CustomMapping.txt"), new[] { "<Who>user</Who>", "<When>N/A</When>", "<What>N/A</What>",
                "<Where>N/A</Where>", "<From>N/A</From>", "<Operation>N/A</Operation>", "<ObjectName>N/A</ObjectName>", "<ObjectType>N/A</ObjectType>" });
            int port = Shared.FreePort();
            IConnector udp = new UDP
            {
                EndPointName = "With Column",
                AuthenticationString = "<PortNumber>" + port + "</PortNumber>",
                LogPath = "<CertificatePath></CertificatePath>",
                RequestType = "<Password></Password>",
                HeaderName = "<Seperator>=</Seperator>",
                ComponentName = "IsilonTest"
            };
            udp.StopNotification += name => { };
            Assert.True(udp.StartAudit(output));
            try
            {
                using (UdpClient client = new UdpClient())
                {
                    byte[] datagram = Encoding.ASCII.GetBytes("isilon 2026-12-13 12:00:00 user=S-1-22-1-0 op=OPEN");
                    client.Send(datagram, datagram.Length, "127.0.0.1", port);
                }
                string json = null;
                for (int i = 0; i < 100 && json == null; i++)
                {
                    Thread.Sleep(100);
                    json = Directory.GetFiles(output, "*.json", SearchOption.AllDirectories).FirstOrDefault();
                }
                Assert.NotNull(json);
                Assert.StartsWith("<Who>root</Who>\n", File.ReadAllText(json));
            }
            finally
            {
                udp.StopAudit();
            }
        }
    }
}
