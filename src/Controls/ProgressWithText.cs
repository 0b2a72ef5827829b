/*
 * A progress bar with a line of text under it.
 */
using System.Windows.Forms;

namespace progressBar
{
    public class ProgressWithText : UserControl
    {
        private readonly ProgressBar bar = new ProgressBar();
        private readonly Label label = new Label();

        public ProgressWithText()
        {
            bar.Dock = DockStyle.Top;
            bar.Name = "bar";
            label.Dock = DockStyle.Fill;
            label.Name = "label";
            Controls.Add(label);
            // The bar is added last so docking handles it first: the Top bar takes the top strip
            // and the Fill label gets the rest.
            Controls.Add(bar);
        }

        public int BarHeight
        {
            get { return bar.Height; }
            set { bar.Height = value; }
        }

        public string Information
        {
            get { return label.Text; }
            set { label.Text = value; }
        }

        public bool ShowInformation
        {
            get { return label.Visible; }
            set { label.Visible = value; }
        }

        public int Value
        {
            get { return bar.Value; }
            // Passed straight to the ProgressBar, which throws ArgumentOutOfRangeException outside
            // Minimum to Maximum (0 to 100 by default).
            set { bar.Value = value; }
        }
    }
}
