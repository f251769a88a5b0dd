/*
 * Empty subclass of Text.Base; only the type differs, not the JSON fields.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.ArtificialIntelligence.Text
{
    public class Formalise : Base
    {



    }
}
