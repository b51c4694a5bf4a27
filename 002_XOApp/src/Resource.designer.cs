#pragma warning disable 1591

namespace XOApp
{
	// Aapt-generated file. This file is generated automatically by Android tools during build. Please don't modify.
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.1.99.25")]
	public partial class Resource
	{
		static Resource ()
		{
			global::Android.Runtime.ResourceIdManager.UpdateIdValues ();
		}
	}
}
