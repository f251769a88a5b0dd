/*
 * Holds a report permission record: an id, FromObjectId and FromObjectTypeId values and a
 * ReportScope. Each setter raises OnPropertyChanged after storing the value.
 */
using Bravatec.Core;
using Bravatec.Core.Enums.Api.Campus;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Report
{
    public class ObjectPermission : NotifyChangedProperty
    {
        private long _id;
        private long _fromObjectId;
        private long _fromObjectTypeId;
        private ReportScope _scope;

        /// <summary>
        /// No property here carries a JsonProperty attribute, so JSON names and null handling come
        /// from the serializer's contract resolver and settings.
        /// </summary>
        public long Id
        {
            get { return _id; }
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        public long FromObjectId
        {
            get { return _fromObjectId; }
            set
            {
                _fromObjectId = value;
                OnPropertyChanged("FromObjectId");
            }
        }

        public long FromObjectTypeId
        {
            get { return _fromObjectTypeId; }
            set
            {
                _fromObjectTypeId = value;
                OnPropertyChanged("FromObjectTypeId");
            }
        }

        /// <summary>
        /// Scope is a ReportScope enum; whether it is written as a number or a name depends on the
        /// serializer's converters.
        /// </summary>
        public ReportScope Scope
        {
            get { return _scope; }
            set
            {
                _scope = value;
                OnPropertyChanged("Scope");
            }
        }
    }
}
