namespace Bravatec.Core.Models.Api.Pathway
{
    /// <summary>
    /// Top-level pathway. It holds only the shared Base fields; path is Path under the name the
    /// app sets it by.
    /// </summary>
    public class Pathway : Base
    {
        [Newtonsoft.Json.JsonIgnore]
        public string path { get { return Path; } set { Path = value; } }
    }
}
