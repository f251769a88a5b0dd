/*
 * Holds one lookup's Description text and raises PropertyChanged named "Description" when it is
 * set.
 */
namespace Bravatec.Core.Models.Sql
{
    public class LookupResult : NotifyChangedProperty
    {
        private string _description;
        public string Description { get { return _description; } set { _description = value; OnPropertyChanged("Description"); } }
    }
}
