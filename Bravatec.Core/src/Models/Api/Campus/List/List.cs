/*
 * Defines the list response shape of the campus API. A Response carries a ResultsetSummary and
 * Items, and each Item bundles Content, Media, Action and Property entries. All four derive from
 * Base, so they share a ref string and a dynamic value. Style describes colours, alignment, border
 * and nested child styles, with Fill and Border holding colour lists, and Style.Standardise turns
 * a style into inline CSS text by reflecting over its properties. Every setter stores the value
 * and raises OnPropertyChanged, and DefaultValueHandling.Ignore drops unset optional members from
 * the JSON.
 */
using Bravatec.Core.Enums.Campus;
using Bravatec.Core.Enums.Sql;
using Bravatec.Core.Interfaces.Api.Campus;
using Bravatec.Core.Models.Sql.Tables;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.Campus.List
{
    /// <summary>
    /// Both keys are always written, as null when unset, because neither property sets
    /// DefaultValueHandling.
    /// </summary>
    public class Response : NotifyChangedProperty
    {
        #region Private Properties

        private List<Item> _items;
        private ResultsetSummary _summary;

        #endregion

        #region Public Properties

        [JsonProperty("items")]
        public List<Item> Items
        {
            get => _items;
            set
            {
                _items = value;
                OnPropertyChanged(nameof(Items));
            }
        }
        [JsonProperty("summary")]
        public ResultsetSummary Summary
        {
            get => _summary;
            set
            {
                _summary = value;
                OnPropertyChanged(nameof(Summary));
            }
        }

        #endregion
    }

    /// <summary>
    /// Id and Content are always written. Style, Media, Action, Properties, Parent and New are
    /// dropped from the JSON when null or zero.
    /// </summary>
    public class Item : NotifyChangedProperty
    {
        #region Private Properties

        private long? _id;
        private Style _style;
        private List<Content> _content;
        private List<Media> _media;
        private List<Action> _action;
        private List<Property> _properties;
        /// <summary>
        /// Declared dynamic, so Parent can hold any shape; nothing in this file fixes its type.
        /// </summary>
        private dynamic _parent;
        /// <summary>
        /// New is a byte, so under DefaultValueHandling.Ignore a value of 0 is omitted. Only a
        /// non-zero value such as 1 appears, as "new":1.
        /// </summary>
        private byte _new;

        #endregion
        #region Public Properties
        [JsonProperty("id")]
        public long? Id
        {
            get => _id;
            set
            {
                _id = value;
                OnPropertyChanged(nameof(Id));
            }
        }
        [JsonProperty("style", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Style Style
        {
            get => _style;
            set
            {
                _style = value;
                OnPropertyChanged(nameof(Style));
            }
        }
        [JsonProperty("content")]
        public List<Content> Content
        {
            get => _content;
            set
            {
                _content = value;
                OnPropertyChanged(nameof(Content));
            }
        }
        [JsonProperty("media", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<Media> Media
        {
            get => _media;
            set
            {
                _media = value;
                OnPropertyChanged(nameof(Media));
            }
        }
        /// <summary>
        /// Here Action is the List.Action class. With no using System in this file, the name does
        /// not clash with System.Action.
        /// </summary>
        [JsonProperty("action", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<Action> Action
        {
            get => _action;
            set
            {
                _action = value;
                OnPropertyChanged(nameof(Action));
            }
        }
        [JsonProperty("properties", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<Property> Properties
        {
            get => _properties;
            set
            {
                _properties = value;
                OnPropertyChanged(nameof(Properties));
            }
        }
        [JsonProperty("parent", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public dynamic Parent
        {
            get => _parent;
            set
            {
                _parent = value;
                OnPropertyChanged(nameof(Parent));
            }
        }
        [JsonProperty("new", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public byte New
        {
            get => _new;
            set
            {
                _new = value;
                OnPropertyChanged(nameof(New));
            }
        }



        #endregion
    }

    /// <summary>
    /// Shared base for Content, Media, Action and Property. Ref is a string key, and Value is
    /// stored as object but exposed as dynamic, so callers read members of whatever was stored
    /// without casting, with binding checked only at run time.
    /// </summary>
    public class Base : NotifyChangedProperty
    {
        #region Private Properties

        private string _ref;
        private object _value;

        #endregion

        #region Public Properties
        [JsonProperty("ref")]
        public string Ref
        {
            get => _ref;
            set
            {
                _ref = value;
                OnPropertyChanged(nameof(Ref));
            }
        }
        [JsonProperty("value")]
        public dynamic Value
        {
            get => _value;
            set
            {
                _value = value;
                OnPropertyChanged(nameof(Value));
            }
        }
        #endregion
    }
    public class Content : Base
    {
        #region Private Properties

        private string _name;
        private Style _style;

        #endregion

        #region Public Properties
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
        [JsonProperty("style", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Style Style
        {
            get => _style;
            set
            {
                _style = value;
                OnPropertyChanged(nameof(Style));
            }
        }
        #endregion
    }
    public class Media : Base
    {
        #region Private Properties

        private string _type;
        private string _valueType;
        private List<Content> _content;
        private Style _style;

        #endregion

        #region Public Properties
        [JsonProperty("type")]
        public string Type
        {
            get => _type;
            set
            {
                _type = value;
                OnPropertyChanged(nameof(Type));
            }
        }
        [JsonProperty("valuetype")]
        public string ValueType
        {
            get => _valueType;
            set
            {
                _valueType = value;
                OnPropertyChanged(nameof(ValueType));
            }
        }
        [JsonProperty("content", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<Content> Content
        {
            get => _content;
            set
            {
                _content = value;
                OnPropertyChanged(nameof(Content));
            }
        }
        [JsonProperty("style", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Style Style
        {
            get => _style;
            set
            {
                _style = value;
                OnPropertyChanged(nameof(Style));
            }
        }

        #endregion
    }
    public class Action : Base
    {
        #region Private Properties

        private string _target;
        private List<Property> _properties;

        #endregion

        #region Public Properties
        [JsonProperty("target")]
        public string Target
        {
            get => _target;
            set
            {
                _target = value;
                OnPropertyChanged(nameof(Target));
            }
        }
        [JsonProperty("properties", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<Property> Properties
        {
            get => _properties;
            set
            {
                _properties = value;
                OnPropertyChanged(nameof(Properties));
            }
        }
        #endregion
    }
    /// <summary>
    /// Adds no members, so a Property is just a ref and value pair.
    /// </summary>
    public class Property : Base
    {

    }
    /// <summary>
    /// Every member uses DefaultValueHandling.Ignore, so a Style with nothing set writes none of
    /// these keys. Children nests further Style objects, and its JSON key is "Children" with a
    /// capital C, unlike the lowercase keys of the other members.
    /// </summary>
    public class Style : NotifyChangedProperty
    {
        #region Private Properties

        private string _id;
        private Fill _foreground;
        private Fill _background;
        private Fill _text;
        private Alignment? _horizontal;
        private Border _border;
        private List<Style> _children;

        #endregion

        #region Public Properties
        [JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Id
        {
            get => _id;
            set
            {
                _id = value;
                OnPropertyChanged(nameof(Id));
            }
        }
        [JsonProperty("foreground", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Fill Foreground
        {
            get => _foreground;
            set
            {
                _foreground = value;
                OnPropertyChanged(nameof(Foreground));
            }
        }
        [JsonProperty("background", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Fill Background
        {
            get => _background;
            set
            {
                _background = value;
                OnPropertyChanged(nameof(Background));
            }
        }
        [JsonProperty("text", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Fill Text
        {
            get => _text;
            set
            {
                _text = value;
                OnPropertyChanged(nameof(Text));
            }
        }
        [JsonProperty("horizontal", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Alignment? Horizontal
        {
            get => _horizontal;
            set
            {
                _horizontal = value;
                OnPropertyChanged(nameof(Horizontal));
            }
        }
        [JsonProperty("border", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Border Border
        {
            get => _border;
            set
            {
                _border = value;
                OnPropertyChanged(nameof(Border));
            }
        }
        [JsonProperty("Children", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<Style> Children
        {
            get => _children;
            set
            {
                _children = value;
                OnPropertyChanged(nameof(Children));
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Builds CSS declarations for this style. Only Format.InlineCss is handled, and it returns
        /// a StringBuilder; any other Format returns null. Properties are read by reflection, null
        /// values are skipped, and each recognised name appends one declaration.
        /// </summary>
        public dynamic Standardise(Format Format)
        {
            dynamic result = null;

            switch (Format)
            {
                case Format.InlineCss:
                    result = new System.Text.StringBuilder();

                    // GetType() gives the runtime type, so properties declared by a subclass are
                    // visited too.
                    foreach (var property in GetType().GetProperties())
                    {
                        dynamic value = property.GetValue(this);

                        if (value != null)
                        {
                            // Fill and Border are cast out up front so the cases below can read
                            // their colour lists. Each stays null when the value is of another
                            // type.
                            Fill fill = null;

                            if (value is Fill)
                                fill = (Fill)value;

                            Border border = null;

                            if (value is Border)
                                border = (Border)value;

                            // Matching is done on the lowercased property name.
                            switch (property.Name.ToLower())
                            {
                                // The id and foreground cases add nothing. Children has no case at
                                // all, so nested styles contribute no CSS here.
                                case "id":
                                    break;
                                case "background":
                                    // Only the first colour is used: a Background Colour of
                                    // ["#fff", "#eee"] appends background-color:#fff;.
                                    result.Append("background-color:" + fill.Colour[0] + ";");
                                    break;
                                case "foreground":
                                    break;
                                case "text":
                                    // Text maps to the CSS color property, again taking only
                                    // Colour[0].
                                    result.Append("color:" + fill.Colour[0] + ";");
                                    break;
                                case "border":
                                    // Width is written in pixels with the first border colour:
                                    // Width 2 and Colour ["#ccc"] give border:2px solid #ccc;.
                                    // Radius is not used.
                                    result.Append(string.Format("border:{0}px solid {1};",border.Width,border.Colour[0]));
                                    break;
                                case "horizontal":
                                    // Writes the ToString text of the Alignment value after
                                    // text-align:.
                                    result.Append("text-align:" + value.ToString() + ";");
                                    break;
                                case "ResizeFit":
                                    result.Append("object-fit:" + value.ToString() + ";");
                                    break;
                                case "ResizePosition":
                                    result.Append("object-position:" + value.ToString() + ";");
                                    break;
                            }
                        }
                    }

                    break;
            }

            // For a Style with Text Colour ["#000"] and Background Colour ["#fff"], the builder
            // holds both color:#000; and background-color:#fff;. They appear in the order
            // GetProperties returns the properties.
            return result;
        }
        #endregion
    }
    /// <summary>
    /// Colour is a list of strings, and Standardise reads only index 0.
    /// </summary>
    public class Fill : NotifyChangedProperty
    {
        #region Private Properties

        private List<string> _colour;

        #endregion

        #region Public Properties
        [JsonProperty("colour")]
        public List<string> Colour
        {
            get => _colour;
            set
            {
                _colour = value;
                OnPropertyChanged(nameof(Colour));
            }
        }
        #endregion
    }
    /// <summary>
    /// Radius and Width are shorts with no DefaultValueHandling, so both are written even when 0.
    /// </summary>
    public class Border : NotifyChangedProperty
    {
        #region Private Properties

        private List<string> _colour;
        private short _radius;
        private short _width;

        #endregion
        #region Public Properties
        [JsonProperty("colour")]
        public List<string> Colour
        {
            get => _colour;
            set
            {
                _colour = value;
                OnPropertyChanged(nameof(Colour));
            }
        }
        [JsonProperty("radius")]
        public short Radius
        {
            get => _radius;
            set
            {
                _radius = value;
                OnPropertyChanged(nameof(Radius));
            }
        }
        [JsonProperty("width")]
        public short Width
        {
            get => _width;
            set
            {
                _width = value;
                OnPropertyChanged(nameof(Width));
            }
        }
        #endregion
    }
}
