/*
 * The languages the assistant offers and their codes: the Windows language code (LCID) used on the
 * command line and handed to the setup, the letter code matched against the setup information XML
 * and the languages setting, and the system culture name.
 */
using System;
using System.Globalization;

namespace InstallationAssistant.Tool
{
    public static class Language
    {
        public enum SupportedLanguages
        {
            ENG,
            DEU,
            FRA
        }

        /// <summary>
        /// Starts from the system's UI culture; Configuration.SetUICulture stores its choice here.
        /// </summary>
        public static SupportedLanguages OSLanguage = FromCulture(CultureInfo.CurrentUICulture);

        private static SupportedLanguages FromCulture(CultureInfo culture)
        {
            switch (culture.TwoLetterISOLanguageName)
            {
                case "de": return SupportedLanguages.DEU;
                case "fr": return SupportedLanguages.FRA;
                default: return SupportedLanguages.ENG;
            }
        }

        public static class Convert
        {
            /// <summary>
            /// Throws ArgumentException for a code that is not one of the offered languages.
            /// </summary>
            public static SupportedLanguages FromMsiLanguageCode(string code)
            {
                switch (code.Trim())
                {
                    case "1033": return SupportedLanguages.ENG;
                    case "1031": return SupportedLanguages.DEU;
                    case "1036": return SupportedLanguages.FRA;
                    default: throw new ArgumentException(String.Format("Unknown language code: '{0}'", code));
                }
            }

            public static string ToString(SupportedLanguages language)
            {
                return language.ToString().ToLower();
            }

            public static string ToLanguageLetterString(SupportedLanguages language)
            {
                return ToString(language);
            }

            public static string ToSystemCultureString(SupportedLanguages language)
            {
                switch (language)
                {
                    case SupportedLanguages.DEU: return "de-DE";
                    case SupportedLanguages.FRA: return "fr-FR";
                    default: return "en-US";
                }
            }

            public static string ToMsiLanguageCodeString(SupportedLanguages language)
            {
                switch (language)
                {
                    case SupportedLanguages.DEU: return "1031";
                    case SupportedLanguages.FRA: return "1036";
                    default: return "1033";
                }
            }
        }
    }
}
