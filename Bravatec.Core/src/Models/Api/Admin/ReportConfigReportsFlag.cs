/*
 * Holds one boolean setting for a report, identified by a long id, a report id and a key id. It
 * has no JsonProperty attributes, so the JSON keys are the property names. Each setter stores and
 * then calls OnPropertyChanged with the property name.
 */
namespace Bravatec.Core.Models.Api.Admin
{
    public class ReportConfigReportsFlag : NotifyChangedProperty
    {
        private long _id;
        private int _reportId;
        private int _keyId;
        /// <summary>
        /// Defaults to false, so a flag read from JSON without a Value key counts as off.
        /// </summary>
        private bool _value;

        public long Id
        {
            get => _id; 
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        public int ReportId
        {
            get => _reportId; 
            set
            {
                _reportId = value;
                OnPropertyChanged("ReportId");
            }
        }

        public int KeyId
        {
            get => _keyId; 
            set
            {
                _keyId = value;
                OnPropertyChanged("KeyId");
            }
        }

        public bool Value
        {
            get => _value; 
            set
            {
                _value = value;
                OnPropertyChanged("Value");
            }
        }
    }
}
