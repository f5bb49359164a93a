/*
 * Builds the settings list of ring-group phones as templated ButtonEx rows. The rows are ordered
 * as the account's own number, then one row per group member, then empty "add" slots up to
 * MYPHONE_MEMBER_MAX. Every edit, remove or add click is held behind a password check. The clicked
 * action and its RingGroupInfo are stored in _editType and _editInfo, the password prompt is
 * shown, and MyPhonePasswordValidated replays the stored action once the password is accepted.
 * Unloading the panel resets that state, so each new load asks for the password again.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using gardaLia.Engine;
using gardaLia.Managers;
using gardaLia.Views.Localization;

namespace gardaLia
{
    public partial class MyPhoneGroupSettingsPanel : UserControl
    {
        /// <summary>
        /// Upper bound on group rows, counting members plus empty add slots; at or above it no add
        /// slots are drawn.
        /// </summary>
        private const int MYPHONE_MEMBER_MAX = 5;

        /// <summary>
        /// Stays false after a successful validation until Window_Unloaded, so later clicks in the
        /// same session skip the password prompt.
        /// </summary>
        public bool _promptPassword = true;
        public bool _populatedControls = false;

        /// <summary>
        /// The pending action and its target, kept so MyPhonePasswordValidated can repeat a click
        /// after the password prompt; add actions leave _editInfo untouched.
        /// </summary>
        private EditType _editType = EditType.None;
        private RingGroupInfo _editInfo = null;

        public MyPhoneGroupSettingsPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Populates the controls only on the first load, but rebuilds the list from
        /// CoreServicesModel's current account and ring-group data on every load.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!_populatedControls)
                populateControls();

            UserAccountInfo userAccountInfo = CoreServicesModel.UserAccountInfo;
            List<RingGroupInfo> ringGroupListItems = CoreServicesModel.RingGroupItemsGet();
            updateMyPhoneGroupListItems(userAccountInfo, ringGroupListItems);
        }

        /// <summary>
        /// Clears the validation state so the next load prompts again and cannot replay a stale
        /// action.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            _promptPassword = true;
            _editType = EditType.None;
            _editInfo = null;
        }

        /// <summary>
        /// Shows the _textInstructionsCIR text only in read-only display mode; updateControl calls
        /// this on every update, whatever _populatedControls holds.
        /// </summary>
        public void populateControls()
        {
            // Configure UI 
            if (CoreServicesModel.IsMyPhoneDisplayModeReadOnly)
            {
                _textInstructionsCIR.Visibility = Visibility.Visible;
            }
            else
            {
                _textInstructionsCIR.Visibility = Visibility.Collapsed;
            }

            _populatedControls = true;
        }

        public void updateControl(UserAccountInfo userAccountInfo, List<RingGroupInfo> ringGroupListItems)
        {
            populateControls();

            updateMyPhoneGroupListItems(userAccountInfo, ringGroupListItems);
        }

        public bool Save()
        {
            return true;
        }

        /// <summary>
        /// Drops every existing row before rebuilding, so repeated calls never duplicate rows.
        /// </summary>
        public void updateMyPhoneGroupListItems(UserAccountInfo userAccountInfo, List<RingGroupInfo> ringGroupListItems)
        {
            _stackPanelMyPhoneGroupList.Children.Clear();
            // Null and empty lists are treated the same way: no rows are added, and the settings
            // window, when one exists, is sent to its my-phone button view.
            if (ringGroupListItems != null && ringGroupListItems.Count > 0)
            {
                addMyPhoneNumberToList(userAccountInfo);

                addMyPhoneMembersToList(userAccountInfo, ringGroupListItems);

                // Passes the full member count, not the active count, so a group of 2 members
                // leaves 3 add slots.
                addAddPhoneButtonsToList(ringGroupListItems.Count);
            }
            else
            {
                if (NavigationPresenter._settingsWindow != null)
                {
                    NavigationPresenter._settingsWindow.navigateToMyPhoneButton();
                }
            }
        }

        /// <summary>
        /// Prefers the toll-free number, formatted, unless it is empty or the
        /// UseLocalNumberForCallerID setting is on; otherwise it shows the local number.
        /// </summary>
        private void addMyPhoneNumberToList(UserAccountInfo userAccountInfo)
        {
            ButtonEx myPhoneListItem = new ButtonEx();
            myPhoneListItem.Template = (ControlTemplate)App.Current.Resources["MyPhoneListItem"];

            string strMyPhoneNumber = Localize.GetString(LocalizationNames.Settings_MyPhone_MyPhoneNumber);
            strMyPhoneNumber += " ";
            if (!string.IsNullOrEmpty(userAccountInfo.RingGroupTollFreeNumber) &&
                (!PropertyManager.UseLocalNumberForCallerID.Value))
            {
                myPhoneListItem.Text3 = strMyPhoneNumber + TextUtilities.FormatDialString(userAccountInfo.RingGroupTollFreeNumber);
            }
            else
            {
                myPhoneListItem.Text3 = strMyPhoneNumber + TextUtilities.FormatDialString(userAccountInfo.RingGroupLocalNumber);
            }
            myPhoneListItem.Text2 = "0";
            myPhoneListItem.Focusable = false;
            _stackPanelMyPhoneGroupList.Children.Add(myPhoneListItem);
        }

        /// <summary>
        /// Counts active members first because the rounding choice for an active row depends on the
        /// whole group, not only on that row.
        /// </summary>
        private void addMyPhoneMembersToList(UserAccountInfo userAccountInfo, List<RingGroupInfo> ringGroupListItems)
        {
            // Get number of active members in ring group
            int groupMembers = 0;
            foreach (RingGroupInfo item in ringGroupListItems)
            {
                if (item.State == RingGroupMemberState.Active)
                {
                    groupMembers++;
                }
            }

            // Fill out with existing items
            foreach (RingGroupInfo item in ringGroupListItems)
            {
                ButtonEx myPhoneListItem = new ButtonEx();
                myPhoneListItem.Tag = item;
                myPhoneListItem.Template = (ControlTemplate)App.Current.Resources["MyPhoneListItem"];
                myPhoneListItem.Text3 = item.Description;
                if (CoreServicesModel.IsMyPhoneDisplayModeReadOnly)
                {
                    myPhoneListItem.ContentStringFormat = "0";
                }
                else
                {
                    myPhoneListItem.ContentStringFormat = "1";
                }

                // Rounding starts at 1 and drops to 0 in read-only mode, for the creator's row, or
                // for an active row when at most one member is active.
                myPhoneListItem.CornerRadius = new CornerRadius(1);
                if (CoreServicesModel.IsMyPhoneDisplayModeReadOnly || item.IsTheCreator)
                {
                    myPhoneListItem.CornerRadius = new CornerRadius(0);
                }

                switch (item.State)
                {
                    case RingGroupMemberState.Active:
                        myPhoneListItem.Text4 = "Active";
                        if (groupMembers <= 1)
                        {
                            // Single item currently .. single Rounding
                            myPhoneListItem.CornerRadius = new CornerRadius(0);
                        }
                        break;
                    case RingGroupMemberState.Pending:
                        myPhoneListItem.Text4 = Localize.GetString(LocalizationNames.Settings_MyPhone_PendingState);
                        break;
                    // Any state other than Active or Pending falls through to the invalid-state
                    // text.
                    default:
                    case RingGroupMemberState.Invalid:
                        myPhoneListItem.Text4 = Localize.GetString(LocalizationNames.Settings_MyPhone_InvalidState);
                        break;
                }

                // Add/Edit/Remove button
                if (ringGroupListItems.Count >= MYPHONE_MEMBER_MAX  || CoreServicesModel.IsMyPhoneDisplayModeReadOnly)
                {
                    if (item == ringGroupListItems[ringGroupListItems.Count - 1])
                    {
                        myPhoneListItem.Text2 = "2";
                    }
                    else
                    {
                        myPhoneListItem.Text2 = "1";
                    }
                }
                else
                {
                    myPhoneListItem.Text2 = "1";
                }

                // Add border for first item in list
                if ((!string.IsNullOrEmpty(item.LocalNumber) && (item.LocalNumber == userAccountInfo.LocalNumber)) ||
                    (!string.IsNullOrEmpty(item.TollFreeNumber) && (item.TollFreeNumber == userAccountInfo.TollFreeNumber)))
                {
                    myPhoneListItem.FirstButtonInList = true;
                }
                else
                {
                    myPhoneListItem.FirstButtonInList = false;
                }

                myPhoneListItem.Focusable = false;
                // Button wiring waits for Loaded because the template's named parts can only be
                // found after the template is applied.
                myPhoneListItem.Loaded += myPhoneListItem_Loaded;
                _stackPanelMyPhoneGroupList.Children.Add(myPhoneListItem);
            }
        }

        /// <summary>
        /// Draws nothing in read-only mode; otherwise it fills indexes from the member count up to
        /// MYPHONE_MEMBER_MAX - 1, and a full group draws no slots.
        /// </summary>
        private void addAddPhoneButtonsToList(int ringGroupListCount)
        {
            if (CoreServicesModel.IsMyPhoneDisplayModeReadOnly)
            {
                return;
            }

            for (var index = ringGroupListCount; index < MYPHONE_MEMBER_MAX; index++)
            {
                ButtonEx myPhoneListItem = new ButtonEx();
                myPhoneListItem.Template = (ControlTemplate)App.Current.Resources["MyPhoneListItem"];
                myPhoneListItem.StatusDotVisibility = Visibility.Hidden;

                // Example with 2 members: index 2 is the first slot and gets "4", index 3 gets
                // "1", and index 4 is the last slot and gets "2". With 4 members the single slot
                // at index 4 is both first and last and gets "3".
                if ((ringGroupListCount == index) &&
                    (index == MYPHONE_MEMBER_MAX - 1))
                {
                    myPhoneListItem.Text2 = "3";
                }
                else if (index == MYPHONE_MEMBER_MAX - 1)
                {
                    myPhoneListItem.Text2 = "2";
                }
                else if (ringGroupListCount == index)
                {
                    myPhoneListItem.Text2 = "4";
                }
                else
                {
                    myPhoneListItem.Text2 = "1";
                }

                myPhoneListItem.Focusable = false;
                myPhoneListItem.Loaded += new RoutedEventHandler(myPhoneListItemAdd_Loaded);
                _stackPanelMyPhoneGroupList.Children.Add(myPhoneListItem);
            }
        }

        /// <summary>
        /// Finds the edit and remove buttons in the row's template and copies the row's
        /// RingGroupInfo Tag onto them, because the click handlers read the target from the
        /// sender's Tag.
        /// </summary>
        void myPhoneListItem_Loaded(object sender, RoutedEventArgs e)
        {
            ButtonEx myPhoneListItem = sender as ButtonEx;
            ButtonEx buttonEdit = (ButtonEx)myPhoneListItem.Template.FindName("_buttonEdit", myPhoneListItem);
            buttonEdit.Click += new RoutedEventHandler(editButton_Click);
            buttonEdit.Tag = myPhoneListItem.Tag;

            ButtonEx buttonRemove = (ButtonEx)myPhoneListItem.Template.FindName("_buttonRemove", myPhoneListItem);
            buttonRemove.Click += new RoutedEventHandler(removeButton_Click);
            buttonRemove.Tag = myPhoneListItem.Tag;

        }

        /// <summary>
        /// Add slots carry no Tag; addButton_Click opens the phone-info view with null.
        /// </summary>
        private void myPhoneListItemAdd_Loaded(object sender, RoutedEventArgs e)
        {
            ButtonEx myPhoneListItem = sender as ButtonEx;
            ButtonEx buttonAdd = (ButtonEx)myPhoneListItem.Template.FindName("_buttonAdd", myPhoneListItem);
            buttonAdd.Click += new RoutedEventHandler(addButton_Click);
        }
        
        enum EditType { None, Add, Edit, Remove }
        /// <summary>
        /// Called after the password is accepted; it replays the stored click with a null sender,
        /// so the previously saved _editInfo is used.
        /// </summary>
        public void MyPhonePasswordValidated()
        {
            _promptPassword = false;
            switch (_editType)
            {
                case EditType.Edit:
                    editButton_Click(null, null);
                    break;
                case EditType.Remove:
                    removeButton_Click(null, null);
                    break;
                case EditType.Add:
                    addButton_Click(null, null);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Shows the password prompt again for the account's ring-group local number after a failed
        /// validation.
        /// </summary>
        public void MyPhonePasswordValidateError()
        {
            NavigationPresenter.ShowMyPhonePasswordValidate(CoreServicesModel.UserAccountInfo.RingGroupLocalNumber);
        }

        private void editButton_Click(object sender, RoutedEventArgs e)
        {
            _editType = EditType.Edit;
            // A null sender means a replay from MyPhonePasswordValidated, so the target chosen by
            // the original click is kept.
            if (sender != null)
            {
                _editInfo = ((sender as ButtonEx).Tag as RingGroupInfo);
            }

            // The first click only records the action and asks for the password; the real
            // navigation happens on the replay.
            if (_promptPassword)
            {
                NavigationPresenter.ShowMyPhonePasswordValidate(CoreServicesModel.UserAccountInfo.RingGroupLocalNumber);
                return;
            }

            NavigationPresenter.ShowMyPhonePhoneInfo(_editInfo); 
        }

        private void removeButton_Click(object sender, RoutedEventArgs e)
        {
            _editType = EditType.Remove;
            if (sender != null)
            {
                _editInfo = ((sender as ButtonEx).Tag as RingGroupInfo);
            }

            if (_promptPassword)
            {
                NavigationPresenter.ShowMyPhonePasswordValidate(CoreServicesModel.UserAccountInfo.RingGroupLocalNumber);
                return;
            }

            NavigationPresenter.ShowMyPhoneRemovePhone(_editInfo);
        }

        private void addButton_Click(object sender, RoutedEventArgs e)
        {
            _editType = EditType.Add;

            if (_promptPassword)
            {
                NavigationPresenter.ShowMyPhonePasswordValidate(CoreServicesModel.UserAccountInfo.RingGroupLocalNumber);
                return;
            }

            NavigationPresenter.ShowMyPhonePhoneInfo(null);
        }

        /// <summary>
        /// Records a telemetry click, then starts a call to the fixed number with the Emergency
        /// directory source.
        /// </summary>
        private void _buttonCallCIRMyPhone_Click(object sender, RoutedEventArgs e)
        {
            TelemetryManager.Instance.SettingItemClicked("myPhone Call Customer Care", "In Group", false);
            CallServicesModel.StartCall("18005550199", (DialSource)DirectorySource.Emergency, "");
        }
    }
}
