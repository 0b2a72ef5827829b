/*
 * Checks the installer's prerequisites. On failure it shows an error box to the user and then
 * throws an ApplicationErrorException with Stop set, so that Main can abort.
 */
using System;
using System.Windows.Forms;

using InstallationAssistant.Steps;
using InstallationAssistant.Tool;
using InstallationAssistant.Tool.Logging;

namespace InstallationAssistant.Tool
{
    class ErrorChecker
    {
        /// <summary>
        /// AppConfig validator
        /// </summary>
        /// <returns></returns>
        public bool AppConfigValidator()
        {
            string iFile = Configuration.GetAppSetting("info");
            string iUrl = Configuration.GetAppSetting("url");
            string iKey = Configuration.GetAppSetting("key");

            if (iFile == "" || iUrl == "" || iKey == "")
            {
                ApplicationErrorException ex = new ApplicationErrorException(Properties.Resources.String_MissingAppConfig, true);
                
                // User message
                MessageBox.Show(ex.Message, Properties.Resources.String_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);

                throw ex;
            }

            return true;
        }

        /// <summary>
        /// Online checker
        /// </summary>
        /// <returns></returns>
        public bool ServerChecker_InfoXml()
        {
            bool okay = true;

            string url = Configuration.GetAppSetting("url");
            if (url != "")
            {
                okay = Network.IsServerAlive(url);
            }

            if (okay == false)
            {
                ApplicationErrorException ex = new ApplicationErrorException(String.Format("{0} ({1})", Properties.Resources.String_DownloadServerError, url), true);
                
                // User message
                MessageBox.Show(ex.Message, Properties.Resources.String_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);

                throw ex;
            }

            return true;
        }
    }
}
