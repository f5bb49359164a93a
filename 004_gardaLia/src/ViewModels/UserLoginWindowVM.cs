/*
 * Gives the login window the service-outage text and the HasSuccessfulLogin value, reading both
 * from engine state on every get. Its one subscription, to ConferenceManager's outage-text event,
 * is removed in Dispose.
 */
using Common.ViewModels;
using gardaLia.Engine;
using gardaLia.Views;

namespace gardaLia.ViewModels
{
    public class UserLoginWindowVM : ViewModelBase
    {
        public UserLoginWindowVM()
        {
            ConferenceManager.ServiceOutageMessageTextChanged += OnServiceOutageMessageTextChanged;            
        }

        private void OnServiceOutageMessageTextChanged(string text)
        {
           
            // The event's text is ignored. Raising the change makes bindings re-read
            // ServiceOutageMessageText from ConferenceManager.
            OnPropertyChanged("ServiceOutageMessageText");

        }

        public bool HasSuccessfulLogin
        {
            get { return gardaLia.Engine.PropertyManager.HasSuccessfulLogin.Value; }
        }

        public string ServiceOutageMessageText
        {
            get { return ConferenceManager.ServiceOutageMessageText; }
        }

        public override void Dispose()
        {
            base.Dispose();
            ConferenceManager.ServiceOutageMessageTextChanged -= OnServiceOutageMessageTextChanged;
        }
    }
}
