/*
 * Base class for view models that validate a fixed list of properties through IDataErrorInfo and
 * save through a command. Subclasses decide whether a property is valid and what its message is.
 * The base tracks which properties are dirty, so bound fields show errors only after they change
 * or a save is attempted. SaveCommand marks every property dirty, runs Prevalidate and the
 * per-property checks, then either calls OnValidationSucceeded or shows a dialog listing the
 * distinct errors. With UseSaveTimer set, the command stays disabled for about a second after each
 * save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Common;
using Common.ViewModels;
using gardaLia.Logic;
using gardaLia.Views;
using gardaLia.Views.Localization;

namespace gardaLia.ViewModels
{
    public abstract class ValidatableVM : ViewModelBase, System.ComponentModel.IDataErrorInfo
    {
        #region Members

        /// <summary>
        /// The names used by ValidationSummary, ValidateAll and SetIsDirty, set once by the
        /// constructor.
        /// </summary>
        private IEnumerable<string> PropertyNames;
        /// <summary>
        /// Per-property flag read by the indexer. Entries for PropertyNames start false, and any
        /// property that raises PropertyChanged gets an entry set to true.
        /// </summary>
        private Dictionary<string, bool> IsDirty = new Dictionary<string, bool>();
        /// <summary>
        /// Matches one capital letter followed by any run of non-capital characters.
        /// </summary>
        static Regex properCaseRegex = new Regex(@"[A-Z]([^A-Z])*");
        private string[] _errorLines;
        /// <summary>
        /// While true, CanSave returns false and Save returns at once, which blocks repeated saves.
        /// </summary>
        private bool isSaving;
        internal bool UseSaveTimer;
        #endregion
        #region Constructor
        public ValidatableVM(IEnumerable<string> propertyNames)
        {
            PropertyNames = propertyNames;
            SetIsDirty(false);
            SaveCommand = new RelayCommand(Save, CanSave);
        }
        #endregion
        #region Properties
        public ICommand SaveCommand { get; private set; }

        public string Error
        {
            get { return ValidationSummary(); }
        }

        public string[] ErrorLines
        {
            get { return _errorLines; }
            set
            {
                if (_errorLines != value)
                {
                    _errorLines = value;
                    OnPropertyChanged();
                }
            }
        }
        #endregion
        #region Abstract methods
        protected abstract bool IsPropertyValid(string propertyName);
        protected abstract string GetErrorMessage(string propertyName);
        #endregion
        #region Methods
        protected string ValidationSummary()
        {
            // Also refreshes ErrorLines as a side effect, so reading Error updates that bound
            // property. Properties are checked in PropertyNames order, and Distinct drops repeated
            // messages when several properties report the same text.
            ErrorLines = (from x in PropertyNames where !IsPropertyValid(x) select GetErrorMessage(x)).Distinct().ToArray();
            StringBuilder val = new StringBuilder();
            foreach(string er in ErrorLines)
            {
                val.AppendLine(er);
            }
            return (val.ToString()).Trim();
        }
        protected virtual string GetErrorCaption()
        {
            return Localize.GetString(LocalizationNames.PleaseCorrect);
        }
        protected bool ValidateRequired(string value)
        {
            return !string.IsNullOrWhiteSpace(value);
        }
        public string this[string propertyName]
        {
            get
            {
                // Returns an error only for a property that is both invalid and dirty, so
                // untouched fields show nothing; null tells the binding the value is valid. The
                // dirty lookup runs only for an invalid property, and that name must already have
                // an IsDirty entry or the dictionary throws KeyNotFoundException.
                return (!IsPropertyValid(propertyName) && IsDirty[propertyName]) ? GetErrorMessage(propertyName) : null;
            }
        }
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // The property is marked dirty before notifying, so the binding's re-query of the
            // indexer already sees the flag set.
            IsDirty[propertyName] = true;
            base.OnPropertyChanged(propertyName);
        }
        protected virtual void OnValidationSucceeded() { }

        private void SetIsDirty(bool isDirty)
        {
            foreach (string propertyName in PropertyNames)
            {
                IsDirty[propertyName] = isDirty;
            }
        }
        private void Save(object param = null)
        {
            if (isSaving)
                return;

            // isSaving only latches when UseSaveTimer is set; otherwise saves can repeat
            // immediately.
            isSaving = UseSaveTimer;
            // Marks all properties dirty so that, once ValidateAll raises PropertyChanged for the
            // invalid ones, their errors appear on the form.
            SetIsDirty(true);
            if (ValidateAll())
            {
                OnValidationSucceeded();
                // After a successful save the fields go back to clean, which hides errors until
                // they are edited again.
                SetIsDirty(false);
            }
            else
            {
                ShowErrorDialog();
            }
            if (isSaving)
            {
                      // Waits one second off the UI thread, then clears the flag on the
                      // dispatcher. It also asks WPF to re-query CanExecute, which re-enables the
                      // save command.
                      Task.Factory.StartNew(() =>
                {
                    Thread.Sleep(1000);
                    App.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        isSaving = false;
                        CommandManager.InvalidateRequerySuggested();
                    }));
                });
            }
        }
        private bool CanSave(object obj)
        {
            return !isSaving;
        }
        protected virtual bool Prevalidate()
        {
            return true;
        }
        public async void ShowErrorDialog()
        {
            await MessageBoxEx.Show(ValidationSummary(), GetErrorCaption());
        }
        internal bool ValidateAll()
        {
            // A failing Prevalidate skips the per-property checks entirely, so no property is
            // flagged. Otherwise every invalid property is notified, not just the first, so all
            // errors show at once.
            bool val = Prevalidate();
            if (val == true)
            {
                foreach (string p in PropertyNames)
                {
                    if (IsPropertyValid(p) == false)
                    {
                        OnPropertyChanged(p);
                        val = false;
                    }
                }
            }
            return val;
        }
        /// <summary>
        /// Places a space between each segment of a camel-cased word
        /// </summary>
        public static string InsertSpaces(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return value;

            StringBuilder sb = new StringBuilder();

            foreach (Match match in properCaseRegex.Matches(value))
            {
                sb.Append(match.Value);
                // Adding a trailing space to all matches because the current Regex expression
                // matches the non capitalized characters, not the capitalized ones.
                sb.Append(" ");
            }

            // Trim the result to remove the trailing space
            return sb.ToString().Trim(' ');

        }
        #endregion
    }
}
