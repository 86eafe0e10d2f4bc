/*
 * Reads PLC tag values over Ethernet/IP through the ClxDriver client and implements
 * IDownstreamSystem. Each single read opens, configures and disposes its own client, and the
 * multi-key read calls it once per key. The readiness and upload hooks only echo their input or do
 * nothing.
 */
using System.Collections.Generic;
using System;
using ClxDriver;

namespace WelraLix.MachineConnect.BUS
{
    //Key can be ##-## or it can be a regular A-addr, N-addr etc based logix data point/value for the ControlLogix or Micro Logix Ethernet
    public class AllenBradleyControlLogix_MicroLogixEthernet : IDownstreamSystem
    {
        #region Private Instance Fields
        private string IpAddress { get; set; }
        public int Port { get; set; }
        #endregion

        #region Constructors
        // Ethernet
        public AllenBradleyControlLogix_MicroLogixEthernet(string ipAddress, int port)
        {
            IpAddress = ipAddress;
            Port = port;
        }
        #endregion

        public string GetRealTimeDataPoint(string key)
        {
            // A fresh client is created and disposed on every call, so no connection is held
            // between reads.
            using (EthernetIPforCLX client = new EthernetIPforCLX())
            {
                client.IPAddress = IpAddress;
                client.Port = Port;
                client.CIPConnectionSize = 508;
                client.DisableMultiServiceRequest = false;
                client.DisableSubscriptions = false;
                client.PollRateOverride = 500;
                client.ProcessorSlot = 0;
                client.Timeout = 4000;
                string res = client.Read(key);
                Console.WriteLine(key + "=" + res);
                return res;
            }
        }

        /// <summary>
        /// Null keys give an empty dictionary. A repeated key is read again, but only its first
        /// value is kept.
        /// </summary>
        public Dictionary<string, string> GetRealTimeDataPoints(List<string> keys)
        {
            var realtimeValues = new Dictionary<string, string>();

            if (keys == null)
                return realtimeValues;

            for (int i = 0; i < keys.Count; i++)
            {
                var val = GetRealTimeDataPoint(keys[i]);
                if (!realtimeValues.ContainsKey(keys[i]))
                    realtimeValues.Add(keys[i], val);
            }

            return realtimeValues;
        }

        /// <summary>
        /// Returns the caller's flag unchanged.
        /// </summary>
        public bool CheckDataReady(bool flag)
        {
            return flag;
        }

        public void SuccessfulUpload() { }

        public void DataTransferComplete() { }
    }
}
