/*
 * Lets a Button act as a backspace key for a TextBox. Setting BackspaceButton on a TextBox stores
 * that TextBox and a caret-to-end action on the button as private attached values, then hooks the
 * button's Click and DataContextChanged. A click deletes the selection or the character before the
 * caret, then refocuses the box. The caret action is subscribed to the UpdateSelection event of an
 * ISelectionUpdate data context, and is moved along when the button's data context changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using gardaLia.ViewModels.Interfaces;

namespace gardaLia.Views.AttachedProperties
{
    public static class TextBoxAP
    {
        /// <summary>
        /// Public attached property set on a TextBox; its change callback does all of the wiring.
        /// </summary>
        public static readonly DependencyProperty BackspaceButtonProperty =
            DependencyProperty.RegisterAttached("BackspaceButton", typeof(Button), typeof(TextBoxAP), new PropertyMetadata(null, OnBackspaceButtonChanged));
        /// <summary>
        /// Back-reference kept on the button so the shared static handlers can find which TextBox
        /// the clicked button edits.
        /// </summary>
        private static readonly DependencyProperty BackspaceTextBoxProperty = DependencyProperty.RegisterAttached("BackspaceTextBox", typeof(TextBox), typeof(TextBoxAP), new PropertyMetadata(null));
        /// <summary>
        /// Keeping the action per button lets the same delegate instance be unsubscribed later with
        /// -=.
        /// </summary>
        private static readonly DependencyProperty BackspaceUpdateSelectionProperty = DependencyProperty.RegisterAttached("BackspaceUpdateSelection", typeof(Action), typeof(TextBoxAP), new PropertyMetadata(null));

        public static Button GetBackspaceButton(TextBox obj)
        {
            return (Button)obj.GetValue(BackspaceButtonProperty);
        }

        public static void SetBackspaceButton(TextBox obj, Button value)
        {
            obj.SetValue(BackspaceButtonProperty, value);
        }

        private static void OnBackspaceButtonChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is TextBox textBox)
            {
                if (e.OldValue is Button oldButton)
                {
                    oldButton.Click -= OnBackspaceButtonClick;
                }

                if (e.NewValue is Button newButton)
                {
                    SetBackspaceButton(textBox, newButton);
                    // The action puts the caret at the end: for text "abc" it calls Select(3, 0),
                    // an empty selection after the last character.
                    newButton.SetValue(BackspaceUpdateSelectionProperty, new Action(() => { textBox.Select(textBox.Text.Length, 0); }));
                    newButton.SetValue(BackspaceTextBoxProperty, textBox);
                    newButton.Click += OnBackspaceButtonClick;
                    newButton.DataContextChanged += OnDataContextChanged;
                    // The first subscription uses the TextBox's data context; later changes are
                    // followed through the button's DataContextChanged instead.
                    if (textBox.DataContext is ISelectionUpdate dataContext)
                    {
                        if (newButton.GetValue(BackspaceUpdateSelectionProperty) is Action updateSelection)
                        {
                            dataContext.UpdateSelection += updateSelection;
                        }
                    }
                }
                else
                {
                    SetBackspaceButton(textBox, null);
                }
            }
        }

        /// <summary>
        /// Moves the stored action from the old to the new data context, but only for contexts that
        /// implement ISelectionUpdate.
        /// </summary>
        private static void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is Button button)
            {
                if (button.GetValue(BackspaceTextBoxProperty) is TextBox textBox)
                {
                    if (button.GetValue(BackspaceUpdateSelectionProperty) is Action updateSelection)
                    {
                        if (e.OldValue is ISelectionUpdate oldDataContext)
                        {
                            oldDataContext.UpdateSelection -= updateSelection;
                        }

                        if (e.NewValue is ISelectionUpdate newDataContext)
                        {
                            newDataContext.UpdateSelection += updateSelection;
                        }
                    }
                }
            }
        }

        public static void OnBackspaceButtonClick(object sender, RoutedEventArgs e)
        {
            if (sender is Button button)
            {
                if (button.GetValue(BackspaceTextBoxProperty) is TextBox textBox)
                {
                    if (!string.IsNullOrEmpty(textBox.Text))
                    {
                        // The caret position is saved before Text is replaced so it can be
                        // restored afterwards.
                        var length = textBox.SelectionStart;
                        if (!string.IsNullOrEmpty(textBox.SelectedText))
                        {
                            // Example: "hello" with "ll" selected (start 2, length 2) becomes
                            // "heo", with the caret back at 2.
                            textBox.Text = textBox.Text.Remove(textBox.SelectionStart, textBox.SelectionLength);
                            textBox.SelectionStart = length;
                        }
                        else if (textBox.SelectionStart != 0)
                        {
                            // Example: "hello" with the caret at 3 removes the 'l' at index 2,
                            // giving "helo" with the caret at 2; a caret at 0 with no selection
                            // changes nothing.
                            textBox.Text = textBox.Text.Remove(textBox.SelectionStart - 1, 1);
                            textBox.SelectionStart = length - 1;
                        }
                    }

                    // Focus returns to the box in every case, including empty text, so typing can
                    // continue after the click.
                    textBox.Focus();
                }
            }
        }
    }
}
