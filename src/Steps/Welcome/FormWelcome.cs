/*
 * Shows the welcome step, where the user chooses express or custom installation and accepts the
 * licence; the caller reads the choices from SelectedInstallMode and AgreementAccepted after the
 * dialog closes. The caller should set LocalLicenseAgreement and LocalPrivacyStatement before
 * showing the form. Load uses the privacy path to decide whether the privacy link appears, and the
 * licence handler falls back to an embedded RTF resource when the licence path does not exist.
 * Next sets UserAction to OK and closes, and Cancel closes without setting it.
 */
using InstallationAssistant.Controls;
using InstallationAssistant.Tool;
using InstallationAssistant.Tool.Logging;
using System;
using System.IO;
using System.Windows.Forms;

namespace InstallationAssistant.Steps.Welcome
{
    public partial class FormWelcome : Controls.Base.BaseForm
    {
        #region Members

        public Program.InstallMode SelectedInstallMode
        {
            get 
            {
                // Only a checked custom button gives Custom, so any other state reads as Express,
                // including the case where neither button is checked.
                return this.radioButtonCustom.Checked ? Program.InstallMode.Custom : Program.InstallMode.Express;
            }
            set
            {
                // The setter writes both buttons, so setting Express also clears Custom, and
                // setting Custom also clears Express.
                this.radioButtonExpress.Checked = value == Program.InstallMode.Express;
                this.radioButtonCustom.Checked = value == Program.InstallMode.Custom;
            }
        }

        public bool AgreementAccepted
        {
            get
            {
                return this.licenseAgreement1.AgreementAccepted;
            }

            set
            {
                this.licenseAgreement1.AgreementAccepted = value;
            }
        }

        public String LocalLicenseAgreement
        {
            get;
            set;
        }

        public String LocalPrivacyStatement
        {
            get;
            set;
        }

        #endregion

        #region De/Constructors

        public FormWelcome()
        {
            InitializeComponent();
            // These run after InitializeComponent, so they replace whatever defaults the designer
            // set on the radio buttons and the agreement control.
            SelectedInstallMode = Program.InstallMode.Express;            
            AgreementAccepted = false;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// On Load Event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FormWelcome_Load(object sender, EventArgs e)
        {
            // File.Exists returns false for a null or empty path, so a LocalPrivacyStatement that
            // was never set hides the privacy link. The privacy handler later relies on this flag.
            Log.WriteInfo(@"Showing the Welcome dialog");

            // Eliminte "Service Agreement" from the View when the privact statement is not available.
            this.licenseAgreement1.ShowPrivacy = File.Exists(this.LocalPrivacyStatement);

            // A non-empty Edition setting is appended to the title after a space: with the title
            // "Setup" and the edition "Pro", the label reads "Setup Pro".
            String edition = Configuration.GetAppSetting("Edition");
            if(edition != "")
            {
                this.titleLabel.Text += " " + edition;
            }
        }
        
        /// <summary>
        /// On Navigation.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void navigationPanel1_NavigationButtonClicked(object sender, Controls.NavigationPanel.ButtonClickedEventArgs e)
        {
            if (e.ButtonType == NavigationPanel.Buttons.Next)
            {
                Log.WriteInfo(@"Next button was clicked on Welcome dialog.");

                // This handler does not look at AgreementAccepted. The caller sees OK here and
                // reads the acceptance state itself.
                this.UserAction = DialogResult.OK;
                this.Close();
            }
            else if (e.ButtonType == NavigationPanel.Buttons.Cancel)
            {
                Log.WriteInfo(@"Cancel button was clicked on Welcome dialog.");
                
                // Cancel only closes the form and leaves UserAction as it was, which is how the
                // caller tells it apart from Next.
                this.Close();
            }
        }

        /// <summary>
        /// Display the license agreement dialog.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void licenseAgreement1_ShowLicenseAgreement(object sender, EventArgs e)
        {
            Log.WriteInfo(@"Showing the License Agreement.");
            
            FormAgreementInfo formAgreement = null;

            // Use the local version when available
            if (File.Exists(this.LocalLicenseAgreement))
            { 
                // A local file is used only when the path exists. For a null or empty path
                // File.Exists is false, so the embedded English RTF is shown instead.
                formAgreement = new FormAgreementInfo(FormAgreementInfo.ContentSourceType.File, this.LocalLicenseAgreement);
            }
            else 
            {                    
                formAgreement = new FormAgreementInfo(FormAgreementInfo.ContentSourceType.Resource, "InstallationAssistant.EmbeddedResources.Docs.eulaeng.rtf");
            }

            formAgreement.ShowDialog(this);
            formAgreement.Dispose();
        }

        /// <summary>
        /// Display the privacy statement dialog.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void licenseAgreement1_ShowPrivacyStatement(object sender, EventArgs e)
        {
            Log.WriteInfo(@"Showing the Provacy Statement.");

            // The check reuses the flag that Load set, so this dialog opens only for a file that
            // existed when the form loaded.
            if (this.licenseAgreement1.ShowPrivacy)
            {                
                FormAgreementInfo formAgreement = new FormAgreementInfo(FormAgreementInfo.ContentSourceType.File, this.LocalPrivacyStatement);
                formAgreement.ShowDialog(this);
                formAgreement.Dispose();
            }
        }
                
        /// <summary>
        /// Logs whether the agreement was accepted, and separately whether the close was reported
        /// as a user close.
        /// </summary>
        private void FormWelcome_FormClosed(object sender, FormClosedEventArgs e)
        {
            // show final result.
            if (this.AgreementAccepted)
            {
                Log.WriteInfo(@"Agreement accepted.");
            }
            else
            {
                Log.WriteInfo(@"Agreement not accepted.");
            }
            
            if (e.CloseReason == CloseReason.UserClosing)
            {
                Log.WriteInfo(@"The user cancelled the Welcome dialog.");
            }
        }
        
        /// <summary>
        /// Copies the panel's back colour to each child, so the borderless read-only text box
        /// blends into the panel whenever the panel colour changes.
        /// </summary>
        private void panelExpress_BackColorChanged(object sender, EventArgs e)
        {
            foreach (Control ctl in this.panelExpress.Controls)
            {
                ctl.BackColor = this.panelExpress.BackColor;
            }
        }

        private void panelCustom_BackColorChanged(object sender, EventArgs e)
        {
            foreach (Control ctl in this.panelCustom.Controls)
            {
                ctl.BackColor = this.panelCustom.BackColor;
            }
        }
                
        #endregion
    }
}
