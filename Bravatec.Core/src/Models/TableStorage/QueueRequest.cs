using Bravatec.Core.Enums.TableStorage;
using Bravatec.Core.Interfaces.TableStorage;

namespace Bravatec.Core.Models.TableStorage;

public class QueueRequest
{
    //Queue Request Model, will represent the data received in the body of the request
    public QueueAction Action { get; set; }
    /// <summary>
    /// Interface-typed, so Newtonsoft needs type names or a converter to deserialise it.
    /// </summary>
    public IQueueObject Object { get; set; }
}
