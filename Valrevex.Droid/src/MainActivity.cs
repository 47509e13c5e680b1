/*
 * Starts the shared Xamarin.Forms App as the Android launcher activity. The activity handles
 * rotation, screen-size and UI-mode changes itself instead of being recreated, and it passes
 * runtime permission answers on to Xamarin.Essentials.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;

namespace Valrevex.Droid
{
    [Activity(Label = "Him Atithi", Theme = "@style/MainTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Essentials is given the activity before App is created, so code run while App is
            // built can already use it.
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            LoadApplication(new App());
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
