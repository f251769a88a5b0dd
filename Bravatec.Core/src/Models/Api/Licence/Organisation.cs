/*
 * Describes licence organisations and organisation types as change-notifying JSON models. Each
 * property keeps a private field, maps to a snake- or lower-case key, and notifies by name after
 * storing its value. Every key uses DefaultValueHandling.Ignore, so null, false and zero defaults
 * are dropped from written JSON and skipped on read.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System;

namespace Bravatec.Core.Models.Api.Licence
{
	/// <summary>
	/// Organisation Licence Integration
	/// </summary>
	public class Organisation : NotifyChangedProperty, Bravatec.Core.Interfaces.Api.IItem
	{
		/// <summary>
		/// Organisation Identifier
		/// </summary>
		private long? _id;
		/// <summary>
		/// The summary above sits on the private field, so documentation tools attach it to the
		/// field and the Id property itself has no summary; the other documented fields in these
		/// classes follow the same layout.
		/// </summary>
		[JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public long? Id
		{
			get { return _id; }
			set
			{
				_id = value; OnPropertyChanged("Id");
			}
		}


        /// <summary>
        /// Organisation Name
        /// </summary>
		private string _name;
		[JsonProperty("name", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public string Name
		{
			get { return _name; }
			set
			{
				_name = value; OnPropertyChanged("Name");
			}
		}

		/// <summary>
		/// Organisation Type Identifier
		/// </summary>
		private int? _type_id;
		/// <summary>
		/// Type_Id and Type are stored independently; setting one leaves the other unchanged, so
		/// they can disagree if only one of them is set.
		/// </summary>
		[JsonProperty("type_id", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public int? Type_Id
		{
			get { return _type_id; }
			set
			{
				_type_id = value; OnPropertyChanged("Type_Id");
			}
		}


        /// <summary>
        /// Organisation Type
        /// </summary>
		private string _type;
		[JsonProperty("type", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public string Type
		{
			get { return _type; }
			set
			{
				_type = value; OnPropertyChanged("Type");
			}
		}


        /// <summary>
        /// Organisation Status Flag
        /// </summary>
		private bool _active;
		/// <summary>
		/// Active is a plain bool under Ignore, so an inactive organisation is serialized with no
		/// active key, and a JSON false is skipped, leaving the value the instance already had.
		/// </summary>
		[JsonProperty("active", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public bool Active
		{
			get { return _active; }
			set
			{
				_active = value; OnPropertyChanged("Active");
			}
		}


		private Address _address;
		/// <summary>
		/// Organisation Address
		/// </summary>
		[JsonProperty("address", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public Address Address
		{
			get { return _address; }
			set
			{
				_address = value; OnPropertyChanged("Address");
			}
		}

		/// <summary>
		/// The setter replaces the whole list reference and notifies. Adding to or removing from
		/// the existing list does not go through this setter, so it raises no notification.
		/// </summary>
		private List<ContactDetail> _contactdetails;
		/// <summary>
		/// Organisation Contact Detail List
		/// </summary>
		[JsonProperty("contactdetails", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public List<ContactDetail> ContactDetails
		{
			get { return _contactdetails; }
			set
			{
				_contactdetails = value; OnPropertyChanged("ContactDetails");
			}
		}
	}

	/// <summary>
	/// Organisation Licence Integration
	/// </summary>
	public class Organisation_Type : NotifyChangedProperty, Bravatec.Core.Interfaces.Api.IItem
	{
		/// <summary>
		/// Organisation Type Identifier
		/// </summary>
		private long? _id;
		[JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public long? Id
		{
			get { return _id; }
			set
			{
				_id = value; OnPropertyChanged("Id");
			}
		}

        /// <summary>
        /// Organisation Type Name
        /// </summary>
        private string _name;
		[JsonProperty("name", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public string Name
		{
			get { return _name; }
			set
			{
				_name = value; OnPropertyChanged("Name");
			}
		}

        /// <summary>
        /// Organisation Description
        /// </summary>
        private string _description;
		[JsonProperty("description", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public string Description
		{
			get { return _description; }
			set
			{
				_description = value; OnPropertyChanged("Description");
			}
		}

        /// <summary>
        /// Organisation Status Flag
        /// </summary>
        private bool _active;
		/// <summary>
		/// Organisation_Type handles Active in the same way: false is never emitted, and only true
		/// appears in written JSON.
		/// </summary>
		[JsonProperty("active", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public bool Active
		{
			get { return _active; }
			set
			{
				_active = value; OnPropertyChanged("Active");
			}
		}
	}
}
