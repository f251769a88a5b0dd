namespace Bravatec.Core.Interfaces.Reflection
{
    /// <summary>
    /// Pagination summary of a result page.
    /// </summary>
    public class PaginationResponse : NotifyChangedProperty
    {
    }
}
