/*
 * Lists every IconTypes value in a combo box. On selection it looks up the resource named after
 * the value plus "IconCT" and shows it as the preview's control template.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using gardaLia.Views.Enumerations;

namespace gardaLia
{
    /// <summary>
    /// Debug window that previews each icon's control template ("&lt;IconType&gt;IconCT").
    /// </summary>
    public partial class IconDesignerWindow : Window
    {
        public IconDesignerWindow()
        {
            InitializeComponent();
            _comboBoxIcons.ItemsSource = Enum.GetValues(typeof(IconTypes));
            _comboBoxIcons.SelectedIndex = 0;
        }

        void _comboBoxIcons_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A resource under this key that is missing or is not a ControlTemplate clears the
            // preview, and the label marks the key as missing.
            string key = _comboBoxIcons.SelectedItem + "IconCT";
            var template = TryFindResource(key) as ControlTemplate;
            _iconPreview.Template = template;
            _textBlockTemplate.Text = template == null ? key + " (missing)" : key;
        }
    }
}
