/*
 * Base view model for one entry in a settings list, holding a description, an icon and a selection
 * flag, each raising a change notification when it actually changes. Setting IsSelected runs the
 * overridable OnSelected hook on selection, then IsSelectedChanged, then the property
 * notification. Derived classes report edits through OnSettingChanged, which logs telemetry before
 * notifying. Validation accepts every property.
 */
#region using

using System.Runtime.CompilerServices;
using Common;
using gardaLia.Engine;
using System.Collections.Generic;
using gardaLia.Managers;
using gardaLia.Views.Enumerations;

#endregion using

namespace gardaLia.ViewModels.Settings
{
	public abstract class SettingsCategory : ValidatableVM
	{
		private string _description;
		private IconTypes _icon;
		private bool _isSelected; 
		
		/// <summary>
		/// Passes an empty name list to the validation base.
		/// </summary>
		public SettingsCategory() : base(new string[0])
		{
		}

		public SettingsCategory(IEnumerable<string> propertyNames) : base(propertyNames)
		{
		}

		public string Description
		{
			get => _description;

			set
			{
				if (_description != value)
				{
					_description = value;
					OnPropertyChanged("Description");
				}
			}
		}

		public IconTypes Icon
		{
			get => _icon;

			set
			{
				if (_icon != value)
				{
					_icon = value;
					OnPropertyChanged("Icon");
				}
			}
		}

		public bool IsSelected
		{
			get => _isSelected;

			set
			{
				if (_isSelected != value)
				{
					_isSelected = value;
					// OnSelected runs only on selection, but IsSelectedChanged fires on
					// deselection too, carrying false.
					if (value)
					{
						OnSelected();
					}
					UIBoundary.SafeInvoke(IsSelectedChanged, new object[] { value });
					OnPropertyChanged("IsSelected");
				}
			}
		}

		protected virtual void OnSelected()
		{
		}

		public event System.Action<bool> IsSelectedChanged;

		/// <summary>
		/// Logs under the CoreProperty's Name instead of the calling member's name.
		/// </summary>
		protected void OnSettingChanged(string value, CoreProperty property, [CallerMemberName] string propertyName = "",
			bool hideValue = false)
		{
			OnSettingChanged(value, propertyName, property.Name, hideValue);
		}


		/// <summary>
		/// Both names default to the calling member, so a setter named Volume logs and notifies as
		/// Volume.
		/// </summary>
		protected void OnSettingChanged(string value, [CallerMemberName] string propertyName = "",
			[CallerMemberName] string loggingName = "", bool hideValue = false)
		{
			TelemetryManager.Instance.SettingItemClicked(loggingName, value, hideValue);
			OnPropertyChanged(propertyName);
		}

		protected override bool IsPropertyValid(string propertyName)
		{
			return true;
		}

		protected override string GetErrorMessage(string propertyName)
		{
			return null;
		}
	}
}
