/*
 * Plain data holders with no behaviour: a dependency record that ties an object to a dependency
 * value with a met flag, an object-to-type pairing, and a session guid.
 */
namespace Bravatec.Xamarin.Forms
{
	public class Generic_Dependency
	{
		public int Id;
		public int Object_Id;
		public int Object_Generic_Configuration_Table_Id;
		public int Dependency_Generic_Configuration_Table_Id;
		public int Dependency_Type_Id;
		public int Dependency_Value;
		/// <summary>
		/// Not computed here, so it stays false until other code sets it.
		/// </summary>
		public bool Dependency_Met;
	}

	public class Object_Type_Id
	{
		public string __type { get; set; }
		public int Object_Id { get; set; }
		public int Type_Id { get; set; }
	} 

    public class SSOToken
    {
        public string Session_Guid { get; set; }
    }
}
