/*
 * Holds a training record outcome as a long Id, a long MultiId, description text and an Active
 * bool, each under a PascalCase JSON key, with each setter calling OnPropertyChanged after the
 * write.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Admin
{
    public class TrainingRecordOutcome : NotifyChangedProperty
    {
		long _id;
		[JsonProperty("Id")]
		public long Id
		{
			get { return _id; }
			set
			{
				_id = value;
				OnPropertyChanged("Id");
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
		/// <summary>
		/// A JSON object without Active leaves it false, the same as an explicit false.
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
