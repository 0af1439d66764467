namespace Connect.Utils
{
    // ReSharper disable once InconsistentNaming
    public class ApiUris
    {
        /// <summary>
        /// Get the updated cloud host server uri.
        /// </summary>
        /// <returns>cloud host server uri string</returns>
        public static string GetUpdateServerUri()
        {
            return "https://enroll-service.example";
        }
    }
}
