/*
 * Tests the TCP and SecureTCP connectors on a loopback socket. Process writes the device, mapping,
 * column and filter files beside the output folder, calls StartAudit, points the private batch
 * field at a known folder and gives one accepted Chilkat socket to Processsocket on a worker
 * thread. The peer has already sent its lines and closed, so Processsocket must drain them and
 * return; the records it wrote are read back in name order. The theories check which lines become
 * records and what Who, When, What and Severity hold, plus ParseLogsFiles, field discovery and
 * early failures of StartAudit and CollectDelayedEvents.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Clouds;
using ConnectorInterfaces;
using Xunit;

namespace Clouds.Tests
{
    /// <summary>Jobs 6 and 7: TCP and SecureTCP collection, and the receive path behind the licence check.</summary>
    [Collection("Connectors")]
    public class TcpTests
    {
        /// <summary>
        /// Both lines come from the same device; only this event-type line is expected to become a
        /// record, while the traffic-type line below yields none.
        /// </summary>
        const string EventLine = "<189>date=2026-12-13 time=10:00:00 devname=\"FGT60\" logid=\"0100032001\" type=\"event\" subtype=\"system\" user=\"admin\" msg=\"Administrator admin logged in\"";
        const string TrafficLine = "<189>date=2026-12-13 time=10:00:01 devname=\"FGT60\" logid=\"0000000013\" type=\"traffic\" subtype=\"forward\" user=\"bob\" msg=\"traffic\"";

        /// <summary>
        /// The reused properties carry TCP settings: AuthenticationString the port, LogPath a
        /// certificate path, RequestType a password, HeaderName the key-value separator and
        /// EndPointName the message type. The GUID in ComponentName keeps each instance's status
        /// entry apart.
        /// </summary>
        static IConnector NewConnector(Type type, string outFolder)
        {
            IConnector connector = (IConnector)Activator.CreateInstance(type);
            connector.ComponentName = type.Name + "-" + Guid.NewGuid().ToString("N");
            connector.AuthenticationString = "<PortNumber>" + Shared.FreePort() + "</PortNumber>";
            // No file is written at this path by these tests.
            connector.LogPath = "<CertificatePath>" + outFolder + "none.pfx</CertificatePath>";
            connector.RequestType = "<Password>secret</Password>";
            connector.HeaderName = "<Seperator>=</Seperator>";
            connector.EndPointName = "With Column";
            return connector;
        }

        /// <summary>
        /// With these settings both types fail StartAudit at the licence check, store the reason
        /// under the component name and raise StopNotification with that name.
        /// </summary>
        [Theory]
        [InlineData(typeof(TCP))]
        [InlineData(typeof(SecureTCP))]
        public void StartAuditEndsAtLicenceBranch(Type type)
        {
            string outFolder = Shared.NewOutputFolder();
            IConnector connector = NewConnector(type, outFolder);
            string notified = null;
            connector.StopNotification += name => notified = name;

            Assert.False(connector.StartAudit(outFolder));
            Assert.Equal("Error: Chilkat Licensing Error", connector.ErrorString);
            Assert.Contains("Rest Dependent Component Licensing Error", Shared.ReadStatus(connector.ComponentName, "Universal", "AG_COMM", connector.ComponentName));
            Assert.Equal(connector.ComponentName, notified);
        }

        /// <summary>
        /// Sets the device files beside Output/, runs Processsocket on one loopback connection that sends the lines and
        /// closes, and returns the records written, in order.
        /// </summary>
        internal static string[] Process(Type type, string device, string[] mapping, params string[] lines)
        {
            // Discards the connector for callers that only need the records.
            IConnector connector;
            return Process(type, device, mapping, out connector, lines);
        }

        /// <summary>As above, and hands back the connector; a null mapping leaves CustomMapping.txt out.</summary>
        internal static string[] Process(Type type, string device, string[] mapping, out IConnector connector, params string[] lines)
        {
            string outFolder = Shared.NewOutputFolder();
            // GetDirectoryName runs twice because the first call only strips the trailing
            // separator; the second yields the folder that holds Output.
            string parent = Path.GetDirectoryName(Path.GetDirectoryName(outFolder));
            File.WriteAllText(Path.Combine(parent, "DeviceName.dat"), device + "\n");
            // mapping[i] fills tags[i], so a mapping needs at least eight entries in this order; a
            // shorter array throws before any connector is built.
            string[] tags = { "Who", "When", "What", "Where", "From", "Operation", "ObjectName", "ObjectType" };
            if (mapping != null)
                File.WriteAllLines(Path.Combine(parent, "CustomMapping.txt"), tags.Select((t, i) => "<" + t + ">" + mapping[i] + "</" + t + ">"));
            File.WriteAllLines(Path.Combine(parent, "AllCloumnList.txt"), new[] { "Month", "Day", "Time", "Host", "Process", "User", "Action", "Object", "Type", "Result", "Message" });
            // The phrase in LogFilter.dat appears in the device line that
            // DeviceCheckTakesEachLineAlone expects to be dropped.
            File.WriteAllText(Path.Combine(parent, "LogFilter.dat"), "Performance statistics\n");
            connector = NewConnector(type, outFolder);
            connector.StopNotification += name => { };
            // StartAudit is expected to return false at the licence check; its result is ignored
            // because Processsocket is driven directly below.
            connector.StartAudit(outFolder);
            // The tick count names a fresh batch; the private field is set after StartAudit, and
            // the records are later looked up under Path.Combine(outFolder, batch).
            string batch = DateTime.Now.Ticks.ToString();
            type.GetField("m_TempFolderPath", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(connector, outFolder + "\\" + batch);

            // Backlog of one: the client connects, writes every line with CRLF endings and closes
            // before the connection is accepted, so the accepted socket holds the whole input
            // followed by end of stream.
            Chilkat.Socket listener = new Chilkat.Socket();
            int port = Shared.FreePort();
            Assert.True(listener.BindAndListen(port, 1));
            using (TcpClient client = new TcpClient("127.0.0.1", port))
            {
                byte[] bytes = Encoding.UTF8.GetBytes(string.Concat(lines.Select(l => l + "\r\n")));
                client.GetStream().Write(bytes, 0, bytes.Length);
            }
            Chilkat.Socket accepted = listener.AcceptNextConnection(5000);
            listener.Close(100);
            // Processsocket fits ParameterizedThreadStart and receives the accepted socket as its
            // object argument; the cast picks the instance method for either type.
            Thread worker = new Thread(connector is TCP ? (ParameterizedThreadStart)((TCP)connector).Processsocket : ((SecureTCP)connector).Processsocket);
            // A background thread cannot keep the test process alive if Processsocket hangs and
            // the Join below times out.
            worker.IsBackground = true;
            worker.Start(accepted);

            Assert.True(worker.Join(10000), "Processsocket did not return after the peer closed");
            string folder = Path.Combine(outFolder, batch);
            // No batch folder means no records and an empty array; otherwise the JSON record files
            // are read in file-name order.
            return Directory.Exists(folder) ? Directory.GetFiles(folder, "Sysazo_*.json").OrderBy(f => f).Select(File.ReadAllText).ToArray() : new string[0];
        }

        /// <summary>
        /// Values in Who, When, What, Where, From, Operation, ObjectName, ObjectType order;
        /// datetime yields the line's date and time fields joined by a space, as the When check
        /// below shows.
        /// </summary>
        static readonly string[] FortiMapping = { "user", "datetime", "msg", "devname", "N/A", "N/A", "N/A", "N/A" };

        [Theory]
        [InlineData(typeof(TCP))]
        [InlineData(typeof(SecureTCP))]
        public void ProcesssocketWritesTheEventLineOnceAndEndsOnClose(Type type)
        {
            // Both lines arrive in one stream, and Assert.Single demands exactly one record: the
            // traffic line adds none and the event line is not written twice.
            string record = Assert.Single(Process(type, "FortiNet", FortiMapping, EventLine, TrafficLine));
            Assert.Contains("<Who>admin</Who>", record);
            Assert.Contains("<When>2026-12-13 10:00:00</When>", record);
            Assert.Contains("<What>Administrator admin logged in</What>", record);
            Assert.Contains("<Where>FGT60</Where>", record);
        }

        [Theory]
        [InlineData(typeof(TCP))]
        [InlineData(typeof(SecureTCP))]
        public void ProcesssocketReportsAFailure(Type type)
        {
            IConnector connector;
            Assert.Empty(Process(type, "FortiNet", null, out connector, EventLine));
            // Without CustomMapping.txt, no record is written and the error string names that
            // file.
            Assert.Contains("CustomMapping.txt", connector.ErrorString);
        }

        // A line that a device check rejects drops that line only, not the others received with it.
        [Theory]
        [InlineData(typeof(TCP), "FortiNet", "user", EventLine, "<189>date=2026-12-13 time=10:00:02 devname=\"FGT60\" type=\"event\" subtype=\"system\" user=\"bob\" msg=\"Performance statistics: average CPU: 1\"")]
        [InlineData(typeof(TCP), "Sophos XG", "user_name", "<30>date=2026-12-13 time=10:00:00 device_name=\"XG210\" user_name=\"admin\" log_type=\"Event\"", "<30>date=2026-12-13 time=10:00:01 device_name=\"XG310\" log_type=\"Event\" user_name=\"bob\"")]
        [InlineData(typeof(SecureTCP), "FortiNet", "user", EventLine, "<189>date=2026-12-13 time=10:00:02 devname=\"FGT60\" type=\"event\" subtype=\"system\" user=\"bob\" msg=\"Performance statistics: average CPU: 1\"")]
        [InlineData(typeof(SecureTCP), "Sophos XG", "user_name", "<30>date=2026-12-13 time=10:00:00 device_name=\"XG210\" user_name=\"admin\" log_type=\"Event\"", "<30>date=2026-12-13 time=10:00:01 device_name=\"XG310\" log_type=\"Event\" user_name=\"bob\"")]
        public void DeviceCheckTakesEachLineAlone(Type type, string device, string who, string kept, string dropped)
        {
            // The kept line is sent first and holds admin; it must still be recorded after the
            // second line in the same read is rejected.
            string record = Assert.Single(Process(type, device, new[] { who, "N/A", "N/A", "N/A", "N/A", "N/A", "N/A", "N/A" }, kept, dropped));
            Assert.StartsWith("<Who>admin</Who>", record);
        }

        // Once a connection's folder is flagged after a received chunk, the next chunk goes into a new folder.
        [Theory]
        [InlineData(typeof(TCP))]
        [InlineData(typeof(SecureTCP))]
        public void ProcesssocketOpensANewBatchAfterFlaggingOne(Type type)
        {
            string outFolder = Shared.NewOutputFolder();
            string parent = Path.GetDirectoryName(Path.GetDirectoryName(outFolder));
            File.WriteAllText(Path.Combine(parent, "DeviceName.dat"), "Generic\n");
            // Only Who is mapped, to the user key; the other seven tags are N/A.
            File.WriteAllLines(Path.Combine(parent, "CustomMapping.txt"), new[] { "<Who>user</Who>", "<When>N/A</When>", "<What>N/A</What>", "<Where>N/A</Where>",
                "<From>N/A</From>", "<Operation>N/A</Operation>", "<ObjectName>N/A</ObjectName>", "<ObjectType>N/A</ObjectType>" });
            File.WriteAllLines(Path.Combine(parent, "AllCloumnList.txt"), new[] { "Month", "Day", "Time" });
            IConnector connector = NewConnector(type, outFolder);
            connector.StopNotification += name => { };
            connector.StartAudit(outFolder);
            // The first batch folder is named by the test; the second one's name comes from the
            // connector.
            type.GetField("m_TempFolderPath", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(connector, outFolder + "\\first");

            Chilkat.Socket listener = new Chilkat.Socket();
            int port = Shared.FreePort();
            Assert.True(listener.BindAndListen(port, 1));
            using (TcpClient client = new TcpClient("127.0.0.1", port))
            {
                // The worker starts before anything is sent, so it receives the lines as they
                // arrive instead of all at once.
                Thread worker = new Thread(connector is TCP ? (ParameterizedThreadStart)((TCP)connector).Processsocket : ((SecureTCP)connector).Processsocket) { IsBackground = true };
                worker.Start(listener.AcceptNextConnection(5000));
                foreach (string line in new[] { "<134>Mar 4 10:00:00 srv1 user=admin", "<134>Mar 4 10:00:01 srv1 user=bob" })
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(line + "\r\n");
                    client.GetStream().Write(bytes, 0, bytes.Length);
                    // Half a second between writes lets each line be read on its own rather than
                    // together with the next.
                    Thread.Sleep(500);
                }
                // Closing the client ends the stream, which is when Processsocket is expected to
                // return.
                client.Close();
                Assert.True(worker.Join(10000), "Processsocket did not return after the peer closed");
            }
            listener.Close(100);

            // Exactly two batch folders, each holding DeleteFlag.txt and a single JSON record, so
            // the sorted pair is DeleteFlag.txt then json.
            string[] folders = Directory.GetDirectories(outFolder);
            Assert.Equal(2, folders.Length);
            Assert.All(folders, f => Assert.Equal(new[] { "DeleteFlag.txt", "json" }, Directory.GetFiles(f).Select(n => n.EndsWith(".json") ? "json" : Path.GetFileName(n)).OrderBy(n => n)));
        }

        // ParseLogsFiles writes the lines of Logs/*.txt into the current batch folder, and skips a line that gets no column names.
        [Theory]
        [InlineData("With Column", "<134>Mar 4 10:00:00 srv1 user=admin", "<134>Mar 4 10:00:01 srv1 user=bob", 2)]
        [InlineData("Without Column", "<134>Mar-4 10:00:00 srv1 admin=login", "hello", 1)]
        public void TcpParseLogsFilesWritesIntoOneBatch(string messageType, string first, string second, int records)
        {
            string outFolder = Shared.NewOutputFolder();
            string parent = Path.GetDirectoryName(Path.GetDirectoryName(outFolder));
            File.WriteAllText(Path.Combine(parent, "DeviceName.dat"), "Generic\n");
            File.WriteAllLines(Path.Combine(parent, "AllCloumnList.txt"), new[] { "Month", "Day", "Time", "User", "Action" });
            // Logs/a.txt beside Output holds the two lines, and AllCloumnList gives five column
            // names.
            Directory.CreateDirectory(Path.Combine(parent, "Logs"));
            File.WriteAllLines(Path.Combine(parent, "Logs", "a.txt"), new[] { first, second });
            IConnector connector = NewConnector(typeof(TCP), outFolder);
            // EndPointName carries the message type, choosing between the With Column and Without
            // Column cases.
            connector.EndPointName = messageType;
            connector.StopNotification += name => { };
            connector.StartAudit(outFolder);
            // The batch folder exists beforehand and is set through reflection; the
            // single-directory check shows ParseLogsFiles writes into it rather than opening
            // another.
            Directory.CreateDirectory(Path.Combine(outFolder, "batch"));
            typeof(TCP).GetField("m_TempFolderPath", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(connector, outFolder + "\\batch");

            ((TCP)connector).ParseLogsFiles();

            Assert.Single(Directory.GetDirectories(outFolder));
            // With Column writes both lines; Without Column skips hello, which gets no column
            // names, leaving one record.
            Assert.Equal(records, Directory.GetFiles(Path.Combine(outFolder, "batch"), "Sysazo_*.json").Length);
        }

        // A priority prefix keeps its severity when the header that follows is not a date (RFC 5424: "<9>1 2026-...").
        [Theory]
        [InlineData("Cohesity", "<9>1 2026-12-13T10:00:00Z cohesity-node1 iris_exec - - - cluster_audit: {\"User\" : \"admin\", \"Action\" : \"Create\"}")]
        [InlineData("Endpoint Protector", "<9>1 2026-12-13T10:00:00Z epp-server EndpointProtector - - - [Log ID] 4711, [User] jdoe, [Event] File Copy")]
        public void TcpSeverityComesFromThePriorityPrefix(string device, string line)
        {
            // Only When is mapped, to Timestamp; the check looks at the Severity tag that closes
            // the record.
            string record = Assert.Single(Process(typeof(TCP), device, new[] { "N/A", "Timestamp", "N/A", "N/A", "N/A", "N/A", "N/A", "N/A" }, line));
            Assert.EndsWith("<Severity>High</Severity>", record);
        }

        [Fact]
        public void TcpEndpointProtectorWhoCanBeTheHostName()
        {
            // Mapping Who to the keyword hostname takes the syslog header's host, epp-server, not
            // the [Client hostname] value PC01.
            string record = Assert.Single(Process(typeof(TCP), "Endpoint Protector", new[] { "hostname", "Timestamp", "N/A", "N/A", "N/A", "N/A", "N/A", "N/A" },
                "<12>Mar  4 10:00:00 epp-server EndpointProtector: [Log ID] 4711, [Client hostname] PC01, [User] jdoe, [Event] File Copy"));
            // The header carries no year, so the current year is used; the month has two digits
            // and the day none added, giving -03-4.
            Assert.StartsWith("<Who>epp-server</Who>\n<When>" + DateTime.Now.Year + "-03-4 10:00:00</When>", record);
        }

        // A Who key that is no token of the line (only part of one, or absent) gives no user.
        [Theory]
        [InlineData("Generic", "<134>Mar 4 10:00:00 srv1 username=bob action=login")]
        [InlineData("Dell EMC Isilon", "isilon 2026-12-13 12:00:00 op=OPEN")]
        [InlineData("Cohesity", "<134>Mar  4 10:00:00 cohesity-node1 iris_exec[1234]: cluster_audit: {\"username\" : \"admin\", \"Action\" : \"Create\"}")]
        public void TcpWhoNeedsItsKeyAsAToken(string device, string line)
        {
            // Only Who is mapped, to user; username contains user but is a different token, and
            // the second line has no user at all, so Who stays empty in all three.
            string record = Assert.Single(Process(typeof(TCP), device, new[] { "user", "N/A", "N/A", "N/A", "N/A", "N/A", "N/A", "N/A" }, line));
            Assert.StartsWith("<Who></Who>", record);
        }

        // The syslog header's English month is read whatever the server's culture.
        [Theory]
        [InlineData(typeof(TCP), "Cohesity", "<134>Mar  4 10:00:00 cohesity-node1 iris_exec[1234]: cluster_audit: {\"User\" : \"admin\"}")]
        [InlineData(typeof(TCP), "Endpoint Protector", "<12>Mar  4 10:00:00 epp-server EndpointProtector: [Log ID] 4711, [User] jdoe")]
        [InlineData(typeof(TCP), "QNAP Turbo NAS", "<14>Mar  4 10:00:00 NAS01 qulogd[1234]: conn log: Users: admin, Source IP: 10.0.0.5, Action: Write")]
        [InlineData(typeof(SecureTCP), "Cohesity", "<134>Mar  4 10:00:00 cohesity-node1 iris_exec[1234]: cluster_audit: {\"User\" : \"admin\"}")]
        [InlineData(typeof(SecureTCP), "Endpoint Protector", "<12>Mar  4 10:00:00 epp-server EndpointProtector: [Log ID] 4711, [User] jdoe")]
        [InlineData(typeof(SecureTCP), "QNAP Turbo NAS", "<14>Mar  4 10:00:00 NAS01 qulogd[1234]: conn log: Users: admin, Source IP: 10.0.0.5, Action: Write")]
        public void HeaderDateInAnyCulture(Type type, string device, string line)
        {
            // DefaultThreadCurrentCulture applies to threads created afterwards, including the
            // Processsocket worker started inside Process; German abbreviates March differently,
            // so a culture-dependent parse could not read Mar.
            CultureInfo culture = CultureInfo.DefaultThreadCurrentCulture;
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("de-DE");
            try
            {
                // One device reads its time under datetime; the others use Timestamp.
                string record = Assert.Single(Process(type, device, new[] { "N/A", device == "QNAP Turbo NAS" ? "datetime" : "Timestamp", "N/A", "N/A", "N/A", "N/A", "N/A", "N/A" }, line));
                Assert.Contains("<When>" + DateTime.Now.Year + "-03-4 10:00:00</When>", record);
            }
            finally
            {
                // The default culture is process-wide, so it is restored even when an assertion
                // fails.
                CultureInfo.DefaultThreadCurrentCulture = culture;
            }
        }

        [Fact]
        public void TcpCohesityDescriptionCanBeTheLastField()
        {
            // The value after Description : runs to the end of the line with nothing following it.
            string record = Assert.Single(Process(typeof(TCP), "Cohesity", new[] { "N/A", "N/A", "Description", "N/A", "N/A", "N/A", "N/A", "N/A" },
                "<134>Mar 5 10:00:00 cohesity1 Description : Login done"));
            Assert.Contains("<What>Login done</What>", record);
        }

        // CollectDelayedEvents reads its arguments (the endpoint untagged, as pinged) and reports an empty one.
        [Theory]
        [InlineData(typeof(TCP), "<LogPath>/events</LogPath>", "Error: Chilkat Licensing Error")]
        [InlineData(typeof(TCP), "", "Error: Got Null LogPath String")]
        [InlineData(typeof(SecureTCP), "<LogPath>/events</LogPath>", "Error: Chilkat Licensing Error")]
        [InlineData(typeof(SecureTCP), "", "Error: Got Null LogPath String")]
        public void CollectDelayedEventsUsesItsArguments(Type type, string logPath, string expected)
        {
            // A new, unconfigured instance: the untagged endpoint and the tagged other arguments
            // are enough to reach the licence error, and an empty logPath is reported before it.
            Assert.Equal(expected, ((IConnector)Activator.CreateInstance(type)).CollectDelayedEvents("<AuthenticationToken>t</AuthenticationToken>", Shared.NewOutputFolder(), "127.0.0.1", logPath,
                "<RequestType>POST</RequestType>", "<HeaderNameInfo>a</HeaderNameInfo>", "<HeaderKeyValueInfo>1</HeaderKeyValueInfo>",
                "<ParameterNameInfo>p</ParameterNameInfo>", "<ParameterKeyValueInfo>v</ParameterKeyValueInfo>"));
        }

        [Fact]
        public void SecureTcpFieldDiscoveryTakesNestedObjects()
        {
            IConnector connector = new SecureTCP();
            string json = "{\"id\":1,\"actor\":{\"email\":\"x\"},\"name\":\"n\"}";
            // For SecureTCP, GetFieldNames lists only the top-level scalars id and name, leaves
            // the nested actor out and sets no error, and GetNodeInformation returns no paths,
            // unlike the REST types in FieldDiscoveryTests.
            Assert.Equal(new[] { "id", "name" }, connector.GetFieldNames(json, "", false));
            Assert.Null(connector.ErrorString);
            Assert.Empty(connector.GetNodeInformation(json));
        }

        // StartAudit reports a failure before its licence check: an empty authentication string, an output folder whose parent is missing.
        [Theory]
        [InlineData(typeof(TCP), "", "", "Error: Got Null Authentication String")]
        [InlineData(typeof(SecureTCP), "", "", "Error: Got Null Authentication String")]
        [InlineData(typeof(SecureTCP), "<PortNumber>6514</PortNumber>", "missing/Output/", "DirectoryNotFoundException")]
        public void StartAuditReportsAFailure(Type type, string authentication, string below, string expected)
        {
            string outFolder = Shared.NewOutputFolder();
            IConnector connector = NewConnector(type, outFolder);
            // Replaces the port from NewConnector; the empty case triggers the null-authentication
            // error.
            connector.AuthenticationString = authentication;
            connector.StopNotification += name => { };
            // below is appended to the output folder: empty keeps it, while missing/Output/ points
            // under a folder that does not exist, which SecureTCP reports with the exception name
            // in ErrorString.
            Assert.False(connector.StartAudit(outFolder + below));
            Assert.Contains(expected, connector.ErrorString);
        }

        // One device line each: a key only inside a longer token or piece (Cohesity, Endpoint Protector's When, generic), a
        // last Description, a severity before a header that is no date, the keyword hostname on Endpoint Protector.
        [Theory]
        [InlineData("Cohesity", "user,N/A,operation,N/A,N/A,N/A,N/A,N/A", "<134>Mar 5 10:00:00 cohesity1 filesystem_audit: {username : bob, operation : kRead}", "<Who></Who>")]
        [InlineData("Cohesity", "N/A,N/A,Description,N/A,N/A,N/A,N/A,N/A", "<134>Mar 5 10:00:00 cohesity1 Description : Login done", "<What>Login done</What>")]
        [InlineData("Cohesity", "N/A,Timestamp,N/A,N/A,N/A,N/A,N/A,N/A", "<134>1 2026-12-13T10:00:00Z cohesity1 iris - - - filesystem_audit: {user : bob}", "<Severity>Low</Severity>")]
        [InlineData("Endpoint Protector", "N/A,Timestamp,N/A,N/A,N/A,N/A,N/A,N/A", "<134>1 2026-12-13T10:00:00Z epp1 app - - - [Log ID] 7=[User] bob", "<Severity>Low</Severity>")]
        [InlineData("Endpoint Protector", "hostname,N/A,User,N/A,N/A,N/A,N/A,N/A", "<134>Mar 5 10:00:00 epp1 [Log ID] 7=[User] bob=[Computer] hostname-pc", "<Who>epp1</Who>\n<When></When>\n<What>bob</What>")]
        [InlineData("Endpoint Protector", "N/A,Time,N/A,N/A,N/A,N/A,N/A,N/A", "epp1 app [Log ID] 7=[User] bob=[Time] 10:00", "<When></When>")]
        [InlineData("generic", "user,N/A,N/A,N/A,N/A,N/A,N/A,N/A", "Mar 5 10:00:00 host1 username=bob action=login", "<Who></Who>")]
        public void SecureTcpDeviceLineGivesItsFields(string device, string mapping, string line, string expected)
        {
            // The comma-separated mapping splits into the eight slots Process expects; each case
            // checks one fragment of its single record.
            string record = Assert.Single(Process(typeof(SecureTCP), device, mapping.Split(','), line));
            Assert.Contains(expected, record);
        }
    }
}
