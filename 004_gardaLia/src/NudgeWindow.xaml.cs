using System;
using System.Windows;
using System.Windows.Threading;

namespace gardaLia
{
    /// <summary>
    /// Shown when the far end flashes this side's light ring during a call ("nudge"). It closes
    /// on OK or by itself after a few seconds.
    /// </summary>
    public partial class NudgeWindow : Window
    {
        static readonly TimeSpan ShowTime = TimeSpan.FromSeconds(5);
        readonly DispatcherTimer closeTimer;

        public NudgeWindow()
        {
            InitializeComponent();
            closeTimer = new DispatcherTimer { Interval = ShowTime };
            closeTimer.Tick += (s, e) => Close();
            Loaded += (s, e) => closeTimer.Start();
            Closed += (s, e) => closeTimer.Stop();
        }

        void _buttonOk_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
