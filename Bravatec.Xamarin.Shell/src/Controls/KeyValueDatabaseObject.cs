namespace Bravatec.Xamarin.Shell.Controls
{
    /// <summary>
    /// A key and value pair as the API returns it (e.g. a file name and its storage url).
    /// </summary>
    public class KeyValueDatabaseObject
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
