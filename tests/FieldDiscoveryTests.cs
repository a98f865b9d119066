/*
 * Checks, for every listed REST connector type, that GetNodeInformation returns the same
 * slash-joined leaf paths whether the records sit in an object under a top-level key or directly
 * in a top-level array.
 */
using System;
using Clouds;
using ConnectorInterfaces;
using Xunit;

namespace Clouds.Tests
{
    [Collection("Connectors")]
    public class FieldDiscoveryTests
    {
        // Job 10 (issue 7): an object one level down and a top-level array give the same leaf paths.
        [Theory]
        [InlineData(typeof(BasicAuthentication))]
        [InlineData(typeof(Http))]
        [InlineData(typeof(OAuth1))]
        [InlineData(typeof(OAuth2))]
        [InlineData(typeof(Type1))]
        [InlineData(typeof(Type2))]
        [InlineData(typeof(Type3))]
        public void NestedObjectAndTopLevelArrayGiveSameLeafPaths(Type type)
        {
            // The scalar id comes first, and the email inside the nested actor object is listed as
            // one path, actor/email.
            string[] expected = { "id", "actor/email" };
            IConnector forObject = (IConnector)Activator.CreateInstance(type);
            Assert.Equal(expected, forObject.GetNodeInformation("{\"data\":{\"id\":1,\"actor\":{\"email\":\"x\"}}}"));
            IConnector forArray = (IConnector)Activator.CreateInstance(type);
            Assert.Equal(expected, forArray.GetNodeInformation("[{\"id\":1,\"actor\":{\"email\":\"x\"}}]"));
        }
    }
}
