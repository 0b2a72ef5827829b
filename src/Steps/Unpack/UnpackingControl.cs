/*
 * Extracts a zip archive into a new folder on a BackgroundWorker and reports progress and an
 * outcome through two events; it can also zip a folder's top-level files. UnpackingFile wires the
 * worker's handlers, starts it and returns the target path at once. DoWork checks each entry's
 * path, extracts it and reports a share of 100 percent. Stop sets a shared flag that DoWork reads
 * after each entry, and RunWorkerCompleted disposes the archive and raises UnpackingFinished with
 * that flag's state. UnpackInfo supplies a default unpack folder.
 */
using System;
using System.ComponentModel;
using System.Threading;

using Ionic.Zip;

using InstallationAssistant.Tool.Logging;
using InstallationAssistant.Tool;

namespace InstallationAssistant.Steps.Unpack
{
  /// <summary>
  /// Holds the folder an archive is unpacked into; each instance starts with a default path.
  /// </summary>
  public class UnpackInfo
  {
    public string LocalUnpackFolder {
      get { return _LocalUnpackFolder; }
      set { _LocalUnpackFolder = value; }
    }//LocalUnpackFolder

    /// <summary>
    /// The default is a fixed subfolder of the all-users application data folder, extended by a
    /// value read through Configuration.GetAppSetting, and it is computed when the instance is
    /// created.
    /// </summary>
    private string _LocalUnpackFolder = System.IO.Path.Combine(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Fabrikam\PDF\Downloaded Installations\InstallationAssistant"), Configuration.GetAppSetting("key"));
  }//UnpackInfo class

  internal class IonicZipper
    {
        /// <summary>
        /// One worker per instance; UnpackingFile attaches its handlers and starts it.
        /// </summary>
        private BackgroundWorker worker;
        /// <summary>
        /// Kept in a field, not only in the using block, so RunWorkerCompleted can dispose it too.
        /// </summary>
        private ZipFile zip = null;

        /// <summary>
        /// After the unpacking when the backgroundworker finished,
        /// wich continue set this value when UnpackingFinished raised
        /// (Value is OK because when the process start,
        /// otherwise the call of UnpackingFinished can stop it).
        /// </summary>
        private UnpackingFinishedStates FlagUnpackingFinishedStates;

        public IonicZipper()
        {
            Log.WriteInfo("Initializing IonicZipper");

            worker = new BackgroundWorker();
            worker.WorkerSupportsCancellation = true;
        }//contructor

        /// <summary>
        /// http://dotnetzip.codeplex.com/
        /// </summary>
        /// <param name="folderToPack"></param>
        /// <param name="zipFile"></param>
        public void PackFolder(string folderToPack, string zipFile)
        {
          using (ZipFile zip = new ZipFile()) 
          {
            // GetFiles does not recurse, so only files directly in folderToPack are added, all at
            // the archive root; subfolders and their contents are left out.
            string[] filenames = System.IO.Directory.GetFiles(folderToPack);

            // Add selected files into the root of the zip file.
            zip.AddFiles(filenames, @"\");

            zip.Save(zipFile);
          }//using
        }//PackFolder

        /// <summary>
        /// Returns as soon as the worker starts, before any entry is extracted; completion is
        /// signalled only by UnpackingFinished, and progress by UnpackingStep.
        /// </summary>
        public string UnpackingFile(string zipToUnpack, string unpackDirectory)
        {
            Log.WriteInfo("IonicZipper.UnpackingFile: Source: '{0}'. Destination: '{1}'",zipToUnpack, unpackDirectory);

            // The path from GetUniqueEmptyDirectory replaces the requested one, and that path is
            // the one extracted into and returned.
            unpackDirectory = DirectoryEx.GetUniqueEmptyDirectory(unpackDirectory, true);

            worker.WorkerReportsProgress = true;
            // ProgressChanged is raised through the synchronization context captured by
            // RunWorkerAsync, so when UnpackingFile is called from the UI thread, UnpackingStep is
            // raised there.
            worker.ProgressChanged += (sender, eventargs) =>
              {
                  OnUnpackingStep(new UnpackingStepEventargs(eventargs.ProgressPercentage));
                  Log.WriteInfo("IonicZipper.ProgressChanged: '{0}'", eventargs.ProgressPercentage);
              };//ProgressChanged

            worker.DoWork += (sender, eventargs) =>
            {
                Log.WriteInfo("IonicZipper.DoWork");

                try
                {
                    float progressCounter = 0;

                    using (zip = ZipFile.Read(zipToUnpack))
                    {
                        // Each entry is worth an equal share: with 8 entries steps is 12.5, and
                        // after 3 entries the cast passed to ReportProgress gives 37. An empty
                        // archive gives an infinite float step, but the loop body never runs.
                        float steps = (100f / zip.Count);

                        foreach (ZipEntry e in zip)
                        {
                            // Every entry is checked before it is extracted, so an entry that
                            // resolves outside unpackDirectory ends the run with an IOException,
                            // which the catch turns into ERROR; entries extracted before it stay
                            // on disk.
                            if (!IsInsideDirectory(unpackDirectory, e.FileName))
                            {
                                throw new System.IO.IOException(string.Format("Zip entry '{0}' points outside of '{1}'.", e.FileName, unpackDirectory));
                            }//if

                            // Extract file.
                            e.Extract(unpackDirectory, ExtractExistingFileAction.OverwriteSilently);
                            progressCounter += steps;

                            worker.ReportProgress((int)progressCounter);

                            // The flag is read only after an entry has been extracted, so the
                            // current entry finishes before the loop breaks and the archive is
                            // closed.
                            if (FlagUnpackingFinishedStates == UnpackingFinishedStates.CANCEL)
                            {
                                // Setting Cancel makes RunWorkerCompleted see Cancelled as true.
                                eventargs.Cancel = true;
                                FlagUnpackingFinishedStates = UnpackingFinishedStates.CANCEL;
                                Log.WriteInfo("IonicZipper.DoWork. User aborted the unpacking.");

                                worker.CancelAsync();
                                break;
                            }
                        }//foreach
                    }//using
                }//try{}
                catch (Exception ex)
                {
                    // Any exception, including the path check above, is logged and recorded as the
                    // ERROR state instead of reaching RunWorkerCompleted as an error.
                    Log.WriteError(ex);
                    eventargs.Cancel = true;
                    FlagUnpackingFinishedStates = UnpackingFinishedStates.ERROR;
                }//catch{}
            };//DoWork

            worker.RunWorkerCompleted += (sender, eventargs) =>
            {
                Log.WriteInfo("IonicZipper.RunWorkerCompleted. (Cancelled: '{0}')",eventargs.Cancelled);

                if (worker != null && worker.IsBusy)
                {
                    if (worker.WorkerSupportsCancellation)
                    {
                        worker.CancelAsync();
                        /*
                         * Only one DoWork happening,
                         * because of the _closingSemaphore 
                         * used in the Progress class.
                         */
                    }//if
                    worker.Dispose();
                }//if

                // don't leave working the process
                if (zip != null) { zip.Dispose(); }

                // Only the OK state gets the final 100 percent step and the one-second pause;
                // ERROR and CANCEL go straight to UnpackingFinished with their state.
                if (FlagUnpackingFinishedStates == UnpackingFinishedStates.OK)
                {
                    // to get the 'clean' 100%
                    OnUnpackingStep(new UnpackingStepEventargs(100));
                    // Building datafiles take some nano seconds.
                    Thread.Sleep(new TimeSpan(0, 0, 1));

                    Log.WriteInfo("Sending UnpackingFileFinishedEventargs with 'OK' message");
                    UnpackingFinished(this, new UnpackingFinishedEventargs(FlagUnpackingFinishedStates));
                }
                else
                {
                    UnpackingFinished(this, new UnpackingFinishedEventargs(FlagUnpackingFinishedStates));
                }//else
            };//RunWorkerCompleted

            worker.RunWorkerAsync();

            return unpackDirectory;
        }//UnpackingFile

        /// <summary>
        /// Example with base C:\Data\X: "sub\a.txt" resolves to C:\Data\X\sub\a.txt and passes;
        /// "../b.dll" resolves to C:\Data\b.dll and fails; "." resolves to C:\Data\X itself, which
        /// only the equality test accepts.
        /// </summary>
        private static bool IsInsideDirectory(string baseDirectory, string entryName)
        {
            string name = (entryName ?? string.Empty).Replace('\\', '/');
            // A drive prefix is dropped and leading slashes are trimmed, so a name like "C:/x.txt"
            // is combined beneath the base as x.txt instead of replacing it.
            if (name.IndexOf(':') == 1) { name = name.Substring(2); }
            name = name.TrimStart('/');

            string rootNoSep = System.IO.Path.GetFullPath(baseDirectory).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar);
            // The trailing separator keeps a sibling such as C:\Data\X2 from passing the prefix
            // test for C:\Data\X.
            string root = rootNoSep + System.IO.Path.DirectorySeparatorChar;
            string target = System.IO.Path.GetFullPath(System.IO.Path.Combine(root, name));

            return target.StartsWith(root, StringComparison.OrdinalIgnoreCase)
                || string.Equals(target, rootNoSep, StringComparison.OrdinalIgnoreCase);
        }//IsInsideDirectory

        // for Progressing (Especially, because of the locked directories.)
        public void Stop()
        {
            // If this is called before the worker runs, DoWork still extracts the first entry and
            // then stops with CANCEL.
            FlagUnpackingFinishedStates = UnpackingFinishedStates.CANCEL;
        }

        public enum UnpackingFinishedStates
        {
          /// <summary>
          /// OK is the zero value, so a new IonicZipper starts in the OK state.
          /// </summary>
          OK = 0,
          ERROR,
          CANCEL
        }//UnpackingFinishedStates

        public class UnpackingFinishedEventargs : EventArgs
        {
            public UnpackingFinishedStates State;

            public UnpackingFinishedEventargs(UnpackingFinishedStates state)
            {
              State = state;
            }//constructor
        }//class

        public delegate void UnpackingFinishedDelegate(object sender, UnpackingFinishedEventargs e);
        public event UnpackingFinishedDelegate UnpackingFinished;

        public class UnpackingStepEventargs : EventArgs
        {
            public int Percentage;
            /// <summary>
            /// Text defaults to empty; the unpacking code uses only the percentage constructor.
            /// </summary>
            public string Text = "";

            public UnpackingStepEventargs(int percentage)
            {
                Percentage = percentage;
            }//constructor

            public UnpackingStepEventargs(int percentage, string text)
                : this(percentage)
            {
                Text = text;
            }//constructor
        }//class UnpackingStepEventargs

        public delegate void UnpackingStepEventDelegate(object sender, UnpackingStepEventargs e);
        public event UnpackingStepEventDelegate UnpackingStep;

        /// <summary>
        /// Raises UnpackingStep only when it has subscribers; it is called from both the
        /// ProgressChanged handler and the completion handler.
        /// </summary>
        public virtual void OnUnpackingStep(UnpackingStepEventargs e)
        {
            if (UnpackingStep != null)
            {
                UnpackingStep(this, e);
            }//if
        }//OnUnpackingStep
    }//class
}//nmaespace
