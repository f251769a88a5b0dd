/*
 * Plain data holder for one achievement; its auto-properties raise no change notifications and
 * carry no JsonProperty names.
 */
namespace Bravatec.Core.Models.Api.Misc
{
    /// <summary>
    /// Class to define each achievement;
    /// </summary>
    public class AchievementItem
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int Value { get; set; }
        public string CDN_Icon_Address { get; set; }
        public int Achieved { get; set; }
    }
}
