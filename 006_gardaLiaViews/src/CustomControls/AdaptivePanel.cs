/*
 * Content control that shows a second row of its template only when it is taller than a threshold.
 * The constructor assigns a control template taken from the application resources. Once the
 * control has loaded, it looks up the template's "SubRow" row. UpdatePanelLayout then resizes that
 * row whenever the rendered size or AllowSubContent changes. Until Loaded has run, the row
 * reference is null, so any earlier update does nothing.
 */
using System.Windows;
using System.Windows.Controls;

namespace gardaLia.Views.CustomControls
{
    public class AdaptivePanel : ContentControl
    {
        /// <summary>
        /// The row opens only when ActualHeight is strictly greater than this value, so with the
        /// default of 500 a height of exactly 500 keeps it closed.
        /// </summary>
        public static readonly DependencyProperty MainContentMaxHeightProperty = DependencyProperty.Register("MainContentMaxHeight", typeof(double), typeof(AdaptivePanel), new PropertyMetadata(500.0));
        public static readonly DependencyProperty SubContentProperty = DependencyProperty.Register("SubContent", typeof(object), typeof(AdaptivePanel), new PropertyMetadata(null));
        /// <summary>
        /// Changing this flag re-runs the layout check at once instead of waiting for the next
        /// resize.
        /// </summary>
        public static readonly DependencyProperty AllowSubContentProperty = DependencyProperty.Register("AllowSubContent", typeof(bool), typeof(AdaptivePanel), new PropertyMetadata(true, AllowSubContentPropertyChanged));

        private RowDefinition SubRow;
        /// <summary>
        /// This panel will modify its control template depending on its height. It will display SubContent if
        /// its height is more than the MaxHeight. 
        /// </summary>

        public AdaptivePanel()
        {
            Loaded += AdaptivePanelLoaded;
            Template = Application.Current.Resources["AdaptivePanelCT"] as ControlTemplate;
        }

        public double MainContentMaxHeight
        {
            get { return (double)GetValue(MainContentMaxHeightProperty); }
            set { SetValue(MainContentMaxHeightProperty, value); }
        }

        public object SubContent
        {
            get { return GetValue(SubContentProperty); }
            set { SetValue(SubContentProperty, value); }
        }

        public bool AllowSubContent
        {
            get { return (bool)GetValue(AllowSubContentProperty); }
            set { SetValue(AllowSubContentProperty, value); }
        }

        private static void AllowSubContentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var UC = d as AdaptivePanel;
            if (UC!=null)
            {
                UC.UpdatePanelLayout();
            }
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            UpdatePanelLayout();
        }

        private void AdaptivePanelLoaded(object sender, RoutedEventArgs e)
        {
            // This is done on Loaded rather than in the constructor because named parts of a
            // template can only be found after it has been applied to this control.
            SubRow = this.Template.FindName("SubRow", this) as RowDefinition;
            UpdatePanelLayout();
        }

        private void UpdatePanelLayout()
        {
            if (SubRow != null)
            {
                // Both conditions must hold. With the default threshold, a height of 620 gives the
                // row a star weight of 1, while a height of 480 or AllowSubContent set to false
                // gives it zero stars.
                if (ActualHeight > MainContentMaxHeight && AllowSubContent)
                {
                    SubRow.Height = new GridLength(1, GridUnitType.Star);
                }
                else
                {
                    SubRow.Height = new GridLength(0, GridUnitType.Star);
                }
            }
        }
    }
}
