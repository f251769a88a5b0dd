namespace Bravatec.Core.Models.Api.Campus.Widget
{
    /// <summary>
    /// Derives from Base, so it has layout fields but no data sources.
    /// </summary>
    public class SearchBox : Base
    {
        public SearchBox() { }
    }
}
