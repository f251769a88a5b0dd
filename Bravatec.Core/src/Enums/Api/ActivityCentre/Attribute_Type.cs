/*
 * Numbers the two attribute kinds from 1, so the default value 0 matches no member.
 */
namespace Bravatec.Core.Enums.Api.ActivityCentre
{
    public enum Attribute_Type
    {
        Title = 1, 
        Description = 2
    }
}
