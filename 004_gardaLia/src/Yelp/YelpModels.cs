using System.Text.Json.Serialization;

namespace gardaLia.Yelp.Models
{
    /// <summary>A business search answer (Yelp's JSON).</summary>
    public class SearchResponse
    {
        [JsonPropertyName("businesses")] public Business[] Businesses { get; set; }
        [JsonPropertyName("total")] public int Total { get; set; }
    }

    public class Business
    {
        [JsonPropertyName("name")] public string Name { get; set; }
        [JsonPropertyName("phone")] public string Phone { get; set; }
        [JsonPropertyName("review_count")] public int ReviewCount { get; set; }
        [JsonPropertyName("url")] public string Url { get; set; }
        [JsonPropertyName("image_url")] public string ImageUrl { get; set; }
        [JsonPropertyName("rating")] public double Rating { get; set; }
        [JsonPropertyName("location")] public Location Location { get; set; }
    }

    public class Location
    {
        [JsonPropertyName("display_address")] public string[] DisplayAddress { get; set; } = new string[0];
    }

    /// <summary>The service's error answer.</summary>
    public class ErrorResponse
    {
        [JsonPropertyName("error")] public Error Error { get; set; }
    }

    public class Error
    {
        [JsonPropertyName("code")] public string Text { get; set; }
        [JsonPropertyName("description")] public string Description { get; set; }
    }
}
