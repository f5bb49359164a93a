/*
 * Top-level SignMail settings category that holds two subcategory pages, a personal greeting page
 * and an info page, each created from a factory delegate. The greeting page is listed only while
 * the personal greeting property is enabled. The constructor subscribes to that property and then
 * runs the handler once to build the first list. Save checks each initialized page in turn; on the
 * first failure it selects that page and returns false. Dispose releases both pages and
 * unsubscribes from the property.
 */
using System.Linq;
using System.Threading.Tasks;
using gardaLia.Engine;
using Localization = gardaLia.Views.Localization;
using Enumerations = gardaLia.Views.Enumerations;

namespace gardaLia.ViewModels.Settings
{
    public class SignMailSettingsVM : SettingsTopCategory
    {
        private ContentSettingsCategoryVM<SignMailGreetingSettingsVM> PersonalSignMailGreetingItem;
        private ContentSettingsCategoryVM<SignMailInfoSettingsVM> SignMailInfoItem;

        public SignMailSettingsVM()
        {
            PropertyManager.PersonalGreetingEnabled.PropertyChanged += PersonalSignMailGreetingEnabledChanged;

            PersonalSignMailGreetingItem = new ContentSettingsCategoryVM<SignMailGreetingSettingsVM>(() => new SignMailGreetingSettingsVM())
            {
                Description = Localization.Localize.GetString(Localization.LocalizationNames.Tab_PersonalSignMail),
                Icon = Enumerations.IconTypes.SettingGreetingOn
            };

            SignMailInfoItem = new ContentSettingsCategoryVM<SignMailInfoSettingsVM>(() => new SignMailInfoSettingsVM())
            {
                Description = Localization.Localize.GetString(Localization.LocalizationNames.Tab_SignMailInfo),
                Icon = Enumerations.IconTypes.SettingInfoOn
            };

            // The handler is run once by hand so Subcategories is filled before the property ever
            // changes.
            PersonalSignMailGreetingEnabledChanged(this, new System.ComponentModel.PropertyChangedEventArgs(PropertyManager.PersonalGreetingEnabled.Name));

            SelectedCategoryChanged += OnSelectedCategoryChanged;
        }

        public override void Dispose()
        {
            base.Dispose();

            PersonalSignMailGreetingItem.Dispose();
            SignMailInfoItem.Dispose();

            PropertyManager.PersonalGreetingEnabled.PropertyChanged -= PersonalSignMailGreetingEnabledChanged;
        }

        internal async Task<bool> Save()
        {
            // A page that is not initialized is skipped, so its Content is never touched here.
            if (PersonalSignMailGreetingItem.IsInitialized)
            {
                if (!await PersonalSignMailGreetingItem.Content.Save())
                {
                    // Selecting the failing page brings it into view; the info page is then not
                    // saved.
                    SelectedCategory = PersonalSignMailGreetingItem;
                    return false;
                }
            }

            if (SignMailInfoItem.IsInitialized)
            {
                // The info page saves synchronously, unlike the awaited greeting page.
                if (!SignMailInfoItem.Content.Save())
                {
                    SelectedCategory = SignMailInfoItem;
                    return false;
                }
            }

            return true;
        }

        private void PersonalSignMailGreetingEnabledChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The list is rebuilt from scratch, so the greeting page is never duplicated and the
            // info page always comes last.
            Subcategories.Clear();

            if (PropertyManager.PersonalGreetingEnabled.Value)
            {
                Subcategories.Add(PersonalSignMailGreetingItem);
            }

            Subcategories.Add(SignMailInfoItem);

            // If the greeting page was selected and is now removed, or nothing was selected yet,
            // selection falls back to the first remaining page. With the greeting disabled, that
            // page is the info page.
            if (!Subcategories.Contains(SelectedCategory))
                SelectedCategory = Subcategories.FirstOrDefault();
        }

        private void OnSelectedCategoryChanged(SettingsCategory category)
        {
            // A null category sends no subtab telemetry.
            if (category != null)
            {
                gardaLia.Managers.TelemetryManager.Instance.SettingsSubtabUsage(category.Description);
            }
        }

        public override string ToString()
        {
            return Description;
        }
    }
}
