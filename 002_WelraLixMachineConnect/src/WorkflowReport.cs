/*
 * Holds one workflow report: its author and date, its asset and workflow, an optional parent
 * report and work order, and data items that each carry a field id, a value, a key and an optional
 * list item id.
 */
using System;
using System.Collections.Generic;

namespace WelraLix.MachineConnect
{
	public class WorkflowReport
	{
		private List<WorkflowReportDataItem> _ReportData;

		/// <summary>
		/// ReportData starts empty, so items can be added at once.
		/// </summary>
		public WorkflowReport()
		{
			ReportData = new List<WorkflowReportDataItem>();
		}

		public int ReportId { get; set; }

		public DateTime ReportDate { get; set; }

		public Guid ReportAuthorId { get; set; }

		public string ReportAuthorUsername { get; set; }

		public string ReportSignature { get; set; }

		public int? ReportParentId { get; set; }

		public long AssetId { get; set; }

		public int WorkflowId { get; set; }

		public int? WorkOrderId { get; set; }

		public List<WorkflowReportDataItem> ReportData
		{
			get { return _ReportData; }
			set { _ReportData = value; }
		}
	}

	public class WorkflowReportDataItem
	{
		public int WorkflowDataId { get; set; }

		public int WorkflowReportId { get; set; }

		public int WorkflowFieldId { get; set; }

		public string Value { get; set; }

		public string Key { get; set; }

		public int? ListItemId { get; set; }

	}
}
