using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using gardaLia.Engine;
using gardaLia.ViewModels;
using gardaLia.Views.Localization;

namespace gardaLia
{
    /// <summary>
    /// Sign-in with number and PIN; the saved users fill the list (with their PIN when remembered).
    /// Once Core authorizes the user, this window opens the main window and closes.
    /// </summary>
    public partial class UserLogin : Window
    {
        private readonly UserLoginWindowVM viewModel = new UserLoginWindowVM();
        private string signingInUser;

        public UserLogin()
        {
            InitializeComponent();
            DataContext = viewModel;
            LoadUsers();
            UserAuthorization.Authorized += OnAuthorized;
            CoreService.LoginFailed += OnLoginFailed;
            CoreService.UserLoggedOut += OnUserLoggedOut;
            Loaded += OnLoaded;
        }

        /// <summary>Fills the list of saved users and selects the last one.</summary>
        public void LoadUsers()
        {
            _comboBoxUser.ItemsSource = LoginHelpers.GetUsers().Select(u => u.Username).ToList();
            _checkBoxRememberMe.IsChecked = LoginHelpers.RememberMe;
            string last = LoginHelpers.LastUser;
            if (!string.IsNullOrEmpty(last))
            {
                _comboBoxUser.Text = last;
                FillPin(last);
            }
        }

        /// <summary>Keeps the user signing in as the last user; the PIN only when Remember me is on.</summary>
        public void WriteUserInfo()
        {
            string number = signingInUser ?? Number;
            if (string.IsNullOrEmpty(number))
                return;
            bool remember = _checkBoxRememberMe.IsChecked == true;
            LoginHelpers.RememberMe = remember;
            LoginHelpers.LastUser = number;
            if (remember)
                LoginHelpers.AddOrUpdateUser(new User(number, _passwordBoxPin.Password));
            else if (LoginHelpers.GetUserNumber(number) > 0)
                LoginHelpers.InvalidatePassword(number);
            LoginHelpers.Save();
        }

        /// <summary>Back to entering number and PIN.</summary>
        public void SetState_NotLoggedIn()
        {
            signingInUser = null;
            _comboBoxUser.IsEnabled = _passwordBoxPin.IsEnabled = _checkBoxRememberMe.IsEnabled = _buttonSignIn.IsEnabled = true;
        }

        private void SetState_LoggingIn()
        {
            _comboBoxUser.IsEnabled = _passwordBoxPin.IsEnabled = _checkBoxRememberMe.IsEnabled = _buttonSignIn.IsEnabled = false;
        }

        private string Number => TextUtilities.CleanDialString(_comboBoxUser.Text);

        private void FillPin(string user)
        {
            string pin = LoginHelpers.GetUsers().Where(u => u.Username == user).Select(u => u.Password).FirstOrDefault();
            _passwordBoxPin.Password = string.IsNullOrEmpty(pin) || pin == LoginHelpers.INVALID ? string.Empty : pin;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            _comboBoxUser.Focus();
            // After a restart with automatic sign-in, the kept number and PIN sign in once.
            string user = LoginHelpers.RestartUserID, pin = LoginHelpers.RestartPassword;
            if (!string.IsNullOrEmpty(user) && !string.IsNullOrEmpty(pin))
            {
                LoginHelpers.RestartUserID = string.Empty;
                LoginHelpers.RestartPassword = string.Empty;
                _comboBoxUser.Text = user;
                _passwordBoxPin.Password = pin;
                SignIn();
            }
        }

        private void _comboBoxUser_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_comboBoxUser.SelectedItem is string user)
                FillPin(user);
        }

        private void _buttonSignIn_Click(object sender, RoutedEventArgs e)
        {
            SignIn();
        }

        private async void SignIn()
        {
            string number = Number, pin = _passwordBoxPin.Password;
            string error = null;
            if (string.IsNullOrEmpty(number) || !Validator.ValidatePhone(number))
                error = Localize.GetString(LocalizationNames.LoginErrorPhoneNumber);
            else if (string.IsNullOrEmpty(pin))
                error = Localize.GetString(LocalizationNames.LoginErrorMissingPassword);
            if (error != null)
            {
                await MessageBoxEx.ShowError(error, Localize.GetString(LocalizationNames.LoginFailed));
                return;
            }

            signingInUser = number;
            SetState_LoggingIn();
            CoreServicesModel.SignIn(number, pin);
            // Shown modally until sign-in ends; the result handlers close it.
            NavigationPresenter.ShowWait(Localize.GetString(LocalizationNames.StatusSigningIn), false);
        }

        private void OnAuthorized()
        {
            Dispatcher.BeginInvoke(new Action(async () =>
            {
                string user = signingInUser ?? LoginHelpers.LastUser;
                await MainWindowPresenter.Show(user);
                // Held back by a dialog that must come first: made now, shown when that dialog ends.
                if (MainWindowPresenter.MainWindow == null && CoreService.LoggedIn)
                    MainWindowPresenter.InitializeMainWindow(user);
                NavigationPresenter.CloseWait();
                Close();
            }), DispatcherPriority.Background);
        }

        private void OnLoginFailed(LoginFailureReason reason)
        {
            Dispatcher.BeginInvoke(new Action(async () =>
            {
                LoginHelpers.FailedUserLogin = signingInUser ?? Number;
                NavigationPresenter.CloseWait();
                SetState_NotLoggedIn();
                string message = Localize.GetString(reason == LoginFailureReason.InvalidCredentials
                    ? LocalizationNames.LoginErrorAuthentication : LocalizationNames.LoginErrorFailed);
                await MessageBoxEx.ShowError(message, Localize.GetString(LocalizationNames.LoginFailed));
            }));
        }

        /// <summary>
        /// A sign-out that ends the sign-in (an agreement rejected, a required window closed) gives the
        /// controls back; a refused sign-in is left to OnLoginFailed.
        /// </summary>
        private void OnUserLoggedOut(UserLoggedOutReason reason)
        {
            if (reason == UserLoggedOutReason.InvalidCredentials)
                return;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                NavigationPresenter.CloseWait();
                SetState_NotLoggedIn();
            }));
        }

        protected override void OnClosed(EventArgs e)
        {
            UserAuthorization.Authorized -= OnAuthorized;
            CoreService.LoginFailed -= OnLoginFailed;
            CoreService.UserLoggedOut -= OnUserLoggedOut;
            viewModel.Dispose();
            base.OnClosed(e);
            // Closed by the user before signing in: nothing is left to show, so the program ends.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (MainWindowPresenter.MainWindow == null && NavigationPresenter._userLogin == null
                    && !App.Current.Windows.OfType<Window>().Any(w => w.IsVisible))
                    App.Current.Shutdown();
            }), DispatcherPriority.ApplicationIdle);
        }
    }
}
