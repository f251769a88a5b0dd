/*
 * Describes campus administration data. A Configuration groups Brandings and ChannelGroups. Each
 * Branding holds a permission group and branding asset entries, and each ChannelGroup holds admin
 * Channels that add a permission group and properties to the shared Channel model.
 * ObjectDefinition pairs a database object id with its TableType and a name, and
 * Widget_Configuration nests recursively through Children. Widget and Search_Result_Item raise
 * OnPropertyChanged from every setter, while the other types are plain auto-property holders.
 */
using Bravatec.Core.Enums.Sql;
using Bravatec.Core.Models.Api.Campus.Branding;
using Bravatec.Core.Models.Api.Campus.List;
using Bravatec.Core.Models.Sql.Tables.Sys;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.Campus.Admin
{
    /// <summary>
    /// This is the top-level admin container, distinct from the Branding.Configuration asset type.
    /// Both lists stay null until assigned.
    /// </summary>
    public class Configuration
    {
        public List<Branding> brandings { get; set; }
        public List<ChannelGroup> channels { get; set; }
    }
    public class ChannelGroup
    {
        public string Name { get; set; }
        public List<Channel> channels { get; set; }
    }
    public class Branding
    {
        public string Name { get; set; }
        public ObjectDefinition permissionGroup { get; set; }
        /// <summary>
        /// Written in full because inside this namespace the simple names Branding and
        /// Configuration resolve to this file's own classes. Those take precedence over the using
        /// directive.
        /// </summary>
        public List<Bravatec.Core.Models.Api.Campus.Branding.Configuration> assets { get; set; }
    }

    /// <summary>
    /// The base class is named in full for the same reason: here a bare Channel would mean this
    /// derived class itself.
    /// </summary>
    public class Channel : Bravatec.Core.Models.Api.Campus.Channel
    {
        public ObjectDefinition permissionGroup { get; set; }
        public List<Property> Properties { get; set; }
    }
    public class ObjectDefinition
    {
        public long Object_Id { get; set; }
        public TableType Object_Type_Id { get; set; }
        public string Name { get; set; }
    }
    /// <summary>
    /// Each setter stores the value and then raises OnPropertyChanged with the property's name. It
    /// does no equality check, so assigning the same value again still notifies. The JSON keys are
    /// id, row and column.
    /// </summary>
    public class Widget : NotifyChangedProperty
    {
        #region Private Properties

        private long _id;
        private Size _row;
        private Size _column;


        #endregion

        #region Public Properties
        [Newtonsoft.Json.JsonProperty("id")]
        /// <summary>
        /// Used to identify the widget.
        /// </summary>
        public long Id
        {
            get => _id;
            set
            {
                _id = value;
                OnPropertyChanged(nameof(Id));
            }
        }
        [Newtonsoft.Json.JsonProperty("row")]
        /// <summary>
        /// Sizing information to be used to manage the number of rows for the associated widget.
        /// </summary>
        public Size Row
        {
            get => _row;
            set
            {
                _row = value;
                OnPropertyChanged(nameof(Row));
            }
        }
        [Newtonsoft.Json.JsonProperty("column")]
        /// <summary>
        /// Sizing information to be used to manage the number of columns for the associated widget.
        /// </summary>
        public Size Column
        {
            get => _column;
            set
            {
                _column = value;
                OnPropertyChanged(nameof(Column));
            }
        }


        #endregion
    }
    /// <summary>
    /// A recursive configuration node. Children holds nested Widget_Configuration entries of the
    /// same shape, so a tree of any depth is built by nesting lists.
    /// </summary>
    public class Widget_Configuration
    {
        public long Object_Id { get; set; }
        public Table Table { get; set; }
        public string Path { get; set; }
        public string Ref { get; set; }
        public Widget_Configuration_Type Type { get; set; }
        public List<Widget_Configuration> Children { get; set; }
    }
    public class Widget_Configuration_Type
    {
        public long Object_Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }
    /// <summary>
    /// Default, Min and Max are plain ints with no change notification, unlike the Widget that
    /// holds them.
    /// </summary>
    public class Size
    {
        public int Default { get; set; }
        public int Min { get; set; }
        public int Max { get; set; }
    }

    /// <summary>
    /// A search hit serialized under lowercase JSON keys. Breadcrumb is a list of this same type,
    /// so each step of the path carries its own id, description, type and level.
    /// </summary>
    public class Search_Result_Item : NotifyChangedProperty, Bravatec.Core.Interfaces.Api.IItem
    {
        #region Private Properties
        /// <summary>
        /// Id and Level are nullable, so an unset value stays null rather than 0.
        /// </summary>
        private long? _id;
        private string _description { get; set; }
        private string _type { get; set; }
        private int? _level { get; set; }
        private List<Search_Result_Item> _breadcrumb { get; set; }

        #endregion

        #region Public Properties
        [Newtonsoft.Json.JsonProperty("id")]
        /// <summary>
        /// ID of the channel within the database
        /// </summary>
        public long? Id
        {
            get => _id;
            set
            {
                _id = value;
                OnPropertyChanged(nameof(Id));
            }
        }
        [Newtonsoft.Json.JsonProperty("description")]
        /// <summary>
        /// The channel description
        /// </summary>
        public string Description
        {
            get => _description;
            set
            {
                _description = value;
                OnPropertyChanged(nameof(Description));
            }
        }
        [Newtonsoft.Json.JsonProperty("type")]
        /// <summary>
        /// Defines the type of channel within the library
        /// </summary>
        public string Type
        {
            get => _type;
            set
            {
                _type = value;
                OnPropertyChanged(nameof(Type));
            }
        }
        [Newtonsoft.Json.JsonProperty("level")]
        /// <summary>
        /// Defines the level of the channel in the hierarchy tree of channel.
        /// </summary>
        public int? Level
        {
            get => _level;
            set
            {
                _level = value;
                OnPropertyChanged(nameof(Level));
            }
        }
        [Newtonsoft.Json.JsonProperty("breadcrumb")]
        /// <summary>
        /// A list containing the path of ids to be able to locate the selected channel.
        /// </summary>
        public List<Search_Result_Item> Breadcrumb
        {
            get => _breadcrumb;
            set
            {
                _breadcrumb = value;
                OnPropertyChanged(nameof(Breadcrumb));
            }
        }
        #endregion
    }
}
