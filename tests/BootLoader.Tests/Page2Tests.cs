/*
 * Tests the second wizard page against Drive objects on named ports. The tests cover port
 * selection and validity, a drive already in BOOT mode, a drive removed after page 2 is reached,
 * and switching to the Ftdi interface.
 */
using BootLoader.Resources;
using BootLoader.Stubs;
using BootLoader.ViewModel;
using Valrolor.IO;
using Xunit;

namespace BootLoader.Tests
{
    public class Page2Tests
    {
        private readonly BootLoaderViewModel wizard = new BootLoaderViewModel();

        public Page2Tests()
        {
            // Drive.Attached is static, and xUnit builds a new instance for each test, so every
            // test starts with no drives attached.
            Drive.Attached.Clear();
        }

        private step2ViewModel Page2()
        {
            // Execute runs NextExecuted directly, without checking CanExecute first.
            wizard.NextCommand.Execute(null);
            return (step2ViewModel)wizard.CurrentPage;
        }

        [Fact]
        public void APortThatNoDriveAnswersOnIsRefusedAfterAGoodOne()
        {
            new Drive("APP", "V1").Attach(InterfaceType.Serial, "COM3");
            step2ViewModel page2 = Page2();
            Assert.True(page2.IsValid());

            // No drive is attached on COM8, so the page must show the select-port label and become
            // invalid.
            page2.SelectedPortDisplay = "COM8";
            Assert.Equal(UIStrings.labelInfoSelectCOMPort, page2.ErrorMessage);
            Assert.False(page2.IsValid());
        }

        [Fact]
        public void ADriveInBootModeGoesOnAtOnce()
        {
            new Drive("BOOT", "V1").Attach(InterfaceType.Serial, "COM3");
            Page2();
            wizard.NextCommand.Execute(null);
            Assert.IsType<step3ViewModel>(wizard.CurrentPage);
        }

        [Fact]
        public void ADrivePulledOffAfterTheCheckGivesError()
        {
            Drive drive = new Drive("APP", "V1");
            drive.Attach(InterfaceType.Serial, "COM3");
            step2ViewModel page2 = Page2();
            drive.Detach();
            // The drive is detached after page 2 was reached, so TryGoNext must report ERROR; the
            // callback is never needed.
            Assert.Equal(TryGoNextEnum.ERROR, page2.TryGoNext(result => { }));
        }

        [Fact]
        public void FtdiListsAndSelectsTheFtdiDrive()
        {
            new Drive("APP", "V1").Attach(InterfaceType.Serial, "COM3");
            new Drive("APP", "V1").Attach(InterfaceType.Ftdi, "FT4X21B");
            step2ViewModel page2 = Page2();

            page2.SelectedInterface = InterfaceType.Ftdi;
            // Only the Ftdi drive's port is listed, and it becomes the selection.
            Assert.Equal(new[] { "FT4X21B" }, page2.PortList);
            Assert.Equal("FT4X21B", page2.SelectedPortDisplay);
            Assert.True(page2.IsValid());
        }
    }
}
