using System;
using System.Collections.Generic;

namespace gardaLia.Engine
{

	//
	// Summary:
	//     Represents a collection of Message objects.
	public class MessageList
	{
		//
		// Summary:
		//     Mail box message count
		public int SignMailCount;
		
		//
		// Summary:
		//     Mail box message limit
		public int SignMailLimit;

		/// <summary>
		/// Can be set to null; Count guards against that case.
		/// </summary>
		public List<MessageListItem> Items
		{
			get { return _items; }
			set { _items = value; }
		}

		/// <summary>
		/// Offset of the first item in Items within the full list.
		/// </summary>
		public int BaseIndex
		{
			get { return _baseIndex; }
			set { _baseIndex = value; }
		}

		public int Count
		{
			get
			{
				// Reads the field once so a concurrent setter cannot swap it between the null test
				// and Count.
				List<MessageListItem> items = _items;
				int result = items != null ? items.Count : 0;
				GC.KeepAlive(this);
				return result;
			}
		}

		public MessageList()
		{
			_items = new List<MessageListItem>();
		}

		private List<MessageListItem> _items;
		private int _baseIndex;
	}
}
