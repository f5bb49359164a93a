using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace gardaLia.Views.UserControls
{
    /// <summary>
    /// A toggle button that opens its Menu below itself; IsMenuOpen follows the menu.
    /// </summary>
    public partial class DropDownButton : UserControl
    {
        public static readonly DependencyProperty IsMenuOpenProperty =
            DependencyProperty.Register(nameof(IsMenuOpen), typeof(bool), typeof(DropDownButton),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsMenuOpenChanged));

        public static readonly DependencyProperty MenuProperty =
            DependencyProperty.Register(nameof(Menu), typeof(ContextMenu), typeof(DropDownButton), new PropertyMetadata(null, OnMenuChanged));

        public static readonly DependencyProperty ButtonContentProperty =
            DependencyProperty.Register(nameof(ButtonContent), typeof(object), typeof(DropDownButton), new PropertyMetadata(null));

        public DropDownButton()
        {
            InitializeComponent();
        }

        public bool IsMenuOpen
        {
            get { return (bool)GetValue(IsMenuOpenProperty); }
            set { SetValue(IsMenuOpenProperty, value); }
        }

        public ContextMenu Menu
        {
            get { return (ContextMenu)GetValue(MenuProperty); }
            set { SetValue(MenuProperty, value); }
        }

        public object ButtonContent
        {
            get { return GetValue(ButtonContentProperty); }
            set { SetValue(ButtonContentProperty, value); }
        }

        private static void OnIsMenuOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = (DropDownButton)d;
            if (button.Menu == null)
            {
                // Nothing to show: the toggle springs back.
                if ((bool)e.NewValue)
                    button.IsMenuOpen = false;
                return;
            }
            button.Menu.PlacementTarget = button.Toggle;
            button.Menu.Placement = PlacementMode.Bottom;
            button.Menu.IsOpen = (bool)e.NewValue;
        }

        private static void OnMenuChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = (DropDownButton)d;
            if (e.OldValue is ContextMenu oldMenu)
                oldMenu.Closed -= button.Menu_Closed;
            if (e.NewValue is ContextMenu newMenu)
                newMenu.Closed += button.Menu_Closed;
        }

        private void Menu_Closed(object sender, RoutedEventArgs e)
        {
            IsMenuOpen = false;
        }
    }
}
