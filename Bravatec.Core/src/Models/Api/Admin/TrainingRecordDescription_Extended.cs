/*
 * Represents one training record description: long ids for the description, the multi id, the site
 * and the position, the description text, the site and position names, and an Active flag. The
 * keys are PascalCase and identical to the property names, and each setter stores its field and
 * then calls OnPropertyChanged.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Admin
{
    public class TrainingRecordDescription_Extended : NotifyChangedProperty
    {
		/// <summary>
		/// The ids here are long, while the renewal config models use int, so a value above
		/// int.MaxValue (2,147,483,647) fits this model but would not fit those.
		/// </summary>
		long _trainingRecordDescriptionId;
		[JsonProperty("TrainingRecordDescriptionId")]
		public long TrainingRecordDescriptionId
		{
			get { return _trainingRecordDescriptionId; }
			set
			{
				_trainingRecordDescriptionId = value;
				OnPropertyChanged("TrainingRecordDescriptionId");
			}
		}
		long _multiId;
		[JsonProperty("MultiId")]
		public long MultiId
		{
			get { return _multiId; }
			set
			{
				_multiId = value;
				OnPropertyChanged("MultiId");
			}
		}
		string _description;
		[JsonProperty("Description")]
		public string Description
		{
			get { return _description; }
			set
			{
				_description = value;
				OnPropertyChanged("Description");
			}
		}
		long _siteId;
		[JsonProperty("SiteId")]
		public long SiteId
		{
			get { return _siteId; }
			set
			{
				_siteId = value;
				OnPropertyChanged("SiteId");
			}
		}
		/// <summary>
		/// PositionId and SiteId are stored beside the Position and Site text, and the setters
		/// never check that the id and the text agree.
		/// </summary>
		long _positionId;
		[JsonProperty("PositionId")]
		public long PositionId
		{
			get { return _positionId; }
			set
			{
				_positionId = value;
				OnPropertyChanged("PositionId");
			}
		}
		string _site;
		[JsonProperty("Site")]
		public string Site
		{
			get { return _site; }
			set
			{
				_site = value;
				OnPropertyChanged("Site");
			}
		}
		string _position;
		[JsonProperty("Position")]
		public string Position
		{
			get { return _position; }
			set
			{
				_position = value;
				OnPropertyChanged("Position");
			}
		}
		/// <summary>
		/// Active is a bool here, unlike EmployeeSummary's int?, so a missing Active key reads as
		/// false.
		/// </summary>
		bool _active;
		[JsonProperty("Active")]
		public bool Active
		{
			get { return _active; }
			set
			{
				_active = value;
				OnPropertyChanged("Active");
			}
		}
	}
}
