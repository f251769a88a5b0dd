namespace Bravatec.Core.Models.Api.RestauranTrak
{
    /// <summary>
    /// Base of the RestauranTrak models.
    /// </summary>
    public class Base : NotifyChangedProperty
    {
    }
}
