/*
 * Starts an installer process on a BackgroundWorker and turns its progress into LaunchStep
 * percentages and a final LaunchFinished exit code. Launch waits on a shared semaphore and starts
 * the process. In Express mode it also creates a pipe server whose
 * messages are read on a separate thread and mapped to percentages by PipeMessageArrived, then
 * waits for the process to exit. During the next-to-last installer step a timer moves the bar on
 * its own. RunWorkerCompleted disconnects the pipe, stops the timer and reports the exit code,
 * which starts as Finished.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Timers;

using InstallationAssistant.Tool;
using InstallationAssistant.Tool.Piping;
using InstallationAssistant.Tool.Logging;

namespace InstallationAssistant.Steps.LaunchSetup
{
    /// <summary>
    /// Return codes from autorun.
    /// </summary>
    public struct Autorun_Return_Codes
    {
        /// <summary>
        /// Finished and Reboot_Required are the two codes RunWorkerCompleted treats as success.
        /// </summary>
        public static readonly int Error = 0;
        public static readonly int Finished = 1;
        public static readonly int User_Canceled = 2;
        public static readonly int Reboot_Required = 100;
    }//Autorun_Return_Codes

    internal class SetupLauncher
    {
        private BackgroundWorker _worker;
        /// <summary>
        /// Created only in Express mode; in other modes it stays
        /// null, which PipeCommunication and both disconnect calls check for.
        /// </summary>
        private PipeCommunication _pipe;

        private Program.InstallMode _SelectedInstallMode;

        /// <summary>
        /// Total step count from the last STEPS= message; it is zero until one arrives.
        /// </summary>
        private int SetupSteps { get; set; }

        // to manage the progressbar's status in open mode.
        private System.Timers.Timer _progresstimer = new System.Timers.Timer();

        /// <summary>
        /// Running value and per-tick increment of the timer that moves the bar during the
        /// next-to-last installer step; both are static.
        /// </summary>
        private static double _timer_actualProgressValue = 0.0;
        private static double _timer_oneStepPerEvery5Sec = 1.0;

        /// <summary>
        /// Starts at Finished, so a run that never reads the process exit code, as in any mode but
        /// Express, reports success unless an exception or a missing
        /// setup file sets Error.
        /// </summary>
        public int ExitCode = Autorun_Return_Codes.Finished; // some OK state to run

        public SetupLauncher(Program.InstallMode SelectedInstallMode)
        {
            Log.WriteInfo("Initializing the SetupLaucher.");

            _worker = new BackgroundWorker();

            _SelectedInstallMode = SelectedInstallMode;
        }//constructor

        /// <summary>
        /// Returns at once; the outcome is known only through LaunchFinished.
        /// </summary>
        public void Launch(string setupFile, string commandLine)
        {
          Log.WriteInfo("SetupLauncher.Launch");

          _worker.WorkerReportsProgress = true;
          _worker.ProgressChanged += (sender, eventargs) =>
          {
            // Values of 100 or more become 100 and lower values pass through; for example the last
            // STEP reports 100.
            int percent = 100;

            if (eventargs.ProgressPercentage < 100)
            {
              percent = eventargs.ProgressPercentage;
            }//if

            OnLaunchStep(new LaunchStepEventargs(percent));
            Log.WriteInfo("SetupLauncher.ProgressChanged: '{0}'", eventargs.ProgressPercentage);
          };//ProgressChanged

          _worker.DoWork += (sender, eventargs) =>
          {
            try
            {
              Log.WriteInfo("SetupLauncher DoWork");

              // waiting the closing. This can stop the DoWork...
              // with this semaphore we'll wait the closing,
              // then continue the DoWork.
              Log.WriteInfo("Waiting for _closingSemaphore (by launch installer).");
              // Blocks the worker thread until FormAction._closingSemaphore is signalled; nothing
              // below, including the file check, runs before that.
              FormAction._closingSemaphore.WaitOne();
              Log.WriteInfo("_closingSemaphore area entered (by launch installer).");
                  
              // A missing setup file ends the run with Error and Cancelled set, so no 100 percent
              // step is shown.
              if (!File.Exists(setupFile))
              {
                  ExitCode = Autorun_Return_Codes.Error;
                  eventargs.Cancel = true;
                  return;
              }//if

              if (_SelectedInstallMode == Program.InstallMode.Express)
              {
                // The handlers are attached here, before the separate thread started below calls
                // Connect and Listen.
                _pipe = new PipeCommunication(); // PipeServer

                _pipe.MessageArrived += new PipeCommunication.MessageArrivedEventHandler(PipeMessageArrived);
                _pipe.PipeError += new PipeCommunication.PipeErrorEventHandler(PipeErrorHappened);
              }//if

                  Process autorunProc = new System.Diagnostics.Process();
                  autorunProc.StartInfo.FileName = setupFile;
                  autorunProc.StartInfo.Arguments = commandLine;
                  autorunProc.Start();

                  /*
                   * PipeCommunication is automatically destroy itself, when
                   * the autorun.exe closed the pipe connection.
                   */
                  new Thread(PipeCommunication).Start();

                  // Only this mode waits for the installer and reads its exit code. In other modes
                  // the worker completes right after Process.Start, and the thread started above
                  // finds _pipe null and only logs.
                  if (_SelectedInstallMode == Program.InstallMode.Express)
                  // Wait, because we starts all cleaner after we start the installer.
                  // Until installer and the pipechat raises its really start we wait here.
                  // After installer closing delete that files, what was created and/or downloaded
                  // when the pipechat raises the closing stage
                  {
                    // to continue the UI close during this step, we wait in a 'CPU-quiet' loop.
                    autorunProc.WaitForExit();

                    // For example, an exit code of 100 is Reboot_Required, which
                    // RunWorkerCompleted treats like Finished, while 2 (User_Canceled) gets no 100
                    // percent step.
                    ExitCode = autorunProc.ExitCode;
                    Log.WriteInfo("SetupLauncher Autorun ExitCode={0}", ExitCode);
                  }//if; wait
                  autorunProc.Dispose();
            }//try
            catch
            {
              // Any failure, such as Process.Start throwing, disconnects the pipe and reports
              // Error with the run marked as cancelled.
              if (_pipe != null)
              {
                  _pipe.Disconnect(); // !
              }//if

              eventargs.Cancel = true;
              ExitCode = Autorun_Return_Codes.Error;
            }//catch
          };//DoWork

          _worker.RunWorkerCompleted += (sender, eventargs) =>
          {
            Log.WriteInfo("SetupLauncher RunWorkerCompleted");

            // This also covers the normal path, where DoWork finished without reaching the catch.
            if (_pipe != null) {
                _pipe.Disconnect(); // redundant disconnect (to avoid the
            }//if
                                          // pipe closing at the end,
                                          // if it continue working.
            _progresstimer.Stop();

            // Success needs both a run that was not cancelled and exit code 1 or 100; then the bar
            // is set to 100 and held for two seconds. Every outcome reaches OnLaunchFinished with
            // ExitCode.
            if (!eventargs.Cancelled && (ExitCode == Autorun_Return_Codes.Finished || ExitCode == Autorun_Return_Codes.Reboot_Required))
            {
              OnLaunchStep(new LaunchStepEventargs(100));
              Thread.Sleep(new TimeSpan(0, 0, 2));
              Log.WriteInfo("Sending LaunchFinishedEventargs with 'OK' message");
            }//if; send 'OK'

            OnLaunchFinished(new LaunchFinishedEventargs(ExitCode));
          };//RunWorkerCompleted

          _worker.RunWorkerAsync();
        }//Launch
        
        /// <summary>
        /// Runs on its own thread, started by Launch under this method's name, so the worker can
        /// block on WaitForExit meanwhile; messages read by Listen reach PipeMessageArrived through
        /// MessageArrived.
        /// </summary>
        public void PipeCommunication()
        {
            if (_pipe != null)
            {
                Log.WriteInfo("SetupLauncher.PipeCommunication");
                _pipe.Connect();
                Log.WriteInfo("A client connected to the pipe server.");
                _pipe.Listen();
                Log.WriteInfo("Listening the pipe.");
            }//if
            else
            {
              Log.WriteInfo("No piping. Maybe it is custom mode.");
            }//else
        }//PipeCommunication

        /// <summary>
        /// "STEPS=n" sets the total and reports 0, "STEP=k" reports 100*k/n percent and "FINISH"
        /// reports 100; any other text, and any number that fails to parse, is ignored.
        /// </summary>
        public void PipeMessageArrived(object sender, PipeCommunication.MessageArrivedEventArgs e)
        {
            Log.WriteInfo("SetupLauncher.PipeMessageArrived: '{0}'", e.Text);

            if (e.Text.StartsWith("STEPS="))
            {
                string temp = e.Text.Replace("STEPS=", "");

                try
                {
                    SetupSteps = Convert.ToInt32(temp);
                    _worker.ReportProgress(0);
                }
                catch { }//DynamicPipeMessage
            }
            else if (e.Text.StartsWith("STEP="))
            {
                string temp = e.Text.Replace("STEP=", "");

                try
                {
                    int step = Convert.ToInt32(temp);
                    // For example, STEP=7 of STEPS=20 gives 35 percent; before a STEPS message the
                    // scale is 5 per step.
                    int percent = Convert.ToInt32((SetupSteps > 0 ? 100.0 / SetupSteps : 5.0) * step);
                    _worker.ReportProgress(percent);

                    // The last step stops and closes the timer that the step before it started.
                    if (step == SetupSteps)
                    {
                        Log.WriteInfo("Stop the progress timer.");

                        _progresstimer.Stop();
                        _progresstimer.Enabled = false;
                        _progresstimer.Close();
                    }//if

                    if (step == (SetupSteps - 1)) // run progress timer
                    {

                        Log.WriteInfo("Start the progress timer.");

                        // The timer continues from the current percentage. With STEP=13 that is
                        // 65, (100-65)/5 is the integer 7, and 7/12.0 is about 0.58 per tick, so
                        // at one tick every 5 seconds the bar passes 80 after 26 ticks, about two
                        // minutes.
                        _timer_actualProgressValue = percent;
                        _timer_oneStepPerEvery5Sec = ((100 - percent) / 5) / 12.0;

                        _progresstimer.Elapsed += (timer_sender, timer_e) =>
                        {
                            // Below 80 the full increment is added, between 80 and 90 half of it;
                            // otherwise the timer stops, so the timer on its own leaves the bar at
                            // about 90.
                            if (_timer_actualProgressValue < 80.0)
                            {
                                _timer_actualProgressValue = _timer_actualProgressValue + _timer_oneStepPerEvery5Sec;
                                // Elapsed runs on a thread-pool thread; ReportProgress passes the
                                // value through the worker's ProgressChanged handler and its
                                // clamp.
                                _worker.ReportProgress(Convert.ToInt32(_timer_actualProgressValue));
                            }
                            else if (_timer_actualProgressValue > 80.0 && _timer_actualProgressValue < 90.0)
                            {
                                _timer_actualProgressValue = _timer_actualProgressValue + (_timer_oneStepPerEvery5Sec / 2.0);
                                _worker.ReportProgress(Convert.ToInt32(_timer_actualProgressValue));
                            }//if
                            else
                            {
                                _progresstimer.Stop();
                            }//else
                        };

                        _progresstimer.Enabled = true;
                        // The 5000 ms interval is the 5 seconds behind the per-tick figures above.
                        _progresstimer.Interval = 5000; // 5sec.
                        _progresstimer.Start();
                    }//if; start progress timer
                }//try
                catch { }//catch
            }//else if
            else if (e.Text.StartsWith("FINISH"))
            {
                // FINISH sets 100 percent regardless of the step count.
                _worker.ReportProgress(100);
            }//else if
        }//PipeMessageArrived

        public void PipeErrorHappened(object sender, PipeCommunication.PipeErrorEventArgs e)
        {
            // Pipe errors are only logged; the launch continues, and its outcome still comes from
            // ExitCode.
            Log.WriteError(e.ErrorException);
        }//PipeErrorHappened

        public class LaunchFinishedEventargs : EventArgs
        {
            public int ExitCode;

            public LaunchFinishedEventargs(int exitCode) {
                ExitCode = exitCode;
            }//constructor
        }//class

        public delegate void LaunchFinishedDelegate(object sender, LaunchFinishedEventargs e);
        public event LaunchFinishedDelegate LaunchFinished;
        /// <summary>
        /// Raises LaunchFinished if it has subscribers; RunWorkerCompleted calls it after every
        /// run.
        /// </summary>
        protected virtual void OnLaunchFinished(LaunchFinishedEventargs e)
        {
            Log.WriteInfo("SetupLauncher.OnLaunchFinished");

            if (LaunchFinished != null)
            {
                LaunchFinished(this, e);
            }//if
        }//OnLaunchFinished

        public class LaunchStepEventargs : EventArgs
        {
            public int Percentage;
            /// <summary>
            /// Text defaults to empty; this class uses only the percentage constructor.
            /// </summary>
            public string Text = "";

            public LaunchStepEventargs(int percentage)
            {
                Percentage = percentage;
            }//constructor

            public LaunchStepEventargs(int percentage, string text)
                : this(percentage)
            {
                Text = text;
            }//constructor
        }//class

        public delegate void LaunchStepEventDelegate(object sender, LaunchStepEventargs e);
        public event LaunchStepEventDelegate LaunchStep;

        /// <summary>
        /// Called from the ProgressChanged and RunWorkerCompleted handlers, so subscribers receive
        /// it on the context that started the worker.
        /// </summary>
        public virtual void OnLaunchStep(LaunchStepEventargs e)
        {
            if (LaunchStep != null)
            {
                LaunchStep(this, e);
            }//if
        }//OnLaunchingStep
    }//SetupLaucher classy-wassy
}//LaunchSetup namespace
