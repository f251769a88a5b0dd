/*
 * A record naming an uploaded file by Filename together with a Product_Id and an int Id that may
 * be null. Each setter stores its value and then raises the change notice.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Admin.Courses
{
    public class ScormUpload : NotifyChangedProperty
    {
        private int? _id;
        private int _product_id;
        private string _filename;

        /// <summary>
        /// Id is an int? here, not a long? as in the other models, and since nulls are not ignored,
        /// a null Id is written as "id": null.
        /// </summary>
        [JsonProperty("id")]
        public int? Id
        {
            get { return _id; }
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        [JsonProperty("product_id")]
        public int Product_Id
        {
            get { return _product_id; }
            set
            {
                _product_id = value;
                OnPropertyChanged("Product_Id");
            }
        }

        [JsonProperty("filename")]
        public string Filename
        {
            get { return _filename; }
            set
            {
                _filename = value;
                OnPropertyChanged("Filename");
            }
        }
    }
}
