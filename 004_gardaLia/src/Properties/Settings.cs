using System.Configuration;

namespace gardaLia.Properties
{
    /// <summary>
    /// The program's own settings, read from the userSettings section "gardaLia.Properties.Settings"
    /// of the configuration file beside the program (gardaLia.dll.config, from App.config), so they
    /// can be changed without rebuilding. YelpClient is the address of the business search service.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [UserScopedSetting]
        [DefaultSettingValue("https://api.yelp.com/v2/search")]
        public string YelpClient
        {
            get { return (string)this["YelpClient"]; }
            set { this["YelpClient"] = value; }
        }
    }
}
