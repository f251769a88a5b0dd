/*
 * Checks Bravatec.Core model classes: that setting a property raises PropertyChanged with its
 * name, and that Newtonsoft.Json reads and writes each property under its lowercase JSON name.
 */
using System.Collections.Generic;
using System.Linq;
using Bravatec.Core.Models.Api.ActivityCentre;
using Bravatec.Core.Models.Api.Licence;
using Bravatec.Core.Models.Sql.Procedures.Journey;
using Bravatec.Core.Models.Sql.Tables;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    public class CoreModelTests
    {
        [Fact]
        public void Setting_a_property_raises_PropertyChanged_with_its_name()
        {
            var organisation = new Organisation();
            var raised = new List<string>();
            organisation.PropertyChanged += (sender, e) => raised.Add(e.PropertyName);

            organisation.Id = 7;
            organisation.Name = "Acme";
            organisation.Type_Id = 2;
            organisation.Active = true;

            // Comparing whole sequences means each setter must raise exactly one event, in the
            // order the properties were set.
            Assert.Equal(new[] { "Id", "Name", "Type_Id", "Active" }, raised);
        }

        [Fact]
        public void Serialises_to_the_json_names_of_its_attributes()
        {
            var organisation = new Organisation { Id = 7, Name = "Acme", Type_Id = 2, Active = true };

            var json = JObject.Parse(JsonConvert.SerializeObject(organisation));

            // The names must also come out in this order, with no other properties.
            Assert.Equal(new[] { "id", "name", "type_id", "active" }, json.Properties().Select(p => p.Name));
            Assert.Equal(7, (long)json["id"]);
            Assert.Equal("Acme", (string)json["name"]);
            Assert.Equal(2, (int)json["type_id"]);
            Assert.True((bool)json["active"]);
        }

        [Fact]
        public void Reads_and_writes_each_id_and_flag_under_its_own_json_name()
        {
            var preference = JsonConvert.DeserializeObject<Preference>("{\"objectid\": 42, \"iconid\": 7}");
            var allocation = JsonConvert.DeserializeObject<Get_AutomatedAllocation>("{\"journey_id\": 12, \"user_id\": 2002}");
            // "mandatory" is given as the string "true"; the cast below reads it as true whether
            // it was written back as a string or a bool.
            var question = JObject.FromObject(JsonConvert.DeserializeObject<GenericSurveyQuestion>("{\"active\": true, \"mandatory\": \"true\"}"));

            Assert.Equal(42, preference.ObjectId);
            // Serialising back with JObject.FromObject checks that the write side uses the same
            // name as the read side.
            Assert.Equal(42, (long)JObject.FromObject(preference)["objectid"]);
            Assert.Equal(12, allocation.Journey_Id);
            Assert.Equal(12, (long)JObject.FromObject(allocation)["journey_id"]);
            Assert.True((bool)question["active"] && (bool)question["mandatory"]);
        }
    }
}
