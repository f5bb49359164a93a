/*
 * Maps the JSON fields of one search result onto properties through System.Text.Json attribute
 * names. Location carries the address as separate display lines.
 */
using System.Text.Json.Serialization;

namespace gardaLia.Yelp.Models
{
    /// <summary>
    /// One business of a search response.
    /// </summary>
    public class Business
    {
        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("phone")]
        public string Phone { get; set; }

        /// <summary>
        /// Read as a float, so fractional ratings keep their fraction.
        /// </summary>
        [JsonPropertyName("rating")]
        public float Rating { get; set; }

        [JsonPropertyName("review_count")]
        public int ReviewCount { get; set; }

        [JsonPropertyName("url")]
        public string Url { get; set; }

        [JsonPropertyName("image_url")]
        public string ImageUrl { get; set; }

        [JsonPropertyName("location")]
        public Location Location { get; set; }
    }

    public class Location
    {
        /// <summary>
        /// Defaults to an empty array, so a response without "display_address" leaves no null here.
        /// </summary>
        [JsonPropertyName("display_address")]
        public string[] DisplayAddress { get; set; } = new string[0];
    }
}
