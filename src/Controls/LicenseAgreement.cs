/*
 * The licence part of the welcome step: a check box to accept the licence and links that ask for
 * the licence agreement and the privacy statement to be shown.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace InstallationAssistant.Controls
{
    public class LicenseAgreement : UserControl
    {
        /// <summary>
        /// The check box's Checked state is the only record of acceptance; AgreementAccepted reads
        /// and writes it directly.
        /// </summary>
        private readonly CheckBox checkBoxAccept = new CheckBox();
        private readonly LinkLabel linkLicense = new LinkLabel();
        private readonly LinkLabel linkPrivacy = new LinkLabel();
        /// <summary>
        /// Starts true because the privacy link is visible until ShowPrivacy is set; the setter
        /// keeps this flag and the link's visibility in step.
        /// </summary>
        private bool _showPrivacy = true;

        public LicenseAgreement()
        {
            checkBoxAccept.Name = "checkBoxAccept";
            checkBoxAccept.Text = "I accept the terms of the licence agreement";
            checkBoxAccept.Location = new Point(0, 0);
            checkBoxAccept.Size = new Size(380, 24);

            linkLicense.Name = "linkLicense";
            linkLicense.Text = "Licence agreement";
            linkLicense.Location = new Point(18, 28);
            linkLicense.AutoSize = true;
            // The link handlers open nothing themselves; they only raise ShowLicenseAgreement, so
            // a click has no effect until the owner subscribes and shows the document.
            linkLicense.LinkClicked += delegate (object sender, LinkLabelLinkClickedEventArgs e)
            {
                // The null check lets a click with no subscriber pass without a
                // NullReferenceException.
                if (ShowLicenseAgreement != null)
                    ShowLicenseAgreement(this, EventArgs.Empty);
            };

            linkPrivacy.Name = "linkPrivacy";
            linkPrivacy.Text = "Privacy statement";
            linkPrivacy.Location = new Point(180, 28);
            linkPrivacy.AutoSize = true;
            linkPrivacy.LinkClicked += delegate (object sender, LinkLabelLinkClickedEventArgs e)
            {
                if (ShowPrivacyStatement != null)
                    ShowPrivacyStatement(this, EventArgs.Empty);
            };

            // All three children use fixed locations, so the check box sits on top and both links
            // share the row below it, indented by 18 pixels.
            Controls.Add(checkBoxAccept);
            Controls.Add(linkLicense);
            Controls.Add(linkPrivacy);
        }

        public bool AgreementAccepted
        {
            get { return checkBoxAccept.Checked; }
            set { checkBoxAccept.Checked = value; }
        }

        public bool ShowPrivacy
        {
            get { return _showPrivacy; }
            set
            {
                _showPrivacy = value;
                // Hiding the link only removes it from view; a hidden link can't be clicked, so
                // ShowPrivacyStatement is then never raised even if subscribed.
                linkPrivacy.Visible = value;
            }
        }

        public delegate void ShowLicenseAgreementDelegate(object sender, EventArgs e);
        public event ShowLicenseAgreementDelegate ShowLicenseAgreement;

        public delegate void ShowPrivacyStatementDelegate(object sender, EventArgs e);
        public event ShowPrivacyStatementDelegate ShowPrivacyStatement;
    }
}
