/*
 * Division model holding a nullable id, an owning company and a description, serialized by
 * Newtonsoft.Json under "id", "company" and "description".
 */
using Bravatec.Core.Interfaces;
using Bravatec.Core.Interfaces.Api;
using Newtonsoft.Json;
using System.Data.SqlTypes;


namespace Bravatec.Core.Models.Api.Admin
{
	public class Division : NotifyChangedProperty, IItem
	{
		private long? _id;
		private User.Company _company;
		private string _description;



		[JsonProperty("id")]
		public long? Id { get { return _id; } set { _id = value; OnPropertyChanged(nameof(Id)); } }
        [JsonProperty("company")]
		public User.Company Company { get => _company; set { _company = value; OnPropertyChanged(nameof(Company)); } }
        [JsonProperty("description")]
		public string Description { get { return _description; } set { _description = value; OnPropertyChanged(nameof(Description)); } }

	}
}
