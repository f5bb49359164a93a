/*
 * Shows the address dialog in its unsubmitted layout when the emergency address status comes back
 * NotSubmitted, in Developer and Advanced interface modes only. Later status events refresh an
 * open dialog instead of opening another one. They are dropped entirely while the settings window
 * shows its location panel. Switching to Interactive mode or logging out closes the dialog
 * quietly. VerifyChangedAddressPresenter calls LayoutForVerification to switch this open dialog to
 * the verification layout instead of opening its own.
 */
using gardaLia.Enums;
using System.Windows;
using gardaLia.Engine;
using gardaLia.ViewModels.Settings;

namespace gardaLia.Presenters.Dialogs
{
   public class SubmitAddressPresenter : DialogPresenter
   {
      #region Singleton
      /* Singleton pub. properties */

      public static SubmitAddressPresenter Instance => _instance;

      /* Singleton private elements */
      private static readonly SubmitAddressPresenter _instance = new SubmitAddressPresenter();

      private SubmitAddressPresenter() { }

      #endregion Singleton

      protected override System.Windows.Window CreateView()
      {
         ValidateAddressDialog window = new ValidateAddressDialog();
         window.LayoutForUnsubmitted();
         return window;
      }

      protected override void RegisterEvents()
      {
         CoreService.EmergencyAddressProvisionStatusReceived += EmergencyAddressProvisionStatusReceived;
         PropertyManager.UserInterfaceMode.PropertyChanged += OnUserInterfaceModeChanged;
         CoreService.UserLoggedOut += OnUserLoggedOut;
      }

      protected override void UnregisterEvents()
      {
         CoreService.EmergencyAddressProvisionStatusReceived -= EmergencyAddressProvisionStatusReceived;
         PropertyManager.UserInterfaceMode.PropertyChanged -= OnUserInterfaceModeChanged;
         CoreService.UserLoggedOut -= OnUserLoggedOut;
      }

      private void EmergencyAddressProvisionStatusReceived( EmergencyAddressProvisionStatus emergencyAddressProvisionStatus )
      {
         // settings is open and address has changed - don't want to show the 'verification needed' dialog
         if ( NavigationPresenter._settingsWindow != null &&
            NavigationPresenter._settingsWindow._settingsPanel.Child == NavigationPresenter._settingsWindow._locationSettingsPanel )
            return;

         // An open dialog is refreshed for any status, not only NotSubmitted.
         if ( IsCurrentlyDisplayed )
         {
            UpdateThisDialog();
            return;
         }

         if ( emergencyAddressProvisionStatus == EmergencyAddressProvisionStatus.NotSubmitted )
         {
            ProcessItem();
         }
      }

      void OnUserInterfaceModeChanged( object sender, System.ComponentModel.PropertyChangedEventArgs e )
      {
         // Only a switch to Interactive closes the dialog; other mode changes leave it as it is.
         if ( PropertyManager.UserInterfaceMode.Value == InterfaceMode.Interactive )
            CloseQuietly();
      }

      void OnUserLoggedOut( UserLoggedOutReason loggedOutReason )
      {
         CloseQuietly();
      }

      void UpdateThisDialog()
      {
         // Populate must run on the UI thread, so calls from other threads are re-posted there and
         // return at once.
         if ( NavigationPresenter.IsInvokeRequired )
         {
            NavigationPresenter.BeginInvoke( UpdateThisDialog );
            return;
         }
         var dlg = (ValidateAddressDialog)View;
         dlg?.ViewModel?.Populate();
      }

      protected override bool ShouldIgnoreEvent()
      {
         // Returns true, ignoring the event, for each mode except Developer and Advanced; in those
         // two it ignores only while the update dialog is shown or no user is logged in.
         var mode = EnabledUserSettingsVM.Instance.UserInterfaceMode;
         switch ( mode )
         {
            case InterfaceMode.Developer:
            case InterfaceMode.Advanced:
               return ( UpdatePresenter.Instance.IsCurrentlyDisplayed )
                  || !CoreService.LoggedIn;
         }

         return true;
      }

      protected override bool ShouldDisplayDialog()
      {
         // Stays off while agreements are unprocessed, the main window is not shown, any incoming,
         // answered or active call exists, SignMail is recording, or another dialog or phone
         // notification is on screen.
         return !AgreementDialogPresenter.Instance.HasUnprocessedAgreements
            && MainWindowPresenter.Shown
            && ( CallServicesModel.IncomingCall == null )
            && ( CallServicesModel.AnsweredCall == null )
            && ( CallServicesModel.ActiveCall == null )
            && ( !CallServicesModel.RecordingSignMail )
            && ( !AnyCurrentlyDisplaying() )
            && ( !NavigationPresenter.IsMyPhoneNotificationWindowShowing );
      }

      protected override void AffectOtherWindows()
      {
         // The windows closed here are not reopened afterward: RestoreOtherWindows only unhides
         // the main window.
         NavigationPresenter.CloseWait();
         MainWindowPresenter.HideMainWindow();
         NavigationPresenter.CloseSettingsWindow();
         NavigationPresenter.CloseSignMailGreetingRecordWindow();
         NavigationPresenter.CloseProfilePhotoWindow();
         NavigationPresenter.CloseChangePasswordWindow();
         NavigationPresenter.CloseAllVideoPlayerWindows();
      }

      protected override void RestoreOtherWindows()
      {
         MainWindowPresenter.UnhideMainWindow();
      }

      /// <summary>
      /// Re-posts itself to the UI thread; the null-conditional turns it into a no-op when no view
      /// exists.
      /// </summary>
      protected override void CloseQuietly()
      {
         if ( NavigationPresenter.IsInvokeRequired )
         {
            NavigationPresenter.BeginInvoke( CloseQuietly );
            return;
         }

         ((ValidateAddressDialog)View)?.CloseQuietly();
      }

      protected override void Signout()
      {
         // On sign-out, only a displayed dialog is closed, and quietly.
         if ( IsCurrentlyDisplayed )
            ((ValidateAddressDialog)View).CloseQuietly();
      }

      internal void LayoutForVerification()
      {
         // Switches the open dialog to the verification layout on the UI thread;
         // VerifyChangedAddressPresenter calls this when a changed address arrives while this
         // dialog is on screen.
         var fIE = (ValidateAddressDialog)View;

         NavigationPresenter.BeginInvoke( fIE.LayoutForVerification );
      }
   }
}
