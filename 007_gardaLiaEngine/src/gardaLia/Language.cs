/*
 * Maps the Localizations enum to two-letter language codes.
 */
namespace gardaLia
{
	public class Language
	{
		public class ISO
		{
			public const string English = "EN";
			public const string Spanish = "ES";
		}

		public enum Localizations
		{
			English,
			Spanish
		}

		public const string Spanish = "Spanish";
		public const string English = "English";

		static string[] LocalizationMap = { "EN", "ES" };

		public static string Localize(Localizations local)
		{
			// Indexes by enum position, so English (0) gives "EN" and Spanish (1) gives "ES". Any
			// other value throws IndexOutOfRangeException.
			return LocalizationMap[(int)local];
		}

	}
}
