using System.Linq;
using System.Windows;
using gardaLia.ViewModels.DebugVM;

namespace gardaLia.Dialogs
{
    /// <summary>
    /// Debug window listing each camera and the capture formats it offers.
    /// </summary>
    public partial class DebugCameraInformation : Window
    {
        public DebugCameraInformation()
        {
            InitializeComponent();
            var vm = new DebugCameraVM();
            vm.SelectedCamera = vm.Cameras.FirstOrDefault();
            DataContext = vm;
        }
    }
}
