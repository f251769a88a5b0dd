/*
 * Holds one start and end pair for a course. Both are nullable and stored independently, and each
 * is left out of the JSON while null, so a date with only Start set serializes just the start key.
 */
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Api.Event
{
    public class Date : NotifyChangedProperty
    {
        private DateTime? _start;
        private DateTime? _end;

        [JsonProperty( "start", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime? Start
        {
            get { return _start; }
            set { _start = value; OnPropertyChanged( nameof( Start ) ); }
        }
        [JsonProperty( "end", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime? End
        {
            get { return _end; }
            set { _end = value; OnPropertyChanged( nameof( End ) ); }
        }
    }
}
