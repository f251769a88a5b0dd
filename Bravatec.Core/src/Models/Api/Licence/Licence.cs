/*
 * Models a licence record as a bindable, JSON-mapped object. It ties together the licence's type,
 * subtype, priority, company, site, organisation, applicant and activity history. Each property
 * stores its value in a private field and then passes the property name to OnPropertyChanged on
 * the NotifyChangedProperty base, on every assignment. JsonProperty attributes fix the wire keys,
 * and DefaultValueHandling.Ignore omits members still at their type default when serializing.
 * Nested objects and lists are reference types, so edits made inside them raise notifications on
 * those objects, not on the licence.
 */
using Bravatec.Core.Interfaces.Api;
using Bravatec.Core.Models.Api.User;
using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.Licence
{
    public class Licence : NotifyChangedProperty, IItem
    {
        #region "Properties"
        /// <summary>
        /// Null until assigned; a null id is omitted from output, so a licence built in code
        /// serializes without an id key.
        /// </summary>
        private long? _id;
        [JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long? Id
        {
            get { return _id; }
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }
        private string _licencenumber;
        [JsonProperty("licencenumber", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string LicenceNumber
        {
            get { return _licencenumber; }
            set
            {
                _licencenumber = value;
                OnPropertyChanged("LicenceNumber");
            }
        }

        /// <summary>
        /// Holds a Licence_Type object, whereas Licence_SearchRequest.Type filters by an int; the
        /// JSON key is "type" in both.
        /// </summary>
        private Licence_Type _type;
        [JsonProperty("type", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Licence_Type Type
        {
            get { return _type; }
            set
            {
                _type = value;
                OnPropertyChanged("Type");
            }
        }
        private Licence_Sub_Type _subtype;
        [JsonProperty("subtype", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Licence_Sub_Type Subtype
        {
            get { return _subtype; }
            set
            {
                _subtype = value;
                OnPropertyChanged("Subtype");
            }
        }
        /// <summary>
        /// Status is a plain string here, while Activity keeps a list of Status objects; nothing in
        /// this class derives this string from those entries.
        /// </summary>
        private string _status;
        [JsonProperty("status", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Status
        {
            get { return _status; }
            set
            {
                _status = value;
                OnPropertyChanged("Status");
            }
        }
        private Licence_Priority _priority;
        [JsonProperty("priority", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Licence_Priority Priority
        {
            get { return _priority; }
            set
            {
                _priority = value;
                OnPropertyChanged("Priority");
            }
        }
        /// <summary>
        /// bool? rather than bool: null is omitted, but false differs from the null default and is
        /// written, so an inactive licence sends "active": false.
        /// </summary>
        private bool? _active;
        [JsonProperty("active", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool? Active
        {
            get { return _active; }
            set
            {
                _active = value;
                OnPropertyChanged("Active");
            }
        }
        /// <summary>
        /// These keys are all lower case (createdate, createdbyid, createdby), unlike createDate
        /// and createById on Activity and Note, so copying a key between these models needs care.
        /// </summary>
        private DateTime? _createDate;
        [JsonProperty("createdate", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime? CreateDate
        {
            get { return _createDate; }
            set
            {
                _createDate = value;
                OnPropertyChanged("CreateDate");
            }
        }
        private long? _createdById;
        [JsonProperty("createdbyid", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long? CreatedById
        {
            get { return _createdById; }
            set
            {
                _createdById = value;
                OnPropertyChanged("CreatedById");
            }
        }
        private string _createdBy;
        [JsonProperty("createdby", DefaultValueHandling = DefaultValueHandling.Ignore)]

        public string CreatedBy
        {
            get { return _createdBy; }
            set
            {
                _createdBy = value;
                OnPropertyChanged("CreatedBy");
            }
        }

        /// <summary>
        /// Booking, grant and expiry dates are independent nullable values; nothing here checks
        /// that ExpiryDate falls after GrantDate.
        /// </summary>
        private DateTime? _bookingDate;
        [JsonProperty("bookingDate", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime? BookingDate
        {
            get { return _bookingDate; }
            set
            {
                _bookingDate = value;
                OnPropertyChanged("BookingDate");
            }
        }
        private DateTime? _grantDate;
        [JsonProperty("grantDate", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime? GrantDate
        {
            get { return _grantDate; }
            set
            {
                _grantDate = value;
                OnPropertyChanged("GrantDate");
            }
        }
        private DateTime? _expiryDate;
        [JsonProperty("expiryDate", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime? ExpiryDate
        {
            get { return _expiryDate; }
            set
            {
                _expiryDate = value;
                OnPropertyChanged("ExpiryDate");
            }
        }

        /// <summary>
        /// Company and Site share the Company type from the User models but are separate
        /// references, kept apart in JSON by the company and site keys.
        /// </summary>
        private Company _company;
        [JsonProperty("company", DefaultValueHandling = DefaultValueHandling.Ignore)]

        public Company Company
        {
            get { return _company; }
            set
            {
                _company = value;
                OnPropertyChanged("Company");
            }
        }
        private Company _site;
        [JsonProperty("site", DefaultValueHandling = DefaultValueHandling.Ignore)]

        public Company Site
        {
            get { return _site; }
            set
            {
                _site = value;
                OnPropertyChanged("Site");
            }
        }
        private Organisation _organisation;
        [JsonProperty("organisation", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Organisation Organisation
        {
            get { return _organisation; }
            set
            {
                _organisation = value;
                OnPropertyChanged("Organisation");
            }
        }
        /// <summary>
        /// Plain int counters: a value of 0 equals the default and is omitted. A licence with
        /// nothing missing sends neither key, and reading JSON without them leaves both at 0.
        /// </summary>
        private int _missingpackcount;
        [JsonProperty("missingpackcount", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int MissingPackCount
        {
            get { return _missingpackcount; }
            set
            {
                _missingpackcount = value;
                OnPropertyChanged("MissingPackCount");
            }
        }
        private int _missinginfocount;
        [JsonProperty("missinginfocount", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int MissingInfoCount
        {
            get { return _missinginfocount; }
            set
            {
                _missinginfocount = value;
                OnPropertyChanged("MissingInfoCount");
            }
        }

        /// <summary>
        /// The Applicant object carries its own address and contact list, which serialize nested
        /// inside the applicant key.
        /// </summary>
        private Applicant _applicant;
        [JsonProperty("applicant", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Applicant Applicant
        {
            get { return _applicant; }
            set
            {
                _applicant = value;
                OnPropertyChanged("Applicant");
            }
        }

        /// <summary>
        /// Replacing the list raises "Activities"; adding an Activity to the current list does not
        /// go through this setter and raises nothing here.
        /// </summary>
        private List<Activity> _activities;
        [JsonProperty("activities", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<Activity> Activities
        {
            get { return _activities; }
            set
            {
                _activities = value;
                OnPropertyChanged("Activities");
            }
        }
        #endregion
    }
}
