/*
 * Carries a token, a request URI and an HTTP method as a model that reports its changes. Each
 * setter stores the value and then calls OnPropertyChanged with the property's name. Each property
 * has both a JSON name and a TranslateDataTable name, such as token and Token_Guid.
 */
using Bravatec.Core.Enums.Api;
using Bravatec.Core.Models;
using Bravatec.Core.Attributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace Bravatec.Core.Models.Api.Account
{
    public class CheckPermissions : NotifyChangedProperty
    {
        private Guid? _token;
        /// <summary>
        /// Token is nullable, so with NullValueHandling.Ignore an unset Token is left out of the
        /// JSON.
        /// </summary>
        [TranslateDataTable("Token_Guid")]
        [JsonProperty("token", NullValueHandling = NullValueHandling.Ignore)]
        public Guid? Token { get => _token; set { _token = value; OnPropertyChanged("Token"); } }

        private string _requestUri;
        [TranslateDataTable("Request_Uri")]
        [JsonProperty("uri", NullValueHandling = NullValueHandling.Ignore)]
        public string RequestUri { get => _requestUri; set { _requestUri = value; OnPropertyChanged("RequestUri"); } }

        private CallType _requestMethod;
        /// <summary>
        /// StringEnumConverter writes the method by name, so POST is written instead of 1. As a
        /// non-nullable enum it is always written, and it is GET when unset.
        /// </summary>
        [JsonProperty("method", NullValueHandling = NullValueHandling.Ignore)]
        [TranslateDataTable("Request_Method")]
        [JsonConverter(typeof(StringEnumConverter))]
        public CallType RequestMethod { get => _requestMethod; set { _requestMethod = value; OnPropertyChanged("RequestMethod"); } }

        
    }
} 
