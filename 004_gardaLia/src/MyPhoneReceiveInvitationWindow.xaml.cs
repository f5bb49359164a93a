/*
 * Dialog that presents a ring group invitation and forwards the user's accept or reject. Display
 * values are computed from the invite before InitializeComponent, so they already hold values when
 * the XAML loads; Yes hands the invite to NavigationPresenter, No sends a rejection through
 * CoreServicesModel, and closing clears the presenter's reference to this window.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Forms;
using gardaLia.Engine;
using gardaLia.Views;
using gardaLia.Views.Localization;
using gardaLia.Views.UserControls;

namespace gardaLia
{
    public partial class MyPhoneReceiveInvitationWindow
    {
        public string GroupName { get; private set; }
        public string LocalNumber { get; private set; }
        public string TollFreeNumber { get; private set; }

        /// <summary>
        /// Kept so the accept and reject handlers pass on the same invite object the window was
        /// built from.
        /// </summary>
        private RingGroupInviteInfo ringGroupInviteInfo;

        public MyPhoneReceiveInvitationWindow(RingGroupInviteInfo inviteInfo)
        {
            ringGroupInviteInfo = inviteInfo;

            GroupName = inviteInfo.RingGroupName;
            LocalNumber = TextUtilities.FormatDialString(inviteInfo.RingGroupLocalNumber);
            var tfn = Localize.GetString(LocalizationNames.TollFree);
            // The localized toll-free suffix is appended even when the number is empty; that case
            // is handled by collapsing the text block after the XAML loads.
            TollFreeNumber = TextUtilities.FormatDialString(inviteInfo.RingGroupTollFreeNumber) + " " + tfn;

            InitializeComponent();

            if (string.IsNullOrEmpty(inviteInfo.RingGroupTollFreeNumber))
                _textBlockTollFreeNumber.Visibility = Visibility.Collapsed;

            MaxHeight = SystemInformation.WorkingArea.Height + 4;
            MaxWidth = SystemInformation.VirtualScreen.Width + 4;
        }

        private void _buttonYes_Click(object sender, RoutedEventArgs e)
        {
            NavigationPresenter.MyPhoneGroupInviteAccept(ringGroupInviteInfo);
            Close();
        }

        private void _buttonNo_Click(object sender, RoutedEventArgs e)
        {
            CoreServicesModel.RingGroupInviteReject(ringGroupInviteInfo);
            Close();
        }

        private void UserControlEx_Closing(object sender, CancelEventArgs e)
        {
            // Runs on every close path, whether by Yes, No or the window frame, so the presenter
            // never keeps pointing at a closed window.
            NavigationPresenter._myPhoneReceiveInvitationWindow = null;
        }

        private void Window_Closed(object sender, System.EventArgs e)
        {
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Pauses video playback as soon as the invitation appears.
            VideoPlayerUC.RequestPause();
        }
    }
}
