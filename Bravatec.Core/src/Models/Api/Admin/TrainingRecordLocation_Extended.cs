/*
 * Holds one training record location with the same long ids, description, site and position fields
 * as TrainingRecordDescription_Extended, but under its own TrainingRecordLocationId and with no
 * Active flag. Keys are PascalCase and match the property names, and each setter stores its field
 * and then calls OnPropertyChanged.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Admin
{
    public class TrainingRecordLocation_Extended : NotifyChangedProperty
    {
		/// <summary>
		/// Long ids keep values beyond int range; a missing key leaves 0.
		/// </summary>
		long _trainingRecordLocationId;
		[JsonProperty("TrainingRecordLocationId")]
		public long TrainingRecordLocationId
		{
			get { return _trainingRecordLocationId; }
			set
			{
				_trainingRecordLocationId = value;
				OnPropertyChanged("TrainingRecordLocationId");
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
		/// <summary>
		/// Site and Position are display text, independent of SiteId and PositionId, and no setter
		/// cross-checks them.
		/// </summary>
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
	}
}
