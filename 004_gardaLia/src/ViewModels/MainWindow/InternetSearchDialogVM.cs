using gardaLia.Engine;
using Common;
using gardaLia.ViewModels.Interfaces;
using System;
using gardaLia.Views.Localization;
using System.Windows.Input;

namespace gardaLia.ViewModels.MainWindow
{
    /// <summary>
    /// The view model associated with the dialog box that pops up when user has not yet made a choice about internet search.
    /// </summary>
    internal class InternetSearchDialogVM : ValidatableVM
    {
        /// <summary>
        /// Shared as the property-changed name, the validated property name passed to the base, and
        /// the switch key below.
        /// </summary>
        const string ZIP_CODE = "ZipCode";
        /// <summary>
        /// Gets the cancel command. This will fire everytime user closes the window without choosing internet search.
        /// </summary>
        public ICommand CancelCommand { get; private set; }


        #region Fields
        private bool _doNotShowAgain;
        private string _zipCode;
        #endregion

        #region Properties

        /// <summary>
        /// Fires when user has made a choice about the internet search options.
        /// </summary>
        public event Action CloseRequested;

        /// <summary>
        /// Gets or sets if the user wants to be nagged about internet search.
        /// </summary>
        public bool DoNotShowAgain
        {
            get { return _doNotShowAgain; }
            set
            {
                if (_doNotShowAgain != value)
                {
                    _doNotShowAgain = value;
                    OnPropertyChanged("DoNotShowAgain");
                }
            }
        }

        /// <summary>
        /// Gets or sets the user zip code.
        /// </summary>
        public string ZipCode
        {
            get { return _zipCode; }
            set
            {
                if (_zipCode != value)
                {
                    _zipCode = value;
                    OnPropertyChanged(ZIP_CODE);
                }
            }
        }
        #endregion


        /// <summary>
        /// Instantiates a new instance of the <see cref="InternetSearchDialogVM"/> class.
        /// </summary>
        public InternetSearchDialogVM()
            : base(new[] { ZIP_CODE })
        {
            CancelCommand = new BasicCommand(DoNotAllow);

            ZipCode = PropertyManager.InternetSearchZipCode.Value;
            // Defaults to not showing the dialog again, so any close, allow or cancel, turns the
            // nag off unless the user unchecks it.
            DoNotShowAgain = true;
        }

        //Since user could not have chosen not to allow the search dialog, this method just sets the flag to not to show it again.
        private void DoNotAllow()
        {
            // Cancel counts as declining and still saves the zip and nag choice.
            Save(false);
        }

        /// <summary>
        /// Fires when the pre-requisites to save are met.
        /// </summary>
        protected override void OnValidationSucceeded()
        {
            Save(true);
        }

        /// <summary>
        /// Saves the internet search preference, user-provided-zip and the flag for nag message.
        /// </summary>
        /// <param name="isAllowed">does the user agree to send data to Yelp (internet search)</param>
        private void Save(bool isAllowed)
        {
            // An invalid zip is never stored; only a valid one, or a blank one on decline,
            // replaces the saved value.
            if (Validator.ValidateZip(ZipCode))
            {
                PropertyManager.InternetSearchZipCode.Value = ZipCode;
            }
            else if (!isAllowed && String.IsNullOrWhiteSpace(ZipCode))
            {
                //if user just wants to say no when the zip is blank then set it as such
                PropertyManager.InternetSearchZipCode.Value = ZipCode.Trim();
            }

            // Send is called after setting, presumably to push the new consent value onward; the
            // panel reads it right after the dialog closes to decide whether to search.
            PropertyManager.IsInternetSearchAllowed.Value = isAllowed;
            PropertyManager.IsInternetSearchAllowed.Send();
            PropertyManager.ShowInternetSearchNag.Value = !DoNotShowAgain;

            // The dialog window closes only through this event, raised after every setting is
            // saved.
            if (CloseRequested != null)
            {
                CloseRequested();
            }
        }


        #region PropertyValidation Overrides
        protected override bool IsPropertyValid(string propertyName)
        {
            switch (propertyName)
            {
                case ZIP_CODE:
                    return Validator.ValidateZip(ZipCode);

                default:
                    return true;
            }
        }

        protected override string GetErrorMessage(string propertyName)
        {
            switch (propertyName)
            {
                case ZIP_CODE:
                    return Localize.GetString(LocalizationNames.InvalidZip);
            }

            return string.Empty;
        }

        #endregion
    }
}
