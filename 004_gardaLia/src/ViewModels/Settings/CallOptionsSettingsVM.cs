using gardaLia.Views.Localization;

namespace gardaLia.ViewModels.Settings
{
	/// <summary>
	/// The Calls page. It holds the voice carry-over settings and saves through them.
	/// </summary>
	public class CallOptionsSettingsVM : SettingsCategory
	{
		public CallOptionsSettingsVM()
		{
			Vco = new VcoVM();
		}

		public VcoVM Vco { get; private set; }

		/// <summary>
		/// False when the callback number fails validation; the page then stays open.
		/// </summary>
		public bool Save()
		{
			return Vco.Save();
		}

		public override void Dispose()
		{
			base.Dispose();
			Vco.Dispose();
		}

		public override string ToString()
		{
			return Localize.GetString(LocalizationNames.Label_VCO);
		}
	}
}
