/*
 * Runs a four-page wizard. The constructor builds the pages as a chain in which each page is made
 * from the one before. The Next and Back commands move CurrentPage along that array. Next on the
 * last page closes the main window. On any other page, the current page's TryGoNext decides: OK
 * advances at once and ERROR shows the drive-mode-unknown message. WAIT does nothing here, leaving
 * the page to call GoNext later with its result. Setting CurrentPage clears the old page's
 * IsCurrentPage flag and raises the new page's flag.
 */
using BootLoader.Resources;
using System;
using System.Windows;
using System.Windows.Input;

namespace BootLoader.ViewModel
{
    /// <summary>
    /// The wizard: owns the one connection manager, chains the four pages and moves between them.
    /// </summary>
    public class BootLoaderViewModel : BaseViewModel
    {
        /// <summary>
        /// step1ViewModel copies this reference, so the first page works on this very connection
        /// rather than on a new one.
        /// </summary>
        internal Valrolor.IO.ConnectionManager connectionManager = new Valrolor.IO.ConnectionManager();
        private WizardViewModelBase[] pages;

        public BootLoaderViewModel()
        {
            step1ViewModel vm1 = new step1ViewModel(this);
            step2ViewModel vm2 = new step2ViewModel(vm1);
            step3ViewModel vm3 = new step3ViewModel(vm2);
            // The array order is the wizard order; CurrentIndex and both commands go by position
            // in this array.
            this.pages = new WizardViewModelBase[] { vm1, vm2, vm3, new step4ViewModel(vm3) };
            this.CurrentPage = vm1;
        }

        private WizardViewModelBase currentPage;
        public WizardViewModelBase CurrentPage
        {
            get { return this.currentPage; }
            private set
            {
                // Clearing the old page's flag before raising the new one keeps at most one page
                // current; on the first assignment from the constructor there is no old page.
                if (this.currentPage != null)
                    this.currentPage.IsCurrentPage = false;
                this.currentPage = value;
                this.currentPage.IsCurrentPage = true;
                this.OnPropertyChanged("CurrentPage");
            }
        }

        private int CurrentIndex
        {
            get { return Array.IndexOf(this.pages, this.currentPage); }
        }

        private DelegateCommand nextCommand;
        public ICommand NextCommand
        {
            get
            {
                if (nextCommand == null)
                    nextCommand = new DelegateCommand(NextExecuted, () => CurrentPage.IsValid());
                return nextCommand;
            }
        }

        private DelegateCommand backCommand;
        public ICommand BackCommand
        {
            get
            {
                if (backCommand == null)
                    backCommand = new DelegateCommand(() => CurrentPage = pages[CurrentIndex - 1], () => CurrentIndex > 0);
                return backCommand;
            }
        }

        private void NextExecuted()
        {
            // On the last page, Next ends the wizard instead of moving on.
            if (CurrentIndex == pages.Length - 1)
            {
                CloseWindow();
                return;
            }
            switch (CurrentPage.TryGoNext(GoNext))
            {
                case TryGoNextEnum.OK:
                    GoNext(true);
                    break;
                case TryGoNextEnum.ERROR:
                    ShowMessage(UIStrings.msgDriveModeUnknown);
                    break;
            }
        }

        /// <summary>
        /// Serves both as the direct step after OK and as the callback handed to TryGoNext; false
        /// keeps the page and shows the boot-mode failure message.
        /// </summary>
        private void GoNext(bool result)
        {
            if (result)
                CurrentPage = pages[CurrentIndex + 1];
            else
                ShowMessage(UIStrings.msgBootModeFailed);
        }

        // WPF calls stay in methods of their own, so the rest of the wizard also runs without WPF.
        private void ShowMessage(string message)
        {
            MessageBox.Show(message);
        }

        private void CloseWindow()
        {
            Application.Current.MainWindow.Close();
        }
    }
}
