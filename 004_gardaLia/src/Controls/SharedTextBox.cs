using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using gardaLia.Views.Localization;

namespace gardaLia.Controls
{
	public class SharedTextBox : TextBox
	{
		public SharedTextBox()
		{
			// The WPF text box uses a command handler for the Paste command, which discards the pasted text if it's too long.
			// This allows us to capture the pasting event so that we can send the command up to its parent container.
			this.AddHandler(CommandManager.PreviewCanExecuteEvent, new CanExecuteRoutedEventHandler(this.CanExecute));
			DataObject.AddPastingHandler(this, this.OnPaste);

			this.Unloaded += SharedTextBox_Unloaded;
		}

		private void SharedTextBox_Unloaded(object sender, RoutedEventArgs e)
		{
			this.Unloaded -= SharedTextBox_Unloaded;
			isUnloaded = true;
		}

		/// <summary>
		/// The default of Int32.MaxValue means no paste limit.
		/// </summary>
		public static readonly DependencyProperty MaxPasteCharactersProperty = DependencyProperty.Register("MaxPasteCharacters", typeof(int), typeof(SharedTextBox), new PropertyMetadata(Int32.MaxValue));

		/// <summary>
		/// Represents the dependency property for the text that is shared between the local/remote user
		/// </summary>
		public static readonly DependencyProperty SharedTextProperty = DependencyProperty.Register("SharedText", typeof(string), typeof(SharedTextBox), new PropertyMetadata(String.Empty));

		/// <summary>
		/// Indicates whether this text box has unsent text in it
		/// </summary>
		public static readonly DependencyProperty HasTextProperty = DependencyProperty.Register("HasText", typeof(bool), typeof(SharedTextBox), new PropertyMetadata(false));

		public static readonly DependencyProperty SelectionEnabledProperty = DependencyProperty.Register("SelectionEnabled", typeof(bool), typeof(SharedTextBox), new PropertyMetadata(false));

		/// <summary>
		/// Gets or sets the shared used to identify the object.
		/// </summary>
		/// <returns>
		/// The text to use for sharing.  The default is an empty string ("").
		/// </returns>
		public String SharedText
		{
			get { return (String)GetValue(SharedTextProperty); }
			set { SetValue(SharedTextProperty, value); }
		}

		public bool HasText
		{
			get { return (bool)GetValue(HasTextProperty); }
			private set { SetValue(HasTextProperty, value); }
		}

		public int MaxPasteCharacters
		{
			get { return (int)GetValue(MaxPasteCharactersProperty); }
			set { SetValue(MaxPasteCharactersProperty, value); }
		}

		public bool SelectionEnabled
		{
			get { return (bool)GetValue(SelectionEnabledProperty); }
			set { SetValue(SelectionEnabledProperty, value); }
		}

		protected override void OnSelectionChanged(RoutedEventArgs e)
		{
			base.OnSelectionChanged(e);
			if (!SelectionEnabled)
			{
				// When selection is disabled the caret is pinned to the end of the text, so typing
				// only ever appends. The added-text logic in OnTextChanged relies on this.
				if (SelectionStart != Text.Length || SelectionLength != 0)
				{
					Select(Text.Length, 0);
				}
			}
		}

		protected override void OnTextChanged(TextChangedEventArgs e)
		{
			base.OnTextChanged(e);

			// Once unloaded, text changes are no longer forwarded as shared text.
			if(isUnloaded)
			{
				return;
			}

			foreach (var change in e.Changes)
			{
				var lengthAddedOrRemoved = change.AddedLength - change.RemovedLength;
				if (lengthAddedOrRemoved > 0)
				{
					// Added text is taken from the end of Text rather than from change.Offset,
					// which only holds while the caret stays at the end.
					SharedText = Text.Substring(Text.Length - lengthAddedOrRemoved, lengthAddedOrRemoved);
				}
				if (lengthAddedOrRemoved < 0)
				{
					// A line break can be two characters but is sent as a single backspace.
					// previousText is the text before this change, so the removed characters can
					// be read back from it.
					if (this.previousText.Substring(change.Offset, change.RemovedLength) == Environment.NewLine)
					{
						SharedText = new string(Enumerable.Repeat('\b', 1).ToArray());
					}
					else
					{
						// One backspace character is sent for each removed character.
						SharedText = new string(Enumerable.Repeat('\b', -lengthAddedOrRemoved).ToArray());
					}
				}
			}

			// SharedText carries only the latest delta, so HasText is worked out from the whole
			// Text.
			HasText = !String.IsNullOrEmpty(Text);
			previousText = Text;
			ScrollToEnd();
		}

		private string previousText;  //Used to detect whether a removed piece of text was a line break.
		private bool isUnloaded = false;

		/// <summary>
		/// Determines whether the paste command can be executed
		/// </summary>
		private void CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// Support pasting via keyboard shortcut (CTRL+V)
			if (e.Command == ApplicationCommands.Paste)
			{
				// The paste command is enabled only when the clipboard holds text and the box is
				// editable. The length limit is enforced later in OnPaste.
				string clipboardData = Clipboard.GetText();
				if (IsReadOnly == false && !String.IsNullOrEmpty(clipboardData))
				{
					// We can execute, call our custom WPF behaviour
					e.CanExecute = true;
				}
			}
		}

		/// <summary>
		/// Copies of data from the clipboard into the shared text box, if it won't exceed the maximum paste size
		/// </summary>
		private void OnPaste(object sender, DataObjectPastingEventArgs e)
		{
			var data = e.SourceDataObject;
			if (data.GetDataPresent(DataFormats.UnicodeText, true))
			{
				string pastedText = data.GetData(DataFormats.UnicodeText) as string;
				// A paste over the limit is cancelled as a whole rather than cut short, and the
				// user sees the pasted and allowed lengths.
				if (pastedText.Length > MaxPasteCharacters)
				{
					e.CancelCommand();
					NavigationPresenter.ShowError(String.Format(Localize.GetString(LocalizationNames.chat_pasteTooLong), pastedText.Length, MaxPasteCharacters));
				}
			}
		}
	}
}
