// Stand-in for the business search service that YelpClient (004) calls: an HTTP server on
// 127.0.0.1 that answers GET ?term=...&location=... (or &ll=lat,long) with the businesses of
// businesses.txt whose name or kinds contain the term and whose zip code or city is the location
// (or that lie within 40 km of ll), in the JSON shape of gardaLia.Yelp.Models.SearchResponse.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;

namespace StandIn
{
    public sealed class BusinessSearchServer : IDisposable
    {
        private sealed class Business
        {
            public string Name, Phone, Street, City, State, Zip;
            public float Rating;
            public int ReviewCount;
            public string[] Kinds;
            public double Latitude, Longitude;
        }

        private readonly HttpListener listener = new HttpListener();
        private readonly List<Business> businesses = new List<Business>();

        /// <summary>Serves on http://127.0.0.1:port/ the businesses of the given data file.</summary>
        public BusinessSearchServer(int port, string dataFile)
        {
            foreach (string line in File.ReadAllLines(dataFile))
            {
                string[] f = line.Split('\t');
                if (line.StartsWith("#") || f.Length < 11) continue;
                businesses.Add(new Business
                {
                    Name = f[0], Phone = f[1], Rating = float.Parse(f[2], CultureInfo.InvariantCulture), ReviewCount = int.Parse(f[3]),
                    Kinds = f[4].Split(';'), Street = f[5], City = f[6], State = f[7], Zip = f[8],
                    Latitude = double.Parse(f[9], CultureInfo.InvariantCulture), Longitude = double.Parse(f[10], CultureInfo.InvariantCulture)
                });
            }
            Port = port;
            listener.Prefixes.Add(Address);
            listener.Start();
            listener.BeginGetContext(OnRequest, null);
        }

        public int Port { get; }

        public string Address => "http://127.0.0.1:" + Port + "/";

        private void OnRequest(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(result);
                listener.BeginGetContext(OnRequest, null);
            }
            catch (Exception ex) when (ex is HttpListenerException || ex is ObjectDisposedException)
            {
                return; // stopped
            }
            // Only term, location and ll are read, and every match comes back in one answer.
            // Yelp's search, by contrast, requires authentication, returns results a page at a
            // time and takes a radius, while this stub ignores any other parameter or header and
            // always uses 40 km around ll.
            var query = context.Request.QueryString;
            string term = (query["term"] ?? "").Trim(), location = (query["location"] ?? "").Trim(), ll = query["ll"];
            object answer;
            if (location.Length == 0 && string.IsNullOrEmpty(ll))
            {
                context.Response.StatusCode = 400;
                answer = new { error = new { id = "MISSING_PARAMETER", text = "One or more parameters are missing in request", description = "location" } };
            }
            else
            {
                Func<Business, bool> near = b => b.Zip == location || location.StartsWith(b.City, StringComparison.OrdinalIgnoreCase);
                if (!string.IsNullOrEmpty(ll))
                {
                    string[] p = ll.Split(',');
                    double lat = double.Parse(p[0], CultureInfo.InvariantCulture), lon = double.Parse(p[1], CultureInfo.InvariantCulture);
                    near = b => Kilometres(lat, lon, b.Latitude, b.Longitude) <= 40;
                }
                var found = businesses.Where(b => near(b) && (b.Name.IndexOf(term, StringComparison.OrdinalIgnoreCase) >= 0
                                                              || b.Kinds.Any(k => k.IndexOf(term, StringComparison.OrdinalIgnoreCase) >= 0)))
                    .Select(b => new
                    {
                        name = b.Name, phone = b.Phone, rating = b.Rating, review_count = b.ReviewCount,
                        url = Address + "biz/" + Uri.EscapeDataString(b.Name.ToLowerInvariant().Replace(' ', '-')),
                        location = new { display_address = new[] { b.Street, b.City + ", " + b.State + " " + b.Zip } }
                    }).ToArray();
                answer = new { total = found.Length, businesses = found };
            }
            byte[] body = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(answer));
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        private static double Kilometres(double lat1, double lon1, double lat2, double lon2)
        {
            double r = Math.PI / 180, a = Math.Pow(Math.Sin((lat2 - lat1) * r / 2), 2) + Math.Cos(lat1 * r) * Math.Cos(lat2 * r) * Math.Pow(Math.Sin((lon2 - lon1) * r / 2), 2);
            return 6371 * 2 * Math.Asin(Math.Sqrt(a));
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
