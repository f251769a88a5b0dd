/*
 * Holds one row of a journey assignment result as a JSON-mapped object. Each JsonProperty names
 * the key that Newtonsoft.Json reads into and writes from. Each setter passes its own property
 * name to OnPropertyChanged from NotifyChangedProperty on every assignment, even when the value is
 * unchanged.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Procedures.Journey
{
	public class Get_Assigns : NotifyChangedProperty
	{
		#region Properties

		private long _user_id;

		[JsonProperty(PropertyName = "user_id")]
		public long User_Id
		{
			get { return _user_id; }
			set { _user_id = value; OnPropertyChanged("User_Id"); }
		}

		private int _user_type_id;

		[JsonProperty(PropertyName = "user_type_id")]
		public int User_Type_Id
		{
			get { return _user_type_id; }
			set { _user_type_id = value; OnPropertyChanged("User_Type_Id"); }
		}

		private string _fullname;

		[JsonProperty(PropertyName = "fullname")]
		public string FullName
		{
			get { return _fullname; }
			set { _fullname = value; OnPropertyChanged("FullName"); }
		}

		/// <summary>
		/// SiteId and PositionId are int?, so a JSON null for "siteId" or "positionId" deserializes
		/// to null. A JSON null for any of the long or int keys above makes Newtonsoft.Json throw
		/// instead.
		/// </summary>
		private int? _siteId;

		[JsonProperty(PropertyName = "siteId")]
		public int? SiteId
		{
			get { return _siteId; }
			set { _siteId = value; OnPropertyChanged("SiteId"); }
		}

		private int? _positionId;

		[JsonProperty(PropertyName = "positionId")]
		public int? PositionId
		{
			get { return _positionId; }
			set { _positionId = value; OnPropertyChanged("PositionId"); }
		}

		private string _position;

		[JsonProperty(PropertyName = "position")]
		public string Position
		{
			get { return _position; }
			set { _position = value; OnPropertyChanged("Position"); }
		}

		private string _site;

		[JsonProperty(PropertyName = "site")]
		public string Site
		{
			get { return _site; }
			set { _site = value; OnPropertyChanged("Site"); }
		}

		#endregion
	}
}
