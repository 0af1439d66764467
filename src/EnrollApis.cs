using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Connect.Utils
{
    // !!! IMPORTANT !!! Contact server company for all server api updates.!!!
    /// <summary>
    /// Management server API manager.
    /// </summary>
#pragma warning disable CC043 // Static class not static in its name
    // ReSharper disable once InconsistentNaming
    public static class EnrollApis
#pragma warning restore CC043 // Static class not static in its name
    {
        /// <summary>
        /// Network-mapper URLs append the environment, a slash and the region to this path.
        /// </summary>
        private const string production_enrollment_path = "/enroll/v1/";
        private const string digital_solutions_regions = "/enroll/v1/regions";

        /// <summary>
        /// Get the region list from the server
        /// </summary>
        /// <returns>An xml text of the server.</returns>
        public static string GetRegionXmlText()
        {
            try
            {
                // Any failure of the remote call, including a non-OK status, falls back to the
                // bundled regions.json. If that file is missing or unreadable, its exception
                // reaches the caller.
                return RestfulApiHelper.Get<string>(ApiUris.GetUpdateServerUri() + digital_solutions_regions);
            }
            catch (WebException)
            {
                return LoadRegionsFromLocalFile();
            }
            catch (Exception)
            {
                return LoadRegionsFromLocalFile();
            }
        }

        /// <summary>
        /// Asynchronously gets the XML text of region list from the server
        /// </summary>
        /// <returns>An xml text of the server.</returns>
        public static async Task<string> GetRegionXmlTextAsync()
        {
            try
            {
                // Uses the same fallback rules as GetRegionXmlText.
                return await RestfulApiHelper.GetAsync<string>(ApiUris.GetUpdateServerUri() + digital_solutions_regions);
            }
            catch (WebException)
            {
                return LoadRegionsFromLocalFile();
            }
            catch (Exception)
            {
                return LoadRegionsFromLocalFile();
            }
        }

        /// <summary>
        /// Reads regions.json from the LocalConfigurationJsonFiles folder beside the executing
        /// assembly. The file holds a JSON-encoded string, so deserializing it to string strips the
        /// outer quotes and escapes.
        /// </summary>
        private static string LoadRegionsFromLocalFile()
        {
            var filename = GetRegionsFileName();
            var filePath = Path.Combine(GetExecutingPath(), "LocalConfigurationJsonFiles", filename);

            string jsonText;
            if (File.Exists(filePath))
            {
                try
                {
                    jsonText = JsonConvert.DeserializeObject<string>(File.ReadAllText(filePath));
                }
                catch (Exception ex)
                {
                    throw new InvalidOperationException(
                        "Deserialization error regions.json:[" + filePath + ": " + ex.Message, ex);
                }
            }
            else
            {
                // A missing file is reported as FileNotFoundException with the full path, never as
                // an empty result.
                throw new FileNotFoundException("Unable to find the file: " + filePath);
            }

            return jsonText;
        }

        private static string GetRegionsFileName()
        {
            return "regions.json";
        }

        private static string GetExecutingPath()
        {
            // CodeBase is a file URI. Its path is unescaped so that escaped characters such as
            // spaces become real path characters before the directory is taken.
            UriBuilder uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
            string path = Uri.UnescapeDataString(uri.Path);
            return Path.GetDirectoryName(path);
        }

        /// <summary>
        /// TryGet NetworkMapper Json Help text with the server or the local file if something wrong.
        /// </summary>
        public static NetworkMapperResult GetNetworkMapperJsonTextWithDetails(string environment, string region)
        {
            // Environment and region are appended as given, so each forms a path segment of the
            // URL.
            var url = ApiUris.GetUpdateServerUri() + production_enrollment_path + environment + "/" + region;
            var result = new NetworkMapperResult
            {
                LoadedFromApi = false,
                CacheUpdated = false,
                ErrorMessage = null
            };

            // 서버 우선 → 캐시 fallback (항상 서버 조회)
            // Always try server first, fallback to cache only on error
            try
            {
                // Any exception here falls through to the cache read. If the cache file is
                // missing, FileNotFoundException then leaves this method and the recorded
                // ErrorMessage is lost.
                var json = RestfulApiHelper.Get<NetworkMapperApiResponse>(url);
                // The response is re-serialized, so JsonText and the cache hold the parsed hosts
                // shape rather than the raw server text.
                result.JsonText = JsonConvert.SerializeObject(json);
                result.LoadedFromApi = true;

                // 성공 시 로컬 캐시 업데이트 시도 (읽기 전용 경로 등으로 쓰기 실패해도 UI 차단 방지)
                // Try to update local cache on success (ignore write failure e.g. read-only Program Files)
                try
                {
                    // A failed cache write keeps LoadedFromApi true and only records ErrorMessage,
                    // so ErrorMessage can be non-null on a successful load.
                    WriteNetworkMapperCache(environment, region, result.JsonText);
                    result.CacheUpdated = true;
                }
                catch (Exception exCache)
                {
                    result.ErrorMessage = "Failed to update the local cache: " + exCache.Message;
                }
                return result;
            }
            catch (WebException ex)
            {
                // 서버 연결 실패 시 로컬 캐시 파일을 fallback으로 사용
                // On server connection failure, use local cache file as fallback
                result.ErrorMessage = string.Format("Server connection failed, using local cache. [{0}] {1}", ex.Status, ex.Message);
            }
            catch (Exception ex)
            {
                // 기타 예외 시 로컬 캐시 파일을 fallback으로 사용
                // On other exceptions, use local cache file as fallback
                result.ErrorMessage = ex.GetType().Name + ": " + ex.Message;
            }

            // Fallback: 로컬 캐시 파일 사용
            // Fallback: Use local cache file
            result.JsonText = ReadNetworkMapperCache(environment, region);
            result.LoadedFromApi = false;
            result.CacheUpdated = false;
            return result;
        }

        /// <summary>
        /// TryGet NetworkMapper Json Help text from a custom URL with the server or the local cached file if something wrong.
        /// </summary>
        /// <param name="enrollmentServerUrl">The full URL to the enrollment server endpoint (e.g., "https://enroll-staging.example/enroll/v1/")</param>
        /// <param name="environment">The environment name.</param>
        /// <param name="region">The region name.</param>
        /// <returns>NetworkMapperResult containing the JSON text and connection status</returns>
        public static NetworkMapperResult GetNetworkMapperJsonTextFromUrl(string enrollmentServerUrl, string environment, string region)
        {
            // This follows the same flow as GetNetworkMapperJsonTextWithDetails. The request goes
            // to enrollmentServerUrl as given, and environment and region only choose the cache
            // file.
            var result = new NetworkMapperResult
            {
                LoadedFromApi = false,
                CacheUpdated = false,
                ErrorMessage = null
            };
            
            try
            {
                var json = RestfulApiHelper.Get<NetworkMapperApiResponse>(enrollmentServerUrl);
                result.JsonText = JsonConvert.SerializeObject(json);
                result.LoadedFromApi = true;
                
                try
                {
                    WriteNetworkMapperCache(environment, region, result.JsonText);
                    result.CacheUpdated = true;
                }
                catch (Exception exCache)
                {
                    result.ErrorMessage = "Failed to update the local cache: " + exCache.Message;
                }
                return result;
            }
            catch (WebException ex)
            {
                // On server connection failure, use local cache file as fallback
                result.ErrorMessage = string.Format("Server connection failed, using local cache. [{0}] {1}", ex.Status, ex.Message);
            }
            catch (Exception ex)
            {
                // On other exceptions, use local cache file as fallback
                result.ErrorMessage = ex.GetType().Name + ": " + ex.Message;
            }
            
            // Fallback: Use local cache file
            result.JsonText = ReadNetworkMapperCache(environment, region);
            result.LoadedFromApi = false;
            result.CacheUpdated = false;
            return result;
        }
        
        /// <summary>
        /// TryGet NetworkMapper Json Help text with the server or the local file if something wrong.
        /// (Legacy method - returns only the JSON text for backward compatibility)
        /// </summary>
        public static string GetNetworkMapperJsonText(string environment, string region)
        {
            // Only JsonText is returned; cache-write and server-failure messages are dropped.
            var result = GetNetworkMapperJsonTextWithDetails(environment, region);
            return result.JsonText;
        }

        /// <summary>
        /// Asynchronously try get NetworkMapper Json Help text with the server or the local file if something wrong.
        /// </summary>
        public static async Task<string> GetNetworkMapperJsonTextAsync(string environment, string region)
        {
            var url = ApiUris.GetUpdateServerUri()
                + production_enrollment_path + environment + "/"
                + region;

            // 서버 우선 → 캐시 fallback (비동기도 동일 적용)
            try
            {
                // Cache-write failures are ignored. Any other failure returns the cached text, and
                // that read throws if the file is missing.
                var json = await RestfulApiHelper.GetAsync<NetworkMapperApiResponse>(url);
                var jsonText = JsonConvert.SerializeObject(json);

                try
                {
                    WriteNetworkMapperCache(environment, region, jsonText);
                }
                catch (Exception)
                {
                    // 캐시 쓰기 실패는 무시 (UI 차단 방지)
                }

                return jsonText;
            }
            catch (WebException)
            {
                return ReadNetworkMapperCache(environment, region);
            }
            catch (Exception)
            {
                return ReadNetworkMapperCache(environment, region);
            }
        }

        private static string ReadNetworkMapperCache(string environment, string region)
        {
            const string qualificationName = "Qualification";
            const string fileNamePrefix = "NetworkMapperResult_";
            const string fileNameExtension = ".json";

            // The Qualification environment uses one file regardless of region. Other environments
            // use one file per region, for example
            // LocalConfigurationJsonFiles/<environment>/NetworkMapperResult_<region>.json.
            var name = environment == qualificationName
                ? qualificationName
                : region;
            var filePath = Path.Combine(GetExecutingPath(), "LocalConfigurationJsonFiles", environment, fileNamePrefix + name + fileNameExtension);

            string jsonText;
            if (File.Exists(filePath))
            {
                try
                {
                    // The text is returned as read and is not parsed as JSON.
                    jsonText = File.ReadAllText(filePath);
                }
                catch (Exception ex)
                {
                    throw new InvalidOperationException(
                        "Deserialization error NetworkMapperResult:[" + filePath + ": " + ex.Message, ex);
                }
            }
            else
            {
                throw new FileNotFoundException("Unable to find the file: " + filePath);
            }

            return jsonText;
        }
        
        private static void WriteNetworkMapperCache(string environment, string region, string jsonText)
        {
            const string qualificationName = "Qualification";
            const string fileNamePrefix = "NetworkMapperResult_";
            const string fileNameExtension = ".json";

            // This must build the same path as ReadNetworkMapperCache, or written files are never
            // found on fallback.
            var name = environment == qualificationName
                ? qualificationName
                : region;
            var directoryPath = Path.Combine(GetExecutingPath(), "LocalConfigurationJsonFiles", environment);
            var filePath = Path.Combine(directoryPath, fileNamePrefix + name + fileNameExtension);

            if (!Directory.Exists(directoryPath))
            {
                // The environment folder is created on first write; CreateDirectory also creates
                // any missing parent folders.
                Directory.CreateDirectory(directoryPath);
            }

            // Overwrites any previous cache for this environment and region.
            File.WriteAllText(filePath, jsonText);
        }
    }
}
