// Stand-in for ClxDriver's EthernetIPforCLX (ControlLogix / MicroLogix EtherNet/IP driver), which no
// registry serves. The PLC is the device file devices/<IPAddress>_<Port>.txt (see DeviceFile).
using System;
using OutsideLibraries;

namespace ClxDriver
{
    public class EthernetIPforCLX : IDisposable
    {
        public string IPAddress { get; set; }
        public int Port { get; set; }
        public int CIPConnectionSize { get; set; }
        public bool DisableMultiServiceRequest { get; set; }
        public bool DisableSubscriptions { get; set; }
        public int PollRateOverride { get; set; }
        public int ProcessorSlot { get; set; }
        public int Timeout { get; set; }

        public string Read(string tag)
        {
            return DeviceFile.Read(IPAddress + "_" + Port, tag);
        }

        public void Dispose() { }
    }
}
