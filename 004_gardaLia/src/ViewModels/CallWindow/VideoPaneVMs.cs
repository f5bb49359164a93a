/*
 * Two VideoPaneVM subclasses that add no members. Each only passes the call window view model to
 * the base constructor.
 */
using System.Windows;
using gardaLia.Devices;
using gardaLia.Engine;

namespace gardaLia.ViewModels.CallWindow
{
    public class NormalVideoPaneVM : VideoPaneVM
    {
        public NormalVideoPaneVM(VideoCallWindowVM callWindow) : base(callWindow) { }
    }

    public class SideBySideVideoPaneVM : VideoPaneVM
    {
        public SideBySideVideoPaneVM(VideoCallWindowVM callWindow) : base(callWindow) { }
    }
}
