/*
 * Drives the panel that shows the user's own camera state, a title and a list of recent call
 * items. Several sources feed into BuildRecentCallList: call history collection changes, a shared
 * feature property, interface mode changes, and contact add, change or remove events.
 * BuildRecentCallList only reschedules a one-shot timer; the timer callback then rebuilds the
 * whole list and replaces RecentCalls. The list's content depends on the interface mode: default
 * contacts in VPI mode, recent calls when the mode allows a details view, and otherwise nothing.
 * Handlers subscribed in the constructor are removed in Dispose.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Threading;
using gardaLia.Engine;
using gardaLia.Managers;
using gardaLia.ViewModels.Interfaces;
using gardaLia.ViewModels.Phonebook;
using gardaLia.ViewModels.Settings;
using gardaLia.Views.Localization;
using gardaLia.Yelp.ViewModels;
using Common.ViewModels;
using gardaLia.Views.Enumerations;

namespace gardaLia.ViewModels.MainWindow
{
    public class MyCameraPanelVM : DetailsPanelVM
    {
        #region Fields
        private VideoStatus _localVideoStatus;
        private PhotoVM _defaultPhoto;
        private string _panelTitle;
        private UserVM _user;
        private ViewModelCollection<RecentCallResultItem> _recentCalls;
        /// <summary>
        /// One-shot timer that debounces list rebuilds. Its callback runs on a thread-pool thread,
        /// not on the thread that scheduled it.
        /// </summary>
        private Timer BuildCallListTimer;
        #endregion

        #region Construction/Destruction

        public MyCameraPanelVM()
        {
            // User is assigned before UpdateTitle because the VPI, TordelorOnly and CatChannel
            // modes read User.CallerID.
            User = App.Current.AppVM.User;
            RecentCalls = new ViewModelCollection<RecentCallResultItem>();
            LocalVideoStatus = ConferenceManager.GetVideoPrivacy() ? VideoStatus.PRIVACY_MODE : VideoStatus.Idle;
            UpdateTitle(EnabledUserSettingsVM.Instance.UserInterfaceMode);
            // Created before the handlers below are subscribed, because each handler calls
            // BuildRecentCallList, which uses this timer. The first build runs 200 ms after
            // construction and does not repeat.
            BuildCallListTimer = new Timer(BuildRecentCallListTick, null, 200, Timeout.Infinite);

            CallListManager.Instance.CallHistory.ListItems.CollectionChanged += CallHistoryChanged;
            PropertyManager.SpanishFeatures.PropertyChanged += SpanishFeatures_PropertyChanged;

            EnabledUserSettingsVM.Instance.UserInterfaceModeChanged += OnInterfaceModeChanged;
            CoreService.UserAccountInfoReceived += OnUserAccountInfoReceived;

            CoreService.ContactItemAdd += OnContactChanged;
            CoreService.ContactItemChanged +=  OnContactChanged;
            CoreService.ContactItemRemove += OnContactChanged;
        }

        /// <summary>
        /// Ignores the item id. Any contact add, change or removal triggers a full rebuild, because
        /// recent items carry contact names and photos.
        /// </summary>
        private void OnContactChanged(string itemIdString)
        {
            BuildRecentCallList();
        }
        #endregion

        #region Properties
        public UserVM User
        {
            get { return _user; }
            set
            {
                if (_user != value)
                {
                    _user = value;
                    OnPropertyChanged(nameof(User));
                }
            }
        }

        public bool IsInDebugMode => PropertyManager.IsDebugMode;

        public VideoStatus LocalVideoStatus
        {
            get { return _localVideoStatus; }
            set
            {
                if (_localVideoStatus != value)
                {
                    _localVideoStatus = value;
                    OnPropertyChanged(nameof(LocalVideoStatus));
                }
            }
        }

        public ViewModelCollection<RecentCallResultItem> RecentCalls
        {
            get { return _recentCalls; }
            set
            {
                if (_recentCalls != value)
                {
                    _recentCalls = value;
                    OnPropertyChanged(nameof(RecentCalls));
                }
            }
        }

        public string PanelTitle
        {
            get { return _panelTitle; }
            set
            {
                if (_panelTitle != value)
                {
                    _panelTitle = value;
                    OnPropertyChanged(nameof(PanelTitle));
                }
            }
        }
        #endregion

        #region Event Handlers
        private void CallHistoryChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            BuildRecentCallList();
        }

        private void SpanishFeatures_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            BuildRecentCallList();
        }

        private void OnInterfaceModeChanged(InterfaceMode interfaceMode)
        {
            UpdateTitle(interfaceMode);
            BuildRecentCallList();
        }

        /// <summary>
        /// Default and Connecting show the localized direct-caller title, and the three listed
        /// modes show the user's caller ID. Any other mode shows the localized camera title.
        /// </summary>
        private void UpdateTitle(InterfaceMode interfaceMode)
        {
            switch (interfaceMode)
            {
                case InterfaceMode.Default:
                case InterfaceMode.Connecting:
                    PanelTitle = Localize.GetString(LocalizationNames.sMain_DirectCallerTitle);
                    break;

                case InterfaceMode.VPI:
                case InterfaceMode.TordelorOnly:
                case InterfaceMode.CatChannel:
                    PanelTitle = User.CallerID;
                    break;

                default:
                    PanelTitle = Localize.GetString(LocalizationNames.sMain_MyCameraTitle);
                    break;
            }
        }

        private void OnUserAccountInfoReceived(UserAccountInfo userAccountInfo)
        {
            // Ignores the received info and recomputes the title from the interface mode held by
            // PropertyManager.
            UpdateTitle(PropertyManager.UserInterfaceMode.Value);
        }
        #endregion

        #region Methods

        public override void Dispose()
        {
            base.Dispose();

            // Unsubscribe events
            CallListManager.Instance.CallHistory.ListItems.CollectionChanged -= CallHistoryChanged;
            PropertyManager.SpanishFeatures.PropertyChanged -= SpanishFeatures_PropertyChanged;

            EnabledUserSettingsVM.Instance.UserInterfaceModeChanged -= OnInterfaceModeChanged;
            CoreService.UserAccountInfoReceived -= OnUserAccountInfoReceived;

            CoreService.ContactItemAdd -= OnContactChanged;
            CoreService.ContactItemChanged -= OnContactChanged;
            CoreService.ContactItemRemove -= OnContactChanged;
        }

        /// <summary>
        /// Debounce: each call pushes the single firing 300 ms into the future. A burst of events,
        /// for example five changes 100 ms apart, produces one rebuild 300 ms after the last.
        /// </summary>
        private void BuildRecentCallList()
        {
            BuildCallListTimer.Change(300, Timeout.Infinite);
        }

        /// <summary>
        /// Builds into a local list and assigns a new collection once, so bindings see a single
        /// RecentCalls change rather than per-item updates. VPI mode lists default contacts. Other
        /// modes list recent calls only if they allow a details view; otherwise the result is
        /// empty.
        /// </summary>
        private void BuildRecentCallListTick(object state)
        {
            var list = new System.Collections.Generic.List<RecentCallResultItem>();
                
            if (EnabledUserSettingsVM.Instance.UserInterfaceMode == InterfaceMode.VPI)
            {
                foreach (var contact in CallListManager.Instance.ContactList.DefaultContacts)
                {
                    list.Add(BuildRecentItem(contact));
                }
            }
            else if (EnabledUserSettingsVM.Instance.InterfaceModeAllowsDetailsView)
            {
                foreach (var callItem in CallListManager.Instance.CallHistory.RecentCalls)
                {
                    list.Add(BuildRecentItem(callItem));
                }
            }

            this.RecentCalls = new ViewModelCollection<RecentCallResultItem>(list);
        }

        /// <summary>
        /// Returns null for a null item. With no contact, one of the user's own numbers gets the
        /// account photo and ContactedCircles, and any other number gets the shared silhouette.
        /// With a contact, its own photo is used: profile contacts get ContactedCircles, default
        /// contacts get no icon, and others get an icon from the phone type.
        /// </summary>
        private RecentCallResultItem BuildRecentItem(CallListItemVM item)
        {
            if (item == null)
                return null;

            IconTypes icon = IconTypes.None;
            PhotoVM photo = null;

            if (item.ContactRepresentative == null)
            {
                // N/A, no contact info
                if (CoreServicesModel.IsOneOfMyNumbers(item.DialString))
                {
                    photo = ContactPhotoManager.Instance.GetPhoto(CoreServicesModel.UserAccountInfo);
                    icon = IconTypes.ContactedCircles;
                }
                else
                    photo = GetDefaultPhoto();
            }
            else
            {
                photo = item.ContactRepresentative.Photo;

                if (item.ContactRepresentative.IsProfileContact)
                    icon = IconTypes.ContactedCircles;
                else if (!item.ContactRepresentative.IsDefaultContact)
                    icon = GetIcon(item.PhoneType);
            }

            // Contact is set after DisplayName, so a non-null contact overwrites DisplayName with
            // its own name. A null contact equals the default, so the setter body is skipped and
            // the given name stays.
            return new RecentCallResultItem()
            {
                Icon = icon,
                DisplayName = item.DisplayName,
                DialString = item.FormattedDialString,
                Photo = photo,
                Contact = item.ContactRepresentative,
                DialMethod = item.Model.DialType,
                CallHistoryItem = item
            };
        }

        /// <summary>
        /// Lazily creates one silhouette photo and reuses it for every item that has no contact
        /// info.
        /// </summary>
        private PhotoVM GetDefaultPhoto()
        {
            if (_defaultPhoto == null)
                _defaultPhoto = new PhotoVM(IconSettingsVM.Silhouette, Guid.Empty.ToString());

            return _defaultPhoto;
        }

        /// <summary>
        /// Home maps to HHeadOutline and Work to OHeadOutline. A null type maps to None, and every
        /// other type maps to Phone.
        /// </summary>
        private IconTypes GetIcon(PhoneNumberType? phoneNumberType)
        {
            if (!phoneNumberType.HasValue)
                return IconTypes.None;

            switch (phoneNumberType)
            {
                case PhoneNumberType.Home:
                    return IconTypes.HHeadOutline;

                case PhoneNumberType.Work:
                    return IconTypes.OHeadOutline;
            }
            return IconTypes.Phone;
        }

        #endregion


    }
}
