/*
 * Describes one workflow bound to one asset: the asset's id and class, an interface type with its
 * string parameters, the workflow's fields, and its schedule as a frequency, a calendar unit and a
 * UTC due date.
 */
using System;
using System.Collections.Generic;

namespace WelraLix.MachineConnect
{
	public class MachineConnectedWorkflow
	{
		/// <summary>
		/// Creates both collections empty so callers can add to them without null checks.
		/// </summary>
		public MachineConnectedWorkflow()
		{
			InterfaceParameters = new Dictionary<string, string>();
			WorkflowFields = new List<WorkflowField>();
		}

        public string InterfaceType { get; set; } = string.Empty;
        public long AssetId { get; set; }
		public int AssetClassId { get; set; }
        public string AssetClassName { get; set; }
		public Dictionary<string, string> InterfaceParameters { get; set; }
		public int WorkflowId { get; set; }
        public string WorkflowTitle { get; set; }
        public List<WorkflowField> WorkflowFields { get; set; }
        public double ScheduledFrequency { get; set; }
        public string ScheduledCalendarUnit { get; set; }
        public DateTime ScheduledDueDateUTC { get; set; }
		public Int32 ScheduledDueDateUTCMilliseconds { get; set; }
	}
}
