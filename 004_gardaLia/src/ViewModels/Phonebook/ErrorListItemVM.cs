/*
 * A list row that cannot be selected and carries a message and a severity level, both raising
 * change notifications when they change; its alphabet group is always empty.
 */
using gardaLia.ViewModels.Interfaces;
using gardaLia.ViewModels.Phonebook.Items;

namespace gardaLia.ViewModels.Phonebook
{
    public class ErrorListItemVM : NonselectableItemVM, IAlphabetGroup
    {
        #region Private Members

        private string _errorMessage;
        private ErrorLevel _level;

        #endregion
  
        #region Constructors

        /// <summary>
        /// Defaults to an empty message at Warning level. Since the field starts at Information, a
        /// Warning level raises a Level notification during construction while Information does
        /// not.
        /// </summary>
        public ErrorListItemVM(string errorMessage = "", ErrorLevel level = ErrorLevel.Warning)
        {
            Level = level;
            ErrorMessage = errorMessage;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Error message displayed to the user.
        /// </summary>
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

        /// <summary>
        /// Level of the error.
        /// </summary>
        public ErrorLevel Level
        {
            get { return _level; }
            set
            {
                if (_level != value)
                {
                    _level = value;
                    OnPropertyChanged("Level");
                }
            }
        }

        public string AlphabetGroup
        {
            get { return string.Empty;  }
        }

        #endregion

        #region Enum

        /// <summary>
        /// Information is the first member, so it is the value of _level before the constructor
        /// assigns Level.
        /// </summary>
        public enum ErrorLevel
        {
            Information,
            Warning,
            Error
        }

        #endregion
    }
}
