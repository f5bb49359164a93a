using System;
using Common.ViewModels;

namespace gardaLia.ViewModels.Settings
{
	/// <summary>
	/// A settings category whose content view model is built on first use of Content, so a page
	/// the user never opens is neither built nor saved.
	/// </summary>
	public class ContentSettingsCategoryVM<T> : SettingsCategory where T : ViewModelBase
	{
		private readonly Func<T> _factory;
		private T _content;

		public ContentSettingsCategoryVM(Func<T> factory)
		{
			_factory = factory;
		}

		public bool IsInitialized => _content != null;

		public T Content
		{
			get
			{
				if (_content == null)
				{
					_content = _factory();
					OnPropertyChanged("Content");
				}
				return _content;
			}
		}

		public override void Dispose()
		{
			base.Dispose();
			_content?.Dispose();
			_content = null;
		}

		public override string ToString()
		{
			return Description;
		}
	}
}
