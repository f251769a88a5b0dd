using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Sql.Tables.Campus
{
    /// <summary>
    /// Using feeds to broadcast widgets and media.
    /// Feed types are typically general, campus and faculty
    /// But can be created on the fly.
    /// For example, you can create a student specific feed to be a carbon copy of the 
    /// campus feed. Then inject a priority item to notify all subscribers.
    /// </summary>
    public class Feed_Subscription : NotifyChangedProperty
    {
        /// <summary>
        /// Every property here uses DefaultValueHandling.Include, so zero ids and false flags are
        /// still written out when serializer settings would otherwise drop defaults.
        /// </summary>
        private long _id;
        [JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Include)]
        public long Id
        {
            get => _id;
            set
            {
                _id = value;
                OnPropertyChanged(nameof(Id));
            }
        }

        private long _feed_Id;
        [JsonProperty("feed_id", DefaultValueHandling = DefaultValueHandling.Include)]
        public long Feed_Id
        {
            get => _feed_Id;
            set
            {
                _feed_Id = value;
                OnPropertyChanged(nameof(Feed_Id));
            }
        }

        /// <summary>
        /// The subscriber is identified by Subscriber_Object_Id together with
        /// Subscriber_Object_Type_Id, so one feed can have subscribers of mixed kinds.
        /// </summary>
        private long _subscriber_Object_Id;
        [JsonProperty("subscriber_object_id", DefaultValueHandling = DefaultValueHandling.Include)]
        public long Subscriber_Object_Id
        {
            get => _subscriber_Object_Id;
            set
            {
                _subscriber_Object_Id = value;
                OnPropertyChanged(nameof(Subscriber_Object_Id));
            }
        }

        private int _subscriber_Object_Type_Id;
        [JsonProperty("subscriber_object_type_id", DefaultValueHandling = DefaultValueHandling.Include)]
        public int Subscriber_Object_Type_Id
        {
            get => _subscriber_Object_Type_Id;
            set
            {
                _subscriber_Object_Type_Id = value;
                OnPropertyChanged(nameof(Subscriber_Object_Type_Id));
            }
        }

        /// <summary>
        /// Activation_Date is required, and a missing value becomes DateTime.MinValue, which is
        /// earlier than any real date.
        /// </summary>
        private DateTime _activation_Date;
        [JsonProperty("activation_date", DefaultValueHandling = DefaultValueHandling.Include)]
        public DateTime Activation_Date
        {
            get => _activation_Date;
            set
            {
                _activation_Date = value;
                OnPropertyChanged(nameof(Activation_Date));
            }
        }

        /// <summary>
        /// Null means the subscription has no end date. With Include it is serialized as an
        /// explicit null rather than omitted.
        /// </summary>
        private DateTime? _deactivation_Date;
        [JsonProperty("deactivation_date", DefaultValueHandling = DefaultValueHandling.Include)]
        public DateTime? Deactivation_Date
        {
            get => _deactivation_Date;
            set
            {
                _deactivation_Date = value;
                OnPropertyChanged(nameof(Deactivation_Date));
            }
        }

        /// <summary>
        /// If this is true the subscription cannot be overriden by the
        /// subscriber.
        /// - I.E. If ITS subscribes students to campus news feed. It 
        /// doesn't need to expose the setting, everything needs to go 
        /// through the 'broadcast channel'.
        /// </summary>
        private bool _locked;
        /// <summary>
        /// Locked is false by default, so new subscriptions can be overridden unless this is set
        /// explicitly.
        /// </summary>
        [JsonProperty("locked", DefaultValueHandling = DefaultValueHandling.Include)]
        public bool Locked
        {
            get => _locked;
            set
            {
                _locked = value;
                OnPropertyChanged(nameof(Locked));
            }
        }
    }
}
