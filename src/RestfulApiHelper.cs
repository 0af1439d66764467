/*
 * Fetches a URI with HTTP GET and turns the JSON body into a requested type, in blocking and
 * task-based forms. Each public method follows the same path: CreateRequest builds the request,
 * EnsureSuccess rejects a non-OK status, and the body is read as big5 text and deserialized.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ProxyFramework.Helpers;

namespace Connect.Utils
{
    /// <summary>
    /// The class for restful API helper tools.
    /// </summary>
    public static class RestfulApiHelper
    {
        /// <summary>
        /// The code-pages provider is registered once per process, so that GetEncoding("big5") can
        /// resolve on runtimes where code pages are not built in.
        /// </summary>
        static RestfulApiHelper()
        {
            System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
        }

        /// <summary>
        /// Get api infomration from the server.
        /// </summary>
        /// <typeparam name="T">object type</typeparam>
        /// <param name="uri">server uri</param>
        /// <returns>deserialized result with object type.</returns>
        public static T Get<T>(string uri)
        {
            using (var response = Get(uri))
            {
                using (var stream = response.GetResponseStream())
                {
                    // A missing stream ends in an InvalidOperationException with no message;
                    // EnrollApis callers catch any exception and fall back to local files.
                    if (stream == null)
                        throw new InvalidOperationException();

                    using (var reader = new StreamReader(stream,
                        System.Text.Encoding.GetEncoding("big5")))
                    {
                        return JsonConvert.DeserializeObject<T>(reader.ReadToEnd());
                    }
                }
            }
        }

        /// <summary>
        /// Asynchronously gets API information from the server.
        /// </summary>
        /// <typeparam name="T">object type</typeparam>
        /// <param name="uri">server uri</param>
        /// <returns>deserialized result with object type.</returns>
        public static async Task<T> GetAsync<T>(string uri)
        {
            using (var response = await GetAsync(uri))
            {
                using (var stream = response.GetResponseStream())
                {
                    if (stream == null)
                        throw new InvalidOperationException();

                    using (var reader = new StreamReader(stream,
                        System.Text.Encoding.GetEncoding("big5")))
                    {
                        return JsonConvert.DeserializeObject<T>(await reader.ReadToEndAsync());
                    }
                }
            }
        }

        private static HttpWebResponse Get(string uri)
        {
            var request = CreateRequest(uri);
            return EnsureSuccess((HttpWebResponse)request.GetResponse());
        }

        private static async Task<HttpWebResponse> GetAsync(string uri)
        {
            var request = CreateRequest(uri);
            return EnsureSuccess((HttpWebResponse)await request.GetResponseAsync());
        }

        private static HttpWebRequest CreateRequest(string uri)
        {
            // This sets protocols for the whole process on every request, not just for this
            // request.
            ServicePointManager.SecurityProtocol =
                SecurityProtocolType.Tls |
                SecurityProtocolType.Tls11 |
                SecurityProtocolType.Tls12;

            var request = (HttpWebRequest)WebRequest.Create(uri);
            // Any saved proxy is applied before the request is sent.
            ProxyHelper.ApplySavedProxyToHttpWebRequest(request);
            request.Method = "GET";
            request.ContentType = "application/json";
            return request;
        }

        private static HttpWebResponse EnsureSuccess(HttpWebResponse response)
        {
            // Only 200 counts as success, so a 204 or any other 2xx status also becomes a
            // WebException, which EnrollApis callers catch to read their local cache.
            if (response == null || response.StatusCode != HttpStatusCode.OK)
            {
                throw new WebException();
            }
            return response;
        }
    }
}
