/*
 * Keeps a queued or shown dialog across a sign-out. Signout saves it in the dialog settings if it
 * was pending or on screen, and clears any saved entry otherwise. The next SignIn processes a
 * saved item and then clears its entry.
 */
using gardaLia.Enums;
using gardaLia.Engine;
using System.Windows;

namespace gardaLia.Presenters.Dialogs
{
   public abstract class PersistedDialogPresenter : DialogPresenter
   {
      protected override void SignIn()
      {
         base.SignIn();

         if ( CoreServicesModel.DialogPresenterSettings.IsSaved( this ) )
         {
            ProcessItem();
            CoreServicesModel.DialogPresenterSettings.ClearValue( this );
         }
      }

      protected override void Signout()
      {
         base.Signout();

         // if it's already displayed or is in display queue - save it
         if ( IsPending || IsCurrentlyDisplayed )
            CoreServicesModel.DialogPresenterSettings.SaveItem( this );
         else
            CoreServicesModel.DialogPresenterSettings.ClearValue( this );
      }
   }
}
