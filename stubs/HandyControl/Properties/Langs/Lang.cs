// Stand-in for the unserved HandyControl library: only the members DalraVan calls.
using System.Globalization;

namespace HandyControl.Properties.Langs
{
    /// <summary>The few texts the controls show, in the language set by ConfigHelper.SetLang.</summary>
    internal static class Lang
    {
        internal static CultureInfo Culture = CultureInfo.CurrentUICulture;

        internal static string Confirm => Culture.TwoLetterISOLanguageName == "fa" ? "تأیید" : "OK";
    }
}
