#pragma warning disable 1591

namespace Lanrivik.Droid {
	
	
	/// <summary>
	/// Ang mga bagay na mga resources ng aplikasyon.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.2.120")]
	public partial class Resource {
		
		static Resource() {
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
	}
}
