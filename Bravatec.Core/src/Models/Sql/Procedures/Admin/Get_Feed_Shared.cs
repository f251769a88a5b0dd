/*
 * Holds one row describing a feed shared to another object. It carries the share's own id, the
 * target object's id and type, the origin and target company names, and whether the target company
 * is active. It also carries the feed id and the multi user's id and amend name. Every key ignores
 * nulls, so null strings are omitted when serializing and JSON nulls never overwrite a value on
 * input. Each setter calls OnPropertyChanged with nameof the property.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Procedures.Admin {
    public class Get_Feed_Shared : NotifyChangedProperty {
        /* ----------------------------------------------------------------------
        // Field = feed_shared.id
        ---------------------------------------------------------------------- */
        private long _Id;
        /// <summary>
        /// For non-nullable values like this long, ignoring nulls only matters on input: a JSON
        /// null is skipped and 0 remains.
        /// </summary>
        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public long Id {
            get { return _Id; }
            set { _Id = value; OnPropertyChanged(nameof(Id)); }
        }

        /* ----------------------------------------------------------------------
        // Field = feed_shared.To_Object_Id
        ---------------------------------------------------------------------- */
        private long _To_Object_Id;
        [JsonProperty("to_Object_Id", NullValueHandling = NullValueHandling.Ignore)]
        public long To_Object_Id {
            get { return _To_Object_Id; }
            set { _To_Object_Id = value; OnPropertyChanged(nameof(To_Object_Id)); }
        }

        /* ----------------------------------------------------------------------
        // Field = feed_shared.To_Object_Type_Id
        ---------------------------------------------------------------------- */
        private long _To_Object_Type_Id;
        /// <summary>
        /// Held as long here, while Get_Course_Properties keeps its Object_Type_Id as int, so code
        /// that passes type ids between them must convert.
        /// </summary>
        [JsonProperty("to_Object_Type_Id", NullValueHandling = NullValueHandling.Ignore)]
        public long To_Object_Type_Id {
            get { return _To_Object_Type_Id; }
            set { _To_Object_Type_Id = value; OnPropertyChanged(nameof(To_Object_Type_Id)); }
        }

        /* ----------------------------------------------------------------------
        // Field = origin_Company.Company_Name
        ---------------------------------------------------------------------- */
        private string _origin_Company_Name;
        /// <summary>
        /// The key and the C# name differ in underscores here, so search by the key when tracing
        /// this value back to its JSON.
        /// </summary>
        [JsonProperty("origin_Company_Name", NullValueHandling = NullValueHandling.Ignore)]
        public string Origin_CompanyName {
            get { return _origin_Company_Name; }
            set { _origin_Company_Name = value; OnPropertyChanged(nameof(Origin_CompanyName)); }
        }

        /* ----------------------------------------------------------------------
        // Field = to_Company.Company_Name
        ---------------------------------------------------------------------- */
        private string _to_Company_Name;
        [JsonProperty("to_Company_Name", NullValueHandling = NullValueHandling.Ignore)]
        public string To_CompanyName {
            get { return _to_Company_Name; }
            set { _to_Company_Name = value; OnPropertyChanged(nameof(To_CompanyName)); }
        }

        /* ----------------------------------------------------------------------
        // Field = to_Company.Company_Active
        ---------------------------------------------------------------------- */
        private bool _company_active;
        /// <summary>
        /// Taken from the target company, not the origin company. As a bool, it reads false
        /// whenever the key is absent.
        /// </summary>
        [JsonProperty("company_active", NullValueHandling = NullValueHandling.Ignore)]
        public bool Company_Active {
            get { return _company_active; }
            set { _company_active = value; OnPropertyChanged(nameof(Company_Active)); }
        }

        /* ----------------------------------------------------------------------
        // Field = feed.Id
        ---------------------------------------------------------------------- */
        private long _feedId;
        /// <summary>
        /// Feed_Id ties this share row to the feed whose Id appears in Get_Feed.
        /// </summary>
        [JsonProperty("feed_Id", NullValueHandling = NullValueHandling.Ignore)]
        public long Feed_Id {
            get { return _feedId; }
            set { _feedId = value; OnPropertyChanged(nameof(Feed_Id)); }
        }

        /* ----------------------------------------------------------------------
        // Field = multi_user.Multi_Id
        ---------------------------------------------------------------------- */
        private long _multiId;
        /// <summary>
        /// The multi user id is held as a long under the key multi_Id, whereas
        /// Get_Feed.Origin_MultiId is an int?.
        /// </summary>
        [JsonProperty("multi_Id", NullValueHandling = NullValueHandling.Ignore)]
        public long MultiId {
            get { return _multiId; }
            set { _multiId = value; OnPropertyChanged(nameof(MultiId)); }
        }

        /* ----------------------------------------------------------------------
        // Field = multi_user.Amend_Name
        ---------------------------------------------------------------------- */
        private string _amend_Name;
        /// <summary>
        /// Null when the row has no amend name, and left out of serialized output in that case.
        /// </summary>
        [JsonProperty("amend_Name", NullValueHandling = NullValueHandling.Ignore)]
        public string Amend_Name {
            get { return _amend_Name; }
            set { _amend_Name = value; OnPropertyChanged(nameof(Amend_Name)); }
        }
    }

}
