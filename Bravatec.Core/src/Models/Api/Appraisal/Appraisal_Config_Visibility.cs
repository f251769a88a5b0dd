/*
 * Records one visibility setting for an appraisal as a JSON-mapped, change-notifying model. It
 * holds the object it applies to (by id and type id), the appraisal and config type it belongs to,
 * a user-group name, a member count, a title and two nullable byte flags. None of its JSON
 * attributes sets null or default handling. Under default serializer settings every member is
 * therefore written, nulls included.
 */
using Bravatec.Core.Models.Api.User;
using Newtonsoft.Json;
using Bravatec.Core.Interfaces.Api;

namespace Bravatec.Core.Models.Api.Appraisal
{
    public class Appraisal_Config_Visibility : NotifyChangedProperty, IItem
    {

        private long? _id;
        /// <summary>
        /// ObjectId, ObjectTypeId, AppraisalId, ConfigTypeId and MemberCount are non-nullable. A
        /// payload that lacks one of them leaves it at 0, which looks the same as an explicit 0. A
        /// JSON null for one of them cannot be converted and makes reading fail.
        /// </summary>
        private long _objectid;
        private int _objecttypeid;
        private long _appraisalid;
        private int _configtypeid;
        private string _usergroupname;
        private int _membercount;
        private string _title;
        /// <summary>
        /// HasManager and HasLineManager can hold null or any byte from 0 to 255, and nothing here
        /// limits them to particular values.
        /// </summary>
        private byte? _hasmanager;
        private byte? _haslinemanager;

        [JsonProperty("id")]
        public long? Id
        {
            get { return _id; }
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }
        [JsonProperty("objectid")]
        public long ObjectId
        {
            get { return _objectid; }
            set
            {
                _objectid = value;
                OnPropertyChanged("ObjectId");
            }
        }
        [JsonProperty("objecttypeid")]
        public int ObjectTypeId
        {
            get { return _objecttypeid; }
            set
            {
                _objecttypeid = value;
                OnPropertyChanged("ObjectTypeId");
            }
        }
        [JsonProperty("appraisalid")]
        public long AppraisalId
        {
            get { return _appraisalid; }
            set
            {
                _appraisalid = value;
                OnPropertyChanged("AppraisalId");
            }
        }
        [JsonProperty("configtypeid")]
        public int ConfigTypeId
        {
            get { return _configtypeid; }
            set
            {
                _configtypeid = value;
                OnPropertyChanged("ConfigTypeId");
            }
        }
        [JsonProperty("usergroupname")]
        public string UserGroupName
        {
            get { return _usergroupname; }
            set
            {
                _usergroupname = value;
                OnPropertyChanged("UserGroupName");
            }
        }
        [JsonProperty("membercount")]
        public int MemberCount
        {
            get { return _membercount; }
            set
            {
                _membercount = value;
                OnPropertyChanged("MemberCount");
            }
        }
        [JsonProperty("title")]
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        [JsonProperty("hasmanager")]
        public byte? HasManager
        {
            get { return _hasmanager; }
            set
            {
                _hasmanager = value;
                OnPropertyChanged("HasManager");
            }
        }

        [JsonProperty("haslinemanager")]
        public  byte? HasLineManager
        {
            get { return _haslinemanager; }
            set
            {
                _haslinemanager = value;
                OnPropertyChanged("HasLineManager");
            }
        }
    }
}
