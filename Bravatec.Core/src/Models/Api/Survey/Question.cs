/*
 * Models one survey question: its id, description, type id, a parameters string, order, active and
 * mandatory flags, an information string, a nullable Dependancy_Id with a Dependancy_Value, and
 * survey and section ids. Each setter stores its value and then calls OnPropertyChanged with the
 * C# property name. Every property sets NullValueHandling.Ignore, which leaves nulls out of
 * written JSON and skips JSON nulls on read. For the int and bool properties this means 0 and
 * false are still written.
 */
using Bravatec.Core;
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Api.Survey
{
    public class Question : NotifyChangedProperty
    {

        /// <summary>
        /// The fields use mixed naming (_Id, _order, _Dependancy_Id); the JSON keys come from the
        /// attributes, not from these names.
        /// </summary>
        private int _Id;

        private string _Description;

        private int _TypeId;

        private string _parameters;

        private int _order;

        private bool _active;

        private string _information;

        private bool _mandatory;

        /// <summary>
        /// Nullable&lt;int&gt; is the same type as the int? used on the Dependancy_Id property
        /// below.
        /// </summary>
        private Nullable<int> _Dependancy_Id;

        private string _Dependancy_Value;

        private int _surveyid;

        private int _sectionid;
            
        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public int Id
        {
            get { return _Id; }
            set
            {
                _Id = value;
                OnPropertyChanged("Id");
            }
        }

        [JsonProperty("description", NullValueHandling = NullValueHandling.Ignore)]
        public string Description
        {
            get { return _Description; }
            set
            {
                _Description = value;
                OnPropertyChanged("Description");
            }
        }
        /// <summary>
        /// Written keys use these exact spellings, for example "typeId" next to "surveyid";
        /// Newtonsoft matches keys case-insensitively when reading.
        /// </summary>
        [JsonProperty("typeId", NullValueHandling = NullValueHandling.Ignore)]
        public int TypeId
        {
            get { return _TypeId; }
            set
            {
                _TypeId = value;
                OnPropertyChanged("TypeId");
            }
        }

        /// <summary>
        /// Parameters is kept as an unparsed string; nothing here reads its contents.
        /// </summary>
        [JsonProperty("parameters", NullValueHandling = NullValueHandling.Ignore)]
        public string Parameters
        {
            get { return _parameters; }
            set
            {
                _parameters = value;
                OnPropertyChanged("Parameters");
            }
        }
        /// <summary>
        /// No ordering is enforced here; duplicate or gapped Order values pass through unchanged.
        /// </summary>
        [JsonProperty("order", NullValueHandling = NullValueHandling.Ignore)]
        public int Order
        {
            get { return _order; }
            set
            {
                _order = value;
                OnPropertyChanged("Order");
            }
        }

        [JsonProperty("active", NullValueHandling = NullValueHandling.Ignore)]
        public bool Active
        {
            get { return _active; }
            set
            {
                _active = value;
                OnPropertyChanged("Active");
            }
        }

        [JsonProperty("information", NullValueHandling = NullValueHandling.Ignore)]
        public string Information
        {
            get { return _information; }
            set
            {
                _information = value;
                OnPropertyChanged("Information");
            }
        }

        [JsonProperty("mandatory", NullValueHandling = NullValueHandling.Ignore)]
        public bool Mandatory
        {
            get { return _mandatory; }
            set
            {
                _mandatory = value;
                OnPropertyChanged("Mandatory");
            }
        }
        /// <summary>
        /// A null Dependancy_Id is omitted when serializing, so a question without one sends no
        /// dependancy_Id key.
        /// </summary>
        [JsonProperty("dependancy_Id", NullValueHandling = NullValueHandling.Ignore)]
        public int? Dependancy_Id
        {
            get { return _Dependancy_Id; }
            set
            {
                _Dependancy_Id = value;
                OnPropertyChanged("Dependancy_Id");
            }
        }

        /// <summary>
        /// Dependancy_Value is set independently of Dependancy_Id; nothing here requires one when
        /// the other is present.
        /// </summary>
        [JsonProperty("dependancy_Value", NullValueHandling = NullValueHandling.Ignore)]
        public string Dependancy_Value
        {
            get { return _Dependancy_Value; }
            set
            {
                _Dependancy_Value = value;
                OnPropertyChanged("Dependancy_Value");
            }
        }

        [JsonProperty("surveyid", NullValueHandling = NullValueHandling.Ignore)]
        public int SurveyId
        {
            get { return _surveyid; }
            set
            {
                _surveyid = value;
                OnPropertyChanged("SurveyId");
            }
        }

        /// <summary>
        /// The JSON key "sectionid" binds to Sectionid, which is also the notification name, while
        /// SurveyId notifies as "SurveyId".
        /// </summary>
        [JsonProperty("sectionid", NullValueHandling = NullValueHandling.Ignore)]
        public int Sectionid
        {
            get { return _sectionid; }
            set
            {
                _sectionid = value;
                OnPropertyChanged("Sectionid");
            }
        }
    }
}
