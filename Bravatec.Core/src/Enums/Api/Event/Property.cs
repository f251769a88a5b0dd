namespace Bravatec.Core.Enums.Api.Event
{
    /// <summary>The names an event course's or type's properties go by (read by name, e.g. "MaxAttendees").</summary>
    public enum Property
    {
        Attendees,
        Cancelled,
        MaxAttendees,
        MinAttendees,
        InviteOnly,
        WaitingListAllowed,
        OnlineId,
        Arrangments,
        Agenda,
        Category
    }
}
