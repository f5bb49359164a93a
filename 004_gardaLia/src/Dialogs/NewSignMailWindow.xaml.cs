using System.Windows;

namespace gardaLia.Dialogs
{
    /// <summary>
    /// Picks the number a new SignMail goes to; the view model closes it once the message starts.
    /// </summary>
    public partial class NewSignMailWindow : Window
    {
        public NewSignMailWindow()
        {
            InitializeComponent();
        }
    }
}
