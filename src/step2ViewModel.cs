/*
 * Drives the port-selection page of the bootloader wizard. Entering the page forces the interface
 * to Serial, whose setter rescans ports through the shared connection manager and picks the first
 * one. Picking a port reconfigures the manager and probes it, and IsValid reports that outcome.
 * Moving on asks a COManager for the device's drive mode: a device already in boot mode passes at
 * once, while one running its application is switched to boot mode on a background worker, and the
 * wizard gets the result through the stored delegate.
 */
using BootLoader.HexFile;
using BootLoader.IO;
using BootLoader.Resources;
using System.ComponentModel;
using System.IO.Ports;

namespace BootLoader.ViewModel
{
    internal class step2ViewModel : WizardViewModelBase
    {
        /// <summary>
        /// Starts as Serial, and the page resets it to Serial each time it becomes current.
        /// </summary>
        private Valrolor.IO.InterfaceType selectedInterface = Valrolor.IO.InterfaceType.Serial;
        private step1ViewModel vm1;
        /// <summary>
        /// Taken from step1 in the constructor, so the pages share one connection manager instance.
        /// </summary>
        public Valrolor.IO.ConnectionManager connectionManager;
        public BootLoaderViewModel bootLoaderViewModel;

        BindingList<int> _baudRateCollection = new BindingList<int>();

        public step2ViewModel(step1ViewModel vm1)
        {
            this.vm1 = vm1;
            this.connectionManager = vm1.connectionManager;
            this.bootLoaderViewModel = vm1.bootLoaderViewModel;
            // The worker is wired once here and reused by each TryGoNext that finds the device in
            // application mode.
            _backgroundWorker = new BackgroundWorker();
            _backgroundWorker.DoWork += new DoWorkEventHandler(_backgroundWorker_DoWork);
            _backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_backgroundWorker_RunWorkerCompleted);

            // Fills the list from the OS serial port names until an interface scan replaces it.
            this.PortList = SerialPort.GetPortNames();
        }

        internal override void OnCurrentPageChanged()
        {
            // Assigning Serial even when it is already selected still runs the setter, so each
            // visit rescans the ports.
            if (IsCurrentPage)
                SelectedInterface = Valrolor.IO.InterfaceType.Serial;
        }

        public Valrolor.IO.InterfaceType SelectedInterface
        {
            get
            {
                return this.selectedInterface;
            }
            set
            {
                this.selectedInterface = value;
                // Other interface types only store the value and raise the change, without
                // scanning.
                switch (value)
                {
                    case Valrolor.IO.InterfaceType.Serial:
                        UpdateComPort();
                        break;
                    case Valrolor.IO.InterfaceType.Ftdi:
                        UpdateFtdiPort();
                        break;
                }
                this.OnPropertyChanged("SelectedInterface");
            }
        }

        private void UpdateComPort()
        {
            PortList = connectionManager.ScanPorts(Valrolor.IO.InterfaceType.Serial);
            if (PortList != null && PortList.Length > 0)
            {
                // Assigning through the setter runs the connection check on the first port right
                // away.
                SelectedPortDisplay = PortList[0];
                this.OnPropertyChanged("SelectedPortDisplay");
            }
        }

        private void UpdateFtdiPort()
        {
            PortList = connectionManager.ScanPorts(Valrolor.IO.InterfaceType.Ftdi);
            // An FTDI scan result is used only when its first entry does not contain "com" in any
            // letter case, the same rule the port setter applies.
            if (PortList != null && PortList.Length > 0 && !PortList[0].ToLower().Contains("com"))
            {
                SelectedPortDisplay = PortList[0];
                this.OnPropertyChanged("SelectedPortDisplay");
            }
        }

        private string[] baudList;
        public string[] BaudList
        {
            get
            {
                return baudList;
            }
            set
            {
                // Null and the same array reference are ignored, so neither raises a notification.
                if (value != null && value != baudList)
                {
                    baudList = value;
                    this.OnPropertyChanged("BaudList");
                }
            }
        }
        private string[] portList;
        public string[] PortList
        {
            get
            {
                return this.portList;
            }
            set
            {
                // This compares array references, not contents, so a new array with the same names
                // still notifies.
                if (value != this.portList)
                {
                    this.portList = value;
                    this.OnPropertyChanged("PortList");
                }
            }
        }
        private bool bootloadingInProgress;

        public bool BootloadingInProgress
        {
            get { return bootloadingInProgress; }
            set
            {
                bootloadingInProgress = value;
                this.OnPropertyChanged("BootloadingInProgress");
            }
        }
        
        public string SelectedPortDisplay
        {
            get
            {
                return selectedPortDisplay;
            }
            set
            {
                // PortList must hold at least one entry, since its first element is read. The
                // interface test looks at that first entry, not at the value: with Serial and
                // PortList[0] "COM3", any new non-null name is accepted and checked.
                if (value != null && value != selectedPortDisplay)
                    if ((this.selectedInterface == Valrolor.IO.InterfaceType.Serial && PortList[0].ToLower().Contains("com")) || (this.selectedInterface == Valrolor.IO.InterfaceType.Ftdi && !PortList[0].ToLower().Contains("com")))
                    {
                        selectedPortDisplay = value;
                        this.OnPropertyChanged("SelectedPortDisplay");
                        // isInterfaceSettedCorrectly follows each check, so a failed check leaves the
                        // page invalid.
                        isInterfaceSettedCorrectly = checkConnection();
                    }
            }
        }
        private string selectedPortDisplay = null;
        private string errorMessage;
        public string ErrorMessage
        {
            get
            {
                return errorMessage;
            }
            set
            {
                this.errorMessage = value;
                this.OnPropertyChanged("ErrorMessage");
            }
        }
        private bool is422Mode;
        public bool Is422Mode
        {
            get
            {
                return is422Mode;
            }
            set
            {
                is422Mode = value;

                this.OnPropertyChanged("Is422Mode");
            }
        }

        public BindingList<int> BaudRateCollection
        {
            get { return _baudRateCollection; }
            set
            {
                _baudRateCollection = value;
                this.OnPropertyChanged("BaudRateCollection");
            }
        }
        private bool checkConnection()
        {
            // Cleared first so only this check's failure is shown.
            ErrorMessage = string.Empty;

            // An open connection is dropped before the type, port and baud rate change.
            if (connectionManager.IsConnected)
                connectionManager.Disconnect();
            connectionManager.Type = selectedInterface;
            connectionManager.Port = SelectedPortDisplay;
            // The probe always uses 115200 baud, the same rate step4 passes to the upload.
            connectionManager.BaudRate = "115200";
            connectionManager.DetectInterface();
            // The COManager kept here is replaced by a fresh one at the start of TryGoNext.
            comanager = new COManager(connectionManager);
            // Both failure paths set the same message, so the UI shows one text whether connecting
            // or the port check failed.
            if (connectionManager.CanConnect)
            {
                if (comanager.PortIsAvailable(this.selectedInterface, this.SelectedPortDisplay))
                    return true;
                else
                {
                    ErrorMessage = UIStrings.labelInfoSelectCOMPort;
                    return false;
                }
            }
            else
            {
                ErrorMessage = UIStrings.labelInfoSelectCOMPort;
                return false;
            }
        }

        private bool isInterfaceSettedCorrectly = false;
        internal override bool IsValid()
        {
            // While the switch to boot mode is running, the page is invalid whatever the last
            // check found.
            if (BootloadingInProgress)
                return false;
            else
            {
                return isInterfaceSettedCorrectly;
            }
        }

        private string version;
        COManager comanager;
        public string Version
        {
            get
            {
                return this.version;
            }
            set
            {
                this.version = value;
                this.OnPropertyChanged("Version");
            }
        }

        private bool _goNextResult;
        private GoNextDelegate _goNextDelegate;
        private BackgroundWorker _backgroundWorker;
        internal override TryGoNextEnum TryGoNext(GoNextDelegate goNextDelegate)
        {
            // A new COManager over the current connection settings is built for each attempt and
            // kept for the worker.
            comanager = new COManager(this.connectionManager);
            DriveModeEnum Drvmode = comanager.CheckDriveMode();

            // Version is captured before branching, so step3 can show it in every mode.
            this.Version = comanager.Version;
            switch (Drvmode)
            {
                case DriveModeEnum.BOOT:
                    return TryGoNextEnum.OK;
                case DriveModeEnum.APP:
                    this._goNextDelegate = goNextDelegate;
                    // Set before the worker starts so IsValid returns false while the switch runs.
                    this.BootloadingInProgress = true;
                  
                    _backgroundWorker.RunWorkerAsync();
                    // WAIT tells the caller the answer arrives later through the delegate; drive
                    // modes other than BOOT and APP fall through to ERROR.
                    return TryGoNextEnum.WAIT;
            }
            return TryGoNextEnum.ERROR;
        }

        private void _backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Reset so a failed attempt cannot report a result left from an earlier run.
            _goNextResult = false;

            // Boot mode is requested at most twice; the second call runs only if the first returns
            // false.
            if (comanager.SelectBootMode())
            {
                this.BootloadingInProgress = false;
                _goNextResult = true;
                return;
            }
            else { 
            
            if (comanager.SelectBootMode())
            {
                    this.BootloadingInProgress = false;
                    _goNextResult = true;
                }
            }
        }

        private void _backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs after DoWork; BackgroundWorker raises this on the thread that started it when
            // that thread has a synchronization context, such as the WPF UI thread.
            this._goNextDelegate(_goNextResult);
            this.BootloadingInProgress = false;
        }
    }
}
