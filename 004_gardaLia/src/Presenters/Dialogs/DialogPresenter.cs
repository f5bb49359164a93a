using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using gardaLia.Enums;

namespace gardaLia.Enums
{
    public enum PresenterStates
    {
        Idle,
        Pending,
        Displayed
    }
}

namespace gardaLia.Presenters.Dialogs
{
    /// <summary>
    /// Base of the dialogs that engine events raise. Requests queue by Priority (lower first) and
    /// show one at a time, each once its ShouldDisplayDialog allows it; pending ones are retried
    /// every few seconds and whenever a dialog closes.
    /// </summary>
    public abstract class DialogPresenter
    {
        private static readonly object sync = new object();
        private static readonly List<DialogPresenter> queue = new List<DialogPresenter>();
        private static List<DialogPresenter> _all;
        private static Timer retryTimer;

        /// <summary>
        /// Dialogs that keep the main window hidden while shown and block dialing other than
        /// emergency and customer care.
        /// </summary>
        private static readonly HashSet<string> appRestricting = new HashSet<string>
        {
            nameof(UpdatePresenter), nameof(CallCirNondismissablePresenter), nameof(SubmitAddressPresenter),
            nameof(DeviceLocationPresenter), nameof(AgreementDialogPresenter), nameof(UserRegistrationPresenter)
        };

        /// <summary>Every presenter of the program (the singletons), in no particular order.</summary>
        internal static IReadOnlyList<DialogPresenter> All => _all ??= new List<DialogPresenter>
        {
            UpdatePresenter.Instance, AgreementDialogPresenter.Instance, UserRegistrationPresenter.Instance,
            CallCirNondismissablePresenter.Instance, CallCirDismissablePresenter.Instance, DeviceLocationPresenter.Instance,
            SubmitAddressPresenter.Instance, VerifyChangedAddressPresenter.Instance, ShareTextPromoPresenter.Instance,
            PsmgPromoPresenter.Instance, ContactPhotosPromoPresenter.Instance
        };

        #region Static: all presenters

        public static void StartUpAll()
        {
            foreach (var presenter in All)
                presenter.RegisterEvents();
            retryTimer ??= new Timer(_ => { if (queue.Count > 0) NavigationPresenter.BeginInvoke(new Action(DisplayNext)); }, null, 5000, 5000);
        }

        public static void ShutdownAll()
        {
            retryTimer?.Dispose();
            retryTimer = null;
            foreach (var presenter in All)
            {
                presenter.UnregisterEvents();
                presenter.Unenqueue();
                if (presenter.View != null)
                    presenter.CloseQuietly();
            }
        }

        public static void SignInAll()
        {
            foreach (var presenter in All)
                presenter.SignIn();
            DisplayNext();
        }

        /// <summary>Each presenter first decides what to keep for the next sign-in; then all are dropped.</summary>
        public static void SignoutAll()
        {
            foreach (var presenter in All)
                presenter.Signout();
            foreach (var presenter in All)
            {
                presenter.Unenqueue();
                if (presenter.View != null)
                    presenter.CloseQuietly();
            }
        }

        public static bool AnyCurrentlyDisplaying() => All.Any(p => p.IsCurrentlyDisplayed);

        public static bool AnyAppRestrictedItemsDisplaying() => All.Any(p => p.IsAppRestricting && p.IsCurrentlyDisplayed);

        public static bool AnyAppRestrictedItemsActive() => All.Any(p => p.IsAppRestricting && (p.IsCurrentlyDisplayed || p.IsPending));

        /// <summary>Closes the dialog on screen and queues it again, so it returns after the one about to show.</summary>
        public static void ReEnqueueActivePresenter()
        {
            var active = All.FirstOrDefault(p => p.IsCurrentlyDisplayed);
            if (active == null)
                return;
            active.reEnqueueOnClose = true;
            active.CloseQuietly();
        }

        private static void DisplayNext()
        {
            if (NavigationPresenter.IsInvokeRequired)
            {
                NavigationPresenter.BeginInvoke(new Action(DisplayNext));
                return;
            }
            DialogPresenter next;
            lock (sync)
            {
                if (All.Any(p => p.IsCurrentlyDisplayed))
                    return;
                next = queue.OrderBy(p => p.Priority).FirstOrDefault(p => p.ShouldDisplayDialog());
                if (next == null)
                    return;
                queue.Remove(next);
            }
            next.Display();
        }

        #endregion

        #region Instance

        private bool reEnqueueOnClose;

        public PresenterStates State { get; protected set; } = PresenterStates.Idle;

        public Window View { get; private set; }

        public bool IsCurrentlyDisplayed => State == PresenterStates.Displayed && View != null;

        public bool IsPending => State == PresenterStates.Pending;

        /// <summary>Lower values show first.</summary>
        public virtual uint Priority => 10;

        protected bool IsAppRestricting => appRestricting.Contains(GetType().Name);

        protected abstract Window CreateView();

        protected virtual void RegisterEvents() { }

        protected virtual void UnregisterEvents() { }

        protected virtual bool ShouldIgnoreEvent() => false;

        protected virtual bool ShouldDisplayDialog() => true;

        protected virtual void AffectOtherWindows() { }

        protected virtual void RestoreOtherWindows() { }

        protected virtual void SignIn() { }

        protected virtual void Signout() { }

        /// <summary>Closes the view without the questions its close button would ask.</summary>
        protected virtual void CloseQuietly()
        {
            if (NavigationPresenter.IsInvokeRequired)
            {
                NavigationPresenter.BeginInvoke(new Action(CloseQuietly));
                return;
            }
            View?.Close();
        }

        /// <summary>An event asks for this dialog: it is queued unless ignored, shown, or queued already.</summary>
        protected void ProcessItem()
        {
            if (ShouldIgnoreEvent() || IsCurrentlyDisplayed)
                return;
            lock (sync)
            {
                if (!queue.Contains(this))
                    queue.Add(this);
                State = PresenterStates.Pending;
            }
            DisplayNext();
        }

        protected void Unenqueue()
        {
            lock (sync)
            {
                queue.Remove(this);
                if (State == PresenterStates.Pending)
                    State = PresenterStates.Idle;
            }
        }

        /// <summary>The view asked to close (or the dialog is no longer wanted): closed quietly.</summary>
        protected void OnCloseRequested()
        {
            if (NavigationPresenter.IsInvokeRequired)
            {
                NavigationPresenter.BeginInvoke(new Action(OnCloseRequested));
                return;
            }
            if (View != null)
                CloseQuietly();
        }

        private void Display()
        {
            View = CreateView();
            AffectOtherWindows();
            State = PresenterStates.Displayed;
            View.Closed += OnViewClosed;
            View.Show();
            View.Activate();
        }

        protected virtual void OnViewClosed(object sender, EventArgs e)
        {
            if (sender is Window window)
                window.Closed -= OnViewClosed;
            View = null;
            State = PresenterStates.Idle;
            if (reEnqueueOnClose)
            {
                reEnqueueOnClose = false;
                lock (sync)
                {
                    queue.Add(this);
                    State = PresenterStates.Pending;
                }
            }
            RestoreOtherWindows();
            DisplayNext();
        }

        #endregion
    }

    /// <summary>
    /// A dialog the user may put off: it shows again at NextDisplayTime (kept in the settings).
    /// </summary>
    public abstract class DisplayLaterDialogPresenter : DialogPresenter
    {
        private CancellationTokenSource displayLater;

        public abstract DateTime? NextDisplayTime { get; set; }

        /// <summary>Requests are ignored while a later display time is still ahead.</summary>
        protected override bool ShouldIgnoreEvent() => NextDisplayTime.HasValue && NextDisplayTime.Value > DateTime.Now;

        /// <summary>The event that asks for this dialog: shown now, or at the display time set before.</summary>
        protected virtual void OnProcessEventReceived()
        {
            if (ShouldIgnoreEvent())
                ScheduleDisplay();
            else
                ProcessItem();
        }

        protected void CancelDisplayLaterTask()
        {
            displayLater?.Cancel();
            displayLater = null;
        }

        private void ScheduleDisplay()
        {
            CancelDisplayLaterTask();
            if (!NextDisplayTime.HasValue)
                return;
            TimeSpan wait = NextDisplayTime.Value - DateTime.Now;
            var tokenSource = displayLater = new CancellationTokenSource();
            Task.Delay(wait > TimeSpan.Zero ? wait : TimeSpan.Zero, tokenSource.Token)
                .ContinueWith(t => { if (!t.IsCanceled) ProcessItem(); }, TaskScheduler.Default);
        }

        protected override void SignIn()
        {
            base.SignIn();
            if (NextDisplayTime.HasValue)
                ScheduleDisplay();
        }

        protected override void Signout()
        {
            base.Signout();
            CancelDisplayLaterTask();
        }

        protected override void OnViewClosed(object sender, EventArgs e)
        {
            base.OnViewClosed(sender, e);
            if (NextDisplayTime.HasValue && NextDisplayTime.Value > DateTime.Now)
                ScheduleDisplay();
        }
    }

    /// <summary>
    /// A promotion screen: a put-off dialog whose view gets its own view model.
    /// </summary>
    public abstract class PromoPresenter : DisplayLaterDialogPresenter
    {
        protected Window AssociateViewAndViewModel(object viewModel, Window window)
        {
            window.DataContext = viewModel;
            if (viewModel is IDisposable disposable)
                window.Closed += (s, e) => disposable.Dispose();
            return window;
        }
    }
}
