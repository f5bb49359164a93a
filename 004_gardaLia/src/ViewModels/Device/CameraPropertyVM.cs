/*
 * Wraps one camera property for a settings view. Reads and writes go straight to the property, and
 * change notices are raised only when a value actually differs. The constructor records the
 * starting value and auto flag.
 */
using System;
using Common.ViewModels;
using gardaLia.Devices;
using gardaLia.Views.Localization;

namespace gardaLia.ViewModels.Device
{
	/// <summary>
	/// One adjustable camera control or video quality property. Changes go to the camera at once;
	/// OriginalValue is what the property held when the window opened, for Restore.
	/// </summary>
	public class CameraPropertyVM : ViewModelBase
	{
		private readonly CameraProperty _property;

		public CameraPropertyVM(CameraProperty property)
		{
			_property = property;
			OriginalValue = property.Value;
			OriginalAuto = property.Auto;
			// The localization key is the subclass prefix plus the property type, for example
			// "CameraControl" followed by the type name. A property of any other subclass gives an
			// empty key.
			string type = property is CameraControlProperty control ? "CameraControl" + control.PropertyType
				: property is CameraVideoProperty video ? "VideoQuality" + video.PropertyType : "";
			// When no matching key exists, the raw key string becomes the name.
			Name = Enum.TryParse(type, out LocalizationNames name) ? Localize.GetString(name) : type;
			// A key that exists but has empty text also falls back to the raw key.
			if (string.IsNullOrEmpty(Name))
				Name = type;
		}

		public string Name { get; private set; }
		public int OriginalValue { get; private set; }
		public bool OriginalAuto { get; private set; }
		public int Minimum => _property.Min;
		public int Maximum => _property.Max;
		public bool CanAuto => _property.CanAuto;

		public int CurrentValue
		{
			get => _property.Value;
			set
			{
				if (_property.Value != value)
				{
					// The change goes through SetValue. The equality check above skips both the
					// call and the notice when the value is unchanged.
					_property.SetValue(value);
					OnPropertyChanged("CurrentValue");
				}
			}
		}

		public bool IsAuto
		{
			get => _property.Auto;
			set
			{
				if (_property.Auto != value)
				{
					_property.Auto = value;
					OnPropertyChanged("IsAuto");
				}
			}
		}

		public void SetDefault()
		{
			// Goes through the setter, so the default is sent to the camera and announced like any
			// other change.
			CurrentValue = _property.Default;
		}
	}
}
