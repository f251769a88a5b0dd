/*
 * Four-field JSON model whose keys are multiid, childid, newparentid and retainchildren. Each
 * setter stores its value and then calls the inherited OnPropertyChanged with the nameof-derived
 * name.
 */
namespace Bravatec.Core.Models.Api.Admin
{
    public class HierarchyMoverModel : NotifyChangedProperty
    {
        /// <summary>
        /// All fields are non-nullable, so keys missing from a payload leave 0 for the ids and
        /// false for RetainChildren, which can't be told apart from an explicit 0 or false.
        /// </summary>
        private int _multiId;
        private int _childId;
        private int _newParentId;
        private bool _retainChildren;

        [Newtonsoft.Json.JsonProperty("multiid")]
        public int MultiId
        {
            get => _multiId; 
            set
            {
                _multiId = value;
                OnPropertyChanged(nameof(MultiId));
            }
        }

        [Newtonsoft.Json.JsonProperty("childid")]
        public int ChildId
        {
            get => _childId; 
            set
            {
                _childId = value;
                OnPropertyChanged(nameof(ChildId));
            }
        }

        [Newtonsoft.Json.JsonProperty("newparentid")]
        public int NewParentId
        {
            get => _newParentId; 
            set
            {
                _newParentId = value;
                OnPropertyChanged(nameof(NewParentId));
            }
        }

        /// <summary>
        /// With default serializer settings, a JSON null here fails deserialization, since a plain
        /// bool can't hold null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("retainchildren")]
        public bool RetainChildren
        {
            get => _retainChildren; 
            set
            {
                _retainChildren = value;
                OnPropertyChanged(nameof(RetainChildren));
            }
        }

    }
}
