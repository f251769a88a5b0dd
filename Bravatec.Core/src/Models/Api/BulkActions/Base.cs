/*
 * Request body for a bulk action: an action id, lists of ids selecting the objects and the users,
 * user groups, sites, divisions and positions involved, and an optional from/to date pair. Each
 * setter stores the value and then calls OnPropertyChanged with the property's name. The
 * JsonProperty attributes fix the snake_case keys used in the JSON.
 */
using Bravatec.Core.Enums;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.BulkActions
{
    /// <summary>
    /// Derived request types such as FeedItem inherit all of these members and add their own
    /// payload, so a key added here appears in every derived request.
    /// </summary>
    public class Base : NotifyChangedProperty
    {
        #region Private Fields
        /// <summary>
        /// The lists are not created here, so each stays null until it is assigned. These
        /// attributes set no null handling, so under default serializer settings a null list is
        /// written as JSON null rather than as an empty array.
        /// </summary>
        private List<long> _object_ids;
        private int _action_id;
        private List<long> _user_ids;
        private List<long> _user_group_ids;
        private List<long> _site_ids;
        private List<long> _division_ids;
        private List<long> _position_ids;
        /// <summary>
        /// From and To are both optional; under default serializer settings either one is written
        /// as JSON null when it is unset.
        /// </summary>
        private DateTime? _to;
        private DateTime? _from;
        #endregion
        #region Public Properties
        [JsonProperty("object_ids")]
        public List<long> Object_Ids { get { return _object_ids; } set { _object_ids = value; OnPropertyChanged(nameof(Object_Ids)); } }
        [JsonProperty("action_id")]
        public int Action_Id { get { return _action_id; } set { _action_id = value; OnPropertyChanged(nameof(Action_Id)); } }
        [JsonProperty("user_ids")]
        public List<long> User_Ids { get { return _user_ids; } set { _user_ids = value; OnPropertyChanged(nameof(User_Ids)); } }
        [JsonProperty("user_group_ids")]
        public List<long> User_Group_Ids { get { return _user_group_ids; } set { _user_group_ids = value; OnPropertyChanged(nameof(User_Group_Ids)); } }
        [JsonProperty("site_ids")]
        public List<long> Site_Ids { get { return _site_ids; } set { _site_ids = value; OnPropertyChanged(nameof(Site_Ids)); } }
        [JsonProperty("division_ids")]
        public List<long> Division_Ids { get { return _division_ids; } set { _division_ids = value; OnPropertyChanged(nameof(Division_Ids)); } }
        [JsonProperty("position_ids")]
        public List<long> Position_Ids { get { return _position_ids; } set { _position_ids = value; OnPropertyChanged(nameof(Position_Ids)); } }
        [JsonProperty("to")]
        public DateTime? To { get { return _to; } set { _to = value; OnPropertyChanged(nameof(To)); } }
        [JsonProperty("from")]
        public DateTime? From { get { return _from; } set { _from = value; OnPropertyChanged(nameof(From)); } }
        #endregion
    }
}
