/*
 * Plain playlist record with auto-properties, with no change calls and no JSON name attributes.
 * Newtonsoft therefore uses the property names as written, such as Parent_Id, and only
 * DisplayOrder and Parent_Id can be null.
 */
namespace Bravatec.Core.Models.Api.Media
{
    using System;

    public class Playlist
    {
        public System.DateTime CreateDate { get; set; }
        public System.DateTime AmendDate { get; set; }
        public int Id { get; set; }
        public int MultiId { get; set; }
        public int Active { get; set; }
        public int ThumbnailResourceId { get; set; }
        public int CreateId { get; set; }
        public int AmendId { get; set; }
        public Nullable<int> DisplayOrder { get; set; }
        public Nullable<int> Parent_Id { get; set; }
        public string Title { get; set; }
        public string PlaylistType { get; set; }

    }

}
