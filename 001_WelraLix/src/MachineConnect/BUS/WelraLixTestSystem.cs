/*
 * Supplies random values for testing: every key maps to a number from 1 to 99 as text, because
 * Random.Next excludes its upper bound. The ready check echoes its argument.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelraLix.MachineConnect.BUS
{
    public class WelraLixTestSystem : IDownstreamSystem
    {
        private Random _rnd = new Random();

        public string GetRealTimeDataPoint(string key)
        {
            return _rnd.Next(1, 100).ToString();
        }

        public Dictionary<string, string> GetRealTimeDataPoints(List<string> keys)
        {
            // A null list or a repeated key makes ToDictionary throw.
            return keys.ToDictionary(k => k, k =>
            {
                return _rnd.Next(1, 100).ToString();
            });
        }

        public bool CheckDataReady(bool flag)
        {
            return flag;
        }

        public void SuccessfulUpload()
        {
        }

        public void DataTransferComplete()
        {
        }
    
}
}
