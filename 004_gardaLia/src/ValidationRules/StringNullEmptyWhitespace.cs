/*
 * WPF validation rule for greeting input that fails when there is no visible text and gives a
 * fixed error message.
 */
using System;

using System.Windows.Controls;
using System.Globalization;

namespace gardaLia.ValidationRules
{
    public class StringNullEmptyWhitespace : ValidationRule
    {
        /// <summary>
        /// Any non-null value is judged by its ToString text, so a number passes when that text is
        /// not blank.
        /// </summary>
        public override System.Windows.Controls.ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // A null value, blank or whitespace-only text fails.
            return new ValidationResult(!String.IsNullOrWhiteSpace(value?.ToString()), "You must enter a greeting.");
        }
    }
}
