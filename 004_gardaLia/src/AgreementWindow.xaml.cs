using System.ComponentModel;
using System.Windows;
using gardaLia.ViewModels;

namespace gardaLia
{
    /// <summary>
    /// Shows an agreement (DataContext: an AgreementVM) with Accept and Reject.
    /// </summary>
    public partial class AgreementWindow : Window
    {
        public AgreementWindow()
        {
            InitializeComponent();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (!e.Cancel)
                (DataContext as AgreementVM)?.OnClosing();
        }
    }
}
