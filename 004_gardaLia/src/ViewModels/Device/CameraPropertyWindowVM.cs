/*
 * Builds the editing model for a camera's adjustable settings. The constructor wraps each
 * supported control and video property from the camera's controller in a CameraPropertyVM and
 * fills CameraProperties with them. The Defaults command resets every wrapped property. The Save
 * command stores the camera's settings and then raises SaveRequested. Restore writes each
 * property's original value back as its current value.
 */
using Common;
using Common.AppAudioVideo;
using Common.ViewModels;
using gardaLia.Devices;
using System;
using System.Windows.Input;

namespace gardaLia.ViewModels.Device
{
   public  class CameraPropertyWindowVM : ViewModelBase
    {
        Devices.CameraController controller = null;
        Devices.Camera Camera = null;
        private string cameraName;

        public CameraPropertyWindowVM(Camera camera)
        {
            this.Camera = camera;
            // The controller is fetched once, and both loops below read their property lists from
            // it.
            controller = camera.GetCameraController();
            foreach (CameraControlProperty property in this.controller.CameraControlProperties)
            {
                this.AddProperty(property);
            }

            foreach (CameraVideoProperty property in this.controller.VideoControlProperties)
            {
                this.AddProperty(property);
            }

            DefaultsCommand = new RelayCommand(Defaults);
            SaveCommand = new BasicCommand(Save);
            CameraName = camera.Name;
        }

        public ICommand DefaultsCommand { get; private set; }
        public ICommand SaveCommand { get; private set; }
        public event Action SaveRequested;

        public string CameraName
        {
            get
            {
                return this.cameraName;
            }
            set
            {
                if (this.cameraName != value)
                {

                    this.cameraName = value;
                    this.OnPropertyChanged("CameraName");
                }
            }
        }

        private ViewModelCollection<CameraPropertyVM> cameraProperties = new ViewModelCollection<CameraPropertyVM>();
        public ViewModelCollection<CameraPropertyVM> CameraProperties
        {
            get
            {
                return this.cameraProperties;
            }
            set
            {
                if (this.cameraProperties != value)
                {

                    this.cameraProperties = value;
                    this.OnPropertyChanged("CameraProperties");
                }
            }
        }

        private void AddProperty(CameraProperty property)
        {
            // Null entries and properties that report themselves unsupported are skipped, so
            // CameraProperties can hold fewer items than the controller lists.
            if (property != null && property.IsSupported())
            {
                this.CameraProperties.Add(new CameraPropertyVM(property));
            }
        }

        private void Save() {
            SavedCameraSettings savedSetting = new SavedCameraSettings();
            // SavedCameraSettings is handed the Camera itself. If Save throws, the next line never
            // runs and SaveRequested is not raised.
            savedSetting.Save(Camera);
            SaveRequested?.Invoke();
        }

        /// <summary>
        /// The command parameter is ignored.
        /// </summary>
        private void Defaults(object param)
        {
            foreach (var prop in CameraProperties)
            {
                prop.SetDefault();
            }
        }

        public void Restore()
        {
            foreach (var prop in CameraProperties)
            {
                // Unlike Defaults, Restore is public and is not bound to a command here, so a
                // caller must invoke it directly.
                prop.CurrentValue = prop.OriginalValue;
            }
        }
    }
}
