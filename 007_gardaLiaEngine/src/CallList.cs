/*
 * Wraps a list of call items with a type and base index; the list starts empty, but Items may
 * later be set to null.
 */
using System;
using System.Collections.Generic;

namespace gardaLia.Engine
{
	//
	// Summary:
	//     Represents a collection of CallListItem objects.
	public class CallList
	{
		public List<CallListItem> Items
		{
			get { return _items; }
			set { _items = value; }
		}

		public CallListType Type
		{
			get { return _type; }
			set { _type = value; }
		}

		public int BaseIndex
		{
			get { return _baseIndex; }
			set { _baseIndex = value; }
		}

		public int Count
		{
			get
			{
				// Reads the field once into a local, so a null list counts as 0.
				List<CallListItem> items = _items;
				int result = items != null ? items.Count : 0;
				GC.KeepAlive(this);
				return result;
			}
		}
		
		public CallList()
		{
			_items = new List<CallListItem>();
		}
		
		private List<CallListItem> _items;
		private CallListType _type;
		private int _baseIndex;
	}
}
