/*
 * Offers a fixed list of nine location types for the device, preselects the one passed in, and on
 * confirmation stores the chosen type in two PropertyManager values and sends it to the conference
 * manager before asking its window to close. Each list entry is a bindable item. Choosing one
 * through SelectedLocationItem copies its type into SelectedType and marks a location as chosen. A
 * separate command runs the emergency-call command with no parameter.
 */
using System;
using System.Windows.Input;
using Common;
using Common.ViewModels;
using gardaLia.Engine;
using gardaLia.Views.Localization;

namespace gardaLia.ViewModels.DeviceLocation
{
    /// <summary>
    /// One selectable row of the list; every setter raises a change notification only when the
    /// value really changes.
    /// </summary>
    public class DeviceLocationItemVM : ViewModelBase
    {
        private string _displayName;
        public string DisplayName
        {
            get { return _displayName; }
            set
            {
                if (_displayName != value)
                {
                    _displayName = value;
                    OnPropertyChanged("DisplayName");
                }
            }
        }

        private DeviceLocationType _type;
        public DeviceLocationType Type
        {
            get { return _type; }
            set
            {
                if (_type != value)
                {
                    _type = value;
                    OnPropertyChanged("Type");
                }
            }
        }

        private string _description;
        public string Description
        {
            get { return _description; }
            set
            {
                if (_description != value)
                {
                    _description = value;
                    OnPropertyChanged("Description");
                }
            }
        }

        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }


        public DeviceLocationItemVM(string displayName, DeviceLocationType type, string description)
        {
            this.DisplayName = displayName;
            this.Type = type;
            // The description is shown wrapped in parentheses, so "near exit" becomes "(near
            // exit)"; a null description becomes "()".
            this.Description = "(" + description + ")";
            this.IsSelected = false;
        }
    }

    public class DeviceLocationVM : ViewModelBase
    {
        /// <summary>
        /// Written only by the SelectedLocationItem setter; until an item is selected it holds the
        /// enum's default value.
        /// </summary>
        public DeviceLocationType SelectedType { get; private set; }

        private bool isLocationSelected;
        /// <summary>
        /// Raises its notification on every assignment without comparing to the old value; it is
        /// only ever set to true, so once a location is chosen it stays chosen.
        /// </summary>
        public bool IsLocationSelected 
        {
            get { return isLocationSelected; }
            private set
            {
                isLocationSelected = value;
                OnPropertyChanged("IsLocationSelected");
            }
        }

        private ViewModelCollection<DeviceLocationItemVM> _deviceLocations;
        public ViewModelCollection<DeviceLocationItemVM> DeviceLocations
        {
            get { return _deviceLocations; }
            set 
            {
                if (_deviceLocations != value)
                { 
                    _deviceLocations = value;
                    OnPropertyChanged("DeviceLocations");
                }
            }
        }

        private DeviceLocationItemVM _selectedLocationItem;
        public DeviceLocationItemVM SelectedLocationItem
        {
            get { return _selectedLocationItem; }
            set 
            { 
                if (_selectedLocationItem != value)
                {
                    _selectedLocationItem = value;
                    // Keeps SelectedType in step with the item, and that is the value
                    // ConfirmLocationCommand later stores; the items' own IsSelected flags are not
                    // touched here.
                    SelectedType = value.Type;
                    IsLocationSelected = true;

                    OnPropertyChanged("SelectedLocationItem");
                }
            }
        }

        /// <summary>
        /// Raised only through Close, which runs only after a location is confirmed.
        /// </summary>
        public event Action CloseRequested;

        public ICommand ConfirmLocationCommand { get; private set; }
        public ICommand Call911Command { get; private set; }


        public DeviceLocationVM(DeviceLocationType type)
		{
			ViewModelCollection<DeviceLocationItemVM> locations = new ViewModelCollection<DeviceLocationItemVM>();
			locations.Add(new DeviceLocationItemVM(Localize.GetString(LocalizationNames.DEVICE_LOCATION_HOME), DeviceLocationType.Home, Localize.GetString(LocalizationNames.DEVICE_LOCATION_HOME_DESC)));
			locations.Add(new DeviceLocationItemVM(Localize.GetString(LocalizationNames.DEVICE_LOCATION_FEDERAL), DeviceLocationType.Federal, Localize.GetString(LocalizationNames.DEVICE_LOCATION_FEDERAL_DESC)));
			locations.Add(new DeviceLocationItemVM(Localize.GetString(LocalizationNames.DEVICE_LOCATION_SCHOOL), DeviceLocationType.School, Localize.GetString(LocalizationNames.DEVICE_LOCATION_SCHOOL_DESC)));
			locations.Add(new DeviceLocationItemVM(Localize.GetString(LocalizationNames.DEVICE_LOCATION_HOSPITAL), DeviceLocationType.Hospital, Localize.GetString(LocalizationNames.DEVICE_LOCATION_HOSPITAL_DESC)));
			locations.Add(new DeviceLocationItemVM(Localize.GetString(LocalizationNames.DEVICE_LOCATION_GOVERNMENT), DeviceLocationType.Government, Localize.GetString(LocalizationNames.DEVICE_LOCATION_GOVERNMENT_DESC)));
			locations.Add(new DeviceLocationItemVM(Localize.GetString(LocalizationNames.DEVICE_LOCATION_STATE), DeviceLocationType.State, Localize.GetString(LocalizationNames.DEVICE_LOCATION_STATE_DESC)));
			locations.Add(new DeviceLocationItemVM(Localize.GetString(LocalizationNames.DEVICE_LOCATION_ENTERPRISE), DeviceLocationType.Enterprise, Localize.GetString(LocalizationNames.DEVICE_LOCATION_ENTERPRISE_DESC)));
			locations.Add(new DeviceLocationItemVM(Localize.GetString(LocalizationNames.DEVICE_LOCATION_COMMUNITY), DeviceLocationType.Community, Localize.GetString(LocalizationNames.DEVICE_LOCATION_COMMUNITY_DESC)));
			locations.Add(new DeviceLocationItemVM(Localize.GetString(LocalizationNames.DEVICE_LOCATION_LOCAL), DeviceLocationType.Local, Localize.GetString(LocalizationNames.DEVICE_LOCATION_LOCAL_DESC)));
			this.DeviceLocations = locations;

            // With Undefined, or a type not in the list, nothing is preselected,
            // IsLocationSelected stays false and SelectedType keeps its default.
            if (type != DeviceLocationType.Undefined)
            {
                foreach (var location in DeviceLocations)
                {
                    if (location.Type == type)
                    {
                        location.IsSelected = true;
                        // Going through the setter also fills SelectedType and IsLocationSelected,
                        // so confirming without any change stores the preselected type.
                        this.SelectedLocationItem = location;
                        break;
                    }
                }
            }

            this.ConfirmLocationCommand = new RelayCommand(x =>
            {
                // The same type is written to both the current and the previous value before the
                // conference manager is told about it.
                PropertyManager.DeviceLocationType.Value = this.SelectedType;
                PropertyManager.DeviceLocationTypePrevious.Value = this.SelectedType;

                ConferenceManager.SetDeviceLocationType(this.SelectedType);

                // Raises CloseRequested, which does nothing if no handler has subscribed.
                this.Close();
            });

            this.Call911Command = new RelayCommand(x =>
            {
                // Runs a new command instance with a null parameter; this command does not raise
                // CloseRequested.
                var call = new Call911Command();
                call.Execute(null);
            });
		}


        private void Close()
        {
            CloseRequested?.Invoke();
        }
    }
}
