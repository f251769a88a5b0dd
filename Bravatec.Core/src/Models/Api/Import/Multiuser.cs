/*
 * Holds one user record for a bulk import in a JSON-mapped shape. Each property keeps a private
 * backing field and maps to a camel- or lower-case JSON key through a Json.NET attribute. Every
 * setter stores the value as given, including null, with no validation, and then passes its own
 * property name to the inherited OnPropertyChanged.
 */
using Bravatec.Core.Models.Api.User;
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Api.Import
{
	/// <summary>
	/// User Import Model
	/// </summary>
	public class Multiuser : NotifyChangedProperty, Bravatec.Core.Interfaces.Api.IItem
	{
		/// <summary>
		/// Id is nullable and its attribute sets no null handling, so a null id is read and written
		/// according to the serializer's own settings, unlike the nullable dates below.
		/// </summary>
		private long? _id;
		[JsonProperty("id")]
		public long? Id { get { return _id; } set { _id = value; OnPropertyChanged("Id"); } }

		private string _firstname;
		[JsonProperty("firstname")]
		public string Firstname { get { return _firstname; } set { _firstname = value; OnPropertyChanged("Firstname"); } }

		private string _surname;
		[JsonProperty("surname")]
		public string Surname { get { return _surname; } set { _surname = value; OnPropertyChanged("Surname"); } }

		private Position _position;
		[JsonProperty("position")]
		public Position Position { get { return _position; } set { _position = value; OnPropertyChanged("Position"); } }

		/// <summary>
		/// The User qualifier makes this bind to Company in the Bravatec.Core.Models.Api.User
		/// namespace, not to any other Company type.
		/// </summary>
		private User.Company _company;
		[JsonProperty("company")]
		public User.Company Company { get { return _company; } set { _company = value; OnPropertyChanged("Company"); } }

		private DateTime? _createDate;
		/// <summary>
		/// NullValueHandling.Ignore leaves a null CreateDate out of written JSON, and on read it
		/// skips a JSON null so the current value stays; each nullable date here uses the same
		/// setting.
		/// </summary>
		[JsonProperty("createDate", NullValueHandling = NullValueHandling.Ignore)]
		public DateTime? CreateDate { get { return _createDate; } set { _createDate = value; OnPropertyChanged("CreateDate"); } }

		private DateTime? _startDate;
		[JsonProperty("startDate", NullValueHandling = NullValueHandling.Ignore)]
		public DateTime? StartDate { get { return _startDate; } set { _startDate = value; OnPropertyChanged("StartDate"); } }

		private DateTime? _leaveDate;
		[JsonProperty("leaveDate", NullValueHandling = NullValueHandling.Ignore)]
		public DateTime? LeaveDate { get { return _leaveDate; } set { _leaveDate = value; OnPropertyChanged("LeaveDate"); } }

		private string _externalReference;
		[JsonProperty("externalReference")]
		public string ExternalReference
		{
			get { return _externalReference; }
			set
			{
				// The field is assigned before OnPropertyChanged runs, so code reacting to the
				// notification reads the new value; every setter in these models keeps that order.
				_externalReference = value; OnPropertyChanged("ExternalReference");
			}
		}

		private string _username;
		[JsonProperty("username")]
		public string Username { get { return _username; } set { _username = value; OnPropertyChanged("Username"); } }

		private DateTime? _dateofbirth;
		[JsonProperty("dateofbirth", NullValueHandling = NullValueHandling.Ignore)]
		public DateTime? DateofBirth { get { return _dateofbirth; } set { _dateofbirth = value; OnPropertyChanged("DateofBirth"); } }

		private DateTime? _processeddate;
		[JsonProperty("processeddate", NullValueHandling = NullValueHandling.Ignore)]
		public DateTime? ProcessedDate { get { return _processeddate; } set { _processeddate = value; OnPropertyChanged("ProcessedDate"); } }

		private string _email;
		[JsonProperty("email")]
		public string Email { get { return _email; } set { _email = value; OnPropertyChanged("Email"); } }

		private string _gender;
		[JsonProperty("gender")]
		public string Gender { get { return _gender; } set { _gender = value; OnPropertyChanged("Gender"); } }

		private string _mobile;
		[JsonProperty("mobile")]
		public string Mobile { get { return _mobile; } set { _mobile = value; OnPropertyChanged("Mobile"); } }

		private string _title;
		[JsonProperty("title")]
		public string Title { get { return _title; } set { _title = value; OnPropertyChanged("Title"); } }

		private string _ni_number;
		[JsonProperty("ni_number")]
		public string NI_Number { get { return _ni_number; } set { _ni_number = value; OnPropertyChanged("NI_Number"); } }

		private string _outcomeDetails;
		/// <summary>
		/// The JSON key is all lower case, outcomedetails, so payloads produced from this class
		/// carry that key and not the camel-case property name.
		/// </summary>
		[JsonProperty("outcomedetails")]
		public string OutcomeDetails { get { return _outcomeDetails; } set { _outcomeDetails = value; OnPropertyChanged("OutcomeDetails"); } }

		private long _multiUserId;
		/// <summary>
		/// MultiUserId is a non-nullable long with no value handling, so it is always written, and
		/// it reads as 0 when the JSON has no such key.
		/// </summary>
		[JsonProperty("multiUserId")]
		public long MultiUserId { get { return _multiUserId; } set { _multiUserId = value; OnPropertyChanged("MultiUserId"); } }
    }
}
