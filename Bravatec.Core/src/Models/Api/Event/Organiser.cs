/*
 * Adds no members to User, so an organiser serializes with exactly the User keys.
 */
namespace Bravatec.Core.Models.Api.Event
{
    public class Organiser : User
    {
        public Organiser()
        {
        }
    }
}
