/*
 * Models the JSON shapes for the Intercom part of the API as change-notifying classes. Base
 * bundles connection Details, a User, a Company and a name-to-value permission map. BaseDetails
 * carries a flatter form of the same user and licence data, with its permissions as a list of
 * Permission objects. Every setter stores the value and then passes its property name to the
 * inherited OnPropertyChanged. Every key except Has_Descendants in BaseDetails uses
 * DefaultValueHandling.Ignore, so null, zero and false defaults are left out of written JSON and
 * skipped on read.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;


namespace Bravatec.Core.Models.Api.Intercom
{
	/// <summary>
	/// Base Endpoint Response Details
	/// </summary>
	public class Base : NotifyChangedProperty
	{
		/// <summary>
		/// Details, User and Company resolve to the classes declared in this namespace, not to
		/// same-named types in other model namespaces.
		/// </summary>
		private Details _details;
		/// <summary>
		/// Base Endpoint Details
		/// </summary>
		[JsonProperty("details", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public Details Details
		{
			get { return _details; }
			set { _details = value; OnPropertyChanged("Details"); }
		}

		private User _user;
		/// <summary>
		/// Base User
		/// </summary>
		[JsonProperty("user", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public User User
		{
			get { return _user; }
			set { _user = value; OnPropertyChanged("User"); }
		}

		/// <summary>
		/// The property is named company in lower case and OnPropertyChanged receives that same
		/// lower-case string, so listeners must match company, not Company.
		/// </summary>
		private Company _company;
		/// <summary>
		/// Base Company Detail
		/// </summary>
		[JsonProperty("company", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public Company company
		{
			get { return _company; }
			set { _company = value; OnPropertyChanged("company"); }
		}

        /// <summary>
        /// Base takes permissions as a string-to-string dictionary, so it expects a JSON object of
        /// name/value pairs, whereas BaseDetails expects an array of Permission objects; the two
        /// JSON shapes cannot be read into each other's property.
        /// </summary>
        private Dictionary<string, string> _permission;
		/// <summary>
		/// User Permission List
		/// </summary>
		[JsonProperty("permission", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public Dictionary<string, string> Permission
		{
			get { return _permission; }
			set { _permission = value; OnPropertyChanged("Permission"); }
		}
	}

	/// <summary>
	/// Details
	/// </summary>
	public class Details : NotifyChangedProperty
	{
        /// <summary>
        /// Base URL and client id are plain strings with no format checks; under Ignore a null
        /// value is omitted from output rather than written as null.
        /// </summary>
        private string _baseurl;
		/// <summary>
		/// Intercom Base Url
		/// </summary>
        [JsonProperty("baseurl", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public string BaseUrl
		{
			get { return _baseurl; }
			set { _baseurl = value; OnPropertyChanged("BaseUrl"); }
		}

        private string _clientid;
		/// <summary>
		/// Intercom ClientId
		/// </summary>
		[JsonProperty("clientid", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public string ClientId
		{
			get { return _clientid; }
			set { _clientid = value; OnPropertyChanged("ClientId"); }
		}
	}

	/// <summary>
	/// Base Details
	/// </summary>
	public class BaseDetails : NotifyChangedProperty
	{
		private string _api_base;
		/// <summary>
		/// Base API URL
		/// </summary>
		[JsonProperty("api_base", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public string Api_Base { get { return _api_base; } set { _api_base = value; OnPropertyChanged("Api_Base"); } }

		private string _app_id;
		/// <summary>
		/// Application Id
		/// </summary>
		[JsonProperty("app_id", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public string App_Id { get { return _app_id; } set { _app_id = value; OnPropertyChanged("App_Id"); } }

		/// <summary>
		/// For a nullable long the default is null, so Ignore drops only null here and an id of 0
		/// is still written; Company.Id, being non-nullable, behaves differently.
		/// </summary>
		private long? _user_id;
		/// <summary>
		/// License User Id
		/// </summary>
		[JsonProperty("user_id", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public long? User_Id { get { return _user_id; } set { _user_id = value; OnPropertyChanged("User_Id"); } }

		private long? _object_id;
		/// <summary>
		/// License Object Id
		/// </summary>
		[JsonProperty("object_id", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public long? Object_Id { get { return _object_id; } set { _object_id = value; OnPropertyChanged("Object_Id"); } }

		private int? _object_type_id;
		/// <summary>
		/// License Object Type Id
		/// </summary>
		[JsonProperty("object_type_id", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public int? Object_Type_Id { get { return _object_type_id; } set { _object_type_id = value; OnPropertyChanged("Object_Type_Id"); } }

		private string _name;
		/// <summary>
		/// User Name
		/// </summary>
		[JsonProperty("name", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public string Name { get { return _name; } set { _name = value; OnPropertyChanged("Name"); } }

		private string _email;
		/// <summary>
		/// User Email
		/// </summary>
		[JsonProperty("email", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public string Email { get { return _email; } set { _email = value; OnPropertyChanged("Email"); } }

		/// <summary>
		/// The creation date is kept as a raw string under the key created_at, so no date parsing
		/// takes place; User reads its own creation date from created_date instead.
		/// </summary>
		private string _created_date;
		/// <summary>
		/// User Creation Date
		/// </summary>
		[JsonProperty("created_at", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public string Created_Date { get { return _created_date; } set { _created_date = value; OnPropertyChanged("Created_Date"); } }

		/// <summary>
		/// The hash is carried as an opaque string; nothing in these classes computes or checks it.
		/// </summary>
		private string _user_hash;
		/// <summary>
		/// User Hash
		/// </summary>
		[JsonProperty("user_hash", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public string User_Hash { get { return _user_hash; } set { _user_hash = value; OnPropertyChanged("User_Hash"); } }

		private string _position;
		/// <summary>
		/// User Position
		/// </summary>
		[JsonProperty("position", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public string Position { get { return _position; } set { _position = value; OnPropertyChanged("Position"); } }

        /// <summary>
        /// Site here is a plain string, while User.Site is a Company object, so the two classes
        /// need different JSON under the same key.
        /// </summary>
        private string _site;
		/// <summary>
		/// Site Name
		/// </summary>
		[JsonProperty("site", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public string Site { get { return _site; } set { _site = value; OnPropertyChanged("Site"); } }

        /// <summary>
        /// With no DefaultValueHandling this bool is always written, false included, under
        /// has_descendants; User.HasDescendants uses the key hasdescendants and drops false.
        /// </summary>
        private bool _hasdescendants;
		/// <summary>
		/// Flag - has Descendants on License
		/// </summary>
		[JsonProperty("has_descendants")]
		public bool Has_Descendants { get { return _hasdescendants; } set { _hasdescendants = value; OnPropertyChanged("Has_Descendants"); } }

		private Company _company;
		/// <summary>
		/// License Company
		/// </summary>
		[JsonProperty("company", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public Company company
		{
			get { return _company; }
			set { _company = value; OnPropertyChanged("company"); }
		}

		private List<Permission> _permission;
		/// <summary>
		/// User Permission List
		/// </summary>
		[JsonProperty("permission", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public List<Permission> Permission
		{
			get { return _permission; }
			set { _permission = value; OnPropertyChanged("Permission"); }
		}
	}

	/// <summary>
	/// Intercom User Instance
	/// </summary>
	public class User : NotifyChangedProperty
    {
		private long? _id;
		/// <summary>
		/// User Identifier
		/// </summary>
		[JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public long? Id { get { return _id; } set { _id = value; OnPropertyChanged("Id"); } }

		private string _name;
		/// <summary>
		/// User full Name
		/// </summary>
		[JsonProperty("name", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public string Name { get { return _name; } set { _name = value; OnPropertyChanged("Name"); } }

		private string _email;
		/// <summary>
		/// User email
		/// </summary>
		[JsonProperty("email", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public string Email { get { return _email; } set { _email = value; OnPropertyChanged("Email"); } }

		private string _created_date;
		/// <summary>
		/// User creation date
		/// </summary>
		[JsonProperty("created_date", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public string Created_Date { get { return _created_date; } set { _created_date = value; OnPropertyChanged("Created_Date"); } }

		private string _user_hash;
		/// <summary>
		/// User Hash
		/// </summary>
		[JsonProperty("user_hash", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public string User_Hash { get { return _user_hash; } set { _user_hash = value; OnPropertyChanged("User_Hash"); } }

		private string _position;
		/// <summary>
		/// User position
		/// </summary>
		[JsonProperty("position", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public string Position { get { return _position; } set { _position = value; OnPropertyChanged("Position"); } }

		/// <summary>
		/// Ignore on a non-nullable bool means false is never written and a JSON false is skipped,
		/// so on a new instance a missing key and an explicit false both read back as false.
		/// </summary>
		private bool _hasdescendants;
		/// <summary>
		/// User  has Descendants
		/// </summary>
		[JsonProperty("hasdescendants", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public bool HasDescendants { get { return _hasdescendants; } set { _hasdescendants = value; OnPropertyChanged("HasDescendants"); } }

		/// <summary>
		/// Site is typed as Company, so the JSON must hold an object with name and id here, not a
		/// string.
		/// </summary>
		private Company _site;
		/// <summary>
		/// User site
		/// </summary>
		[JsonProperty("site", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public Company Site { get { return _site; } set { _site = value; OnPropertyChanged("Site"); } }
	}

	/// <summary>
	/// Intercom Company Instance
	/// </summary>
	public class Company : NotifyChangedProperty
    {
        private string _name;
		/// <summary>
		/// Company Name
		/// </summary>
		[JsonProperty("name", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public string Name { get { return _name; } set { _name = value; OnPropertyChanged("Name"); } }

        /// <summary>
        /// Id is a non-nullable long, so under Ignore a company with id 0 is written without an id
        /// key, and a missing id reads back as 0.
        /// </summary>
        private long _id;
		/// <summary>
		/// Company Identifier
		/// </summary>
		[JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public long Id { get { return _id; } set { _id = value; OnPropertyChanged("Id"); } }
	}

	/// <summary>
	/// Permission Instance
	/// </summary>
	public class Permission : NotifyChangedProperty
    {
        private string _name;
		/// <summary>
		/// Permission Name
		/// </summary>
		[JsonProperty("name", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public string Name { get { return _name; } set { _name = value; OnPropertyChanged("Name"); } }

        /// <summary>
        /// Value is typed object, so Json.NET picks the runtime type from the JSON token: true
        /// gives a bool and 5 a long, while a nested object or array arrives as a JObject or
        /// JArray; a null Value is omitted on write.
        /// </summary>
        private object _value;
		/// <summary>
		/// Permission Value
		/// </summary>
		[JsonProperty("value", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public object Value { get { return _value; } set { _value = value; OnPropertyChanged("Value"); } }
	}
}
