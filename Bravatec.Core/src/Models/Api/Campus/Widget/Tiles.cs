/*
 * Data-driven widget with no members beyond the inherited datasources and Base fields.
 */
using Newtonsoft.Json;

using Api = Bravatec.Core.Models.Api;

namespace Bravatec.Core.Models.Api.Campus.Widget
{
    public class Tiles : BaseDataDriven
    {
        public Tiles() { }
    }
}
