/*
 * Extends BaseDataDriven with a list of List.Action entries and a list of List.Content. Both raise
 * OnPropertyChanged on assignment and are always written to JSON under "action" and "content", as
 * null when unset.
 */
using Bravatec.Core.Models.Api.Campus.List;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.Campus.Widget
{
    public class ReportingSuite : BaseDataDriven
    {
        #region Private Properties

        private List<Action> _action;
        private List<Campus.List.Content> _content;

        #endregion
        #region Public Properties
        [JsonProperty("action")]
        public List<Action> Action
        {
            get => _action;
            set
            {
                _action = value;
                OnPropertyChanged(nameof(Action));
            }
        }
        [JsonProperty("content")]
        public List<Campus.List.Content> Content
        {
            get => _content;
            set
            {
                _content = value;
                OnPropertyChanged(nameof(Content));
            }
        }
        #endregion

    }
}
