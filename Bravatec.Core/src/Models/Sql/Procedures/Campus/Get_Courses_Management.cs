/*
 * Holds one course management entry in change-notifying properties, each setter storing its value
 * and then naming the property to the inherited OnPropertyChanged. No JsonProperty attributes are
 * applied, so Newtonsoft writes the C# property names as keys and matches incoming keys to them
 * case-insensitively.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Procedures.Campus
{
    public class Get_Courses_Management : NotifyChangedProperty
    {

        #region Variables

        private int _id;
        public int Id
        {
            get { return _id; }
            set { _id = value; OnPropertyChanged("Id"); }
        }

        private string _description;
        public string Description
        {
            get { return _description; }
            set { _description = value; OnPropertyChanged("Description"); }
        }

        private int _tableid;
        /// <summary>
        /// The backing field is _tableid in lower case while the property and the notified name are
        /// TableId; Newtonsoft writes the key as TableId.
        /// </summary>
        public int TableId
        {
            get { return _tableid; }
            set { _tableid = value; OnPropertyChanged("TableId"); }
        }

        private int? _orderId;
        /// <summary>
        /// The only nullable value here, so a null order stays distinct from 0.
        /// </summary>
        public int? OrderId
        {
            get { return _orderId; }
            set { _orderId = value; OnPropertyChanged("OrderId"); }
        }

        private string _iconUrl;
        public string IconUrl
        {
            get { return _iconUrl; }
            set { _iconUrl = value; OnPropertyChanged("IconUrl"); }
        }

        private string _launchUrl;
        public string LaunchUrl
        {
            get { return _launchUrl; }
            set { _launchUrl = value; OnPropertyChanged("LaunchUrl"); }
        }

        private bool _editable;
        /// <summary>
        /// Editable and Package are non-nullable bools, so an absent key leaves false and a JSON
        /// null makes deserialisation throw.
        /// </summary>
        public bool Editable
        {
            get { return _editable; }
            set { _editable = value; OnPropertyChanged("Editable"); }
        }

        private bool _package;
        public bool Package
        {
            get { return _package; }
            set { _package = value; OnPropertyChanged("Package"); }
        }
        #endregion

    }
}
