/*
 * Runs the firmware upload page. Becoming current starts a new UploadBF worker with the file and
 * options read live from step3 and the shared connection manager; leaving the page unsubscribes
 * and asks for cancellation. A progress report with a message updates the label and the bar, and a
 * report with an empty message marks the job finished, which is all IsValid checks.
 */
using BootLoader.UploadBootFile;
using Microsoft.Win32;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
namespace BootLoader.ViewModel
{
    internal class step4ViewModel : WizardViewModelBase
    {
        private step3ViewModel vm3;
        public Valrolor.IO.ConnectionManager connectionManager;
        public BootLoaderViewModel bootLoaderViewModel;
        private UploadBF upBF;
        /// <summary>
        /// Set only by the empty-message progress report and reset at each page entry; it alone
        /// decides validity.
        /// </summary>
        private bool FinishedJob;

        public step4ViewModel(step3ViewModel vm3)
        {
            this.vm3 = vm3;
            this.connectionManager = vm3.connectionManager;
            this.bootLoaderViewModel = vm3.bootLoaderViewModel;
        }

        internal override void OnCurrentPageChanged()
        {
            if (IsCurrentPage)
            {
                // Reset before a new upload so an earlier finished run does not leave the page
                // valid.
                this.FinishedJob = false;
                // The baud rate matches the 115200 used by step2's connection check.
                this.upBF = new UploadBF(115200, FilePath, EraseParameters, CalcChecksumOnly, Is422Mode, this.connectionManager);
                this.upBF.WorkerReportsProgress = true;
                // Cancellation support lets leaving the page stop the upload through CancelAsync.
                this.upBF.WorkerSupportsCancellation = true;
                upBF.RunWorkerAsync();
                upBF.ProgressChanged += new ProgressChangedEventHandler(upBF_ProgressChanged);
            }
            else if (this.upBF != null)
            {
                // Removing a new delegate instance works because delegates for the same method and
                // target compare equal.
                this.upBF.ProgressChanged -= new ProgressChangedEventHandler(upBF_ProgressChanged);
                this.upBF.CancelAsync();
            }
        }

        void upBF_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // A non-empty message is a progress step: a report of 40 with a message sets the bar
            // to 40 and shows that text.
            if ((string)e.UserState != string.Empty)
            {
                this.ProgressBarValue = e.ProgressPercentage;
                this.LblInfo = (string)e.UserState;
            }
            else
            {
                this.FinishedJob = true;
                // Called for its side effect, so command states bound to the view are evaluated
                // again.
                IsValid();
            }
        }

        #region Information from Previous Page
            
        #region FilePath
        /// <summary>
        /// Read through to step3 each time, so the upload uses the choices made there.
        /// </summary>
        public string FilePath
        {
            get
            {
                return this.vm3.FilePath;
            }
        }
        #endregion

        #region EraseParameters
        public bool EraseParameters
        {
            get
            {
                return this.vm3.EraseParameters;
            }
        }
        #endregion

        #region CalcChecksumOnly
        public bool CalcChecksumOnly
        {
            get
            {
                return this.vm3.CalcChecksumOnly;
            }
        }

        #endregion

        public bool Is422Mode 
        {
            get { return this.vm3.Is422Mode; } 
        }
     
        #endregion

     
        private string lblInfo;
        public string LblInfo
        {
            get
            {
                return this.lblInfo;
            }
            set
            {
                this.lblInfo = value;
                this.OnPropertyChanged("LblInfo");
            }
        }

        private int progressBarValue;
        public int ProgressBarValue
        {
            get
            {
                return this.progressBarValue;
            }
            set
            {
                this.progressBarValue = value;
                this.OnPropertyChanged("ProgressBarValue");
              
            }
        }

        private bool isProgressVisible;
        public bool IsProgressVisible
        {
            get
            {
                return this.isProgressVisible;
            }
            set
            {
                this.isProgressVisible = value;
                this.OnPropertyChanged("IsProgressVisible");
            }
        }

        internal override bool IsValid()
        {
            // Makes WPF evaluate CanExecute again, since finishing comes from a worker event, not
            // from user input.
            CommandManager.InvalidateRequerySuggested();
            return FinishedJob;
            
        }
    }
}
