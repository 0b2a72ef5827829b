/*
 * Shows read-only rich text in a fixed dialog, loaded from an embedded resource or from a file, as
 * the constructor's source type chooses.
 */
using System;
using System.Windows.Forms;

using InstallationAssistant.ResourceDll;
using InstallationAssistant.Tool.Logging;

namespace InstallationAssistant.Steps.Welcome
{
    public partial class FormAgreementInfo : Form
    {
        public FormAgreementInfo(ContentSourceType SourceType, String ContentName)
        {
          InitializeComponent();

          Log.WriteInfo("Showing FormAgreementInfo dialog.");

          if (SourceType == ContentSourceType.Resource)
          {
            SetContentFromResource(ContentName);
          }//if
          else if (SourceType == ContentSourceType.File)
          {
            SetContentFromFile(ContentName);
          }//else if
        }//constructor

        public void SetContentFromResource(string ResourceName)
        {
           using (System.IO.Stream Content = ResourceAssembly.LoadToStream(ResourceName))
             richTextBox.LoadFile(Content, RichTextBoxStreamType.RichText);
        }

        /// <summary>
        /// LoadFile with only a path expects RTF; any failure, such as a missing file or non-RTF
        /// content, is swallowed and the box stays empty.
        /// </summary>
        public void SetContentFromFile(string FileName)
        {
            try
            {
              richTextBox.LoadFile(FileName);
            }
            catch { }
        }//SetContentFromFile

        public enum ContentSourceType
        {
          Resource,
          File
        }//enum
    }//FormAgreementInfo
}
