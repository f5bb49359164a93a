/*
 * Shows the share-text promo window when the state service raises DisplayPromoShareText, pairing
 * the window with a new ShareTextPromoVM. Its next display time is read from and written to the
 * promo settings, so the value is kept outside this presenter.
 */
using System;
using gardaLia.Engine;

namespace gardaLia.Presenters.Dialogs
{
   public class ShareTextPromoPresenter : PromoPresenter
   {
      #region "Singleton"
      /* Singleton pub. properties */

      static readonly ShareTextPromoPresenter _instance = new ShareTextPromoPresenter();
      private ShareTextPromoPresenter() { }

      public static ShareTextPromoPresenter Instance => _instance;

      #endregion "Singleton"


      #region Dialog framework stuff

      /// <summary>
      /// Backed by PromoSettings.ShareTextNextDisplayTime; assigning null or a new time here
      /// changes that stored setting directly.
      /// </summary>
      public override DateTime? NextDisplayTime
      {
         get => CoreServicesModel.PromoSettings.ShareTextNextDisplayTime;
         set => CoreServicesModel.PromoSettings.ShareTextNextDisplayTime = value;
      }

      protected override System.Windows.Window CreateView()
      {
         var window = new gardaLia.Views.Windows.PromoPages.ShareTextWindow( );

         return AssociateViewAndViewModel( new gardaLia.ViewModels.Promo.ShareTextPromoVM(), window );
      }

      protected override void RegisterEvents()
      {
         StateNotifyServiceModel.DisplayPromoShareText += OnProcessEventReceived;
      }

      protected override void UnregisterEvents()
      {
         StateNotifyServiceModel.DisplayPromoShareText -= OnProcessEventReceived;
      }

      #endregion Dialog framework stuff
   }
}
