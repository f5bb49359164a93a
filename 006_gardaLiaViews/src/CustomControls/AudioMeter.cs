/*
 * ProgressBar that reports the generic framework-element automation peer instead of the progress
 * bar's own.
 */
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace gardaLia.Views.CustomControls
{
    public class AudioMeter : ProgressBar
    {
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new FrameworkElementAutomationPeer(this);
        }
    }
}
