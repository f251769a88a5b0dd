/*
 * Models one summary row of counts per person and site. Every property carries
 * NullValueHandling.Ignore, so nulls are skipped when the object is serialized and ignored when
 * JSON is read in. Setters store the value first and then notify through OnPropertyChanged.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Procedures.Authorisations
{
    public class Get_Authorisation_Assigns_Overview : NotifyChangedProperty
	{
		/// <summary>
		/// For a long, ignoring nulls on input means a JSON null for multiuserid is skipped,
		/// leaving 0 instead of failing to convert.
		/// </summary>
		private long _multiuserid;

        [JsonProperty("multiuserid", NullValueHandling = NullValueHandling.Ignore)]
		public long MultiUserId
		{
			get => _multiuserid;
			set
			{
				_multiuserid = value;
				OnPropertyChanged(nameof(MultiUserId));
			}
		}

		private string _firstname;

		[JsonProperty("firstname", NullValueHandling = NullValueHandling.Ignore)]
		public string Firstname
		{
			get => _firstname;
			set
			{
				_firstname = value;
				OnPropertyChanged(nameof(Firstname));
			}
		}

		private string _surname;

		[JsonProperty("surname", NullValueHandling = NullValueHandling.Ignore)]
		public string Surname
		{
			get => _surname;
			set
			{
				_surname = value;
				OnPropertyChanged(nameof(Surname));
			}
		}

		/// <summary>
		/// SiteId is nullable, so a row with no site keeps null, and on serialization the siteid
		/// key is left out entirely.
		/// </summary>
		private int? _siteid;

		[JsonProperty("siteid", NullValueHandling = NullValueHandling.Ignore)]
		public int? SiteId
		{
			get => _siteid;
			set
			{
				_siteid = value;
				OnPropertyChanged(nameof(SiteId));
			}
		}

		private string _sitename;

		[JsonProperty("sitename", NullValueHandling = NullValueHandling.Ignore)]
		public string SiteName
		{
			get => _sitename;
			set
			{
				_sitename = value;
				OnPropertyChanged(nameof(SiteName));
			}
		}

		/// <summary>
		/// Total_Count and Employee_Count are plain ints. A null count arriving in JSON is skipped,
		/// so both read 0.
		/// </summary>
		private int _total_count;

		[JsonProperty("total_count", NullValueHandling = NullValueHandling.Ignore)]
		public int Total_Count
		{
			get => _total_count;
			set
			{
				_total_count = value;
				OnPropertyChanged(nameof(Total_Count));
			}
		}

		private int _employee_count;

		[JsonProperty("employee_count", NullValueHandling = NullValueHandling.Ignore)]
		public int Employee_Count
		{
			get => _employee_count;
			set
			{
				_employee_count = value;
				OnPropertyChanged(nameof(Employee_Count));
			}
		}
	}
}
