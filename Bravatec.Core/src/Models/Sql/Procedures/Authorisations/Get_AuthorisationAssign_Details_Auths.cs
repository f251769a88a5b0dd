/*
 * Holds one authorisation definition row in change-notifying properties, each setter storing its
 * value and passing the property name to the inherited OnPropertyChanged. JsonProperty fixes the
 * lower-case, partly underscored keys that Newtonsoft reads and writes.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Procedures.Authorisations
{
    public class Get_AuthorisationAssign_Details_Auths : NotifyChangedProperty 
    {
        #region Variables

        private decimal _authorisationId;
        [JsonProperty("authorisationid")] public decimal AuthorisationId
        {
            get { return _authorisationId; }
            set { _authorisationId = value; OnPropertyChanged("AuthorisationId"); }
        }

        private decimal _authorisationGroupId;
        [JsonProperty("authorisationgroupid")] public decimal AuthorisationGroupId
        {
            get { return _authorisationGroupId; }
            set { _authorisationGroupId = value; OnPropertyChanged("AuthorisationGroupId"); }
        }

        private string _description;
        [JsonProperty("description")] public string Description
        {
            get { return _description; }
            set { _description = value; OnPropertyChanged("Description"); }
        }

        private int? _protected;
        /// <summary>
        /// Protected, AllowComments, ShowNAOption, DisplayOrder and Active are int? rather than
        /// bool, so callers must choose a rule for null. A lifted test like Active == 1 yields
        /// false for null, and sorting by DisplayOrder with the default comparer puts null entries
        /// first.
        /// </summary>
        [JsonProperty("protected")] public int? Protected
        {
            get { return _protected; }
            set { _protected = value; OnPropertyChanged("Protected"); }
        }

        private int? _allowComments;
        [JsonProperty("allowcomments")] public int? AllowComments
        {
            get { return _allowComments; }
            set { _allowComments = value; OnPropertyChanged("AllowComments"); }
        }

        private int? _showNAOption;
        [JsonProperty("shownaoption")] public int? ShowNAOption
        {
            get { return _showNAOption; }
            set { _showNAOption = value; OnPropertyChanged("ShowNAOption"); }
        }

        private int? _displayOrder;
        [JsonProperty("displayorder")] public int? DisplayOrder
        {
            get { return _displayOrder; }
            set { _displayOrder = value; OnPropertyChanged("DisplayOrder"); }
        }

        private int? _active;
        [JsonProperty("active")] public int? Active
        {
            get { return _active; }
            set { _active = value; OnPropertyChanged("Active"); }
        }

        private bool _manager_only;
        /// <summary>
        /// Non-nullable bool, so an absent key leaves it false and a JSON null makes Newtonsoft
        /// throw. Its key keeps the underscore, as Evidence_Required does.
        /// </summary>
        [JsonProperty("manager_only")] public bool Manager_Only
        {
            get { return _manager_only; }
            set { _manager_only = value; OnPropertyChanged("Manager_Only"); }
        }

        private string _evidence_required;
        /// <summary>
        /// A string, not a flag; this class does not interpret its contents.
        /// </summary>
        [JsonProperty("evidence_required")] public string Evidence_Required
        {
            get { return _evidence_required; }
            set { _evidence_required = value; OnPropertyChanged("Evidence_Required"); }
        }
        #endregion

    }
}
