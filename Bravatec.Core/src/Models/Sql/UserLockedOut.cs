/*
 * Carries a lockout result as four values: a type string, an attempt count, a remaining count and
 * a status flag. Newtonsoft.Json maps them, and each assignment is reported through the inherited
 * OnPropertyChanged.
 */
using Bravatec.Core.Enums;
using Bravatec.Core.Exceptions;
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Sql
{
    public class UserLockedOut : NotifyChangedProperty
    {

        private string _type;

        private int _attempts;

        /// <summary>
        /// Set independently of Attempts. Nothing here derives one from the other, so both come
        /// straight from the JSON.
        /// </summary>
        private int _remaining;

        /// <summary>
        /// A bool, so an absent status key reads as false.
        /// </summary>
        private bool _status;
        #region Properties
        [JsonProperty("type")]
        public string Type
        {
            get => _type;
            set
            {
                _type = value;
                OnPropertyChanged(nameof(Type));
            }
        }

        [JsonProperty("attempts")]
        public int Attempts
        {
            get => _attempts;

            set
            {
                _attempts = value;
                OnPropertyChanged(nameof(Attempts));
            }
        }
        [JsonProperty("Remaining")]
        public int Remaining
        {
            get => _remaining;

            set
            {
                _remaining = value;
                OnPropertyChanged(nameof(Remaining));
            }
        }

        [JsonProperty("status")]
        public bool Status
        {
            get => _status;

            set
            {
                _status = value;
                OnPropertyChanged(nameof(Status));
            }
        }
        #endregion
    }

}
