/*
 * Places one widget on one channel. Channel_Id and Widget_Id link to those rows. Name, grid
 * position and span, two raw JSON strings, an active flag and create and amend dates complete it.
 * Each setter stores the value and then calls OnPropertyChanged with the property's name.
 */
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Sql.Tables.Campus
{
    /// <summary>
    /// Widget are added to channels in a grid system to draw modals on the UI.
    /// All widgets default to a 1x1 configuration, which can be increased.
    /// Media is given to a widget for presenting data or showing engagement content.
    /// Columns and Rows give analysis on a change to a widget.
    /// </summary>
    public class Channel_Widget : NotifyChangedProperty
    {
        /// <summary>
        /// The placement's own id. This is separate from Widget_Id, so one widget can appear in
        /// several placements, each with its own Id.
        /// </summary>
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

        private long _channelId;
        [JsonProperty("channel_id")]
        public long Channel_Id
        {
            get => _channelId;
            set 
            { 
                _channelId = value;
                OnPropertyChanged(nameof(Channel_Id));
            }
        }

        private long _widgetId;
        [JsonProperty("widget_id")]
        public long Widget_Id
        {
            get => _widgetId;
            set 
            { 
                _widgetId = value;
                OnPropertyChanged(nameof(Widget_Id));
            }
        }

        private string _name;
        [JsonProperty("name")]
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
        /// The grid position is held as shorts, from -32768 to 32767. No setter rejects negative
        /// values. The keys columnIndex and rowIndex are camelCase while colspan and rowspan are
        /// all lowercase, so producers must match each spelling.
        /// </summary>
        private short _columnIndex;
        [JsonProperty("columnIndex")]
        public short Column_Index
        {
            get => _columnIndex;
            set 
            { 
                _columnIndex = value;
                OnPropertyChanged(nameof(Column_Index));
            }
        }

        /// <summary>
        /// The setter accepts any short. Nothing here compares it with the Min_Colspan and
        /// Max_Colspan of the linked Widget.
        /// </summary>
        private short _colspan;
        [JsonProperty("colspan")]
        public short Colspan
        {
            get => _colspan;
            set 
            { 
                _colspan = value;
                OnPropertyChanged(nameof(Colspan));
            }
        }

        private short _rowIndex;
        [JsonProperty("rowIndex")]
        public short Row_Index
        {
            get => _rowIndex;
            set 
            { 
                _rowIndex = value;
                OnPropertyChanged(nameof(Row_Index));
            }
        }

        /// <summary>
        /// Unset, Rowspan and Colspan are 0, not the 1 suggested by the class summary. A 1x1
        /// default has to be assigned by whatever creates the instance.
        /// </summary>
        private short _rowspan;
        [JsonProperty("rowspan")]
        public short Rowspan
        {
            get => _rowspan;
            set 
            { 
                _rowspan = value;
                OnPropertyChanged(nameof(Rowspan));
            }
        }

        /// <summary>
        /// Kept as an unparsed string, so invalid JSON text is stored without error. Its key is
        /// configurationjson in lowercase, while the next member uses platformJson.
        /// </summary>
        private string _configurationJson;
        [JsonProperty("configurationjson")]
        public string Configuration_Json
        {
            get => _configurationJson;
            set 
            { 
                _configurationJson = value;
                OnPropertyChanged(nameof(Configuration_Json));
            }
        }

        private string _platformJson;
        [JsonProperty("platformJson")]
        public string Platform_Json
        {
            get => _platformJson;
            set 
            { 
                _platformJson = value;
                OnPropertyChanged(nameof(Platform_Json));
            }
        }

        /// <summary>
        /// The active flag defaults to false when the key is absent.
        /// </summary>
        private bool _active;
        [JsonProperty("active")]
        public bool Active
        {
            get => _active;
            set 
            { 
                _active = value;
                OnPropertyChanged(nameof(Active));
            }
        }

        /// <summary>
        /// Create_Date and Amend_Date are non-nullable and read DateTime.MinValue when unset.
        /// Neither is stamped automatically by the setters.
        /// </summary>
        private System.DateTime _createDate;
        [JsonProperty("createdate")]
        public DateTime Create_Date
        {
            get => _createDate;
            set 
            { 
                _createDate = value;
                OnPropertyChanged(nameof(Create_Date));
            }
        }

        private System.DateTime _amendDate;
        [JsonProperty("amenddate")]
        public DateTime Amend_Date
        {
            get => _amendDate;
            set 
            { 
                _amendDate = value;
                OnPropertyChanged(nameof(Amend_Date));
            }
        }
    }
}
