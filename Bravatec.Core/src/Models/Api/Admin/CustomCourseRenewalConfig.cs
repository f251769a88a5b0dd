/*
 * Holds one custom course renewal setting as JSON. It uses the same keys as CourseRenewalConfig,
 * except that customCourseId and customCourseDesc take the place of productId and productDesc.
 * Division, position and site each come as an int id plus a text description, followed by
 * RenewalMonths and MessageWeeks counts, and each setter stores its field and then calls
 * OnPropertyChanged with the property name.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Admin
{
    public class CustomCourseRenewalConfig : NotifyChangedProperty
    {
        /// <summary>
        /// On reading, Newtonsoft matches keys without regard to case, but on writing it always
        /// uses the exact JsonProperty name, here lowercase id.
        /// </summary>
        int _id;
        [JsonProperty("id")]
        public int Id
        {
			get { return _id; }
			set
			{
				_id = value;
				OnPropertyChanged("Id");
			}
		}
		int _multiid;
		[JsonProperty("multiId")]
		public int MultiId
		{
			get { return _multiid; }
			set
			{
				_multiid = value;
				OnPropertyChanged("MultiId");
			}
		}
		int _divisionId;
		[JsonProperty("divisionId")]
		public int DivisionId
		{
			get { return _divisionId; }
			set
			{
				_divisionId = value;
				OnPropertyChanged("DivisionId");
			}
		}
		string _divisionDesc;
		[JsonProperty("divisionDesc")]
		public string DivisionDesc
		{
			get { return _divisionDesc; }
			set
			{
				_divisionDesc = value;
				OnPropertyChanged("DivisionDesc");
			}
		}
		int _positionId;
		[JsonProperty("positionId")]
		public int PositionId
		{
			get { return _positionId; }
			set
			{
				_positionId = value;
				OnPropertyChanged("PositionId");
			}
		}
		string _positionDesc;
		[JsonProperty("positionDesc")]
		public string PositionDesc
		{
			get { return _positionDesc; }
			set
			{
				_positionDesc = value;
				OnPropertyChanged("PositionDesc");
			}
		}
		int _siteId;
		[JsonProperty("siteId")]
		public int SiteId
		{
			get { return _siteId; }
			set
			{
				_siteId = value;
				OnPropertyChanged("SiteId");
			}
		}
		string _siteDesc;
		[JsonProperty("siteDesc")]
		public string SiteDesc
		{
			get { return _siteDesc; }
			set
			{
				_siteDesc = value;
				OnPropertyChanged("SiteDesc");
			}
		}
		/// <summary>
		/// Only the JsonProperty key customCourseId matters on the wire; the field's lowercase
		/// spelling _customcourseId has no effect on serialization.
		/// </summary>
		int _customcourseId;
		[JsonProperty("customCourseId")]
		public int CustomCourseId
		{
			get { return _customcourseId; }
			set
			{
				_customcourseId = value;
				OnPropertyChanged("CustomCourseId");
			}
		}
		string _customcourseDesc;
		[JsonProperty("customCourseDesc")]
		public string CustomCourseDesc
		{
			get { return _customcourseDesc; }
			set
			{
				_customcourseDesc = value;
				OnPropertyChanged("CustomCourseDesc");
			}
		}
		/// <summary>
		/// RenewalMonths and MessageWeeks are non-nullable ints, so a JSON null cannot be converted
		/// into them, while a missing key leaves 0.
		/// </summary>
		int _renewalMonths;
		[JsonProperty("renewalMonths")]
		public int RenewalMonths
		{
			get { return _renewalMonths; }
			set
			{
				_renewalMonths = value;
				OnPropertyChanged("RenewalMonths");
			}
		}
		int _messageWeeks;
		[JsonProperty("messageWeeks")]
		public int MessageWeeks
		{
			get { return _messageWeeks; }
			set
			{
				_messageWeeks = value;
				OnPropertyChanged("MessageWeeks");
			}
		}
	}
}
