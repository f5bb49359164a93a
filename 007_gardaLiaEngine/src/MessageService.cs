using System.Collections.Generic;
using std;

namespace gardaLia.Engine
{
	//
	// Summary:
	//     Provides access to the messaging features of selrazoVP.
	public partial class MessageService
	{
		private MessageService()
		{
		}
		
		//
		// Summary:
		//     Event that fires when a single MessageURL is to be download based on a call
		//to MessageService::DownloadMessageURL().
		public static event MessageURLEvent MessageURLReceived;
		
		//
		// Summary:
		//     Event that fires when a list of message URLs are available based on a call
		//to MessageService::DownloadAllMessageURLs()
		public static event MessageUrlListEvent MessageUrlListReceived;
		
		//
		// Summary:
		//     Event that fires when a SignMail upload URL has been received.
		public static event SignMailURLEvent SignMailUploadURLReceived;

		//
		// Summary:
		//     Fires the MessageURLReceived event.
		//
		//
		// Parameters:
		//   messageUrl:
		//     Message URL that was received.
		internal static void FireMessageURLReceived(MessageUrl messageUrl)
		{
			// Answers with no recorded request are dropped without firing the event.
			if (messageURLRequests.ContainsKey(messageUrl.RequestID))
			{
				MessageListItem value = messageURLRequests[messageUrl.RequestID];
				// Removed before the handlers run, so a repeated answer with the same ID is
				// ignored.
				messageURLRequests.Remove(messageUrl.RequestID);
				// Copies the delegate so a handler that unsubscribes concurrently cannot null it
				// between the check and the call.
				MessageURLEvent test = MessageURLReceived;
				if (test != null)
				{
					test(value, messageUrl);
				}
			}
		}

		//
		// Summary:
		//     Fires the SignMailUploadURLReceived event.
		//
		//
		// Parameters:
		//   mailBoxFull:
		//     Whether the mailbox is full.
		//   messageKey:
		//     Key of the message.
		internal static void FireSignMailUploadURLReceived(bool mailBoxFull, string messageKey)
		{
			SignMailURLEvent test = SignMailUploadURLReceived;
			if (test != null)
			{
				test(mailBoxFull, messageKey);
			}
		}
		
		/// <summary>
		/// Pending URL requests keyed by request ID; it is not locked, so all access must come from
		/// one thread.
		/// </summary>
		private static readonly Dictionary<int, MessageListItem> messageURLRequests = new Dictionary<int, MessageListItem>();
	}
}
