#pragma warning disable 1591

namespace Bravatec.Xamarin.Shell.Droid {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.2.120")]
    public partial class Resource {
        public partial class Style {
            private Style() {
            }
        }
    }
}
#pragma warning restore 1591
