/*
 * Two dialogs shown after sign-in that hide the main window until Core's demands are met.
 * AgreementDialogPresenter keeps the agreements that still need acceptance and shows the first
 * unprocessed one. After each close it either queues itself again for the next agreement or
 * unhides the main window. UserRegistrationPresenter shows when the latest account info asks for
 * registration data, and it waits behind any unprocessed agreement. Both queue through
 * DialogPresenter.ProcessItem, and DisplayNext shows them only while no call is active.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using gardaLia.Engine;
using gardaLia.Logic.CoreRequests;
using gardaLia.ViewModels;
using gardaLia.Views.Localization;

namespace gardaLia.Presenters.Dialogs
{
    /// <summary>
    /// Shows, one by one, the agreements Core says the user has still to accept after sign-in.
    /// Accepting shows the next; rejecting or closing signs out.
    /// </summary>
    public class AgreementDialogPresenter : DialogPresenter
    {
        /// <summary>
        /// The one instance, which is listed in DialogPresenter.All so that its events are
        /// registered by StartUpAll.
        /// </summary>
        public static AgreementDialogPresenter Instance { get; } = new AgreementDialogPresenter();

        /// <summary>
        /// Every read and write of this list takes a lock on the list itself.
        /// </summary>
        private readonly List<AgreementInfo> agreements = new List<AgreementInfo>();
        /// <summary>
        /// The view model of the window on screen, or null when no window is shown.
        /// </summary>
        private AgreementVM viewModel;

        private AgreementDialogPresenter() { }

        public bool HasUnprocessedAgreements
        {
            // UserRegistrationPresenter reads this so it stays back until no agreement is open.
            get { lock (agreements) return agreements.Any(IsUnprocessed); }
        }

        /// <summary>
        /// Any status other than Accepted or Rejected counts as open, NeedsAcceptance included.
        /// </summary>
        private static bool IsUnprocessed(AgreementInfo a) => a.Status != AgreementStatus.Accepted && a.Status != AgreementStatus.Rejected;

        /// <summary>
        /// Lower values are taken first from the queue, so this dialog goes ahead of
        /// UserRegistrationPresenter (2) and the default (10).
        /// </summary>
        public override uint Priority => 1;

        protected override Window CreateView()
        {
            // ProcessItem queues this presenter only while an open agreement exists, so the First
            // call expects at least one.
            AgreementInfo agreement;
            lock (agreements)
                agreement = agreements.First(IsUnprocessed);

            var window = new AgreementWindow();
            // A blank or whitespace AgreementType falls back to the localized default title.
            string title = string.IsNullOrWhiteSpace(agreement.AgreementType) ? Localize.GetString(LocalizationNames.AgreementWindowDefaultTitle) : agreement.AgreementType;
            viewModel = new AgreementVM { AgreementTitle = title, AgreementText = agreement.AgreementContent };
            // The handlers capture this agreement, so the answer goes to the agreement shown even
            // if a later AgreementsReceived replaces the list.
            viewModel.Accepted += () => AgreementsLogic.Accept(agreement);
            viewModel.Rejected += () => AgreementsLogic.Reject(agreement);
            viewModel.Dismissed += SignOut;
            window.DataContext = viewModel;
            return window;
        }

        protected override void RegisterEvents()
        {
            AgreementsLogic.AgreementsReceived += OnAgreementsReceived;
            AgreementsLogic.AgreementAccepted += OnAgreementAccepted;
            AgreementsLogic.AgreementRejected += OnAgreementRejected;
            AgreementsLogic.FailedToSave += OnFailedToSave;
        }

        protected override void UnregisterEvents()
        {
            AgreementsLogic.AgreementsReceived -= OnAgreementsReceived;
            AgreementsLogic.AgreementAccepted -= OnAgreementAccepted;
            AgreementsLogic.AgreementRejected -= OnAgreementRejected;
            AgreementsLogic.FailedToSave -= OnFailedToSave;
        }

        /// <summary>
        /// A request is dropped when nothing is open or the user is signed out.
        /// </summary>
        protected override bool ShouldIgnoreEvent() => !HasUnprocessedAgreements || !CoreService.LoggedIn;

        /// <summary>
        /// The dialog stays queued during a call or while SignMail is recording. The retry timer or
        /// the next close tries it again.
        /// </summary>
        protected override bool ShouldDisplayDialog() =>
            CallServicesModel.CallCount == 0 && !CallServicesModel.RecordingSignMail && !AnyCurrentlyDisplaying();

        protected override void AffectOtherWindows()
        {
            // The settings window is closed as well, so nothing else can be reached while the
            // agreement is shown.
            MainWindowPresenter.HideMainWindow();
            NavigationPresenter.CloseSettingsWindow();
        }

        protected override void RestoreOtherWindows()
        {
            // The base has already set State to Idle, so ProcessItem can queue the next agreement.
            // In that case the main window stays hidden.
            if (HasUnprocessedAgreements)
                ProcessItem();
            else
                MainWindowPresenter.UnhideMainWindow();
        }

        protected override void Signout()
        {
            // SignoutAll calls this before it empties the queue, so no agreement carries over to
            // the next sign-in.
            lock (agreements)
                agreements.Clear();
        }

        /// <summary>A quiet close (sign-out, incoming call) is no dismissal, so it does not sign out.</summary>
        protected override void CloseQuietly()
        {
            if (viewModel != null)
                viewModel.Dismissed -= SignOut;
            base.CloseQuietly();
        }

        protected override void OnViewClosed(object sender, System.EventArgs e)
        {
            base.OnViewClosed(sender, e);
            viewModel?.Dispose();
            viewModel = null;
        }

        private void OnAgreementsReceived(List<AgreementInfo> list)
        {
            lock (agreements)
            {
                agreements.Clear();
                // Only NeedsAcceptance entries are kept. For example, from three received
                // agreements where one is Accepted, two are kept.
                agreements.AddRange(list.Where(a => a.Status == AgreementStatus.NeedsAcceptance));
            }
            ProcessItem();
        }

        /// <summary>
        /// Closing leads to RestoreOtherWindows, which shows the next open agreement or the main
        /// window.
        /// </summary>
        private void OnAgreementAccepted(AgreementInfo agreement) => OnCloseRequested();

        private void OnAgreementRejected(AgreementInfo agreement) => SignOut();

        /// <summary>Core did not take the answer: the user is told, and the window closes to ask the agreement again.</summary>
        private void OnFailedToSave()
        {
            NavigationPresenter.ShowError(Localize.GetString(LocalizationNames.AgreementDialogPresenterSendFailedMessage),
                Localize.GetString(LocalizationNames.AgreementDialogPresenterSendFailedTitle));
            OnCloseRequested();
        }

        private void SignOut()
        {
            // The sign-out is posted instead of run inside the view model's or engine's event.
            NavigationPresenter.BeginInvoke(new System.Action(() => new SignOutCommand().Execute(null)));
        }
    }

    /// <summary>
    /// The birthday and last four digits of the social security number Core may require after
    /// sign-in; cancelling signs out.
    /// </summary>
    public class UserRegistrationPresenter : DialogPresenter
    {
        /// <summary>
        /// The one instance, listed in DialogPresenter.All.
        /// </summary>
        public static UserRegistrationPresenter Instance { get; } = new UserRegistrationPresenter();

        private UserRegistrationWindowVM viewModel;
        /// <summary>
        /// The most recent account info received. While it is null, ShouldIgnoreEvent falls back to
        /// CoreServicesModel.UserAccountInfo.
        /// </summary>
        private UserAccountInfo lastInfo;

        private UserRegistrationPresenter() { }

        /// <summary>
        /// This runs after AgreementDialogPresenter (1) and before the default (10).
        /// </summary>
        public override uint Priority => 2;

        protected override Window CreateView()
        {
            var window = new UserRegistrationWindow();
            viewModel = new UserRegistrationWindowVM();
            // A submit closes the window directly. OnViewClosed then runs as for any other close.
            viewModel.CloseRequested += window.Close;
            window.DataContext = viewModel;
            return window;
        }

        protected override void RegisterEvents() => CoreService.UserAccountInfoReceived += OnUserAccountInfoReceived;

        protected override void UnregisterEvents() => CoreService.UserAccountInfoReceived -= OnUserAccountInfoReceived;

        /// <summary>
        /// "true" or "1" counts as required. null, "", "False" and "0" do not.
        /// </summary>
        private static bool IsRequired(UserAccountInfo info) =>
            info != null && !string.IsNullOrEmpty(info.UserRegistrationDataRequired)
            && !string.Equals(info.UserRegistrationDataRequired, "false", System.StringComparison.OrdinalIgnoreCase)
            && info.UserRegistrationDataRequired != "0";

        protected override bool ShouldIgnoreEvent() => !CoreService.LoggedIn || !IsRequired(lastInfo ?? CoreServicesModel.UserAccountInfo);

        /// <summary>
        /// This waits until no agreement is open, no call is active and no other dialog is shown.
        /// </summary>
        protected override bool ShouldDisplayDialog() =>
            !AgreementDialogPresenter.Instance.HasUnprocessedAgreements && CallServicesModel.CallCount == 0 && !AnyCurrentlyDisplaying();

        protected override void AffectOtherWindows() => MainWindowPresenter.HideMainWindow();

        protected override void CloseQuietly()
        {
            // This runs on the dispatcher as the base does, but it closes through the view model,
            // not through View.Close.
            if (NavigationPresenter.IsInvokeRequired)
            {
                NavigationPresenter.BeginInvoke(new System.Action(CloseQuietly));
                return;
            }
            viewModel?.CloseQuietly();
        }

        protected override void OnViewClosed(object sender, System.EventArgs e)
        {
            // The view model is taken and the field cleared before base.OnViewClosed. DisplayNext
            // there may create a new view model, and that one must not be signed out or disposed.
            var vm = viewModel;
            viewModel = null;
            base.OnViewClosed(sender, e);
            // Closing without submitting signs out; a submit or a quiet close does not.
            vm?.SignOut();
            vm?.Dispose();
        }

        private void OnUserAccountInfoReceived(UserAccountInfo info)
        {
            // ProcessItem checks IsRequired against this value.
            lastInfo = info;
            ProcessItem();
        }
    }
}
