/*
 * Holds a native CErrorCodeLookup and a code-to-text dictionary. Both are static, so every
 * instance shares them, and the static constructor creates both once. Disposing any instance,
 * through either Dispose path, frees the lookup and empties the dictionary for all instances.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using gardaLia.Devices;
using Vp200Ui;

namespace gardaLia.Engine
{
	public partial class CoreError : IDisposable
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
			GC.SuppressFinalize(this);
		}

		private static unsafe CErrorCodeLookup* _lookupClass;

		private static readonly Dictionary<uint, string> _coreErrors;

		public static uint INVALID_PIN = 64U;

		private unsafe void ReleaseLookup()
		{
			// Nulling the pointer after the delete makes a second Dispose skip the release instead
			// of handing the same pointer to Native.delete twice.
			if (CoreError._lookupClass != null)
			{
				Native.delete((void*)CoreError._lookupClass, 1U);
				CoreError._lookupClass = null;
			}
			CoreError._coreErrors.Clear();
		}

		private void DisposeManaged()
		{
			this.ReleaseLookup();
		}

		static unsafe CoreError()
		{
			Dictionary<uint, string> dictionary = new Dictionary<uint, string>();
			CoreError._coreErrors = dictionary;
			if (CoreError._lookupClass == null)
			{
				CErrorCodeLookup* value = (CErrorCodeLookup*)Native.@new(1U);
				CoreError._lookupClass = value;
			}
		}
	}
}
