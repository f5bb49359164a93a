using System;
using System.Linq;

namespace gardaLia
{
	public static class EnumExtensions
	{
		/// <summary>
		/// Whether the value is one of the given values, as in state.In(CallState.ACTIVE, CallState.HoldLocal).
		/// </summary>
		public static bool In<T>(this T value, params T[] values) where T : Enum
		{
			return values.Contains(value);
		}
	}
}
