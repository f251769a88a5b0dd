/*
 * Records one reaction. The row holds the object reacted to (Object_Id plus Object_Table_Id), the
 * reacting user (User_Id plus User_Type_Id), a reaction type, an integer value and a creation
 * date. Each setter stores the value and then calls OnPropertyChanged with the property's name,
 * with no checks.
 */
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Sql.Tables.Campus
{
    /// <summary>
    /// Reactions are for tracking user interactions within micro modals and widgets.
    /// This is seperate from the feed because the feed is core to the logic.
    /// </summary>
    public class User_Reaction : NotifyChangedProperty
    {
        private long _id;
        [JsonProperty("id")]
        public long Id
        {
            get => _id;
            set
            {
                _id = value;
                OnPropertyChanged(nameof(Id));
            }
        }

        private long _object_id;
        [JsonProperty("object_id")]
        public long Object_Id
        {
            get => _object_id;
            set
            {
                _object_id = value;
                OnPropertyChanged(nameof(Object_Id));
            }
        }

        /// <summary>
        /// An int paired with Object_Id. The same Object_Id under a different table id names a
        /// different object.
        /// </summary>
        private int _object_table_id;
        [JsonProperty("object_table_id")]
        public int Object_Table_Id
        {
            get => _object_table_id;
            set
            {
                _object_table_id = value;
                OnPropertyChanged(nameof(Object_Table_Id));
            }
        }

        private long _user_id;
        /// <summary>
        /// Typically this is an Azure AD user id
        /// </summary>
        [JsonProperty("user_id")]
        public long User_Id
        {
            get => _user_id;
            set
            {
                _user_id = value;
                OnPropertyChanged(nameof(User_Id));
            }
        }

        private int _user_type_id;
        /// <summary>
        /// Points to a look up table to identify of user id.
        /// </summary>
        [JsonProperty("user_type_id")]
        public int User_Type_Id
        {
            get => _user_type_id;
            set
            {
                _user_type_id = value;
                OnPropertyChanged(nameof(User_Type_Id));
            }
        }

        /// <summary>
        /// A non-nullable int, so a payload without reaction_type_id yields 0.
        /// </summary>
        private int _reaction_type_id;
        [JsonProperty("reaction_type_id")]
        public int Reaction_Type_Id
        {
            get => _reaction_type_id;
            set
            {
                _reaction_type_id = value;
                OnPropertyChanged(nameof(Reaction_Type_Id));
            }
        }

        /// <summary>
        /// The property is named Value, so the setter's parameter value and the field _value are
        /// distinct. The stored number is not range-checked.
        /// </summary>
        private int _value;
        [JsonProperty("value")]
        public int Value
        {
            get => _value;
            set
            {
                _value = value;
                OnPropertyChanged(nameof(Value));
            }
        }

        /// <summary>
        /// Keyed createdate without an underscore, unlike the create_date key in several sibling
        /// classes.
        /// </summary>
        private DateTime _createDate;
        [JsonProperty("createdate")]
        public DateTime Create_Date
        {
            get => _createDate;
            set
            {
                _createDate = value;
                OnPropertyChanged(nameof(Create_Date));
            }
        }
    }
}
