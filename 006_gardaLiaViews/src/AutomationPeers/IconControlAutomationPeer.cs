/*
 * Tells UI Automation clients that an IconControl is an image and reports IconControl as its class
 * name. Everything else comes from FrameworkElementAutomationPeer.
 */
using gardaLia.Views.CustomControls;
using System.Windows.Automation.Peers;

namespace gardaLia.Views.AutomationPeers
{
    public class IconControlAutomationPeer : FrameworkElementAutomationPeer
    {
        public IconControlAutomationPeer(IconControl owner) : base(owner)
        {
        }

        protected override string GetClassNameCore() => nameof(IconControl);

        protected override AutomationControlType GetAutomationControlTypeCore() => AutomationControlType.Image;
    }
}
