/*
 * Holds an integer return value and an Id that may be null.
 */
namespace Bravatec.Xamarin.Shell
{
    public class MeetingCreation
    {
        public int ReturnValue
        {
            get; set;
        }

        public int? Id
        {
            get; set;
        }
    }
}
