/*
 * Pairs a decimal completion percentage with descriptive text.
 */
namespace Bravatec.Xamarin.Shell
{
    internal class PathwayProgressInfo
    {
        public decimal PercentageComplete { get; set; }
        public string Description { get; set; }
    }
}
