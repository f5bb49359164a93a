/*
 * Wraps one capture device for the camera debug view: the constructor copies the device's
 * attributes into a bindable collection and takes the device's name as the display name, each only
 * once.
 */
using gardaLia.Devices;

namespace gardaLia.ViewModels.DebugVM
{
    public class CameraVM : Common.ViewModels.ViewModelBase
    {
        private Common.ViewModels.ViewModelCollection<CameraAttributes> attributes;
        public Common.ViewModels.ViewModelCollection<CameraAttributes> Attributes
        {
            get { return attributes; }
            set
            {
                if (attributes != value)
                {
                    attributes = value;
                    OnPropertyChanged("Attributes");
                }
            }
        }

        private string displayName;
        public string DisplayName
        {
            get { return displayName; }
            set
            {
                if (displayName != value)
                {
                    displayName = value;
                    OnPropertyChanged("DisplayName");
                }
            }
        }

        public CameraVM(Camera device)
        {
            attributes = new Common.ViewModels.ViewModelCollection<CameraAttributes>();
            // The collection is filled once here, so later changes to the device's attribute list
            // are not picked up.
            foreach (var item in device.Attributes)
            {
                Attributes.Add(item);
            }

            DisplayName = device.Name;
        }
    }
}
