using System.Collections.Generic;
using System.Linq;
using System.Text;
using gardaLia.Views.Localization.Errors;

namespace gardaLia.Views.Localization
{
    public class LocalizeCore
    {
        /// <summary>
        /// Gets the corresponding string from CoreErrors dictionary
        /// </summary>
        /// <param name="errorCode">VCoreErrorCode</param>
        /// <returns>LocalizedString</returns>
        public static string GetCoreErrorMessage(uint errorCode)
        {
            return GetErrorMessage(errorCode, CoreErrors.Errors);
        }

        /// <summary>
        /// Gets the corresponding string from MessageErrors dictionary
        /// </summary>
        /// <param name="errorCode">VMessageErrorCode</param>
        /// <returns>LocalizedString</returns>
        public static string GetMessageErrorMessage(uint errorCode)
        {
            return GetErrorMessage(errorCode, MessageErrors.Errors);
        }

        /// <summary>
        /// Gets the corresponding string from StateErrors dictionary
        /// </summary>
        /// <param name="errorCode">VStateErrorCode</param>
        /// <returns>LocalizedString</returns>
        public static string GetStateErrorMessage(uint errorCode)
        {
            return GetErrorMessage(errorCode, StateErrors.Errors);
        }

        /// <summary>
        /// Unmapped codes fall back to UnknownError, so callers always get a string. It is empty
        /// only when Localize finds nothing.
        /// </summary>
        private static string GetErrorMessage(uint errorCode, Dictionary<uint, LocalizationNames> dictionary)
        {
            if (dictionary.ContainsKey(errorCode))
            {
                return Views.Localization.Localize.GetString(dictionary[errorCode]);
            }

            return Views.Localization.Localize.GetString(LocalizationNames.UnknownError);
        }
    }
}
