using System.Text.Json.Serialization;

namespace gardaLia.Yelp.Models
{
    /// <summary>
    /// The body the service sends instead of results when a search fails.
    /// </summary>
    public class ErrorResponse
    {
        [JsonPropertyName("error")]
        public Error Error { get; set; }
    }

    public class Error
    {
        [JsonPropertyName("id")]
        public string Id { get; set; }

        [JsonPropertyName("text")]
        public string Text { get; set; }

        [JsonPropertyName("description")]
        public string Description { get; set; }
    }
}
