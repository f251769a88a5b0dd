/*
 * Declares Prize, a change-notifying quiz model with no properties of its own.
 */
namespace Bravatec.Core.Models.Api.Quiz
{
    public class Prize : NotifyChangedProperty
    {
    }
}
