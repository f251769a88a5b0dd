/*
 * Describes a document linked to an assignment and is mapped to JSON by Newtonsoft. Each setter
 * stores the value and then raises OnPropertyChanged with nameof the property, so renaming a
 * property keeps the notification name in step. The assignment id is a long, while the document
 * and creator ids are ints.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Procedures.Authorisations
{
    public class Get_Authorisation_Assign_Documents : NotifyChangedProperty
	{
		private long _authorisationassignid;

        [JsonProperty("authorisationassignid")]
        public long AuthorisationAssignId
		{
			get => _authorisationassignid;
			set
			{
				_authorisationassignid = value;
				OnPropertyChanged(nameof(AuthorisationAssignId));
			}
		}

		private int _documentid;

        [JsonProperty("documentid")]
        public int DocumentId
		{
			get => _documentid;
			set
			{
				_documentid = value;
				OnPropertyChanged(nameof(DocumentId));
			}
		}

		private int _createid;

        [JsonProperty("createid")]
        public int CreateId
		{
			get => _createid;
			set
			{
				_createid = value;
				OnPropertyChanged(nameof(CreateId));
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

		private string _documenttype;

        [JsonProperty("documenttype")]
        public string DocumentType
		{
			get => _documenttype;
			set
			{
				_documenttype = value;
				OnPropertyChanged(nameof(DocumentType));
			}
		}

		/// <summary>
		/// Active is an int, not a bool like the active flag in Get_Authorisations. It holds
		/// whatever number the JSON carries and reads 0 when unset.
		/// </summary>
		private int _active;

        [JsonProperty("active")]
        public int Active
		{
			get => _active;
			set
			{
				_active = value;
				OnPropertyChanged(nameof(Active));
			}
		}
	}
}
