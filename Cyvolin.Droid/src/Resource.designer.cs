#pragma warning disable 1591

namespace Cyvolin.Droid {
	
	
	/// <summary>
	/// Class containing all of the designtime created resource ID's for the apps resource collection
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.2.120")]
	public partial class Resource {
		static Resource() {
			Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
	}
}
#pragma warning restore 1591
