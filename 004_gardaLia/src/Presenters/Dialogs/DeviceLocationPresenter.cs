/*
 * Asks a logged-in user to choose a device location while the location setting is still Unset.
 * Each view gets a fresh DeviceLocationVM whose CloseRequested closes the window. That view model
 * is disposed and dropped when the view closes. Changes to the location setting and log-ins start
 * processing, and a logout forces an open dialog closed by setting its OKToClose flag. The main
 * window is unhidden afterward only if a location was chosen.
 */
using System;
using System.ComponentModel;
using gardaLia.Dialogs;
using gardaLia.Engine;
using gardaLia.Enums;
using gardaLia.ViewModels;
using gardaLia.ViewModels.DeviceLocation;

namespace gardaLia.Presenters.Dialogs
{
   public class DeviceLocationPresenter : DialogPresenter
   {
      public static DeviceLocationPresenter Instance { get; } = new();
      private DeviceLocationVM ViewModel { get; set; }

      private DeviceLocationPresenter() { }

      protected override System.Windows.Window CreateView()
      {
         var window = new DeviceLocationDialog();

         /* ViewModels are instanced by Presenters */
         ViewModel = new DeviceLocationVM( DeviceLocationType.CurrentLocation );

         /* Connecting the ViewModel with the View */
         window.DataContext = ViewModel;
         /* connecting the ViewModel commands with the View Close function */
         this.ViewModel.CloseRequested += window.Close;

         // A stored previous location type above zero puts the initial focus on the confirm
         // control.
         if ( (int)PropertyManager.DeviceLocationTypePrevious.Value > 0 )
            window.FocusConfirm();

         return window;
      }

      protected override void RegisterEvents()
      {
         PropertyManager.DeviceLocationType.PropertyChanged += OnDeviceLocationChanged;
         CoreService.UserLoggedIn += OnUserLoggedIn;
         CoreService.UserLoggedOut += OnUserLoggedOut;
      }

      protected override void UnregisterEvents()
      {
         PropertyManager.DeviceLocationType.PropertyChanged -= OnDeviceLocationChanged;
         CoreService.UserLoggedIn -= OnUserLoggedIn;
         CoreService.UserLoggedOut -= OnUserLoggedOut;
      }

      protected override bool ShouldIgnoreEvent()
      {
         // Once any location is set, further events are ignored, so the dialog can only come up
         // while the value is Unset.
         return ( PropertyManager.DeviceLocationType.Value != DeviceLocationType.Unset );
      }

      protected override bool ShouldDisplayDialog()
      {
         // Besides an Unset location, this needs an interface mode other than Simplified or Kiosk,
         // a login, no calls, no SignMail recording, no other dialog or phone notification on
         // screen and an empty current error message.
         return ( PropertyManager.DeviceLocationType.Value == DeviceLocationType.Unset )
                      && IsCorrectUserInterface()
                      && CoreServicesModel.LoggedIn
                      && ( CallServicesModel.CallCount == 0 )
                      && ( !CallServicesModel.RecordingSignMail )
                      && ( !AnyCurrentlyDisplaying() )
                      && ( !NavigationPresenter.IsMyPhoneNotificationWindowShowing )
                      && ( string.IsNullOrEmpty( NavigationPresenter.CurrentErrorMessage ) );
      }



      void OnDeviceLocationChanged( object sender, PropertyChangedEventArgs e )
      {
         this.ProcessItem();
      }


      private void OnUserLoggedIn()
      {
         // Checked here because a login by itself raises no location change event.
         if ( ShouldDisplayDialog() )
            ProcessItem();
      }


      private void OnUserLoggedOut( UserLoggedOutReason loggedOutReason )
      {
         if ( View != null )
         {
            ( (DeviceLocationDialog)View ).OKToClose = true;
            OnCloseRequested();
         }
      }



      protected override void CloseQuietly()
      {
         // Acts only while displayed; OKToClose is set first so the dialog lets the close through.
         if ( IsCurrentlyDisplayed )
         {
            ( View as DeviceLocationDialog ).OKToClose = true;
            base.CloseQuietly();
         }
      }


      protected override void OnViewClosed( object sender, EventArgs e )
      {
         // Base handling runs first, then the view model is disposed and cleared; the next
         // CreateView builds a new one.
         base.OnViewClosed( sender, e );
         ViewModel.Dispose();
         ViewModel = null;
      }


      protected override void RestoreOtherWindows()
      {
         if ( PropertyManager.DeviceLocationType.Value != DeviceLocationType.Unset )
            MainWindowPresenter.UnhideMainWindowIfLoggedIn();
      }


      bool IsCorrectUserInterface()
      {
         var userInterfaceMode = PropertyManager.UserInterfaceMode.Value;

         // Simplified and Kiosk return false; every other mode returns true.
         switch ( userInterfaceMode )
         {
            case InterfaceMode.Simplified:
            case InterfaceMode.Kiosk:
               return false;
         }

         return true;
      }
   }
}
