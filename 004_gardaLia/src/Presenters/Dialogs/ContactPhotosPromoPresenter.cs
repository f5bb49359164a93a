/*
 * Shows the contact photos promotion when the state-notify service asks for it, unless a put-off
 * time in the promo settings is still ahead. In that case DisplayLaterDialogPresenter schedules it
 * for that time.
 */
using System;
using gardaLia.Engine;

namespace gardaLia.Presenters.Dialogs
{
   /// <summary>
   /// Promotion for contact photos; its next display time is kept in the promo settings so postponing
   /// persists.
   /// </summary>
   public class ContactPhotosPromoPresenter : PromoPresenter
   {
      #region "Singleton"
      /* Singleton pub. properties */

      static readonly ContactPhotosPromoPresenter _instance = new ContactPhotosPromoPresenter();
      private ContactPhotosPromoPresenter() { }

      public static ContactPhotosPromoPresenter Instance => _instance;

      #endregion "Singleton"


      #region Dialog framework stuff

      /// <summary>
      /// Reads and writes go straight to CoreServicesModel.PromoSettings, so the put-off checks use
      /// the stored value.
      /// </summary>
      public override DateTime? NextDisplayTime
      {
         get => CoreServicesModel.PromoSettings.ContactPhotosNextDisplayTime;
         set => CoreServicesModel.PromoSettings.ContactPhotosNextDisplayTime = value;
      }

      protected override System.Windows.Window CreateView()
      {
         return new gardaLia.Views.Windows.PromoPages.ContactPhotosWindow( );
      }

      protected override void RegisterEvents()
      {
         // OnProcessEventReceived either queues the dialog now or waits until NextDisplayTime.
         StateNotifyServiceModel.DisplayPromoContactPhotos += OnProcessEventReceived;
      }

      protected override void UnregisterEvents()
      {
         StateNotifyServiceModel.DisplayPromoContactPhotos -= OnProcessEventReceived;
      }

      #endregion Dialog framework stuff
   }
}
