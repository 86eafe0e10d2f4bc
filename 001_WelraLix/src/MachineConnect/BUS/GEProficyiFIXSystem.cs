/*
 * Reads a single iFIX tag field through the iFIXAccess COM component and implements
 * IDownstreamSystem, supporting only the single-key read.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using iFIXAccess;

namespace WelraLix.MachineConnect.BUS
{
    public class GEProficyiFIXSystem : IDownstreamSystem
    {
        public GEProficyiFIXSystem() { }

        /// <summary>
        /// The key must have exactly three dot-separated parts, so "NODE1.TAG1.FIELD1" gives a
        /// node, a tag and a field. A blank key returns null, and two or four parts throw
        /// ArgumentException. A new COM object is created on each call and released in finally, and
        /// the method returns null when iFIX is not running.
        /// </summary>
        public string GetRealTimeDataPoint(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
                return null;

            var p = key.Split('.');

            if (p.Length != 3)
                throw new ArgumentException("The key must be specified as {node}.{tagName}.{field}.");

            var nodeName = p[0];
            var tagName = p[1];
            var fieldName = p[2];

            var ifixAccess = (iFIXAccessCls)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("6F758241-65F0-4CFB-A64C-BAC2808BEE8B")));

            try
            {
                //Use interop to determine if instance of ifix is running
                if (ifixAccess.isifixrunning())
                {
                    short platform = 0; //Both the frontend of the iFIX system and the local machine executing the code
                    var iFixErrorMessageLocation = "";

                    return System.Convert.ToString(ifixAccess.ReadIfixTagFloat(ref nodeName, ref tagName,
                        ref fieldName, ref platform, ref iFixErrorMessageLocation));
                }
            }
            finally
            {
                // Each read releases the COM object it created.
                Marshal.ReleaseComObject(ifixAccess);
            }

            return null;
        }

        /// <summary>
        /// Always throws NotImplementedException, so callers must read keys one at a time.
        /// </summary>
        public Dictionary<string, string> GetRealTimeDataPoints(List<string> key)
        {
            throw new NotImplementedException();
        }

        public bool CheckDataReady(bool flag)
        {
            return flag;
        }

        public void SuccessfulUpload() { }

        public void DataTransferComplete() { }
    }
}
