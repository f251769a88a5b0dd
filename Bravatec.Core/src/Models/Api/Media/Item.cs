/*
 * Declares Item, a change-notifying model with no properties of its own.
 */
namespace Bravatec.Core.Models.Api.Media
{
    public class Item : NotifyChangedProperty
    {
    }
}
