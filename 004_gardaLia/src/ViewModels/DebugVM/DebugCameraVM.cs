/*
 * Lists the capture devices for the camera debug view, wrapping each device returned by the video
 * capture manager in a camera view model when constructed.
 */
using Common.Managers;
using Common.ViewModels;
using gardaLia.Devices;

namespace gardaLia.ViewModels.DebugVM
{
    public class DebugCameraVM : ViewModelBase
    {
        private ViewModelCollection<CameraVM> cameras;
        public ViewModelCollection<CameraVM> Cameras
        {
            get { return cameras; }
            set
            {
                if (cameras != value)
                {
                    cameras = value;
                    OnPropertyChanged("Cameras");
                }
            }
        }

        private CameraVM selectedCamera;
        /// <summary>
        /// Starts null; nothing here picks a default, so the view has to set it.
        /// </summary>
        public CameraVM SelectedCamera
        {
            get { return selectedCamera; }
            set
            {
                if (selectedCamera != value)
                {
                    selectedCamera = value;
                    OnPropertyChanged("SelectedCamera");
                }
            }
        }

        public DebugCameraVM()
        {
            Cameras = new ViewModelCollection<CameraVM>();
            // Devices are read once, so a device attached later does not appear until a new
            // instance is built.
            foreach (var item in VideoCaptureManager.GetDevices())
            {
                Cameras.Add(new CameraVM(item));
            }
        }
    }
}
