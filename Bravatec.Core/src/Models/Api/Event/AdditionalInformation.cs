/*
 * Plain id and text pair, serialized under the default names Id and Information.
 */
namespace Bravatec.Core.Models.Api.Event
{
    public class AdditionalInformation
    {
        public long Id { get; set; }
        public string Information { get; set; }
    }
}
