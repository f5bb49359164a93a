/*
 * Asks the user to confirm removing one phone, identified by the description it shows. Yes sends a
 * delete request keyed by the local number captured at construction, and both buttons close the
 * window.
 */
using gardaLia.Engine;
using System.Windows;
using System.Windows.Controls;

namespace gardaLia
{
    public partial class MyPhoneRemovePhoneWindow : Window
    {
        string _localNumber;

        public MyPhoneRemovePhoneWindow(RingGroupInfo info)
        {
            InitializeComponent();
            // Info is dereferenced directly, so the constructor needs a non-null RingGroupInfo.
            _localNumber = info.LocalNumber;
            _phoneDescription.Text = info.Description;
            MaxHeight = System.Windows.Forms.SystemInformation.WorkingArea.Height + 4;
            MaxWidth = System.Windows.Forms.SystemInformation.VirtualScreen.Width + 4;
        }

        void _buttonYes_Click(object sender, RoutedEventArgs e)
        {
            // The request is sent and the window closes without waiting for a result.
            NavigationPresenter.MyPhoneGroupSendDeletePhoneRequest(_localNumber);
            Close();
        }

        void _buttonNo_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
