/*
 * Search builds a GET query from the term plus either the last known coordinates or the zip code.
 * It sends the query with a shared HttpClient and reports the parsed result or an error through
 * one of two events. The position is written by the Geolocator callback and read by Search, so
 * each search uses whatever fix arrived last. The zip code is used until StartGeoCoordinateWatcher
 * has run and produced a fix. Request, timeout and JSON failures become an ErrorResponse instead
 * of an exception.
 */
using System;
using System.Globalization;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using gardaLia.Yelp.Models;
using Windows.Devices.Geolocation;

namespace gardaLia.Yelp
{
    /// <summary>
    /// Asks the business search service at the given address for businesses matching a term near
    /// the user: near the device's position once the location watcher has one, else near the
    /// zip code. Answers arrive through the events, off the caller's thread.
    /// </summary>
    public class YelpClient
    {
        /// <summary>
        /// Shared static by every instance; a 15-second timeout shows up as the
        /// TaskCanceledException that Search catches.
        /// </summary>
        private static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };

        private readonly string serviceUrl;

        private Geolocator geolocator;

        /// <summary>
        /// Null until the first PositionChanged, and never cleared afterwards.
        /// </summary>
        private BasicGeoposition? position;

        public YelpClient(string serviceUrl)
        {
            this.serviceUrl = serviceUrl;
        }

        public event Action<SearchResponse> SearchResponseReceived;

        public event Action<ErrorResponse> ErrorResponseReceived;

        /// <summary>
        /// Starts following the device's position once; where location is unavailable or refused,
        /// searches keep using the zip code.
        /// </summary>
        public void StartGeoCoordinateWatcher()
        {
            // A repeated call returns here, so only one handler is ever attached.
            if (geolocator != null)
                return;
            try
            {
                // MovementThreshold is in metres, so the position updates only after moving about
                // a kilometre.
                geolocator = new Geolocator { DesiredAccuracy = PositionAccuracy.Default, MovementThreshold = 1000 };
                // Runs on the Geolocator's thread and overwrites the whole point.
                geolocator.PositionChanged += (sender, args) => position = args.Position.Coordinate.Point.Position;
            }
            catch (Exception)
            {
                // After a failure the field is reset to null, so a later call tries again.
                geolocator = null;
            }
        }

        public async Task Search(string term, string zipCode)
        {
            // A null term still sends "term=" with an empty value.
            string query = "term=" + Uri.EscapeDataString(term ?? string.Empty);
            // Coordinates win over the zip code. InvariantCulture keeps the decimal point, giving
            // for example "&ll=47.6,-122.3" under any locale.
            if (position.HasValue)
                query += "&ll=" + string.Format(CultureInfo.InvariantCulture, "{0},{1}", position.Value.Latitude, position.Value.Longitude);
            else if (!string.IsNullOrWhiteSpace(zipCode))
                query += "&location=" + Uri.EscapeDataString(zipCode);
            // Appends with "&" when the address already has a query, so "base?k=1" becomes
            // "base?k=1&term=…".
            string url = serviceUrl + (serviceUrl.Contains("?") ? "&" : "?") + query;
            try
            {
                using (HttpResponseMessage response = await Http.GetAsync(url).ConfigureAwait(false))
                {
                    string body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (response.IsSuccessStatusCode)
                        SearchResponseReceived?.Invoke(JsonSerializer.Deserialize<SearchResponse>(body));
                    else
                        ErrorResponseReceived?.Invoke(ParseError(body, response.ReasonPhrase));
                }
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException || ex is JsonException)
            {
                // Id stays null, Text carries the exception message and Description carries the
                // exception type name.
                ErrorResponseReceived?.Invoke(new ErrorResponse { Error = new Error { Text = ex.Message, Description = ex.GetType().Name } });
            }
        }

        /// <summary>
        /// Prefers the service's own error body. If that body is not JSON or lacks "error", it
        /// falls back to the reason phrase with the raw body as the description.
        /// </summary>
        private static ErrorResponse ParseError(string body, string reason)
        {
            try
            {
                ErrorResponse error = JsonSerializer.Deserialize<ErrorResponse>(body);
                if (error?.Error != null)
                    return error;
            }
            catch (JsonException)
            {
            }
            return new ErrorResponse { Error = new Error { Text = reason, Description = body } };
        }
    }
}
