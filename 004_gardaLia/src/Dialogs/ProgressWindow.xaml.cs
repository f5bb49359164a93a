/*
 * Progress dialog whose DataContext is the ProgressWindowVM its caller passes to the constructor.
 */
using System.Windows;
using gardaLia.ViewModels.Windows;

namespace gardaLia.Dialogs
{
    public partial class ProgressWindow : Window
    {
        public ProgressWindow(ProgressWindowVM viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
