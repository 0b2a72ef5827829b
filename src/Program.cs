/*
 * Runs the installer's whole flow from one entry point. It hooks assembly resolution, resets the
 * log, picks the UI culture and validates the app settings, then shows the initialization, welcome
 * and action dialogs in turn as modal forms. The downloadSetupResources object built by the
 * initialization dialog gives the welcome step its licence and privacy paths and is then handed on
 * to the action step. After an Express run, the action state picks the finish dialog, and a
 * successful state also drives the registry writes, an optional app launch and an optional
 * restart, before cleanup.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using System.Linq;

using InstallationAssistant.Steps;
using InstallationAssistant.Steps.Welcome;
using InstallationAssistant.Tool;
using InstallationAssistant.Tool.Logging;

namespace InstallationAssistant
{
    public static class Program
    {
        /// <summary>
        /// Chosen on the welcome step and copied onto FormAction; Main runs the finish, registry,
        /// launch and restart steps only when the action step reports Express.
        /// </summary>
        public enum InstallMode
        {
            Express,
            Custom
        }

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Handle 'unresolved DLLs'
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);

            // Clean log
            Log.Clean();
            Log.WriteInfo("Application started");

            // Set UI culture.
            Configuration.SetUICulture(Environment.GetCommandLineArgs());

            // Setting errors arrive as ApplicationErrorException. When Stop is set, Main returns
            // before any form is shown; otherwise it logs the error and carries on. Any other
            // exception is logged and the wizard continues.
            try
            {
                // The app config validation.
                ErrorChecker errorChecker = new ErrorChecker();
                errorChecker.AppConfigValidator();
            }
            catch (ApplicationErrorException ex)
            {
                Log.WriteError(ex.Message);

                if (ex.Stop == true) 
                    return;
            }
            catch (Exception ex)
            {
                Log.WriteError("ErrorChecker unknown exception.");
                Log.WriteError(ex);
            }

            // Both calls must come before the application creates its first form, so they sit
            // ahead of FormInitialization.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Initialization
            Log.WriteError("Initializing 'FormInitialization' dialog.");
            // The wizard goes on only when this dialog closed with OK and its resource download
            // reports that the setup information was collected; anything else ends at the log
            // message in the else branch.
            FormInitialization formInitialization = new FormInitialization();
            formInitialization.ShowDialog();

            // Power PDF installation wizard
            if (formInitialization.downloadSetupResources.State.InformationCollected == true
                && formInitialization.DialogResult == DialogResult.OK)
            {
                // Welcome dialog
                Log.WriteError("Initializing 'Welcome' dialog.");
                // The welcome form receives the local copies of the licence agreement and the
                // privacy statement that the initialization step downloaded.
                FormWelcome formWelcome = new FormWelcome();
                formWelcome.LocalLicenseAgreement = formInitialization.downloadSetupResources.AssistantInfo.LicenseAgreement.Location.Local;
                formWelcome.LocalPrivacyStatement = formInitialization.downloadSetupResources.AssistantInfo.PrivacyStatement.Location.Local;
                formWelcome.ShowDialog();

                // UserAction, not DialogResult, decides whether to continue; any value other than
                // OK skips both installation and cleanup.
                if (formWelcome.UserAction == DialogResult.OK)
                {
                    // Download / Install
                    Log.WriteError("Initializing 'Setup progress' dialog.");
                    // The action form reuses the same downloadSetupResources instance, so it works
                    // from the information already gathered.
                    FormAction formAction = new FormAction();
                    formAction.SelectedInstallMode = formWelcome.SelectedInstallMode;
                    formAction.downloadSetupResources = formInitialization.downloadSetupResources;
                    formAction.ShowDialog();
                    Log.WriteInfo("The action state is {0}", formAction.ActionState);

                    // -------------------------------------
                    // Express mode just
                    if (formAction.SelectedInstallMode == InstallMode.Express)
                    {
                        // Ready maps to Success, ReadyReboot to SuccessReboot and every other
                        // state except Cancelled to Error; Cancelled shows no dialog and leaves
                        // formFinish null, which is why the launch step checks it for null.
                        FormFinish formFinish = null;
                        // Ready
                        if (formAction.ActionState == FormAction.ActionStates.Ready)
                        {
                            // Show 'Finish' modal form
                            Log.WriteError("Initializing 'FormFinish' dialog (Success).");
                            formFinish = new FormFinish(FormFinish.FinishStates.Success, true);
                            formFinish.ShowDialog();
                        }
                        // ReadyReboot
                        else if (formAction.ActionState == FormAction.ActionStates.ReadyReboot)
                        {
                            // Show 'Finish' modal form
                            Log.WriteError("Initializing 'FormFinish' dialog (Success - Reboot).");
                            formFinish = new FormFinish(FormFinish.FinishStates.SuccessReboot, false);
                            formFinish.ShowDialog();
                        }
                        // Cancelled
                        else if (formAction.ActionState == FormAction.ActionStates.Cancelled)
                        {
                            Log.WriteError("Cancelled by the user. Do nothing.");
                        }
                        // Other
                        else
                        {
                            // Show 'Finish' modal form
                            Log.WriteError("Initializing 'FormFinish' dialog (Stopped).");
                            // Reached by any ActionState other than Ready, ReadyReboot and
                            // Cancelled.
                            formFinish = new FormFinish(FormFinish.FinishStates.Error, false);
                            formFinish.ShowDialog();
                        }

                        // Write information into registry
                        if (formAction.ActionState == FormAction.ActionStates.Ready
                            || formAction.ActionState == FormAction.ActionStates.ReadyReboot)
                        {
                            // Registry values are written only when the product reports itself
                            // installed, so a run that did not install leaves the keys alone.
                            Log.WriteError("It is almost Ready. Writing agreement state.");

                            using (Installer installer = new Installer())
                            {
                                if (installer.Installed == true)
                                {
                                    Log.WriteError("It is installed.");
                                    // Writes 0 when the mode is Custom or the welcome step
                                    // recorded acceptance, otherwise 1; the unpack folder is
                                    // recorded as the download cache.
                                    installer.RegistryWrite_ShowEula(formAction.SelectedInstallMode == InstallMode.Custom || formWelcome.AgreementAccepted ? 0 : 1);
                                    installer.RegistryWrite_DownloadCacheLocation(formAction.UnpackDestinationFolder);
                                }
                            }
                        }

                        // Launch Power PDF
                        if (formAction.ActionState == FormAction.ActionStates.Ready
                            || formAction.ActionState == FormAction.ActionStates.ReadyReboot)
                        {
                            Log.WriteError("It is almost Ready. Launching the App.");

                            // A separate Installer is created for the launch, and the app starts
                            // only if the finish form reports LaunchApp.
                            using (Installer installer = new Installer())
                            {
                                if (installer.Installed == true)
                                {
                                    Log.WriteError("It is installed.");

                                    if (formFinish != null && formFinish.LaunchApp == true)
                                    {
                                        Log.WriteError("Launching the App.");
                                        installer.LaunchPowerPdf();
                                    }
                                }
                            }
                        }

                        // formFinish is always assigned when the state is ReadyReboot, so reading
                        // Reboot here cannot hit null; the restart is the last step of the Express
                        // branch.
                        if (formAction.ActionState == FormAction.ActionStates.ReadyReboot
                            && formFinish.Reboot == true)
                        {
                            Log.WriteError("Restarting the OS.");
                            SystemEx.RebootSystem();
                        }
                    }

                    // Clean up
                    try
                    {
                        // Runs for Express and Custom alike once the welcome step was accepted; a
                        // failure is logged and swallowed, so Main still reaches its final log
                        // line.
                        formAction.Cleanup(FormAction.CleanUpMode.All, true);
                    }
                    catch
                    {
                        Log.WriteError("Cleanup was not success.");
                    }
                }
            }
            else
            {
                Log.WriteError("Setup initialization was not success or stoped.");
            }

            Log.WriteInfo("Application finished");
        }

        /// <summary>
        /// The runtime calls this when it cannot find an assembly. A name containing Ionic.Zip (the
        /// zip library's assembly is named DotNetZip) or TaskScheduler is served from the embedded copy of that DLL, and returning null for any
        /// other name lets the load fail as usual. Main attaches it first so that it is in place
        /// before either library is needed.
        /// </summary>
        private static Assembly CurrentDomain_AssemblyResolve(Object sender, ResolveEventArgs args)
        {
            if (args.Name.Contains("Ionic.Zip") || args.Name.Contains("DotNetZip"))
            {
                return ResourceDll.ResourceAssembly.LoadDll("InstallationAssistant.EmbeddedResources.Dlls.Ionic.Zip.dll");
            }
            else if (args.Name.Contains("TaskScheduler"))
            {
                return ResourceDll.ResourceAssembly.LoadDll("InstallationAssistant.EmbeddedResources.Dlls.Microsoft.Win32.TaskScheduler.dll");
            }

            return null;
        }
    }

    /// <summary>
    /// The Stop flag tells Main whether to abort before the wizard starts; the one-argument
    /// constructor sets it to true.
    /// </summary>
    public class ApplicationErrorException : Exception
    {
        public bool Stop;

        public ApplicationErrorException(string message)
            : base(message)
        {
            Stop = true;
        }

        public ApplicationErrorException(string message, bool stop)
            : base(message)
        {
            Stop = stop;
        }
    }
}
