/*
 * Holds a phone number in two linked forms: one typed with separators and one with digits only.
 * Setting either property recomputes the other through TextUtilities. The equality checks in both
 * setters end the round trip once a value repeats. ValidatableVM is given only
 * FormattedPhoneNumber to validate, and IsPropertyValid and GetErrorMessage route that name to
 * IsValid and ErrorMessage. UnformattedPhoneNumberChanged tells listeners about every change to
 * the digits, whichever property was edited.
 */
using Common;
using Common.ViewModels;
using gardaLia.Engine;
using gardaLia.ViewModels.Interfaces;
using gardaLia.Views.Localization;
using System;
using System.Collections.Generic;
using System.Windows.Input;
namespace gardaLia.ViewModels
{
    public class PhoneNumberVM : ValidatableVM, IUnformattedPhoneNumber
    {
        /// <summary>
        /// The same string is the validated property name and the PropertyChanged name. Validation
        /// errors therefore attach to the formatted field the user edits.
        /// </summary>
        private const string FORMATTED_PHONE_NUMBER = "FormattedPhoneNumber";
        private string _errorMessage;
        private bool _isRequired;
        private string _formattedPhoneNumber = string.Empty;
        private string _unformattedPhoneNumber = string.Empty;
        //
        // constructors ====================================================================================================================
        //
        public PhoneNumberVM()
            : base(ValidatedPropertyNames)
        {
            // The message is set once here and shown for any invalid number, whatever the cause.
            ErrorMessage = Localize.GetString(LocalizationNames.MainPhoneBookPhoneNumErrMsg);
            this.ClearCommand = new RelayCommand(Clear);
        }

        //
        // command handlers ==============================================================================================================
        //
        public ICommand ClearCommand
        {
            get;
            private set;
        }

        //
        // public properties ==============================================================================================================
        //
        public string FormattedPhoneNumber
        {
            get { return _formattedPhoneNumber; }
            set
            {
                if (_formattedPhoneNumber != value)
                {
                    _formattedPhoneNumber = value;
                    // Re-entry: this may set FormattedPhoneNumber again with dashes inserted. The
                    // inner call's PropertyChanged then fires before the outer one.
                    UnformattedPhoneNumber = TextUtilities.RemoveNonNumeric(FormattedPhoneNumber);
                    OnPropertyChanged(FORMATTED_PHONE_NUMBER);
                }
            }
        }
        //
        // data bound properties ==============================================================================================================
        //
        public string UnformattedPhoneNumber
        {
            get { return _unformattedPhoneNumber; }
            set
            {
                if (_unformattedPhoneNumber != value)
                {
                    _unformattedPhoneNumber = value;
  
                    // Runs before the event and PropertyChanged below, so handlers already see the
                    // matching formatted text.
                    FormattedPhoneNumber = TextUtilities.InsertDashes(UnformattedPhoneNumber);
                    
                    if (UnformattedPhoneNumberChanged != null)
                    {
                        UnformattedPhoneNumberChanged();
                    }

                    OnPropertyChanged("UnformattedPhoneNumber");
                }
            }
        }
        public event Action UnformattedPhoneNumberChanged;

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                if (_errorMessage != value)
                {
                    _errorMessage = value;
                    OnPropertyChanged("ErrorMessage");
                }
            }
        }

        public bool IsRequired
        {
            get { return _isRequired; }
            set
            {
                if (_isRequired != value)
                {
                    _isRequired = value;
                    OnPropertyChanged("IsRequired");
                }
            }
        }

        //
        // public methods ================================================================================================================
        //
        public override string ToString()
        {
            return FormattedPhoneNumber;
        }

        //
        // internal and private methods ========================================================================================================
        //
        internal virtual bool IsValid()
        {
            // A required field fails when empty or whitespace only. The test below uses
            // IsNullOrEmpty, so a non-required, whitespace-only value still goes through the
            // ConferenceManager checks.
            if (IsRequired && string.IsNullOrWhiteSpace(this.UnformattedPhoneNumber))
            {
                return false;
            }

            // An empty optional number is valid. Otherwise it passes if ConferenceManager accepts
            // it either as a phone number or as a dial string.
            return (string.IsNullOrEmpty(this.UnformattedPhoneNumber) || ConferenceManager.IsPhoneNumberValid(this.UnformattedPhoneNumber) || ConferenceManager.IsDialStringValid(this.UnformattedPhoneNumber));
        }

        internal bool HasValue()
        {
            return !string.IsNullOrWhiteSpace(UnformattedPhoneNumber);
        }

        protected override bool IsPropertyValid(string propertyValue)
        {
            // The parameter holds a property name. Every property other than FormattedPhoneNumber
            // counts as valid.
            return (propertyValue == FORMATTED_PHONE_NUMBER) ? IsValid() : true;
        }

        protected override string GetErrorMessage(string propertyName)
        {
            return (propertyName == FORMATTED_PHONE_NUMBER) ? ErrorMessage : null;
        }

        /// <summary>
        /// Clearing the formatted text cascades: the digits become empty too and
        /// UnformattedPhoneNumberChanged fires.
        /// </summary>
        internal void Clear(Object obj)
        {
            FormattedPhoneNumber = string.Empty;
        }

        //
        // static properties and methods ======================================================================================================
        //
        static readonly IEnumerable<string> ValidatedPropertyNames = new string[] { FORMATTED_PHONE_NUMBER };
    }
}
