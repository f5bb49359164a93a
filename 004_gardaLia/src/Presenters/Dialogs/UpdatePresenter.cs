/*
 * Offers to install a downloaded update once the download-complete event arrives, unless updates
 * are blocked or disallowed. The message is built from the current and downloaded version strings.
 * While shown, it re-enqueues the active presenter and hides the login and main windows. Accepting
 * signs out all dialogs and runs the installer. Refusing signs them out and shuts the application
 * down.
 */
using System;
using gardaLia.Enums;
using gardaLia.Engine;
using gardaLia.ViewModels.Settings;
using gardaLia.Views.Localization;

namespace gardaLia.Presenters.Dialogs
{
   public class UpdatePresenter : DialogPresenter
   {
      #region Singleton

      /* Singleton pub. properties */
      public static UpdatePresenter Instance => _instance;

      /* Singleton private elements */
      private static readonly UpdatePresenter _instance = new UpdatePresenter();

      private UpdatePresenter() {}

      #endregion Singleton

      protected override System.Windows.Window CreateView()
      {
         string caption = Localize.GetString( LocalizationNames.SetupCaption );

         // CurrentVersion fills placeholder 0 and DownloadedVersion placeholder 1 of the localized
         // template.
         string message = String.Format(
                 Localize.GetString( LocalizationNames.SetupReady ),
                 UpdateModel.CurrentVersion,
                 UpdateModel.DownloadedVersion
                 );

         var window = new UpdateDialog( message, caption );
         window.UpdateRequested += OnUpdateRequested;
         window.UpdateRefused += OnUpdateRefused;

         return window;
      }


      protected override void RegisterEvents()
      {
         UpdateModel.AnnounceDownloadCompleted += OnDownloadCompleted;
      }


      protected override void UnregisterEvents()
      {
         UpdateModel.AnnounceDownloadCompleted -= OnDownloadCompleted;
      }


      protected override bool ShouldIgnoreEvent()
      {
         // Ignored while the BlockUpdates property is set or the user settings do not allow
         // updates.
         return ( PropertyManager.BlockUpdates.Value
                     || !EnabledUserSettingsVM.Instance.AllowUpdates );
      }


      protected override bool ShouldDisplayDialog()
      {
         // Needs no call in any state, no SignMail recording and a recorded successful login.
         return ( CallServicesModel.IncomingCall == null )
                   && ( CallServicesModel.AnsweredCall == null )
                   && ( CallServicesModel.ActiveCall == null )
                   && ( !CallServicesModel.RecordingSignMail )
                   && ( PropertyManager.HasSuccessfulLogin.Value );
      }


      protected override void AffectOtherWindows()
      {
         // The presenter that was showing is put back in the queue rather than dropped.
         ReEnqueueActivePresenter();
         NavigationPresenter.HideUserLoginWindow();
         MainWindowPresenter.HideMainWindow();
         NavigationPresenter.CloseSettingsWindow();
         NavigationPresenter.CloseSignMailGreetingRecordWindow();
         NavigationPresenter.CloseProfilePhotoWindow();
         NavigationPresenter.CloseChangePasswordWindow();
         NavigationPresenter.CloseAllVideoPlayerWindows();
      }


      public override uint Priority => 0;


      protected override void CloseQuietly()
      {
         ((UpdateDialog)View).CloseQuietly();
      }


      void OnDownloadCompleted()
      {
         // A repeated download-complete event closes the open dialog first, so the next view is
         // built with the newer version strings.
         if ( IsCurrentlyDisplayed )
            OnCloseRequested();

         ProcessItem();
      }

      void OnUpdateRequested()
      {
         MainWindowPresenter.HideMainWindow();
         // All dialogs are signed out before the installer is started.
         DialogPresenter.SignoutAll();

         UpdateModel.Run_selrazoInstallSetup();
      }


      void OnUpdateRefused()
      {
         DialogPresenter.SignoutAll();
         App.Current.Shutdown();
      }
   }
}
