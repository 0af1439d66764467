using System;

namespace Connect.Utils.Example
{
    /// <summary>
    /// Prints the region list and the network mapper settings of an environment and a region.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Runs the example: dotnet run --project example -- &lt;environment&gt; &lt;region&gt;
        /// </summary>
        /// <param name="args">The environment and the region.</param>
        /// <returns>0, or 2 when the arguments are missing.</returns>
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: dotnet run --project example -- <environment> <region>");
                return 2;
            }

            Console.WriteLine("Regions:");
            Console.WriteLine(XmlUtils.RemoveXmlHidenChars(EnrollApis.GetRegionXmlText()));

            try
            {
                var result = EnrollApis.GetNetworkMapperJsonTextWithDetails(args[0], args[1]);
                Console.WriteLine("Network mapper: " + result.JsonText);
                Console.WriteLine("LoadedFromApi: " + result.LoadedFromApi);
                Console.WriteLine("CacheUpdated: " + result.CacheUpdated);
                Console.WriteLine("ErrorMessage: " + result.ErrorMessage);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Network mapper: " + ex.Message);
            }

            return 0;
        }
    }
}
