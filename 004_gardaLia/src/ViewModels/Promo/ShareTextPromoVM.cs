using System;
using System.Windows.Input;
using Common;
using Common.ViewModels;

namespace gardaLia.ViewModels.Promo
{
	/// <summary>
	/// View model of the shared-text promotion window. The window closes through CloseRequested;
	/// when it is shown again is the presenter's NextDisplayTime.
	/// </summary>
	public class ShareTextPromoVM : ViewModelBase
	{
		public ShareTextPromoVM()
		{
			CloseCommand = new BasicCommand(() =>
			{
				gardaLia.Managers.TelemetryManager.Instance.SettingItemClicked("Share Text Promo Closed");
				CloseRequested?.Invoke();
			});
		}

		public event Action CloseRequested;

		public ICommand CloseCommand { get; private set; }
	}
}
