using System;
using gardaLia.Engine;

namespace gardaLia.Models
{
	/// <summary>
	/// Carries the call that left a slot (active or on hold) and the call that took its place;
	/// either may be null.
	/// </summary>
	public class CallChangedEventArgs : EventArgs
	{
		public CallChangedEventArgs(Call oldCall, Call newCall)
		{
			OldCall = oldCall;
			NewCall = newCall;
		}

		public Call OldCall { get; private set; }

		public Call NewCall { get; private set; }
	}
}
