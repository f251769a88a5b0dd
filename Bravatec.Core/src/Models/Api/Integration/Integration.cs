using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.Integration
{
	/// <summary>
	/// Integration Category Instance
	/// </summary>
	public class Category : NotifyChangedProperty, Bravatec.Core.Interfaces.Api.IItem
	{
		private long? _id;
		/// <summary>
		/// Category Identifier
		/// </summary>
		[JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public long? Id { get { return _id; } set { _id = value; OnPropertyChanged("Id"); } }

		/// <summary>
		/// A nullable flag lets three states survive: null omits the key, while true and false are
		/// both written, because false is not the default of bool?.
		/// </summary>
		private Nullable<bool> _active;
		/// <summary>
		/// Category Active Flag
		/// </summary>
		[JsonProperty("active", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public Nullable<bool> Active { get { return _active; } set { _active = value; OnPropertyChanged("Active"); } }

        private string _name;
		/// <summary>
		/// Category Name
		/// </summary>
		[JsonProperty("name", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public string Name { get { return _name; } set { _name = value; OnPropertyChanged("Name"); } }
	}

	/// <summary>
	/// Integration Configuration
	/// </summary>
	public class Configuration : NotifyChangedProperty, Bravatec.Core.Interfaces.Api.IItem
	{
		private long? _id;
		/// <summary>
		/// Configuration Identifier
		/// </summary>
		[JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public long? Id { get { return _id; } set { _id = value; OnPropertyChanged("Id"); } }

        /// <summary>
        /// The three target identifiers are non-nullable longs with Ignore. A value of 0 is never
        /// sent, and an absent key deserialises as 0.
        /// </summary>
        private long _object_Id;
		/// <summary>
		/// Configuration Target Object Identifier
		/// </summary>
		[JsonProperty("object_id", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public long Object_Id { get { return _object_Id; } set { _object_Id = value; OnPropertyChanged("Object_Id"); } }

        private long _object_Type_Id;
		/// <summary>
		/// Configuration Target Object Type Identifier
		/// </summary>
		[JsonProperty("object_type_id", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public long Object_Type_Id { get { return _object_Type_Id; } set { _object_Type_Id = value; OnPropertyChanged("Object_Type_Id"); } }

        private long _profile_Id;
		/// <summary>
		/// Configuration Profile Identifier
		/// </summary>
		[JsonProperty("profile_id", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public long Profile_Id { get { return _profile_Id; } set { _profile_Id = value; OnPropertyChanged("Profile_Id"); } }

		private Nullable<bool> _active;
		/// <summary>
		/// Configuration Active Flag
		/// </summary>
		[JsonProperty("active", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public Nullable<bool> Active { get { return _active; } set { _active = value; OnPropertyChanged("Active"); } }

        /// <summary>
        /// Create_Id and Amend_Id are ints with Ignore, so 0 is dropped from the output.
        /// </summary>
        private int _create_Id;
		/// <summary>
		/// User Identifier who Created Configuration
		/// </summary>
		[JsonProperty("create_id", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public int Create_Id { get { return _create_Id; } set { _create_Id = value; OnPropertyChanged("Create_Id"); } }

        /// <summary>
        /// An unset DateTime equals DateTime.MinValue, the type default. With Ignore, it is omitted
        /// rather than written as 0001-01-01.
        /// </summary>
        private DateTime _create_Date;
		/// <summary>
		/// Configration Creation Date
		/// </summary>
		[JsonProperty("create_date", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public DateTime Create_Date { get { return _create_Date; } set { _create_Date = value; OnPropertyChanged("Create_Date"); } }

        private int _amend_Id;
		/// <summary>
		/// User Identifier who Amended Configuration
		/// </summary>
		[JsonProperty("amend_id", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public int Amend_Id { get { return _amend_Id; } set { _amend_Id = value; OnPropertyChanged("Amend_Id"); } }

        private DateTime _amend_Date;
		/// <summary>
		/// Configration Amend Date
		/// </summary>
		[JsonProperty("amend_date", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public DateTime Amend_Date { get { return _amend_Date; } set { _amend_Date = value; OnPropertyChanged("Amend_Date"); } }

        private string _externalReference;
		/// <summary>
		/// Configuration External Reference
		/// </summary>
		[JsonProperty("externalreference", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public string ExternalReference { get { return _externalReference; } set { _externalReference = value; OnPropertyChanged("ExternalReference"); } }

		/// <summary>
		/// A null list is omitted. An empty list is written as [].
		/// </summary>
		private List<Property> _properties;
		/// <summary>
		/// List of Configuration Properties
		/// </summary>
		[JsonProperty("properties", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public List<Property> Properties { get { return _properties; } set { _properties = value; OnPropertyChanged("Properties"); } }

        private string _third_party;
		/// <summary>
		/// Integration Partner Name
		/// </summary>
		[JsonProperty("third_party", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public string Third_Party { get { return _third_party; } set { _third_party = value; OnPropertyChanged("Third_Party"); } }

        private string _protocol;
		/// <summary>
		/// Integration Protocol Assembly Name
		/// </summary>
		[JsonProperty("protocol", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public string Protocol { get { return _protocol; } set { _protocol = value; OnPropertyChanged("Protocol"); } }

        private string _action;
		/// <summary>
		/// Integration Action
		/// </summary>
		[JsonProperty("action", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public string Action { get { return _action; } set { _action = value; OnPropertyChanged("Action"); } }

		/// <summary>
		/// DefaultValueHandling.Include writes this key even when null, so the output always holds
		/// "third_party_id", possibly as null.
		/// </summary>
		private long? _third_party_id;
		/// <summary>
		/// Integration Partner Identifier
		/// </summary>
		[JsonProperty("third_party_id", DefaultValueHandling = DefaultValueHandling.Include)]
		public long? Third_Party_Id { get { return _third_party_id; } set { _third_party_id = value; OnPropertyChanged("Third_Party_Id"); } }
	}

	/// <summary>
	/// Integration Property 
	/// </summary>
	[Obsolete("Renamed to Property, this class inherits from Property and a simple rename will remove this reference.")]
	public class IntegrationProperty : Property
    { 
    }

	/// <summary>
	/// Integration Property 
	/// </summary>
	public class Property : NotifyChangedProperty, Bravatec.Core.Interfaces.Api.IItem
    {
		/// <summary>
		/// With Ignore, a null Id is omitted from the JSON.
		/// </summary>
		private long? _id;
        /// <summary>
        /// Parent Integration Setup Identifier
        /// </summary>
		[JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public long? Id { get { return _id; } set { _id = value; OnPropertyChanged("Id"); } }

        /// <summary>
        /// Parent_Id is a non-nullable long with Ignore, so 0 is never serialised.
        /// </summary>
        private long _parent_id;
        /// <summary>
        /// Parent Integration Setup Identifier
        /// </summary>
		[JsonProperty("parent_id", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public long Parent_Id { get { return _parent_id; } set { _parent_id = value; OnPropertyChanged("Parent_Id"); } }

        private string _origin;
		/// <summary>
		/// Property Origin e.g. Full Assembly Name for XSLT Transformation
		/// </summary>
		[JsonProperty("origin", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public string Origin { get { return _origin; } set { _origin = value; OnPropertyChanged("Origin"); } }

        private string _name;
		/// <summary>
		/// Integration Property Name, mapped to property name for Setup
		/// </summary>
		[JsonProperty("name", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public string Name { get { return _name; } set { _name = value; OnPropertyChanged("Name"); } }

        /// <summary>
        /// A null dictionary is omitted. Keys and values are both strings, so non-string JSON
        /// values must be convertible to strings to deserialise.
        /// </summary>
        private Dictionary<string, string> _additionalProperties;
		/// <summary>
		/// Property Addtional Property Dictionary Key/Values
		/// </summary>
		[JsonProperty("additionalProperties", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public Dictionary<string, string> AdditionalProperties { get { return _additionalProperties; } set { _additionalProperties = value; OnPropertyChanged("AdditionalProperties"); } }

        private string _value;
		/// <summary>
		/// Integration Property Value
		/// </summary>
		[JsonProperty("value", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public string Value { get { return _value; } set { _value = value; OnPropertyChanged("Value"); } }
	}
}
