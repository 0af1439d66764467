using System.Collections.Generic;

namespace Connect.Utils
{
    /// <summary>
    /// Only the hosts member is kept, so other fields in the server JSON are dropped when the
    /// response is re-serialized for JsonText and the cache.
    /// </summary>
    public class NetworkMapperApiResponse
    {
        public Dictionary<string, object> hosts { get; set; }
    }

    /// <summary>
    /// NetworkMapper API response with connection status
    /// </summary>
    public class NetworkMapperResult
    {
        /// <summary>
        /// The JSON text from API or local cache
        /// </summary>
        public string JsonText { get; set; }

        /// <summary>
        /// True if successfully connected to server, false if using local cache
        /// </summary>
        public bool LoadedFromApi { get; set; }

        /// <summary>
        /// True if local cache was updated with fresh data from server
        /// </summary>
        public bool CacheUpdated { get; set; }

        /// <summary>
        /// Error message if server connection failed (null if success)
        /// </summary>
        public string ErrorMessage { get; set; }
    }
}
