/*
 * Base of the wizard's step windows. UserAction is what the user chose on the step; when
 * SystemCloseEnabled is false the step keeps its window open (see FormAction's FormClosing).
 */
using System.Windows.Forms;

namespace InstallationAssistant.Controls.Base
{
    public class BaseForm : Form
    {
        public DialogResult UserAction { get; set; }

        public bool SystemCloseEnabled { get; set; }

        public BaseForm()
        {
            UserAction = DialogResult.None;
            SystemCloseEnabled = true;
            StartPosition = FormStartPosition.CenterScreen;
        }
    }
}
