namespace InstallationAssistant.Steps.Welcome
{
    partial class FormAgreementInfo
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormAgreementInfo));
            this.richTextBox = new System.Windows.Forms.RichTextBox();
            this.panelButton = new System.Windows.Forms.Panel();
            this.baseButtonOk = new InstallationAssistant.Controls.Base.BaseButton();
            this.panelButton.SuspendLayout();
            this.SuspendLayout();
            // 
            // richTextBox
            // 
            this.richTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.richTextBox, "richTextBox");
            this.richTextBox.Name = "richTextBox";
            this.richTextBox.ReadOnly = true;
            // 
            // panelButton
            // 
            this.panelButton.Controls.Add(this.baseButtonOk);
            resources.ApplyResources(this.panelButton, "panelButton");
            this.panelButton.Name = "panelButton";
            // 
            // baseButtonOk
            // 
            this.baseButtonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.baseButtonOk, "baseButtonOk");
            this.baseButtonOk.Name = "baseButtonOk";
            this.baseButtonOk.UseVisualStyleBackColor = true;
            // 
            // FormAgreementInfo
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.richTextBox);
            this.Controls.Add(this.panelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormAgreementInfo";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.panelButton.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.RichTextBox richTextBox;
        private System.Windows.Forms.Panel panelButton;
        private InstallationAssistant.Controls.Base.BaseButton baseButtonOk;
    }
}
