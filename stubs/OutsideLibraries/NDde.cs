// Stand-in for NDde's DdeClient (DDE conversations with RSView32), which no registry serves. The DDE
// server's topic is the device file devices/<app>_<topic>.txt (see DeviceFile).
using System;
using System.IO;
using OutsideLibraries;

namespace NDde.Client
{
    public class DdeClient
    {
        private readonly string _device;

        public DdeClient(string service, string topic)
        {
            _device = service + "_" + topic;
        }

        public void Connect()
        {
            if (!File.Exists(DeviceFile.PathOf(_device)))
                throw new InvalidOperationException("The client failed to initiate a conversation with " + _device + ".");
        }

        public string Request(string item, int timeout)
        {
            return DeviceFile.Read(_device, item);
        }
    }
}
