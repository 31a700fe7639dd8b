using BootLoader.Resources;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Valrolor.IO;

namespace BootLoader.UploadBootFile
{
    /// <summary>
    /// Sends the firmware to a drive in BOOT mode: START on the chosen link, ERASE when asked, each line of
    /// the hex file, then SUM. Every message goes out through ReportProgress; the empty message marks the end.
    /// </summary>
    internal class UploadBF : BackgroundWorker
    {
        private int baudRate;
        private string filePath;
        private bool eraseParameters;
        private bool calcChecksumOnly;
        private bool is422Mode;
        private ConnectionManager connectionManager;

        public UploadBF(int baudRate, string filePath, bool eraseParameters, bool calcChecksumOnly, bool is422Mode, ConnectionManager connectionManager)
        {
            this.baudRate = baudRate;
            this.filePath = filePath;
            this.eraseParameters = eraseParameters;
            this.calcChecksumOnly = calcChecksumOnly;
            this.is422Mode = is422Mode;
            this.connectionManager = connectionManager;
        }

        protected override void OnDoWork(DoWorkEventArgs e)
        {
            connectionManager.BaudRate = baudRate.ToString();
            if (!connectionManager.IsConnected)
                connectionManager.DetectInterface();

            if (!calcChecksumOnly)
            {
                string start = is422Mode ? "START 422" : "START 232";
                if (Send(start, start, 0) == null || (eraseParameters && Send("ERASE", "ERASE", 0) == null))
                    return;
                string[] lines = File.ReadAllLines(filePath).Select(l => l.Trim()).Where(l => l.Length > 0).ToArray();
                for (int i = 0; i < lines.Length; i++)
                {
                    int percent = i * 100 / lines.Length;
                    if (Send(lines[i], string.Format(UIStrings.msgLine, i + 1), percent) == null)
                        return;
                    ReportProgress((i + 1) * 100 / lines.Length, string.Format(UIStrings.msgLineSent, i + 1, lines.Length));
                }
            }
            string sum = Send("SUM", "SUM", 100);
            if (sum == null)
                return;
            ReportProgress(100, string.Format(UIStrings.msgChecksum, sum));
            ReportProgress(100, string.Empty);
        }

        /// <summary>
        /// Sends one command; on ERR or no answer it reports which step failed and gives null. Once the
        /// upload is cancelled it sends nothing more and gives null.
        /// </summary>
        private string Send(string command, string step, int percent)
        {
            if (CancellationPending)
                return null;
            string answer = connectionManager.Send(command);
            if (answer == null || answer == "ERR")
            {
                ReportProgress(percent, string.Format(UIStrings.msgDriveError, step, answer ?? UIStrings.msgNoAnswer));
                return null;
            }
            return answer;
        }
    }
}
