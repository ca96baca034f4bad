/*
 * Launcher activity shown under the splash theme that colours the status bar where supported and
 * at once starts MainActivity, while NoHistory keeps it off the back stack.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace DallaLio.Droid
{
    [Activity(Theme = "@style/Theme.Splash", MainLauncher = true, NoHistory = true)]
    public class SplashActivity : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            var windowInstance = this.Window;
            // Translucent status must be cleared and system bar backgrounds enabled, or the colour
            // set below for API 21 and later is not drawn.
            windowInstance.ClearFlags(WindowManagerFlags.TranslucentStatus);
            windowInstance.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);

            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
                windowInstance.SetStatusBarColor(new Android.Graphics.Color(88, 50, 125));

            StartActivity(typeof(MainActivity));
        }
    }

    /// <summary>
    /// A helper interface to push onto forms.
    /// </summary>
    interface PushPageFromNative
    {
        void PushPage();
    }
}
