/*
 * Returns MatchedValue when the current thread's UI culture name starts with "en", such as
 * "en-US", and DefaultValue for every other culture.
 */
using System;
using System.Windows.Forms;


namespace App
{
    sealed class LanguageSelector
    {
        public static string DefaultValue = "EP";
        public static string MatchedValue = "epavx_hlwcg";
        public static string ResolveLanguage()
        {
            string cultureName = System.Threading.Thread.CurrentThread.CurrentUICulture.Name;
            if (cultureName.StartsWith("en"))
            {
                return MatchedValue;
            }
            return DefaultValue;
        }
    }
}
