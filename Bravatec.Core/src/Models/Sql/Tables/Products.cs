/*
 * Holds one product row for Newtonsoft.Json: descriptions, test and live URLs, a mode, licence and
 * ownership ids, price, content counts, certification settings, a previous-generation id, and
 * creation and amendment fields. Fields are listed first and properties after. Each setter stores
 * its value and then calls the inherited OnPropertyChanged with the property's name on every
 * assignment. No member sets NullValueHandling, so the nullable members hold null when the JSON
 * has null, and under default serializer settings they are written back as null.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Tables
{
    public class Products : NotifyChangedProperty
    {
        private int _productid;
        private string _description;
        private string _salesdescription;
        private int? _active;
        /// <summary>
        /// testurl has no leading underscore, unlike the other fields; only TestUrl uses it.
        /// </summary>
        private string testurl;
        private string _liveurl;
        private string _mode;
        /// <summary>
        /// LicenseTypeId, MultiId and ProductId are non-nullable ints, so a missing key leaves each
        /// at 0 rather than null.
        /// </summary>
        private int _licensetypeid;
        private int _multiid;
        /// <summary>
        /// Price is decimal?, so an unknown price (null) stays distinct from a price of 0. Decimal
        /// also keeps values such as 9.99 exact, unlike double.
        /// </summary>
        private decimal? _price;
        private int? _totalpages;
        private int? _totalquestions;
        private string _category;
        private int? _questionbanktool;
        /// <summary>
        /// PassPercent is stored as given; nothing here limits it to the range 0 to 100.
        /// </summary>
        private int? _passpercent;
        private int? _certprocessing;
        /// <summary>
        /// Holds an int? read from previous_generation_productid; the class does not check it
        /// against ProductId or any other row.
        /// </summary>
        private int? _previous_generation_productid;
        private int? _createid;
        /// <summary>
        /// CreateDate is a nullable System.DateTime, which Newtonsoft.Json parses from ISO 8601
        /// date strings. DateTime carries no offset, unlike the DateTimeOffset used by the table
        /// storage models.
        /// </summary>
        private System.DateTime? _createdate;
        private int? _amendid;

        [JsonProperty("productid")]
        public int ProductId
        {
            get { return _productid; }
            set { _productid = value; OnPropertyChanged("ProductId"); }
        }

        [JsonProperty("description")]
        public string Description
        {
            get { return _description; }
            set { _description = value; OnPropertyChanged("Description"); }
        }

        [JsonProperty("salesdescription")]
        public string SalesDescription
        {
            get { return _salesdescription; }
            set { _salesdescription = value; OnPropertyChanged("SalesDescription"); }
        }

        [JsonProperty("active")]
        public int? Active
        {
            get { return _active; }
            set { _active = value; OnPropertyChanged("Active"); }
        }

        /// <summary>
        /// The key testurl maps to TestUrl whatever the field is called; the JSON name comes only
        /// from this attribute.
        /// </summary>
        [JsonProperty("testurl")]
        public string TestUrl
        {
            get { return testurl; }
            set { testurl = value; OnPropertyChanged("TestUrl"); }
        }

        [JsonProperty("liveurl")]
        public string LiveUrl
        {
            get { return _liveurl; }
            set { _liveurl = value; OnPropertyChanged("LiveUrl"); }
        }

        [JsonProperty("mode")]
        public string Mode
        {
            get { return _mode; }
            set { _mode = value; OnPropertyChanged("Mode"); }
        }

        [JsonProperty("licensetypeid")]
        public int LicenseTypeId
        {
            get { return _licensetypeid; }
            set { _licensetypeid = value; OnPropertyChanged("LicenseTypeId"); }
        }

        [JsonProperty("multiid")]
        public int MultiId
        {
            get { return _multiid; }
            set { _multiid = value; OnPropertyChanged("MultiId"); }
        }

        [JsonProperty("price")]
        public decimal? Price
        {
            get { return _price; }
            set { _price = value; OnPropertyChanged("Price"); }
        }

        [JsonProperty("totalpages")]
        public int? TotalPages
        {
            get { return _totalpages; }
            set { _totalpages = value; OnPropertyChanged("TotalPages"); }
        }

        [JsonProperty("totalquestions")]
        public int? TotalQuestions
        {
            get { return _totalquestions; }
            set { _totalquestions = value; OnPropertyChanged("TotalQuestions"); }
        }

        [JsonProperty("category")]
        public string Category
        {
            get { return _category; }
            set { _category = value; OnPropertyChanged("Category"); }
        }

        [JsonProperty("questionbanktool")]
        public int? QuestionBankTool
        {
            get { return _questionbanktool; }
            set { _questionbanktool = value; OnPropertyChanged("QuestionBankTool"); }
        }

        [JsonProperty("passpercent")]
        public int? PassPercent
        {
            get { return _passpercent; }
            set { _passpercent = value; OnPropertyChanged("PassPercent"); }
        }

        [JsonProperty("certprocessing")]
        public int? CertProcessing
        {
            get { return _certprocessing; }
            set { _certprocessing = value; OnPropertyChanged("CertProcessing"); }
        }

        [JsonProperty("previous_generation_productid")]
        public int? Previous_Generation_ProductId
        {
            get { return _previous_generation_productid; }
            set { _previous_generation_productid = value; OnPropertyChanged("Previous_Generation_ProductId"); }
        }

        [JsonProperty("createid")]
        public int? CreateId
        {
            get { return _createid; }
            set { _createid = value; OnPropertyChanged("CreateId"); }
        }

        [JsonProperty("createdate")]
        public System.DateTime? CreateDate
        {
            get { return _createdate; }
            set { _createdate = value; OnPropertyChanged("CreateDate"); }
        }

        [JsonProperty("amendid")]
        public int? AmendId
        {
            get { return _amendid; }
            set { _amendid = value; OnPropertyChanged("AmendId"); }
        }

    }
}
