namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// A document attached to a training record.
    /// </summary>
    public class TrainingRecordDocument
    {
        public string DocumentType { get; set; }
        public int TrainingRecordId { get; set; }
    }
}
