/*
 * Declares StatusObject, a change-notifying model with no properties of its own.
 */
namespace Bravatec.Core.Models.TableStorage;

public class StatusObject : NotifyChangedProperty
{
}
