/*
 * Wraps each saved text in an item the user edits, adds or removes. Confirm drops blank texts and
 * hands the rest, in order, to SaveAll, then raises Saved and CloseRequested. Cancel only asks to
 * close, so edits made in the items are not stored.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Common;
using Common.ViewModels;
using gardaLia.ViewModels.Interfaces;

namespace gardaLia.ViewModels.SharedText
{
	/// <summary>
	/// Edits the user's saved texts (the quick picks of the in-call shared-text menu): up to
	/// MAX_NUMBER_SAVED_TEXT texts of at most MAX_SAVED_TEXT_LENGTH characters. Confirm stores them
	/// and raises Saved; blank texts are dropped.
	/// </summary>
	public class SavedTextEditorVM : ViewModelBase, IConfirmCancel
	{
		public SavedTextEditorVM()
		{
			SavedTexts = new ObservableCollection<SavedTextItemVM>(
				CoreServicesModel.SavedTextSettings.GetAll().Select(text => new SavedTextItemVM(text)));
			// New items start empty. If the maximum is N, Add is disabled once the list holds N
			// items.
			AddCommand = new RelayCommand(x => SavedTexts.Add(new SavedTextItemVM(string.Empty)), x => CanAdd);
			// A null item cannot be removed.
			RemoveCommand = new RelayCommand<SavedTextItemVM>(item => SavedTexts.Remove(item), item => item != null);
		}

		public event Action CloseRequested;

		public event Action Saved;

		public ObservableCollection<SavedTextItemVM> SavedTexts { get; private set; }

		public ICommand AddCommand { get; private set; }

		public ICommand RemoveCommand { get; private set; }

		public int MaxTextLength
		{
			get { return CoreServicesModel.SavedTextSettings.MAX_SAVED_TEXT_LENGTH; }
		}

		public bool CanAdd
		{
			get { return SavedTexts.Count < CoreServicesModel.SavedTextSettings.MAX_NUMBER_SAVED_TEXT; }
		}

		public void Confirm(object param)
		{
			// Blank or whitespace-only texts are filtered out here, so added but unfilled items
			// vanish on save.
			CoreServicesModel.SavedTextSettings.SaveAll(SavedTexts.Select(item => item.Text).Where(text => !string.IsNullOrWhiteSpace(text)));
			// Saved fires before CloseRequested, so listeners can reload before the editor closes.
			Saved?.Invoke();
			CloseRequested?.Invoke();
		}

		public bool CanConfirm(object param)
		{
			// A null Text counts as length 0.
			return SavedTexts.Count <= CoreServicesModel.SavedTextSettings.MAX_NUMBER_SAVED_TEXT
				   && SavedTexts.All(item => (item.Text ?? string.Empty).Length <= MaxTextLength);
		}

		public void Cancel(object param)
		{
			CloseRequested?.Invoke();
		}

		public bool CanCancel(object param)
		{
			// Cancelling is always possible, even when Confirm is disabled.
			return true;
		}

		public class SavedTextItemVM : ViewModelBase
		{
			private string _text;

			public SavedTextItemVM(string text)
			{
				_text = text;
			}

			public string Text
			{
				get { return _text; }
				set
				{
					// Notifies only when the text actually changes.
					if (_text != value)
					{
						_text = value;
						OnPropertyChanged(nameof(Text));
					}
				}
			}
		}
	}
}
