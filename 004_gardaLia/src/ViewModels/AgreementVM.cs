/*
 * Turns the user's response to an agreement into at most one of three events. Accept and Reject go
 * through Answer, which raises the chosen event and then CloseRequested. OnClosing raises
 * Dismissed only when no answer came first.
 */
using System;
using System.Windows.Input;
using Common;
using Common.ViewModels;

namespace gardaLia.ViewModels
{
    /// <summary>
    /// An agreement to accept or reject (AgreementWindow); closing the window without an answer
    /// counts as dismissed.
    /// </summary>
    public class AgreementVM : ViewModelBase
    {
        private string _agreementTitle;
        private string _agreementText;
        /// <summary>
        /// Set by the first response of any kind; every later command or closing is ignored once it
        /// is true.
        /// </summary>
        private bool answered;

        public AgreementVM()
        {
            AcceptCommand = new RelayCommand(o => Answer(Accepted));
            RejectCommand = new RelayCommand(o => Answer(Rejected));
        }

        public event Action Accepted;
        public event Action Rejected;
        public event Action Dismissed;
        public event Action CloseRequested;

        public ICommand AcceptCommand { get; private set; }
        public ICommand RejectCommand { get; private set; }

        public string AgreementTitle
        {
            get { return _agreementTitle; }
            set { _agreementTitle = value; OnPropertyChanged("AgreementTitle"); }
        }

        public string AgreementText
        {
            get { return _agreementText; }
            set { _agreementText = value; OnPropertyChanged("AgreementText"); }
        }

        /// <summary>The window is closing: without an answer first, this is a dismissal.</summary>
        public void OnClosing()
        {
            if (!answered)
            {
                answered = true;
                Dismissed?.Invoke();
            }
        }

        private void Answer(Action answer)
        {
            if (answered)
                return;
            answered = true;
            answer?.Invoke();
            // Raised after the answer event, so Accepted or Rejected handlers run first; if the
            // close then reaches OnClosing, answered is already set and no Dismissed follows.
            CloseRequested?.Invoke();
        }
    }
}
