using System;
using gardaLia.Engine;

namespace gardaLia.Presenters.Dialogs
{
   /// <summary>
   /// Promotion for the PSMG sign-up (the PromoDisplayPSMG notice); its next display time is kept in
   /// the promo settings so postponing persists.
   /// </summary>
   public class PsmgPromoPresenter : PromoPresenter
   {
      #region "Singleton"
      /* Singleton pub. properties */

      static readonly PsmgPromoPresenter _instance = new PsmgPromoPresenter();
      private PsmgPromoPresenter() { }

      public static PsmgPromoPresenter Instance => _instance;

      #endregion "Singleton"


      #region Dialog framework stuff

      public override DateTime? NextDisplayTime
      {
         get => CoreServicesModel.PromoSettings.PsmgNextDisplayTime;
         set => CoreServicesModel.PromoSettings.PsmgNextDisplayTime = value;
      }

      protected override System.Windows.Window CreateView()
      {
         return new gardaLia.Views.Windows.PromoPages.PsmgWindow( );
      }

      protected override void RegisterEvents()
      {
         StateNotifyServiceModel.DisplayPromoPSMG += OnProcessEventReceived;
      }

      protected override void UnregisterEvents()
      {
         StateNotifyServiceModel.DisplayPromoPSMG -= OnProcessEventReceived;
      }

      #endregion Dialog framework stuff
   }
}
