/*
 * Holds one message entry's fields, from dial details and timing to channel, program and playback
 * data. Channel keeps these items in its Messages list, and MessageService maps pending URL
 * request ids to them. Every property is a plain get and set with no checks.
 */
using System;
using std;

namespace gardaLia.Engine
{
	//
	// Summary:
	//     Represents an item in a MessageList.
	public class MessageListItem
	{
		/// <summary>
		/// Sets nothing, so ints are 0, bools false, strings null, Time is DateTime.MinValue and
		/// PausePoint is TimeSpan.Zero until assigned.
		/// </summary>
		public MessageListItem()
		{
		}
		
		public int ItemId
		{
			get { return _itemId; }
			set { _itemId = value; }
		}
		
		public DialMethod DialType
		{
			get { return _dialType; }
			set { _dialType = value; }
		}
		
		public string DialString
		{
			get { return _dialString; }
			set { _dialString = value; }
		}
		
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}
		
		public int MessageLength
		{
			get { return _messageLength; }
			set { _messageLength = value; }
		}
		
		public DateTime Time
		{
			get { return _time; }
			set { _time = value; }
		}

		public bool Viewed
		{
			get { return _viewed; }
			set { _viewed = value; }
		}
		
		public MessageTypeEnum MessageTypeId
		{
			get { return _messageTypeId; }
			set { _messageTypeId = value; }
		}

		public MessageListItemType ItemType
		{
			get { return _itemType; }
			set { _itemType = value; }
		}
		
		/// <summary>
		/// Stored as its own string, not linked to any Channel object, so it can differ from a
		/// channel's ShortName.
		/// </summary>
		public string ChannelShortName
		{
			get { return _channelShortName; }
			set { _channelShortName = value; }
		}
		
		public string ProgramName
		{
			get { return _programName; }
			set { _programName = value; }
		}
		
		public string PreviewImageDownloadURL
		{
			get { return _previewImageDownloadURL; }
			set { _previewImageDownloadURL = value; }
		}
		
		public string InterpreterID
		{
			get { return _interpreterID; }
			set { _interpreterID = value; }
		}

		public bool IsProgramEpisode
		{
			get { return _isProgramEpisode; }
			set { _isProgramEpisode = value; }
		}

		/// <summary>
		/// Zero by default, which cannot be told apart from a pause point set explicitly at the
		/// start.
		/// </summary>
		public TimeSpan PausePoint
		{
			get { return _pausePoint; }
			set { _pausePoint = value; }
		}

		public int ViewID
		{
			get { return _viewID; }
			set { _viewID = value; }
		}

		private int _itemId;
		private DialMethod _dialType;
		private string _dialString;
		private string _name;
		private int _messageLength;
		private DateTime _time;
		private bool _viewed;
		private MessageTypeEnum _messageTypeId;
		private MessageListItemType _itemType;
		private string _channelShortName;
		private string _programName;
		private string _previewImageDownloadURL;
		private string _interpreterID;
		private bool _isProgramEpisode;
		private TimeSpan _pausePoint;
		private int _viewID;
	}
}
