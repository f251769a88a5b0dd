/*
 * Holds one group row set against a pathway group as a JSON-mapped record, read and written
 * through Newtonsoft.Json keys. Every setter passes its property name to OnPropertyChanged.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Procedures.Pathway
{
	public class Pathway_Group : NotifyChangedProperty
	{
		#region Properties

		private int _group_id;

		[JsonProperty(PropertyName = "group_id")]
		public int Group_Id
		{
			get { return _group_id; }
			set { _group_id = value;  OnPropertyChanged("Group_Id"); }
		}

		/// <summary>
		/// MultiId is a plain int stored under "multiid"; nothing in this class derives or checks
		/// it.
		/// </summary>
		private int _multiid;

		[JsonProperty(PropertyName = "multiid")]
		public int MultiId
		{
			get { return _multiid; }
			set { _multiid = value;  OnPropertyChanged("MultiId"); }
		}

		private string _description;

		[JsonProperty(PropertyName = "description")]
		public string Description
		{
			get { return _description; }
			set { _description = value;  OnPropertyChanged("Description"); }
		}

		private int _pathwaygroupid;

		[JsonProperty(PropertyName = "pathwaygroupid")]
		public int Pathway_Group_Id
		{
			get { return _pathwaygroupid; }
			set { _pathwaygroupid = value;  OnPropertyChanged("Pathway_Group_Id"); }
		}

		/// <summary>
		/// Is_Member is a non-nullable bool, so a row without "is_member" leaves it false.
		/// </summary>
		private bool _is_member;

		[JsonProperty(PropertyName = "is_member")]
		public bool Is_Member
		{
			get { return _is_member; }
			set { _is_member = value;  OnPropertyChanged("Is_Member"); }
		}		

		#endregion
	}
}
