/*
 * Holds one pathway group's JSON fields as properties that store a backing field and then call
 * OnPropertyChanged with the property's name on every assignment, whether or not the value
 * changed.
 */
using System;

namespace Bravatec.Core.Models.Api.Pathway
{
    /// <summary>
    /// Group attached to a pathway. PathwayId is an int here, while PathwayFolder.Pathway_Id is a
    /// long.
    /// </summary>
    public class PathwayGroup : Base
    {
        private int _pathwayId;
        private bool _isUserMember;
        private Int32 _group_Id;

        [Newtonsoft.Json.JsonProperty("pathwayId")]
        public int PathwayId
        {
            get { return _pathwayId; }
            set
            {
                _pathwayId = value;
                // The name is passed as a literal string, so renaming the property means changing
                // it here too.
                OnPropertyChanged("PathwayId");
            }
        }

        [Newtonsoft.Json.JsonProperty("isUserMember")]
        public bool IsUserMember
        {
            get { return _isUserMember; }
            set
            {
                _isUserMember = value;
                OnPropertyChanged("IsUserMember");
            }
        }

        /// <summary>
        /// Group_Id is separate from the Id inherited from Base.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("group_Id")]
        public Int32 Group_Id { get { return _group_Id; } set { _group_Id = value; OnPropertyChanged("Group_Id"); } }

        /// <summary>
        /// Is_Member and IsUserMember are separate flags under different JSON keys, and neither
        /// setter updates the other.
        /// </summary>
        private bool _is_Member;
        private int _pathway_Group_Id;

        [Newtonsoft.Json.JsonProperty("is_Member")]
        public bool Is_Member { get { return _is_Member; } set { _is_Member = value; OnPropertyChanged("Is_Member"); } }

        /// <summary>
        /// Maps the "pathway_Group_Id" key, which is distinct from the "pathwayId" key read into
        /// PathwayId.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("pathway_Group_Id")]
        public int Pathway_Group_Id { get { return _pathway_Group_Id; } set { _pathway_Group_Id = value; OnPropertyChanged("Pathway_Group_Id"); } }
    }
}
