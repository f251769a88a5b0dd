/*
 * Carries an employee's single sign-on details as a JSON model that reports its changes: identity,
 * contact details, token, return URL, status and provider. Each setter stores the value and then
 * calls OnPropertyChanged with the property's name. No property sets NullValueHandling, so
 * Json.NET's default applies and unset strings are written as null rather than left out.
 */
using Bravatec.Core.Models;
using Bravatec.Core.Interfaces.Api.Account;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Account
{
    public class SingleSignOn : NotifyChangedProperty
    {
        private int _employeeId;
        [JsonProperty("employeeId")]
        public int EmployeeId { get => _employeeId; set { _employeeId = value; OnPropertyChanged("EmployeeId"); } }

        private string _employeeNumber;
        [JsonProperty("employeeNumber")]
        public string EmployeeNumber { get => _employeeNumber; set { _employeeNumber = value; OnPropertyChanged("EmployeeNumber"); } }

        private string _firstname;
        [JsonProperty("firstname")]
        public string Firstname { get => _firstname; set { _firstname = value; OnPropertyChanged("Firstname"); } }

        private string _surname;
        [JsonProperty("surname")]
        public string Surname { get => _surname; set { _surname = value; OnPropertyChanged("Surname"); } }

        private long _multiId;
        /// <summary>
        /// The JSON name multiid is all lowercase, unlike the camelCase names of the other
        /// properties. MultiId is a long, while EmployeeId is an int.
        /// </summary>
        [JsonProperty("multiid")]
        public long MultiId { get => _multiId; set { _multiId = value; OnPropertyChanged("MultiId"); } }

        private string _email;
        [JsonProperty("email")]
        public string Email { get => _email; set { _email = value; OnPropertyChanged("Email"); } }

        private string _externalReference;
        [JsonProperty("externalReference")]
        public string ExternalReference { get => _externalReference; set { _externalReference = value; OnPropertyChanged("ExternalReference"); } }

        private string _token;
        [JsonProperty("token")]
        public string Token { get => _token; set { _token = value; OnPropertyChanged("Token"); } }

        private string _returnUrl;
        [JsonProperty("returnUrl")]
        public string ReturnUrl { get => _returnUrl; set { _returnUrl = value; OnPropertyChanged("ReturnUrl"); } }

        private string _status;
        [JsonProperty("status")]
        public string Status { get => _status; set { _status = value; OnPropertyChanged("Status"); } }

        private ISingleSignOn _provider;
        /// <summary>
        /// Provider is typed as the ISingleSignOn interface, so Json.NET can only read this value
        /// back if it is given a concrete type to create.
        /// </summary>
        [JsonProperty("provider")]
        public ISingleSignOn Provider { get => _provider; set { _provider = value; OnPropertyChanged("Provider"); } }


    }
}
