/*
 * Describes one group's link to a pathway group as a JSON-mapped record. It holds an id, the
 * group's id and name, the pathway group id and an active flag. Setters report each assignment to
 * OnPropertyChanged.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Procedures.Pathway
{
	public class Migrate_Pathway_Group : NotifyChangedProperty
	{
		#region Properties

		private int _id;

		[JsonProperty(PropertyName = "id")]
		public int Id
		{
			get { return _id; }
			set { _id = value;  OnPropertyChanged("Id"); }
		}

		private int _group_id;

		[JsonProperty(PropertyName = "group_id")]
		public int Group_Id
		{
			get { return _group_id; }
			set { _group_id = value;  OnPropertyChanged("Group_Id"); }
		}

		private string _group_name;

		[JsonProperty(PropertyName = "group_name")]
		public string Group_Name
		{
			get { return _group_name; }
			set { _group_name = value;  OnPropertyChanged("Group_Name"); }
		}

		/// <summary>
		/// Group_Id and Pathway_Group_Id are separate fields under "group_id" and "pathwaygroupid".
		/// Setting one never changes the other.
		/// </summary>
		private int _pathwaygroupid;

		[JsonProperty(PropertyName = "pathwaygroupid")]
		public int Pathway_Group_Id
		{
			get { return _pathwaygroupid; }
			set { _pathwaygroupid = value;  OnPropertyChanged("Pathway_Group_Id"); }
		}

		private bool _active;

		[JsonProperty(PropertyName = "active")]
		public bool Active
		{
			get { return _active; }
			set { _active = value;  OnPropertyChanged("Active"); }
		}

		#endregion
	}
}
