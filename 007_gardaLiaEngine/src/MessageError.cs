/*
 * Keeps one native CErrorCodeLookup, obtained through Native.@new, and a uint-keyed message
 * dictionary, both static and shared across all MessageError instances. ReleaseLookup is the
 * single teardown step whether Dispose runs with disposing true or false.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using gardaLia.Devices;
using Vp200Ui;

namespace gardaLia.Engine
{
	public partial class MessageError : IDisposable
	{
		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.DisposeManaged();
				return;
			}
			this.ReleaseLookup();
		}

		public void Dispose()
		{
			this.Dispose(true);
			// SuppressFinalize comes after the release, so the runtime skips finalization for an
			// object whose shared state is already torn down.
			GC.SuppressFinalize(this);
		}

		private static unsafe CErrorCodeLookup* _lookupClass;

		private static readonly Dictionary<uint, string> _messageErrors;

		private unsafe void ReleaseLookup()
		{
			if (MessageError._lookupClass != null)
			{
				Native.delete((void*)MessageError._lookupClass, 1U);
				MessageError._lookupClass = null;
			}
			MessageError._messageErrors.Clear();
		}

		private void DisposeManaged()
		{
			this.ReleaseLookup();
		}

		static unsafe MessageError()
		{
			Dictionary<uint, string> dictionary = new Dictionary<uint, string>();
			MessageError._messageErrors = dictionary;
			if (MessageError._lookupClass == null)
			{
				CErrorCodeLookup* value = (CErrorCodeLookup*)Native.@new(1U);
				MessageError._lookupClass = value;
			}
		}
	}
}
