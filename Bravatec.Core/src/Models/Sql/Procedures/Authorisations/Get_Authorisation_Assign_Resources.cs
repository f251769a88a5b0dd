/*
 * Holds one resource attached to an authorisation. Newtonsoft maps each property to a lowercase
 * JSON key, and each setter calls OnPropertyChanged after storing the new value. It is keyed by an
 * authorisation id, unlike the document model beside it, which is keyed by an assignment id.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Procedures.Authorisations
{
    public class Get_Authorisation_Assign_Resources : NotifyChangedProperty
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

		private int _resourceid;

        [JsonProperty("resourceid")]
        public int ResourceId
		{
			get => _resourceid;
			set
			{
				_resourceid = value;
				OnPropertyChanged(nameof(ResourceId));
			}
		}

		private string _filename;

        [JsonProperty("filename")]
        public string FileName
		{
			get => _filename;
			set
			{
				_filename = value;
				OnPropertyChanged(nameof(FileName));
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

		private string _resourcetype;

        [JsonProperty("resourcetype")]
        public string ResourceType
		{
			get => _resourcetype;
			set
			{
				_resourcetype = value;
				OnPropertyChanged(nameof(ResourceType));
			}
		}

		/// <summary>
		/// Viewed is an int, so it can carry any number the JSON sends; it reads 0 until set.
		/// </summary>
		private int _viewed;

        [JsonProperty("viewed")]
        public int Viewed
		{
			get => _viewed;
			set
			{
				_viewed = value;
				OnPropertyChanged(nameof(Viewed));
			}
		}
	}
}
