/*
 * Adds three independent boolean behaviors to TextBoxBase controls, each switched on or off by an
 * attached property whose change callback adds or removes a static handler. SelectAllOnFocus
 * selects all text when the box gains focus and uses the first mouse press only to focus it.
 * AlwaysScrollToEnd scrolls to the end after every text change. PressEscapeToBlur clears focus on
 * Escape when the text is empty. The handlers keep no per-control state, and removal works because
 * delegates built over the same static method compare equal.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace gardaLia.Views.AttachedProperties
{
    public static class TextBoxBaseAP
    {
        #region PressEscapeToBlur

        public static readonly DependencyProperty PressEscapeToBlurProperty = DependencyProperty.RegisterAttached(
            "PressEscapeToBlur",
            typeof(bool),
            typeof(TextBoxBaseAP),
            new PropertyMetadata(false, OnPressEscapeToBlur_Changed));

        /// <summary>
        /// The getter accepts any DependencyObject, while the change callback acts only on
        /// TextBoxBase.
        /// </summary>
        public static bool GetPressEscapeToBlur(DependencyObject obj)
        {
            return (bool)obj.GetValue(PressEscapeToBlurProperty);
        }

        public static void SetPressEscapeToBlur(DependencyObject obj, bool value)
        {
            obj.SetValue(PressEscapeToBlurProperty, value);
        }
        #endregion

        #region SelectAllOnFocus

        public static readonly DependencyProperty SelectAllOnFocusProperty = DependencyProperty.RegisterAttached(
            "SelectAllOnFocus",
            typeof(bool),
            typeof(TextBoxBaseAP),
            new PropertyMetadata(false, OnSelectAllFocusChanged));

        public static bool GetSelectAllOnFocus(DependencyObject obj)
        {
            return (bool)obj.GetValue(SelectAllOnFocusProperty);
        }

        public static void SetSelectAllOnFocus(DependencyObject obj, bool value)
        {
            obj.SetValue(SelectAllOnFocusProperty, value);
        }

        /// <summary>
        /// The sender is cast directly, so setting this on a non-TextBoxBase element throws
        /// InvalidCastException.
        /// </summary>
        private static void OnSelectAllFocusChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // The callback runs only when the value actually changes, so setting true twice does
            // not add the handlers twice.
            if ((bool)e.NewValue)
            {
                ((TextBoxBase)sender).GotFocus += TextBoxBaseAP_GotFocus;
                ((TextBoxBase)sender).PreviewMouseLeftButtonDown += TextBoxBaseAP_PreviewMouseLeftButtonUp;
            }
            else
            {
                ((TextBoxBase)sender).GotFocus -= TextBoxBaseAP_GotFocus;
                ((TextBoxBase)sender).PreviewMouseLeftButtonDown -= TextBoxBaseAP_PreviewMouseLeftButtonUp;
            }
        }

        #endregion

        #region AlwaysScrollToEnd
        public static readonly DependencyProperty AlwaysScrollToEndProperty = DependencyProperty.RegisterAttached(
            "AlwaysScrollToEnd",
            typeof(bool),
            typeof(TextBoxBaseAP),
            new PropertyMetadata(false, OnAlwaysScrollToEnd_Changed));

        public static bool GetAlwaysScrollToEnd(TextBoxBase obj)
        {
            return (bool)obj.GetValue(AlwaysScrollToEndProperty);
        }

        public static void SetAlwaysScrollToEnd(TextBoxBase obj, bool value)
        {
            obj.SetValue(AlwaysScrollToEndProperty, value);
        }
        #endregion

        /// <summary>
        /// This also runs for keyboard focus, for example when tabbing into the box.
        /// </summary>
        private static void TextBoxBaseAP_GotFocus(object sender, RoutedEventArgs e)
        {
            ((TextBoxBase)sender).SelectAll();
        }

        /// <summary>
        /// Attached to PreviewMouseLeftButtonDown. When the box is not yet focused, the press is
        /// marked handled so it does not place the caret and undo the selection; Focus then raises
        /// GotFocus, which selects all. Presses while the box is focused behave normally.
        /// </summary>
        private static void TextBoxBaseAP_PreviewMouseLeftButtonUp(object sender, RoutedEventArgs e)
        {
            if (!((TextBoxBase)sender).IsKeyboardFocusWithin)
            {
                e.Handled = true;
                ((TextBoxBase)sender).Focus();
            }
        }

        #region AlwaysScrollToEnd methods
        private static void OnAlwaysScrollToEnd_Changed(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is TextBoxBase)
            {
                var item = (TextBoxBase)sender;
                if (GetAlwaysScrollToEnd(item))
                    item.TextChanged += new TextChangedEventHandler(textBoxBase_TextChanged);
                else
                    item.TextChanged -= new TextChangedEventHandler(textBoxBase_TextChanged);
            }
        }

        private static void textBoxBase_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is TextBoxBase)
            {
                var item = (TextBoxBase)sender;
                // Runs after every change, including changes made in code, keeping the last line
                // visible.
                item.ScrollToEnd();
            }
        }
        #endregion

        #region PressEscapeToBlur
        private static void OnPressEscapeToBlur_Changed(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is TextBoxBase)
            {
                var item = (TextBoxBase)sender;
                if (GetPressEscapeToBlur(item))
                    item.KeyDown += new System.Windows.Input.KeyEventHandler(textBoxBase_KeyDown);
                else
                    item.KeyDown -= new System.Windows.Input.KeyEventHandler(textBoxBase_KeyDown);
            }
        }

        private static void textBoxBase_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (sender is TextBoxBase)
            {
                TextBoxBase item = (TextBoxBase)sender;
                // The focus scope is looked up so that logical focus is changed within the scope
                // that contains the box.
                var focusScope = FocusManager.GetFocusScope(item);
                if (e.Key == Key.Escape)
                {
                    // Escape clears focus only when the text is empty; with text present, Escape
                    // does nothing here.
                    if (String.IsNullOrEmpty(item.GetValue(TextBox.TextProperty) as string))
                    {
                        FocusManager.SetFocusedElement(focusScope, null);
                    }
                }
                else
                {
                    // Any other key makes the box the focused element of its scope again.
                    FocusManager.SetFocusedElement(focusScope, item);
                }
            }
        }
        #endregion

    }
}
