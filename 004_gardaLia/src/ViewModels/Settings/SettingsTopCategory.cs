/*
 * Settings category that owns a list of subcategories and expands when selected. A static field
 * shared by every instance remembers the last selected top category, and selecting a different one
 * collapses it, keeping one expanded through this path. Changing SelectedCategory raises a
 * protected event for subclasses before the property notification.
 */
#region using

using Common.ViewModels;

#endregion using

namespace gardaLia.ViewModels.Settings
{
	public abstract class SettingsTopCategory : SettingsCategory
	{
		/// <summary>
		/// Static, so shared across all subclasses, not per type.
		/// </summary>
		private static SettingsTopCategory selectedTopCategory = null;

		private ViewModelCollection<SettingsCategory> _subcategories;
		private bool _isExpanded;
		private SettingsCategory _selectedCategory;

		public SettingsTopCategory() : base()
		{
			Subcategories = new ViewModelCollection<SettingsCategory>();
		}

		public ViewModelCollection<SettingsCategory> Subcategories
		{
			get { return _subcategories; }

			set
			{
				if (_subcategories != value)
				{
					_subcategories = value;
					OnPropertyChanged("Subcategories");
				}
			}
		}

		public bool IsExpanded
		{
			get { return _isExpanded; }

			set
			{
				if (_isExpanded != value)
				{
					_isExpanded = value;
					OnPropertyChanged("IsExpanded");
				}
			}
		}

		public SettingsCategory SelectedCategory
		{
			get { return _selectedCategory; }

			set
			{
				if (_selectedCategory != value)
				{
					_selectedCategory = value;
					// Does nothing when no handler is attached.
					SelectedCategoryChanged?.Invoke(_selectedCategory);
					OnPropertyChanged("SelectedCategory");
				}
			}
		}

		protected override void OnSelected()
		{
			IsExpanded = true;
			// Reselecting the current one skips the collapse, so it stays expanded.
			if (selectedTopCategory != this)
			{
				if (selectedTopCategory != null)
				{
					selectedTopCategory.IsExpanded = false;
				}
				selectedTopCategory = this;
			}
		}
		
		protected event System.Action<SettingsCategory> SelectedCategoryChanged;
	}
}
