namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// A pathway group as the group and folder menus hold it: the API's pathway group (id,
    /// description, pathway and whether the user is a member).
    /// </summary>
    public class PathwayGroups : Bravatec.Core.Models.Api.Pathway.PathwayGroup
    {
    }
}
