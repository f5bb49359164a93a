/*
 * Holds the flags and greeting text for a side-by-side sign mail recording view, and each setter
 * raises a change notification. EnterCommand, when given the TextBox as its parameter, replaces
 * the box's current selection in GreetingText with one space.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

namespace gardaLia.ViewModels.SignMail
{
    public class SignMailRecordSideBySideVM : Common.ViewModels.ViewModelBase
    {
        bool isRecording, isUploading, isPlaying;
        public bool IsRecording
        {
            get { return isRecording; }
            set { isRecording = value; OnPropertyChanged("IsRecording"); }
        }

        public bool IsUploading
        {
            get { return isUploading; }
            set { isUploading = value; OnPropertyChanged("IsUploading"); }
        }

        public bool IsPlaying
        {
            get { return isPlaying; }
            set { isPlaying = value; OnPropertyChanged("IsPlaying"); }
        }
        bool isTextEntryVisible;
        public bool IsTextEntryVisible
        {
            get { return isTextEntryVisible; }
            set { isTextEntryVisible = value; OnPropertyChanged("IsTextEntryVisible"); }
        }

        bool isTextPreviewVisible;
        public bool IsTextPreviewVisible
        {
            get { return isTextPreviewVisible; }
            set { isTextPreviewVisible = value; OnPropertyChanged("IsTextPreviewVisible"); }
        }
        bool isTextOnly;
        public bool IsTextOnly
        {
            get { return isTextOnly; }
            set { isTextOnly = value; OnPropertyChanged("IsTextOnly"); }
        }
        string greetingText;
        public string GreetingText
        {
            get { return greetingText; }
            set { greetingText = value; OnPropertyChanged("GreetingText"); }
        }

        public ICommand EnterCommand { get; set; }

        public SignMailRecordSideBySideVM(string GreetingText = null)
        {
            this.GreetingText = GreetingText;
            EnterCommand = new Common.RelayCommand(Enter);
        }

        void Enter(object param)
        {
            if (param is TextBox)
            {
                TextBox tb = param as TextBox;
                // The caret and selection length come from the text box but are applied to
                // GreetingText, so both must fall within that string or Remove throws
                // ArgumentOutOfRangeException.
                int carIndex = tb.SelectionStart, selectionIndex = tb.SelectionLength;
                // For example, "HelloWorld" with the caret at 5 and no selection becomes "Hello
                // World" with the caret at 6; a null text is treated as empty.
                GreetingText = (GreetingText ?? string.Empty).Remove(carIndex, selectionIndex);
                GreetingText = GreetingText.Insert(carIndex, " ");
                tb.Select(carIndex + " ".Count(), 0);
            }
        }
    }
}
