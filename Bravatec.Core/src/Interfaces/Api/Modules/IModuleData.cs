/*
 * Contract for module data: a readable and writable Id that may be null.
 */
namespace Bravatec.Core.Interfaces.Api.Modules
{
    public interface IModuleData
    {
        long? Id { get; set; }
    }
}
