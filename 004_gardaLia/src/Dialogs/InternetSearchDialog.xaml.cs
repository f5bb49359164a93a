using System.Windows;

namespace gardaLia.Dialogs
{
    /// <summary>
    /// Asks once whether business search may use the Internet, and for the zip code to search near.
    /// </summary>
    public partial class InternetSearchDialog : Window
    {
        public InternetSearchDialog()
        {
            InitializeComponent();
        }
    }
}
