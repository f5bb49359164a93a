namespace gardaLia.Properties
{
    /// <summary>
    /// The program's own settings. YelpClient is the address of the business search service.
    /// </summary>
    public sealed class Settings
    {
        public static Settings Default { get; } = new Settings();

        public string YelpClient { get; set; } = "https://api.yelp.com/v2/search";
    }
}
