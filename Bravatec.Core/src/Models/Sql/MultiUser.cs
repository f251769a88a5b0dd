/*
 * Declares MultiUser, a change-notifying model with no properties of its own.
 */
namespace Bravatec.Core.Models.Sql
{
    public class MultiUser : NotifyChangedProperty
    {
    }
}
