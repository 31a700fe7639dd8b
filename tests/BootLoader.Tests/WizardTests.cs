/*
 * End-to-end run of the wizard over one drive in APP mode. Next goes to page 2, and Next again
 * switches the drive to BOOT and reaches page 3 showing the drive's version. Back then returns to
 * the same page 2 object.
 */
using BootLoader.Stubs;
using BootLoader.ViewModel;
using System.Threading;
using Valrolor.IO;
using Xunit;

// The stand-in drives are seen by every ConnectionManager, so the tests do not run in parallel.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BootLoader.Tests
{
    public class WizardTests
    {
        public WizardTests()
        {
            Drive.Attached.Clear();
        }

        [Fact]
        public void NextSwitchesAnAppDriveToBootAndShowsItsVersionOnPage3()
        {
            Drive drive = new Drive("APP", "V2.07");
            drive.Attach(InterfaceType.Serial, "COM3");
            BootLoaderViewModel wizard = new BootLoaderViewModel();
            // Back is off on the first page.
            Assert.False(wizard.BackCommand.CanExecute(null));

            wizard.NextCommand.Execute(null);
            step2ViewModel page2 = Assert.IsType<step2ViewModel>(wizard.CurrentPage);
            // Page 2 has selected the only serial port that has a drive.
            Assert.Equal("COM3", page2.SelectedPortDisplay);
            Assert.True(wizard.NextCommand.CanExecute(null));

            wizard.NextCommand.Execute(null);
            // The move can finish later through the GoNext callback, so the test polls for up to
            // five seconds.
            Assert.True(SpinWait.SpinUntil(() => wizard.CurrentPage is step3ViewModel, 5000));
            Assert.Equal("V2.07", ((step3ViewModel)wizard.CurrentPage).Version);
            Assert.Equal("BOOT", drive.Mode);

            wizard.BackCommand.Execute(null);
            // Back returns the very page object used before, not a new one.
            Assert.Same(page2, wizard.CurrentPage);
        }
    }
}
