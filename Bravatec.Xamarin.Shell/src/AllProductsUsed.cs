/*
 * A plain data holder for one product: product and custom course ids, title, description, colour,
 * icon and image addresses, a SCORM launch address, a category and two integer fields.
 */
namespace Bravatec.Xamarin.Shell
{
    public class AllProductsUsed
    {
        public int ProductId { get; set; }
        public int CustomCourseId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Colour { get; set; }
        public string IconUrl { get; set; }
        public string ImageUrl { get; set; }
        public int HTML5Live { get; set; }
        public int Active { get; set; }
        public string ScormLaunchUrl { get; set; }
        public string Category { get; set; }
    }
}
