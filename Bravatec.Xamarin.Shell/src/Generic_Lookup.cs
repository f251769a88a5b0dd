/*
 * Base lookup row: id, parent, table and key ids, description, and creator and amender ids.
 */
namespace Bravatec.Xamarin.Shell
{
    public class Generic_Lookup
	{
		public long Id { get; set; }
		public int ParentId { get; set; }
		public int TableId { get; set; }
		public int KeyId { get; set; }
		public string Description { get; set; }
		public int CreateId { get; set; }
		public int AmendId { get; set; }

	}
}
