/*
 * Non-selectable header row that groups call-list items under an alphabet key and displays a
 * localized header.
 */
using gardaLia.ViewModels.Interfaces;
using gardaLia.ViewModels.Phonebook.Items;
using gardaLia.Views.Localization;

namespace gardaLia.ViewModels.Phonebook
{
    public class CallAlphabetGroupVM : NonselectableItemVM, IAlphabetGroup
    {
        public string DisplayName { get; set; }

        public string AlphabetGroup { get; private set; }

        public CallAlphabetGroupVM(string DisplayName, string AlphabetGroup)
        {
            this.DisplayName = DisplayName;
            this.AlphabetGroup = AlphabetGroup;
        }

        public override string ToString()
        {
            // DisplayName is the only argument passed to the localized format string, so a
            // DisplayName of "A" fills the format's first placeholder.
            return string.Format(Localize.GetString(LocalizationNames.HeaderFormat_AlphabeticalGroup), DisplayName);
        }

    }
}
