// Stand-in for the maker's Valrolor.IO connection library, which can't be had. Its ports are the stand-in
// drives (stubs/Drive.cs) attached on each interface; Send hands one command line to the connected drive.
using BootLoader.Stubs;
using System.Linq;

namespace Valrolor.IO
{
    public enum InterfaceType
    {
        Serial,
        Ftdi
    }

    public class ConnectionManager
    {
        private Drive drive;

        public InterfaceType Type { get; set; }
        public string Port { get; set; }
        public string BaudRate { get; set; }
        public bool CanConnect { get; private set; }

        public bool IsConnected
        {
            get { return drive != null; }
        }

        public string[] ScanPorts(InterfaceType type)
        {
            lock (Drive.Attached)
                return Drive.Attached.Where(d => d.Type == type).Select(d => d.Port).ToArray();
        }

        public void DetectInterface()
        {
            lock (Drive.Attached)
                drive = Drive.Attached.FirstOrDefault(d => d.Type == Type && d.Port == Port);
            CanConnect = drive != null;
        }

        public void Disconnect()
        {
            drive = null;
        }

        /// <summary>
        /// Writes one line and returns the drive's one-line answer, or null when no drive answers.
        /// </summary>
        public string Send(string command)
        {
            Drive connected = drive;
            lock (Drive.Attached)
                if (connected == null || !Drive.Attached.Contains(connected))
                    return null;
            return connected.Answer(command);
        }
    }
}
