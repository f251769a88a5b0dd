/*
 * Holds branding file data. Urls pairs a filename with candidate locations and a ContentType, and
 * Configuration pairs a filename with a dynamic value.
 */
using Bravatec.Core.Enums.Campus;
using Bravatec.Core.Enums.Sql;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Campus.Branding
{
    public class Urls
    {
        public string Filename { get; set; }
        public string[] Locations { get; set; }
        public ContentType ReturnContentType { get; set; }
    }
    public class Configuration
    {
        public string Filename { get; set; }
        public dynamic Value { get; set; }
    }
}
