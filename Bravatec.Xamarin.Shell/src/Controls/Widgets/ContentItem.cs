
namespace Bravatec.Xamarin.Shell.Controls.Widgets
{
    /// <summary>
    /// The LJ content item
    /// </summary>
    class ContentItem : Core.Models.Api.LearningJourney.Item
    {
        /// <summary>
        /// Gets or sets the locked.
        /// </summary>
        /// <value>The locked.</value>
        public bool Locked { get; set; }

        /// <summary>
        /// Gets or sets the locked message.
        /// </summary>
        /// <value>The locked message.</value>
        public string LockedMessage { get; set; } = "Locked";
    }

    /// <summary>
    /// The LJ content configuration
    /// </summary>
    class ContentConfigration : Core.Models.Api.LearningJourney.Configuration
    {
        /// <summary>
        /// Gets or sets the locked.
        /// </summary>
        /// <value>The locked.</value>
        public bool Locked { get; set; }

        /// <summary>
        /// Gets or sets the locked message.
        /// </summary>
        /// <value>The locked message.</value>
        public string LockedMessage { get; set; } = "Locked";
    }
}
