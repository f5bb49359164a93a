/*
 * Stores a DateTime setting as a whole number of seconds since 1970-01-01 00:00:00, using the
 * Int64 get and set calls inherited from CoreProperty. Reads turn the stored seconds back into a
 * DateTime. Writes convert and store only when the value changes or no entry exists yet.
 * SendDefaultToCore writes the default only when the entry is missing.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using WillowPM;

namespace gardaLia.Engine
{
	public class DateTimeProperty : CoreProperty
	{
		private readonly DateTime _defaultValue;

		/// <summary>
		/// Seeds the core with the default only when nothing is stored yet, so an existing value is
		/// never overwritten, and Send runs only on that seeding path.
		/// </summary>
		internal override void SendDefaultToCore()
		{
			bool found = false;
			getInt64Value(ref found);
			if (!found)
			{
				DateTime dateTime = _defaultValue;
				DateTime dateTime2 = dateTime;
				long num = ConvertToSecondsSinceEpoch(dateTime2);
				setInt64Value(num);
				Send();
			}
		}

		public DateTimeProperty(string propertyName, PropertyType type, DateTime defaultValue, WillowPM.PropertyManager.EStorageLocation location)
			: base(propertyName, type, location)
		{
			_defaultValue = defaultValue;
		}

		public DateTimeProperty(string propertyName, PropertyType type, DateTime defaultValue)
			: base(propertyName, type)
		{
			_defaultValue = defaultValue;
		}

		private void DisposeManagedResources()
		{
		}

		public DateTime Value
		{
			get
			{
				bool found = false;
				DateTime dateTime = _defaultValue;
				DateTime dateTime2 = dateTime;
				_ = dateTime2.Ticks;
				long seconds = getInt64Value(ref found);
				return ConvertFromSecondsSinceEpoch(seconds);
			}
			set
			{
				// Also writes when the entry is absent, so assigning a value equal to what the
				// getter returns still creates the stored entry and raises the local change.
				if (Value != value || !Exists)
				{
					long num = ConvertToSecondsSinceEpoch(value);
					setInt64Value(num);
					raiseLocalPropertyChanged();
				}
			}
		}

		public DateTime DefaultValue => _defaultValue;

		public override bool Exists
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				bool found = false;
				getInt64Value(ref found);
				return found;
			}
		}

		private DateTime ConvertFromSecondsSinceEpoch(long seconds)
		{
			// 10,000,000 ticks of 100 ns make one second. For example, a stored 86400 gives
			// 1970-01-02 00:00:00 with Kind Unspecified.
			TimeSpan timeSpan = new TimeSpan(seconds * 10000000);
			DateTime dateTime = new DateTime(1970, 1, 1).Add(timeSpan);
			GC.KeepAlive(this);
			return dateTime;
		}

		private long ConvertToSecondsSinceEpoch(DateTime time)
		{
			DateTime dateTime = new DateTime(1970, 1, 1, 0, 0, 0);
			TimeSpan timeSpan = time - dateTime;
			// The cast truncates toward zero and drops fractions, so 1970-01-01 00:00:01.9 stores
			// 1. Times before 1970 give negative counts.
			long totalSeconds = (long)timeSpan.TotalSeconds;
			GC.KeepAlive(this);
			return totalSeconds;
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					DisposeManagedResources();
					return;
				}
				finally
				{
					// In finally, so base.Dispose(true) still runs after the return in try, or if
					// DisposeManagedResources throws.
					base.Dispose(true);
				}
			}
			base.Dispose(false);
		}
	}
}
