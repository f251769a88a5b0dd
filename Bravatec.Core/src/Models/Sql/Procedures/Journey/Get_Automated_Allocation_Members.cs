/*
 * Holds one user's membership in a user group as a JSON-mapped record. Its three keys fill long
 * and int fields, and every setter reports its property name to OnPropertyChanged, even when the
 * value is unchanged.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Procedures.Journey
{
	public class Get_Automated_Allocation_Members : NotifyChangedProperty
	{
		#region Properties

		private long _user_id;

		[JsonProperty(PropertyName = "user_id")]
		public long User_Id
		{
			get { return _user_id; }
			set { _user_id = value;  OnPropertyChanged("User_Id"); }
		}

		private int _user_type_id;

		[JsonProperty(PropertyName = "user_type_id")]
		public int User_Type_Id
		{
			get { return _user_type_id; }
			set { _user_type_id = value;  OnPropertyChanged("User_Type_Id"); }
		}

		/// <summary>
		/// User_Group_Id uses the same "user_group_id" key and long type as
		/// Get_Automated_Allocation_Journeys, so a value read into one fits the other.
		/// </summary>
		private long _user_group_id;

		[JsonProperty(PropertyName = "user_group_id")]
		public long User_Group_Id
		{
			get { return _user_group_id; }
			set { _user_group_id = value;  OnPropertyChanged("User_Group_Id"); }
		}		

		#endregion
	}
}
