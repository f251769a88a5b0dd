/*
 * Plain totals of users, objects and allocations for one object type. Its auto-properties raise no
 * change notification.
 */
namespace Bravatec.Core.Models.Api.Allocation
{
    public class Details : NotifyChangedProperty
    {
        public string Object_Type { get; set; }
        public int Total_Users { get; set; }

        public int Total_Objects { get; set; }

        public int Number_Allocated { get; set; }
    }
}
