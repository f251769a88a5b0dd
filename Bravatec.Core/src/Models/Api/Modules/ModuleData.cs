/*
 * Defines the data attached to a module. Courses and Resources each implement IModuleData and
 * carry a nullable Id auto-property plus one list: CourseList of Course objects, or ResourceList
 * of Resource objects. Each Course in turn holds lists of media, Details name/value pairs,
 * accreditation strings and Programme links, so a "courselist" JSON array nests three levels deep.
 * Apart from the two Id auto-properties, every property setter stores its value and calls
 * OnPropertyChanged with its own name, and every JsonProperty uses NullValueHandling.Ignore,
 * dropping nulls on write and skipping them on read.
 */
using Bravatec.Core.Interfaces.Api;
using Bravatec.Core.Interfaces.Api.Modules;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Bravatec.Core.Models.Api.Modules
{
    /// <summary>
    /// Courses related to a module.
    /// </summary>
    public class Courses : NotifyChangedProperty, IModuleData
    {
        /// <summary>
        /// A plain auto-property with no JsonProperty or notification, so Newtonsoft binds it by
        /// the name Id and assigning it calls nothing.
        /// </summary>
        public long? Id { get; set; }

        /// <summary>
        /// Stays null, not empty, when "courselist" is missing or null, so a loop over it needs a
        /// null check.
        /// </summary>
        private List<Course> _CourseList;
        [JsonProperty("courselist", NullValueHandling = NullValueHandling.Ignore)]
        public List<Course> CourseList
        {
            get { return _CourseList;  }
            set { _CourseList = value; OnPropertyChanged("CourseList"); }
        }
    }

    /// <summary>
    /// A Course object that is tied to a <see cref="Courses"/> list.
    /// </summary>
    public class Course : NotifyChangedProperty
    {
        private long _Id;
        private int _Type_Id;
        private string _Title;
        private string _Description;
        private List<Campus.List.Media> _Media;
        private List<Details> _Details;
        private int? _CourseProgress;
        private Enums.Api.Courses.Status _Status;
        private bool _Assigned;
        private List<string> _Accreditations;
        private List<Programme> _Programme;

        /// <summary>
        /// A non-nullable long, unlike the nullable Id of Details and the IItem models, so a
        /// missing "id" reads as 0; Course does not implement IItem.
        /// </summary>
        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public long Id
        {
            get { return _Id; }
            set
            {
                _Id = value;
                OnPropertyChanged("Id");
            }
        }

        /// <summary>
        /// Type_Id is a raw int from "type_id", while Status below is a typed enum; nothing here
        /// converts one into the other.
        /// </summary>
        [JsonProperty("type_id", NullValueHandling = NullValueHandling.Ignore)]
        public int Type_Id
        {
            get { return _Type_Id; }
            set
            {
                _Type_Id = value;
                OnPropertyChanged("Type_Id");
            }
        }

        [JsonProperty("title", NullValueHandling = NullValueHandling.Ignore)]
        public string Title
        {
            get { return _Title; }
            set
            {
                _Title = value;
                OnPropertyChanged("Title");
            }
        }

        [JsonProperty("description", NullValueHandling = NullValueHandling.Ignore)]
        public string Description
        {
            get { return _Description; }
            set
            {
                _Description = value;
                OnPropertyChanged("Description");
            }
        }

        [JsonProperty("media", NullValueHandling = NullValueHandling.Ignore)]
        public List<Campus.List.Media> Media
        {
            get { return _Media; }
            set
            {
                _Media = value;
                OnPropertyChanged("Media");
            }
        }

        [JsonProperty("details", NullValueHandling = NullValueHandling.Ignore)]
        public List<Details> Details
        {
            get { return _Details; }
            set
            {
                _Details = value;
                OnPropertyChanged("Details");
            }
        }

        /// <summary>
        /// Nullable, so a course with no progress value keeps null rather than 0 and is left out of
        /// written JSON.
        /// </summary>
        [JsonProperty("courseProgress", NullValueHandling = NullValueHandling.Ignore)]
        public int? CourseProgress
        {
            get { return _CourseProgress; }
            set
            {
                _CourseProgress = value;
                OnPropertyChanged("CourseProgress");
            }
        }

        /// <summary>
        /// Newtonsoft writes this enum as its number unless a StringEnumConverter is configured; an
        /// absent key leaves the enum's zero value.
        /// </summary>
        [JsonProperty("status", NullValueHandling = NullValueHandling.Ignore)]
        public Enums.Api.Courses.Status Status
        {
            get { return _Status; }
            set
            {
                _Status = value;
                OnPropertyChanged("Status");
            }
        }

        /// <summary>
        /// A plain bool, so Ignore never drops it, and a missing "assigned" leaves false.
        /// </summary>
        [JsonProperty("assigned", NullValueHandling = NullValueHandling.Ignore)]
        public bool Assigned
        {
            get { return _Assigned; }
            set
            {
                _Assigned = value;
                OnPropertyChanged("Assigned");
            }
        }

        /// <summary>
        /// A list of bare strings, with no ids attached to the accreditations.
        /// </summary>
        [JsonProperty("accreditations", NullValueHandling = NullValueHandling.Ignore)]
        public List<string> Accreditations
        {
            get { return _Accreditations; }
            set
            {
                _Accreditations = value;
                OnPropertyChanged("Accreditations");
            }
        }

        /// <summary>
        /// The property shares its name with the Programme class; List&lt;Programme&gt; still names
        /// the class, because C# resolves a name in a type position to the type.
        /// </summary>
        [JsonProperty("programme", NullValueHandling = NullValueHandling.Ignore)]
        public List<Programme> Programme
        {
            get { return _Programme; }
            set
            {
                _Programme = value;
                OnPropertyChanged("Programme");
            }
        }



    }

    /// <summary>
    /// A details object tied to a course. <see cref="Courses"/>
    /// </summary>
    public class Details : NotifyChangedProperty, IItem
    {
        /// <summary>
        /// Unlike Course, Details implements IItem with a nullable Id, so an entry keeps null when
        /// "id" is absent.
        /// </summary>
        private long? _Id;
        private string _Name;
        private string _value;

        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public long? Id
        {
            get { return _Id; }
            set
            {
                _Id = value;
                OnPropertyChanged("Id");

            }
        }

        [JsonProperty("name", NullValueHandling = NullValueHandling.Ignore)]
        public string Name
        {
            get { return _Name; }
            set
            {
                _Name = value;
                OnPropertyChanged("Name");

            }
        }

        [JsonProperty("value", NullValueHandling = NullValueHandling.Ignore)]
        public string Value
        {
            get { return _value; }
            set
            {
                _value = value;
                OnPropertyChanged("Value");

            }
        }

    }

    /// <summary>
    /// Links a course to a parent through Parent_id, with a Contributor flag; both are value types,
    /// so a missing key leaves 0 or false, and Ignore never drops them on write.
    /// </summary>
    public class Programme : NotifyChangedProperty
    {
        private long _parent_id;
        private bool _Contributor;

        [JsonProperty("parent_id", NullValueHandling = NullValueHandling.Ignore)]
        public long Parent_id
        {
            get { return _parent_id; }
            set
            {
                _parent_id = value;
                OnPropertyChanged("Parent_id");

            }
        }

        /// <summary>
        /// The key "Contributor" keeps a capital C, unlike "parent_id"; Newtonsoft still matches
        /// other casings on read because its property lookup falls back to a case-insensitive
        /// match.
        /// </summary>
        [JsonProperty("Contributor", NullValueHandling = NullValueHandling.Ignore)]
        public bool Contributor
        {
            get { return _Contributor; }
            set
            {
                _Contributor = value;
                OnPropertyChanged("Contributor");

            }
        }
    }

    /// <summary>
    /// List of resources that are derived from a module
    /// </summary>
    public class Resources : NotifyChangedProperty, IModuleData
    {
        /// <summary>
        /// Int64? is the same type as the long? used by Courses.Id; like that one, it is a bare
        /// auto-property with no JSON key or notification.
        /// </summary>
        public Int64? Id { get; set; }

        /// <summary>
        /// Null, not empty, when "resourcelist" is missing or null.
        /// </summary>
        private List<Resource> _ResourceList;
        [JsonProperty("resourcelist", NullValueHandling = NullValueHandling.Ignore)]
        public List<Resource> ResourceList
        {
            get { return _ResourceList; }
            set { _ResourceList = value; OnPropertyChanged("ResourceList"); }
        }
    }

    /// <summary>
    /// A resource tied to a module.
    /// </summary>
    public class Resource : NotifyChangedProperty
    {
        /// <summary>
        /// ResourceId is a decimal, while ThumbnailResourceId below is an int, so a thumbnail
        /// reference read from JSON must fit in 32 bits and cannot take a fraction.
        /// </summary>
        private decimal _ResourceId;
        [JsonProperty("resourceId", NullValueHandling = NullValueHandling.Ignore)]
        public decimal ResourceId
        {
            get { return _ResourceId; }
            set { _ResourceId = value; OnPropertyChanged("ResourceId"); }
        }

        private string _ResourceType;
        [JsonProperty("resourceType", NullValueHandling = NullValueHandling.Ignore)]
        public string ResourceType
        {
            get { return _ResourceType; }
            set { _ResourceType = value; OnPropertyChanged("ResourceType"); }
        }

        private string _FileName;
        [JsonProperty("fileName", NullValueHandling = NullValueHandling.Ignore)]
        public string FileName
        {
            get { return _FileName; }
            set { _FileName = value; OnPropertyChanged("FileName"); }
        }

        private int _ThumbnailResourceId;
        [JsonProperty("thumbnailResourceId", NullValueHandling = NullValueHandling.Ignore)]
        public int ThumbnailResourceId
        {
            get { return _ThumbnailResourceId; }
            set { _ThumbnailResourceId = value; OnPropertyChanged("ThumbnailResourceId"); }
        }

        private string _Description;
        [JsonProperty("description", NullValueHandling = NullValueHandling.Ignore)]
        public string Description
        {
            get { return _Description; }
            set { _Description = value; OnPropertyChanged("Description"); }
        }

        private string _Category;
        [JsonProperty("category", NullValueHandling = NullValueHandling.Ignore)]
        public string Category
        {
            get { return _Category; }
            set { _Category = value; OnPropertyChanged("Category"); }
        }

        private string _AzureUrl;
        [JsonProperty("azureUrl", NullValueHandling = NullValueHandling.Ignore)]
        public string AzureUrl
        {
            get { return _AzureUrl; }
            set { _AzureUrl = value; OnPropertyChanged("AzureUrl"); }
        }
    }
}
