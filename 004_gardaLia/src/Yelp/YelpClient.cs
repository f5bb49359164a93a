using System;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using gardaLia.Engine;
using gardaLia.Yelp.Models;

namespace gardaLia.Yelp
{
    /// <summary>
    /// Searches businesses by name near the user (the device's position when known, else the zip
    /// code). Answers arrive as events on a worker thread; a newer search supersedes an older one.
    /// </summary>
    public class YelpClient
    {
        private static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
        private readonly string searchUrl;
        private CancellationTokenSource pending;
        private double? latitude, longitude;

        public YelpClient(string searchUrl)
        {
            this.searchUrl = searchUrl;
        }

        public event Action<SearchResponse> SearchResponseReceived;
        public event Action<ErrorResponse> ErrorResponseReceived;

        public void Search(string term, string zipCode)
        {
            pending?.Cancel();
            var tokenSource = pending = new CancellationTokenSource();
            string location = latitude.HasValue
                ? $"latitude={latitude.Value.ToString(System.Globalization.CultureInfo.InvariantCulture)}&longitude={longitude.Value.ToString(System.Globalization.CultureInfo.InvariantCulture)}"
                : "location=" + Uri.EscapeDataString(zipCode ?? string.Empty);
            string url = $"{searchUrl}{(searchUrl.Contains("?") ? "&" : "?")}term={Uri.EscapeDataString(term ?? string.Empty)}&{location}";
            Task.Run(() => SearchAsync(url, tokenSource.Token));
        }

        private async Task SearchAsync(string url, CancellationToken token)
        {
            try
            {
                using (HttpResponseMessage response = await http.GetAsync(url, token))
                {
                    string body = await response.Content.ReadAsStringAsync(token);
                    if (token.IsCancellationRequested)
                        return;
                    if (response.IsSuccessStatusCode)
                        SearchResponseReceived?.Invoke(JsonSerializer.Deserialize<SearchResponse>(body));
                    else
                        ErrorResponseReceived?.Invoke(ParseError(body, response.ReasonPhrase));
                }
            }
            catch (OperationCanceledException) when (token.IsCancellationRequested)
            {
            }
            catch (Exception ex)
            {
                ErrorResponseReceived?.Invoke(new ErrorResponse { Error = new Error { Text = ex.GetType().Name, Description = ex.Message } });
            }
        }

        private static ErrorResponse ParseError(string body, string reason)
        {
            try
            {
                var error = JsonSerializer.Deserialize<ErrorResponse>(body);
                if (error?.Error != null)
                    return error;
            }
            catch (JsonException)
            {
            }
            return new ErrorResponse { Error = new Error { Text = reason, Description = body } };
        }

        /// <summary>Asks Windows once for the device's position, used by later searches instead of the zip code.</summary>
        public async void StartGeoCoordinateWatcher()
        {
            if (!OperatingSystem.IsWindowsVersionAtLeast(10, 0, 10240))
                return;
            try
            {
                var locator = new Windows.Devices.Geolocation.Geolocator();
                var position = await locator.GetGeopositionAsync();
                latitude = position.Coordinate.Point.Position.Latitude;
                longitude = position.Coordinate.Point.Position.Longitude;
            }
            catch (Exception ex)
            {
                Logger.TraceWarning("Device position not available: " + ex.Message);
            }
        }
    }
}
