using gardaLia.Engine;

namespace gardaLia.Properties
{
    /// <summary>
    /// Program settings kept in the property store.
    /// </summary>
    public sealed class Settings
    {
        public static Settings Default { get; } = new Settings();

        private Settings() { }

        /// <summary>The business search service the fast search asks (Yelp's search endpoint).</summary>
        public string YelpClient
        {
            get { return PropertyManager.GetPropertyString("YelpClient", "https://api.yelp.com/v3/businesses/search"); }
            set { PropertyManager.SetPropertyValue("YelpClient", value); }
        }
    }
}
