/*
 * Models one scope entry held in a splash Item's Scopes. It is an ObjectId and ObjectTypeId pair
 * with an active flag and a description, each bound to a key by JsonProperty. Setters store the
 * value and then call OnPropertyChanged with the property name.
 */
using System;

using Newtonsoft.Json;

using Bravatec.Core.Interfaces.Api;

using Api = Bravatec.Core.Models.Api;

namespace Bravatec.Core.Models.Api.Campus.Splash
{
    public class Item_Scope : NotifyChangedProperty, IItem
    {
        private Int64? _id;
        
        [JsonProperty("id")]
        public Int64? Id
        {
            get { return _id; }
            set { _id = value; OnPropertyChanged("Id"); }
        }

        /// <summary>
        /// Non-nullable, unlike Id, so a null "splash_item_id" fails deserialization. Nothing here
        /// checks that it equals the Id of the Item that holds this scope.
        /// </summary>
        private Int64 _splash_item_id;
        
        [JsonProperty("splash_item_id")]
        public Int64 Splash_Item_Id
        {
            get { return _splash_item_id; }
            set { _splash_item_id = value; OnPropertyChanged("Splash_Item_Id");}
        }

        private Int64 _objectid;
        
        [JsonProperty("objectid")]
        public Int64 ObjectId
        {
            get { return _objectid; }
            set { _objectid = value; OnPropertyChanged("ObjectId");}
        }

        /// <summary>
        /// Declared int while ObjectId is Int64, so a type id outside the Int32 range fails to
        /// deserialize.
        /// </summary>
        private int _objecttypeid;
        
        [JsonProperty("objecttypeid")]
        public int ObjectTypeId
        {
            get { return _objecttypeid; }
            set { _objecttypeid = value; OnPropertyChanged("ObjectTypeId");}
        }

        private bool _active;
        
        [JsonProperty("active")]
        public bool Active
        {
            get { return _active; }
            set { _active = value; OnPropertyChanged("Active"); }
        }

        private string _description;
        
        [JsonProperty("description")]
        public string Description
        {
            get { return _description; }
            set { _description = value; OnPropertyChanged("Description"); }
        }

    }
}
