/*
 * Extends Object_Permission with two optional sharing fields, relying on the base type to provide
 * OnPropertyChanged.
 */
using Bravatec.Core.Models.Api.Campus;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Procedures.Campus
{
    public class Object_Permission_Feed : Object_Permission 
    {
        #region Variables

        private bool? _isShared;
        /// <summary>
        /// DefaultValueHandling.Ignore drops these from written JSON only when they equal their
        /// type default, which is null for both, so Is_Shared set to false is still written.
        /// </summary>
        [JsonProperty("isshared", DefaultValueHandling = DefaultValueHandling.Ignore)] public bool? Is_Shared
        {
            get { return _isShared; }
            set { _isShared = value; OnPropertyChanged("Is_Shared"); }
        }

        private string _sharedCompanyName;
        [JsonProperty("sharedcompanyname", DefaultValueHandling = DefaultValueHandling.Ignore)]  public string Shared_CompanyName
        {
            get { return _sharedCompanyName; }
            set { _sharedCompanyName = value; OnPropertyChanged("Shared_CompanyName"); }
        }
        #endregion

    }
}
