/*
 * A TextBox that rewrites its own text as the user types, either into a dashed phone or
 * dial-string layout or into colon-separated MAC address pairs, depending on Format. Changing
 * Format only swaps the Watermark sample, and the rewriting happens in OnTextChanged. For dial
 * strings, assigning the new Text re-enters OnTextChanged, and that second pass stops because
 * formatted text reformats to the same string. The caret keeps its place because the code counts
 * the digits before it in the old text and then moves past the same number of digits in the new
 * text.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Text.RegularExpressions;

namespace gardaLia.Views.CustomControls
{
    public class FormattedTextBox : TextBox
    {
        public enum Formats
        {
            None,
            PhoneNumber,
            MacAddress,
            DialString
        }

        public static readonly DependencyProperty FormatProperty = DependencyProperty.Register("Format",
            typeof(Formats), typeof(FormattedTextBox),
                new PropertyMetadata(Formats.None, OnFormatChanged));

        public Formats Format
        {
            get { return (Formats)GetValue(FormatProperty); }
            set { SetValue(FormatProperty, value); }
        }

        /// <summary>
        /// This callback only fills Watermark with a sample of the expected shape; it does not
        /// reformat text already present.
        /// </summary>
        private static void OnFormatChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            FormattedTextBox textbox = sender as FormattedTextBox;

            if (textbox != null)
            {
                switch (textbox.Format)
                {
                    case Formats.PhoneNumber:
                    case Formats.DialString:
                        textbox.Watermark = "1-222-333-4444";
                        break;
                    case Formats.MacAddress:
                        textbox.Watermark = "1F:2E:3D:4C:5B:6A";
                        break;
                    default:
                        textbox.Watermark = string.Empty;
                        break;
                }
            }
        }

        public static readonly DependencyProperty WatermarkProperty = DependencyProperty.Register("Watermark",
            typeof(string), typeof(FormattedTextBox), new PropertyMetadata(string.Empty));

        public string Watermark
        {
            get { return (string)GetValue(WatermarkProperty); }
            set { SetValue(WatermarkProperty, value); }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            switch (Format)
            {
                case Formats.PhoneNumber:
                case Formats.DialString:
                    FormatDialString(e);
                    break;
                case Formats.MacAddress:
                    FormatMacAddress(e);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Keeps only numeric characters, lays them out again with InsertDashes, and writes the
        /// result back only when it differs from the current text.
        /// </summary>
        private void FormatDialString(TextChangedEventArgs e)
        {
            if (!CanFormat())
            {
                return;
            }

            string tempText = string.Empty;
            StringBuilder builder = new StringBuilder();
            char[] requestChars = this.Text.ToCharArray();
            foreach (char character in requestChars)
            {
                if (Char.IsNumber(character))
                {
                    builder.Append(character);
                }
            }
            tempText = builder.ToString();

            tempText = InsertDashes(tempText);

            // The rewrite may grow the text during a fresh edit that did not add exactly one
            // character. In that case, if the position just past the caret's digits in the new
            // text holds a separator, that separator is removed from the result.
            if (this.Text.Length < tempText.Length &&
                e.UndoAction == UndoAction.Create &&
                e.Changes.First().AddedLength != 1 &&
                tempText.Length > indexAfterNumbers(tempText, countNumbersBeforeCaret()) &&
                !char.IsNumber(tempText[indexAfterNumbers(tempText, countNumbersBeforeCaret())]))
            {
                tempText = tempText.Remove(indexAfterNumbers(tempText, countNumbersBeforeCaret()), 1);
            }

            // This comparison ends the recursion: assigning Text raises OnTextChanged again, and
            // the reformatted text then matches and is left alone. Tag is true only while that
            // assignment runs.
            if (this.Text != tempText)
            {
                this.Tag = true;
                // The digit count must be taken from the old text before it is replaced. For
                // "12223" with the caret at the end, the count is 5, and in the new text "1-222-3"
                // the caret lands at index 7, still after the last digit.
                int caret = countNumbersBeforeCaret();
                this.Text = tempText;
                this.CaretIndex = indexAfterNumbers(tempText, caret);
                this.Tag = false;
            }
        }

        private int countNumbersBeforeCaret()
        {
            int numbers = 0;
            for (int i = this.CaretIndex - 1; i >= 0; i--)
            {
                if (Char.IsNumber(this.Text[i]))
                {
                    numbers++;
                }
            }

            return numbers;
        }
            
        /// <summary>
        /// Returns the index just past the digit numbered numberCount. It returns 0 when
        /// numberCount is 0 and text.Length when the text has fewer digits than that.
        /// </summary>
        private int indexAfterNumbers(string text, int numberCount)
        {
            int i;
            for (i = 0; i < text.Length && numberCount > 0; i++)
            {
                if (char.IsNumber(text[i]))
                {
                    numberCount--;
                }
            }

            return i;
        }

        /// <summary>
        /// Refuses text that is null, contains a period, or contains any letter other than a
        /// lowercase x. The x is allowed because InsertDashes adds it, so the re-entered pass must
        /// still accept formatted output.
        /// </summary>
        private bool CanFormat()
        {   
            if (Text == null || Text.Contains("."))
            {
                return false;
            }
            else
            {
                foreach (char letter in Text.ToCharArray())
                {
                    if (Char.IsLetter(letter) && letter != 'x') return false;
                }
            }

            return true;

        }

        /// <summary>
        /// Inserts separators at fixed positions into a digit string, and each length check uses
        /// the length after any earlier inserts.
        /// </summary>
        internal static string InsertDashes(string tempText)
        {
            // Don't format SIP addresses
            if (!tempText.ToLower().StartsWith("sip"))
            {
                //if the number is international
                if (tempText.StartsWith("011") && tempText.Length > 3)
                {
                    // Numbers that begin with 011 get a single dash after those three digits, so
                    // 01144 becomes 011-44.
                    tempText = tempText.Insert(3, "-");
                }
                else if (tempText.StartsWith("1")) //if the number starts with a 1
                {
                    // Eleven digits 12223334444 become 1-222-333-4444. A twelfth digit pushes the
                    // length past 14, so 122233344445 becomes 1-222-333-4444x5.
                    if (tempText.Length > 3)
                    {
                        tempText = tempText.Insert(1, "-");
                    }
                    if (tempText.Length > 5)
                    {
                        tempText = tempText.Insert(5, "-");
                    }
                    if (tempText.Length > 9)
                    {
                        tempText = tempText.Insert(9, "-");
                    }
                    if (tempText.Length > 14)
                    {
                        tempText = tempText.Insert(14, "x");
                    }
                }
                else //if the number doesn't start with a 1
                {
                    // Ten digits 2223334444 become 222-333-4444, and an eleventh digit gives
                    // 222-333-4444x5. The second dash needs more than 8 characters, so seven
                    // digits stay as 222-3334.
                    if (tempText.Length > 3)
                    {
                        tempText = tempText.Insert(3, "-");
                    }
                    if (tempText.Length > 8)
                    {
                        tempText = tempText.Insert(7, "-");
                    }
                    if (tempText.Length > 12)
                    {
                        tempText = tempText.Insert(12, "x");
                    }
                }
            }

            return tempText;
        }

        /// <summary>
        /// Acts only on a single change that added text. It then moves the caret forward by the
        /// number of characters the rewrite added, so the caret stays after an inserted colon.
        /// </summary>
        private void FormatMacAddress(TextChangedEventArgs e)
        {
            if (e.Changes.Count == 1 && e.Changes.First().AddedLength > 0)
            {
                int caret = this.CaretIndex;
                caret += FormatMacAddress();
                if (caret != this.CaretIndex)
                {
                    this.Select(caret, 0);
                }
            }
        }

        /// <summary>
        /// At lengths 2, 5, 8, 11 and 14, strips everything except digits and uppercase A to F,
        /// then appends a colon after each complete pair, so 1F becomes 1F: and 1F:2E becomes
        /// 1F:2E:. Lowercase hex is stripped too, so 1f shrinks to 1 and the returned difference is
        /// -1.
        /// </summary>
        private int FormatMacAddress()
        {
            string newStr = this.Text;
            if (!String.IsNullOrEmpty(newStr))
            {
                switch (newStr.Length)
                {
                    case 2:
                        newStr = Regex.Replace(newStr, "[^0-9A-F]", string.Empty);
                        newStr = Regex.Replace(newStr, @"^([0-9A-F]{2})", "$1:");
                        break;
                    case 5:
                        newStr = Regex.Replace(newStr, "[^0-9A-F]", string.Empty);
                        newStr = Regex.Replace(newStr, @"^([0-9A-F]{2})([0-9A-F]{2})", "$1:$2:");
                        break;
                    case 8:
                        newStr = Regex.Replace(newStr, "[^0-9A-F]", string.Empty);
                        newStr = Regex.Replace(newStr, @"^([0-9A-F]{2})([0-9A-F]{2})([0-9A-F]{2})", "$1:$2:$3:");
                        break;
                    case 11:
                        newStr = Regex.Replace(newStr, "[^0-9A-F]", string.Empty);
                        newStr = Regex.Replace(newStr, @"^([0-9A-F]{2})([0-9A-F]{2})([0-9A-F]{2})([0-9A-F]{2})", "$1:$2:$3:$4:");
                        break;
                    case 14:
                        newStr = Regex.Replace(newStr, "[^0-9A-F]", string.Empty);
                        newStr = Regex.Replace(newStr, @"^([0-9A-F]{2})([0-9A-F]{2})([0-9A-F]{2})([0-9A-F]{2})([0-9A-F]{2})", "$1:$2:$3:$4:$5:");
                        break;
                    default:
                        break;
                }
            }
            // The difference must be measured before Text is overwritten, because it is the caret
            // shift the caller applies.
            int diff = newStr.Length - this.Text.Length;
            this.Text = newStr;
            return diff;
        }
    }
}
