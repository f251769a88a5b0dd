/*
 * Adds nothing to Swimlane.Base; it gives the compact swimlane shape its own concrete type with
 * only the base fields.
 */
using Bravatec.Core.Enums.ContentHub;
using Bravatec.Core.Enums.Sql;
using Bravatec.Core.Interfaces.Api.ContentHub;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.ContentHub.Swimlane{

    public class Compact : Swimlane.Base
    {
        public Compact() { }
    }

}
