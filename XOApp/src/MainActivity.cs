/*
 * Launcher activity that keeps its first live instance in a static field and, on each resume, runs
 * the app's optional login-state callback, ignoring any exception it throws.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Microsoft.Maui;
using Microsoft.Maui.Storage;

namespace XOApp;

[Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density)]
public class MainActivity : MauiAppCompatActivity
{
	public static Activity? MainAct;
	protected override void OnCreate(Bundle? savedInstanceState)
	{
		base.OnCreate(savedInstanceState);

		// The recorded instance is replaced only once it is destroyed, so a newer instance won't
		// displace a live one.
		if (MainAct == null || MainAct.IsDestroyed)
			MainAct = this;
	}

	protected override void OnResume()
	{
		base.OnResume();
		try
		{
			App.NeedExtraHandleLoginState?.Invoke();
		}
		catch { }
	}
}
