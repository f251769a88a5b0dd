/*
 * Adds nothing to BaseDataDriven; only its type distinguishes it.
 */
namespace Bravatec.Core.Models.Api.Campus.Widget
{
    public class UserManagement : BaseDataDriven
    {
        public UserManagement() { }
    }
}
