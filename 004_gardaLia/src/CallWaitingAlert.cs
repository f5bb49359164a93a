using gardaLia.Engine;

namespace gardaLia
{
	/// <summary>
	/// A window that can announce a second incoming call while a call is in progress.
	/// </summary>
	public interface CallWaitingAlert
	{
		void displayCallWaitingAlert(Call call);
	}
}
