/*
 * Records one role held by a user: the role's id and description and the dates it was assigned and
 * ceased. It is serialized under the Pascal-case keys in the JsonProperty attributes. Each setter
 * reports its change through the inherited OnPropertyChanged using nameof.
 */
namespace Bravatec.Core.Models.Api.Admin
{
    using System;
    using Newtonsoft.Json;

    public class AdminMultiUserRole : NotifyChangedProperty
    {
        /// <summary>
        /// Ids here are long, while AdminEventBooking holds MultiUserId as int; a value above
        /// int.MaxValue (2147483647) fits here but not there.
        /// </summary>
        private long _id;
        private long _multiUserId;
        private long _roleId;
        private string _roleDescription;
        private DateTime? _assignDate;
        /// <summary>
        /// Nullable, so a JSON null or a missing key leaves it null. A ceased date and an assign
        /// date are stored with no check that one comes after the other.
        /// </summary>
        private DateTime? _ceasedDate;

        [JsonProperty(PropertyName = "Id")]
        public long Id
        {
            get => this._id;
            set
            {
                this._id = value;
                this.OnPropertyChanged(nameof(this.Id));
            }
        }

        [JsonProperty(PropertyName = "MultiUserId")]
        public long MultiUserId
        {
            get => this._multiUserId;
            set
            {
                this._multiUserId = value;
                this.OnPropertyChanged(nameof(this.MultiUserId));
            }
        }

        [JsonProperty(PropertyName = "RoleId")]
        public long RoleId
        {
            get => this._roleId;
            set
            {
                this._roleId = value;
                this.OnPropertyChanged(nameof(this.RoleId));
            }
        }

        [JsonProperty(PropertyName = "RoleDescription")]
        public string RoleDescription
        {
            get => this._roleDescription;
            set
            {
                this._roleDescription = value;
                this.OnPropertyChanged(nameof(this.RoleDescription));
            }
        }

        [JsonProperty(PropertyName = "AssignDate")]
        public DateTime? AssignDate
        {
            get => this._assignDate;
            set
            {
                this._assignDate = value;
                this.OnPropertyChanged(nameof(this.AssignDate));
            }
        }

        [JsonProperty(PropertyName = "CeasedDate")]
        public DateTime? CeasedDate
        {
            get => this._ceasedDate;
            set
            {
                this._ceasedDate = value;
                this.OnPropertyChanged(nameof(this.CeasedDate));
            }
        }
    }
}
