/*
 * Drives the SignMail navigation panel. It owns a message list, shows a details panel for
 * whichever message is selected, and offers commands to delete all or checked messages, open
 * greeting settings and compose a new message. The unviewed-count event from MessageServicesModel
 * feeds the overlay badge. Selecting the panel clears the list filter, turns off the message
 * light, records the view time and may warn once that storage is near its limit. Dispose detaches
 * the count and list handlers wired in the constructor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using Common;
using gardaLia.Dialogs;
using gardaLia.Engine;
using gardaLia.Managers;
using gardaLia.ViewModels.Interfaces;
using gardaLia.ViewModels.MainWindow;
using gardaLia.ViewModels.Settings;
using gardaLia.ViewModels.SignMail;
using gardaLia.Views;
using gardaLia.Views.Enumerations;
using gardaLia.Views.Localization;

namespace gardaLia.ViewModels.Phonebook
{
    public class SignMailPanelVM : PanelVM
    {
        public SignMailPanelVM(DetailsPanelVM defaultDetailsPanel) : base(defaultDetailsPanel)
        {
            Icon = IconTypes.SignMail;
            DisplayText = Localize.GetString(LocalizationNames.AllSignMail);
            AutomationID = "NavSignmail";

            CurrentList = new SignMailMessageListVM {FilterByType = null};

	        // Watching the list's SelectedItem changes is what keeps DetailsPanel in step with the
	        // selection.
	        CurrentList.PropertyChanged += CurrentList_PropertyChanged;

	        ClearVideosCommand     = new RelayCommand(ClearVideos, CanClearVideos);
            SetGreetingCommand     = new RelayCommand(SetGreeting);
            DeleteSignMailCommand  = new RelayCommand(DeleteSignMailItems);
            NewMessageCommand      = new BasicCommand(NewSignMailMessage);
            UserSettings           = EnabledUserSettingsVM.Instance;

            // Seeds the badge with the current count before subscribing, so the badge is right
            // even before the first update event arrives.
            MessageServicesModel_UpdateNewSignMailCount(MessageServicesModel.GetUnviewedSignMailCount());
            MessageServicesModel.UpdateNewSignMailCount += MessageServicesModel_UpdateNewSignMailCount;
        }

	    public EnabledUserSettingsVM UserSettings { get; set; }

	    private SignMailMessageListVM currentList;
	    public SignMailMessageListVM CurrentList
	    {
		    get { return currentList; }
		    set
		    {
			    currentList = value;
			    OnPropertyChanged("CurrentList");
		    }
	    }

	    public ICommand ClearVideosCommand { get; set; }

        public ICommand NewMessageCommand { get; private set; }

        private async void ClearVideos(object param)
        {
            TelemetryManager.Instance.SignMailUsage("Delete SignMails");

            var title = Localize.GetString(LocalizationNames.DeleteAllSignMailMessages);
            var message = Localize.GetString(LocalizationNames.RemoveAllMessagesCannotUndone);
            var confirmed = await MessageBoxEx.ShowConfirmation(message, title);
            if (confirmed)
            {
	            // Copied to a separate list first because RemoveItems changes CallList, while the
	            // loop that follows still needs the model of every removed item.
	            var cur = CurrentList.CallList.OfType<MessageListItemVM>().ToList();
	            CurrentList.RemoveItems(cur);
	            foreach (var curMli in cur)
	            {
		            MessageServicesModel.DeleteSignMail(curMli.Model);
	            }
	            // Selects the first remaining message, or null when none remain.
	            CurrentList.SelectedItem = CurrentList.CallList.OfType<MessageListItemVM>().FirstOrDefault();
            }
        }

        private bool CanClearVideos(object obj)
        {
	        // Enabled only when the list holds at least one message item; other entry types don't
	        // count.
	        return CurrentList.CallList.OfType<MessageListItemVM>().Count() > 0;
        }

        public ICommand SetGreetingCommand { get; set; }

        private void SetGreeting(object param)
        {
            NavigationPresenter.ShowSignMailGreetingSettings(false);
        }

	    public int MaxSignMailCount
	    {
		    get { return MessageService.GetMaxSignMailCount(); }
	    }

	    public ICommand DeleteSignMailCommand { get; set; }

	    /// <summary>
	    /// Detaches the static count event and the list handler, so neither keeps calling into a
	    /// disposed panel.
	    /// </summary>
	    public override void Dispose()
        {
            base.Dispose();
            MessageServicesModel.UpdateNewSignMailCount -= MessageServicesModel_UpdateNewSignMailCount;
		    CurrentList.PropertyChanged -= CurrentList_PropertyChanged;
        }

        void MessageServicesModel_UpdateNewSignMailCount(int messageCount)
        {
            // Example: 42 shows "42", while 100000 or more shows "*".
            OverlayText = messageCount < 100000 ? messageCount.ToString() : "*";
        }

        private async void DeleteSignMailItems(object param)
        {
            TelemetryManager.Instance.SignMailUsage("Delete SignMails - from list");

            // The parameter is expected to be the checked items. Anything other than an
            // ObservableCollection<object> is ignored, and so are entries that are not
            // MessageListItemVM.
            var items = param as System.Collections.ObjectModel.ObservableCollection<object>;
            if (items != null)
            {
                var checkedMessages = new List<MessageListItemVM>(items.OfType<MessageListItemVM>());
                if (checkedMessages.Count > 0)
                {
                    string title;
                    // With several items the title includes their count, for example 3 for three
                    // checked messages. A single item gets a fixed title.
                    if (checkedMessages.Count > 1)
                    {
                        title = string.Format(Localize.GetString(LocalizationNames.RemoveCheckedSignmailMessages), checkedMessages.Count());
                    }
                    else
                    {
                        if (checkedMessages[0] == null) return;
                        title = Localize.GetString(LocalizationNames.ConfirmDeleteSignmailVideoDetails);
                    }
                    var message = Localize.GetString(LocalizationNames.DeleteCannotUndone);

                    var confirmed = await MessageBoxEx.ShowConfirmation(title, message);
					if (confirmed)
					{
						// Every checked item leaves the list, but only items with a positive
						// ItemId are deleted through the service. The others are removed from view
						// only.
						CurrentList.RemoveItems(checkedMessages);
                        foreach (var message_ in checkedMessages)
                        {
                            if (message_.ItemId > 0)
                            {
                                MessageServicesModel.DeleteSignMail(message_.Model);
                            }
                        }
					}
                }
            }
        
        }

#region New SignMail

        private void NewSignMailMessage()
        {
            TelemetryManager.Instance.SignMailUsage("Send new SignMail");

            // When sending direct SignMail isn't allowed, nothing opens and no message is shown,
            // but usage has already been logged.
            if (CallServicesModel.CanSendDirectSignMail())
            {
                var child = new NewSignMailWindow();

                var vm = new NewDirectSignMailWindowVM();
                // The view model closes its own window through CloseRequested. ShowDialog blocks
                // until then, with the window owned by and centered on the main window.
                vm.CloseRequested += child.Close;
                child.DataContext = vm;

                child.Owner = MainWindowPresenter.MainWindow;
                child.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                child.ShowDialog();
            }
        }
#endregion

		
	    private void CurrentList_PropertyChanged(object sender, PropertyChangedEventArgs e)
	    {
		    if (e.PropertyName == "SelectedItem")
		    {
			    SetSelectedItem();
		    }
	    }

	    /// <summary>
	    /// Builds a new details panel for each selected message and clears the panel when none is
	    /// selected.
	    /// </summary>
	    private void SetSelectedItem()
	    {
		    if (CurrentList.SelectedMessageListItem != null)
		    {
			    DetailsPanel = new SignMailVideoDetailsPanelVM(CurrentList.SelectedMessageListItem);
		    }
		    else
		    {
			    DetailsPanel = null;
		    }
	    }

		internal override void OnSelectedChanged()
		{
			if (IsSelected)
			{
				// Runs only when the panel becomes selected, and clearing the filter shows the
				// full list each time.
				CurrentList.Filter = string.Empty;
				CheckSignMailWarning();
                Common.USBLight.USBLightControl.SetMessageLED(false);
                // The time is taken up front but stored only when at least one SignMail exists, so
                // an empty mailbox leaves the last view time unchanged.
                var newLastSignMailViewTime = DateTime.UtcNow;

				if (SignMailCount > 0)
				{
					PropertyManager.LastSignMailViewTime.Value = newLastSignMailViewTime;
				}
			}
		}

        private int SignMailCount
        {
            get { return MessageService.GetSignMailCount(); }
        }
        

#region Sign Mail Count Warning
		/// <summary>
		/// Set once the warning has been shown. Nothing here resets it, so each panel instance
		/// warns at most once.
		/// </summary>
		private bool warnUserSignMailCount;

        private async void CheckSignMailWarning()
        {
            // Warns above 85% of the limit and skips a zero limit, which would otherwise be a
            // divisor. Example: with a limit of 200, 171 messages (0.855) warn but 170 (0.85) do
            // not.
            if (!warnUserSignMailCount && MessageServicesModel.SignMailLimit != 0
                && ((float)SignMailCount / (float)MessageServicesModel.SignMailLimit) > .85)
            {
                warnUserSignMailCount = true;
                string s = String.Format(Localize.GetString(LocalizationNames.SignMailLimitWarning),
					Convert.ToString(SignMailCount), Convert.ToString(MessageServicesModel.SignMailLimit));
                // At or over the limit, the limit-reached text replaces the near-limit message.
                if (SignMailCount >= MessageServicesModel.SignMailLimit)
                {
                    s = Localize.GetString(LocalizationNames.SignMailLimitReached);
                }
                var title = Localize.GetString(LocalizationNames.SignMailReminder);
                await MessageBoxEx.ShowError(s, title);
            }
        }
#endregion
    }
}
