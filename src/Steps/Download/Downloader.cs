/*
 * Downloads one file over HTTP, either at once (StartDownload, DownloadFile) or in the background
 * with progress (StartDownloadAsync, DownloaderStep) and one DownloaderFinished at the end, which
 * also follows a cancel through DownloadReady.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;

using InstallationAssistant.Tool.Logging;

namespace InstallationAssistant.Steps.Download
{
    public class Downloader
    {
        /// <summary>
        /// Only the two-argument constructor sets these; the parameterless one leaves both null,
        /// and because they are protected a derived class can set them.
        /// </summary>
        protected Uri _SourceURL;
        protected string _DestinationFile;

        /// <summary>
        /// Holds the background transfer's WebClient so that DownloadReady can cancel it; _finished
        /// with _lock lets DownloadReady's work run once per StartDownloadAsync.
        /// </summary>
        private WebClient _client;
        private bool _finished;
        private readonly object _lock = new object();

        public bool IsAsyncDownloadInProgress;

        public Downloader()
        {
        }

        public Downloader(Uri sourceURL, string destinationFile)
        {
            _SourceURL = sourceURL;
            _DestinationFile = destinationFile;
        }

        /// <summary>
        /// Throws when the download fails.
        /// </summary>
        public void StartDownload()
        {
            DownloadFile(_SourceURL, _DestinationFile);
        }

        public void DownloadFile(Uri sourceURL, string destinationFile)
        {
            Log.WriteInfo("Downloader.DownloadFile: '{0}' -> '{1}'", sourceURL, destinationFile);
            // The target folder is created first because WebClient.DownloadFile does not create
            // missing directories.
            CreateFolder(destinationFile);

            // A fresh WebClient for each call, disposed at once; a failed transfer reaches the
            // caller as an exception.
            using (WebClient client = new WebClient())
            {
                client.DownloadFile(sourceURL, destinationFile);
            }
        }

        public void StartDownloadAsync()
        {
            Log.WriteInfo("Downloader.StartDownloadAsync: '{0}' -> '{1}'", _SourceURL, _DestinationFile);
            CreateFolder(_DestinationFile);

            // Reset before the new transfer, so DownloadReady can raise DownloaderFinished again
            // for this download.
            _finished = false;
            _client = new WebClient();
            _client.DownloadProgressChanged += delegate (object sender, DownloadProgressChangedEventArgs e)
            {
                // Each progress change is forwarded unchanged as a DownloaderStep carrying
                // WebClient's percentage.
                OnDownloaderStep(new DownloaderStepEventargs(e.ProgressPercentage));
            };
            // DownloadReady is public, so a caller can invoke it with cancelled
            // AsyncCompletedEventArgs to stop the transfer; WebClient's later completion event
            // then finds _finished set and returns.
            _client.DownloadFileCompleted += new AsyncCompletedEventHandler(DownloadReady);
            _client.DownloadFileAsync(_SourceURL, _DestinationFile);
        }

        /// <summary>
        /// Ends the download: a cancel stops the running transfer. DownloaderFinished is raised only
        /// for the first call.
        /// </summary>
        public void DownloadReady(object sender, AsyncCompletedEventArgs e)
        {
            // The lock makes the check-and-set one step, so when a manual cancel and WebClient's
            // own completion race, only one of them reaches the event.
            lock (_lock)
            {
                if (_finished)
                    return;
                _finished = true;
            }

            DownloaderFinishedEventargs result;

            if (e.Cancelled)
            {
                Log.WriteInfo("Downloader.DownloadReady: cancelled.");
                // _client is null when DownloadReady is called before any StartDownloadAsync, so
                // there is then nothing to cancel.
                if (_client != null)
                    _client.CancelAsync();
                // Cancel and success carry an empty message; only ERROR carries the exception's
                // message.
                result = new DownloaderFinishedEventargs(DownloaderFinishedStates.CANCEL, "");
            }
            else if (e.Error != null)
            {
                Log.WriteError(e.Error);
                result = new DownloaderFinishedEventargs(DownloaderFinishedStates.ERROR, e.Error.Message);
            }
            else
            {
                result = new DownloaderFinishedEventargs(DownloaderFinishedStates.OK, "");
            }

            if (DownloaderFinished != null)
                DownloaderFinished(this, result);
        }

        private static void CreateFolder(string file)
        {
            string folder = Path.GetDirectoryName(file);
            // GetDirectoryName gives an empty string for a bare file name, meaning the current
            // folder, which needs no creation; for setup\a.msi the folder setup is created when
            // absent.
            if (folder != "" && !Directory.Exists(folder))
                Directory.CreateDirectory(folder);
        }

        protected virtual void OnDownloaderStep(DownloaderStepEventargs e)
        {
            if (DownloaderStep != null)
                DownloaderStep(this, e);
        }

        public class DownloaderStepEventargs : EventArgs
        {
            public int Percentage;

            public DownloaderStepEventargs(int percentage)
            {
                Percentage = percentage;
            }
        }

        public delegate void DownloaderStepEventDelegate(object sender, DownloaderStepEventargs e);
        public event DownloaderStepEventDelegate DownloaderStep;

        public enum DownloaderFinishedStates
        {
            OK,
            ERROR,
            CANCEL
        }

        public class DownloaderFinishedEventargs : EventArgs
        {
            public DownloaderFinishedStates State;
            public string ErrorMessage;

            public DownloaderFinishedEventargs(DownloaderFinishedStates state, string errorMessage)
            {
                State = state;
                ErrorMessage = errorMessage;
            }
        }

        public delegate void DownloaderFinishedDelegate(object sender, DownloaderFinishedEventargs e);
        public event DownloaderFinishedDelegate DownloaderFinished;
    }
}
