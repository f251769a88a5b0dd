/*
 * Adds no members to User, so its JSON is exactly the User shape.
 */
namespace Bravatec.Core.Models.Api.Event
{
    public class Invidilator : User
    {
       public Invidilator()
        {
        }
    }
}
