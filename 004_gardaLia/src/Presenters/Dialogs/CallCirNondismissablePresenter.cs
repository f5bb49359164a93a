/*
 * Shows a dialog that cannot be dismissed while a call is marked as required, and takes it down
 * once the requirement is lifted or the user signs out. IsCallRequired is set by the
 * CallCIR_Required event and cleared by the not-required event or by Signout. The dismissable
 * reminder reads it to stand aside. While shown, this dialog blocks incoming calls, hides the main
 * window, closes several other windows and cancels any pending dismissable reminder. Each close
 * path here sets the dialog's okToClose flag before asking it to close.
 */
using gardaLia.Enums;
using gardaLia.Engine;


namespace gardaLia.Presenters.Dialogs
{
   public class CallCirNondismissablePresenter : DialogPresenter
   {
      #region Singleton Stuff

      private static readonly CallCirNondismissablePresenter _instance = new();

      CallCirNondismissablePresenter() { }

      public static CallCirNondismissablePresenter Instance => _instance;

      #endregion Singleton Stuff


      /// <summary>
      /// Read by the dismissable reminder's ShouldIgnoreEvent, so the reminder is suppressed for as
      /// long as this stays true.
      /// </summary>
      internal bool IsCallRequired { get; private set; }


      protected override System.Windows.Window CreateView()
      {
         var window = new CallCIRNonDismissibleDialog();
         return window;
      }

      protected override void RegisterEvents()
      {
         CoreServicesModel.CallCIR_Required += CallCIR_Required;
         CoreServicesModel.CallCIR_NotRequired += CallCIR_NoLongerRequired;
      }

      protected override void UnregisterEvents()
      {
         CoreServicesModel.CallCIR_Required -= CallCIR_Required;
         CoreServicesModel.CallCIR_NotRequired -= CallCIR_NoLongerRequired;
      }

      protected override bool ShouldIgnoreEvent()
      {
         // New requests are ignored only while the dialog is already on screen, so a repeated
         // required event does not start a second one.
         return IsCurrentlyDisplayed;
      }


      protected override bool ShouldDisplayDialog()
      {
          // Unlike the other dialogs, this one may take over from the dismissable reminder:
          // another displayed dialog blocks it unless that dialog is the reminder.
          return ( CallServicesModel.CallCount == 0 )
                && MainWindowPresenter.Shown
                && ( !CallServicesModel.RecordingSignMail )
                && ( !AnyCurrentlyDisplaying() || CallCirDismissablePresenter.Instance.IsCurrentlyDisplayed )
                && ( !NavigationPresenter.IsMyPhoneNotificationWindowShowing );
       }


      protected override void AffectOtherWindows()
      {
         ConferenceManager.AddIncomingCallBlock( this );
         MainWindowPresenter.HideMainWindow();
         NavigationPresenter.CloseUserLoginWindow();
         NavigationPresenter.CloseSettingsWindow();
         NavigationPresenter.CloseSignMailGreetingRecordWindow();
         NavigationPresenter.CloseProfilePhotoWindow();
         NavigationPresenter.CloseChangePasswordWindow();
         NavigationPresenter.CloseAllVideoPlayerWindows();
         // The blocking dialog supersedes the reminder, so the reminder's wait task and queue
         // entry are cancelled and its open view is closed.
         CallCirDismissablePresenter.Instance.CallIsNoLongerNeeded();
      }



      protected override void RestoreOtherWindows()
      {
         // If the requirement still holds when the other windows would be restored, the item is
         // processed again instead of unhiding the main window.
         if ( IsCallRequired )
         {
            ProcessItem();
            return;
         }

         CallCIR_NoLongerRequired();
         MainWindowPresenter.UnhideMainWindow();
      }


      protected override void Signout()
      {
         // Cleared before closing, so a later RestoreOtherWindows does not process the item again.
         IsCallRequired = false;

         if ( View != null )
         {
            ConferenceManager.RemoveIncomingCallBlock( this );
            ( (CallCIRNonDismissibleDialog)View ).okToClose = true;
            OnCloseRequested();
         }
      }



      void CallCIR_Required()
      {
         IsCallRequired = true;
         App.HideNotifyIcon();
         ProcessItem();
      }


      void CallCIR_NoLongerRequired()
      {
         // The guard makes repeated not-required events harmless: only the first one after a
         // required event releases the call block and unhides the main window.
         if ( IsCallRequired )
         {
            IsCallRequired = false;
            Unenqueue();
            ConferenceManager.RemoveIncomingCallBlock( this );
            MainWindowPresenter.UnhideMainWindow();

            if ( View != null )
            {
               ( (CallCIRNonDismissibleDialog)View ).okToClose = true;
               OnCloseRequested();
            }
         }
      }


      protected override void CloseQuietly()
      {
         // Re-posts itself to the UI thread and returns, so the window is only touched from that
         // thread.
         if ( NavigationPresenter.IsInvokeRequired )
         {
            NavigationPresenter.BeginInvoke( CloseQuietly );
            return;
         }

         (View as CallCIRNonDismissibleDialog).okToClose = true;
         (View as CallCIRNonDismissibleDialog).Close();
      }
   }
}
