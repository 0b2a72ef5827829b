/*
 * The button row at the bottom of the wizard's steps. ButtonMode picks the buttons shown, and a
 * click is reported through NavigationButtonClicked with the button's type.
 */
using System;
using System.Windows.Forms;

using InstallationAssistant.Controls.Base;

namespace InstallationAssistant.Controls
{
    public class NavigationPanel : FlowLayoutPanel
    {
        /// <summary>
        /// Each value names the set of visible buttons; for example, CancelNext shows Cancel and
        /// Next.
        /// </summary>
        public enum Buttons
        {
            Cancel,
            CancelNext,
            Next,
            Finish
        }

        private readonly BaseButton buttonNext = new BaseButton();
        private readonly BaseButton buttonFinish = new BaseButton();
        private readonly BaseButton buttonCancel = new BaseButton();
        private Buttons _buttonMode;

        public NavigationPanel()
        {
            // The order of adding fixes the order in the flow panel, so the visible buttons always
            // appear as Next, Finish, Cancel.
            AddButton(buttonNext, "buttonNext", "Next >", Buttons.Next);
            AddButton(buttonFinish, "buttonFinish", "Finish", Buttons.Finish);
            AddButton(buttonCancel, "buttonCancel", "Cancel", Buttons.Cancel);
            // Assigned through the property because only the setter applies visibility; without
            // it, all three buttons would start visible.
            ButtonMode = Buttons.Cancel;
        }

        private void AddButton(BaseButton button, string name, string text, Buttons type)
        {
            button.Name = name;
            button.Text = text;
            button.Margin = new Padding(5, 10, 5, 5);
            // The delegate captures this call's type argument, so each button reports its own type
            // whatever mode is active.
            button.Click += delegate (object sender, EventArgs e) { OnNavigationButtonClicked(type); };
            Controls.Add(button);
        }

        public Buttons ButtonMode
        {
            get { return _buttonMode; }
            set
            {
                _buttonMode = value;
                // Each button is checked against the mode; for example, Finish shows Finish only,
                // and no mode shows Finish together with another button.
                buttonNext.Visible = value == Buttons.Next || value == Buttons.CancelNext;
                buttonFinish.Visible = value == Buttons.Finish;
                buttonCancel.Visible = value == Buttons.Cancel || value == Buttons.CancelNext;
            }
        }

        public class ButtonClickedEventArgs : EventArgs
        {
            public Buttons ButtonType;

            public ButtonClickedEventArgs(Buttons buttonType)
            {
                ButtonType = buttonType;
            }
        }

        public delegate void NavigationButtonClickedDelegate(object sender, ButtonClickedEventArgs e);
        public event NavigationButtonClickedDelegate NavigationButtonClicked;

        protected virtual void OnNavigationButtonClicked(Buttons buttonType)
        {
            // The null check lets a click with no subscriber pass without a
            // NullReferenceException.
            if (NavigationButtonClicked != null)
                NavigationButtonClicked(this, new ButtonClickedEventArgs(buttonType));
        }
    }
}
