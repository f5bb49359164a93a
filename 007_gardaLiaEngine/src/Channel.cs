/*
 * Holds one channel's id, names, nested program channels and message items, built from native
 * null-terminated strings or from managed strings; both public constructors give empty lists and a
 * zero unviewed count.
 */
using System.Collections.Generic;
using std;

namespace gardaLia.Engine
{
	public class Channel
	{

		public unsafe Channel(int itemId, ChannelTypeEnum channelType, sbyte *shortName, sbyte *longName)
		{
			// The signed id is cast to uint, so in the default unchecked context -1 is stored as
			// 4294967295.
			_itemId = (uint)itemId;
			_channelType = channelType;

			// new string(sbyte*) reads bytes up to the first zero byte into a new managed string.
			_shortName = new string(shortName);
			_longName = new string(longName);
			
			_programs = new List<Channel>();
			_messages = new List<MessageListItem>();

			_unviewedMessageCount = 0;
		}


		public Channel(int itemId, ChannelTypeEnum channelType, string shortName, string longName)
		{
			_itemId = (uint)itemId;
			_channelType = channelType;

			_shortName = shortName;
			_longName = longName;
			
			_programs = new List<Channel>();
			_messages = new List<MessageListItem>();
			_unviewedMessageCount = 0;			
		}

		/// <summary>
		/// Leaves both lists and both names null, so Programs and Messages must be set before use.
		/// </summary>
		private Channel()
		{
		}
		
		uint _itemId;
		int _unviewedMessageCount;
		/// <summary>
		/// No constructor sets this, so it starts at 0.
		/// </summary>
		int _newMessageCount;
		ChannelTypeEnum _channelType;
		string _shortName;
		string _longName;
		List<Channel> _programs;
		List<MessageListItem> _messages;

		public uint ItemId
		{
			get
				{return _itemId; }
			set { _itemId = value; }
		}

		public int UnviewedMessageCount
		{
			get { return _unviewedMessageCount; }
			set { _unviewedMessageCount = value; }
		}
		
		public int NewMessageCount
		{
			get { return _newMessageCount; }
			set { _newMessageCount = value; }
		}

		public ChannelTypeEnum ChannelType
		{
			get
					{ return _channelType; }
			set { _channelType = value; }
		}

		public string ShortName
		{
			get
					{ return _shortName; }
			set { _shortName = value; }
		}

		public string LongName
		{
			get
					{ return _longName; }
			set { _longName = value; }
		}

		public List<Channel> Programs
		{
			get
					{ return _programs; }
			set { _programs = value; }
		}

		public List<MessageListItem> Messages
		{
			get
					{ return _messages; }
			set { _messages = value; }
		}
	}
}
