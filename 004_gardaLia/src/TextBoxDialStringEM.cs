using System.Linq;
using System.Windows.Controls;

namespace gardaLia
{
    /// <summary>
    /// Keeps a phone-number text box formatted (dashes) while the user types.
    /// </summary>
    public static class TextBoxDialStringEM
    {
        /// <summary>
        /// Re-formats the text from its digits and puts the caret back after the same number of
        /// digits; text that is not a phone number is left as typed.
        /// </summary>
        public static void FixAndRefreshDialString(this TextBox textBox, TextChangedEventArgs e)
        {
            string text = textBox.Text ?? "";
            string formatted = text.FormatDialString();
            if (formatted == text)
                return;
            int digitsBeforeCaret = text.Take(textBox.CaretIndex).Count(char.IsDigit);
            int caret = 0;
            for (int seen = 0; caret < formatted.Length && seen < digitsBeforeCaret; caret++)
            {
                if (char.IsDigit(formatted[caret]))
                    seen++;
            }
            textBox.Text = formatted;
            textBox.CaretIndex = caret;
        }
    }
}
