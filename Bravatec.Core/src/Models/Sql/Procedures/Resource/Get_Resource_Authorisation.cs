/*
 * Ties an authorisation to a resource by id and resource type, with a description and an int
 * active value; each setter stores its value and then calls OnPropertyChanged with the property
 * name.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Procedures.Resource
{
    public class Get_Resource_Authorisation : NotifyChangedProperty
    {
        #region Variables
        private long _authorisationid;
        private string _description;
        private string _resourcetype;
        private decimal _resourceid;
        private int _active;
        #endregion

        #region Properties

        [JsonProperty("authorisationid")]
        public long AuthorisationId
        {
            get => _authorisationid;
            set
            {
                _authorisationid = value;
                OnPropertyChanged("AuthorisationId");
            }
        }

        [JsonProperty("description")]
        public string Description
        {
            get => _description;
            set
            {
                _description = value;
                OnPropertyChanged("Description");
            }
        }

        /// <summary>
        /// A string read from "resourcetype"; no values are checked here.
        /// </summary>
        [JsonProperty("resourcetype")]
        public string ResourceType
        {
            get => _resourcetype;
            set
            {
                _resourcetype = value;
                OnPropertyChanged("ResourceType");
            }
        }

        /// <summary>
        /// ResourceId is a decimal on "resource_id", while AuthorisationId is a long; comparing it
        /// with the long ResourceId in Get_ResourcesExport needs a conversion.
        /// </summary>
        [JsonProperty("resource_id")]
        public decimal ResourceId
        {
            get => _resourceid;
            set
            {
                _resourceid = value;
                OnPropertyChanged("ResourceId");
            }
        }

        /// <summary>
        /// An int rather than a bool, so callers decide which numbers count as active.
        /// </summary>
        [JsonProperty("active")]
        public int Active
        {
            get => _active;
            set
            {
                _active = value;
                OnPropertyChanged("Active");
            }
        }
        #endregion
    }
}
