/*
 * Holds a training record renewal setting with the same camelCase keys as CourseRenewalConfig for
 * the id, multi id, division, position and site. In place of a product id and description it has a
 * free-text trainingDesc. RenewalMonths and MessageWeeks are plain ints, and each setter stores
 * its field and then calls OnPropertyChanged with the property name.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Admin
{
    public class TrainingRecordRenewalConfig : NotifyChangedProperty
    {
        /// <summary>
        /// Ids are int here, unlike the long ids in the training record models, so a value above
        /// 2,147,483,647 cannot be read into them.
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
		/// TrainingDesc has no matching numeric id, unlike the division, position and site pairs,
		/// so this model identifies the training only by text.
		/// </summary>
		string _trainingDesc;
		[JsonProperty("trainingDesc")]
		public string TrainingDesc
		{
			get { return _trainingDesc; }
			set
			{
				_trainingDesc = value;
				OnPropertyChanged("TrainingDesc");
			}
		}
		/// <summary>
		/// Both counts are stored as given, and the model neither converts nor compares them, so
		/// for example RenewalMonths 12 and MessageWeeks 60 are accepted together.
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
