/*
 * Implements the downstream contract with no live source: a single read yields an empty string,
 * the ready check echoes its argument, and both completion signals do nothing.
 */
using System;
using System.Collections.Generic;

namespace WelraLix.MachineConnect.BUS
{
    public class CSVSystem : IDownstreamSystem
    {
        private string _filesPath;
        private string _bigData;

        public CSVSystem(IReadOnlyDictionary<string, string> configurationParameters)
        {
            // The indexer throws KeyNotFoundException when FILES_PATH or BIG_DATA is absent, so
            // both entries must be configured.
            _filesPath = configurationParameters["FILES_PATH"];
            _bigData = configurationParameters["BIG_DATA"];
        }

        public string GetRealTimeDataPoint(string key)
        {
            return "";
        }

        public Dictionary<string, string> GetRealTimeDataPoints(List<string> keys)
        {
            throw new NotImplementedException("GetRealTimeDataPoints() has not been implented yet!");
        }

        public bool CheckDataReady(bool flag)
        {
            return flag;
        }

        public void SuccessfulUpload()
        {
            //Nothing needs to be done
        }

        public void DataTransferComplete()
        {
            //Nothing needs to be done
        }
    }
}
