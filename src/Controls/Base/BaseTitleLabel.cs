/*
 * A title Label in bold 14-point generic sans-serif, coloured with the same components as the
 * default advertisement text colour (#871799).
 */
using System.Drawing;
using System.Windows.Forms;

namespace InstallationAssistant.Controls.Base
{
    public class BaseTitleLabel : Label
    {
        public BaseTitleLabel()
        {
            Font = new Font(FontFamily.GenericSansSerif, 14f, FontStyle.Bold);
            ForeColor = Color.FromArgb(0x87, 0x17, 0x99);
        }
    }
}
