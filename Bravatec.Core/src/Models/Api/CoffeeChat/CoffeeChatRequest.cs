/*
 * Models a coffee chat request as settable properties, each of which raises PropertyChanged under
 * its own name, supplied by the base class's CallerMemberName default, whenever it is set, even to
 * the same value.
 */
using System;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.CoffeeChat
{
    /// <summary>
    /// Request to create a coffee chat.
    /// </summary>
    public class CoffeeChatRequest : NotifyChangedProperty
    {
        private long _topicId;
        public long TopicId { get { return _topicId; } set { _topicId = value; OnPropertyChanged(); } }

        private string _topicOther;
        public string TopicOther { get { return _topicOther; } set { _topicOther = value; OnPropertyChanged(); } }

        private string _location;
        public string Location { get { return _location; } set { _location = value; OnPropertyChanged(); } }

        private DateTime _startTime;
        public DateTime StartTime { get { return _startTime; } set { _startTime = value; OnPropertyChanged(); } }

        private DateTime _endTime;
        public DateTime EndTime { get { return _endTime; } set { _endTime = value; OnPropertyChanged(); } }

        private List<int> _recipientIds;
        /// <summary>
        /// The list is stored by reference, so adding or removing ids raises no PropertyChanged;
        /// only assigning a new list does.
        /// </summary>
        public List<int> RecipientIds { get { return _recipientIds; } set { _recipientIds = value; OnPropertyChanged(); } }

        private string _note;
        public string Note { get { return _note; } set { _note = value; OnPropertyChanged(); } }
    }
}
