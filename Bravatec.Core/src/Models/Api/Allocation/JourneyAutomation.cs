/*
 * Groups a journey id with its automated rules. Its auto-properties raise no change notification,
 * and Rules stays null until it is assigned.
 */
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.Allocation
{
    public class JourneyAutomation : NotifyChangedProperty
    {
        public List<JourneyAutomatedRule> Rules { get; set; }
        public long JourneyId { get; set; }
    }
}
