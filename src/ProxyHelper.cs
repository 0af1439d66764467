using System.IO;
using System.Net;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace ProxyFramework.Helpers
{
    /// <summary>
    /// The class for applying the saved proxy settings to web requests.
    /// </summary>
    public static class ProxyHelper
    {
        private const string ProxySettingsFileName = "ProxySettings.json";

        /// <summary>
        /// Applies the proxy saved in ProxySettings.json beside the assembly to the request.
        /// The request is left as it is when no proxy is saved.
        /// </summary>
        /// <param name="request">The request to be sent through the saved proxy.</param>
        public static void ApplySavedProxyToHttpWebRequest(HttpWebRequest request)
        {
            var filePath = Path.Combine(
                Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), ProxySettingsFileName);
            if (!File.Exists(filePath))
                return;

            var address = (string)JObject.Parse(File.ReadAllText(filePath))["Address"];
            if (!string.IsNullOrEmpty(address))
            {
                request.Proxy = new WebProxy(address);
            }
        }
    }
}
