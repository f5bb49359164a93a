using System;
using System.Windows;
using gardaLia.ViewModels;

namespace gardaLia
{
	/// <summary>
	/// The modal ringing window. It closes when the user answers or declines, or when the call stops
	/// ringing; NavigationPresenter closes it too once the call connects.
	/// </summary>
	public partial class IncomingCallWindow : Window
	{
		private readonly IncomingCallWindowVM _viewModel;

		public IncomingCallWindow(IncomingCallWindowVM viewModel)
		{
			InitializeComponent();
			_viewModel = viewModel;
			DataContext = viewModel;
			viewModel.CloseRequested += ViewModel_CloseRequested;
		}

		/// <summary>
		/// True when the ring ended without a call (declined, or the caller gave up): the missed-call
		/// count is brought up to date. False when the call was answered or connected.
		/// </summary>
		public void Close(bool ringDismissed)
		{
			if (ringDismissed)
			{
				CoreServicesModel.RaiseUpdateMissedCallCount();
			}

			Close();
		}

		private void ViewModel_CloseRequested(bool ringDismissed)
		{
			if (!Dispatcher.CheckAccess())
			{
				Dispatcher.BeginInvoke(new Action<bool>(ViewModel_CloseRequested), ringDismissed);
				return;
			}

			if (IsLoaded)
			{
				Close(ringDismissed);
			}
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			_viewModel.CloseRequested -= ViewModel_CloseRequested;
			_viewModel.Dispose();

			lock (NavigationPresenter.IncomingCallLock)
			{
				if (NavigationPresenter._incomingCallWindow == this)
				{
					NavigationPresenter._incomingCallWindow = null;
				}
			}
		}
	}
}
