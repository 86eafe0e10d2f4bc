/*
 * Small transfer types: a Kinesis record payload with a partition key, a Kinesis put response's
 * sequence number and shard id, and a report service result.
 */
using System;

namespace WelraLix.MachineConnect
{
	public class KinesisObject
	{
        public string Data { get; set; }

        public string PartitionKey { get; set; } = "data";
    }

	public class KinesisResponse
	{
		[Newtonsoft.Json.JsonProperty("SequenceNumber")]
		public string SequenceNumber { get; set; }

		[Newtonsoft.Json.JsonProperty("ShardId")]
		public string ShardId { get; set; }
	}

	public class WorkflowReportServiceResponse
    {
		/// <summary>
		/// Starts at -1 until a caller sets it.
		/// </summary>
		public int WorkflowReportId { get; set; } = -1;

		public Boolean Success { get; set; }

		public string ErrorMessage { get; set; }
	}
}
