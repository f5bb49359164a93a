/*
 * Manages the static native CErrorCodeLookup and state-notification dictionary that all
 * StateNotifyError objects share; the static constructor sets both up once.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using gardaLia.Devices;
using Vp200Ui;

namespace gardaLia.Engine
{
	public partial class StateNotifyError : IDisposable
	{
		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose(bool disposing)
		{
			// Both branches end in ReleaseLookup; the managed branch only goes through
			// DisposeManaged first.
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
			GC.SuppressFinalize(this);
		}

		private static unsafe CErrorCodeLookup* _lookupClass;

		private static readonly Dictionary<uint, string> _stateNotifyErrors;

		private unsafe void ReleaseLookup()
		{
			if (StateNotifyError._lookupClass != null)
			{
				Native.delete((void*)StateNotifyError._lookupClass, 1U);
				StateNotifyError._lookupClass = null;
			}
			// Clear runs even when the pointer is already null, so repeated calls leave the table
			// empty.
			StateNotifyError._stateNotifyErrors.Clear();
		}

		private void DisposeManaged()
		{
			this.ReleaseLookup();
		}

		/// <summary>
		/// The static constructor runs only once, so after any Dispose the lookup stays null and is
		/// not allocated again.
		/// </summary>
		static unsafe StateNotifyError()
		{
			Dictionary<uint, string> dictionary = new Dictionary<uint, string>();
			StateNotifyError._stateNotifyErrors = dictionary;
			if (StateNotifyError._lookupClass == null)
			{
				CErrorCodeLookup* value = (CErrorCodeLookup*)Native.@new(1U);
				StateNotifyError._lookupClass = value;
			}
		}
	}
}
