/*
 * Runs Program.Main from start to end against the test server, with Answerer playing the user. It
 * covers the express run with its pipe messages, registry values, the launch of the installed
 * program and the cleanup; a run that needs a reboot, with a shutdown command that only records
 * its arguments; the custom mode; and cancelling the action step. ClearProductKey deletes the
 * product's registry tree before each test so that the values checked afterwards come from that
 * run.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using InstallationAssistant.Steps;
using InstallationAssistant.Tool;
using Microsoft.Win32;
using NUnit.Framework;

namespace InstallationAssistant.Tests
{
    [TestFixture, Apartment(System.Threading.ApartmentState.STA), NonParallelizable]
    public class WizardTests
    {
        /// <summary>
        /// The setup writes here, and the tests read ShowEULA and DownloadCache from this key.
        /// </summary>
        const string ProductKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Normenex\PDF\V1";

        /// <summary>
        /// A started program inherits the process's file descriptor 1 and not Console.Out, so
        /// stdout is redirected at that level through libc.
        /// </summary>
        [DllImport("libc")] static extern int dup(int fd);
        [DllImport("libc")] static extern int dup2(int fd, int fd2);
        [DllImport("libc")] static extern int open(string path, int flags, int mode);
        [DllImport("libc")] static extern int close(int fd);

        [SetUp]
        public void ClearProductKey()
        {
            // With false as the second argument, a missing tree is not an error.
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Normenex", false);
        }

        [Test]
        public void ExpressRunInstallsThroughThePipeWritesTheRegistryLaunchesAndCleansUp()
        {
            Stand.StartServer();
            // The launched program writes to the standard output it inherits: catch it in a file.
            string output = Path.Combine(TestContext.CurrentContext.TestDirectory, "launched-output");
            int standardOutput = dup(1);
            int file = open(output, 0x241 /* O_WRONLY | O_CREAT | O_TRUNC */, 0x1a4);
            dup2(file, 1);
            using (Answerer answerer = new Answerer(form => false))
            {
                Stand.RunMain();
                // The four windows in this order are the express path, with its finish step.
                Assert.That(answerer.Seen, Is.EqualTo(new[] { "FormInitialization", "FormWelcome", "FormAction", "FormFinish" }));
            }
            // The program is launched without waiting for it, so the loop polls for its line for
            // up to 100 × 100 ms, ten seconds.
            for (int i = 0; i < 100 && !File.ReadAllText(output).Contains("NormenexPDF started"); i++)
                System.Threading.Thread.Sleep(100);
            // Stdout is restored before the assertions so that test output goes to the real stdout
            // again.
            dup2(standardOutput, 1);
            close(file);
            StringAssert.Contains("NormenexPDF started", File.ReadAllText(output), "the installed program was started");

            string log = Stand.ReadLog();
            // The first line of the log must be the start entry, so nothing from earlier runs
            // remains.
            StringAssert.Contains("[INFO] Application started", log.Split('\n')[0], "the log was cleaned at start");
            StringAssert.Contains("PipeMessageArrived: 'STEPS=20'", log);
            StringAssert.Contains("PipeMessageArrived: 'FINISH'", log);
            StringAssert.Contains("The action state is Ready", log);
            StringAssert.Contains("FormFinish' dialog (Success)", log);
            StringAssert.Contains("Launching the App.", log);
            StringAssert.DoesNotContain("TaskScheduler", log);

            // The value is compared with the integer 1, so it has to be stored as a number and not
            // as a string.
            Assert.That(Registry.GetValue(ProductKey, "ShowEULA", null), Is.EqualTo(1));
            string cache = (string)Registry.GetValue(ProductKey, "DownloadCache", null);
            Assert.That(File.Exists(Path.Combine(cache, "setup.exe")), "the unpacked setup stays as the download cache");
            // Installer joins the LanguagePack folder and the file name with a backslash: on Linux that is one file name.
            Assert.That(Directory.EnumerateFiles(Path.Combine(cache, "System32"), "*langpack_eng.lp", SearchOption.AllDirectories).Any());

            // Group 1 takes the folder in front of setupinfo.xml in the log's download entry, with
            // either path separator.
            string downloadFolder = Regex.Match(log, @"-> '(.*)[/\\]setupinfo.xml'").Groups[1].Value;
            Assert.That(Directory.Exists(downloadFolder), Is.False, "the downloads are cleaned up");
            // The finish entry has to be the last line of the log.
            StringAssert.EndsWith("Application finished" + Environment.NewLine, log);
        }

        [TestCase(true)]
        [TestCase(false)]
        public void ExpressRunThatNeedsARebootRestartsOnlyWhenAsked(bool restart)
        {
            // A shutdown that only records its arguments comes first on PATH.
            string bin = Path.Combine(TestContext.CurrentContext.TestDirectory, "shutdown-recorder");
            string record = Path.Combine(bin, "called");
            Directory.CreateDirectory(bin);
            // File.Delete does not fail on a missing file, so each case starts without a record
            // from the previous one.
            File.Delete(record);
            // The script writes its arguments to the record file. ':' is the Unix PATH separator,
            // so the script is found before the system's shutdown.
            File.WriteAllText(Path.Combine(bin, "shutdown"), "#!/bin/sh\necho \"$@\" > '" + record + "'\n");
            Process.Start("chmod", "+x " + Path.Combine(bin, "shutdown")).WaitForExit();
            string path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", bin + ":" + path);

            Stand.StartServer("--reboot");
            bool rebootOffered = false;
            using (new Answerer(form =>
            {
                if (form is Steps.Welcome.FormFinish)
                {
                    rebootOffered = Answerer.Find<CheckBox>(form, "checkBoxReboot").Visible;
                    // The box's visibility is recorded and its tick set, and then false lets the
                    // default Finish close the step.
                    Answerer.Find<CheckBox>(form, "checkBoxReboot").Checked = restart;
                }
                return false;
            }))
            {
                Stand.RunMain();
            }
            Environment.SetEnvironmentVariable("PATH", path);
            // Only a requested restart writes the record, so only then does the loop wait for it,
            // up to five seconds.
            for (int i = 0; i < 50 && restart && !File.Exists(record); i++)
                System.Threading.Thread.Sleep(100);

            string log = Stand.ReadLog();
            StringAssert.Contains("The action state is ReadyReboot", log);
            Assert.That(rebootOffered);
            Assert.That(log.Contains("Restarting the OS."), Is.EqualTo(restart));
            // "-r now" are the arguments that SystemEx.RebootSystem passes on Unix; without a
            // restart no record exists.
            Assert.That(File.Exists(record) ? File.ReadAllText(record).Trim() : null, Is.EqualTo(restart ? "-r now" : null));
            Assert.That(Registry.GetValue(ProductKey, "ShowEULA", null), Is.EqualTo(1));
        }

        [Test]
        public void CustomRunStartsTheInteractiveSetupWithoutFinishStep()
        {
            Stand.StartServer();
            using (Answerer answerer = new Answerer(form =>
            {
                // The radio button is switched on the UI thread, and null keeps the window under
                // watch. On the next tick the button is checked, so false lets the default Next go
                // on.
                if (form is Steps.Welcome.FormWelcome && Answerer.Find<RadioButton>(form, "radioButtonCustom").Checked == false)
                {
                    form.BeginInvoke(new MethodInvoker(() => Answerer.Find<RadioButton>(form, "radioButtonCustom").Checked = true));
                    return null;
                }
                return false;
            }))
            {
                Stand.RunMain();
                Assert.That(answerer.Seen, Does.Not.Contain("FormFinish"));
            }

            string log = Stand.ReadLog();
            // The custom command line lacks "silent", so the setup never connects to the pipe, and
            // the log says so.
            StringAssert.Contains("CmdLine: '/l:1033 langbase'", log);
            StringAssert.Contains("No piping. Maybe it is custom mode.", log);
            StringAssert.Contains("The action state is Ready", log);
        }

        [Test]
        public void CancelInTheActionStepAsksFirst()
        {
            // FormAction gets a new semaphore with one free slot, as Stand.RunMain gives it.
            FormAction._closingSemaphore = new System.Threading.Semaphore(1, 1);
            // Information not collected: the step waits at Starting.
            FormAction formAction = new FormAction { downloadSetupResources = new Steps.Download.DownloadSetupResources() };
            // Trace: the first Cancel brings question 1, which gets No. Since cancels then equals
            // questions, a second Cancel follows. Question 2 is left to the default, OK or Yes,
            // which ends in Cancelled with two questions.
            int questions = 0, cancels = 0;
            using (Answerer answerer = new Answerer(form =>
            {
                if (form is FormAction)
                {
                    // Cancel again once the first question got its No.
                    if (cancels == questions && cancels < 2 && Answerer.Click(form, "Cancel"))
                        cancels++;
                    return null;
                }
                // Every window other than FormAction counts as a question.
                return ++questions == 1 ? Answerer.Click(form, "No") : false;
            }))
            {
                formAction.ShowDialog();
            }

            Assert.That(questions, Is.EqualTo(2));
            Assert.That(formAction.ActionState, Is.EqualTo(FormAction.ActionStates.Cancelled));
        }

        [Test]
        public void CancelWhileTheLanguagePackDownloadsStopsTheDownload()
        {
            Stand.StartServer();
            FormInitialization formInitialization = new FormInitialization();
            using (new Answerer(form => false))
                formInitialization.ShowDialog();
            // The language pack comes from a server that answers only once the step has closed.
            TcpListener languagePackServer = new TcpListener(IPAddress.Loopback, 0);
            // The listener never accepts during the step, so the language pack download hangs
            // until the cancel.
            languagePackServer.Start();
            formInitialization.downloadSetupResources.AssistantInfo.LanguagePackFile.Location.Server =
                "http://127.0.0.1:" + ((IPEndPoint)languagePackServer.LocalEndpoint).Port + "/langpack_eng.lp";

            FormAction._closingSemaphore = new System.Threading.Semaphore(1, 1);
            FormAction formAction = new FormAction { downloadSetupResources = formInitialization.downloadSetupResources };
            // The log is emptied so that the check at the end sees only this step's entries.
            File.WriteAllText(Tool.Logging.Log.LogFile, "");
            using (new Answerer(form =>
            {
                // Cancel once the language pack download runs; the question gets the default Yes.
                if (form is FormAction)
                    return formAction.ActionState == FormAction.ActionStates.LanguagePackDownloading && Answerer.Click(form, "Cancel") ? true : (bool?)null;
                return false;
            }))
            {
                formAction.ShowDialog();
            }
            // A connection waiting from the download gets a late answer whose 4-byte body matches
            // its Content-Length. An IOException is ignored because the cancelled download may
            // already have dropped the connection.
            if (languagePackServer.Pending())
                using (TcpClient client = languagePackServer.AcceptTcpClient())
                {
                    byte[] answer = System.Text.Encoding.ASCII.GetBytes("HTTP/1.0 200 OK\r\nContent-Length: 4\r\n\r\nlate");
                    try { client.GetStream().Write(answer, 0, answer.Length); } catch (IOException) { }
                }
            // Messages are pumped for three seconds, so a download that completes late would have
            // the chance to start the setup before the log is checked.
            for (int i = 0; i < 30; i++)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(100);
            }
            languagePackServer.Stop();

            Assert.That(formAction.ActionState, Is.EqualTo(FormAction.ActionStates.Cancelled));
            StringAssert.DoesNotContain("LaunchInstaller", Stand.ReadLog(), "the setup is not started after the cancel");
        }
    }
}
