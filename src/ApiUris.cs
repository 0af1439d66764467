using System;

namespace Connect.Utils
{
    // ReSharper disable once InconsistentNaming
    public class ApiUris
    {
        /// <summary>
        /// Get the updated cloud host server uri.
        /// The environment variable CONNECT_UPDATE_SERVER_URI, when it is set, is used instead.
        /// </summary>
        /// <returns>cloud host server uri string</returns>
        public static string GetUpdateServerUri()
        {
            // A non-blank CONNECT_UPDATE_SERVER_URI overrides the built-in host. Null, empty or
            // whitespace-only values fall through to the default.
            var settingUri = Environment.GetEnvironmentVariable("CONNECT_UPDATE_SERVER_URI");
            if (!settingUri.IsBlank())
            {
                return settingUri;
            }

            return "https://enroll-service.example";
        }
    }
}
