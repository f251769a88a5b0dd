/*
 * Declares the QueueAction enum, which has no named members.
 */
namespace Bravatec.Core.Enums.TableStorage
{
    public enum QueueAction
    {
    }
}
