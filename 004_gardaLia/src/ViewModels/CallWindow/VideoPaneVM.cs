using System.ComponentModel;
using Common.ViewModels;

namespace gardaLia.ViewModels.CallWindow
{
	/// <summary>
	/// The video area of the in-call window: the remote video and the self view. The pane reads the
	/// call, privacy and self-view state from the window's view model; its type picks the layout.
	/// </summary>
	public abstract class VideoPaneVM : ViewModelBase
	{
		protected VideoPaneVM(VideoCallWindowVM callWindow)
		{
			CallWindow = callWindow;
			CallWindow.PropertyChanged += CallWindow_PropertyChanged;
		}

		public VideoCallWindowVM CallWindow { get; private set; }

		/// <summary>
		/// Full view fills the pane with the remote video, cropping it where the shapes differ.
		/// </summary>
		public bool IsFullView
		{
			get { return CallWindow.ViewMode == VideoCallWindowVM.ViewModes.Full; }
		}

		public bool IsSelfViewShown
		{
			get { return !CallWindow.IsSelfViewHidden; }
		}

		private void CallWindow_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(VideoCallWindowVM.ViewMode))
			{
				OnPropertyChanged(nameof(IsFullView));
			}
			else if (e.PropertyName == nameof(VideoCallWindowVM.IsSelfViewHidden))
			{
				OnPropertyChanged(nameof(IsSelfViewShown));
			}
		}

		public override void Dispose()
		{
			CallWindow.PropertyChanged -= CallWindow_PropertyChanged;
			base.Dispose();
		}
	}
}
