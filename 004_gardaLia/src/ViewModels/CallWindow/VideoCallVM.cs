using System.Threading.Tasks;
using Common.ViewModels;
using gardaLia.Engine;
using gardaLia.Views.Localization;

namespace gardaLia.ViewModels.CallWindow
{
	/// <summary>
	/// One call as the in-call window shows it: its state, the party's name, and whether it is on
	/// hold or hanging up. State changes from the engine are passed on as property changes.
	/// </summary>
	public class VideoCallVM : ViewModelBase
	{
		private bool _hangingUp;

		public VideoCallVM(Call call)
		{
			Call = call;
			Call.CallStatusChanged += OnCallStatusChanged;
			Call.Disconnecting += OnDisconnecting;
		}

		public Call Call { get; private set; }

		public CallState CallState
		{
			get { return Call.State; }
		}

		public string Name
		{
			get { return string.IsNullOrEmpty(Call.RemoteName) ? TextUtilities.FormatDialString(Call.DialString) : Call.RemoteName; }
		}

		public bool IsOnHold
		{
			get { return Call.State == CallState.HoldLocal || Call.State == CallState.HoldBoth; }
		}

		public string HoldResumeText
		{
			get { return Localize.GetString(IsOnHold ? LocalizationNames.VideoCallVMResume : LocalizationNames.VideoCallVMHold); }
		}

		/// <summary>
		/// Set once a hang-up has been started, here or by the engine, so that a second close of the
		/// window does not prompt again.
		/// </summary>
		public bool HangingUp
		{
			get { return _hangingUp; }
			private set
			{
				if (_hangingUp != value)
				{
					_hangingUp = value;
					OnPropertyChanged(nameof(HangingUp));
				}
			}
		}

		/// <summary>
		/// Call.HangUp waits up to five seconds for the disconnect, so it runs off the caller's thread.
		/// </summary>
		public Task<bool> HangUp()
		{
			HangingUp = true;
			return Task.Run(() => Call.HangUp());
		}

		private void OnCallStatusChanged(CallState state)
		{
			OnPropertyChanged(nameof(CallState));
			OnPropertyChanged(nameof(IsOnHold));
			OnPropertyChanged(nameof(HoldResumeText));
		}

		private void OnDisconnecting()
		{
			HangingUp = true;
		}

		public override void Dispose()
		{
			Call.CallStatusChanged -= OnCallStatusChanged;
			Call.Disconnecting -= OnDisconnecting;
			base.Dispose();
		}
	}
}
