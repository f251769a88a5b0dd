/*
 * Holds one parent and child link plus a Contributor flag, in properties that call the inherited
 * OnPropertyChanged after each set, with null values skipped by Newtonsoft.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Procedures.Modules.Courses
{
    public class Get_Courses_Programmes : NotifyChangedProperty 
    { 
        #region Variables

        private long _parent_id;
        /// <summary>
        /// Parent_id is a long but Child_Id an int. A child id converts to a long implicitly, while
        /// the reverse needs a cast that overflows for values above int.MaxValue.
        /// </summary>
        [JsonProperty("parent_id", NullValueHandling = NullValueHandling.Ignore)] public long Parent_id
        {
            get { return _parent_id; }
            set { _parent_id = value;  OnPropertyChanged("Parent_id"); }
        }

        private int _child_id;
        [JsonProperty("child_id", NullValueHandling = NullValueHandling.Ignore)] public int Child_Id
        {
            get { return _child_id; }
            set { _child_id = value; OnPropertyChanged("Child_Id"); }
        }

        private bool _Contributor;
        /// <summary>
        /// The key Contributor is capitalised, unlike every other key in these classes, so written
        /// JSON uses that casing. Newtonsoft still matches contributor when reading because its
        /// lookup falls back to a case-insensitive match.
        /// </summary>
        [JsonProperty("Contributor", NullValueHandling = NullValueHandling.Ignore)] public bool Contributor
        {
            get { return _Contributor; }
            set { _Contributor = value; OnPropertyChanged("Contributor"); }
        }
        #endregion

    }
}
