namespace InstallationAssistant.Steps.Welcome
{
    partial class FormFinish
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormFinish));
            this.textboxSuccessDesc = new System.Windows.Forms.TextBox();
            this.checkBoxLaunchApp = new System.Windows.Forms.CheckBox();
            this.textboxErrorDesc = new System.Windows.Forms.TextBox();
            this.panelMain = new System.Windows.Forms.Panel();
            this.checkBoxReboot = new System.Windows.Forms.CheckBox();
            this.errorLabel = new InstallationAssistant.Controls.Base.BaseTitleLabel();
            this.successLabel = new InstallationAssistant.Controls.Base.BaseTitleLabel();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.panelDummyProgress = new System.Windows.Forms.Panel();
            this.navigationPanel = new InstallationAssistant.Controls.NavigationPanel();
            this.panelMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // textboxSuccessDesc
            // 
            this.textboxSuccessDesc.BackColor = System.Drawing.SystemColors.Window;
            this.textboxSuccessDesc.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.textboxSuccessDesc, "textboxSuccessDesc");
            this.textboxSuccessDesc.Name = "textboxSuccessDesc";
            this.textboxSuccessDesc.ReadOnly = true;
            // 
            // checkBoxLaunchApp
            // 
            resources.ApplyResources(this.checkBoxLaunchApp, "checkBoxLaunchApp");
            this.checkBoxLaunchApp.Checked = true;
            this.checkBoxLaunchApp.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxLaunchApp.Name = "checkBoxLaunchApp";
            this.checkBoxLaunchApp.UseVisualStyleBackColor = true;
            // 
            // textboxErrorDesc
            // 
            this.textboxErrorDesc.BackColor = System.Drawing.SystemColors.Window;
            this.textboxErrorDesc.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.textboxErrorDesc, "textboxErrorDesc");
            this.textboxErrorDesc.Name = "textboxErrorDesc";
            this.textboxErrorDesc.ReadOnly = true;
            // 
            // panelMain
            // 
            this.panelMain.BackColor = System.Drawing.SystemColors.Window;
            this.panelMain.Controls.Add(this.checkBoxReboot);
            this.panelMain.Controls.Add(this.checkBoxLaunchApp);
            this.panelMain.Controls.Add(this.textboxErrorDesc);
            this.panelMain.Controls.Add(this.textboxSuccessDesc);
            this.panelMain.Controls.Add(this.errorLabel);
            this.panelMain.Controls.Add(this.successLabel);
            resources.ApplyResources(this.panelMain, "panelMain");
            this.panelMain.Name = "panelMain";
            // 
            // checkBoxReboot
            // 
            resources.ApplyResources(this.checkBoxReboot, "checkBoxReboot");
            this.checkBoxReboot.Name = "checkBoxReboot";
            this.checkBoxReboot.UseVisualStyleBackColor = true;
            // 
            // errorLabel
            // 
            this.errorLabel.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.errorLabel, "errorLabel");
            this.errorLabel.Name = "errorLabel";
            // 
            // successLabel
            // 
            this.successLabel.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.successLabel, "successLabel");
            this.successLabel.Name = "successLabel";
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Image = InstallationAssistant.Properties.Resources.welcome;
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // panelDummyProgress
            // 
            this.panelDummyProgress.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.panelDummyProgress, "panelDummyProgress");
            this.panelDummyProgress.Name = "panelDummyProgress";
            // 
            // navigationPanel
            // 
            this.navigationPanel.BackColor = System.Drawing.SystemColors.Control;
            this.navigationPanel.ButtonMode = InstallationAssistant.Controls.NavigationPanel.Buttons.Finish;
            resources.ApplyResources(this.navigationPanel, "navigationPanel");
            this.navigationPanel.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            this.navigationPanel.Name = "navigationPanel";
            this.navigationPanel.NavigationButtonClicked += new InstallationAssistant.Controls.NavigationPanel.NavigationButtonClickedDelegate(this.navigationPanel_NavigationButtonClicked);
            // 
            // FormFinish
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.Controls.Add(this.panelMain);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.panelDummyProgress);
            this.Controls.Add(this.navigationPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormFinish";
            this.Load += new System.EventHandler(this.FormFinish_Load);
            this.panelMain.ResumeLayout(false);
            this.panelMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
        }

        private InstallationAssistant.Controls.NavigationPanel navigationPanel;
        private InstallationAssistant.Controls.Base.BaseTitleLabel successLabel;
        private System.Windows.Forms.TextBox textboxSuccessDesc;
        private System.Windows.Forms.CheckBox checkBoxLaunchApp;
        private System.Windows.Forms.TextBox textboxErrorDesc;
        private InstallationAssistant.Controls.Base.BaseTitleLabel errorLabel;
        private System.Windows.Forms.Panel panelMain;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Panel panelDummyProgress;
        private System.Windows.Forms.CheckBox checkBoxReboot;
    }
}
