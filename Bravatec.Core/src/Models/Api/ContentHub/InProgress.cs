/*
 * Reports an item's updated status by item id, table id and a Ticks string. These auto-properties
 * raise no change notification and serialize under their C# names.
 */
using Bravatec.Core.Enums.ContentHub;
using Bravatec.Core.Models.Api.Licence;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace Bravatec.Core.Models.Api.ContentHub{
    public class InProgress : NotifyChangedProperty
    {
        public string Ticks { get; set; }
        public int ItemId { get; set; }
        public int TableId { get; set; }
        public StatusType UpdatedStatus { get; set; }
    }
}
