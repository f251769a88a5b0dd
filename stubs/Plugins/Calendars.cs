// Stands in for CClarke.Plugin.Calendars: the phone's calendars and their events, kept in memory
// (the phone starts with one writable calendar of its own).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Calendars.Abstractions;

namespace Plugin.Calendars
{
    public static class CrossCalendars
    {
        public static ICalendars Current { get; } = new CalendarsImplementation();
    }

    class CalendarsImplementation : ICalendars
    {
        readonly List<Calendar> calendars = new List<Calendar> { new Calendar { ExternalID = "1", Name = "Calendar", AccountName = "Phone", CanEditEvents = true } };
        readonly Dictionary<string, List<CalendarEvent>> events = new Dictionary<string, List<CalendarEvent>>();

        public Task<IList<Calendar>> GetCalendarsAsync()
        {
            lock (calendars)
                return Task.FromResult<IList<Calendar>>(calendars.ToList());
        }

        public Task<IList<CalendarEvent>> GetEventsAsync(Calendar calendar, DateTime start, DateTime end)
        {
            lock (calendars)
                return Task.FromResult<IList<CalendarEvent>>(events.TryGetValue(calendar.ExternalID, out var list) ? list.Where(e => e.End >= start && e.Start <= end).ToList() : new List<CalendarEvent>());
        }

        /// <summary>Adds the event (giving it an id) or replaces the one with its id.</summary>
        public Task AddOrUpdateEventAsync(Calendar calendar, CalendarEvent calendarEvent)
        {
            lock (calendars)
            {
                if (!calendars.Any(c => c.ExternalID == calendar.ExternalID))
                    throw new ArgumentException("Specified calendar does not exist on device", nameof(calendar));
                if (!calendar.CanEditEvents)
                    throw new UnauthorizedAccessException("Cannot edit calendar " + calendar.Name);
                if (!events.TryGetValue(calendar.ExternalID, out var list))
                    events[calendar.ExternalID] = list = new List<CalendarEvent>();
                // The caller's event object itself is stored, so later changes to it change the
                // stored event; the real plugin writes the event to the device's calendar
                // provider.
                list.RemoveAll(e => calendarEvent.ExternalID != null && e.ExternalID == calendarEvent.ExternalID);
                // A new id here is a 32-digit hex GUID, not an id given by the device's calendar
                // provider as in the real plugin.
                calendarEvent.ExternalID = calendarEvent.ExternalID ?? Guid.NewGuid().ToString("N");
                list.Add(calendarEvent);
            }
            return Task.CompletedTask;
        }
    }

    /// <summary>Imported by the app with "using static"; nothing in it is used.</summary>
    public static class CalendarRecurrence { }
}

namespace Plugin.Calendars.Abstractions
{
    public interface ICalendars
    {
        Task<IList<Calendar>> GetCalendarsAsync();
        Task<IList<CalendarEvent>> GetEventsAsync(Calendar calendar, DateTime start, DateTime end);
        Task AddOrUpdateEventAsync(Calendar calendar, CalendarEvent calendarEvent);
    }

    public class Calendar
    {
        public string ExternalID { get; set; }
        public string Name { get; set; }
        public string AccountName { get; set; }
        public bool CanEditEvents { get; set; }
    }

    public class CalendarEvent
    {
        public string ExternalID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Location { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
    }
}
