/*
 * Receives browser redirects on the callback scheme, saves their data string to preferences under
 * a fixed key, then finishes and starts the main activity, reusing the recorded instance's intent
 * when there is one.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Microsoft.Maui.Storage;

namespace XOApp
{
	[Activity(NoHistory = true, LaunchMode = LaunchMode.SingleTop, Exported = true)]
	[IntentFilter(new[] { Android.Content.Intent.ActionView },
		Categories = new[] { Android.Content.Intent.CategoryDefault, Android.Content.Intent.CategoryBrowsable, Android.Content.Intent.ActionView },
		DataScheme = CALLBACK_SCHEME)]
	public class WebAuthenticatorIntermediateActivity : Activity
	{
		const string CALLBACK_SCHEME = "xochatbot";

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			// A redirect with blank data stores nothing, so any value saved earlier stays in
			// place.
			if (Intent != null && !string.IsNullOrWhiteSpace(Intent.DataString))
			{
				Preferences.Set("signinstring", Intent.DataString);
			}

			// finish this activity
			Finish();
			// Start our main activity, which will pick up the data
			StartActivity(MainActivity.MainAct?.Intent ?? new Intent(this, typeof(MainActivity)));
		}
	}
}
