/*
 * Wraps the connection manager with the drive's commands. CheckDriveMode connects first if needed
 * and stores the VER answer in Version. It then maps the MODE answer to APP, BOOT or UNKNOWN.
 * SelectBootMode sends BOOT and reports whether MODE then reads BOOT.
 */
using System.Linq;
using Valrolor.IO;

namespace BootLoader.IO
{
    /// <summary>
    /// Speaks the drive's line protocol (MODE, VER, BOOT) through the connection manager.
    /// </summary>
    internal class COManager
    {
        private ConnectionManager connectionManager;

        public COManager(ConnectionManager connectionManager)
        {
            this.connectionManager = connectionManager;
        }

        private string version;
        public string Version
        {
            get { return this.version; }
        }

        public bool PortIsAvailable(InterfaceType type, string port)
        {
            // True only when the name is among the ports scanned for that interface type.
            return connectionManager.ScanPorts(type).Contains(port);
        }

        public DriveModeEnum CheckDriveMode()
        {
            if (!connectionManager.IsConnected)
                connectionManager.DetectInterface();
            this.version = connectionManager.Send("VER");
            switch (connectionManager.Send("MODE"))
            {
                case "APP":
                    return DriveModeEnum.APP;
                case "BOOT":
                    return DriveModeEnum.BOOT;
            }
            // Any other answer, including null when nothing answers, gives UNKNOWN.
            return DriveModeEnum.UNKNOWN;
        }

        public bool SelectBootMode()
        {
            connectionManager.Send("BOOT");
            return connectionManager.Send("MODE") == "BOOT";
        }
    }
}
