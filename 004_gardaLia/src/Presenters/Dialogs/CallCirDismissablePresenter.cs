using System;
using gardaLia.Enums;
using gardaLia.Engine;



namespace gardaLia.Presenters.Dialogs
{
   /// <summary>
   /// Reminder to call customer care that the user may dismiss and be shown again later; the
   /// display time is persisted in the call settings.
   /// </summary>
   public class CallCirDismissablePresenter : DisplayLaterDialogPresenter
   {
      private static readonly CallCirDismissablePresenter _instance = new();
      

      private CallCirDismissablePresenter() { }

      public static CallCirDismissablePresenter Instance => _instance;


      public override DateTime? NextDisplayTime
      {
         get => CoreServicesModel.CallCirSettings.NextDisplaytime;
         set => CoreServicesModel.CallCirSettings.NextDisplaytime = value;
      }


      public DateTime? LastEventTime
      {
         get => CoreServicesModel.CallCirSettings.LastEventTime;
         set => CoreServicesModel.CallCirSettings.LastEventTime = value;
      }


      protected override System.Windows.Window CreateView()
      {
         var window = new CallCIRDismissibleDialog( );
         closingNoLongerNeeded = false;
         return window;
      }

      protected override void RegisterEvents()
      {
         // we want to know if a cir was called - so checking for results is no longer needed
         CoreServicesModel.CIR_Called += CirWasCalled;

         // we want to be informed to display the window to call
         StateNotifyServiceModel.AnnounceCallCIR += OnProcessEventReceived;
         // When a call becomes required, the non-dismissable dialog takes over, so this reminder
         // is withdrawn.
         CoreServicesModel.CallCIR_Required += CallIsNoLongerNeeded;
      }

      protected override void UnregisterEvents()
      {
         CoreServicesModel.CIR_Called -= CirWasCalled;
         StateNotifyServiceModel.AnnounceCallCIR -= OnProcessEventReceived;
         CoreServicesModel.CallCIR_Required -= CallIsNoLongerNeeded;
      }

      /// <summary>
      /// Events are dropped while the non-dismissable dialog says a call is required.
      /// </summary>
      protected override bool ShouldIgnoreEvent()
      {
         return base.ShouldIgnoreEvent()
                      || CallCirNondismissablePresenter.Instance.IsCallRequired;
      }

      protected override void OnProcessEventReceived()
      {
         // The event time is recorded so a later call can be matched against this reminder.
         LastEventTime = DateTime.UtcNow;
         base.OnProcessEventReceived();
      }



      /// <summary>
      /// Only a call made after the last reminder event clears it; if LastEventTime is null the
      /// comparison is false and nothing changes.
      /// </summary>
      void CirWasCalled( DateTime callTimeUtc )
      {
         if ( callTimeUtc > LastEventTime )
         {
            /* we know that the call happened, so we do not need to remind anymore */
            NextDisplayTime = null;
            CallIsNoLongerNeeded();
         }
      }

      /// <summary>
      /// "Later": the reminder shows again at waitEndDate (local time); the recorded event time
      /// is kept.
      /// </summary>
      internal void StartWaitTask( DateTime waitEndDate )
      {
         // A close asked for by CallIsNoLongerNeeded is no "Later".
         if ( closingNoLongerNeeded )
            return;
         NextDisplayTime = waitEndDate;
         base.OnProcessEventReceived();
      }

      /// <summary>
      /// Cancels the scheduled redisplay, removes it from the queue, and closes it if shown.
      /// </summary>
      internal void CallIsNoLongerNeeded()
      {
         CancelDisplayLaterTask();
         Unenqueue();

         if ( View != null )
         {
            closingNoLongerNeeded = true;
            OnCloseRequested();
         }
      }

      private bool closingNoLongerNeeded;
   }
}
