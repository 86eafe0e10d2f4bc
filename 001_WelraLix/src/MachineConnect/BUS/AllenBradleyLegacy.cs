/*
 * Reads tag values from Allen-Bradley controllers through an Ethernet channel, device and group
 * that are built once in the constructor and reused for every read. Each read adds a temporary
 * item to the shared group and tries up to three times, writing an audit entry and pausing one
 * second after each failure, then removes the item. Audit entries are written to disk only if the
 * application directory was at most 500 MB when the object was built.
 */
using AutomatedSolutions.Win.Comm.AB.Legacy;
using AutomatedSolutions.Win.Comm.AB.Legacy.Net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace WelraLix.MachineConnect.BUS
{
    public class AllenBradleyLegacy : IDownstreamSystem
    {
        #region Private Instance Fields
        private Channel _channel;
        private Device _device;
        private Group _group;

        private bool _writeToDisk { get; set; }

        private string _routePath { get; set; }

        private long _assetId { get; set; }
        #endregion

        #region Constructors
        // Ethernet
        public AllenBradleyLegacy(string routePath, int family, long assetId, bool simulate = false)
        {
            _routePath = routePath;
            _assetId = assetId;
            _channel = new Channel(Driver.Ethernet);
            _device = new Device(_routePath, (Model)family, 5000, 5000);
            _device.Simulate = simulate;
            _group = new Group(false, 500);
            _channel.Devices.Add(_device);
            _device.Groups.Add(_group);

            //See if we can write audit trails without hitting the size limitations
            long dirsize = Audit.DirSize(new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory));
            // Bytes are divided by 1,000,000 and rounded to two places: 523,456,789 bytes gives
            // 523.46 MB, which is over 500 and turns audit writing off for this instance's whole
            // lifetime.
            double dirMB = Math.Round(Convert.ToDouble(dirsize / 1000000d), 2);
            _writeToDisk = (dirMB <= 500);
        }

        /// <summary>
        /// Disposes the channel when the object is finalized. The class has no Dispose method, so
        /// the channel lives until the garbage collector runs this finalizer.
        /// </summary>
        ~AllenBradleyLegacy()
        {
            //Destroy it.
            if (_channel != null)
                _channel.Dispose();
        }
        #endregion

        /// <summary>
        /// If the read throws on every attempt, the loop audits "Attempt 1", "Attempt 2" and
        /// "Attempt 3", sleeping one second after each. The finally block then raises fail to 4, so
        /// the loop ends and an empty string is returned. On success the method returns at once,
        /// and finally still removes the item from the group. A null first value also gives an
        /// empty string.
        /// </summary>
        public string GetRealTimeDataPoint(string key)
        {
            //figure out failures
            for (int fail = 1; fail <= 3;)
            {
                using (Item item = new Item(key))
                {
                    item.Active = false;
                    item.Elements = 1;
                    _group.Items.Add(item);
                    try
                    {
                        item.Read();
                        var quality = item.Quality.ToString();
                        var value2 = ((object[])item.Values)[0]?.ToString();
                        Console.WriteLine(key + "=" + value2 + ", Quality=" + quality);
                        fail = 4;
                        return value2 ?? string.Empty;
                    }
                    catch (Exception ex)
                    {
                        if (fail <= 3)
                        {
                            Audit.WriteAuditEntry($"Attempt {fail}: Field with key {key} threw an exception. " + Environment.NewLine + Environment.NewLine + ex.ToString(), _assetId, _writeToDisk);
                            Thread.Sleep(1000);
                        }
                    }
                    finally
                    {
                        _group.Items.Remove(item);
                        fail++;
                    }
                }
            }
            return string.Empty;
        }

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

        public bool CheckDataReady(bool flag)
        {
            return flag;
        }

        public void SuccessfulUpload() { }

        public void DataTransferComplete() { }
    }
}
