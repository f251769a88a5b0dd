namespace Bravatec.Core.Models.Api.Pathway
{
    /// <summary>
    /// Top-level pathway. It uses only the shared Base fields.
    /// </summary>
    public class Pathway : Base
    {
    }
}
