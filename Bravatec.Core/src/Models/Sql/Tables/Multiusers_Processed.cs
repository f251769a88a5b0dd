/*
 * Pairs a nullable user id with a nullable processed time, using store-then-notify setters.
 * NullValueHandling.Ignore makes Newtonsoft.Json drop null members when writing and skip JSON
 * nulls when reading. For example, {"multiuserid":null} leaves MultiUserId at whatever it already
 * holds.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Azure.Data.Tables;
using System.Data.SqlClient;

namespace Bravatec.Core.Models.Sql.Tables
{
    public class Multiusers_Processed : NotifyChangedProperty
    {
        private long ? _multiuserid;
        /// <summary>
        /// The key is all lower-case. Newtonsoft.Json writes it that way and matches other casings
        /// of it on read.
        /// </summary>
        [JsonProperty("multiuserid", NullValueHandling
            = NullValueHandling.Ignore)]
        public long ? MultiUserId
        {
            get
            {
                return _multiuserid;
            }
            set
            {
                _multiuserid = value;
                OnPropertyChanged("MultiUserId");
            }
        }

        private DateTime ? _processedate;
        /// <summary>
        /// The key is processedate exactly as spelled, so JSON using the property's own spelling
        /// with a double d does not bind here.
        /// </summary>
        [JsonProperty("processedate", NullValueHandling
            = NullValueHandling.Ignore)]
        public DateTime ? ProcessedDate
        {
            get
            {
                return _processedate;
            }
            set
            {
                _processedate = value;
                OnPropertyChanged("ProcessedDate");
            }
        }

        public Multiusers_Processed()
        { }
    }
}
