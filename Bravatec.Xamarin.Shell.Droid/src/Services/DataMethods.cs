using Bravatec.Xamarin.Forms.Classes.Interfaces;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

[assembly: Dependency(typeof(Bravatec.Xamarin.Shell.Droid.DataMethods))]
namespace Bravatec.Xamarin.Shell.Droid
{
    public class DataMethods : IDataMethods
    {
        /// <summary>The values a report data set holds under the column's name (null when it has none).</summary>
        public object GetColumnFromDataSet(JObject data, string column) => data[column];
    }
}
