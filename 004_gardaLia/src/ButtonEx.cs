using System.Windows;
using System.Windows.Controls;

namespace gardaLia
{
    /// <summary>
    /// A button with extra text and look values that its control template (for example
    /// "MyPhoneListItem") binds to: Text2 to Text4, the corner radius, whether it is the first
    /// row of a list, and the visibility of its status dot.
    /// </summary>
    public class ButtonEx : Button
    {
        public static readonly DependencyProperty Text2Property = DependencyProperty.Register(nameof(Text2), typeof(string), typeof(ButtonEx));
        public static readonly DependencyProperty Text3Property = DependencyProperty.Register(nameof(Text3), typeof(string), typeof(ButtonEx));
        public static readonly DependencyProperty Text4Property = DependencyProperty.Register(nameof(Text4), typeof(string), typeof(ButtonEx));
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register(nameof(CornerRadius), typeof(CornerRadius), typeof(ButtonEx));
        public static readonly DependencyProperty FirstButtonInListProperty = DependencyProperty.Register(nameof(FirstButtonInList), typeof(bool), typeof(ButtonEx));
        public static readonly DependencyProperty StatusDotVisibilityProperty = DependencyProperty.Register(nameof(StatusDotVisibility), typeof(Visibility), typeof(ButtonEx), new PropertyMetadata(Visibility.Visible));

        public string Text2 { get => (string)GetValue(Text2Property); set => SetValue(Text2Property, value); }
        public string Text3 { get => (string)GetValue(Text3Property); set => SetValue(Text3Property, value); }
        public string Text4 { get => (string)GetValue(Text4Property); set => SetValue(Text4Property, value); }
        public CornerRadius CornerRadius { get => (CornerRadius)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public bool FirstButtonInList { get => (bool)GetValue(FirstButtonInListProperty); set => SetValue(FirstButtonInListProperty, value); }
        public Visibility StatusDotVisibility { get => (Visibility)GetValue(StatusDotVisibilityProperty); set => SetValue(StatusDotVisibilityProperty, value); }
    }
}
