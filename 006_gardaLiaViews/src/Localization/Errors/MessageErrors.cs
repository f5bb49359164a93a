/*
 * Static lookup from numeric message error codes to localization resource keys; LocalizeCore reads
 * it and uses the unknown-error string for any code not listed here.
 */
using System.Collections.Generic;

namespace gardaLia.Views.Localization.Errors
{
    public class MessageErrors
    {
        /// <summary>
        /// The codes are sparse, so only the listed values resolve: 2 or 43, for example, fall
        /// through to the unknown-error text. The table is one static instance shared by every
        /// caller.
        /// </summary>
        public static Dictionary<uint, LocalizationNames> Errors = new Dictionary<uint, LocalizationNames>
        {
            {1, LocalizationNames.MessageError1},
            {3, LocalizationNames.MessageError3},
            {11, LocalizationNames.MessageError11},
            {15, LocalizationNames.MessageError15},
            {36, LocalizationNames.MessageError36},
            {37, LocalizationNames.MessageError37},
            {38, LocalizationNames.MessageError38},
            {39, LocalizationNames.MessageError39},
            {40, LocalizationNames.MessageError40},
            {41, LocalizationNames.MessageError41},
            {42, LocalizationNames.MessageError42},
            {59, LocalizationNames.MessageError59},
            {60, LocalizationNames.MessageError60},
            {61, LocalizationNames.MessageError61},
            {62, LocalizationNames.MessageError62},
            {88, LocalizationNames.MessageError88},
            {999, LocalizationNames.MessageError999}
        };
    }
}
