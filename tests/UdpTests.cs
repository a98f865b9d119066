/*
 * Tests the UDP syslog connector end to end. Each test builds a Session that writes the device
 * files the connector reads into the parent of a fresh output folder and sets the connector's
 * properties in tag form. It then starts collection on a free port, sends datagrams over loopback
 * and reads back the Sysazo_*.json records. Record is the central helper: it writes the device and
 * mapping, notes how many records exist, sends the lines expected to be dropped and then one kept
 * line, and polls through WaitFor until a new record appears. Tests that start collection stop it
 * in finally. The settings-check tests call ValidateAuthentication and CollectDelayedEvents
 * without starting collection.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Clouds;
using ConnectorInterfaces;
using Xunit;

namespace Clouds.Tests
{
    /// <summary>
    /// Puts the class in the xUnit collection named Connectors, so its tests run one after another
    /// rather than in parallel with other tests in that collection.
    /// </summary>
    [Collection("Connectors")]
    public class UdpTests
    {
        /// <summary>
        /// A key=value line after a priority header; several quoted values hold spaces, and the
        /// first test expects them whole, without their quotes.
        /// </summary>
        const string Sonicwall = "<134>id=firewall sn=0017C5AAAAAA time=\"2021-03-04 10:00:00\" fw=10.0.0.1 pri=6 msg=\"Administrator login allowed\" usr=admin src=10.0.0.5";

        /// <summary>A host-like session: device files in the parent of Output/, properties as the host sets them.</summary>
        internal class Session
        {
            /// <summary>
            /// The connector writes records below this folder, while the constructor puts the
            /// device files in its parent.
            /// </summary>
            public readonly string Output = Shared.NewOutputFolder();
            public readonly string Parent;
            /// <summary>
            /// Sent to the connector inside the PortNumber tag and used by Send as the loopback
            /// target.
            /// </summary>
            public readonly int Port = Shared.FreePort();
            public readonly IConnector Connector = new UDP();
            /// <summary>
            /// Eight hex characters from a GUID in "N" form make the component name differ between
            /// sessions, so status read back through Shared.ReadStatus under this name comes from
            /// this session.
            /// </summary>
            public readonly string Component = "UdpTest" + Guid.NewGuid().ToString("N").Substring(0, 8);

            /// <summary>
            /// Property names do not match what they carry: the port travels in
            /// AuthenticationString, the message type in EndPointName and the separator in
            /// HeaderName, each wrapped in its tag.
            /// </summary>
            public Session(string messageType, string seperator)
            {
                // The trailing separator is trimmed first, because GetDirectoryName of
                // ".../run/Output/" returns ".../run/Output" itself; after trimming it returns
                // ".../run".
                Parent = Path.GetDirectoryName(Output.TrimEnd(Path.DirectorySeparatorChar));
                // One column name per line, with no header; Without Column sessions take their
                // value names from this list in order (Timestamp, Host, Process, ProcessId, ...).
                File.WriteAllText(Path.Combine(Parent, "AllCloumnList.txt"), "Timestamp\nHost\nProcess\nProcessId\nC4\nC5\nC6\nAction\nTarget\nHostName\nObject\n");
                // Empty, so no line is filtered until FilteredLinesWriteNothing writes a keyword
                // here.
                File.WriteAllText(Path.Combine(Parent, "LogFilter.dat"), "");
                Connector.AuthenticationString = "<PortNumber>" + Port + "</PortNumber>";
                // "With Column" or "Without Column", as the tests pass it.
                Connector.EndPointName = messageType;
                Connector.LogPath = "<CertificatePath></CertificatePath>";
                Connector.RequestType = "<Password></Password>";
                Connector.HeaderName = "<Seperator>" + seperator + "</Seperator>";
                Connector.ComponentName = Component;
                // A handler is attached from the start; FailedDatagramDoesNotStopCollection adds a
                // second one to observe a failure.
                Connector.StopNotification += name => { };
            }

            /// <summary>Sets the device and its mapping (Who..ObjectType).</summary>
            public void Device(string device, string mapping)
            {
                // Record calls this before each send, so one session can switch devices between
                // datagrams.
                File.WriteAllText(Path.Combine(Parent, "DeviceName.dat"), device);
                string[] tags = { "Who", "When", "What", "Where", "From", "Operation", "ObjectName", "ObjectType" };
                // The mapping is split on '|' and paired by position with the eight tags, so it
                // must hold at least eight items; fewer makes items[i] throw while WriteAllLines
                // enumerates. For example, "usr|datetime|..." writes "<Who>usr</Who>" and then
                // "<When>datetime</When>".
                string[] items = mapping.Split('|');
                File.WriteAllLines(Path.Combine(Parent, "CustomMapping.txt"), tags.Select((t, i) => "<" + t + ">" + items[i] + "</" + t + ">"));
            }

            /// <summary>Sets the device and its mapping, sends the dropped lines and then one datagram; returns the record written.</summary>
            public string Record(string device, string mapping, string line, params string[] dropped)
            {
                Device(device, mapping);
                // Counting first means records from earlier calls in the same session cannot
                // satisfy the wait below.
                int before = Records().Length;
                // Dropped lines go out before the kept one; a dropped line that wrongly produced a
                // record would become the record returned, and the caller's content assertion
                // would fail.
                foreach (string d in dropped)
                {
                    Send(d);
                }
                Send(line);
                // Fails with the device name if no new record appears within WaitFor's five
                // seconds.
                Assert.True(WaitFor(() => Records().Length > before), "no record for " + device);
                // The first new record: datagrams are handled in order, so a dropped line recorded shows here.
                return File.ReadAllText(Records().OrderBy(f => f).ElementAt(before));
            }

            public string[] Records()
            {
                // Searches subfolders because records land in numbered batch folders below Output,
                // as the pattern checked in the first test shows.
                return Directory.GetFiles(Output, "Sysazo_*.json", SearchOption.AllDirectories);
            }

            public void Send(string line)
            {
                // A new client per datagram; ASCII encoding suits the test lines, which hold only
                // ASCII characters.
                using (UdpClient client = new UdpClient())
                {
                    byte[] bytes = Encoding.ASCII.GetBytes(line);
                    client.Send(bytes, bytes.Length, "127.0.0.1", Port);
                }
            }
        }

        /// <summary>
        /// Polls every 50 ms for up to 5000 ms and then evaluates once more, so a condition that
        /// turns true right at the limit still counts; on timeout it returns false, and the caller
        /// asserts with its own message.
        /// </summary>
        static bool WaitFor(Func<bool> done)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done() && watch.ElapsedMilliseconds < 5000)
            {
                Thread.Sleep(50);
            }
            return done();
        }

        /// <summary>
        /// Covers the whole collection cycle: field mapping, batch folders closed by a
        /// DeleteFlag.txt marker, the status entries, and no records after StopAudit.
        /// </summary>
        [Fact]
        public void CollectionRecordsEachDatagramUntilStopped()
        {
            Session s = new Session("With Column", "=");
            Assert.True(s.Connector.StartAudit(s.Output));
            try
            {
                // With "usr|datetime|msg|fw|src|N/A|N/A|N/A", Who takes usr=admin, When takes the
                // quoted time value, What takes msg and From takes src.
                string first = s.Record("Dell Sonicwall", "usr|datetime|msg|fw|src|N/A|N/A|N/A", Sonicwall);
                // Operation, mapped to N/A, is expected to be empty, while ObjectName and
                // ObjectType keep the literal N/A; Low agrees with syslog severity 134 mod 8 = 6.
                Assert.Equal("<Who>admin</Who>\n<When>2021-03-04 10:00:00</When>\n<What>Administrator login allowed</What>\n<Where>10.0.0.1</Where>\n" +
                    "<From>10.0.0.5</From>\n<Operation></Operation>\n<ObjectName>N/A</ObjectName>\n<ObjectType>N/A</ObjectType>\n<Severity>Low</Severity>", first);
                // A batch folder flagged for pickup takes no more records.
                string flagged = Path.GetDirectoryName(s.Records().Single());
                // The first record's batch folder must gain its DeleteFlag.txt marker before the
                // second datagram is sent.
                Assert.True(WaitFor(() => File.Exists(Path.Combine(flagged, "DeleteFlag.txt"))));
                // Snapshot of the flagged folder, compared after the second record to show that
                // nothing was added to it.
                string[] held = Directory.GetFiles(flagged);
                Assert.StartsWith("<Who>operator</Who>", s.Record("Dell Sonicwall", "usr|datetime|msg|fw|src|N/A|N/A|N/A", Sonicwall.Replace("usr=admin", "usr=operator")));
                Assert.Equal(held, Directory.GetFiles(flagged));
                string[] files = s.Records();
                Assert.Equal(2, files.Length);
                // Each record path must end in Output, a numeric folder, and Sysazo_0_ or
                // Sysazo_1_ followed by digits and .json.
                Assert.All(files, f => Assert.Matches(@"[/\\]Output[/\\]+\d+[/\\]Sysazo_[01]_\d+\.json$", f));
                Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(files[0]), "DeleteFlag.txt")));
                // The connector reports success under the session's component name in the
                // Universal and AG_COMM entry.
                Assert.StartsWith("Data Collection Successful on : ", Shared.ReadStatus(s.Component, "Universal", "AG_COMM", s.Component));
                Assert.NotNull(Shared.ReadStatus(s.Component, "Universal", "DP_DB", "DP_DB"));
            }
            finally
            {
                // StopAudit sits in finally so the port and receive loop are released even when an
                // assertion fails.
                Assert.True(s.Connector.StopAudit());
            }
            // Absence cannot be polled for, so after the stop the test waits a fixed second and
            // checks that the count is still two.
            s.Send(Sonicwall);
            Thread.Sleep(1000);
            Assert.Equal(2, s.Records().Length);
        }

        [Fact]
        public void CollectionRestartsAfterStop()
        {
            // The stopped client's aborted receive must not end the client started after it,
            // in another connector or in the same one.
            Session old = new Session("With Column", "=");
            // Both sessions exist before either starts, so the old client is stopped while the new
            // one is being started, which is the order the comment above describes.
            Session s = new Session("With Column", "=");
            Assert.True(old.Connector.StartAudit(old.Output));
            old.Connector.StopAudit();
            Assert.True(s.Connector.StartAudit(s.Output));
            Assert.StartsWith("<Who>admin</Who>", s.Record("Dell Sonicwall", "usr|N/A|N/A|N/A|N/A|N/A|N/A|N/A", Sonicwall));
            s.Connector.StopAudit();
            // A second start of the same connector into the same output folder must record again.
            Assert.True(s.Connector.StartAudit(s.Output));
            Assert.StartsWith("<Who>admin</Who>", s.Record("Dell Sonicwall", "usr|N/A|N/A|N/A|N/A|N/A|N/A|N/A", Sonicwall));
            s.Connector.StopAudit();
        }

        [Fact]
        public void FailedDatagramDoesNotStopCollection()
        {
            Session s = new Session("With Column", "=");
            Assert.True(s.Connector.StartAudit(s.Output));
            try
            {
                // First proves the session records normally, so the later failure is caused only
                // by the emptied DeviceName.dat.
                Assert.StartsWith("<Who>admin</Who>", s.Record("Dell Sonicwall", "usr|N/A|N/A|N/A|N/A|N/A|N/A|N/A", Sonicwall));
                // An empty DeviceName.dat fails this datagram, which StopNotification reports.
                File.WriteAllText(Path.Combine(s.Parent, "DeviceName.dat"), "");
                // Set by the extra StopNotification handler when the connector reports the failed
                // datagram.
                ManualResetEventSlim failed = new ManualResetEventSlim();
                s.Connector.StopNotification += name => failed.Set();
                s.Send(Sonicwall);
                // Five seconds, matching WaitFor's limit.
                Assert.True(failed.Wait(5000));
                // Record rewrites DeviceName.dat, so this datagram can succeed; a new record shows
                // the receive loop kept running after the failure.
                Assert.StartsWith("<Who>operator</Who>", s.Record("Dell Sonicwall", "usr|N/A|N/A|N/A|N/A|N/A|N/A|N/A", Sonicwall.Replace("usr=admin", "usr=operator")));
            }
            finally
            {
                s.Connector.StopAudit();
            }
        }

        [Fact]
        public void StartAuditWithoutPortReportsIt()
        {
            Session s = new Session("With Column", "=");
            // An empty AuthenticationString leaves no PortNumber tag to read.
            s.Connector.AuthenticationString = "";
            Assert.False(s.Connector.StartAudit(s.Output));
            // The exact text is asserted, so changing the message breaks this test.
            Assert.Equal("Error: Got Null Port Number", s.Connector.ErrorString);
        }

        [Fact]
        public void StartAuditOnAPortInUseFails()
        {
            Session s = new Session("With Column", "=");
            using (Socket other = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                // A listener that does not share its port, as most syslog daemons.
                other.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, false);
                other.Bind(new IPEndPoint(IPAddress.Any, s.Port));
                Assert.False(s.Connector.StartAudit(s.Output));
                // Only the exception type name is required to appear in ErrorString, not a full
                // message.
                Assert.Contains("SocketException", s.Connector.ErrorString);
            }
        }

        [Fact]
        public void ProcessIncomingMessagesWritesTheRecordWithColumns()
        {
            Session s = new Session("With Column", "=");
            // The device is set before StartAudit; in other tests Record sets it while collection
            // is already running.
            s.Device("Generic", "user|N/A|action|N/A|src|N/A|N/A|N/A");
            Assert.True(s.Connector.StartAudit(s.Output));
            try
            {
                ((UDP)s.Connector).ProcessIncomingMessages("<134>Mar 4 10:00:00 srv1 user=admin action=login src=10.0.0.5");
                // The line goes straight to ProcessIncomingMessages instead of through the socket,
                // so the record must exist when the call returns; Single also requires that
                // nothing else was written.
                Assert.StartsWith("<Who>admin</Who>", File.ReadAllText(s.Records().Single()));
            }
            finally
            {
                s.Connector.StopAudit();
            }
        }

        [Fact]
        public void CollectDelayedEventsReportsAnEmptySetting()
        {
            IConnector connector = new UDP();
            // An empty first argument is reported through the returned string rather than by
            // throwing.
            Assert.Equal("Error: Got Null Authentication String", connector.CollectDelayedEvents("", Shared.NewOutputFolder(), "google.com", "", "", "", "", "", ""));
        }

        [Fact]
        public void SettingsCheckRecordsOneDatagram()
        {
            IConnector connector = new UDP();
            string folder = Shared.NewOutputFolder();
            int port = Shared.FreePort();
            string line = "<134>Mar  4 10:00:00 fw01 sshd[42]: Accepted password for admin";
            bool done = false;
            // Resends every 200 ms until validation ends, because ValidateAuthentication may start
            // listening after the first datagram has already gone out.
            Thread sender = new Thread(() =>
            {
                using (UdpClient client = new UdpClient())
                {
                    byte[] bytes = Encoding.ASCII.GetBytes(line);
                    // Volatile reads and writes carry the stop flag between the test thread and
                    // this sender thread.
                    while (!Volatile.Read(ref done))
                    {
                        client.Send(bytes, bytes.Length, "127.0.0.1", port);
                        Thread.Sleep(200);
                    }
                }
            });
            sender.Start();
            string json;
            bool ok;
            try
            {
                // The port goes in the second argument, as a string, and the folder in the fifth.
                ok = connector.ValidateAuthentication("", port.ToString(), "", "", folder, "", "", "", out json);
            }
            finally
            {
                // In finally, so the sender stops and is joined even if validation throws.
                Volatile.Write(ref done, true);
                sender.Join();
            }
            Assert.True(ok, connector.ErrorString);
            // A successful check leaves a Syslog.json in the given folder.
            Assert.True(File.Exists(Path.Combine(folder, "Syslog.json")));
            Assert.Contains("\"Messages\": \"" + line + "\"", json);
            // HostName is the sender's loopback address, not the name in the syslog header.
            Assert.Contains("\"HostName\": \"127.0.0.1\"", json);
        }

        [Fact]
        public void SettingsCheckWithoutDatagramTimesOut()
        {
            IConnector connector = new UDP();
            string json;
            Assert.False(connector.ValidateAuthentication("", Shared.FreePort().ToString(), "", "", Shared.NewOutputFolder(), "", "", "", out json));
            // With nothing sent, the check must fail with this exact message and return an empty
            // JSON string.
            Assert.Equal("Connection time out. Could not connect with the input port.", connector.ErrorString);
            Assert.Equal("", json);
        }

        [Fact]
        public void FilteredLinesWriteNothing()
        {
            Session s = new Session("With Column", "=");
            // Any line containing this keyword must produce no record.
            File.WriteAllText(Path.Combine(s.Parent, "LogFilter.dat"), "Connection Closed\n");
            // In each Record call below, the lines after the kept one are the ones that must be
            // dropped; a returned record starting with admin shows that none of the "other" lines
            // wrote anything.
            Assert.True(s.Connector.StartAudit(s.Output));
            try
            {
                // A LogFilter.dat keyword drops the line.
                Assert.StartsWith("<Who>admin</Who>", s.Record("Dell Sonicwall", "usr|datetime|msg|fw|src|N/A|N/A|N/A", Sonicwall,
                    Sonicwall.Replace("Administrator login allowed", "Connection Closed").Replace("usr=admin", "usr=other")));
                // Sophos models other than XG210/XG430/XG230 are dropped.
                Assert.StartsWith("<Who>admin</Who>", s.Record("Sophos XG", "user_name|N/A|N/A|N/A|N/A|N/A|N/A|N/A", "<30>device_name=\"XG210\" user_name=\"admin\"",
                    "<30>device_name=\"XG310\" user_name=\"other\""));
                // FortiNet keeps event records only, and no performance statistics.
                Assert.StartsWith("<Who>admin</Who>", s.Record("FortiNet", "user|N/A|N/A|N/A|N/A|N/A|N/A|N/A", "<134>date=2021-03-04 type=\"event\" user=\"admin\"",
                    "<134>date=2021-03-04 type=\"traffic\" user=\"other\"", "<134>date=2021-03-04 type=\"event\" user=\"other\" msg=\"Performance statistics: cpu\""));
            }
            finally
            {
                s.Connector.StopAudit();
            }
        }

        /// <summary>
        /// Builds the expected record: nine tags in fixed order, joined by newlines, with no
        /// trailing newline, the same form as the literal in the first test.
        /// </summary>
        static string Fields(string who, string when, string what, string where, string from, string operation, string objectName, string objectType, string severity)
        {
            return "<Who>" + who + "</Who>\n<When>" + when + "</When>\n<What>" + what + "</What>\n<Where>" + where + "</Where>\n<From>" + from +
                "</From>\n<Operation>" + operation + "</Operation>\n<ObjectName>" + objectName + "</ObjectName>\n<ObjectType>" + objectType +
                "</ObjectType>\n<Severity>" + severity + "</Severity>";
        }

        [Fact]
        public void DeviceParsersFillTheFields()
        {
            // Headers such as "Mar  4 10:00:00" carry no year, so the expected When uses the
            // current year with an unpadded day: "<year>-03-4 10:00:00".
            string year = DateTime.Now.Year.ToString();
            // Key=value devices and QNAP, with the host's "=" separator.
            Session s = new Session("With Column", "=");
            // In the generic line, the words after the priority take AllCloumnList.txt's first
            // names in order, Mar as Timestamp and 4 as Host, so When is "Mar" and Where is "4".
            Assert.True(s.Connector.StartAudit(s.Output));
            try
            {
                // The separate date and time keys are expected to join into one datetime value,
                // and quoted values lose their quotes.
                Assert.Equal(Fields("admin", "2021-03-04 10:00:00", "Administrator admin logged in successfully from https(10.0.0.5)", "FGT60E", "10.0.0.5", "login", "N/A", "N/A", "Low"),
                    s.Record("FortiNet", "user|datetime|msg|devname|srcip|action|N/A|N/A",
                        "<134>date=2021-03-04 time=10:00:00 devname=\"FGT60E\" devid=\"FGT60E0000000001\" logid=\"0100032001\" type=\"event\" subtype=\"system\" level=\"information\" vd=\"root\" " +
                        "logdesc=\"Admin login successful\" user=\"admin\" ui=\"https(10.0.0.5)\" action=\"login\" status=\"success\" srcip=10.0.0.5 msg=\"Administrator admin logged in successfully from https(10.0.0.5)\""));
                // Values keep their case ("Event", "Admin"), and an unquoted value such as src_ip
                // is read up to the next space.
                Assert.Equal(Fields("admin", "2021-03-04 10:00:00", "Event", "XG210", "10.0.0.5", "Admin", "N/A", "N/A", "Low"),
                    s.Record("Sophos XG", "user_name|datetime|log_type|device_name|src_ip|log_subtype|N/A|N/A",
                        "<30>device=\"SFW\" date=2021-03-04 time=10:00:00 timezone=\"UTC\" device_name=\"XG210\" device_id=C01001K234RXPA1 log_id=062910617701 log_type=\"Event\" " +
                        "log_component=\"GUI\" log_subtype=\"Admin\" status=\"Successful\" priority=Information user_name=\"admin\" src_ip=10.0.0.5 message=\"User admin logged in\""));
                // "Key: value," items whose keys hold spaces, such as "Source IP"; the hostname
                // comes from the syslog header (NAS01), not from the payload.
                Assert.Equal(Fields("admin", year + "-03-4 10:00:00", "Write", "NAS01", "10.0.0.5", "SAMBA", "Public/report.docx", "N/A", "Low"),
                    s.Record("QNAP Turbo NAS", "Users|datetime|Action|hostname|Source IP|Connection type|Accessed resources|N/A",
                        "<14>Mar  4 10:00:00 NAS01 qulogd[1234]: conn log: Users: admin, Source IP: 10.0.0.5, Computer name: pc01, Connection type: SAMBA, Accessed resources: Public/report.docx, Action: Write"));
                // Any other device: the first three words take the first three column names.
                Assert.Equal(Fields("admin", "Mar", "login", "4", "10.0.0.5", "", "N/A", "N/A", "Low"),
                    s.Record("Generic", "user|Timestamp|action|Host|src|N/A|N/A|N/A", "<134>Mar 4 10:00:00 srv1 user=admin action=login src=10.0.0.5"));
            }
            finally
            {
                // Stopped before the next session is created with a different separator.
                s.Connector.StopAudit();
            }

            // Cohesity's "key : value," payload and Endpoint Protector's "[key] value," items, with a "," separator.
            s = new Session("With Column", ",");
            // This session uses "," as its separator, for payloads whose items are
            // comma-separated.
            Assert.True(s.Connector.StartAudit(s.Output));
            try
            {
                // "key" : "value" pairs inside braces; processname is expected to be the word
                // before the colon, and hostname comes from the header.
                Assert.Equal(Fields("admin", year + "-03-4 10:00:00", "Created protection job job1", "cohesity-node1", "cluster_audit", "Create", "job1", "ProtectionJob", "Low"),
                    s.Record("Cohesity", "User|Timestamp|Description|hostname|processname|Action|EntityName|EntityType",
                        "<134>Mar  4 10:00:00 cohesity-node1 iris_exec[1234]: cluster_audit: {\"User\" : \"admin\", \"Domain\" : \"LOCAL\", \"Action\" : \"Create\", \"EntityType\" : \"ProtectionJob\", " +
                        "\"EntityName\" : \"job1\", \"Description\" : \"Created protection job job1\", \"ClusterInfo\" : \"cluster01\"}"));
                // "[key] value," items; Medium agrees with syslog severity 12 mod 8 = 4, whereas
                // the other lines have severity 6 and give Low.
                Assert.Equal(Fields("jdoe", year + "-03-4 10:00:00", "File Copy", "epp-server", "10.0.0.5", "SanDisk Cruzer", "report.docx", "docx", "Medium"),
                    s.Record("Endpoint Protector", "User|Timestamp|Event|hostname|IP Address|Device|File Name|File Type",
                        "<12>Mar  4 10:00:00 epp-server EndpointProtector: [Log ID] 4711, [Client Computer] PC01, [IP Address] 10.0.0.5, [User] jdoe, [Device] SanDisk Cruzer, " +
                        "[Event] File Copy, [File Name] report.docx, [File Type] docx"));
            }
            finally
            {
                s.Connector.StopAudit();
            }

            // Without Column: the lines carry no column names; they come from AllCloumnList.txt.
            s = new Session("Without Column", "=");
            Assert.True(s.Connector.StartAudit(s.Output));
            try
            {
                // The user comes from the bracketed "user=root", while the target and action are
                // taken from the event text after "Event 123 :".
                Assert.Equal(Fields("root", "2021-03-04T10:00:00.000Z", "logged in", "esx01.local", "User root@10.0.0.5", "", "N/A", "N/A", "Low"),
                    s.Record("vmware", "user|Timestamp|Action|Host|Target|N/A|N/A|N/A",
                        "<166>2021-03-04T10:00:00.000Z esx01.local Hostd: info hostd[2099606] [Originator@6876 sub=Vimsvc.ha-eventmgr opID=esxui-1234 user=root] " +
                        "Event 123 : User root@10.0.0.5 logged in as VMware-client/6.5.0"));
                // Any other device: after three words, the values between separators fill the columns from the fourth on.
                Assert.Equal(Fields("admin", "Mar-4", "login", "10.0.0.5", "file.txt", "", "N/A", "N/A", "Low"),
                    s.Record("Generic", "ProcessId|Timestamp|C4|C5|C6|N/A|N/A|N/A", "<134>Mar-4 10:00:00 srv1 admin=login=10.0.0.5=file.txt"));
            }
            finally
            {
                s.Connector.StopAudit();
            }
        }

        [Theory]
        // A <PRI> header whose date is not "Mon dd" keeps the severity of its priority.
        [InlineData("Cohesity", "User|Timestamp|Description|hostname|processname|Action|EntityName|EntityType",
            "<134>2021-03-04T10:00:00Z cohesity-node1 iris_exec[1234]: cluster_audit: {\"User\" : \"admin\", \"Action\" : \"Create\", \"Description\" : \"Created job1\", \"ClusterInfo\" : \"cluster01\"}")]
        [InlineData("Endpoint Protector", "User|Timestamp|Event|hostname|IP Address|Device|File Name|File Type",
            "<134>2021-03-04T10:00:00Z epp-server EndpointProtector: [Log ID] 4711, [IP Address] 10.0.0.5, [User] jdoe, [Event] File Copy")]
        public void PriorityWithAnotherDateFormKeepsItsSeverity(string device, string mapping, string line)
        {
            // Uses the "," separator, as in the main parser test for these two devices.
            Session s = new Session("With Column", ",");
            Assert.True(s.Connector.StartAudit(s.Output));
            try
            {
                // Both lines carry <134>, severity 6, after an ISO date rather than a "Mon dd"
                // date.
                Assert.EndsWith("<Severity>Low</Severity>", s.Record(device, mapping, line));
            }
            finally
            {
                s.Connector.StopAudit();
            }
        }

        [Fact]
        public void CohesityKeyInsideAnotherKeyGivesNothing()
        {
            Session s = new Session("With Column", ",");
            Assert.True(s.Connector.StartAudit(s.Output));
            try
            {
                // "User" must match a whole key; "UserSid" begins with it but must not supply Who,
                // which therefore falls back to N/A.
                Assert.StartsWith("<Who>N/A</Who>\n", s.Record("Cohesity", "User|N/A|N/A|N/A|N/A|Action|N/A|N/A",
                    "<134>Mar  4 10:00:00 cohesity-node1 iris_exec[1234]: cluster_audit: {\"UserSid\" : \"S-1-5-21-1\", \"Action\" : \"Create\"}"));
            }
            finally
            {
                s.Connector.StopAudit();
            }
        }

        [Theory]
        // The target and host of a vmware event are cut at the words " on " and " to ", not at those letters inside a name.
        [InlineData("monitor01 on host esx01.local in ha-datacenter is starting", "monitor01", "esx01.local")]
        [InlineData("Renamed photos01 from photos01-old to photos02 in ha-datacenter", "photos01", "photos02")]
        public void VmwareNamesHoldingOnOrTo(string text, string target, string hostName)
        {
            Session s = new Session("Without Column", "=");
            Assert.True(s.Connector.StartAudit(s.Output));
            try
            {
                // The mapping places Target in From and HostName in Operation, which is why the
                // assertion reads those two tags.
                string record = s.Record("vmware", "user|N/A|N/A|N/A|Target|HostName|N/A|N/A",
                    "<166>2021-03-04T10:00:00.000Z esx01.local Hostd: info hostd[2099606] [Originator@6876 sub=Vimsvc.ha-eventmgr opID=esxui-1234 user=root] Event 124 : " + text);
                // In "monitor01 on host ...", the "on" inside "monitor" must not cut the name; the
                // cut comes at " on ", giving monitor01.
                Assert.Contains("<From>" + target + "</From>\n<Operation>" + hostName + "</Operation>", record);
            }
            finally
            {
                s.Connector.StopAudit();
            }
        }
    }
}
