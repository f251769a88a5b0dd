/*
 * Holds one audit-trail entry: the multi user and audit ids, the parent and item ids, the table
 * and column changed, the new and old values, the kind of change, when it happened, and creator,
 * database user and dataset ids. Newtonsoft.Json maps each property to the JsonProperty key of the
 * same name. Every setter assigns its field and then calls OnPropertyChanged with the property
 * name. No setter converts or checks anything.
 */
using System;
using Newtonsoft.Json;


namespace Bravatec.Core.Models.Api.Admin
{

    public class MIRIVOAuditTrail : NotifyChangedProperty
    {
        private int _multiUserId;
        private int _auditTrailId;
        private int _parentItemId;
        private int _itemId;
        /// <summary>
        /// TableName and ColumnName are plain strings; nothing here checks them against any list of
        /// tables or columns.
        /// </summary>
        private string _tableName;
        private string _columnName;
        /// <summary>
        /// NewValue and OldValue are strings whatever the type of the column named in ColumnName,
        /// so a number or a date arrives as text and any conversion is left to the reader; either
        /// may be null.
        /// </summary>
        private string _newValue;
        private string _oldValue;
        /// <summary>
        /// ChangeType is free text with no enforced set of values.
        /// </summary>
        private string _changeType;
        /// <summary>
        /// ChangeDate holds a DateTime while ChangeDate_Time holds a separate string; neither is
        /// derived from the other here, so setting one leaves the other unchanged. ChangeDate is
        /// non-nullable and stays at DateTime.MinValue if the JSON omits it.
        /// </summary>
        private DateTime _changeDate;
        private string _changeDate_Time;
        /// <summary>
        /// Create_Id, Database_User_Id and Dataset_Id are ints that read as 0 when the JSON leaves
        /// them out.
        /// </summary>
        private int _create_Id;
        private int _database_User_Id;
        private int _dataset_Id;

        [JsonProperty("MultiUserId")]
        public int MultiUserId
        {
            get => _multiUserId; 
            set
            {
                _multiUserId = value;
                OnPropertyChanged("MultiUserId");
            }
        }

        [JsonProperty("AuditTrailId")]
        public int AuditTrailId
        {
            get => _auditTrailId; 
            set
            {
                _auditTrailId = value;
                OnPropertyChanged("AuditTrailId");
            }
        }

        [JsonProperty("ParentItemId")]
        public int ParentItemId
        {
            get => _parentItemId; 
            set
            {
                _parentItemId = value;
                OnPropertyChanged("ParentItemId");
            }
        }

        [JsonProperty("ItemId")]
        public int ItemId
        {
            get => _itemId; 
            set
            {
                _itemId = value;
                OnPropertyChanged("ItemId");
            }
        }

        [JsonProperty("TableName")]
        public string TableName
        {
            get => _tableName; 
            set
            {
                _tableName = value;
                OnPropertyChanged("TableName");
            }
        }

        [JsonProperty("ColumnName")]
        public string ColumnName
        {
            get => _columnName; 
            set
            {
                _columnName = value;
                OnPropertyChanged("ColumnName");
            }
        }

        [JsonProperty("NewValue")]
        public string NewValue
        {
            get => _newValue; 
            set
            {
                _newValue = value;
                OnPropertyChanged("NewValue");
            }
        }

        [JsonProperty("OldValue")]
        public string OldValue
        {
            get => _oldValue; 
            set
            {
                _oldValue = value;
                OnPropertyChanged("OldValue");
            }
        }

        [JsonProperty("ChangeType")]
        public string ChangeType
        {
            get => _changeType; 
            set
            {
                _changeType = value;
                OnPropertyChanged("ChangeType");
            }
        }

        [JsonProperty("ChangeDate")]
        public DateTime ChangeDate
        {
            get => _changeDate; 
            set
            {
                _changeDate = value;
                OnPropertyChanged("ChangeDate");
            }
        }

        [JsonProperty("ChangeDate_Time")]
        public string ChangeDate_Time
        {
            get => _changeDate_Time; 
            set
            {
                _changeDate_Time = value;
                OnPropertyChanged("ChangeDate_Time");
            }
        }

        [JsonProperty("Create_Id")]
        public int Create_Id
        {
            get => _create_Id; 
            set
            {
                _create_Id = value;
                OnPropertyChanged("Create_Id");
            }
        }

        [JsonProperty("Database_User_Id")]
        public int Database_User_Id
        {
            get => _database_User_Id; 
            set
            {
                _database_User_Id = value;
                OnPropertyChanged("Database_User_Id");
            }
        }

        [JsonProperty("Dataset_Id")]
        public int Dataset_Id
        {
            get => _dataset_Id; 
            set
            {
                _dataset_Id = value;
                OnPropertyChanged("Dataset_Id");
            }
        }
    }
}
