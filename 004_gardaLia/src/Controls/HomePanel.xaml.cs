using System.Windows.Controls;
using System.Windows.Input;
using gardaLia.ViewModels.MainWindow;

namespace gardaLia.Controls
{
    /// <summary>
    /// The Home panel (DataContext: HomePanelVM): dial string, dial pad, relay language and
    /// favorites. Enter dials the first fast-search result, else the typed number.
    /// </summary>
    public partial class HomePanel : UserControl
    {
        public HomePanel()
        {
            InitializeComponent();
        }

        public void FocusDialString()
        {
            _textBoxDialString.Focus();
            _textBoxDialString.CaretIndex = _textBoxDialString.Text.Length;
        }

        private void _textBoxDialString_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter || !(DataContext is HomePanelVM home))
                return;
            e.Handled = true;
            if (home.HasSpeedDialResults)
                home.CallFirstSpeedDialItem();
            else if (home.CallCommand.CanExecute(null))
                home.CallCommand.Execute(null);
        }
    }
}
