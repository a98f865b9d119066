/*
 * Runs the REST connector classes through their public jobs against a loopback endpoint, with
 * every setting given as a tagged XML fragment. Most calls are expected to stop at the Chilkat
 * licence check, so the tests assert error text, the stop notification, the status written through
 * WriteStatusintoRegistry and the files left in the output folder rather than any fetched events.
 * Configure prepares a connector and seeds its status entry before StartAudit runs; the other
 * tests cover argument handling, mapping rebuilds, status storage, ping and the public JSON,
 * error-code and encryption helpers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Xml;
using Clouds;
using ConnectorInterfaces;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Clouds.Tests
{
    /// <summary>
    /// Tests in one xUnit collection run one after another, so connectors sharing status keys and
    /// folders do not overlap in time.
    /// </summary>
    [Collection("Connectors")]
    public class RestConnectorTests
    {
        /// <summary>
        /// Each setting is wrapped in the tag the connector properties expect; header and parameter
        /// names and values are comma-separated lists, two headers here against two values.
        /// </summary>
        const string EndPoint = "<EndPoint>127.0.0.1</EndPoint>";
        const string LogPath = "<LogPath>/events</LogPath>";
        const string RequestType = "<RequestType>POST</RequestType>";
        const string Headers = "<HeaderNameInfo>a,b</HeaderNameInfo>";
        const string HeaderValues = "<HeaderKeyValueInfo>1,2</HeaderKeyValueInfo>";
        const string Params = "<ParameterNameInfo>p</ParameterNameInfo>";
        const string ParamValues = "<ParameterKeyValueInfo>v</ParameterKeyValueInfo>";
        const string User = "<UserID>u</UserID><Password>p</Password>";
        const string Token = "<AuthenticationToken>t</AuthenticationToken>";
        /// <summary>
        /// The licence message most types give from ValidateAuthentication; BasicAuthentication and
        /// Type3 have their own in Rest.
        /// </summary>
        const string Vendor = "License failure, Please contact support@vendor.example.";

        // Class, AuthenticationString, licence message.
        public static IEnumerable<object[]> Rest => new[]
        {
            new object[] { typeof(BasicAuthentication), User, "License failure, Please contact support@sysazo.example." },
            new object[] { typeof(Http), Token, Vendor },
            new object[] { typeof(OAuth1), "<ConsumerKey>k</ConsumerKey><ConsumerSecret>s</ConsumerSecret>", Vendor },
            new object[] { typeof(OAuth2), "<ClientID>i</ClientID><ClientSecretKey>s</ClientSecretKey>", Vendor },
            new object[] { typeof(Type1), User, Vendor },
            new object[] { typeof(Type2), Token, Vendor },
            new object[] { typeof(Type3), Token, "License failure, Please contact sales@vendor.example." },
        };

        /// <summary>
        /// Sets every REST property, then writes an empty status under the component's own name. A
        /// later ReadStatus that finds a reason therefore proves StartAudit overwrote that same
        /// entry. The component name serves as both the component and the key.
        /// </summary>
        static IConnector Configure(Type type, string auth, string component)
        {
            IConnector c = (IConnector)Activator.CreateInstance(type);
            c.AuthenticationString = auth;
            c.ComponentName = component;
            c.EndPointName = EndPoint;
            c.LogPath = LogPath;
            c.RequestType = RequestType;
            c.HeaderName = Headers;
            c.HeaderKeyValue = HeaderValues;
            c.ParameterName = Params;
            c.ParameterKeyValue = ParamValues;
            c.WriteStatusintoRegistry(component, "Universal", "AG_COMM", component, "");
            return c;
        }

        // Jobs 1-4: every REST job ends at its licence branch here.
        [Theory]
        [MemberData(nameof(Rest))]
        public void JobsEndAtLicenceBranch(Type type, string auth, string licence)
        {
            string component = "RestTests" + type.Name;
            IConnector c = Configure(type, auth, component);
            string stopped = null;
            c.StopNotification += name => stopped = name;
            string output = Shared.NewOutputFolder();

            Assert.False(c.StartAudit(output));
            Assert.Equal("Error: Chilkat Licensing Error", c.ErrorString);
            Assert.Equal(component, stopped);
            // The output path here ends in Output/, so dropping its last seven characters expects
            // the timestamp file in the folder that contains Output.
            Assert.True(File.Exists(output.Substring(0, output.Length - 7) + "ConnectorTimeStamp.txt"));
            Assert.Contains("Reason : Rest Dependent Component Licensing Error", Shared.ReadStatus(component, "Universal", "AG_COMM", component));

            // Http, Type2 and Type3 take a plain endpoint here (Type3 pings it); the others take it tagged.
            string pinged = type == typeof(Http) || type == typeof(Type2) || type == typeof(Type3) ? "127.0.0.1" : EndPoint;
            // Job 2 returns its error as a string; each type gets the endpoint in the form chosen
            // above and still reaches the licence branch.
            Assert.Equal("Error: Chilkat Licensing Error", c.CollectDelayedEvents(auth, output, pinged, LogPath, RequestType, Headers, HeaderValues, Params, ParamValues));
            // Even a failed delayed collection creates exactly one batch folder under the output
            // folder and flags it with DeleteFlag.txt.
            Assert.True(File.Exists(Path.Combine(Assert.Single(Directory.GetDirectories(output)), "DeleteFlag.txt")));

            string users;
            // Validation gets plain, untagged values and also stops at the licence check; the
            // users out value is not examined.
            Assert.False(c.ValidateAuthentication("127.0.0.1", auth, "/events", "POST", "a,b", "1,2", "", "", out users));
            // Here the error is the per-type licence message from Rest, not the Chilkat text
            // StartAudit gave.
            Assert.Equal(licence, c.ErrorString);

            // Every type returns an empty string for user details, whatever authentication it was
            // built with.
            Assert.Equal("", c.GetUsersDetail("127.0.0.1", Token));
        }

        /// <summary>
        /// An empty AuthenticationString must fail StartAudit with the null-authentication error
        /// before any licence check, and StopNotification must still be raised with the component
        /// name.
        /// </summary>
        [Theory]
        [InlineData(typeof(BasicAuthentication))]
        [InlineData(typeof(Type3))]
        public void EmptyAuthenticationStringStopsBeforeLicence(Type type)
        {
            IConnector c = Configure(type, "", "RestTestsNullAuth");
            string stopped = null;
            c.StopNotification += name => stopped = name;

            Assert.False(c.StartAudit(Shared.NewOutputFolder()));
            Assert.Equal("Error: Got Null Authentication String", c.ErrorString);
            Assert.Equal("RestTestsNullAuth", stopped);
        }

        // Job 2 with an empty authentication argument: the error is returned, not "Success".
        [Theory]
        [InlineData(typeof(Http))]
        [InlineData(typeof(Type2))]
        [InlineData(typeof(Type3))]
        public void DelayedCollectionReportsEmptyAuthentication(Type type)
        {
            IConnector c = Configure(type, Token, "RestTestsDelayedNullAuth");
            string output = Shared.NewOutputFolder();

            // The property holds a token, yet the empty first argument produces the error, so Job
            // 2 checks its argument; the batch folder is still created and flagged.
            Assert.Equal("Error: Got Null Authentication String", c.CollectDelayedEvents("", output, "127.0.0.1", LogPath, RequestType, Headers, HeaderValues, Params, ParamValues));
            Assert.True(File.Exists(Path.Combine(Assert.Single(Directory.GetDirectories(output)), "DeleteFlag.txt")));
        }

        // Job 2 reads its arguments, not the properties, which a host need not set for it.
        [Theory]
        [InlineData(typeof(Http))]
        [InlineData(typeof(Type2))]
        [InlineData(typeof(Type3))]
        public void DelayedCollectionUsesItsArguments(Type type)
        {
            // A fresh instance with no properties and no seeded status still reaches the licence
            // error, so nothing Configure sets is needed.
            IConnector c = (IConnector)Activator.CreateInstance(type);
            Assert.Equal("Error: Chilkat Licensing Error", c.CollectDelayedEvents(Token, Shared.NewOutputFolder(), "127.0.0.1", LogPath, RequestType, Headers, HeaderValues, Params, ParamValues));
        }

        // Job 11
        [Fact]
        public void MappingRebuildWritesNamesForEachPath()
        {
            string folder = Shared.NewOutputFolder();
            // Who lists two comma-separated paths, each expected as its own FieldSource with the
            // space after the comma dropped; slash paths such as doc/name become several Name
            // levels.
            File.WriteAllText(folder + "CustomMapping.txt", "<Who>actor/email, user</Who>\n<When>time</When>\n<What>action</What>\n"
                + "<Where>ip</Where>\n<Operation>op</Operation>\n<ObjectName>doc/name</ObjectName>\n<ObjectType>kind</ObjectType>\n");
            Directory.CreateDirectory(folder + "ParserMetaData");
            // This Mapping.xml has no ObjectName or ObjectType element, yet the assertions below
            // expect both after the rebuild.
            File.WriteAllText(folder + "ParserMetaData/Mapping.xml", "<FieldsMapping><Who/><When/><What/><Where/><Operation/></FieldsMapping>");

            IConnector c = new BasicAuthentication();
            c.UpdateMappingXMLFile(folder.TrimEnd('/'));

            XmlDocument doc = new XmlDocument();
            doc.Load(folder + "ParserMetaData/Mapping.xml");
            // Rejoins the Name elements of each FieldSource with a slash, so a source stored as
            // Name actor then Name email compares as actor/email.
            Func<string, string[]> paths = field => doc.SelectNodes("FieldsMapping/" + field + "/FieldsSource/FieldSource").Cast<XmlNode>()
                .Select(s => string.Join("/", s.SelectNodes("Name").Cast<XmlNode>().Select(n => n.InnerText))).ToArray();
            Assert.Equal(new[] { "actor/email", "user" }, paths("Who"));
            Assert.Equal(new[] { "time" }, paths("When"));
            Assert.Equal(new[] { "action" }, paths("What"));
            Assert.Equal(new[] { "ip" }, paths("Where"));
            Assert.Equal(new[] { "op" }, paths("Operation"));
            Assert.Equal(new[] { "doc/name" }, paths("ObjectName"));
            Assert.Equal(new[] { "kind" }, paths("ObjectType"));
        }

        // Job 12
        [Fact]
        public void StatusIsStoredUnderComponentTypeNode()
        {
            // A new GUID makes the value unique, so a value left by an earlier run cannot satisfy
            // the read-back.
            string value = "status " + Guid.NewGuid();
            IConnector c = new Http();
            Assert.True(c.WriteStatusintoRegistry("RestTestsStatus", "Universal", "DP_DB", "Last", value));
            Assert.Equal(value, Shared.ReadStatus("RestTestsStatus", "Universal", "DP_DB", "Last"));
        }

        // Job 13: google.com maps to this machine.
        [Fact]
        public void PingCloudReachesThisMachine()
        {
            IConnector c = new OAuth2();
            // pingCloud takes the tagged EndPoint string and returns an IPStatus; Success is
            // expected from this machine.
            Assert.Equal(IPStatus.Success, c.pingCloud(EndPoint));
        }

        // Job 14
        [Fact]
        public void PublicHelpers()
        {
            Type3 t = new Type3();
            string nl = Environment.NewLine;
            // ParseJson reindents objects and arrays alike with two spaces and
            // Environment.NewLine.
            Assert.Equal("{" + nl + "  \"a\": 1" + nl + "}", t.ParseJson("{\"a\":1}"));
            Assert.Equal("[" + nl + "  1," + nl + "  2" + nl + "]", t.ParseJson("[1,2]"));
            Assert.True(t.ValidateJSON("[{\"a\":1}]"));
            Assert.False(t.ValidateJSON("{\"a\":"));
            // Code 401 and code 418 each map to a fixed sentence.
            Assert.Equal("User is not authorized. Please provide a valid input.", t.ErrorCodeParse(401));
            Assert.Equal("Cloud component is not responding to this request. Please provide a valid input.", t.ErrorCodeParse(418));

            // A differing value prints as 1 !=  3, with two spaces before the target value; a key
            // absent from the target gets its own line, and every line ends with
            // Environment.NewLine.
            string diff = Type3.CompareObjects(JObject.Parse("{\"a\":1,\"b\":2}"), JObject.Parse("{\"a\":3}")).ToString();
            Assert.Equal("Key a: 1 !=  3" + nl + "Key b not found" + nl, diff);

            Assert.Equal("s3cret-Pa55", Type3.DecryptString(Type3.EncryptString("s3cret-Pa55")));
        }

        // Job 14: a value of another type is reported as a difference, and a key is a property name.
        [Theory]
        [InlineData(typeof(Type3))]
        [InlineData(typeof(TCP))]
        [InlineData(typeof(SecureTCP))]
        [InlineData(typeof(UDP))]
        public void CompareObjectsReportsTypeMismatches(Type type)
        {
            // GetMethod finds CompareObjects and Invoke passes a null target, so each listed type
            // must expose a public static method of that name taking two JObjects.
            string nl = Environment.NewLine;
            Func<string, string, string> compare = (source, target) =>
                type.GetMethod("CompareObjects").Invoke(null, new object[] { JObject.Parse(source), JObject.Parse(target) }).ToString();
            // A source array facing a target scalar is reported as a type mismatch instead of
            // being compared element by element.
            Assert.Equal("Key a is not an array in target" + nl, compare("{\"a\":[1]}", "{\"a\":1}"));
            // An object element facing a number prints the source element through JObject's own
            // ToString, so the expected text is built the same way rather than hard-coding its
            // indentation.
            Assert.Equal("Key a[0]: " + JObject.Parse("{\"x\":1}") + " != 5" + nl, compare("{\"a\":[{\"x\":1}]}", "{\"a\":[5]}"));
            // The dotted name a.b is a single property, not a path into a, so it is reported as
            // not found.
            Assert.Equal("Key a.b not found" + nl, compare("{\"a.b\":1}", "{\"a\":{\"b\":2}}"));
        }
    }
}
