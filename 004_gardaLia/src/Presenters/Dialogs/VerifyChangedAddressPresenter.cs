/*
 * Shows the address dialog in its verification layout when the emergency address status comes back
 * ChangedAddressNotValidated. This happens only in Developer mode and not while the update dialog
 * is shown. If the submit-address dialog is already open, that dialog switches to the verification
 * layout instead. Later status events refresh an open dialog on the UI thread, and all events are
 * skipped while the settings window shows its location panel. Showing it only pauses the video
 * player.
 */
using gardaLia.Enums;
using gardaLia.Engine;
using gardaLia.ViewModels.Settings;

namespace gardaLia.Presenters.Dialogs
{
   public class VerifyChangedAddressPresenter : DialogPresenter
   {
      #region Singleton
      /* Singleton pub. properties */

      public static VerifyChangedAddressPresenter Instance => _instance;

      /* Singleton private elements */
      private static readonly VerifyChangedAddressPresenter _instance = new VerifyChangedAddressPresenter();

      private VerifyChangedAddressPresenter() {}

      #endregion Singleton

      protected override System.Windows.Window CreateView()
      {
         ValidateAddressDialog dlg = new ValidateAddressDialog();
         dlg.LayoutForVerification();
         return dlg;
      }

      protected override void RegisterEvents()
      {
         CoreService.EmergencyAddressProvisionStatusReceived += EmergencyAddressProvisionStatusReceived;
      }

      protected override void UnregisterEvents()
      {
         CoreService.EmergencyAddressProvisionStatusReceived -= EmergencyAddressProvisionStatusReceived;
      }

      void EmergencyAddressProvisionStatusReceived( EmergencyAddressProvisionStatus emergencyAddressProvisionStatus )
      {
         // settings is open and address has changed - don't want to show the 'verification needed' dialog
         if ( NavigationPresenter._settingsWindow != null &&
            NavigationPresenter._settingsWindow._settingsPanel.Child == NavigationPresenter._settingsWindow._locationSettingsPanel )
            return;

         // Any status refreshes an open dialog; the ChangedAddressNotValidated check below applies
         // only to opening one.
         if ( IsCurrentlyDisplayed )
         {
            UpdateThisDialog();
            return;
         }

         // if current address didn't change (or one wasn't submitted), let the presenter ignore the event
         if ( emergencyAddressProvisionStatus == EmergencyAddressProvisionStatus.ChangedAddressNotValidated )
         {
            // if the 'SubmitAddress' dialog is showing, update that dialog instead of letting this dialog showup
            if ( SubmitAddressPresenter.Instance.IsCurrentlyDisplayed )
            {
               // Reusing the open submit dialog keeps two address dialogs from being on screen at
               // once.
               SubmitAddressPresenter.Instance.LayoutForVerification();
               return;
            }
            // else process the event to display this dialog
            ProcessItem();
         }
      }

      void UpdateThisDialog()
      {
         // Populate runs on the UI thread; callers on other threads re-post and return.
         if ( NavigationPresenter.IsInvokeRequired )
         {
            NavigationPresenter.BeginInvoke( UpdateThisDialog );
            return;
         }

         var dlg = (ValidateAddressDialog)View;
         dlg.ViewModel.Populate();
      }

      protected override bool ShouldIgnoreEvent()
      {
         // True, ignoring the event, in every mode except Developer, and in Developer as well
         // while the update dialog is shown.
         return ( EnabledUserSettingsVM.Instance.UserInterfaceMode != InterfaceMode.Developer )
            || ( UpdatePresenter.Instance.IsCurrentlyDisplayed );
      }

      protected override bool ShouldDisplayDialog()
      {
         // Same conditions as the submit-address dialog: main window shown, no unprocessed
         // agreements, no call in any state, no SignMail recording and no other dialog or phone
         // notification on screen.
         return MainWindowPresenter.Shown
            && !AgreementDialogPresenter.Instance.HasUnprocessedAgreements
            && ( CallServicesModel.IncomingCall == null )
            && ( CallServicesModel.AnsweredCall == null )
            && ( CallServicesModel.ActiveCall == null )
            && ( !CallServicesModel.RecordingSignMail )
            && ( !AnyCurrentlyDisplaying() )
            && ( !NavigationPresenter.IsMyPhoneNotificationWindowShowing );
      }

      protected override void AffectOtherWindows()
      {
         // Unlike the submit dialog, this one leaves the main window and the other windows in
         // place and only pauses video playback.
         NavigationPresenter.PauseVideoPlayer();
      }

      protected override void Signout()
      {
         // Sign-out closes a displayed dialog with a normal Close rather than CloseQuietly.
         if ( IsCurrentlyDisplayed )
            ((ValidateAddressDialog)View).Close();
      }

      protected override void CloseQuietly()
      {
         if ( NavigationPresenter.IsInvokeRequired )
         {
            NavigationPresenter.BeginInvoke( CloseQuietly );
            return;
         }

         ((ValidateAddressDialog)View).CloseQuietly();
         // After the quiet close, the presenter state is set to Idle directly.
         State = PresenterStates.Idle;
      }
   }
}
