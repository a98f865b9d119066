using System.Collections.Generic;
using Clouds;
using ConnectorInterfaces;
using Xunit;

namespace Clouds.Tests
{
    [Collection("Connectors")]
    public class FieldDiscoveryTests
    {
        [Fact]
        public void NestedObjectGivesLeafPaths()
        {
            IConnector connector = new BasicAuthentication();
            List<string> fields = connector.GetNodeInformation("{\"event\":{\"id\":1,\"actor\":{\"email\":\"x\"}}}");
            Assert.Equal(new[] { "id", "actor/email" }, fields);
        }
    }
}
