/*
 * A comment record mapped to JSON by Newtonsoft. It ties a comment to an assignment id and carries
 * a creator id, a first and last name, the text, a creation time and an archived flag. Every
 * setter writes its backing field first and only then calls OnPropertyChanged, so anything that
 * call triggers can already read the new value.
 */
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Sql.Procedures.Authorisations
{
    public class Get_Authorisation_Assign_Comment : NotifyChangedProperty
	{
		private long _id;

		[JsonProperty("id")]
		public long Id
		{
			get => _id;
			set
			{
				_id = value;
				OnPropertyChanged(nameof(Id));
			}
		}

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

		private int _create_id;

        [JsonProperty("create_id")]
		public int Create_Id
		{
			get => _create_id;
			set
			{
				_create_id = value;
				OnPropertyChanged(nameof(Create_Id));
			}
		}

		private string _firstname;

        [JsonProperty("firstname")]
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

        [JsonProperty("surname")]
        public string Surname
		{
			get => _surname;
			set
			{
				_surname = value;
				OnPropertyChanged(nameof(Surname));
			}
		}

		private string _comment;

        [JsonProperty("comment")]
        public string Comment
		{
			get => _comment;
			set
			{
				_comment = value;
				OnPropertyChanged(nameof(Comment));
			}
		}

		/// <summary>
		/// Create_Date is a non-nullable DateTime, so an instance whose date was never set reports
		/// DateTime.MinValue rather than null.
		/// </summary>
		private DateTime _create_date;

        [JsonProperty("create_date")]
        public DateTime Create_Date
		{
			get => _create_date;
			set
			{
				_create_date = value;
				OnPropertyChanged(nameof(Create_Date));
			}
		}

		/// <summary>
		/// Archived defaults to false until a value is assigned.
		/// </summary>
		private bool _archived;

        [JsonProperty("archived")]
        public bool Archived
		{
			get => _archived;
			set
			{
				_archived = value;
				OnPropertyChanged(nameof(Archived));
			}
		}
	}
}
