/*
 * Holds an emergency street address as five strings. They are either set through the properties or
 * copied once from a native vpe.Address block by the internal pointer constructor.
 */
using System;

namespace gardaLia.Engine
{
	public class EmergencyAddress
	{
		private string _address;
		private string _address2;
		private string _city;
		private string _state;
		private string _zip;

		public string Address
		{
			get { return this._address; }
			set { this._address = value; }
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

		public string Zip
		{
			get { return this._zip; }
			set { this._zip = value; }
		}

		/// <summary>
		/// Reads offsets 0, 24, 48, 72 and 96, in that order, into Address, Address2, City, State
		/// and Zip. Each address goes through Module1.ask, and new string copies the returned
		/// null-terminated text, so no property keeps pointing into native memory.
		/// </summary>
		internal unsafe EmergencyAddress(vpe.Address* address)
		{
			{
				sbyte* ptr1 = Module1.ask((std.fq*)(void*)address);
				{
					string text = new string(ptr1);
					this.Address = text;
				}
				sbyte* ptr2 = Module1.ask((std.fq*)((byte*)address + 24));
				{
					string text = new string(ptr2);
					this.Address2 = text;
				}
				sbyte* ptr3 = Module1.ask((std.fq*)((byte*)address + 48));
				{
					string text = new string(ptr3);
					this.City = text;
				}
				sbyte* ptr4 = Module1.ask((std.fq*)((byte*)address + 72));
				{
					string text = new string(ptr4);
					this.State = text;
				}
				sbyte* ptr5 = Module1.ask((std.fq*)((byte*)address + 96));
				{
					string text = new string(ptr5);
					this.Zip = text;
				}
				GC.KeepAlive(this);
			}
		}

		public EmergencyAddress()
		{
		}
	}
}
