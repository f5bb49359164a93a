/*
 * Looks up a localized string in the application resources and turns literal escape sequences into
 * real whitespace characters.
 */
using System;
using System.Linq;
using System.Windows;

namespace gardaLia.Views.Localization
{
    public static class Localize
    {
        public static string GetString(LocalizationNames name)
        {
            // used to prevent a exception when no application is running.  
            if (Application.Current == null)
            { return ""; }

            // The name of the enum member is the resource key. A missing key, or a resource that
            // is not a string, yields an empty string.
            var resource = Application.Current.TryFindResource(name.ToString()) as string;
            
            if(resource != null)
            {
                // This replaces the two-character sequence backslash-n with a newline, so the
                // stored text A\nB displays on two lines; \r and \t are handled the same way.
                ReplaceEscapedWhiteSpace(ref resource, @"\n", "\n");
                ReplaceEscapedWhiteSpace(ref resource, @"\r", "\r");
                ReplaceEscapedWhiteSpace(ref resource, @"\t", "\t");
                return resource;
            }

            return "";
        }

        private static void ReplaceEscapedWhiteSpace(ref string text, string toReplace, string replaceWith)
        {
            if(text.Contains(toReplace))
            {
                text = text.Replace(toReplace, replaceWith);
            }
        }
    }
}
