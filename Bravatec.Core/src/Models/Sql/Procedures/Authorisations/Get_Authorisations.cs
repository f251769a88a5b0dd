/*
 * Describes one authorisation and its settings for JSON exchange through Newtonsoft. Its setters
 * assign the field and then call OnPropertyChanged by nameof. Most options are nullable ints
 * rather than bools, so an absent setting stays null and can be told apart from 0. Only Active is
 * a bool.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Procedures.Authorisations
{
    public class Get_Authorisations : NotifyChangedProperty
	{
		private long _authorisationid;

        [JsonProperty("authorisationid")]
		public long AuthorisationId
		{
			get => _authorisationid;
			set
			{
				_authorisationid = value;
				OnPropertyChanged(nameof(AuthorisationId));
			}
		}

		/// <summary>
		/// AuthorisationGroupId is nullable, so an authorisation with no group reads null instead
		/// of 0.
		/// </summary>
		private long? _authorisationgroupid;

        [JsonProperty("authorisationgroupid")]
        public long? AuthorisationGroupId
		{
			get => _authorisationgroupid;
			set
			{
				_authorisationgroupid = value;
				OnPropertyChanged(nameof(AuthorisationGroupId));
			}
		}

		private string _description;

        [JsonProperty("description")]
        public string Description
		{
			get => _description;
			set
			{
				_description = value;
				OnPropertyChanged(nameof(Description));
			}
		}

		private bool _active;

        [JsonProperty("active")]
        public bool Active
		{
			get => _active;
			set
			{
				_active = value;
				OnPropertyChanged(nameof(Active));
			}
		}

		/// <summary>
		/// DefaultValueHandling.Ignore drops the key on output when the count equals 0. With
		/// NumberOfAllocations = 0 no numberofallocations key is written; with 3 it is written as
		/// 3.
		/// </summary>
		private int _numberOfAllocations;

        [JsonProperty("numberofallocations", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int NumberOfAllocations
		{
			get => _numberOfAllocations;
			set
			{
				_numberOfAllocations = value;
				OnPropertyChanged(nameof(NumberOfAllocations));
			}
		}

		private int? _allowComments;

        [JsonProperty("allowcomments")]
        public int? AllowComments
		{
			get => _allowComments;
			set
			{
				_allowComments = value;
				OnPropertyChanged(nameof(AllowComments));
			}
		}

		private int? _showNAOption;

        [JsonProperty("shownaoption")]
        public int? ShowNAOption
		{
			get => _showNAOption;
			set
			{
				_showNAOption = value;
				OnPropertyChanged(nameof(ShowNAOption));
			}
		}

		private int? _managerSignOff;

        [JsonProperty("managersignoff")]
        public int? ManagerSignOff
		{
			get => _managerSignOff;
			set
			{
				_managerSignOff = value;
				OnPropertyChanged(nameof(ManagerSignOff));
			}
		}

		/// <summary>
		/// From here on the JSON keys are camelCase (evidenceRequired, renewalFrequencyDays,
		/// displayOrder), unlike the lowercase keys above. These properties are serialized with
		/// exactly these spellings.
		/// </summary>
		private int? _evidenceRequired;

        [JsonProperty("evidenceRequired")]
        public int? EvidenceRequired
		{
			get => _evidenceRequired;
			set
			{
				_evidenceRequired = value;
				OnPropertyChanged(nameof(EvidenceRequired));
			}
		}

		/// <summary>
		/// RenewalFrequencyDays counts days as an int?, and it is null when the JSON gave no value
		/// for it.
		/// </summary>
		private int? _renewalFrequencyDays;

        [JsonProperty("renewalFrequencyDays")]
        public int? RenewalFrequencyDays
		{
			get => _renewalFrequencyDays;
			set
			{
				_renewalFrequencyDays = value;
				OnPropertyChanged(nameof(RenewalFrequencyDays));
			}
		}

		private int? _displayOrder;

        [JsonProperty("displayOrder")]
        public int? DisplayOrder
		{
			get => _displayOrder;
			set
			{
				_displayOrder = value;
				OnPropertyChanged(nameof(DisplayOrder));
			}
		}
	}
}
