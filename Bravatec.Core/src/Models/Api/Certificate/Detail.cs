/*
 * Certificate detail record linking a user and a user type id to an object identified by id and
 * TableType, plus a description and an optional pass date. The setters pass the property name to
 * OnPropertyChanged as a string literal, so renaming a property needs the literal renamed to
 * match.
 */
using Newtonsoft.Json;
using System;
using Bravatec.Core.Interfaces.Api;
using Bravatec.Core.Enums.Sql;

namespace Bravatec.Core.Models.Api.Certificate
{
    public class Detail : NotifyChangedProperty, IItem
    {
        #region Private Fields
        private long? _id;
        private long? _certificateid;
        /// <summary>
        /// User_Id and User_Type_Id are non-nullable, so an unset value is serialized as 0 rather
        /// than omitted.
        /// </summary>
        private long _user_id;
        private int _user_type_id;
        private long? _object_id;
        /// <summary>
        /// No converter attribute is set here, so under default Newtonsoft settings the TableType
        /// enum is written as its underlying number.
        /// </summary>
        private TableType _object_type;
        private string _description;
        private DateTime? _pass_date;
        #endregion
        #region Public Properties
        [JsonProperty("id")]
        public long? Id { get => _id; set { _id = value; OnPropertyChanged("Id"); } }
        [JsonProperty("certificateid")]
        public long? CertificateId { get => _certificateid; set { _certificateid = value; OnPropertyChanged("CertificateId"); } }
        [JsonProperty("user_id")]
        public long User_Id { get => _user_id; set { _user_id = value; OnPropertyChanged("User_Id"); } }
        [JsonProperty("user_type_id")]
        public int User_Type_Id { get => _user_type_id; set { _user_type_id = value; OnPropertyChanged("User_Type_Id"); } }
        [JsonProperty("object_id")]
        public long? Object_Id { get => _object_id; set { _object_id = value; OnPropertyChanged("Object_Id"); } }
        [JsonProperty("object_type")]
        public TableType Object_Type { get => _object_type; set { _object_type = value; OnPropertyChanged("Object_Type"); } }
        [JsonProperty("description")]
        public string Description { get => _description; set { _description = value; OnPropertyChanged("Description"); } }
        [JsonProperty("pass_date")]
        public DateTime? Pass_Date { get => _pass_date; set { _pass_date = value; OnPropertyChanged("Pass_Date"); } }
        #endregion
    }
}
