using System;
using System.Net.Http;
using System.Threading.Tasks;
using gardaLia.Engine;

namespace gardaLia
{
    /// <summary>
    /// One-off requests to Core outside the engine's own session. IsCoreOnline is true when the
    /// engine holds a Core connection, or when Core's service address answers at all.
    /// </summary>
    public class CoreRequest
    {
        public static TimeSpan Timeout = TimeSpan.FromSeconds(10);

        public async Task<bool> IsCoreOnline()
        {
            if (ConferenceManager.IsCoreConnected)
                return true;

            string url = CoreServicesModel.CoreURL;
            if (string.IsNullOrEmpty(url) || !Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
                return false;
            try
            {
                using (var client = new HttpClient { Timeout = Timeout })
                using (var response = await client.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead))
                {
                    // Any HTTP answer, even an error status, means the service is reachable.
                    return true;
                }
            }
            catch (HttpRequestException)
            {
                return false;
            }
            catch (TaskCanceledException)
            {
                return false;
            }
        }
    }
}
