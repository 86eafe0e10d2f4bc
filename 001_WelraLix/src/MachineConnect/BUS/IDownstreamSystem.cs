/*
 * Contract for machine-data sources: read one or many values by key, check readiness, and signal
 * upload and transfer completion.
 */
using System.Collections.Generic;

namespace WelraLix.MachineConnect.BUS
{
    public interface IDownstreamSystem
    {
        string GetRealTimeDataPoint(string key);

        Dictionary<string, string> GetRealTimeDataPoints(List<string> key);

        bool CheckDataReady(bool flag);

        void SuccessfulUpload();

        void DataTransferComplete();
    }
}
