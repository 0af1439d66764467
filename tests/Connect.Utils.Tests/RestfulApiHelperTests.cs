/*
 * Checks RestfulApiHelper's GET calls: that they take the proxy from ProxySettings.json beside the
 * test assembly, and that only status 200 is accepted. Dispose deletes the file so later tests
 * connect directly.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Xunit;

namespace Connect.Utils.Tests
{
    public class RestfulApiHelperTests : IDisposable
    {
        private static readonly string ProxySettingsPath = Path.Combine(AppContext.BaseDirectory, "ProxySettings.json");

        public void Dispose()
        {
            File.Delete(ProxySettingsPath);
        }

        [Fact]
        public void Get_GoesThroughTheSavedProxyAndDeserializesTheBody()
        {
            using (var proxy = new TestServer(200, "{\"hosts\": {\"gateway\": \"10.0.0.1\"}}"))
            {
                File.WriteAllText(ProxySettingsPath, "{ \"Address\": \"" + proxy.Uri + "\" }");

                var response = RestfulApiHelper.Get<NetworkMapperApiResponse>("http://enroll-service.example/enroll/v1/x");

                Assert.Equal("10.0.0.1", response.hosts["gateway"]);
                // The absolute URL in the request line shows the request went to the proxy, so the
                // example host is never contacted.
                Assert.Equal("GET http://enroll-service.example/enroll/v1/x HTTP/1.1", proxy.RequestLine);
            }
        }

        [Fact]
        public async Task GetAsync_StatusOtherThan200_ThrowsWebException()
        {
            using (var server = new TestServer(202, "\"accepted\""))
            {
                // A 202 fails even though its body is a valid JSON string.
                await Assert.ThrowsAsync<WebException>(() => RestfulApiHelper.GetAsync<string>(server.Uri + "/x"));
            }
        }
    }
}
