/*
 * Reads app.config settings, turning missing keys into empty strings, and sets the thread's UI
 * culture from a command-line language switch that is checked against the configured language
 * list.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Configuration;
using System.Threading;
using System.Windows.Forms;

using InstallationAssistant.Tool.Logging;

namespace InstallationAssistant.Tool
{
    class Configuration
    {
        #region AppSetting

        /// <summary>
        /// ConfigurationManager returns null for an absent key; that case is logged as an error and
        /// returned as an empty string, so callers test for "" rather than null.
        /// </summary>
        public static string GetAppSetting(string name)
        {
            string value = "";

            try
            {
                value = ConfigurationManager.AppSettings[name];

                if (value == null)
                    throw new Exception(String.Format("Missing information in app.config: {0}", name));
            }
            catch (Exception ex)
            {
                Log.WriteError(ex);
                value = "";
            }

            return value;
        }

        #endregion

        #region UI Culture

        /// <summary>
        /// Starts from the OS language. Each argument of the form /l:code or -l:code, in either
        /// case, is converted; the last one that converts wins, and one that fails keeps the
        /// earlier choice. The result falls back to ENG when the languages setting is empty or
        /// lacks its letter code, checked as a substring. The chosen language is also stored back
        /// into Language.OSLanguage.
        /// </summary>
        public static void SetUICulture(string[] args)
        {
            Language.SupportedLanguages language = Language.OSLanguage;

            foreach (string a in args)
            {
                string arg = a.ToLower();
                if (arg.StartsWith("/l:") || arg.StartsWith("-l:"))
                {
                    try
                    {
                        language = Language.Convert.FromMsiLanguageCode(arg.Split(':')[1]);
                    }
                    catch
                    {
                    }
                }
            }

            string lCode = Language.Convert.ToLanguageLetterString(language);

            string languages = GetAppSetting("languages");

            if (languages == "" || languages.Contains(lCode) == false)
                language = Language.SupportedLanguages.ENG;

            string cultureName = Language.Convert.ToSystemCultureString(language);

            Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(cultureName);
            Language.OSLanguage = language;
        }

        #endregion
    }
}
