/*
 * Tests the tool layer. It checks that the libraries resolve from the copies embedded in the app,
 * through the handler the setup fixture registers. It also checks how IonicZipper packs and
 * unpacks with progress events, how it stops on a cancel, and how it rejects an entry that points
 * outside the target. Folder gives each test a new temporary folder with a source subfolder, and
 * Clean deletes it with all its contents.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading;
using InstallationAssistant.Steps.Unpack;
using NUnit.Framework;

namespace InstallationAssistant.Tests
{
    [TestFixture, NonParallelizable]
    public class ToolTests
    {
        private string _folder;

        [SetUp]
        public void Folder()
        {
            // The GUID keeps folders from different runs apart, because Clean deletes the folder
            // recursively.
            _folder = Path.Combine(Path.GetTempPath(), "ia-tests-" + Guid.NewGuid());
            Directory.CreateDirectory(Path.Combine(_folder, "source"));
        }

        [TearDown]
        public void Clean()
        {
            Directory.Delete(_folder, true);
        }

        [Test]
        public void EmbeddedLibrariesAreResolvedFromTheApp()
        {
            // Location is empty for an assembly loaded from a byte array, so the concatenated
            // location is empty only if both libraries came from the embedded bytes.
            Assembly zip = Assembly.Load("DotNetZip, Version=1.16.0.0, Culture=neutral, PublicKeyToken=null");
            Assembly scheduler = Assembly.Load("Microsoft.Win32.TaskScheduler");

            Assert.That(zip.GetType("Ionic.Zip.ZipFile"), Is.Not.Null);
            Assert.That(scheduler.GetType("Microsoft.Win32.TaskScheduler.TaskService"), Is.Not.Null);
            Assert.That(zip.Location + scheduler.Location, Is.Empty, "loaded from the embedded bytes");
        }

        /// <summary>
        /// Both events are subscribed before UnpackingFile is called so that none is missed. The
        /// wait of up to 20 s returns the state from UnpackingFinished, and the assertion fails if
        /// that event never arrives.
        /// </summary>
        private IonicZipper.UnpackingFinishedStates Unpack(IonicZipper zipper, string zipFile, string target, Action<int> step)
        {
            var finished = new ManualResetEvent(false);
            var state = IonicZipper.UnpackingFinishedStates.OK;
            zipper.UnpackingStep += (sender, e) => step(e.Percentage);
            zipper.UnpackingFinished += (sender, e) => { state = e.State; finished.Set(); };
            zipper.UnpackingFile(zipFile, target);
            Assert.That(finished.WaitOne(20000));
            return state;
        }

        [Test]
        public void PackedFolderUnpacksWithProgress()
        {
            File.WriteAllText(Path.Combine(_folder, "source", "a.txt"), "alpha");
            File.WriteAllText(Path.Combine(_folder, "source", "b.txt"), "beta");
            string zipFile = Path.Combine(_folder, "pack.zip");
            new IonicZipper().PackFolder(Path.Combine(_folder, "source"), zipFile);

            var steps = new System.Collections.Generic.List<int>();
            string target = Path.Combine(_folder, "target");
            var state = Unpack(new IonicZipper(), zipFile, target, steps.Add);

            Assert.That(state, Is.EqualTo(IonicZipper.UnpackingFinishedStates.OK));
            // Two entries report 50 % and 100 %, followed by one more 100.
            Assert.That(steps, Is.EqualTo(new[] { 50, 100, 100 }));
            Assert.That(File.ReadAllText(Path.Combine(target, "b.txt")), Is.EqualTo("beta"));
        }

        [Test]
        public void UnpackingStopsOnCancelAndOnAnEntryOutsideTheFolder()
        {
            string zipFile = Path.Combine(_folder, "evil.zip");
            // The archive is written with System.IO.Compression so it can hold the entry
            // "../evil.txt", which climbs out of the target folder.
            using (ZipArchive archive = new ZipArchive(File.Create(zipFile), ZipArchiveMode.Create))
            {
                archive.CreateEntry("first.txt");
                archive.CreateEntry("../evil.txt");
            }

            var state = Unpack(new IonicZipper(), zipFile, Path.Combine(_folder, "t1"), p => { });
            Assert.That(state, Is.EqualTo(IonicZipper.UnpackingFinishedStates.ERROR));
            // Extracted from t1, "../evil.txt" would land in _folder itself, which is checked
            // here.
            Assert.That(File.Exists(Path.Combine(_folder, "evil.txt")), Is.False);

            IonicZipper zipper = new IonicZipper();
            // A stop requested before unpacking gives CANCEL. By the assertions below, the first
            // entry is still written before the stop takes effect.
            zipper.Stop();
            state = Unpack(zipper, zipFile, Path.Combine(_folder, "t2"), p => { });
            Assert.That(state, Is.EqualTo(IonicZipper.UnpackingFinishedStates.CANCEL));
            Assert.That(Directory.GetFiles(Path.Combine(_folder, "t2")).Select(Path.GetFileName), Is.EqualTo(new[] { "first.txt" }));
        }
    }
}
