/*
 * Request body with two 64-bit ids, sent under the keys "folderId" and "allocatedToId"; both
 * setters call OnPropertyChanged.
 */
using Bravatec.Core.Models.Api.Media;

namespace Bravatec.Core.Models.Api.Pathway
{
    public class AllocationRequest : NotifyChangedProperty
    {
        /// <summary>
        /// Both ids default to 0 when unset, and nothing here rejects a 0 id.
        /// </summary>
        private long _folderId;
        private long _allocatedToId;

        [Newtonsoft.Json.JsonProperty("folderId")]
        public long FolderId
        {
            get { return _folderId; }
            set
            {
                _folderId = value;
                OnPropertyChanged("FolderId");
            }
        }

        [Newtonsoft.Json.JsonProperty("allocatedToId")]
        public long AllocatedToId
        {
            get { return _allocatedToId; }
            set
            {
                _allocatedToId = value;
                OnPropertyChanged("AllocatedToId");
            }
        }
    }
}
