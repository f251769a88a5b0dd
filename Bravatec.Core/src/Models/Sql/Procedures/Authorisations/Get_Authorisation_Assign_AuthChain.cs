/*
 * A data model whose four properties map to lowercase JSON keys through Newtonsoft attributes.
 * Each setter stores the value and then calls OnPropertyChanged from the NotifyChangedProperty
 * base with the property's name. It does this on every assignment, including one that repeats the
 * current value.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Procedures.Authorisations
{
    public class Get_Authorisation_Assign_AuthChain : NotifyChangedProperty
    {
       private long _authorisationgroupid;

       [JsonProperty("authorisationgroupid")]
       public long AuthorisationGroupId
       {
          get => _authorisationgroupid;
          set
          {
             _authorisationgroupid = value;
             OnPropertyChanged(nameof(AuthorisationGroupId));
          }
       }

       private long _chain_authorisationgroupid;

       [JsonProperty("chain_authorisationgroupid")]
       public long Chain_AuthorisationGroupId
       {
          get => _chain_authorisationgroupid;
          set
          {
             _chain_authorisationgroupid = value;
             OnPropertyChanged(nameof(Chain_AuthorisationGroupId));
          }
       }

       private string _description;

       [JsonProperty("description")]
       public string Description
       {
          get => _description;
          set
          {
             _description = value;
             OnPropertyChanged(nameof(Description));
          }
       }

		/// <summary>
		/// Level is a plain int, so when no level key arrives in the JSON it stays at 0.
		/// </summary>
		private int _level;

        [JsonProperty("level")]
        public int Level
		{
			get => _level;
			set
			{
				_level = value;
				OnPropertyChanged(nameof(Level));
			}
		}
	}
}
