/*
 * A template-switching icon: setting IconType swaps in the ControlTemplate stored in the
 * application resources under the type's name followed by "IconCT". The static constructor
 * registers all three dependency properties, gives the control a default style keyed by its own
 * type, and makes it non-focusable by default. A custom automation peer exposes the control to UI
 * Automation.
 */
using gardaLia.Views.AutomationPeers;
using gardaLia.Views.Enumerations;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Media;

namespace gardaLia.Views.CustomControls
{
    public class IconControl : Control
    {
        static IconControl()
        {
            //We must register our IconType with a PropertyChanged method to support MVVM.
            IconTypeProperty = DependencyProperty.Register("IconType", typeof(IconTypes), typeof(IconControl),
                new PropertyMetadata(IconTypes.None, new PropertyChangedCallback(OnIconTypeChanged)));

            MidgroundProperty = DependencyProperty.Register("Midground", typeof(Brush), typeof(IconControl),
                new PropertyMetadata(Brushes.Transparent));

            OutlineThicknessProperty = DependencyProperty.Register("OutlineThickness", typeof(double), typeof(IconControl),
                new PropertyMetadata((double)0));

            //Register that IconControl's style is associated with IconControl type.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(IconControl), new FrameworkPropertyMetadata(typeof(IconControl)));

            // Overriding Focusable keeps icons out of keyboard focus unless an instance sets it
            // back to true.
            FocusableProperty.OverrideMetadata(typeof(IconControl), new FrameworkPropertyMetadata(false));
        }

        #region IconType Property

        public static readonly DependencyProperty IconTypeProperty;

        /// <summary>
        /// Indicates which custom control template is displayed.
        /// </summary>
        public IconTypes IconType
        {
            get { return (IconTypes)GetValue(IconTypeProperty); }
            set { SetValue(IconTypeProperty, value); }
        }

        private static void OnIconTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            //This method will retrieve the control template whose x:Key is the IconType followed by "IconCT".
            IconControl IconC = d as IconControl;
            if (IconC != null)
            {
                // For IconTypes.CameraOff the key is "CameraOffIconCT". A missing key makes the
                // dictionary return null, which sets Template to null, and a resource of another
                // type under that key makes the cast throw. The callback runs only when the value
                // changes, so an icon left at None keeps the template its style provides.
                IconC.Template = (ControlTemplate)Application.Current.Resources[IconC.IconType.ToString() + "IconCT"];
            }
        }

        #endregion IconType Property

        public static readonly DependencyProperty MidgroundProperty;
        public Brush Midground
        {
            get { return (Brush)GetValue(MidgroundProperty); }
            set { SetValue(MidgroundProperty, value); }
        }

        public static readonly DependencyProperty OutlineThicknessProperty;
        public double OutlineThickness
        {
            get { return (double)GetValue(OutlineThicknessProperty); }
            set { SetValue(OutlineThicknessProperty, value); }
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new IconControlAutomationPeer(this);
        }
    }
}
