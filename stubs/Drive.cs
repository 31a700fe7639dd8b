// Stand-in for the motor drive, a device: it answers the bootloader's line protocol from its own mode,
// version, stored parameters, link and flash memory while it is attached on an interface and port name.
using System;
using System.Collections.Generic;
using System.Linq;
using Valrolor.IO;

namespace BootLoader.Stubs
{
    public class Drive
    {
        internal static readonly List<Drive> Attached = new List<Drive>();

        public string Mode;
        public string Version;
        public bool HasParameters = true;
        public string Link;
        public readonly Dictionary<int, byte> Flash = new Dictionary<int, byte>();
        public InterfaceType Type { get; private set; }
        public string Port { get; private set; }
        private int upperAddress;

        public Drive(string mode, string version)
        {
            this.Mode = mode;
            this.Version = version;
        }

        public void Attach(InterfaceType type, string port)
        {
            this.Type = type;
            this.Port = port;
            lock (Attached)
                Attached.Add(this);
        }

        public void Detach()
        {
            lock (Attached)
                Attached.Remove(this);
        }

        internal string Answer(string command)
        {
            if (command == "MODE")
                return Mode;
            if (command == "VER")
                return Version;
            if (command == "BOOT")
            {
                Mode = "BOOT";
                return "OK";
            }
            if (Mode != "BOOT")
                return "ERR";
            if (command == "START 232" || command == "START 422")
            {
                Link = command.Substring(6);
                return "OK";
            }
            if (command == "ERASE")
            {
                HasParameters = false;
                return "OK";
            }
            if (command == "SUM")
                return (Flash.Values.Sum(b => b) & 0xFFFF).ToString("X4");
            return command.StartsWith(":") && WriteRecord(command) ? "OK" : "ERR";
        }

        private bool WriteRecord(string line)
        {
            byte[] bytes;
            if (line.Length % 2 == 0)
                return false;
            try
            {
                bytes = Enumerable.Range(0, line.Length / 2).Select(i => Convert.ToByte(line.Substring(1 + 2 * i, 2), 16)).ToArray();
            }
            catch (FormatException)
            {
                return false;
            }
            if (bytes.Length < 5 || bytes.Length != bytes[0] + 5 || bytes.Sum(b => b) % 256 != 0)
                return false;
            int address = (bytes[1] << 8) | bytes[2];
            if (bytes[3] == 0)
                for (int i = 0; i < bytes[0]; i++)
                    Flash[(upperAddress << 16) + address + i] = bytes[4 + i];
            else if (bytes[3] == 4)
                upperAddress = (bytes[4] << 8) | bytes[5];
            return true;
        }
    }
}
