/*
 * Maps the three listed state error codes to localization keys; LocalizeCore returns the
 * unknown-error string for any other code.
 */
using System.Collections.Generic;

namespace gardaLia.Views.Localization.Errors
{
    public class StateErrors
    {
        public static Dictionary<uint, LocalizationNames> Errors = new Dictionary<uint, LocalizationNames>
        {
            {1, LocalizationNames.StateError1},
            {10, LocalizationNames.StateError10},
            {11, LocalizationNames.StateError11},
        };
    }
}
