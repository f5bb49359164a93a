/*
 * Carries a user account profile as mostly string properties: names, phone numbers, postal
 * address, email addresses, flags and list quotas. The unsafe constructor fills every property
 * from a native CstiUserAccountInfo block. For each one it passes the base pointer plus a fixed
 * byte offset to Module1.ask and copies the returned null-terminated text into a managed string.
 * Quotas stay as text until GetCallListQuota parses the one that matches a CstiCallList.EType, so
 * a bad value only shows up there, as zero. ImageDate is the only property parsed during
 * construction.
 */
using System;
using System.Runtime.Serialization;

namespace gardaLia.Engine
{
	[DataContract()]
	[System.Serializable()]
	public class UserAccountInfo
	{
		private string _userName;
		private string _tollFreeNumber;
		private string _localNumber;
		private string _tordelorNumber;
		private string _associatedPhone;
		private string _currentPhone;
		private string _address1;
		private string _address2;
		private string _city;
		private string _state;
		private string _zipCode;
		private string _email;
		private string _emailMain;
		private string _emailPager;
		/// <summary>
		/// Held as text rather than bool; it keeps whatever string the native block held.
		/// </summary>
		private string _isSignMailEnabled;
		private string _mustCallCIR;
		/// <summary>
		/// The call-list quotas are raw text; GetCallListQuota converts only Answered, Missed,
		/// Dialed, Blocked and Contact.
		/// </summary>
		private string _clAnsweredQuota;
		private string _clDialedQuota;
		private string _clMissedQuota;
		private string _clRedialQuota;
		private string _clBlockedQuota;
		private string _clContactQuota;
		private string _favoritesQuota;
		private string _ringGroupLocalNumber;
		private string _ringGroupTollFreeNumber;
		private string _ringGroupName;
		private string _imageID;
		/// <summary>
		/// Becomes DateTime.MinValue when the native date text does not parse.
		/// </summary>
		private DateTime _imageDate;
		private string _userRegistrationDataRequired;

		/// <summary>
		/// Name is backed by _userName, while every other property's backing field matches its own
		/// name.
		/// </summary>
		public string Name
		{
			get { return this._userName; }
			set { this._userName = value; }
		}

		public string TollFreeNumber
		{
			get { return this._tollFreeNumber; }
			set { this._tollFreeNumber = value; }
		}

		public string LocalNumber
		{
			get { return this._localNumber; }
			set { this._localNumber = value; }
		}

		public string TordelorNumber
		{
			get { return this._tordelorNumber; }
			set { this._tordelorNumber = value; }
		}

		public string AssociatedPhone
		{
			get { return this._associatedPhone; }
			set { this._associatedPhone = value; }
		}

		public string CurrentPhone
		{
			get { return this._currentPhone; }
			set { this._currentPhone = value; }
		}

		public string Address1
		{
			get { return this._address1; }
			set { this._address1 = value; }
		}

		public string Address2
		{
			get { return this._address2; }
			set { this._address2 = value; }
		}

		public string City
		{
			get { return this._city; }
			set { this._city = value; }
		}

		public string State
		{
			get { return this._state; }
			set { this._state = value; }
		}

		public string ZipCode
		{
			get { return this._zipCode; }
			set { this._zipCode = value; }
		}

		public string Email
		{
			get { return this._email; }
			set { this._email = value; }
		}

		public string EmailMain
		{
			get { return this._emailMain; }
			set { this._emailMain = value; }
		}

		public string EmailPager
		{
			get { return this._emailPager; }
			set { this._emailPager = value; }
		}

		public string SignMailEnabled
		{
			get { return this._isSignMailEnabled; }
			set { this._isSignMailEnabled = value; }
		}

		public string MustCallCIR
		{
			get { return this._mustCallCIR; }
			set { this._mustCallCIR = value; }
		}

		public string CLAnsweredQuota
		{
			get { return this._clAnsweredQuota; }
			set { this._clAnsweredQuota = value; }
		}

		public string CLDialedQuota
		{
			get { return this._clDialedQuota; }
			set { this._clDialedQuota = value; }
		}

		public string CLMissedQuota
		{
			get { return this._clMissedQuota; }
			set { this._clMissedQuota = value; }
		}

		public string CLRedialQuota
		{
			get { return this._clRedialQuota; }
			set { this._clRedialQuota = value; }
		}

		public string CLBlockedQuota
		{
			get { return this._clBlockedQuota; }
			set { this._clBlockedQuota = value; }
		}

		public string CLContactQuota
		{
			get { return this._clContactQuota; }
			set { this._clContactQuota = value; }
		}

		public string FavoritesQuota
		{
			get { return this._favoritesQuota; }
			set { this._favoritesQuota = value; }
		}

		public string RingGroupLocalNumber
		{
			get { return this._ringGroupLocalNumber; }
			set { this._ringGroupLocalNumber = value; }
		}

		public string RingGroupTollFreeNumber
		{
			get { return this._ringGroupTollFreeNumber; }
			set { this._ringGroupTollFreeNumber = value; }
		}

		public string RingGroupName
		{
			get { return this._ringGroupName; }
			set { this._ringGroupName = value; }
		}

		public string ImageID
		{
			get { return this._imageID; }
			set { this._imageID = value; }
		}

		public DateTime ImageDate
		{
			get { return this._imageDate; }
			set { this._imageDate = value; }
		}

		public string UserRegistrationDataRequired
		{
			get { return this._userRegistrationDataRequired; }
			set { this._userRegistrationDataRequired = value; }
		}

		/// <summary>
		/// Every string is copied while the constructor runs, so the native block only has to stay
		/// valid for this call. Most fields sit 24 bytes apart: Address1, for example, is at 176,
		/// which is 128 + 2 × 24.
		/// </summary>
		public unsafe UserAccountInfo(CstiUserAccountInfo* userInfo)
		{
			{
				// Offsets are not read in order: Name at 0, TordelorNumber at 24, TollFreeNumber at
				// 48, LocalNumber at 72.
				sbyte* ptr1 = Module1.ask((std.fq*)(void*)userInfo);
				{
					string text = new string(ptr1);
					this.Name = text;
				}
				sbyte* ptr2 = Module1.ask((std.fq*)((byte*)userInfo + 48));
				{
					string text = new string(ptr2);
					this.TollFreeNumber = text;
				}
				sbyte* ptr3 = Module1.ask((std.fq*)((byte*)userInfo + 72));
				{
					string text = new string(ptr3);
					this.LocalNumber = text;
				}
				sbyte* ptr4 = Module1.ask((std.fq*)((byte*)userInfo + 24));
				{
					string text = new string(ptr4);
					this.TordelorNumber = text;
				}
				// The next read starts at 128, not 96, so this constructor reads nothing from
				// bytes 96 through 127.
				sbyte* ptr5 = Module1.ask((std.fq*)((byte*)userInfo + 128));
				{
					string text = new string(ptr5);
					this.AssociatedPhone = text;
				}
				sbyte* ptr6 = Module1.ask((std.fq*)((byte*)userInfo + 152));
				{
					string text = new string(ptr6);
					this.CurrentPhone = text;
				}
				sbyte* ptr7 = Module1.ask((std.fq*)((byte*)userInfo + 176));
				{
					string text = new string(ptr7);
					this.Address1 = text;
				}
				sbyte* ptr8 = Module1.ask((std.fq*)((byte*)userInfo + 200));
				{
					string text = new string(ptr8);
					this.Address2 = text;
				}
				sbyte* ptr9 = Module1.ask((std.fq*)((byte*)userInfo + 224));
				{
					string text = new string(ptr9);
					this.City = text;
				}
				sbyte* ptr10 = Module1.ask((std.fq*)((byte*)userInfo + 248));
				{
					string text = new string(ptr10);
					this.State = text;
				}
				sbyte* ptr11 = Module1.ask((std.fq*)((byte*)userInfo + 272));
				{
					string text = new string(ptr11);
					this.ZipCode = text;
				}
				sbyte* ptr12 = Module1.ask((std.fq*)((byte*)userInfo + 296));
				{
					string text = new string(ptr12);
					this.Email = text;
				}
				sbyte* ptr13 = Module1.ask((std.fq*)((byte*)userInfo + 320));
				{
					string text = new string(ptr13);
					this.EmailMain = text;
				}
				sbyte* ptr14 = Module1.ask((std.fq*)((byte*)userInfo + 344));
				{
					string text = new string(ptr14);
					this.EmailPager = text;
				}
				sbyte* ptr15 = Module1.ask((std.fq*)((byte*)userInfo + 368));
				{
					string text = new string(ptr15);
					this.SignMailEnabled = text;
				}
				sbyte* ptr16 = Module1.ask((std.fq*)((byte*)userInfo + 392));
				{
					string text = new string(ptr16);
					this.MustCallCIR = text;
				}
				// CLAnsweredQuota through CLContactQuota run from 416 to 536 in declaration order.
				// FavoritesQuota at 560 is read last, further down.
				sbyte* ptr17 = Module1.ask((std.fq*)((byte*)userInfo + 416));
				{
					string text = new string(ptr17);
					this.CLAnsweredQuota = text;
				}
				sbyte* ptr18 = Module1.ask((std.fq*)((byte*)userInfo + 440));
				{
					string text = new string(ptr18);
					this.CLDialedQuota = text;
				}
				sbyte* ptr19 = Module1.ask((std.fq*)((byte*)userInfo + 464));
				{
					string text = new string(ptr19);
					this.CLMissedQuota = text;
				}
				sbyte* ptr20 = Module1.ask((std.fq*)((byte*)userInfo + 488));
				{
					string text = new string(ptr20);
					this.CLRedialQuota = text;
				}
				sbyte* ptr21 = Module1.ask((std.fq*)((byte*)userInfo + 512));
				{
					string text = new string(ptr21);
					this.CLBlockedQuota = text;
				}
				sbyte* ptr22 = Module1.ask((std.fq*)((byte*)userInfo + 536));
				{
					string text = new string(ptr22);
					this.CLContactQuota = text;
				}
				sbyte* ptr23 = Module1.ask((std.fq*)((byte*)userInfo + 584));
				{
					string text = new string(ptr23);
					this.RingGroupLocalNumber = text;
				}
				// The offset jumps by 56 here, from 584 to 640, instead of the usual 24; from here
				// the 24-byte spacing goes on up to 736.
				sbyte* ptr24 = Module1.ask((std.fq*)((byte*)userInfo + 640));
				{
					string text = new string(ptr24);
					this.RingGroupTollFreeNumber = text;
				}
				sbyte* ptr25 = Module1.ask((std.fq*)((byte*)userInfo + 664));
				{
					string text = new string(ptr25);
					this.RingGroupName = text;
				}
				sbyte* ptr26 = Module1.ask((std.fq*)((byte*)userInfo + 688));
				{
					string text = new string(ptr26);
					this.ImageID = text;
				}
				sbyte* ptr27 = Module1.ask((std.fq*)((byte*)userInfo + 712));
				{
					DateTime imageDate = default(DateTime);
					// DateTime.TryParse uses the current culture; text that does not parse gives
					// DateTime.MinValue instead of throwing.
					imageDate = DateTime.TryParse(new string(ptr27), out DateTime parsed) ? parsed : DateTime.MinValue;
					this.ImageDate = imageDate;
				}
				sbyte* ptr28 = Module1.ask((std.fq*)((byte*)userInfo + 736));
				{
					string text = new string(ptr28);
					this.UserRegistrationDataRequired = text;
				}
				// Its offset of 560 lies between CLContactQuota (536) and RingGroupLocalNumber
				// (584). Each assignment stands alone, so reading it last changes no other
				// property.
				sbyte* ptr29 = Module1.ask((std.fq*)((byte*)userInfo + 560));
				{
					string text = new string(ptr29);
					this.FavoritesQuota = text;
				}
				// Keeps this object reachable until every read above has finished.
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Parses the quota string for the given list type. Any type the switch does not name falls
		/// through to CLContactQuota. int.TryParse leaves quota at 0 on failure, so null,
		/// non-numeric or out-of-range text gives 0. For example, "50" gives 50, " 50" also gives
		/// 50 because surrounding whitespace is allowed, and "5x" gives 0.
		/// </summary>
		internal int GetCallListQuota(CstiCallList.EType callListType)
		{
			int quota = 0;
			switch (callListType)
			{
				case CstiCallList.EType.eANSWERED:
					int.TryParse(this.CLAnsweredQuota, out quota);
					break;
				case CstiCallList.EType.eMISSED:
					int.TryParse(this.CLMissedQuota, out quota);
					break;
				case CstiCallList.EType.eDIALED:
					int.TryParse(this.CLDialedQuota, out quota);
					break;
				case CstiCallList.EType.eBLOCKED:
					int.TryParse(this.CLBlockedQuota, out quota);
					break;
				default:
					int.TryParse(this.CLContactQuota, out quota);
					break;
			}
			GC.KeepAlive(this);
			return quota;
		}
	}
}
