/*
 * Tests the upload worker against one Drive in BOOT mode on COM3. It checks what lands in flash,
 * the progress percentages and messages, the erase and 422 options, checksum-only runs, a rejected
 * record, and page 4 restarting its upload. Through InlineContext, the progress and completion
 * handlers run on the worker thread itself. The lists therefore fill in posting order, and Upload
 * can block until completion.
 */
using BootLoader.Resources;
using BootLoader.Stubs;
using BootLoader.UploadBootFile;
using BootLoader.ViewModel;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Valrolor.IO;
using Xunit;

namespace BootLoader.Tests
{
    public class Page4Tests
    {
        // Runs the progress and completion handlers in the order they were posted, as the WPF dispatcher does.
        private class InlineContext : SynchronizationContext
        {
            /// <summary>
            /// Calls the callback at once on the posting thread instead of queuing it.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state)
            {
                d(state);
            }
        }

        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets a fresh drive with empty
        /// flash.
        /// </summary>
        private readonly Drive drive = new Drive("BOOT", "V1");
        private readonly List<int> percents = new List<int>();
        private readonly List<string> messages = new List<string>();

        public Page4Tests()
        {
            Drive.Attached.Clear();
            drive.Attach(InterfaceType.Serial, "COM3");
        }

        private void Upload(string hex, bool eraseParameters, bool calcChecksumOnly, bool is422Mode)
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, hex);
            // A fresh manager; the worker connects it through DetectInterface, finding the drive
            // by type and port.
            ConnectionManager connection = new ConnectionManager { Type = InterfaceType.Serial, Port = "COM3" };
            UploadBF upload = new UploadBF(115200, path, eraseParameters, calcChecksumOnly, is422Mode, connection);
            // Without this, ReportProgress throws InvalidOperationException.
            upload.WorkerReportsProgress = true;
            upload.ProgressChanged += (sender, e) => { percents.Add(e.ProgressPercentage); messages.Add((string)e.UserState); };
            ManualResetEventSlim done = new ManualResetEventSlim();
            upload.RunWorkerCompleted += (sender, e) => done.Set();
            // This must be set before RunWorkerAsync, which captures the current context for
            // posting progress and completion.
            SynchronizationContext.SetSynchronizationContext(new InlineContext());
            upload.RunWorkerAsync();
            Assert.True(done.Wait(5000));
        }

        [Fact]
        public void AHexFileLandsInFlashWithRisingProgressAndTheChecksum()
        {
            Upload(":0400000001020304F2\n\n:02001000AABB89\n:00000001FF\n", false, false, false);
            Assert.Equal(new Dictionary<int, byte> { { 0, 1 }, { 1, 2 }, { 2, 3 }, { 3, 4 }, { 0x10, 0xAA }, { 0x11, 0xBB } }, drive.Flash);
            // The blank line is dropped, leaving three records. Progress after each record is
            // 1*100/3=33, 2*100/3=66 and 3*100/3=100, then 100 for the checksum and 100 for the
            // empty end message.
            Assert.Equal(new[] { 33, 66, 100, 100, 100 }, percents);
            // The flash bytes sum to 1+2+3+4+0xAA+0xBB = 367 = 0x16F, hence 016F.
            Assert.Equal(string.Format(UIStrings.msgChecksum, "016F"), messages[3]);
            Assert.Equal(string.Empty, messages.Last());
            // With the 422 flag off, the worker sends START 232, and the drive keeps the text
            // after "START ".
            Assert.Equal("232", drive.Link);
            Assert.True(drive.HasParameters);
        }

        [Fact]
        public void EraseAnd422EraseTheParametersOnThe422Link()
        {
            // A lone end-of-file record writes nothing; what is checked is the ERASE and START 422
            // sent before it.
            Upload(":00000001FF", true, false, true);
            Assert.False(drive.HasParameters);
            Assert.Equal("422", drive.Link);
        }

        [Fact]
        public void ChecksumOnlyWritesNothingAndReportsTheDrivesChecksum()
        {
            drive.Flash[0x20] = 0x12;
            Upload(":0400000001020304F2", false, true, false);
            // Only two messages arrive: checksum-only skips START and every record, and SUM reads
            // the one preset byte, 0x12.
            Assert.Equal(new[] { string.Format(UIStrings.msgChecksum, "0012"), string.Empty }, messages);
            Assert.Single(drive.Flash);
            // Link stays null because START was never sent.
            Assert.Null(drive.Link);
        }

        [Fact]
        public void ABadRecordStopsTheUploadWithoutTheEndMessage()
        {
            // The second record's bytes sum to 261, not a multiple of 256, so the drive answers
            // ERR there. The upload then stops before SUM and the empty end message.
            Upload(":0400000001020304F2\n:0400040001020304F3\n:00000001FF\n", false, false, false);
            Assert.Equal(string.Format(UIStrings.msgDriveError, string.Format(UIStrings.msgLine, 2), "ERR"), messages.Last());
            Assert.DoesNotContain(string.Empty, messages);
        }

        [Fact]
        public void LeavingPage4StopsItsUploadSoOnlyTheNewOneRuns()
        {
            BootLoaderViewModel wizard = new BootLoaderViewModel();
            // Type keeps its default, Serial, which matches the drive attached on COM3.
            wizard.connectionManager.Port = "COM3";
            step3ViewModel page3 = new step3ViewModel(new step2ViewModel(new step1ViewModel(wizard)));
            step4ViewModel page4 = new step4ViewModel(page3);
            page3.FilePath = Path.GetTempFileName();
            // The second record is the same bad record as above, so a finished run ends with the
            // drive error on that record.
            File.WriteAllText(page3.FilePath, ":0400000001020304F2\n:0400040001020304F3\n");
            page3.EraseParameters = true;
            SynchronizationContext.SetSynchronizationContext(new InlineContext());
            // The drive answers nobody until page 4 has been entered twice.
            lock (Drive.Attached)
            {
                // ScanPorts, DetectInterface and Send all lock this list, so no upload page 4
                // starts can reach the drive until the block ends.
                page4.IsCurrentPage = true;
                page4.IsCurrentPage = false;
                // Changed between the two entries, so only the first run would send ERASE, which
                // would clear HasParameters on the drive.
                page3.EraseParameters = false;
                page4.IsCurrentPage = true;
            }
            Assert.True(SpinWait.SpinUntil(() => page4.LblInfo == string.Format(UIStrings.msgDriveError, string.Format(UIStrings.msgLine, 2), "ERR"), 5000));
            // HasParameters staying true for a second shows that the first run, the one with
            // erase, never reached the drive.
            Assert.False(SpinWait.SpinUntil(() => !drive.HasParameters, 1000));
        }
    }
}
