/*
 * Holds lists of tag strings and Templates as plain auto-properties without change notification.
 */
using Bravatec.Core.Models.Api.Campus.List;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.Campus.Widget
{
    public class Library
    {
        public List<string> Tags { get; set; }
        public List<Template> Templates { get; set; }
    }
}
