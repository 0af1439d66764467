/*
 * Drives EnrollApis against a local TestServer by setting CONNECT_UPDATE_SERVER_URI, and checks
 * the request paths, the answers, and the fallback to shipped or cached files when the server
 * fails or is gone. Cached network mapper answers land under LocalConfigurationJsonFiles beside
 * the test assembly. Dispose, which xUnit calls after each test, clears the variable and deletes
 * each environment folder, so one test's cache cannot feed the next.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Xml.Linq;
using Xunit;

namespace Connect.Utils.Tests
{
    public class EnrollApisTests : IDisposable
    {
        private const string Hosts = "{\"hosts\":{\"gateway\":\"10.0.0.1\"}}";
        private static readonly string LocalFiles = Path.Combine(AppContext.BaseDirectory, "LocalConfigurationJsonFiles");

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("CONNECT_UPDATE_SERVER_URI", null);
            foreach (var environment in new[] { "Production", "Qualification", "Staging" })
            {
                if (Directory.Exists(Path.Combine(LocalFiles, environment)))
                {
                    Directory.Delete(Path.Combine(LocalFiles, environment), true);
                }
            }
        }

        private static void PointAt(string uri)
        {
            Environment.SetEnvironmentVariable("CONNECT_UPDATE_SERVER_URI", uri);
        }

        /// <summary>
        /// Starts a server and stops it at once, so the returned address has no listener and any
        /// request to it fails to connect.
        /// </summary>
        private static string ClosedServerUri()
        {
            using (var server = new TestServer(200, ""))
            {
                return server.Uri;
            }
        }

        [Fact]
        public async Task GetRegionXmlText_ComesFromTheServerOrTheShippedFile()
        {
            // The body is a JSON string in quotes, and the expected text has no quotes, so the
            // answer is deserialized as a string.
            using (var server = new TestServer(200, "\"<Regions><Region>EU</Region></Regions>\""))
            {
                PointAt(server.Uri);

                Assert.Equal("<Regions><Region>EU</Region></Regions>", EnrollApis.GetRegionXmlText());
                Assert.Equal("GET /enroll/v1/regions HTTP/1.1", server.RequestLine);
                Assert.Equal("<Regions><Region>EU</Region></Regions>", await EnrollApis.GetRegionXmlTextAsync());
            }

            PointAt(ClosedServerUri());
            // With no server the text comes from the file, and only its root element name is
            // checked.
            Assert.Equal("Regions", XDocument.Parse(EnrollApis.GetRegionXmlText()).Root.Name);
            Assert.Equal("Regions", XDocument.Parse(await EnrollApis.GetRegionXmlTextAsync()).Root.Name);
        }

        [Fact]
        public void GetNetworkMapperJsonTextWithDetails_CachesTheServerAnswerAndFallsBackToIt()
        {
            using (var server = new TestServer(200, Hosts))
            {
                PointAt(server.Uri);
                var result = EnrollApis.GetNetworkMapperJsonTextWithDetails("Production", "EU");

                Assert.Equal("GET /enroll/v1/Production/EU HTTP/1.1", server.RequestLine);
                Assert.Equal(Hosts, result.JsonText);
                Assert.True(result.LoadedFromApi);
                Assert.True(result.CacheUpdated);
                Assert.Null(result.ErrorMessage);
                // A successful answer is written as it came to
                // Production/NetworkMapperResult_EU.json, with the region in the file name.
                Assert.Equal(Hosts, File.ReadAllText(Path.Combine(LocalFiles, "Production", "NetworkMapperResult_EU.json")));
            }

            // A 500 answer counts as a failure: the cached text from the first call is returned
            // with both flags false and an error message.
            using (var server = new TestServer(500, "{}"))
            {
                PointAt(server.Uri);
                var result = EnrollApis.GetNetworkMapperJsonTextWithDetails("Production", "EU");

                Assert.Equal(Hosts, result.JsonText);
                Assert.False(result.LoadedFromApi);
                Assert.False(result.CacheUpdated);
                Assert.Contains("Server connection failed", result.ErrorMessage);
            }
        }

        [Fact]
        public void GetNetworkMapperJsonTextWithDetails_QualificationCacheServesEveryRegion()
        {
            using (var server = new TestServer(200, Hosts))
            {
                PointAt(server.Uri);
                EnrollApis.GetNetworkMapperJsonTextWithDetails("Qualification", "EU");
            }

            PointAt(ClosedServerUri());
            // For Qualification the cache file is named after the environment, not the region, so
            // the EU answer also serves US below.
            Assert.True(File.Exists(Path.Combine(LocalFiles, "Qualification", "NetworkMapperResult_Qualification.json")));
            Assert.Equal(Hosts, EnrollApis.GetNetworkMapperJsonTextWithDetails("Qualification", "US").JsonText);
        }

        [Fact]
        public void GetNetworkMapperJsonTextWithDetails_NoServerAndNoCache_Throws()
        {
            PointAt(ClosedServerUri());

            // Staging has no cache folder here, so a failed request with nothing to fall back on
            // throws instead of returning an error result.
            Assert.Throws<FileNotFoundException>(() => EnrollApis.GetNetworkMapperJsonTextWithDetails("Staging", "EU"));
        }

        [Fact]
        public async Task GetNetworkMapperJsonTextAsync_CachesTheServerAnswerAndFallsBackToIt()
        {
            using (var server = new TestServer(200, Hosts))
            {
                PointAt(server.Uri);
                Assert.Equal(Hosts, await EnrollApis.GetNetworkMapperJsonTextAsync("Production", "EU"));
            }

            PointAt(ClosedServerUri());
            Assert.Equal(Hosts, await EnrollApis.GetNetworkMapperJsonTextAsync("Production", "EU"));
        }

        [Fact]
        public void GetNetworkMapperJsonTextFromUrl_AsksTheCallersUrl()
        {
            using (var server = new TestServer(200, Hosts))
            {
                // The caller's URL is requested exactly as given; the environment and region are
                // not appended to its path.
                var result = EnrollApis.GetNetworkMapperJsonTextFromUrl(server.Uri + "/staging/enroll/v1/", "Production", "EU");

                Assert.Equal("GET /staging/enroll/v1/ HTTP/1.1", server.RequestLine);
                Assert.Equal(Hosts, result.JsonText);
                Assert.True(result.LoadedFromApi);
            }
        }
    }
}
