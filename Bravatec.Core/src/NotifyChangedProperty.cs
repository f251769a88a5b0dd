using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Bravatec.Core
{
    /// <summary>
    /// Base of the models: raises PropertyChanged when a property is set.
    /// </summary>
    public class NotifyChangedProperty : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
