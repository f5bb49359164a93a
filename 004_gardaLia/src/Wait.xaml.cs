using System.ComponentModel;
using System.Windows;

namespace gardaLia
{
    /// <summary>
    /// "Please wait" while something (sign-in, a group change) runs; only code closes it, once
    /// CleanClose is set.
    /// </summary>
    public partial class Wait : Window
    {
        public Wait()
        {
            InitializeComponent();
        }

        /// <summary>Set when the close is wanted; until then a close (the user's) is refused.</summary>
        public bool CleanClose { get; set; }

        public void SetWaitText(string text)
        {
            _textBlockWait.Text = text;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            if (!CleanClose)
                e.Cancel = true;
            base.OnClosing(e);
        }
    }
}
