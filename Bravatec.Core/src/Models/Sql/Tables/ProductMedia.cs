/*
 * Holds one product media entry: a MediaId and ProductId, its type and file names, an Archived
 * value and create and amend stamps. Each property maps to a lowercase JSON key for
 * Newtonsoft.Json, and each setter stores the value, then passes its property name to
 * OnPropertyChanged with no check for an unchanged value.
 */
namespace Bravatec.Core.Models.Sql.Tables
{
	using System;

	using Newtonsoft.Json;

	public class ProductMedia  : NotifyChangedProperty
	{
		#region Fields
		private int _mediaId;
        private int _productId;
        private string _mediaType;
        private string _fileName;
        private string _altFileName;
        /// <summary>
        /// Archived is a nullable byte, so a JSON number outside 0 to 255 fails to convert when
        /// deserializing, while null leaves it null.
        /// </summary>
        private byte? _archived;
        /// <summary>
        /// Unlike News, the create and amend stamps here are all nullable, so a record can arrive
        /// with none of them set.
        /// </summary>
        private int? _createId;
        private DateTime? _createDate;
        private int? _amendId;
        private DateTime? _amendDate;
		#endregion 
		#region Public Properties

        [JsonProperty("mediaid")]
		public int MediaId
		{
			get => _mediaId;
			set
			{
				_mediaId = value;
				OnPropertyChanged("MediaId");
			}
		}
        [JsonProperty("productid")]
        public int ProductId
		{
			get => _productId;
			set
			{
				_productId = value;
				OnPropertyChanged("ProductId");
			}
		}
        [JsonProperty("mediatype")]
        public string MediaType
		{
			get => _mediaType;
			set
			{
				_mediaType = value;
				OnPropertyChanged("MediaType");
			}
		}
        [JsonProperty("filename")]
        public string FileName
		{
			get => _fileName;
			set
			{
				_fileName = value;
				OnPropertyChanged("FileName");
			}
		}
        [JsonProperty("altfilename")]
        public string AltFileName
		{
			get => _altFileName;
			set
			{
				_altFileName = value;
				OnPropertyChanged("AltFileName");
			}
		}
        [JsonProperty("archived")]
        public byte? Archived
		{
			get => _archived;
			set
			{
				_archived = value;
				OnPropertyChanged("Archived");
			}
		}
        [JsonProperty("createid")]
        public int? CreateId
		{
			get => _createId;
			set
			{
				_createId = value;
				OnPropertyChanged("CreateId");
			}
		}
        [JsonProperty("createdate")]
        public DateTime? CreateDate
		{
			get => _createDate;
			set
			{
				_createDate = value;
				OnPropertyChanged("CreateDate");
			}
		}
        [JsonProperty("amendid")]
        public int? AmendId
		{
			get => _amendId;
			set
			{
				_amendId = value;
				OnPropertyChanged("AmendId");
			}
		}
        [JsonProperty("amenddate")]
        public DateTime? AmendDate
		{
			get => _amendDate;
			set
			{
				_amendDate = value;
				OnPropertyChanged("AmendDate");
			}
		}

		#endregion 
	}
}
