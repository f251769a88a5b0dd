/*
 * Extends Base with an optional ExpectedSize that serializes as expectedSize and raises a change
 * notification when set.
 */
using Bravatec.Core.Interfaces.Api;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.ArtificialIntelligence.Text
{
    public class Shorten : Base
    {
        #region Private Property

        private int? _expectedSize;
        #endregion

        #region Public Properties
        /// <summary>
        /// With default serializer settings a null size is written as null rather than left out.
        /// </summary>
        [JsonProperty("expectedSize")]
        public int? ExpectedSize
        {
            get => _expectedSize;
            set
            {
                _expectedSize = value;
                OnPropertyChanged(nameof(ExpectedSize));
            }
        }
        #endregion
    }
}
