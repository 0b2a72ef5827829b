/*
 * Rotates the advertisement images. Start runs on its own thread: every interval it downloads the
 * next image when it is not there yet and raises SwapImageEvent with it, round and round, on the
 * thread that created this object when that thread has a synchronization context.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;

using InstallationAssistant.Information;
using InstallationAssistant.Tool.Logging;

namespace InstallationAssistant.Steps.Download
{
    public class SwapImages
    {
        private readonly List<AssistantInfo.ImageInfo> _images;
        private readonly string _folder;
        private readonly TimeSpan _interval;
        /// <summary>
        /// Captured when the object is constructed, not when Start runs, so events reach the thread
        /// that built this object if that thread had a context.
        /// </summary>
        private readonly SynchronizationContext _context = SynchronizationContext.Current;

        public SwapImages(List<AssistantInfo.ImageInfo> images, string folder, TimeSpan interval)
        {
            _images = images;
            _folder = folder;
            _interval = interval;
        }

        public void Start()
        {
            Log.WriteInfo("SwapImages.Start: {0} image(s) in '{1}'", _images == null ? 0 : _images.Count, _folder);
            if (_images == null || _images.Count == 0)
                return;

            // The loop has no exit; the index wraps with modulo, so with 3 images it visits 0, 1,
            // 2, 0 and so on until its thread is ended.
            for (int index = 0; ; index = (index + 1) % _images.Count)
            {
                // The sleep comes first, so the first image appears only after one interval.
                Thread.Sleep(_interval);

                AssistantInfo.ImageInfo info = _images[index];
                try
                {
                    // Images are kept at their local path, so each is downloaded only while its
                    // file is missing; if the file is still absent, the next round tries again.
                    if (!File.Exists(info.Location.Local))
                        new Downloader(new Uri(info.Location.Server), info.Location.Local).StartDownload();

                    // Loading from a MemoryStream of the bytes leaves the file unlocked, unlike
                    // Image.FromFile; the stream is never disposed, which GDI+ needs for as long
                    // as the image lives.
                    Image picture = Image.FromStream(new MemoryStream(File.ReadAllBytes(info.Location.Local)));
                    SwapImageEventargs e = new SwapImageEventargs(picture, info);

                    // Post queues the handler on the captured context without waiting; without a
                    // context the handlers run on this background thread.
                    if (_context != null)
                        _context.Post(state => OnSwapImage(e), null);
                    else
                        OnSwapImage(e);
                }
                catch (ThreadAbortException)
                {
                    // Rethrown so that aborting the thread is not logged as an image failure
                    // below.
                    throw;
                }
                catch (Exception ex)
                {
                    // Any other failure, such as a bad URI, a download error or an unreadable
                    // image, skips this image for this round only.
                    Log.WriteWarning("Unable to get the image '{0}': {1}", info.Location.Server, ex.Message);
                }
            }
        }

        protected virtual void OnSwapImage(SwapImageEventargs e)
        {
            if (SwapImageEvent != null)
                SwapImageEvent(this, e);
        }

        public class SwapImageEventargs : EventArgs
        {
            public Image Picture;
            public AssistantInfo.ImageInfo PictureInfo;

            public SwapImageEventargs(Image picture, AssistantInfo.ImageInfo pictureInfo)
            {
                Picture = picture;
                PictureInfo = pictureInfo;
            }
        }

        public delegate void SwapImageDelegate(object sender, SwapImageEventargs e);
        public event SwapImageDelegate SwapImageEvent;
    }
}
