/*
 * Shows a final dialog with a success or error message for a FinishStates value and, on success,
 * offers to launch the app or reboot.
 */
using System;
using System.Windows.Forms;

namespace InstallationAssistant.Steps.Welcome
{
  public partial class FormFinish : Form
  {
    public FinishStates FinishState { get; set; }

    public FormFinish(FinishStates finishState, bool launchApp)
    {
      InitializeComponent();
      FinishState = finishState;
      checkBoxLaunchApp.Checked = launchApp;
      // The reboot box starts unchecked whatever state is passed; the launch box follows the
      // caller's launchApp.
      checkBoxReboot.Checked = false;
    }//constructor

    public bool LaunchApp
    {
      // True only for Success, the one state whose launch box FormFinish_Load shows, with the box
      // checked.
      get { return FinishState == FinishStates.Success && checkBoxLaunchApp.Checked; }
    }//LaunchApp

    public bool Reboot
    {
      // True only for SuccessReboot, the one state whose reboot box FormFinish_Load shows, with the
      // box checked; read after the dialog has closed.
      get { return FinishState == FinishStates.SuccessReboot && checkBoxReboot.Checked; }
    }

    private void FormFinish_Load(object sender, EventArgs e)
    {
      Tool.Logging.Log.WriteInfo("Loading the Finish dialog.");

      // Success and SuccessReboot show the success texts and Error shows the error texts; the
      // launch box appears only for Success and the reboot box only for SuccessReboot.
      successLabel.Visible = (FinishState == FinishStates.Success || FinishState == FinishStates.SuccessReboot);
      errorLabel.Visible = !(FinishState == FinishStates.Success || FinishState == FinishStates.SuccessReboot);

      textboxSuccessDesc.Visible = (FinishState == FinishStates.Success || FinishState == FinishStates.SuccessReboot);
      textboxErrorDesc.Visible = !(FinishState == FinishStates.Success || FinishState == FinishStates.SuccessReboot);

      checkBoxLaunchApp.Visible = (FinishState == FinishStates.Success);
      checkBoxReboot.Visible = (FinishState == FinishStates.SuccessReboot);
    }//handler

    private void navigationPanel_NavigationButtonClicked(object sender, Controls.NavigationPanel.ButtonClickedEventArgs e)
    {
      this.Close();
    }//handler

    public enum FinishStates
    {
      Success,
      SuccessReboot,
      Error
    }//FinishStates
  }//FormFinish
}//namespace
