/*
 * Describes one node in a hierarchy beneath a site. It holds the node's own id and position, the
 * parent position, the owning site and its position, the division, and the node's children. Parent
 * and child links are lists of int ids, alongside a separate ChildCount integer. Every setter
 * stores the value and then calls OnPropertyChanged with the property name, and every property
 * maps to a camelCase key through JsonProperty.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.Admin
{
    public class BelowSiteHierarchy : NotifyChangedProperty
    {

        private int _id = default(int);
        /// <summary>
        /// ParentId is a list, so one node can name several parents; the singular name does not
        /// mean a single value. The list starts null when the JSON omits 'parentId'.
        /// </summary>
        private List<int> _parentId = default(List<int>);
        private int _multiId = default(int);
        /// <summary>
        /// Position ids come at three levels, each paired with a description string: PositionId for
        /// this node, ParentPositionId for the parent and SitePositionId for the site.
        /// </summary>
        private int _positionId = default(int);
        private string _positionDescription = default(string);
        private int _parentPositionId = default(int);
        private string _parentPositionDescription = default(string);
        /// <summary>
        /// SiteId and DivisionId are plain ints defaulting to 0. A node whose JSON lacks 'siteId'
        /// therefore reads as site 0 rather than as having no site.
        /// </summary>
        private int _siteId = default(int);
        private string _siteName = default(string);
        private int _sitePositionId = default(int);
        private string _sitePositionDescription = default(string);
        private int _divisionId = default(int);
        private string _divisionDescription = default(string);
        /// <summary>
        /// ChildCount is stored independently of ChildIds, and nothing here recomputes one from the
        /// other. A payload with childCount 3 and two childIds keeps both values as sent.
        /// </summary>
        private int _childCount = default(int);
        /// <summary>
        /// Like ParentId, ChildIds starts null. Edits made to the list in place raise no change
        /// notification; only assigning a new list through the setter does.
        /// </summary>
        private List<int> _childIds = default(List<int>);


        [JsonProperty("id")]
        public int Id
        {
            get { return _id; }
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        [JsonProperty("parentId")]
        public List<int> ParentId
        {
            get { return _parentId; }
            set
            {
                _parentId = value;
                OnPropertyChanged("ParentId");
            }
        }

        [JsonProperty("multiId")]
        public int MultiId
        {
            get { return _multiId; }
            set
            {
                _multiId = value;
                OnPropertyChanged("MultiId");
            }
        }

        [JsonProperty("positionId")]
        public int PositionId
        {
            get { return _positionId; }
            set
            {
                _positionId = value;
                OnPropertyChanged("PositionId");
            }
        }

        [JsonProperty("positionDescription")]
        public string PositionDescription
        {
            get { return _positionDescription; }
            set
            {
                _positionDescription = value;
                OnPropertyChanged("PositionDescription");
            }
        }

        [JsonProperty("parentPositionId")]
        public int ParentPositionId
        {
            get { return _parentPositionId; }
            set
            {
                _parentPositionId = value;
                OnPropertyChanged("ParentPositionId");
            }
        }

        [JsonProperty("parentPositionDescription")]
        public string ParentPositionDescription
        {
            get { return _parentPositionDescription; }
            set
            {
                _parentPositionDescription = value;
                OnPropertyChanged("ParentPositionDescription");
            }
        }

        [JsonProperty("siteId")]
        public int SiteId
        {
            get { return _siteId; }
            set
            {
                _siteId = value;
                OnPropertyChanged("SiteId");
            }
        }

        [JsonProperty("siteName")]
        public string SiteName
        {
            get { return _siteName; }
            set
            {
                _siteName = value;
                OnPropertyChanged("SiteName");
            }
        }

        [JsonProperty("sitePositionId")]
        public int SitePositionId
        {
            get { return _sitePositionId; }
            set
            {
                _sitePositionId = value;
                OnPropertyChanged("SitePositionId");
            }
        }

        [JsonProperty("sitePositionDescription")]
        public string SitePositionDescription
        {
            get { return _sitePositionDescription; }
            set
            {
                _sitePositionDescription = value;
                OnPropertyChanged("SitePositionDescription");
            }
        }

        [JsonProperty("divisionId")]
        public int DivisionId
        {
            get { return _divisionId; }
            set
            {
                _divisionId = value;
                OnPropertyChanged("DivisionId");
            }
        }

        [JsonProperty("divisionDescription")]
        public string DivisionDescription
        {
            get { return _divisionDescription; }
            set
            {
                _divisionDescription = value;
                OnPropertyChanged("DivisionDescription");
            }
        }

        [JsonProperty("childCount")]
        public int ChildCount
        {
            get { return _childCount; }
            set
            {
                _childCount = value;
                OnPropertyChanged("ChildCount");
            }
        }

        [JsonProperty("childIds")]
        public List<int> ChildIds
        {
            get { return _childIds; }
            set
            {
                _childIds = value;
                OnPropertyChanged("ChildIds");
            }
        }

    }
}
