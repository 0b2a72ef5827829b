/*
 * Drives the wizard's steps one window at a time. It covers Program.Main with a setting missing,
 * the culture switch, FormInitialization against the test server with its error and message cases,
 * the welcome and finish steps on their own, and the advertisement rotation. Answerer plays the
 * user by answering each open window on a timer. Stand rewrites the app settings file and starts
 * servers, so every test relies on English restoring the language, languages and key settings
 * before it runs.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using InstallationAssistant.Information;
using InstallationAssistant.Steps;
using InstallationAssistant.Steps.Download;
using InstallationAssistant.Steps.Welcome;
using InstallationAssistant.Tool;
using NUnit.Framework;

namespace InstallationAssistant.Tests
{
    /// <summary>
    /// WinForms dialogs need a single-threaded apartment, and the tests share the settings file,
    /// the log file and the static Language state, so they cannot run side by side.
    /// </summary>
    [TestFixture, Apartment(ApartmentState.STA), NonParallelizable]
    public class StepTests
    {
        [SetUp]
        public void English()
        {
            Language.OSLanguage = Language.SupportedLanguages.ENG;
            Stand.SetSetting("languages", "eng,deu,fra");
            Stand.SetSetting("key", "InstallationAssistant");
        }

        /// <summary>
        /// Every window gets the default button because the handler always returns false. The
        /// answerer is handed out so that callers can read Seen after the using block has stopped
        /// its timer.
        /// </summary>
        private static FormInitialization Initialize(out Answerer answerer)
        {
            FormInitialization formInitialization = new FormInitialization();
            using (answerer = new Answerer(form => false))
                formInitialization.ShowDialog();
            return formInitialization;
        }

        [Test]
        public void MissingSettingStopsBeforeAnyWindowAndIsLogged()
        {
            // The stale text shows whether Main resets the log when it starts.
            File.WriteAllText(Tool.Logging.Log.LogFile, "left from an earlier run");
            Stand.SetSetting("key", null);
            using (Answerer answerer = new Answerer(form => false))
            {
                Stand.RunMain();
                // Only one window appears, and it is not the initialization step, so the run stops
                // before any wizard window opens.
                Assert.That(answerer.Seen, Has.Count.EqualTo(1).And.No.Contains("FormInitialization"));
            }

            string log = Stand.ReadLog();
            StringAssert.DoesNotContain("left from an earlier run", log);
            StringAssert.Contains("Missing information in app.config: key", log);
            StringAssert.DoesNotContain("Application finished", log);
        }

        [Test]
        public void LanguageSwitchPicksTheCultureAndTheInfoXmlLanguage()
        {
            // The first argument is the program name. "/l:1031" selects DEU and the culture de-DE,
            // as the next two lines assert.
            Configuration.SetUICulture(new[] { "InstallationAssistant.exe", "/l:1031" });
            Assert.That(Language.OSLanguage, Is.EqualTo(Language.SupportedLanguages.DEU));
            Assert.That(Thread.CurrentThread.CurrentUICulture.Name, Is.EqualTo("de-DE"));

            Stand.StartServer();
            Answerer answerer;
            FormInitialization formInitialization = Initialize(out answerer);
            // The chosen language also picks the language pack that the information XML names,
            // here the German file.
            StringAssert.EndsWith("langpack_deu.lp", formInitialization.downloadSetupResources.AssistantInfo.LanguagePackFile.Location.Local);

            // An unknown code keeps the earlier choice; a language missing from the setting falls back to English.
            Configuration.SetUICulture(new[] { "-L:9999" });
            Assert.That(Language.OSLanguage, Is.EqualTo(Language.SupportedLanguages.DEU));
            // With deu no longer in the languages setting, the same "/l:1031" gives ENG and en-US.
            Stand.SetSetting("languages", "eng,fra");
            Configuration.SetUICulture(new[] { "/l:1031" });
            Assert.That(Language.OSLanguage, Is.EqualTo(Language.SupportedLanguages.ENG));
            Assert.That(Thread.CurrentThread.CurrentUICulture.Name, Is.EqualTo("en-US"));
        }

        [Test]
        public void InitializationCollectsTheSetupInformation()
        {
            Stand.StartServer();
            Answerer answerer;
            FormInitialization formInitialization = Initialize(out answerer);
            DownloadSetupResources resources = formInitialization.downloadSetupResources;
            AssistantInfo info = resources.AssistantInfo;

            // A clean run closes with OK and shows no window other than the step itself.
            Assert.That(formInitialization.DialogResult, Is.EqualTo(DialogResult.OK));
            Assert.That(answerer.Seen, Is.EqualTo(new[] { "FormInitialization" }));
            Assert.That(info.SetupFile.SizeInBytes, Is.GreaterThan(0));
            StringAssert.StartsWith(resources.LocalDownloadFolder, info.SetupFile.Local);
            Assert.That(info.Images.Select(i => Path.GetFileName(i.Location.Local)), Is.EqualTo(new[] { "ad1.png", "ad2.png" }));
            AssistantInfo.TextInfo text = info.Images[0].Texts.Single();
            // Colors are compared by ToArgb because Color.Equals also compares the color's name,
            // so White and an equal ARGB value read from a file would differ.
            Assert.That(new object[] { text.Text, text.X, text.Y, text.FontSize, text.Color.ToArgb() },
                Is.EqualTo(new object[] { "Work faster (eng)", -1f, -2f, 24f, System.Drawing.Color.White.ToArgb() }));
            StringAssert.Contains("Licence agreement (eng)", File.ReadAllText(info.LicenseAgreement.Location.Local));
            Assert.That(File.Exists(info.PrivacyStatement.Location.Local));
            Assert.That(info.Message.Text, Is.Empty);
        }

        /// <summary>
        /// Each case passes options to the test server and expects the dialog result and two state
        /// flags. For "--info-xml invalid" the file downloads but is not collected; for "--message
        /// stop" both flags are set but the result is not OK.
        /// </summary>
        [TestCase("--message stop Closed", false, true, true, TestName = "A stop message ends the wizard")]
        [TestCase("--message info Hello", true, true, true, TestName = "An info message is shown and the wizard goes on")]
        [TestCase("--info-xml invalid", false, true, false, TestName = "An invalid information XML shows its error")]
        [TestCase("--info-xml missing", false, false, false, TestName = "A failed download shows its error")]
        [TestCase(null, false, false, false, TestName = "An unreachable server shows its error")]
        public void InitializationErrorsAndMessages(string options, bool ok, bool downloaded, bool collected)
        {
            // FreePort returns a port that was free a moment ago, and nothing listens on it, so
            // the download fails.
            if (options == null)
                Stand.SetSetting("url", "http://127.0.0.1:" + Stand.FreePort());
            else
                Stand.StartServer(options.Split(' '));

            Answerer answerer;
            FormInitialization formInitialization = Initialize(out answerer);

            Assert.That(formInitialization.DialogResult == DialogResult.OK, Is.EqualTo(ok));
            Assert.That(formInitialization.downloadSetupResources.State.InfoFileDownloaded, Is.EqualTo(downloaded));
            Assert.That(formInitialization.downloadSetupResources.State.InformationCollected, Is.EqualTo(collected));
            // Every case, including the info message that lets the wizard go on, shows exactly one
            // window besides the step.
            Assert.That(answerer.Seen.Count(name => name != "FormInitialization"), Is.EqualTo(1), "one message box");
        }

        [Test]
        public void WelcomeShowsTheEmbeddedLicenceAndHidesAMissingPrivacyStatement()
        {
            // A null licence leads to the embedded text, and a null privacy statement hides its
            // link.
            FormWelcome formWelcome = new FormWelcome { LocalLicenseAgreement = null, LocalPrivacyStatement = null };
            string licence = null, title = null;
            bool clicked = false;
            bool privacyLink = true;
            // On the first visit the handler reads the welcome window and opens the licence, then
            // returns null so the window is visited again. The licence window is read and closed
            // with OK. Only after the licence text is known is the accept box ticked and the
            // window left to its default Next.
            using (new Answerer(form =>
            {
                if (form is FormAgreementInfo)
                {
                    licence = Answerer.Find<RichTextBox>(form, "richTextBox").Text;
                    return Answerer.Click(form, "OK");
                }
                if (form is FormWelcome && !clicked)
                {
                    clicked = true;
                    title = Answerer.Find<Label>(form, "titleLabel").Text;
                    privacyLink = Answerer.Find<LinkLabel>(form, "linkPrivacy").Visible;
                    LinkLabel link = Answerer.Find<LinkLabel>(form, "linkLicense");
                    // LinkLabel has no public way to raise LinkClicked, so the protected
                    // OnLinkClicked is invoked by reflection. It is posted with BeginInvoke so
                    // that the modal licence window opens after this tick returns.
                    form.BeginInvoke(new MethodInvoker(() => typeof(LinkLabel)
                        .GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) })));
                    return null;
                }
                // Until the licence has been read, the welcome window is left alone, so Next is
                // not clicked before the licence window has been handled.
                if (form is FormWelcome && licence == null)
                    return null;
                if (form is FormWelcome)
                    Answerer.Find<CheckBox>(form, "checkBoxAccept").Checked = true;
                return false;
            }))
            {
                formWelcome.ShowDialog();
            }

            StringAssert.Contains("This licence applies to the program installed by this installation assistant.", licence);
            Assert.That(title, Does.EndWith(" Standard"));
            Assert.That(privacyLink, Is.False);
            Assert.That(formWelcome.UserAction, Is.EqualTo(DialogResult.OK));
            Assert.That(formWelcome.AgreementAccepted);
            // No radio button is touched, so the default mode is asserted.
            Assert.That(formWelcome.SelectedInstallMode, Is.EqualTo(Program.InstallMode.Express));
        }

        [TestCase(FormFinish.FinishStates.Success, true, false)]
        [TestCase(FormFinish.FinishStates.SuccessReboot, false, true)]
        [TestCase(FormFinish.FinishStates.Error, false, false)]
        public void FinishOffersLaunchOnSuccessAndRebootWhenNeeded(FormFinish.FinishStates state, bool launch, bool reboot)
        {
            // Show instead of ShowDialog lets the test reach the controls directly.
            FormFinish formFinish = new FormFinish(state, true);
            formFinish.Show();
            // The reboot box is ticked in every state, yet Reboot comes out true only for
            // SuccessReboot: in Success and Error the ticked box does not count. LaunchApp is
            // never ticked by the test, so it is true in Success by default.
            Answerer.Find<CheckBox>(formFinish, "checkBoxReboot").Checked = true;

            Assert.That(Answerer.Find<CheckBox>(formFinish, "checkBoxLaunchApp").Visible, Is.EqualTo(launch));
            Assert.That(Answerer.Find<Control>(formFinish, "successLabel").Visible, Is.EqualTo(state != FormFinish.FinishStates.Error));
            formFinish.Close();
            // Program reads Reboot and LaunchApp once the dialog has closed.
            Assert.That(formFinish.Reboot, Is.EqualTo(reboot));
            Assert.That(formFinish.LaunchApp, Is.EqualTo(launch));
        }

        [Test]
        public void AdvertisementsRotateWithTheirTexts()
        {
            Stand.StartServer();
            Answerer answerer;
            DownloadSetupResources resources = Initialize(out answerer).downloadSetupResources;
            // A 50 ms interval makes three swaps arrive within a few tenths of a second.
            SwapImages swapImages = new SwapImages(resources.AssistantInfo.Images, resources.LocalDownloadFolder, TimeSpan.FromMilliseconds(50));
            var shown = new System.Collections.Generic.List<SwapImages.SwapImageEventargs>();
            // The event is raised on the swap thread while the test thread reads the list, hence
            // the lock.
            swapImages.SwapImageEvent += (sender, e) => { lock (shown) shown.Add(e); };
            Thread thread = new Thread(swapImages.Start);
            thread.Start();
            // The loop waits at most 200 × 50 ms, ten seconds, for three swaps and pumps this
            // thread's messages meanwhile. The swap thread is aborted afterwards.
            for (int i = 0; i < 200 && shown.Count < 3; i++)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            thread.Abort();

            // With two images the third swap wraps back to the first.
            Assert.That(shown.Take(3).Select(e => Path.GetFileName(e.PictureInfo.Location.Local)), Is.EqualTo(new[] { "ad1.png", "ad2.png", "ad1.png" }));
            Assert.That(shown[0].Picture.Width, Is.EqualTo(600));
            Assert.That(shown[1].PictureInfo.Texts.Single().Text, Is.EqualTo("Share documents"));
        }
    }
}
