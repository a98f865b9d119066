using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Microsoft.Win32;
using Xunit;

namespace Clouds.Tests
{
    /// <summary>
    /// Every 64-bit Windows has HKLM\SOFTWARE\Wow6432Node and WriteStatusintoRegistry needs it;
    /// Mono's registry starts without it, so the fixture creates it, as the example host does.
    /// The connectors share static state and the registry, so their tests run one at a time.
    /// </summary>
    public class RegistryFixture
    {
        public RegistryFixture()
        {
            Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Wow6432Node").Close();
        }
    }

    [CollectionDefinition("Connectors")]
    public class ConnectorsCollection : ICollectionFixture<RegistryFixture>
    {
    }

    public static class Shared
    {
        /// <summary>A status value that WriteStatusintoRegistry wrote, or null.</summary>
        public static string ReadStatus(string component, string type, string node, string name)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\SysazoAuditor Suite\SysazoAuditor Suite\ActLogs\" + component + @"\" + type + @"\" + node))
            {
                return key == null ? null : key.GetValue(name) as string;
            }
        }

        /// <summary>A new temp folder holding "Output"; returns ".../Output/" as the host hands it on.</summary>
        public static string NewOutputFolder()
        {
            string parent = Path.Combine(Path.GetTempPath(), "clouds-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(parent, "Output"));
            return Path.Combine(parent, "Output") + Path.DirectorySeparatorChar;
        }

        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
