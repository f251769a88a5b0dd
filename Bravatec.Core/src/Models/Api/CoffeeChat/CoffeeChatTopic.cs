/*
 * Pairs a coffee chat topic's numeric id with its label, raising PropertyChanged under the
 * property's name on every set.
 */
namespace Bravatec.Core.Models.Api.CoffeeChat
{
    public class CoffeeChatTopic : NotifyChangedProperty
    {
        private long _id;
        public long Id { get { return _id; } set { _id = value; OnPropertyChanged(); } }

        private string _label;
        public string Label { get { return _label; } set { _label = value; OnPropertyChanged(); } }
    }
}
