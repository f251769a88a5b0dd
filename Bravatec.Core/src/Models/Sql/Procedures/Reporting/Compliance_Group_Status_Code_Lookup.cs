/*
 * Lookup row pairing an id and a description with a reporting status id; every property uses
 * NullValueHandling.Ignore, and each setter stores the value and then calls OnPropertyChanged.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Procedures.Reporting
{
    public class Compliance_Group_Status_Code_Lookup : NotifyChangedProperty
    {
        #region Variables

        private long _id;
        private string _description;
        private long _reportingstatusid;

        #endregion

        #region Properties

        /// <summary>
        /// A long under Ignore: a JSON null is skipped, leaving 0 on a new object, and on writing a
        /// long is never null, so it is always emitted.
        /// </summary>
        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public long Id
        {
            get => _id;
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        [JsonProperty("description", NullValueHandling = NullValueHandling.Ignore)]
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
        /// Reporting_Status_Id binds to "reportingstatusid"; the notification sends the property
        /// name, not the key.
        /// </summary>
        [JsonProperty("reportingstatusid", NullValueHandling = NullValueHandling.Ignore)]
        public long Reporting_Status_Id
        {
            get => _reportingstatusid;
            set
            {
                _reportingstatusid = value;
                OnPropertyChanged("Reporting_Status_Id");
            }
        }
        #endregion
    }
}
