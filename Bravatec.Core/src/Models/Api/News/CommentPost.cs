/*
 * Holds a comment and its tags as JSON. Each property setter stores the new value and then calls
 * OnPropertyChanged, so bound views refresh on every assignment.
 */
namespace Bravatec.Core.Models.Api.News
{
    using Newtonsoft.Json;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    public class CommentPost : NotifyChangedProperty
    {
        private string _comment;

        private List<News_Tag> _tags;

        [JsonProperty("comment")]
        public string Comment
        {
            get { return _comment; }
            set
            {
                _comment = value;
                OnPropertyChanged(nameof(Comment));
            }
        }

        [JsonProperty("tags")]
        public List<News_Tag> Tags
        {
            get { return _tags; }
            set
            {
                // Neither property sets a null rule of its own, so the serializer settings decide
                // whether a null list is written.
                _tags = value;
                OnPropertyChanged(nameof(Tags));
            }
        }
    }
}
