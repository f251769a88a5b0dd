/*
 * Holds a MultiUserId with a first name and a surname; each setter raises PropertyChanged under
 * its own property name, through the base class's CallerMemberName default, whenever it runs.
 */
namespace Bravatec.Core.Models.Api.CoffeeChat
{
    public class CoffeeChatValidRecipient : NotifyChangedProperty
    {
        private long _multiUserId;
        public long MultiUserId { get { return _multiUserId; } set { _multiUserId = value; OnPropertyChanged(); } }

        private string _firstname;
        public string Firstname { get { return _firstname; } set { _firstname = value; OnPropertyChanged(); } }

        private string _surname;
        public string Surname { get { return _surname; } set { _surname = value; OnPropertyChanged(); } }
    }
}
