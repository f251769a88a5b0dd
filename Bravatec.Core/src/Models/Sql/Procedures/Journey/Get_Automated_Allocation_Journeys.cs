/*
 * Carries one pairing of a journey with a user group, plus a type, read from and written to JSON
 * through Newtonsoft.Json keys. Each setter passes its own property name to OnPropertyChanged.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Procedures.Journey
{
	public class Get_Automated_Allocation_Journeys : NotifyChangedProperty
	{
		#region Properties

		private long _journey_id;

		[JsonProperty(PropertyName = "journey_id")]
		public long Journey_Id
		{
			get { return _journey_id; }
			set { _journey_id = value;  OnPropertyChanged("Journey_Id"); }
		}

		private long _user_group_id;

		[JsonProperty(PropertyName = "user_group_id")]
		public long User_Group_Id
		{
			get { return _user_group_id; }
			set { _user_group_id = value;  OnPropertyChanged("User_Group_Id"); }
		}

		/// <summary>
		/// Type_Id is an int here, so a "type_id" value larger than int.MaxValue cannot be read
		/// into it.
		/// </summary>
		private int _type_id;

		[JsonProperty(PropertyName = "type_id")]
		public int Type_Id
		{
			get { return _type_id; }
			set { _type_id = value;  OnPropertyChanged("Type_Id"); }
		}		

		#endregion
	}
}
