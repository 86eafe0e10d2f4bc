/*
 * Reads machine values over DDE from a server named by app and topic. It connects once in the
 * constructor and reuses that conversation for every request. Each request waits up to 60000 ms
 * and drops one trailing null character from the reply.
 */
using NDde.Client;
using System;
using System.Collections.Generic;
using System.Linq;
using WelraLix.Core;

namespace WelraLix.MachineConnect.BUS
{
    public class RSViewSystem : IDownstreamSystem
    {
        private DdeClient _ddeClient;
        private Random _rnd = new Random();

        public RSViewSystem(string app, string topic)
        {
            _ddeClient = new DdeClient(app, topic);
            _ddeClient.Connect();
        }

        public string GetRealTimeDataPoint(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                return null;
            }

            string result = _ddeClient.Request(key, 60000);

            // The non-blank test guards the last-index access; for example, a reply of 12.5
            // followed by a NUL character becomes 12.5.
            if (!string.IsNullOrWhiteSpace(result) && result[result.Length - 1] == '\0')
            {
                result = result.Substring(0, result.Length - 1);
            }

            return result;
        }

        public Dictionary<string, string> GetRealTimeDataPoints(List<string> keys)
        {
            if (keys == null)
            {
                return new Dictionary<string, string>();
            }

            // ToDictionary throws ArgumentException on a repeated key and ArgumentNullException on
            // a null entry, so only empty or blank strings reach the null result below.
            return keys.ToDictionary(k => k, k =>
            {
                // if the key's null or whitespace return null as result
                if (string.IsNullOrWhiteSpace(k))
                {
                    return null;
                }

                string result = _ddeClient.Request(k, 60000);

                if (!string.IsNullOrWhiteSpace(result) && result[result.Length - 1] == '\0')
                {
                    result = result.Substring(0, result.Length - 1);
                }

                return result;
            });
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
