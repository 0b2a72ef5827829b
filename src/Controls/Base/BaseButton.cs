/*
 * A Button whose starting size is 85 by 25 pixels.
 */
using System.Drawing;
using System.Windows.Forms;

namespace InstallationAssistant.Controls.Base
{
    public class BaseButton : Button
    {
        public BaseButton()
        {
            Size = new Size(85, 25);
        }
    }
}
