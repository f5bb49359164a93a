using std;

namespace gardaLia.Engine
{
	//
	// Summary:
	//     Represents the information required to access a message URL.
	public class MessageUrl
	{
		//
		// Summary:
		//     Private constructor.
		private MessageUrl()
		{
		}

		//
		// Summary:
		//     Create a MessageUrl from a CstiMessageResponse::CstiMessageDownloadURLItem
		//pointer.
		//
		//
		// Parameters:
		//   msgUrlItem:
		//     Native MessageUrl item pointer.
		//
		// Returns:
		//     Managed MessageUrl object.
		internal unsafe static MessageUrl Create(int requestID, sbyte * viewID, CstiMessageResponse.CstiMessageDownloadURLItem* msgUrlItem)
		{
			MessageUrl messageUrl = new MessageUrl();
			messageUrl.RequestID = requestID;
			// Each native string is copied into a managed string, so the native item may be freed
			// after this returns.
			messageUrl.Url = new string(msgUrlItem->downloadURL.c_str());
			// atoi gives 0 for text that is not a number, so a bad view ID reads as 0.
			messageUrl.ViewID = Module1.atoi(viewID);
			messageUrl.MaxBitRate = msgUrlItem->nMaxBitRate;
			messageUrl.Profile = new string(msgUrlItem->Profile.c_str());
			messageUrl.Codec = new string(msgUrlItem->Codec.c_str());
			messageUrl.Level = new string(msgUrlItem->Level.c_str());
			return messageUrl;
		}

		/// <summary>
		/// Leaves codec, profile and level null and MaxBitRate zero.
		/// </summary>
		internal unsafe static MessageUrl Create(int requestID, sbyte* url, sbyte * viewID)
		{
			MessageUrl messageUrl = new MessageUrl();
			messageUrl.RequestID = requestID;
			messageUrl.Url = new string(url);
			messageUrl.ViewID = Module1.atoi(viewID);
			return messageUrl;
		}

		//
		// Summary:
		//     Request ID of the MessageUrl.
		public int RequestID
		{
			get { return _requestID; }
			set { _requestID = value; }
		}
		//
		// Summary:
		//     URL of a message.
		public string Url
		{
			get { return _Url; }
			set { _Url = value; }
		}
		//
		// Summary:
		//		Codec
		public string Codec
		{
			get { return _Codec; }
			set { _Codec = value; }
		}
		//
		// Summary:
		//		Profile
		public string Profile
		{
			get { return _Profile; }
			set { _Profile = value; }
		}
		//
		// Summary:
		//		Level
		public string Level
		{
			get { return _Level; }
			set { _Level = value; }
		}
		//
		// Summary:
		//     Message View ID. This recording is intended to go to the RemoteVP View ID.
		public int ViewID
		{
			get { return _viewID; }
			set { _viewID = value; }
		}
		//
		// Summary:
		//     The Maximum Bit Rate for the media.
		public int MaxBitRate
		{
			get { return _maxBitRate; }
			set { _maxBitRate = value; }
		}

		private int _requestID;
		private string _Url;
		private string _Codec;
		private string _Profile;
		private string _Level;
		private int _viewID;
		private int _maxBitRate;
	}
}
