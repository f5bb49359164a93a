using Common.ViewModels;

namespace gardaLia.ViewModels.Promo
{
	/// <summary>
	/// View model of the shared-text promotion window. The window only informs; when it is shown
	/// again is its presenter's NextDisplayTime.
	/// </summary>
	public class ShareTextPromoVM : ViewModelBase
	{
	}
}
