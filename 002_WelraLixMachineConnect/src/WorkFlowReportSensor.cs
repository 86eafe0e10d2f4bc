/*
 * Models a sensor workflow report for Newtonsoft.Json: a report id; collection, receive, store and
 * process times; user, asset and workflow ids; a list of field values and a KPI result map; and an
 * optional batch id with a last-in-batch flag.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace WelraLix.MachineConnect
{
    public class WorkFlowReportSensor
    {
        /// <summary>
        /// Starts with an empty data list and an empty KpIs, so both serialize as values rather
        /// than null.
        /// </summary>
        public WorkFlowReportSensor()
        {
            ReportData = new List<ReportDatum>();
            KpIs = new KpIs();
        }

        [JsonProperty("ReportId")]
        public Guid ReportId { get; set; }

        [JsonProperty("CollectionDate")]
        public string CollectionDate { get; set; }

        /// <summary>
        /// These collection parts carry no JsonProperty, but Json.NET still serializes them under
        /// their property names; nothing here keeps them in step with CollectionDate.
        /// </summary>
        public DateTime CollectionDateTime { get; set; }
        public int CollectionDay { get; set; }
        public int CollectionMonth { get; set; }
        public int CollectionYear { get; set; }
        public int CollectionHour { get; set; }
        public int CollectionMinute { get; set; }

        public string CollectionTime { get; set; }

        [JsonProperty("ReceivedDate")]
        public DateTime ReceivedDate { get; set; }

        [JsonProperty("StoreDate")]
        public DateTime StoreDate { get; set; }

        [JsonProperty("ProcessedDate")]
        public DateTime ProcessedDate { get; set; }

        [JsonProperty("UserId")]
        public Guid UserId { get; set; }

        [JsonProperty("AssetId")]
        public long AssetId { get; set; }

        [JsonProperty("WorkflowId")]
        public long WorkflowId { get; set; }

        [JsonProperty("ReportData")]
        public List<ReportDatum> ReportData { get; set; }

        /// <summary>
        /// Serialized under "KPIs", not under the property name.
        /// </summary>
        [JsonProperty("KPIs")]
        public KpIs KpIs { get; set; }

        public Guid? BatchId { get; set; }

        public Boolean BatchLastEntry { get; set; }
    }

    public class KpIs
    {
        public KpIs()
        {
            Results = new Dictionary<string, string>();
        }
        [JsonProperty("Results")]
        public Dictionary<string, string> Results { get; set; }

        [JsonProperty("Current")]
        public Boolean Current { get; set; }
    }

    public class ReportDatum
    {
        [JsonProperty("WorkflowFieldId")]
        public long WorkflowFieldId { get; set; }

        /// <summary>
        /// Declared as object, so on deserialization Json.NET yields primitives such as long,
        /// double or string, and JToken types for nested objects or arrays.
        /// </summary>
        [JsonProperty("Value")]
        public object Value { get; set; }
    }

}
