using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;

namespace WelraLix.MachineConnect.BUS
{
    public class GEProficyHistorianSystem : IDownstreamSystem
    {
        private OleDbConnection _dbConn;

        /// <summary>
        /// The connection opens here, so a bad connection string fails at construction. It stays
        /// open for the object's lifetime.
        /// </summary>
        public GEProficyHistorianSystem(string connectionString)
        {
            _dbConn = new OleDbConnection(connectionString);
            _dbConn.Open();
        }

        public string GetRealTimeDataPoint(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
                return null;

            // Reopens a connection that was closed since the last read.
            if (_dbConn.State != ConnectionState.Open)
                _dbConn.Open();

            DataTable dt = new DataTable();
            using (OleDbCommand cmd = new OleDbCommand())
            {
                cmd.Connection = _dbConn;
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = "select value, quality from ihrawdata where samplingmode = CURRENTVALUE and tagname = ?";
                cmd.Parameters.AddWithValue("@tagName", key);

                using (OleDbDataAdapter adapter = new OleDbDataAdapter(cmd))
                {
                    adapter.Fill(dt);
                }
            }

            // Only the first returned row is used.
            if (dt.Rows.Count > 0)
            {
                DataRow dr = dt.Rows[0];

                //for some reason the quality value for this view returns null from the GE
                //Proficy server which will result in a quick OleDB licensing error message
                //if I try a cast or is on it.
                string quality = String.Empty;
                if (dr["quality"] != DBNull.Value && dr["quality"] != null)
                    quality = dr["quality"].ToString();

                //the quality field for this view will be GOOD normally or
                //BAD if the publishing process cannot see the tag trying to pass.
                if (quality.ToLower().Contains("bad"))
                    return null;

                // A value is returned only when quality is present and does not contain "bad" in
                // any case. A DBNull value comes back as an empty string.
                if (dr["quality"] == DBNull.Value || dr["quality"] == null)
                    return null;
                return dr["value"].ToString();
            }

            return null;
        }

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
