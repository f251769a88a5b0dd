using System.Collections.Generic;
using System.Linq;
using Bravatec.Core.Models.Api.LearningJourney;

namespace Bravatec.Xamarin.Forms.Classes
{
    /// <summary>
    /// A learning journey configuration together with the user's progress through it.
    /// </summary>
    public class ConfigurationExtended : Configuration
    {
        public List<Progress> Progress { get; set; }

        /// <summary>
        /// Copies the configuration; with extendChildren its child configurations are extended
        /// with the same progress too.
        /// </summary>
        public ConfigurationExtended(Configuration configuration, List<Progress> progress, bool extendChildren = false)
        {
            Id = configuration.Id;
            Parent_Id = configuration.Parent_Id;
            Parent_Type_Id = configuration.Parent_Type_Id;
            Status = configuration.Status;
            Name = configuration.Name;
            Order = configuration.Order;
            Media = configuration.Media;
            Dependancies = configuration.Dependancies;
            Content = configuration.Content;
            Properties = configuration.Properties;
            Children = extendChildren && configuration.Children != null
                ? configuration.Children.Select(c => c is Configuration child ? new ConfigurationExtended(child, progress, true) : c).ToList()
                : configuration.Children;
            Progress = progress;
        }
    }

    /// <summary>A learning journey item together with the user's progress.</summary>
    public class ItemExtended : Item
    {
        public List<Progress> Progress { get; set; }

        public ItemExtended(Item item, List<Progress> progress)
        {
            Id = item.Id;
            Parent_Id = item.Parent_Id;
            Parent_Type_Id = item.Parent_Type_Id;
            Name = item.Name;
            Order = item.Order;
            Dependancies = item.Dependancies;
            Action = item.Action;
            Content = item.Content;
            Media = item.Media;
            Properties = item.Properties;
            Progress = progress;
        }
    }
}
