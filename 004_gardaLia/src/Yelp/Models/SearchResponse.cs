/*
 * The top-level body of a successful search: the total count and the returned businesses.
 */
using System.Text.Json.Serialization;

namespace gardaLia.Yelp.Models
{
    public class SearchResponse
    {
        [JsonPropertyName("total")]
        public int Total { get; set; }

        [JsonPropertyName("businesses")]
        public Business[] Businesses { get; set; }
    }
}
