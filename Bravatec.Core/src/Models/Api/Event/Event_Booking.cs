/*
 * Data carriers for the event API: bookings with their price lists and time span, bookable
 * options, notes, and a request object that describes a filtered, paged event query. Every
 * property follows one pattern: a private backing field, a setter that stores the value and then
 * calls OnPropertyChanged with the property's C# name, and a Newtonsoft JsonProperty attribute
 * that gives the wire key. The JSON keys differ in case and underscores from the property names,
 * and the notification strings are separate literals, so renaming a property means updating its
 * string by hand. Nothing here validates or computes values; they pass through exactly as set or
 * deserialized.
 */
using Bravatec.Core.Interfaces.Api;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Bravatec.Core.Models.Api.Event
{
    /// <summary>
    /// Booking record. Every attribute uses DefaultValueHandling.Ignore and every value-type member
    /// is nullable, so a property is left out of serialized JSON only when it is null. A zero
    /// InvigilatorPrice, for instance, is still written as 0, because the default of decimal? is
    /// null.
    /// </summary>
    public class Event_Booking : NotifyChangedProperty, IItem
    {

        private long? _id;

        /// <summary>
        /// The setter raises a change notification on every assignment, even when the new value
        /// equals the old one, because no comparison is made first.
        /// </summary>
        [JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long? Id { get => _id; set { _id = value; OnPropertyChanged("Id"); } }

        private string _eventName;
        [JsonProperty("eventName", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string EventName { get => _eventName; set { _eventName = value; OnPropertyChanged("EventName"); } }
        private DateTime? _booked;
        [JsonProperty("booked", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime? Booked { get => _booked; set { _booked = value; OnPropertyChanged("Booked"); } }
        /// <summary>
        /// This is a list of pairs rather than a dictionary, so the same PriceType may appear more
        /// than once and insertion order is kept. Newtonsoft writes each pair as an object with Key
        /// and Value members. An empty list is not null, so it is written as [].
        /// </summary>
        private List<KeyValuePair<Enums.Api.PriceType, decimal>> _priceList;
        [JsonProperty("pricelist", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<KeyValuePair<Enums.Api.PriceType, decimal>> PriceList { get => _priceList; set { _priceList = value; OnPropertyChanged("PriceList"); } }
        private decimal? _invigilator_price;
        [JsonProperty("invigilator_price", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public decimal? InvigilatorPrice { get => _invigilator_price; set { _invigilator_price = value; OnPropertyChanged("InvigilatorPrice"); } }
        private DateTime? _start;
        [JsonProperty("start", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime? Start { get => _start; set { _start = value; OnPropertyChanged("Start"); } }
        private DateTime? _end;
        [JsonProperty("end", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime? End { get => _end; set { _end = value; OnPropertyChanged("End"); } }
    }
    /// <summary>
    /// Option record with its own name and a price list in the same pair format, under the same
    /// pricelist key as Event_Booking.PriceList.
    /// </summary>
    public class Event_Booking_Option : NotifyChangedProperty, IItem
    {
        private long? _id;

        [JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long? Id { get => _id; set { _id = value; OnPropertyChanged("Id"); } }

        private string _optionName;
        [JsonProperty("optionName", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string OptionName { get => _optionName; set { _optionName = value; OnPropertyChanged("OptionName"); } }
        private List<KeyValuePair<Enums.Api.PriceType, decimal>> _priceList;
        [JsonProperty("pricelist", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<KeyValuePair<Enums.Api.PriceType, decimal>> PriceList { get => _priceList; set { _priceList = value; OnPropertyChanged("PriceList"); } }


    }
    /// <summary>
    /// Note text with its author and creation date. Create_Date is sent as create_date and omitted
    /// while null.
    /// </summary>
    public class Note : NotifyChangedProperty, IItem
    {
        private long? _id;

        [JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long? Id { get => _id; set { _id = value; OnPropertyChanged("Id"); } }

        private string _createdBy;
        [JsonProperty("createdBy", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string CreatedBy { get => _createdBy; set { _createdBy = value; OnPropertyChanged("CreatedBy"); } }
        private DateTime? _create_date;
        [JsonProperty("create_date", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime? Create_Date { get => _create_date; set { _create_date = value; OnPropertyChanged("Create_Date"); } }

        private string _text;
        [JsonProperty("text", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Text { get => _text; set { _text = value; OnPropertyChanged("Text"); } }
    }
    /// <summary>
    /// Query parameters for fetching events; unlike the other classes here, it does not implement
    /// IItem. Every member is nullable, so an unset filter is absent from the JSON while any
    /// explicit value is sent. IncludeInactive = false is written as false because the default for
    /// bool? is null, and PageSize = 0 is written as 0.
    /// </summary>
    public class Event_View_Request : NotifyChangedProperty
    {
        private int? _pagesize;
        [JsonProperty("pagesize", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int? PageSize { get => _pagesize; set { _pagesize = value; OnPropertyChanged("PageSize"); } }
        private int? _currentPage;
        [JsonProperty("currentPage", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int? CurrentPage { get => _currentPage; set { _currentPage = value; OnPropertyChanged("CurrentPage"); } }
        private int? _type;
        [JsonProperty("type", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int? Type { get => _type; set { _type = value; OnPropertyChanged("Type"); } }
        private bool? _includeInactive;
        [JsonProperty("includeinactive", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool? IncludeInactive { get => _includeInactive; set { _includeInactive = value; OnPropertyChanged("IncludeInactive"); } }
        /// <summary>
        /// From and To are independent optional bounds, and nothing here checks that From precedes
        /// To.
        /// </summary>
        private DateTime? _from;
        [JsonProperty("from", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime? From { get => _from; set { _from = value; OnPropertyChanged("From"); } }
        private DateTime? _to;
        [JsonProperty("to", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime? To { get => _to; set { _to = value; OnPropertyChanged("To"); } }


        private string _search_term;
        [JsonProperty("search_term", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Search_Term { get => _search_term; set { _search_term = value; OnPropertyChanged("Search_Term"); } }

        /// <summary>
        /// Parent_Event, Parent_Id and Exclude_Parent_ID are separate members with no enforced
        /// relation between them, and each is sent only when set.
        /// </summary>
        private bool? _parent_Event;
        [JsonProperty("parent_event", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool? Parent_Event { get => _parent_Event; set { _parent_Event = value; OnPropertyChanged("Parent_Event"); } }

        private int? _parent_id;
        [JsonProperty("parent_id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int? Parent_Id { get => _parent_id; set { _parent_id = value; OnPropertyChanged("Parent_Id"); } }

        private int? _return;
        [JsonProperty("return", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int? Return { get => _return; set { _return = value; OnPropertyChanged("Return"); } }

        private bool? _exclude_Parent_ID;
        [JsonProperty("exclude_parent_id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool? Exclude_Parent_ID { get => _exclude_Parent_ID; set { _exclude_Parent_ID = value; OnPropertyChanged("Exclude_Parent_ID"); } }

        /// <summary>
        /// An empty CourseIds list is sent as [], whereas null leaves the key out, so an empty list
        /// and a null list produce different JSON.
        /// </summary>
        private List<int> _courseids;
        [JsonProperty("courseids", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<int> CourseIds { get => _courseids; set { _courseids = value; OnPropertyChanged("CourseIds"); } }


    }
}
