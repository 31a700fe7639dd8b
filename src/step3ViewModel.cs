/*
 * Holds the firmware-file choices for the wizard page after port selection and passes the version
 * and 422 mode through from the previous page. Browsing keeps a .hex path as it is, while a .zhm
 * file goes to HexFileManager, and the path it returns becomes FilePath. The page is valid once a
 * file path is set or only a checksum calculation is asked for.
 */
using BootLoader.HexFile;
using BootLoader.IO;
using Microsoft.Win32;
using Valrolor.IO;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Forms;

namespace BootLoader.ViewModel
{
    internal class step3ViewModel : WizardViewModelBase
    {
        private step2ViewModel vm2;
        public Valrolor.IO.ConnectionManager connectionManager;
        public BootLoaderViewModel bootLoaderViewModel;

        /// <summary>
        /// Reuses the previous page's connection manager and main view model, so the pages act on
        /// the same connection.
        /// </summary>
        public step3ViewModel(step2ViewModel vm2)
        {
            this.vm2 = vm2;
            this.connectionManager = vm2.connectionManager;
            this.bootLoaderViewModel = vm2.bootLoaderViewModel;
        }

        /// <summary>
        /// Read live from step2, not copied, so it shows the version found by the last TryGoNext.
        /// </summary>
        public string Version
        {
            get { return this.vm2.Version; }
        }

        public bool Is422Mode 
        {
            get { return vm2.Is422Mode; } 
        }

        #region FilePath
        private string filePath;
        public string FilePath
        {
            get
            {
                return this.filePath;
            }

            set
            {
                this.filePath = value;
                this.OnPropertyChanged("FilePath");
            }
        }
        #endregion

        #region EraseParameters

        private bool eraseParameters;
        public bool EraseParameters {
            get
            {
                return this.eraseParameters;
            }
            set
            {
                this.eraseParameters = value;
                this.OnPropertyChanged("EraseParameters");
            }
        }
        #endregion

        #region CalcChecksumOnly

        private bool calcChecksumOnly;

        public bool CalcChecksumOnly
        {
            get
            {
                return this.calcChecksumOnly;
            }
            set
            {
                this.calcChecksumOnly = value;
                this.OnPropertyChanged("CalcChecksumOnly");
            }
        }
        #endregion

        private DelegateCommand browseCommand;
        public ICommand BrowseCommand
        {
            get
            {
                // Created on first access and cached, so bindings get the same command each time.
                if (browseCommand == null)
                {
                    browseCommand = new DelegateCommand(BrowseExecuted, BrowseCanExecute);
                }

                return browseCommand;
            }
        }

        private bool BrowseCanExecute()
        {
            return true;
        }

        // fonction utilisée pour appuie sur le bouton browse (pour selectionner la version)

        private void BrowseExecuted()
        {
            System.Windows.Forms.OpenFileDialog OpenDlg = new System.Windows.Forms.OpenFileDialog();

            // The dialog opens in a Version folder next to the running executable.
            OpenDlg.InitialDirectory = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + "\\" + "Version";
            OpenDlg.Filter = "Programming Files (*.hex;*.zhm)|*.hex;*.zhm";

            if (OpenDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                FilePath = string.Empty;
                // The extension test ignores case, so "FW.HEX" counts as hex; anything else the
                // filter lets through is handled as a zhm archive.
                if (string.Compare(Path.GetExtension(OpenDlg.SafeFileName).ToLower(), ".hex") == 0)
                    FilePath = OpenDlg.FileName;
                else
                {
                    HexFileManager m = new HexFileManager();
                    FilePath = m.HashZipManager(OpenDlg.FileName, OpenDlg.SafeFileName);
                }
                IsValid();
            }
        }

        internal override bool IsValid()
        {
            // CalcChecksumOnly lets a checksum-only run go on without a file; only null counts as
            // missing, so an empty FilePath passes.
            if (filePath == null && (this.CalcChecksumOnly==false))
                return false;
            else
                return true;

        }

    }

}
