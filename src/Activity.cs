/*
 * Three Android activities start the app's screens. Activity1 is the launcher: it sets up AdMob
 * and Xamarin.Forms, loads the Forms App, and asks for storage permission at runtime on Android
 * 6.0 and later. Activity2 and Activity3 each host a MonoGame game: Game1 in portrait and Game2 in
 * sensor landscape. Each one shows the game's view, hides the system bars in immersive mode, then
 * starts the game loop.
 */
using System;
using System.Diagnostics;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Microsoft.Xna.Framework;
using Xamarin.Forms.Platform.Android;

namespace RhythmRemote
{
    [Activity(Label = "RhythmRemote", MainLauncher = true, Icon = "@drawable/icon", AlwaysRetainTaskState = true, LaunchMode = LaunchMode.SingleInstance)]
    public class Activity1 : FormsApplicationActivity
    {
        private readonly string[] perms =
{
    Android.Manifest.Permission.ReadExternalStorage,
    Android.Manifest.Permission.WriteExternalStorage
};
        private const int RequestStorageId = 0;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // Both AdMob set-up calls run before LoadApplication, so they are done before the App
            // builds any page.
            Xamarinos.AdMob.Forms.Android.AdBannerRenderer.Init();          //Admob CALL FOR ANDROID ONLY
            Xamarinos.AdMob.Forms.CrossAdmobManager.Init("YOUR_ADMOB_APP_ID");
            // Forms must be set up with this activity before LoadApplication creates the App.
            Xamarin.Forms.Forms.Init(this, bundle);
            LoadApplication(new RhythmRemote.App());
            // Runtime permission requests exist only from API 23 (M); earlier versions grant
            // manifest permissions at install time.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                // RequestStorageId is passed as the request code that identifies this request in
                // the permission result callback.
                ActivityCompat.RequestPermissions(this, new string[]
                {
               Android.Manifest.Permission.WriteExternalStorage
                }, RequestStorageId);

            }
        }
    }


    [Activity(Label = "RhythmRemote",
              Icon = "@drawable/icon",
              Theme = "@style/Theme.Splash",
              AlwaysRetainTaskState = true,
              LaunchMode = LaunchMode.SingleInstance,
              ScreenOrientation = ScreenOrientation.Portrait,
              ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden | ConfigChanges.ScreenSize)]
    public class Activity2 : AndroidGameActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Window.AddFlags(WindowManagerFlags.Fullscreen);

            // The game exposes its Android View through its Services, so the game must be created
            // before SetContentView can show that view.
            var g = new Game1();
            SetContentView((View)g.Services.GetService(typeof(View)));
            var view = this.Window.DecorView;
            // The current visibility bits are read and OR-ed so that flags already set are kept;
            // ImmersiveSticky lets a swipe show the bars for a moment before they hide again.
            var uiOptions = (int)view.SystemUiVisibility;
            uiOptions |= (int)SystemUiFlags.LowProfile;
            uiOptions |= (int)SystemUiFlags.Fullscreen;
            uiOptions |= (int)SystemUiFlags.HideNavigation;
            uiOptions |= (int)SystemUiFlags.Immersive;
            uiOptions |= (int)SystemUiFlags.ImmersiveSticky;
            view.SystemUiVisibility = (StatusBarVisibility)uiOptions;


            // Run starts the game loop only after the view and system UI flags are in place.
            g.Run();
        }
    }

    [Activity(Label = "RhythmRemote",
              Icon = "@drawable/icon",
              Theme = "@style/Theme.Splash",
              AlwaysRetainTaskState = true,
              LaunchMode = LaunchMode.SingleInstance,
              ScreenOrientation = ScreenOrientation.SensorLandscape,
              ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden | ConfigChanges.ScreenSize)]
    public class Activity3 : AndroidGameActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Window.AddFlags(WindowManagerFlags.Fullscreen);

            // Same set-up as Activity2, but for Game2, which shows the networked status screen in
            // landscape.
            var g = new Game2();
            SetContentView((View)g.Services.GetService(typeof(View)));
            var view = this.Window.DecorView;
            var uiOptions = (int)view.SystemUiVisibility;
            uiOptions |= (int)SystemUiFlags.LowProfile;
            uiOptions |= (int)SystemUiFlags.Fullscreen;
            uiOptions |= (int)SystemUiFlags.HideNavigation;
            uiOptions |= (int)SystemUiFlags.Immersive;
            uiOptions |= (int)SystemUiFlags.ImmersiveSticky;
            view.SystemUiVisibility = (StatusBarVisibility)uiOptions;


            g.Run();
        }
    }


}
