/*
 * Plain widget template record with no JsonProperty attributes and no change notification.
 * Newtonsoft therefore matches JSON keys to the property names themselves, falling back to
 * case-insensitive matching when reading.
 */
using System;
using Bravatec.Core.Models.Api.Campus.List;

namespace Bravatec.Core.Models.Api.Campus.Widget
{
    public class Template
    {
        public Int64 Id { get; set; }
        
        public String Name { get; set; }
        
        public String Description { get; set; }
        
        public String Icon_Url { get; set; }
        
        public Int16 Default_Colspan { get; set; }

        public Int16 Default_Rowspan { get; set; }
        
        public String Json_Template { get; set; }
        
        public Widget Widget { get; set; }
    }

    /// <summary>
    /// Carries only the widget Id that Template.Widget refers to.
    /// </summary>
    public class Widget
    {
        public Int64 Id { get; set; }
    }
}
