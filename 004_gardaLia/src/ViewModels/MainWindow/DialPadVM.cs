/*
 * Collects a dial string from keypad presses and shares it through the phone-number, dial-source,
 * display-name and selection interfaces. KeyPadPress appends to DialString, and the DialString
 * setter tells UnformattedPhoneNumberChanged listeners before it raises PropertyChanged.
 * UpdateSelection is raised after each press. ClearCmd empties the string and is enabled by
 * CanClearOrBackspace.
 */
using Common;
using gardaLia.Engine;
using gardaLia.ViewModels.Interfaces;
using System;
using System.Text.RegularExpressions;
using System.Windows.Input;

namespace gardaLia.ViewModels.MainWindow
{
    /// <summary>
    /// ViewModel for the Dial Pad on the Phonebook page
    /// </summary>
    public class DialPadVM : PanelVM, IUnformattedPhoneNumber, IDialSource, IItemDisplayName, ISelectionUpdate
    {
        public DialPadVM() : base(null)
        {
            KeyPadPressCmd = new RelayCommand<int>(KeyPadPress);
            ClearCmd = new RelayCommand(Clear, CanClearOrBackspace);
        }

        private static Regex phoneNumberRegex = new Regex("^[0-9]*$");

        public ICommand KeyPadPressCmd { get; private set; }

        public ICommand ClearCmd { get; private set; }

        public event Action UpdateSelection;

        private string _dialString;
        public string DialString
        {
            get { return _dialString; }
            set
            {
                if (_dialString != value)
                {
                    _dialString = value;
                    // Listeners of the unformatted number get the new value before the binding is
                    // updated, and only when the value actually changes.
                    if (UnformattedPhoneNumberChanged != null)
                        UnformattedPhoneNumberChanged();

                    OnPropertyChanged("DialString");
                }
            }
        }

        public bool _enableButtonsAlways;

        public bool EnableButtonsAlways
        {
            get { return _enableButtonsAlways; }
            set
            {
                if(_enableButtonsAlways != value)
                {
                    _enableButtonsAlways = value;
                    OnPropertyChanged("EnableButtonsAlways");
                }
            }
        }

        private bool CanClearOrBackspace(object param = null)
        {
            // A null DialString counts as empty, so the command stays disabled until a key is
            // pressed unless EnableButtonsAlways is set.
            return EnableButtonsAlways || (DialString != null && DialString.Length > 0);
        }

        private void KeyPadPress(int keyPressed)
        {
            // Key 10 appends a dot, key 11 (Shift) appends nothing, and any other value is
            // appended as its decimal text. For example, pressing 4, 10, 2 on a null string gives
            // "4.2".
            switch (keyPressed)
            {
                case 10:
                    DialString += ".";
                    break;
                case 11://Shift
                    break;
                default:
                    DialString += keyPressed.ToString();
                    break;
            }

            // Raised after every press, including Shift, which leaves the string unchanged.
            UpdateSelection?.Invoke();
        }

        private void Clear(object param = null)
        {
            this.DialString = String.Empty;
        }

        public event Action UnformattedPhoneNumberChanged;

        public string UnformattedPhoneNumber { get { return DialString; } }

        public DialSource DialSource { get { return DialSource.DialPad; } }

        public event Action ItemDisplayNameChanged;

        public string ItemDisplayName { get { return String.Empty; } }
    }
}
