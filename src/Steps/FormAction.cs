/*
 * Runs the download-and-install stage of the assistant. On load it checks free disk space and
 * starts a background thread that rotates advertising images. Once the form is shown it downloads
 * the setup package, unpacks it, may download a language pack into the unpacked folder, then
 * launches setup.exe and turns its exit code into an ActionState. Each stage starts the next one
 * from its own completion callback, any failed stage closes the form through CloseEx, and every
 * stage reports progress through SetupStep onto one shared bar. Closing is gated by
 * SystemCloseEnabled, by a confirmation question and by the static _closingSemaphore, which
 * FormClosing takes and which is given back when the user declines to close or when the launched
 * setup finishes.
 */
#region Using Directives

using InstallationAssistant.Controls;
using InstallationAssistant.Controls.Base;
using InstallationAssistant.Steps.Download;
using InstallationAssistant.Steps.LaunchSetup;
using InstallationAssistant.Steps.Unpack;
using InstallationAssistant.Tool;
using InstallationAssistant.Tool.Logging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Security.Permissions;
using System.Threading;
using System.Windows.Forms;

#endregion Using Directives

namespace InstallationAssistant.Steps
{
    public class FormAction : BaseForm
    {
        /// <summary>
        /// Static single-slot semaphore shared by every FormAction instance. FormAction_FormClosing
        /// waits on it before deciding whether to close. The slot is released when the user answers
        /// No, and LaunchReady releases it after setup finishes. On the Yes path the slot stays
        /// taken.
        /// </summary>
        public static Semaphore _closingSemaphore = new Semaphore(1, 1);

        #region --- members ------------------------------------------------------------

        /// <summary>
        /// When true, FormClosing asks the user to confirm unless ActionState is Ready. CloseEx
        /// sets this before each programmatic close (false for automatic closes, true for the
        /// Cancel button), and Load clears it on a disk-space failure.
        /// </summary>
        private bool _CloseQuestion = true;

        /// <summary>
        /// Thread running SwapImages.Start. It is created in StartSwapImagesThread and aborted in
        /// StopSwapImagesThread when the form closes.
        /// </summary>
        private Thread _SwapImagesThread;

        /// <summary>
        /// Created in StartInstallerDownloader and null until then. StopInstallerDownloader checks
        /// for null and for its in-progress flag before touching it.
        /// </summary>
        private Downloader _InstallerDownloader;
        /// <summary>
        /// Created only when a language pack really has to be downloaded, so it can stay null for
        /// the whole run.
        /// </summary>
        private Downloader _LanguagePackDownloader;
        /// <summary>
        /// Must be assigned by the caller before the form loads. It supplies the server and local
        /// paths for both downloads, the package size for the space check, the advertising images
        /// and the local download folder. Load logs an error if it is null.
        /// </summary>
        public InstallationAssistant.Steps.Download.DownloadSetupResources downloadSetupResources;

        /// <summary>
        /// Holds the unpack folder path. StartUnpacking overwrites it with the path that
        /// UnpackingFile returns, and UnpackDestinationFolder, the cleanup code and SetupFile all
        /// read it.
        /// </summary>
        private UnpackInfo _unpackInfo = new UnpackInfo();
        /// <summary>
        /// The unpacker instance for the whole life of the form. StartUnpacking attaches its
        /// handlers, and StopUnpacking calls Stop on it during closing whether or not unpacking
        /// ever began.
        /// </summary>
        private IonicZipper packager = new IonicZipper();
        private SwapImages _SwapImages;

        /// <summary>
        /// Created in LaunchInstaller. Its LaunchFinished event drives LaunchReady.
        /// </summary>
        private SetupLauncher _setupLauncher;

        #endregion --- members ---------------------------------------------------------

        #region --- enums ---
        /// <summary>
        /// Selects what Cleanup removes. All and DownloadedEverything delete the download folder,
        /// and All and UnpackedFolder delete the unpack folder. The package-file branch runs only
        /// for DownloadedSetupPackage exactly.
        /// </summary>
        public enum CleanUpMode
        {
            All,
            DownloadedSetupPackage,
            DownloadedEverything,
            UnpackedFolder
        }

        /// <summary>
        /// Tracks the current stage. FormClosing skips the confirmation only at Ready, Cleanup
        /// keeps the unpacked folder at Ready, and StartLanguagePackDownloader uses
        /// LanguagePackDownloading to decide whether to launch the installer right away.
        /// </summary>
        public enum ActionStates
        {
            Starting,
            SetupDownloading,
            Unpacking,
            LanguagePackDownloading,
            Installing,
            Ready,
            ReadyReboot,
            Cancelled,
            Error
        }
        #endregion --- enums ---

        #region --- properties ---
        /// <summary>
        /// Selects the setup command line (Express adds silent), the disk-space formula and the
        /// layout of the progress blocks in SetupStep.
        /// </summary>
        public Program.InstallMode SelectedInstallMode { get; set; }
        public ActionStates ActionState { get; set; }

        #endregion

        #region --- constuctor ---

        /// <summary>
        /// Only builds the controls. The real work starts in the Load and Shown handlers wired in
        /// InitializeComponent.
        /// </summary>
        public FormAction()
        {
            InitializeComponent();
        }

        #endregion --- constructor ---

        #region --- Form events ---

        private void FormAction_Load(object sender, EventArgs e)
        {
            Log.WriteInfo("FormAction.FormAction_Load");

            // Draws the default caption onto the designer image first, so it shows even if a later
            // step fails.
            WriteDefaultADText();

            try
            {
                // CheckFreeDiskSpaces has already shown its own error dialog when it returns
                // false. The form is marked Error and closed without a question, and the throw
                // skips the remaining setup and lands in the catch below, which only logs it.
                if (!CheckFreeDiskSpaces())
                {
                    Log.WriteWarning("Not enough free space.");
                    ActionState = ActionStates.Error;
                    _CloseQuestion = false;
                    this.Close();
                    throw new Exception("Not enough free space.");
                }

                // Block 0 matches none of SetupStep's blocks, so this call returns without
                // touching the bar.
                SetupStep(0, Properties.Resources.String_ActionProgress_Starting, 0);
                ActionState = ActionStates.Starting;

                // A null value gets past the space check, because the NullReferenceException
                // inside CheckFreeDiskSpaces' size lookup makes it return true. It is caught here
                // instead, and the image thread is then never started.
                if (downloadSetupResources == null)
                { throw new Exception("Invalid download information."); }

                // Reached only when the space check passed and the resources are present.
                StartSwapImagesThread();
            }
            catch (Exception ex)
            {
                Log.WriteError(ex);
            }
        }

        /// <summary>
        /// Downloading begins only after the form is visible, and only when the resources report
        /// that their information was collected. Otherwise the form stays in Starting and no stage
        /// runs.
        /// </summary>
        private void FormAction_Shown(object sender, EventArgs e)
        {
            Log.WriteInfo("FormAction.FormAction_Shown");
            if (downloadSetupResources.State.InformationCollected)
            {
                StartInstallerDownloader();
            }
        }

        private void FormAction_FormClosing(object sender, FormClosingEventArgs e)
        {
            Log.WriteInfo("FormAction.FormAction_FormClosing");

            // SystemCloseEnabled is false while the installer runs (see LaunchInstaller). Every
            // close request is refused in that window, including those from CloseEx, until
            // LaunchReady turns it back on.
            if (!SystemCloseEnabled)
            {
                Log.WriteInfo("Closing ignored. The process is in non cancellable state.");
                e.Cancel = true;
                return;
            }

            Log.WriteInfo("Waiting for _closingSemaphore (by form closing).");
            // Blocks the UI thread until the single slot is free.
            _closingSemaphore.WaitOne();

            // Yes means "go ahead and close". It stays Yes when no question is asked.
            DialogResult result = DialogResult.Yes;

            if (_CloseQuestion)
            {
                // Outside Ready the user is asked, with No as the default button. Answering Yes
                // marks the run Cancelled.
                if (ActionState != ActionStates.Ready)
                {
                    result = MessageBox.Show(this,
                            Properties.Resources.String_Dialog_Cancel,
                            Properties.Resources.String_Title,
                            MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                            System.Windows.Forms.MessageBoxDefaultButton.Button2);

                    if (result == DialogResult.Yes)
                    {
                        Log.WriteInfo("The user aborted the setup download process.");

                        ActionState = ActionStates.Cancelled;
                    }
                }
            }

            // Confirmed close: every worker that might be running is stopped. Each Stop method
            // does nothing for a stage that never started or has already finished.
            if (result == DialogResult.Yes)
            {
                Log.WriteInfo("The setup download process finised.");

                StopInstallerDownloader();

                StopLanguagePackDownloader();

                StopSwapImagesThread();

                StopUnpacking();
            }
            else
            {
                Log.WriteInfo("The user didn't aborted the setup download process.");

                // Declined close: the form stays open and the semaphore slot is handed back so a
                // later close can take it again.
                e.Cancel = true;

                Log.WriteInfo("Releasing _closingSemaphore (by form closing).");
                _closingSemaphore.Release();
            }
        }

        private void FormAction_FormClosed(object sender, FormClosedEventArgs e)
        {
            Log.WriteInfo("FormAction.FormAction_FormClosed");
        }

        /// <summary>
        /// Callbacks from the downloaders, unpacker and launcher may arrive off the UI thread, so
        /// Close is marshalled through Invoke when needed. _CloseQuestion is set before Close so
        /// that FormClosing sees the new value.
        /// </summary>
        private void CloseEx(bool question)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(() =>
                {
                    _CloseQuestion = question;
                    this.Close();
                }));
            }
            else
            {
                _CloseQuestion = question;
                this.Close();
            }
        }

        /// <summary>
        /// Switches the Cancel panel and window closing together, so the user cannot cancel by
        /// either route while the installer runs.
        /// </summary>
        private void EnableCancellButton(bool isEnable)
        {
            navigationPanel1.Enabled = isEnable;
            SystemCloseEnabled = isEnable;
        }

        #endregion --- form events ---

        #region --- Cleanup ---

        /// <summary>
        /// Each selected branch deletes, then re-checks that the item exists. With wait it makes up
        /// to 3 attempts and sleeps 5 s after each one; without wait it makes a single attempt. For
        /// example, a locked package with wait=true blocks the calling thread for about 15 s before
        /// giving up. Delete errors are only logged by the Clean methods.
        /// </summary>
        public void Cleanup(CleanUpMode mode, bool wait)
        {
            Log.WriteInfo("FormAction.Cleanup");

            int retries;
            TimeSpan checkInterval = new TimeSpan(0, 0, 5);

            if (mode == CleanUpMode.DownloadedSetupPackage)
            {
                retries = wait == true ? 3 : 1;
                while (IsDownloadPackageExists() && retries > 0)
                {
                    Log.WriteInfo("Delete the download package. {0}", retries);
                    CleanDownloadPackage();
                    retries--;
                    if (wait)
                    {
                        System.Threading.Thread.Sleep(checkInterval);
                    }
                }
            }

            if (mode == CleanUpMode.All || mode == CleanUpMode.DownloadedEverything)
            {
                retries = wait == true ? 3 : 1;
                while (IsDownloadFolderExists() && retries > 0)
                {
                    Log.WriteInfo("Delete the download folder. {0}", retries);
                    CleanDownloadFolder();
                    retries--;
                    if (wait)
                    {
                        System.Threading.Thread.Sleep(checkInterval);
                    }
                }
            }

            if (mode == CleanUpMode.All || mode == CleanUpMode.UnpackedFolder)
            {
                retries = wait == true ? 3 : 1;
                // Once setup has finished (Ready), the unpacked folder is left in place.
                if (ActionState != ActionStates.Ready)
                {
                    while (IsUnpackFolderExists() && retries > 0)
                    {
                        Log.WriteInfo("Delete the unpacked cache folder. {0}", retries);
                        CleanUnpackFolder();
                        retries--;
                        if (wait)
                        {
                            System.Threading.Thread.Sleep(checkInterval);
                        }
                    }
                }
            }
        }

        private bool IsDownloadPackageExists()
        {
            return File.Exists(InstallerDownloadFileName);
        }

        /// <summary>
        /// Swallows and logs delete errors. Cleanup's loop then sees that the file still exists and
        /// tries again.
        /// </summary>
        private void CleanDownloadPackage()
        {
            if (IsDownloadPackageExists())
            {
                try
                {
                    File.Delete(InstallerDownloadFileName);
                }
                catch (Exception ex)
                {
                    Log.WriteError(ex);
                }
            }
        }

        private bool IsDownloadFolderExists()
        {
            return Directory.Exists(downloadSetupResources.LocalDownloadFolder);
        }

        /// <summary>
        /// Deletes the download folder recursively. Any failure is only logged.
        /// </summary>
        private void CleanDownloadFolder()
        {
            if (IsDownloadFolderExists())
            {
                try
                {
                    Directory.Delete(downloadSetupResources.LocalDownloadFolder, true);
                }
                catch (Exception ex)
                {
                    Log.WriteError(ex);
                }
            }
        }

        private bool IsUnpackFolderExists()
        {
            return Directory.Exists(UnpackDestinationFolder);
        }

        /// <summary>
        /// Recursively deletes the unpack folder, then walks up to four parent levels. Each parent
        /// is deleted non-recursively only while its lower-cased full path contains a fixed name
        /// fragment. A non-recursive delete throws on a non-empty folder; the catch logs that and
        /// ends the walk, so shared parents that still hold other content survive.
        /// </summary>
        private void CleanUnpackFolder()
        {
            Log.WriteInfo("FormAction.CleanUnpackFolder start");
            if (IsUnpackFolderExists())
            {
                Log.WriteInfo("FormAction.CleanUnpackFolder IsUnpackFolderExists=true");
                try
                {
                    Log.WriteInfo("FormAction.CleanUnpackFolder Deleting: '{0}'", UnpackDestinationFolder);
                    Directory.Delete(UnpackDestinationFolder, true);
                    DirectoryInfo dir = Directory.GetParent(UnpackDestinationFolder);
                    Log.WriteInfo("FormAction.CleanUnpackFolder Deleting: '{0}'", dir.FullName);
                    if (dir.FullName.ToLower().Contains("nuance"))
                    {
                        Directory.Delete(dir.FullName, false);
                        dir = Directory.GetParent(dir.FullName);
                        Log.WriteInfo("FormAction.CleanUnpackFolder Deleting: '{0}'", dir.FullName);
                        if (dir.FullName.ToLower().Contains("nuance"))
                        {
                            Directory.Delete(dir.FullName, false);
                            dir = Directory.GetParent(dir.FullName);
                            Log.WriteInfo("FormAction.CleanUnpackFolder Deleting: '{0}'", dir.FullName);
                            if (dir.FullName.ToLower().Contains("nuance"))
                            {
                                Directory.Delete(dir.FullName, false);
                                dir = Directory.GetParent(dir.FullName);
                                Log.WriteInfo("FormAction.CleanUnpackFolder Deleting: '{0}'", dir.FullName);
                                if (dir.FullName.ToLower().Contains("nuance"))
                                {
                                    Directory.Delete(dir.FullName, false);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.WriteError(ex);
                }
            }
            Log.WriteInfo("FormAction.CleanUnpackFolder end");
        }
        #endregion --- Cleanup ---

        #region --- Image swap ---

        /// <summary>
        /// The image source rotates every 30 seconds using the configured images and the local
        /// download folder. Each swap is delivered through ChangeImage.
        /// </summary>
        private void StartSwapImagesThread()
        {
            Log.WriteInfo("FormAction.StartSwapImagesThread");
            _SwapImages = new SwapImages(downloadSetupResources.AssistantInfo.Images, downloadSetupResources.LocalDownloadFolder, new TimeSpan(0, 0, 30));
            if (_SwapImages != null)
            {
                _SwapImages.SwapImageEvent += new SwapImages.SwapImageDelegate(ChangeImage);
                _SwapImagesThread = new Thread(_SwapImages.Start);
                _SwapImagesThread.Start();
            }
        }

        /// <summary>
        /// Stops the rotation with Thread.Abort, and only when the thread exists and is still
        /// alive.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, ControlThread = true)]
        private void StopSwapImagesThread()
        {
            Log.WriteInfo("FormAction.StopSwapImagesThread");
            if (_SwapImagesThread != null && _SwapImagesThread.IsAlive)
            {
                Log.WriteInfo("StopSwapImagesThread: Stopping.");
                _SwapImagesThread.Abort();
            }
        }

        /// <summary>
        /// Uses the picture carried by the event when there is one. Otherwise it loads the image
        /// from the local file: the bytes are read first, so the file handle is closed by the time
        /// the image is built from the memory stream.
        /// </summary>
        private void ChangeImage(object sender, SwapImages.SwapImageEventargs e)
        {
            try
            {
                Image image = null;

                if (e.Picture != null)
                { image = e.Picture; }
                else
                { image = Image.FromStream(new MemoryStream(File.ReadAllBytes(e.PictureInfo.Location.Local))); }

                // Failing to draw the overlay texts is only logged, and the image is still shown
                // without them.
                try
                {
                    foreach (Information.AssistantInfo.TextInfo textInfo in e.PictureInfo.Texts)
                    {
                        using (Font font = new Font(pictureBoxAD.Parent.Font.FontFamily, textInfo.FontSize))
                        using (SolidBrush brush = new SolidBrush(textInfo.Color))
                        {
                            WriteADText(textInfo.Text, image, brush, font, textInfo.X, textInfo.Y);
                        }
                    }
                }
                catch
                {
                    Log.WriteWarning("Unable to write the text to the image: '{0}'.", e.PictureInfo.Location.Local);
                }

                // The new image is assigned before the old one is disposed, so the picture box
                // never holds a disposed image.
                Image previous = pictureBoxAD.Image;
                pictureBoxAD.Image = image;
                if (previous != null)
                { previous.Dispose(); }

            }
            catch
            {
                Log.WriteWarning("Unable to change the image: '{0}'.", e.PictureInfo.Location.Local);
            }
        }

        /// <summary>
        /// Draws the default caption in a fixed colour at size 30. X = -1 centres it horizontally,
        /// and Y is 120 pixels from the top.
        /// </summary>
        private void WriteDefaultADText()
        {
            try
            {
                using (Font font = new Font(pictureBoxAD.Parent.Font.FontFamily, 30f))
                using (SolidBrush brush = new SolidBrush(ColorTranslator.FromHtml("#871799")))
                {
                    WriteADText(Properties.Resources.String_ADDefault_Line1, pictureBoxAD.Image, brush, font, -1F, 120F);
                }
            }
            catch
            {
                Log.WriteWarning("Unable to write the default text to the default AD image.");
            }
        }

        /// <summary>
        /// Negative positions act as anchors: -1 centres, -2 places 5 px from the left or top, and
        /// -3 places 5 px from the right or bottom edge. Any other value is used as given. For
        /// example, a 400-px-wide image with 200-px-wide text gives X = 100 for -1 and X = 195 for
        /// -3.
        /// </summary>
        private void WriteADText(string text, Image image, SolidBrush brush, Font font, float posX, float posY)
        {
            try
            {
                using (Graphics graphics = Graphics.FromImage(image))
                {
                    // The font that ReCalculateFont returns replaces the argument, and that
                    // returned font is disposed after drawing.
                    font = GraphicsEx.ReCalculateFont(text, image.Width, graphics, font, 0.75);

                    if (posX == -1)
                    { posX = (image.Width - graphics.MeasureString(text, font).Width) / 2; }
                    else if (posX == -2)
                    { posX = 5; }
                    else if (posX == -3)
                    { posX = image.Width - graphics.MeasureString(text, font).Width - 5; }

                    if (posY == -1)
                    { posY = (image.Height - graphics.MeasureString(text, font).Height) / 2; }
                    else if (posY == -2)
                    { posY = 5; }
                    else if (posY == -3)
                    { posY = image.Height - graphics.MeasureString(text, font).Height - 5; }

                    PointF point = new PointF(posX, posY);
                    graphics.DrawString(text, font, brush, point);
                    font.Dispose();
                }
            }
            catch
            {
                Log.WriteWarning("Unable to write the default text to the default AD image.");
            }
        }

        #endregion --- Image swap ---

        #region --- Download setup ---

        /// <summary>
        /// An empty local file name skips the download entirely, leaving ActionState at Starting
        /// with no further stage started. Errors such as an invalid server URI close the form
        /// without a question.
        /// </summary>
        private void StartInstallerDownloader()
        {
            Log.WriteInfo("FormAction.StartInstallerDownloader Thread: '{0}'", InstallerDownloadFileName);

            try
            {
                if (InstallerDownloadFileName != "")
                {
                    ActionState = ActionStates.SetupDownloading;

                    _InstallerDownloader = new Downloader(new Uri(downloadSetupResources.AssistantInfo.SetupFile.Server), InstallerDownloadFileName);

                    _InstallerDownloader.DownloaderStep += new Downloader.DownloaderStepEventDelegate(InstallerDownloaderStepEventManager);
                    _InstallerDownloader.DownloaderFinished += new Downloader.DownloaderFinishedDelegate(InstallerDownloadReady);
                    _InstallerDownloader.StartDownloadAsync();
                    // The flag is what StopInstallerDownloader checks, so it is set as soon as the
                    // asynchronous download has been started.
                    _InstallerDownloader.IsAsyncDownloadInProgress = true;
                }
            }
            catch (Exception ex)
            {
                Log.WriteError(ex);

                CloseEx(false);
            }
        }

        /// <summary>
        /// A CANCEL result is only logged, with no dialog and no close. An OK result with a
        /// non-empty local file moves on to unpacking. An OK result with a missing or zero-length
        /// file shows the generic download error. Any other result shows the downloader's own
        /// message. Both error paths close the form without a question.
        /// </summary>
        public void InstallerDownloadReady(object sender, Downloader.DownloaderFinishedEventargs e)
        {
            Log.WriteInfo("FormAction.InstallerDownloadReady");

            if (_InstallerDownloader != null)
            {
                _InstallerDownloader.IsAsyncDownloadInProgress = false;
            }

            if (e.State != Downloader.DownloaderFinishedStates.CANCEL)
            {
                if (e.State == Downloader.DownloaderFinishedStates.OK)
                {
                    if (File.Exists(InstallerDownloadFileName))
                    {
                        if (new FileInfo(InstallerDownloadFileName).Length > 0)
                        {
                            Log.WriteInfo("The setup dowloading process was successful.");

                            StartUnpacking();

                            return;
                        }
                    }

                    MessageBox.Show(this,
                            Properties.Resources.String_SetupFile_DownloadError,
                            Properties.Resources.String_Title,
                            MessageBoxButtons.OK, MessageBoxIcon.Error);

                    CloseEx(false);
                }
                else
                {
                    Log.WriteInfo("The setup dowloading process was unsuccessfull.");

                    MessageBox.Show(this,
                            e.ErrorMessage,
                            Properties.Resources.String_Title,
                            MessageBoxButtons.OK, MessageBoxIcon.Error);

                    CloseEx(false);
                }
            }
            else
            {
                Log.WriteInfo("The setup dowloading process was cancelled.");
            }
        }

        /// <summary>
        /// Ends the download by calling the downloader's completion handler with a cancelled
        /// AsyncCompletedEventArgs that carries a "User abort" error. Clearing the flag afterwards
        /// makes a second call do nothing.
        /// </summary>
        private void StopInstallerDownloader()
        {
            if (_InstallerDownloader != null && _InstallerDownloader.IsAsyncDownloadInProgress)
            {
                Log.WriteInfo("FormAction.StopInstallerDownloader");

                _InstallerDownloader.DownloadReady(this, new AsyncCompletedEventArgs(new Exception("User abort"), true, null));

                _InstallerDownloader.IsAsyncDownloadInProgress = false;
            }
        }

        /// <summary>
        /// The same local path is the download target, the unpack source, the file that Cleanup
        /// deletes and the path named in the disk-space warning.
        /// </summary>
        private string InstallerDownloadFileName
        {
            get
            {
                return downloadSetupResources.AssistantInfo.SetupFile.Local;
            }
        }

        #endregion --- Download setup ---

        #region --- Unpack ---

        private void StartUnpacking()
        {
            Log.WriteInfo("Downloader.StartUnpacking");

            try
            {
                ActionState = ActionStates.Unpacking;

                packager.UnpackingFinished += new IonicZipper.UnpackingFinishedDelegate(UnpackingReady);
                packager.UnpackingStep += new IonicZipper.UnpackingStepEventDelegate(UnpackerStepEventManager);
                // The destination passed in is the current LocalUnpackFolder, and the path that
                // UnpackingFile returns then replaces it.
                _unpackInfo.LocalUnpackFolder = packager.UnpackingFile(InstallerDownloadFileName, UnpackDestinationFolder);
            }
            catch (Exception ex)
            {
                Log.WriteError(ex);

                CloseEx(false);
            }
        }

        /// <summary>
        /// OK deletes the downloaded package (wait=true, so this can block for up to 15 s) and
        /// moves on to the language pack. ERROR shows a dialog. Any other state marks the run
        /// Cancelled. Both of those paths close without a question.
        /// </summary>
        private void UnpackingReady(object sender, IonicZipper.UnpackingFinishedEventargs e)
        {
            Log.WriteInfo("Downloader.UnpackingReady (State: '{0}')", e.State);

            if (e.State == IonicZipper.UnpackingFinishedStates.OK)
            {
                Cleanup(CleanUpMode.DownloadedSetupPackage, true);

                StartLanguagePackDownloader();

                return;
            }
            else if (e.State == IonicZipper.UnpackingFinishedStates.ERROR)
            {
                MessageBox.Show(this,
                        Properties.Resources.String_UnpackSetup_Error,
                        Properties.Resources.String_Title,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                ActionState = ActionStates.Cancelled;
            }

            CloseEx(false);
        }

        private void StopUnpacking()
        {
            if (packager != null)
            {
                Log.WriteInfo("FormAction.StopUnpacking");
                packager.Stop();
            }
        }

        public string UnpackDestinationFolder
        {
            get
            { return _unpackInfo.LocalUnpackFolder; }
        }

        #endregion --- Unpack ---

        #region --- Download language pack ---

        /// <summary>
        /// A language pack is downloaded only when a local name is configured and the unpacked
        /// setup does not already contain a file with that name. In every other case, and also when
        /// an exception is thrown here, the installer is launched straight away rather than closing
        /// the form.
        /// </summary>
        private void StartLanguagePackDownloader()
        {
            Log.WriteInfo("FormAction.StartLanguagePackDownloader Thread: '{0}'", LanguagePackDownloadFileName);

            try
            {
                if (LanguagePackDownloadFileName != "")
                {
                    if (!InstallationAssistant.Tool.Installer.IsContainsTheLanguagePack(System.IO.Path.GetFileName(LanguagePackDownloadFileName), UnpackDestinationFolder))
                    {
                        ActionState = ActionStates.LanguagePackDownloading;

                        _LanguagePackDownloader = new Downloader(new Uri(downloadSetupResources.AssistantInfo.LanguagePackFile.Location.Server), LanguagePackDownloadFileName);

                        _LanguagePackDownloader.DownloaderStep += new Downloader.DownloaderStepEventDelegate(LanguagePackDownloaderStepEventManager);
                        _LanguagePackDownloader.DownloaderFinished += new Downloader.DownloaderFinishedDelegate(LanguagePackDownloadReady);
                        _LanguagePackDownloader.StartDownloadAsync();
                        _LanguagePackDownloader.IsAsyncDownloadInProgress = true;
                    }
                    else
                    {
                        Log.WriteInfo("The setup already contains the language pack.");
                    }
                }

                // ActionState is LanguagePackDownloading only when a download was actually
                // started. In that case LanguagePackDownloadReady launches the installer later.
                if (ActionState != ActionStates.LanguagePackDownloading)
                {
                    Log.WriteInfo("No need language pack download. Continue installation.");
                    LaunchInstaller();
                }
            }
            catch (Exception ex)
            {
                Log.WriteError(ex);

                LaunchInstaller();
            }
        }

        /// <summary>
        /// OK launches the installer whether or not the pack arrived, copying it into the unpacked
        /// setup only when the file exists and is non-empty. Any other non-CANCEL result shows the
        /// error and closes without a question. CANCEL is only logged.
        /// </summary>
        public void LanguagePackDownloadReady(object sender, Downloader.DownloaderFinishedEventargs e)
        {
            Log.WriteInfo("FormAction.LanguagePackDownloadReady");

            if (_LanguagePackDownloader != null)
            {
                _LanguagePackDownloader.IsAsyncDownloadInProgress = false;
            }

            if (e.State != Downloader.DownloaderFinishedStates.CANCEL)
            {
                if (e.State == Downloader.DownloaderFinishedStates.OK)
                {
                    if (File.Exists(LanguagePackDownloadFileName) && new FileInfo(LanguagePackDownloadFileName).Length > 0)
                    {
                        Log.WriteInfo("The language pack dowloading process was successful.");
                        InstallationAssistant.Tool.Installer.CopyLanguagePackToSetup(LanguagePackDownloadFileName, UnpackDestinationFolder);
                    }
                    else
                    {
                        Log.WriteInfo("The language pack dowloading process was unsuccessful.");
                    }

                    LaunchInstaller();
                }
                else
                {
                    Log.WriteInfo("The language pack dowloading process was unsuccessfull.");

                    MessageBox.Show(this,
                            e.ErrorMessage,
                            Properties.Resources.String_Title,
                            MessageBoxButtons.OK, MessageBoxIcon.Error);

                    CloseEx(false);
                }
            }
            else
            {
                Log.WriteInfo("The setup dowloading process was cancelled.");
            }
        }

        /// <summary>
        /// Same cancellation pattern as StopInstallerDownloader, applied to the language pack
        /// download.
        /// </summary>
        private void StopLanguagePackDownloader()
        {
            if (_LanguagePackDownloader != null && _LanguagePackDownloader.IsAsyncDownloadInProgress)
            {
                Log.WriteInfo("FormAction.StopLanguagePackDownloader");

                _LanguagePackDownloader.DownloadReady(this, new AsyncCompletedEventArgs(new Exception("User abort"), true, null));

                _LanguagePackDownloader.IsAsyncDownloadInProgress = false;
            }
        }

        private string LanguagePackDownloadFileName
        {
            get
            {
                return downloadSetupResources.AssistantInfo.LanguagePackFile.Location.Local;
            }
        }
        #endregion --- Download language pack ---

        #region --- Launch ---

        /// <summary>
        /// Closing is disabled before the launch, so from here until LaunchReady every close
        /// request, the Cancel button included, is refused.
        /// </summary>
        private void LaunchInstaller()
        {
            Log.WriteInfo("FormAction.LaunchInstaller. File: '{0}'. CmdLine: '{1}'", SetupFile, SetupCmdLine);

            try
            {
                ActionState = ActionStates.Installing;
                EnableCancellButton(false);

                _setupLauncher = new SetupLauncher(SelectedInstallMode);
                _setupLauncher.LaunchFinished += new SetupLauncher.LaunchFinishedDelegate(LaunchReady);
                _setupLauncher.LaunchStep += new SetupLauncher.LaunchStepEventDelegate(SetupLauncherStepEventManager);
                _setupLauncher.Launch(SetupFile, SetupCmdLine);
            }
            catch (Exception ex)
            {
                Log.WriteError(ex);

                CloseEx(false);
            }
        }

        /// <summary>
        /// Releases the closing semaphore and re-enables closing before anything else. The exit
        /// code then becomes a final state: Finished maps to Ready, Reboot_Required to ReadyReboot,
        /// User_Canceled to Cancelled, and anything else to Error. The form then closes without a
        /// question.
        /// </summary>
        private void LaunchReady(object sender, SetupLauncher.LaunchFinishedEventargs e)
        {
            Log.WriteInfo("FormAction.LaunchReady");
            _closingSemaphore.Release();
            Log.WriteInfo("_closingSemaphore released (by launch installer).");
            EnableCancellButton(true);

            if (e.ExitCode == Autorun_Return_Codes.Finished)
            {
                Log.WriteInfo("FormAction.LaunchReady Finished");
                ActionState = ActionStates.Ready;
            }
            else if (e.ExitCode == Autorun_Return_Codes.Reboot_Required)
            {
                Log.WriteInfo("FormAction.LaunchReady Finished (Reboot required)");
                ActionState = ActionStates.ReadyReboot;
            }
            else if (e.ExitCode == Autorun_Return_Codes.User_Canceled)
            {
                Log.WriteInfo("FormAction.LaunchReady Finished (User cancelled)");
                ActionState = ActionStates.Cancelled;
            }
            // Any return code other than the ones above.
            else
            {
                Log.WriteInfo("FormAction.LaunchReady No");
                ActionState = ActionStates.Error;
            }

            CloseEx(false);
        }

        /// <summary>
        /// setup.exe is expected at the root of the unpacked folder.
        /// </summary>
        private string SetupFile
        {
            get
            { return Path.Combine(UnpackDestinationFolder, "setup.exe"); }
        }

        /// <summary>
        /// Both modes pass the operating-system language as an MSI language code, followed by
        /// langbase. Express mode also prepends silent.
        /// </summary>
        private string SetupCmdLine
        {
            get
            {
                if (SelectedInstallMode == Program.InstallMode.Express)
                {
                    return string.Format("silent /l:{0} langbase", Tool.Language.Convert.ToMsiLanguageCodeString(Tool.Language.OSLanguage));
                }
                else
                {
                    return string.Format("/l:{0} langbase", Tool.Language.Convert.ToMsiLanguageCodeString(Tool.Language.OSLanguage));
                }
            }
        }
        #endregion --- Launch ---

        #region --- Navigation panel
        /// <summary>
        /// Next records OK as the user's action and closes without a question. Cancel closes with
        /// the confirmation question.
        /// </summary>
        private void navigationPanel1_NavigationButtonClicked(object sender, NavigationPanel.ButtonClickedEventArgs e)
        {
            if (e.ButtonType == NavigationPanel.Buttons.Next)
            {
                this.UserAction = DialogResult.OK;
                CloseEx(false);
            }
            else if (e.ButtonType == NavigationPanel.Buttons.Cancel)
            {
                CloseEx(true);
            }
        }
        #endregion --- Navigation panel

        #region --- Disk space check ---
        /// <summary>
        /// Returns true, letting the process continue, whenever a drive or the package size cannot
        /// be determined. It returns false only after finding and reporting a real shortage. Sizes
        /// are estimated from the package size: unpack is 1.07 times and language pack is 1.2
        /// times. For example, a 100 MB package gives 107 MB and 120 MB.
        /// </summary>
        private bool CheckFreeDiskSpaces()
        {
            string driveName = "";

            DriveInfo driveTemp = null;
            driveName = System.IO.Path.GetTempPath().ToLower();
            try
            {
                driveTemp = new DriveInfo(driveName);
            }
            catch
            {
                Log.WriteWarning("Unable to get the Temp drive information.");
                return true;
            }

            DriveInfo driveCache = null;
            driveName = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData).ToLower();
            try
            {
                driveCache = new DriveInfo(driveName);
            }
            catch
            {
                Log.WriteWarning("Unable to get the Cache drive information.");
                return true;
            }

            DriveInfo driveProgramFile = null;
            driveName = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles).ToLower();
            try
            {
                driveProgramFile = new DriveInfo(driveName);
            }
            catch
            {
                Log.WriteWarning("Unable to get the ProgramFiles drive information.");
                return true;
            }

            double setupFileSize = -1;
            double unpackSize = -1;
            double langpackSize = -1;

            try
            {
                setupFileSize = downloadSetupResources.AssistantInfo.SetupFile.SizeInBytes;
                // A size of -1 is treated as unknown, and the catch below lets the process
                // continue.
                if (setupFileSize == -1)
                { throw new Exception(); }

                unpackSize = setupFileSize * 1.07;
                langpackSize = setupFileSize * 1.2;
            }
            catch
            {
                Log.WriteWarning("Unable to get the size of the installation package '{0}'.", InstallerDownloadFileName);
                return true;
            }


            // Keyed by drive name. Each branch below adds a given drive at most once, so Add never
            // meets a duplicate key.
            Dictionary<string, double> notEnoughSpace = new Dictionary<string, double>();

            // Custom mode checks only the package on the Temp drive and the unpacked files on the
            // application-data drive. For a 100 MB package on one shared drive, that means 207 MB
            // is needed.
            if (SelectedInstallMode == Program.InstallMode.Custom)
            {
                if (driveTemp.Name == driveCache.Name)
                {
                    double needSpace = setupFileSize + unpackSize;
                    if (!SystemEx.IsEnoughFreeSpace(driveTemp.Name, needSpace))
                    {
                        notEnoughSpace.Add(driveTemp.Name, needSpace);
                    }
                }
                else
                {
                    if (!SystemEx.IsEnoughFreeSpace(driveTemp.Name, setupFileSize))
                    {
                        notEnoughSpace.Add(driveTemp.Name, setupFileSize);
                    }
                    if (!SystemEx.IsEnoughFreeSpace(driveCache.Name, unpackSize))
                    {
                        notEnoughSpace.Add(driveCache.Name, unpackSize);
                    }
                }
            }
            else if (SelectedInstallMode == Program.InstallMode.Express)
            {
                // Express mode also reserves the language-pack estimate on the Program Files
                // drive. When all three drives are the same, the check is unpack plus language
                // pack: 107 + 120 = 227 MB for a 100 MB package.
                if (driveTemp.Name == driveCache.Name && driveTemp.Name == driveProgramFile.Name && driveCache.Name == driveProgramFile.Name)
                {
                    double needSpace = unpackSize + langpackSize;
                    if (!SystemEx.IsEnoughFreeSpace(driveTemp.Name, needSpace))
                    {
                        notEnoughSpace.Add(driveTemp.Name, needSpace);
                    }
                }
                else
                {
                    if (driveTemp.Name == driveCache.Name)
                    {
                        double needSpace = setupFileSize + unpackSize;
                        if (!SystemEx.IsEnoughFreeSpace(driveTemp.Name, needSpace))
                        {
                            notEnoughSpace.Add(driveTemp.Name, needSpace);
                        }
                        if (!SystemEx.IsEnoughFreeSpace(driveProgramFile.Name, langpackSize))
                        {
                            notEnoughSpace.Add(driveProgramFile.Name, langpackSize);
                        }
                    }
                    else if (driveTemp.Name == driveProgramFile.Name)
                    {
                        if (!SystemEx.IsEnoughFreeSpace(driveTemp.Name, langpackSize))
                        {
                            notEnoughSpace.Add(driveTemp.Name, langpackSize);
                        }
                        if (!SystemEx.IsEnoughFreeSpace(driveCache.Name, unpackSize))
                        {
                            notEnoughSpace.Add(driveCache.Name, unpackSize);
                        }
                    }
                    else if (driveCache.Name == driveProgramFile.Name)
                    {
                        if (!SystemEx.IsEnoughFreeSpace(driveTemp.Name, setupFileSize))
                        {
                            notEnoughSpace.Add(driveTemp.Name, setupFileSize);
                        }
                        double needSpace = unpackSize + langpackSize;
                        if (!SystemEx.IsEnoughFreeSpace(driveCache.Name, needSpace))
                        {
                            notEnoughSpace.Add(driveCache.Name, needSpace);
                        }
                    }
                    else
                    {
                        if (!SystemEx.IsEnoughFreeSpace(driveTemp.Name, setupFileSize))
                        {
                            notEnoughSpace.Add(driveTemp.Name, setupFileSize);
                        }
                        if (!SystemEx.IsEnoughFreeSpace(driveCache.Name, unpackSize))
                        {
                            notEnoughSpace.Add(driveCache.Name, unpackSize);
                        }
                        if (!SystemEx.IsEnoughFreeSpace(driveProgramFile.Name, langpackSize))
                        {
                            notEnoughSpace.Add(driveProgramFile.Name, langpackSize);
                        }
                    }
                }
            }

            // Lists each short drive with its need converted to megabytes, between the fixed
            // header and footer texts.
            if (notEnoughSpace.Count > 0)
            {
                string message = Properties.Resources.String_FreeSpaceError_1;
                message += "\n";

                foreach (KeyValuePair<string, double> kvp in notEnoughSpace)
                {
                    message += "\n";
                    double needSpaceMB = Tool.Network.ConvertByteTo(kvp.Value, Tool.Network.Unit.MegaByte);
                    message += string.Format(Properties.Resources.String_FreeSpaceError_2, needSpaceMB, kvp.Key);
                }

                message += "\n\n";
                message += Properties.Resources.String_FreeSpaceError_3;

                MessageBox.Show(this,
                        message,
                        Properties.Resources.String_Title,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);

                return false;
            }

            return true;
        }
        #endregion --- Disk space check ---

        #region --- Progress bar refresh ---
        /// <summary>
        /// Installer download progress goes to block 1.
        /// </summary>
        private void InstallerDownloaderStepEventManager(object sender, Downloader.DownloaderStepEventargs e)
        {
            SetupStep(e.Percentage, Properties.Resources.String_ActionProgress_Downloading, 1);
        }

        /// <summary>
        /// Unpacking progress goes to block 2.
        /// </summary>
        private void UnpackerStepEventManager(object sender, IonicZipper.UnpackingStepEventargs e)
        {
            SetupStep(e.Percentage, Properties.Resources.String_ActionProgress_Unpacking, 2);
        }

        /// <summary>
        /// Language pack download progress goes to block 3.
        /// </summary>
        private void LanguagePackDownloaderStepEventManager(object sender, Downloader.DownloaderStepEventargs e)
        {
            SetupStep(e.Percentage, Properties.Resources.String_ActionProgress_DownloadingLP, 3);
        }

        /// <summary>
        /// Installer progress goes to block 4, which SetupStep uses only outside Custom mode.
        /// </summary>
        private void SetupLauncherStepEventManager(object sender, SetupLauncher.LaunchStepEventargs e)
        {
            SetupStep(e.Percentage, Properties.Resources.String_ActionProgress_Installing, 4);
        }

        /// <summary>
        /// Maps a stage's 0–100 percentage into that stage's slice of the overall bar. Custom mode:
        /// block 1 → 0–75, 2 → 75–90, 3 → 90–100, and other blocks are ignored. Otherwise: block 1
        /// → 0–40, 2 → 45–50, 3 → 50–55, 4 → 55–100. For example, Express unpacking at 60% gives 45
        /// + 0.05 × 60 = 48.
        /// </summary>
        private void SetupStep(int percentage, string text, int block)
        {
            double min = 0;
            double max = 100;

            if (SelectedInstallMode == Program.InstallMode.Custom)
            {
                if (block == 1)
                {
                    min = 0;
                    max = 75;
                }
                else if (block == 2)
                {
                    min = 75;
                    max = 90;
                }
                else if (block == 3)
                {
                    min = 90;
                    max = 100;
                }
                else
                { return; }
            }
            else
            {
                if (block == 1)
                {
                    min = 0;
                    max = 40;
                }
                else if (block == 2)
                {
                    min = 45;
                    max = 50;
                }
                else if (block == 3)
                {
                    min = 50;
                    max = 55;
                }
                else if (block == 4)
                {
                    min = 55;
                    max = 100;
                }
                else
                { return; }
            }

            double blockShare = (max - min) / 100;
            double progress = min + blockShare * percentage;

            // Clamps the result so that percentages outside 0–100 cannot push the bar past either
            // end.
            if (progress > 100)
            { progress = 100; }

            if (progress < 0)
            { progress = 0; }

            // Convert.ToInt32 rounds to the nearest integer, sending halves to the even neighbour,
            // so 47.5 becomes 48.
            progressWithText.Value = Convert.ToInt32(progress);
            progressWithText.Information = string.Format("{0}   {1}%", text, Convert.ToInt32(progress), percentage);
        }
        #endregion --- Progress bar refresh ---

        #region --- Windows Form Designer generated code ---

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Shows the advertising image. It starts with the resource image that WriteDefaultADText
        /// draws on, and ChangeImage replaces it later.
        /// </summary>
        private PictureBox pictureBoxAD;
        private Panel panelProgress;
        private Panel panelPicture1;
        private Panel panelPicture2;
        private Panel panelPicture3;
        private Panel panelPicture4;
        private Panel panelPicture5;
        private Panel panelPicture6;
        /// <summary>
        /// Set up to show only a Cancel button. EnableCancellButton disables it while the installer
        /// runs.
        /// </summary>
        private NavigationPanel navigationPanel1;
        /// <summary>
        /// The single bar on which SetupStep combines the progress of every stage.
        /// </summary>
        private progressBar.ProgressWithText progressWithText;

        /// <summary>
        /// Disposes the designer component container before the base form cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls and wires the Load, Shown, FormClosing and FormClosed handlers and
        /// the navigation-panel click that drive the whole flow.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormAction));
            this.pictureBoxAD = new PictureBox();
            this.panelProgress = new Panel();
            this.progressWithText = new progressBar.ProgressWithText();
            this.panelPicture1 = new Panel();
            this.panelPicture2 = new Panel();
            this.panelPicture3 = new Panel();
            this.panelPicture4 = new Panel();
            this.panelPicture5 = new Panel();
            this.panelPicture6 = new Panel();
            this.navigationPanel1 = new NavigationPanel();
            ((ISupportInitialize)(this.pictureBoxAD)).BeginInit();
            this.panelProgress.SuspendLayout();
            this.SuspendLayout();
            // 
            // pictureBoxAD
            // 
            this.pictureBoxAD.BackColor = Color.DimGray;
            resources.ApplyResources(this.pictureBoxAD, "pictureBoxAD");
            this.pictureBoxAD.Image = Properties.Resources._001;
            this.pictureBoxAD.Name = "pictureBoxAD";
            this.pictureBoxAD.TabStop = false;
            // 
            // panelProgress
            // 
            this.panelProgress.BackColor = SystemColors.Control;
            this.panelProgress.Controls.Add(this.progressWithText);
            resources.ApplyResources(this.panelProgress, "panelProgress");
            this.panelProgress.Name = "panelProgress";
            // 
            // progressWithText
            // 
            this.progressWithText.BackColor = SystemColors.Control;
            this.progressWithText.BarHeight = 9;
            resources.ApplyResources(this.progressWithText, "progressWithText");
            this.progressWithText.Information = "";
            this.progressWithText.Name = "progressWithText";
            this.progressWithText.ShowInformation = true;
            this.progressWithText.Value = 0;
            // 
            // panelPicture1
            // 
            resources.ApplyResources(this.panelPicture1, "panelPicture1");
            this.panelPicture1.Name = "panelPicture1";
            // 
            // panelPicture2
            // 
            resources.ApplyResources(this.panelPicture2, "panelPicture2");
            this.panelPicture2.Name = "panelPicture2";
            // 
            // panelPicture3
            // 
            resources.ApplyResources(this.panelPicture3, "panelPicture3");
            this.panelPicture3.Name = "panelPicture3";
            // 
            // panelPicture4
            // 
            resources.ApplyResources(this.panelPicture4, "panelPicture4");
            this.panelPicture4.Name = "panelPicture4";
            // 
            // panelPicture5
            // 
            resources.ApplyResources(this.panelPicture5, "panelPicture5");
            this.panelPicture5.Name = "panelPicture5";
            // 
            // panelPicture6
            // 
            resources.ApplyResources(this.panelPicture6, "panelPicture6");
            this.panelPicture6.Name = "panelPicture6";
            // 
            // navigationPanel1
            // 
            this.navigationPanel1.BackColor = SystemColors.Control;
            this.navigationPanel1.ButtonMode = NavigationPanel.Buttons.Cancel;
            resources.ApplyResources(this.navigationPanel1, "navigationPanel1");
            this.navigationPanel1.FlowDirection = FlowDirection.RightToLeft;
            this.navigationPanel1.Name = "navigationPanel1";
            this.navigationPanel1.NavigationButtonClicked += new NavigationPanel.NavigationButtonClickedDelegate(this.navigationPanel1_NavigationButtonClicked);
            // 
            // FormAction
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.ControlLightLight;
            this.Controls.Add(this.pictureBoxAD);
            this.Controls.Add(this.panelProgress);
            this.Controls.Add(this.navigationPanel1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormAction";
            this.FormClosing += new FormClosingEventHandler(this.FormAction_FormClosing);
            this.FormClosed += new FormClosedEventHandler(this.FormAction_FormClosed);
            this.Load += new EventHandler(this.FormAction_Load);
            this.Shown += new EventHandler(this.FormAction_Shown);
            ((ISupportInitialize)(this.pictureBoxAD)).EndInit();
            this.panelProgress.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion --- Windows Form Designer generated code ---
    }
}
