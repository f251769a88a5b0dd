/*
 * Pathway item with Base's id, description and path, plus what it opens, its completion state and
 * its place by parent, group and category. Each setter stores the value, then calls
 * OnPropertyChanged with the property's name.
 */
using System;

namespace Bravatec.Core.Models.Api.Pathway
{
    public class PathwayItem : Base
    {
        /// <summary>
        /// Type is free text; nothing here limits which values it takes.
        /// </summary>
        private string _type;

        [Newtonsoft.Json.JsonProperty("type")]
        public string Type { get { return _type; } set { _type = value; OnPropertyChanged("Type"); } }

        private string _action;
        private string _action_Data;
        private string _alternativeAction;
        private bool _itemComplete;
        private Nullable<Int32> _parent_Id;
        private int _pathway_Group_Id;
        private Nullable<Int32> _category_Id;

        /// <summary>What the item opens (e.g. "Elearning", "Authorisations"); Action_Data holds the id of what it opens.</summary>
        [Newtonsoft.Json.JsonProperty("action")]
        public string Action { get { return _action; } set { _action = value; OnPropertyChanged("Action"); } }

        /// <summary>
        /// Action_Data is a string, so a numeric id arrives as text and must be parsed by whatever
        /// opens the item.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("action_Data")]
        public string Action_Data { get { return _action_Data; } set { _action_Data = value; OnPropertyChanged("Action_Data"); } }

        /// <summary>The app's grouping of Action, set by the app.</summary>
        [Newtonsoft.Json.JsonProperty("alternativeAction")]
        public string AlternativeAction { get { return _alternativeAction; } set { _alternativeAction = value; OnPropertyChanged("AlternativeAction"); } }

        /// <summary>Whether the signed-in user has completed the item.</summary>
        [Newtonsoft.Json.JsonProperty("itemComplete")]
        public bool ItemComplete { get { return _itemComplete; } set { _itemComplete = value; OnPropertyChanged("ItemComplete"); } }

        /// <summary>The folder (or group) the item sits in.</summary>
        [Newtonsoft.Json.JsonProperty("parent_Id")]
        public Nullable<Int32> Parent_Id { get { return _parent_Id; } set { _parent_Id = value; OnPropertyChanged("Parent_Id"); } }

        /// <summary>
        /// Pathway_Group_Id is non-nullable, so an item with no group given reads 0.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("pathway_Group_Id")]
        public int Pathway_Group_Id { get { return _pathway_Group_Id; } set { _pathway_Group_Id = value; OnPropertyChanged("Pathway_Group_Id"); } }

        /// <summary>
        /// Category_Id is nullable, so null means no category was given, unlike the 0 default of
        /// Pathway_Group_Id.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("category_Id")]
        public Nullable<Int32> Category_Id { get { return _category_Id; } set { _category_Id = value; OnPropertyChanged("Category_Id"); } }
    }
}
