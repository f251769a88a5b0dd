/*
 * Holds one course renewal setting read from and written to JSON. It pairs numeric ids for
 * division, position, site and product, each with its own text description, and adds RenewalMonths
 * and MessageWeeks counts. Every property has the same shape: a private field, and a setter that
 * stores the value and then calls OnPropertyChanged with the property's own name.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Admin
{
    /// <summary>
    /// No constructor is declared, so a new instance starts with every int at 0 and every string
    /// null until a setter or the deserializer fills it.
    /// </summary>
    public class CourseRenewalConfig : NotifyChangedProperty
    {
        int _id;
        /// <summary>
        /// The keys here are camelCase, and the serializer writes the JsonProperty name rather than
        /// the C# name, so renaming a property leaves the wire key unchanged.
        /// </summary>
        [JsonProperty("id")]
        public int Id
        {
			get { return _id; }
			set
			{
				_id = value;
				// Notification is raised after the field is written, and on every assignment, even
				// when the new value equals the old one, because no equality check comes first.
				OnPropertyChanged("Id");
			}
		}
		int _multiid;
		[JsonProperty("multiId")]
		public int MultiId
		{
			get { return _multiid; }
			set
			{
				_multiid = value;
				OnPropertyChanged("MultiId");
			}
		}
		int _divisionId;
		[JsonProperty("divisionId")]
		public int DivisionId
		{
			get { return _divisionId; }
			set
			{
				_divisionId = value;
				OnPropertyChanged("DivisionId");
			}
		}
		string _divisionDesc;
		[JsonProperty("divisionDesc")]
		public string DivisionDesc
		{
			get { return _divisionDesc; }
			set
			{
				_divisionDesc = value;
				OnPropertyChanged("DivisionDesc");
			}
		}
		int _positionId;
		[JsonProperty("positionId")]
		public int PositionId
		{
			get { return _positionId; }
			set
			{
				_positionId = value;
				OnPropertyChanged("PositionId");
			}
		}
		string _positionDesc;
		[JsonProperty("positionDesc")]
		public string PositionDesc
		{
			get { return _positionDesc; }
			set
			{
				_positionDesc = value;
				OnPropertyChanged("PositionDesc");
			}
		}
		int _siteId;
		[JsonProperty("siteId")]
		public int SiteId
		{
			get { return _siteId; }
			set
			{
				_siteId = value;
				OnPropertyChanged("SiteId");
			}
		}
		string _siteDesc;
		[JsonProperty("siteDesc")]
		public string SiteDesc
		{
			get { return _siteDesc; }
			set
			{
				_siteDesc = value;
				OnPropertyChanged("SiteDesc");
			}
		}
		int _productId;
		[JsonProperty("productId")]
		public int ProductId
		{
			get { return _productId; }
			set
			{
				_productId = value;
				OnPropertyChanged("ProductId");
			}
		}
		string _productDesc;
		[JsonProperty("productDesc")]
		public string ProductDesc
		{
			get { return _productDesc; }
			set
			{
				_productDesc = value;
				OnPropertyChanged("ProductDesc");
			}
		}
		/// <summary>
		/// This is a plain int, so a JSON object without renewalMonths leaves it at 0, which cannot
		/// be told apart from an explicit 0.
		/// </summary>
		int _renewalMonths;
		[JsonProperty("renewalMonths")]
		public int RenewalMonths
		{
			get { return _renewalMonths; }
			set
			{
				_renewalMonths = value;
				OnPropertyChanged("RenewalMonths");
			}
		}
		int _messageWeeks;
		[JsonProperty("messageWeeks")]
		public int MessageWeeks
		{
			get { return _messageWeeks; }
			set
			{
				_messageWeeks = value;
				OnPropertyChanged("MessageWeeks");
			}
		}
	}
}
