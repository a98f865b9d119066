// Example host: loads one connector and does the host agent's part (sets the properties, listens
// to StopNotification, calls one verb), no more.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using ConnectorInterfaces;
using Microsoft.Win32;

namespace Host
{
    public static class Program
    {
        const string Usage = "usage: Host <BasicAuthentication|Http|OAuth1|OAuth2|Type1|Type2|Type3|TCP|SecureTCP|UDP> <settings file> "
            + "<start outFolder | collect 9 args | validate 8 args | users endpoint authentication | fields jsonFile | mapping folder | ping endpoint | status component type node name value>";

        static readonly string[] Connectors = { "BasicAuthentication", "Http", "OAuth1", "OAuth2", "Type1", "Type2", "Type3", "TCP", "SecureTCP", "UDP" };

        /// <summary>
        /// The number of arguments each verb takes after the first three, which Main checks against
        /// the argument count exactly.
        /// </summary>
        static readonly Dictionary<string, int> Verbs = new Dictionary<string, int>
        {
            { "start", 1 }, { "collect", 9 }, { "validate", 8 }, { "users", 2 }, { "fields", 1 }, { "mapping", 1 }, { "ping", 1 }, { "status", 5 }
        };

        public static int Main(string[] args)
        {
            // Rejects the call unless the first argument is a listed connector, the third is a
            // known verb, and exactly three plus that verb's count of arguments are given. For
            // example "TCP s.txt ping host" has 4 = 3 + 1 and passes, while "TCP s.txt status a b"
            // has 6, not the 8 that status needs, and fails.
            if (args.Length < 3 || Array.IndexOf(Connectors, args[0]) < 0 || !Verbs.ContainsKey(args[2]) || args.Length != 3 + Verbs[args[2]])
            {
                Console.WriteLine(Usage);
                return 1;
            }
            // The connector class is looked up as "Clouds." plus the first argument, in the
            // assembly that declares IConnector, and is created with its parameterless
            // constructor.
            IConnector connector = (IConnector)Activator.CreateInstance(typeof(IConnector).Assembly.GetType("Clouds." + args[0]));
            foreach (string line in File.ReadAllLines(args[1]))
            {
                // Each settings line "Name=Value" sets the IConnector property Name. The value is
                // everything after the first '=', so it may itself hold '='. Lines with no '=', or
                // that start with '=', are skipped.
                int split = line.IndexOf('=');
                if (split > 0)
                {
                    typeof(IConnector).GetProperty(line.Substring(0, split)).SetValue(connector, line.Substring(split + 1));
                }
            }
            // Every 64-bit Windows has this key; WriteStatusintoRegistry needs it.
            Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Wow6432Node").Close();
            // Subscribed before any verb runs, so a stop raised during StartAudit is printed.
            connector.StopNotification += component => Console.WriteLine("StopNotification: " + component);

            // The verb's own arguments: args without the connector name, the settings file and the
            // verb.
            string[] a = new string[args.Length - 3];
            Array.Copy(args, 3, a, 0, a.Length);
            switch (args[2])
            {
                case "start":
                    // StartAudit runs on a background thread so that the main thread can wait for
                    // Enter and call StopAudit while it still runs. Being a background thread, it
                    // does not keep the process alive after Main returns.
                    new Thread(() => Console.WriteLine("StartAudit: " + connector.StartAudit(a[0]) + "\nErrorString: " + connector.ErrorString)) { IsBackground = true }.Start();
                    Console.WriteLine("Press Enter to stop.");
                    Console.ReadLine();
                    Console.WriteLine("StopAudit: " + connector.StopAudit());
                    break;
                case "collect":
                    Console.WriteLine(connector.CollectDelayedEvents(a[0], a[1], a[2], a[3], a[4], a[5], a[6], a[7], a[8]));
                    break;
                case "validate":
                    // Prints the boolean result, then the text returned through the out parameter.
                    Console.WriteLine(connector.ValidateAuthentication(a[0], a[1], a[2], a[3], a[4], a[5], a[6], a[7], out string text));
                    Console.WriteLine(text);
                    break;
                case "users":
                    Console.WriteLine(connector.GetUsersDetail(a[0], a[1]));
                    break;
                case "fields":
                    // The argument is a file path, and the file's whole content is passed as the
                    // JSON text. Each returned entry is printed on its own line.
                    Console.WriteLine(string.Join(Environment.NewLine, connector.GetNodeInformation(File.ReadAllText(a[0]))));
                    break;
                case "mapping":
                    connector.UpdateMappingXMLFile(a[0]);
                    break;
                case "ping":
                    Console.WriteLine(connector.pingCloud(a[0]));
                    break;
                case "status":
                    Console.WriteLine(connector.WriteStatusintoRegistry(a[0], a[1], a[2], a[3], a[4]));
                    break;
            }
            // Whatever error text the connector left is printed after every verb, whether or not
            // it succeeded.
            Console.WriteLine("ErrorString: " + connector.ErrorString);
            return 0;
        }
    }
}
