/*
 * Holds one pathway item as a JSON-mapped record: its own id, the pathway group and parent it sits
 * under, an action string with its data, and the group and folder descriptions. Each setter
 * reports its property name to OnPropertyChanged.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Procedures.Pathway
{
	public class Get_Pathway_Item : NotifyChangedProperty
	{
		#region Properties

		private int _id;

		[JsonProperty(PropertyName = "id")]
		public int Id
		{
			get { return _id; }
			set { _id = value;  OnPropertyChanged("Id"); }
		}

		/// <summary>
		/// Keys here drop the underscores in the property names, so Pathway_Group_Id is read from
		/// "pathwaygroupid" and Pathway_Group_Description from "pathwaygroupdescription".
		/// Snake_case keys such as "pathway_group_id" would not fill them.
		/// </summary>
		private int _pathway_Group_id;

		[JsonProperty(PropertyName = "pathwaygroupid")]
		public int Pathway_Group_Id
		{
			get { return _pathway_Group_id; }
			set { _pathway_Group_id = value;  OnPropertyChanged("Pathway_Group_Id"); }
		}

		/// <summary>
		/// Parent_Id is a non-nullable int, so a missing "parentid" key leaves it 0 and a JSON null
		/// makes deserialization throw.
		/// </summary>
		private int _parent_id;

		[JsonProperty(PropertyName = "parentid")]
		public int Parent_Id
		{
			get { return _parent_id; }
			set { _parent_id = value;  OnPropertyChanged("Parent_Id"); }
		}

		private string _action;

		[JsonProperty(PropertyName = "action")]
		public string Action
		{
			get { return _action; }
			set { _action = value;  OnPropertyChanged("Action"); }
		}

		private string _action_Data;

		[JsonProperty(PropertyName = "actiondata")]
		public string Action_Data
		{
			get { return _action_Data; }
			set { _action_Data = value;  OnPropertyChanged("Action_Data"); }
		}

		private string _pathway_Group_Description;

		[JsonProperty(PropertyName = "pathwaygroupdescription")]
		public string Pathway_Group_Description
		{
			get { return _pathway_Group_Description; }
			set { _pathway_Group_Description = value;  OnPropertyChanged("Pathway_Group_Description"); }
		}

		private string _pathway_Folder_Description;

		[JsonProperty(PropertyName = "pathwayfolderdescription")]
		public string Pathway_Folder_Description
		{
			get { return _pathway_Folder_Description; }
			set { _pathway_Folder_Description = value;  OnPropertyChanged("Pathway_Folder_Description"); }
		}

		#endregion
	}
}
