/*
 * Defines a widget: its name, the default, minimum and maximum column and row spans, raw
 * configuration and platform JSON, and amend and create dates. Each setter stores the value and
 * then calls OnPropertyChanged with the property's name. Every member is marked
 * DefaultValueHandling.Include, so zero, false and null values are always written out.
 */
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Sql.Tables.Campus
{
    /// <summary>
    /// Widget used to group the columns and rows together
    /// to a specific set of functionality. It also defines
    /// the media or platform it needs to execute.
    /// </summary>
    public class Widget : NotifyChangedProperty
    {
        private long _id;
        /// <summary>
        /// With DefaultValueHandling.Include on the attribute, this member is serialized even when
        /// it holds 0. That holds even if serializer settings ask to skip defaults.
        /// </summary>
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

        private string _name;
        [JsonProperty("name", DefaultValueHandling = DefaultValueHandling.Include)]
        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        /// <summary>
        /// The setters accept any short. Nothing here keeps Min_Colspan at or below Default_Colspan
        /// at or below Max_Colspan. For example, min 3, default 1 and max 2 would be stored as
        /// given.
        /// </summary>
        private short _default_Colspan;
        [JsonProperty("default_colspan", DefaultValueHandling = DefaultValueHandling.Include)]
        public short Default_Colspan
        {
            get => _default_Colspan;
            set
            {
                _default_Colspan = value;
                OnPropertyChanged(nameof(Default_Colspan));
            }
        }

        private short _min_Colspan;
        [JsonProperty("min_colspan", DefaultValueHandling = DefaultValueHandling.Include)]
        public short Min_Colspan
        {
            get => _min_Colspan;
            set
            {
                _min_Colspan = value;
                OnPropertyChanged(nameof(Min_Colspan));
            }
        }

        private short _max_Colspan;
        [JsonProperty("max_colspan", DefaultValueHandling = DefaultValueHandling.Include)]
        public short Max_Colspan
        {
            get => _max_Colspan;
            set
            {
                _max_Colspan = value;
                OnPropertyChanged(nameof(Max_Colspan));
            }
        }

        /// <summary>
        /// The row spans follow the same pattern as the columns. When unset, all three are 0 and
        /// are still emitted because of Include.
        /// </summary>
        private short _default_Rowspan;
        [JsonProperty("default_rowspan", DefaultValueHandling = DefaultValueHandling.Include)]
        public short Default_Rowspan
        {
            get => _default_Rowspan;
            set
            {
                _default_Rowspan = value;
                OnPropertyChanged(nameof(Default_Rowspan));
            }
        }

        private short _min_Rowspan;
        [JsonProperty("min_rowspan", DefaultValueHandling = DefaultValueHandling.Include)]
        public short Min_Rowspan
        {
            get => _min_Rowspan;
            set
            {
                _min_Rowspan = value;
                OnPropertyChanged(nameof(Min_Rowspan));
            }
        }

        private short _max_Rowspan;
        [JsonProperty("max_rowspan", DefaultValueHandling = DefaultValueHandling.Include)]
        public short Max_Rowspan
        {
            get => _max_Rowspan;
            set
            {
                _max_Rowspan = value;
                OnPropertyChanged(nameof(Max_Rowspan));
            }
        }

        /// <summary>
        /// Kept as unparsed strings. A null here is written out as a JSON null rather than omitted.
        /// </summary>
        private string _configuration_Json;
        [JsonProperty("configuration_json", DefaultValueHandling = DefaultValueHandling.Include)]
        public string Configuration_Json
        {
            get => _configuration_Json;
            set
            {
                _configuration_Json = value;
                OnPropertyChanged(nameof(Configuration_Json));
            }
        }

        private string _platform_Json;
        [JsonProperty("platform_json", DefaultValueHandling = DefaultValueHandling.Include)]
        public string Platform_Json
        {
            get => _platform_Json;
            set
            {
                _platform_Json = value;
                OnPropertyChanged(nameof(Platform_Json));
            }
        }

        /// <summary>
        /// Both dates are non-nullable, so an unset value is serialized as DateTime.MinValue
        /// instead of being dropped.
        /// </summary>
        private DateTime _amend_Date;
        [JsonProperty("amend_date", DefaultValueHandling = DefaultValueHandling.Include)]
        public DateTime Amend_Date
        {
            get => _amend_Date;
            set
            {
                _amend_Date = value;
                OnPropertyChanged(nameof(Amend_Date));
            }
        }

        private DateTime _create_Date;
        [JsonProperty("create_date", DefaultValueHandling = DefaultValueHandling.Include)]
        public DateTime Create_Date
        {
            get => _create_Date;
            set
            {
                _create_Date = value;
                OnPropertyChanged(nameof(Create_Date));
            }
        }
    }
}
