/*
 * The first step: checks that the download server answers, then collects the setup information
 * through downloadSetupResources while its progress bar follows. A message from the server is
 * shown; a fatal one ends the wizard. The dialog closes with OK only when the information was
 * collected and no fatal message came.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using InstallationAssistant.Information;
using InstallationAssistant.Steps.Download;
using InstallationAssistant.Tool;
using InstallationAssistant.Tool.Logging;

namespace InstallationAssistant.Steps
{
    public class FormInitialization : Form
    {
        /// <summary>
        /// Public field; after it finishes, its AssistantInfo and State are read in
        /// DownloadSetupResources_Finished.
        /// </summary>
        public DownloadSetupResources downloadSetupResources = new DownloadSetupResources();

        private readonly ProgressBar progressBar = new ProgressBar();

        public FormInitialization()
        {
            Text = Properties.Resources.String_Title;
            ClientSize = new Size(400, 60);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;

            progressBar.Name = "progressBar";
            progressBar.Location = new Point(20, 20);
            progressBar.Size = new Size(360, 20);
            Controls.Add(progressBar);

            // The work starts on Load, when the dialog is first shown, not in the constructor.
            Load += FormInitialization_Load;
        }

        private void FormInitialization_Load(object sender, EventArgs e)
        {
            Log.WriteInfo("FormInitialization.Load");

            try
            {
                // Only ApplicationErrorException is caught here; it ends the dialog with Abort
                // before any collecting starts.
                new ErrorChecker().ServerChecker_InfoXml();
            }
            catch (ApplicationErrorException ex)
            {
                Log.WriteError(ex.Message);
                DialogResult = DialogResult.Abort;
                // BeginInvoke posts Close to run after Load returns; ShowDialog then returns the
                // Abort set above.
                BeginInvoke(new MethodInvoker(Close));
                return;
            }

            // Both handlers are attached before Start, so no progress or finish event is missed;
            // Progress must lie in the bar's default 0 to 100 range.
            downloadSetupResources.ProgressingEvent += delegate (object s, DownloadSetupResources.ProgressingEventArgs args)
            {
                progressBar.Value = args.Progress;
            };
            downloadSetupResources.DownloadSetupResourcesFinishedEvent += DownloadSetupResources_Finished;
            downloadSetupResources.Start();
        }

        private void DownloadSetupResources_Finished(object sender, EventArgs e)
        {
            AssistantInfo.MessageInfo message = downloadSetupResources.AssistantInfo.Message;
            bool fatal = false;

            // An empty Text means the server sent no message, so no box is shown.
            if (message.Text != "")
            {
                Log.WriteInfo("Server message ({0}): {1}", message.DialogType, message.Text);
                // Only Fatal counts as fatal; Info shows an information icon and lets the wizard
                // go on.
                fatal = message.DialogType == AssistantInfo.MessageInfo.MessageTypes.Fatal;
                MessageBox.Show(this, message.Text, Properties.Resources.String_Title, MessageBoxButtons.OK,
                    fatal ? MessageBoxIcon.Error : MessageBoxIcon.Information);
            }

            // Example: information collected with an Info message gives OK; a Fatal message, or
            // information not collected, gives Abort.
            DialogResult = downloadSetupResources.State.InformationCollected && !fatal ? DialogResult.OK : DialogResult.Abort;
            Close();
        }
    }
}
