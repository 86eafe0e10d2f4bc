/*
 * Describes one field of a workflow form: its title and type, validation limits given as strings,
 * default values, and a visibility condition. For list fields it also holds the list items it
 * offers, each of which may point to a parent list item.
 */
using System.Collections.Generic;

namespace WelraLix.MachineConnect
{
	public class WorkflowField
	{
		private List<WorkflowFieldListItem> _ListItems;

		/// <summary>
		/// Starts ListItems empty, though the setter still accepts null.
		/// </summary>
		public WorkflowField()
		{
			ListItems = new List<WorkflowFieldListItem>();
		}

		public int ID { get; set; }

		public int? OrderIndex { get; set; }

		public string DefaultValues { get; set; }

		public bool IsRequired { get; set; }

		public string FieldDescription { get; set; }

		public string FieldTitle { get; set; }

		/// <summary>
		/// Nullable, like the order index and the list ids, so a field may come without a type.
		/// </summary>
		public int? FieldType { get; set; }

		public string RegEx { get; set; }

		public string MinVal { get; set; }

		public string MaxVal { get; set; }

		public string MinMaxStep { get; set; }

		public int? ListId { get; set; }

		public int? ParentListId { get; set; }

		public string DefaultListItemValue { get; set; }

		public List<WorkflowFieldListItem> ListItems
		{
			get { return _ListItems; }
			set { _ListItems = value; }
		}

		public bool IsVisibilityConditional { get; set; }

		public string VisibilityCriteria { get; set; }

		public string Key { get; set; }

        public bool CompareWithPrevious { get; set; }

        public bool LastValueOntoNext { get; set; }
    }

	public class WorkflowFieldListItem
	{
		public int ListItemId { get; set; }

		public int ListId { get; set; }

		public string Value { get; set; }

		public string ListItemKey { get; set; }

		/// <summary>
		/// Both parent links are nullable, so an item may have no parent.
		/// </summary>
		public int? ParentListItemId { get; set; }

		public int? ParentListId { get; set; }
	}
}
