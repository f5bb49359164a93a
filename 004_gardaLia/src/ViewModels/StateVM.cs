/*
 * Represents one state or territory entry: a two-letter abbreviation, a localized description and
 * a territory flag, each of which raises a change notification only when set to a different value.
 * The static GetAll builds the full selection list of 59 entries, sorted by abbreviation, and
 * localizes each description at the moment it is called.
 */
using Common.ViewModels;
using gardaLia.Views.Localization;

namespace gardaLia.ViewModels
{
    public class StateVM : ViewModelBase
    {

        /// <summary>
        /// Backing field for Abbr; the setter raises "Abbr" only when the value actually changes.
        /// </summary>
        private string _abbr;

        /// <summary>
        /// Sets all three values through their properties, so notifications fire during
        /// construction, before anything can be listening. isTerritory defaults to false, which
        /// every entry in GetAll without a third argument uses.
        /// </summary>
        public StateVM(string abbr, string description, bool isTerritory = false)
        {
            Abbr = abbr;
            Description = description;
            IsTerritory = isTerritory;
        }

        /// <summary>
        /// A two-letter code such as "CA". The setter compares with ordinal ==, so changing "CA" to
        /// "ca" counts as a change and raises the notification.
        /// </summary>
        public string Abbr
        {
            get
            {
                return _abbr;
            }

            set
            {
                if (_abbr != value)
                {
                    _abbr = value;
                    OnPropertyChanged("Abbr");
                }
            }
        }

        private string _description;

        /// <summary>
        /// Holds the text Localize.GetString returned when the entry was created; it is not
        /// refreshed if the language changes later.
        /// </summary>
        public string Description
        {
            get
            {
                return _description;
            }

            set
            {
                if (_description != value)
                {
                    _description = value;
                    OnPropertyChanged("Description");
                }
            }
        }

        private bool _isTerritory;

        /// <summary>
        /// True only for the seven entries that GetAll creates with a third argument: AS, FM, GU,
        /// MH, MP, PW and VI.
        /// </summary>
        public bool IsTerritory
        {
            get
            {
                return _isTerritory;
            }

            set
            {
                if (_isTerritory != value)
                {
                    _isTerritory = value;
                    OnPropertyChanged("IsTerritory");
                }
            }
        }


        /// <summary>
        /// Builds a new collection of new StateVM objects on every call, so edits made to one list
        /// never appear in another. A call made after a language change picks up the new
        /// descriptions.
        /// </summary>
        internal static ViewModelCollection<StateVM> GetAll()
        {
            // Entries are added in alphabetical order of abbreviation, and the list keeps that
            // order.
            ViewModelCollection<StateVM> all = new ViewModelCollection<StateVM>();
            all.Add(new StateVM("AK", Localize.GetString(LocalizationNames.STATE_AK)));
            all.Add(new StateVM("AL", Localize.GetString(LocalizationNames.STATE_AL)));
            all.Add(new StateVM("AR", Localize.GetString(LocalizationNames.STATE_AR)));
            // The first entry with the territory flag; the flag is the only value that sets these
            // entries apart here.
            all.Add(new StateVM("AS", Localize.GetString(LocalizationNames.STATE_AS), true));
            all.Add(new StateVM("AZ", Localize.GetString(LocalizationNames.STATE_AZ)));
            all.Add(new StateVM("CA", Localize.GetString(LocalizationNames.STATE_CA)));
            all.Add(new StateVM("CO", Localize.GetString(LocalizationNames.STATE_CO)));
            all.Add(new StateVM("CT", Localize.GetString(LocalizationNames.STATE_CT)));
            all.Add(new StateVM("DC", Localize.GetString(LocalizationNames.STATE_DC)));
            all.Add(new StateVM("DE", Localize.GetString(LocalizationNames.STATE_DE)));
            all.Add(new StateVM("FL", Localize.GetString(LocalizationNames.STATE_FL)));
            all.Add(new StateVM("FM", Localize.GetString(LocalizationNames.STATE_FM), true));
            all.Add(new StateVM("GA", Localize.GetString(LocalizationNames.STATE_GA)));
            all.Add(new StateVM("GU", Localize.GetString(LocalizationNames.STATE_GU), true));
            all.Add(new StateVM("HI", Localize.GetString(LocalizationNames.STATE_HI)));
            all.Add(new StateVM("IA", Localize.GetString(LocalizationNames.STATE_IA)));
            all.Add(new StateVM("ID", Localize.GetString(LocalizationNames.STATE_ID)));
            all.Add(new StateVM("IL", Localize.GetString(LocalizationNames.STATE_IL)));
            all.Add(new StateVM("IN", Localize.GetString(LocalizationNames.STATE_IN)));
            all.Add(new StateVM("KS", Localize.GetString(LocalizationNames.STATE_KS)));
            all.Add(new StateVM("KY", Localize.GetString(LocalizationNames.STATE_KY)));
            all.Add(new StateVM("LA", Localize.GetString(LocalizationNames.STATE_LA)));
            all.Add(new StateVM("MA", Localize.GetString(LocalizationNames.STATE_MA)));
            all.Add(new StateVM("MD", Localize.GetString(LocalizationNames.STATE_MD)));
            all.Add(new StateVM("ME", Localize.GetString(LocalizationNames.STATE_ME)));
            all.Add(new StateVM("MH", Localize.GetString(LocalizationNames.STATE_MH), true));
            all.Add(new StateVM("MI", Localize.GetString(LocalizationNames.STATE_MI)));
            all.Add(new StateVM("MN", Localize.GetString(LocalizationNames.STATE_MN)));
            all.Add(new StateVM("MO", Localize.GetString(LocalizationNames.STATE_MO)));
            all.Add(new StateVM("MP", Localize.GetString(LocalizationNames.STATE_MP), true));
            all.Add(new StateVM("MS", Localize.GetString(LocalizationNames.STATE_MS)));
            all.Add(new StateVM("MT", Localize.GetString(LocalizationNames.STATE_MT)));
            all.Add(new StateVM("NC", Localize.GetString(LocalizationNames.STATE_NC)));
            all.Add(new StateVM("ND", Localize.GetString(LocalizationNames.STATE_ND)));
            all.Add(new StateVM("NE", Localize.GetString(LocalizationNames.STATE_NE)));
            all.Add(new StateVM("NH", Localize.GetString(LocalizationNames.STATE_NH)));
            all.Add(new StateVM("NJ", Localize.GetString(LocalizationNames.STATE_NJ)));
            all.Add(new StateVM("NM", Localize.GetString(LocalizationNames.STATE_NM)));
            all.Add(new StateVM("NV", Localize.GetString(LocalizationNames.STATE_NV)));
            all.Add(new StateVM("NY", Localize.GetString(LocalizationNames.STATE_NY)));
            all.Add(new StateVM("OH", Localize.GetString(LocalizationNames.STATE_OH)));
            all.Add(new StateVM("OK", Localize.GetString(LocalizationNames.STATE_OK)));
            all.Add(new StateVM("OR", Localize.GetString(LocalizationNames.STATE_OR)));
            all.Add(new StateVM("PA", Localize.GetString(LocalizationNames.STATE_PA)));
            all.Add(new StateVM("PR", Localize.GetString(LocalizationNames.STATE_PR)));
            all.Add(new StateVM("PW", Localize.GetString(LocalizationNames.STATE_PW), true));
            all.Add(new StateVM("RI", Localize.GetString(LocalizationNames.STATE_RI)));
            all.Add(new StateVM("SC", Localize.GetString(LocalizationNames.STATE_SC)));
            all.Add(new StateVM("SD", Localize.GetString(LocalizationNames.STATE_SD)));
            all.Add(new StateVM("TN", Localize.GetString(LocalizationNames.STATE_TN)));
            all.Add(new StateVM("TX", Localize.GetString(LocalizationNames.STATE_TX)));
            all.Add(new StateVM("UT", Localize.GetString(LocalizationNames.STATE_UT)));
            all.Add(new StateVM("VA", Localize.GetString(LocalizationNames.STATE_VA)));
            all.Add(new StateVM("VI", Localize.GetString(LocalizationNames.STATE_VI), true));
            all.Add(new StateVM("VT", Localize.GetString(LocalizationNames.STATE_VT)));
            all.Add(new StateVM("WA", Localize.GetString(LocalizationNames.STATE_WA)));
            all.Add(new StateVM("WI", Localize.GetString(LocalizationNames.STATE_WI)));
            all.Add(new StateVM("WV", Localize.GetString(LocalizationNames.STATE_WV)));
            all.Add(new StateVM("WY", Localize.GetString(LocalizationNames.STATE_WY)));

            // The caller owns the collection: 59 entries, 7 of them flagged as territories.
            return all;
        }
    }
}
