/*
 * Declares UserMessageAction, a change-notifying model with no properties of its own.
 */
namespace Bravatec.Core.Models.Sql
{
    public class UserMessageAction : NotifyChangedProperty
    {
    }
}
