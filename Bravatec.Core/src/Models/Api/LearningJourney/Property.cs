using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.LearningJourney
{
    /// <summary>
    /// Settings
    /// </summary>
    public class Property : Base
    {
    }
}
