using System.Windows;

namespace gardaLia.Dialogs
{
    /// <summary>
    /// Consent to the business search and its zip code (DataContext: InternetSearchDialogVM).
    /// </summary>
    public partial class InternetSearchDialog : Window
    {
        public InternetSearchDialog()
        {
            InitializeComponent();
            Loaded += (s, e) => _textBoxZipCode.Focus();
        }
    }
}
