/*
 * Holds one contact phone number: an item id, a public id, a number type and a dial string. Every
 * constructor fills a missing public id with a new GUID string and a missing dial string with an
 * empty string.
 */
using System;

namespace gardaLia.Engine
{

	public partial class ContactPhoneNumber
	{
		public ContactPhoneNumber(int itemId, string publicId, PhoneNumberType type, string dialString)
		{
			_itemId = itemId;

			if (publicId != null)
				_publicId = publicId;
			else
				_publicId = Guid.NewGuid().ToString();

			_type = type;

			if (dialString != null)
				_dialString = dialString;
			else
				_dialString = string.Empty;
		}

		public unsafe ContactPhoneNumber(int itemId, sbyte * publicId, PhoneNumberType type, sbyte * dialString)
		{
			_itemId = itemId;

			// Unlike the string constructor, an empty native string (first byte 0) also gets a
			// fresh GUID, while an empty managed string is kept as is.
			if (publicId != null && *publicId != 0)
			{
				_publicId = new string(publicId);
			}
			else
				_publicId = Guid.NewGuid().ToString();

			_type = type;

			if (dialString != null)
				_dialString = new string(dialString);
			else
				_dialString = string.Empty;
		}

		/// <summary>
		/// Builds a number with no item id yet, so ItemId is 0 and the public id is always new.
		/// </summary>
		public ContactPhoneNumber(PhoneNumberType type, string dialString)
		{
			_itemId = 0;
			_publicId = Guid.NewGuid().ToString();
			_type = type;

			if (dialString != null)
				_dialString = dialString;
			else
				_dialString = string.Empty;
		}

		public unsafe ContactPhoneNumber(PhoneNumberType type, sbyte * dialString)
		{
			_itemId = 0;
			_publicId = Guid.NewGuid().ToString();
			_type = type;

			if (dialString != null)
				_dialString = new string(dialString);
			else
				_dialString = string.Empty;
		}
		
		public int ItemId
		{
			get { return _itemId; }
			set { _itemId = value; }
		}
		
		public string PublicId
		{
			get { return _publicId; }
			set { _publicId = value; }
		}
		
		public PhoneNumberType Type
		{
			get { return _type; }
			set { _type = value; }
		}
		
		public string DialString
		{
			get { return _dialString; }
			set { _dialString = value; }
		}
		
		private int _itemId;
		private string _publicId;
		private PhoneNumberType _type;
		private string _dialString;
	}
}
