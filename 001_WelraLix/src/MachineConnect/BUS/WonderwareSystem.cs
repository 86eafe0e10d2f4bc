/*
 * Reads InTouch tags by parsing each key as a tag name and a type code separated by '|'. It then
 * calls the matching Intouch read and returns the value as text. One Intouch instance, built with
 * window handle and storage both zero, serves every read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelraLix.Core;

namespace WelraLix.MachineConnect.BUS
{
    public class WonderwareSystem : IDownstreamSystem
    {
        private Intouch _intouch;
        private Random _rnd = new Random();

        public WonderwareSystem()
        {
            _intouch = new Intouch(0, 0);
        }

        public string GetRealTimeDataPoint(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                return null;
            }

            // Keys with no '|' return null, and parts after the second are ignored.
            if (key.Split("|".ToCharArray()).Count() < 2)
            {
                return null;
            }

            string key2 = "";

            string[] datum = key.Split("|".ToCharArray());
            // The type code is split on '_' so that STR can carry a buffer length: Name|STR_32
            // reads tag Name with a 32-character buffer, and Speed|flt reads a float because the
            // code is upper-cased before matching.
            string[] datatype = datum[1].Split("_".ToCharArray());

            if (datatype[0].ToUpper() == "INT")
            {
                key2 = Convert.ToString(_intouch.ReadInteger(datum[0]).ToString());
            }
            else if (datatype[0].ToUpper() == "DISC")
            {
                key2 = Convert.ToString(_intouch.ReadDiscrete(datum[0]).ToString());
            }
            else if (datatype[0].ToUpper() == "FLT")
            {
                key2 = _intouch.ReadFloat(datum[0]).ToString();
            }
            else if (datatype[0].ToUpper() == "DIFF")
            {
                key2 = _intouch.ReadDIF(datum[0]).ToString();
            }
            else if (datatype[0].ToUpper() == "STR" && datatype.Length > 1)
            {
                // STR without a length, or any unknown type code, leaves key2 empty; a non-numeric
                // length makes Convert.ToInt32 throw FormatException, and a session that fails to
                // open makes ReadString return null.
                key2 = _intouch.ReadString(datum[0], Convert.ToInt32(datatype[1]));
            }

            return key2;
        }

        public Dictionary<string, string> GetRealTimeDataPoints(List<string> keys)
        {
            if (keys == null)
            {
                return new Dictionary<string, string>();
            }

            return keys.ToDictionary(k => k, k =>
            {
                // if the key's null or whitespace return null as result
                if (string.IsNullOrWhiteSpace(Convert.ToString(k)))
                {
                    return null;
                }
                return GetRealTimeDataPoint(k);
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
