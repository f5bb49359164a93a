/*
 * Declares static notification events, so handlers subscribe on the class itself; the internal
 * constructor keeps other assemblies from creating instances.
 */
namespace gardaLia.Engine
{
	public partial class StateNotifyService
	{
		internal StateNotifyService()
		{
		}
		
		public static event StateNotifyServiceEvent EmergencyAddressProvisionStatusChanged;
		
		public static event StateNotifyServiceResponseEvent EventReceived;
		
		public static event StateNotifyServiceEvent UserAccountInfoSettingChanged;
		
		public static event StateNotifyServiceUserNotificationEvent UserNotification;
		
		public static event StateNotifyServiceCallListEvent CallListChanged;
	}
}
