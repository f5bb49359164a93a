/*
 * Code-behind for a window whose content is set up entirely by its XAML.
 */
using System.Windows;

namespace gardaLia.Views.Windows.PromoPages
{
    public partial class ContactPhotosWindow : Window
    {
        public ContactPhotosWindow()
        {
            InitializeComponent();
        }
    }
}
