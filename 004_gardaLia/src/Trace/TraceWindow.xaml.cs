using System.Windows;

namespace gardaLia.Trace
{
    /// <summary>
    /// Shows trace lines by category over a TraceWindowVM.
    /// </summary>
    public partial class TraceWindow : Window
    {
        public TraceWindow()
        {
            InitializeComponent();
        }
    }
}
