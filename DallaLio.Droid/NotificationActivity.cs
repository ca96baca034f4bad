/*
 * Activity launched from a tapped push notification. It reads the "title" and "meta_data" extras
 * set by the messaging service, styles the status bar like MainActivity, initializes the plugin
 * renderers and Forms, and loads App with the title, the body and true.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Android.Graphics.Color;

namespace DallaLio.Droid
{
    [Activity(Label = "NotificationActivity")]
    public class NotificationActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // A missing extra gives null, and that null is passed to App unchanged.
            var metaData = Intent.GetStringExtra("meta_data");
            var messageTitle = Intent.GetStringExtra("title");


            var window = Window;
            window.ClearFlags(WindowManagerFlags.TranslucentStatus);
            window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);

            // Status bar coloring needs API 21 (Lollipop) or later.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                window.SetStatusBarColor(Color.Rgb(88, 50, 125));
            }

            // All renderers and Forms itself must be initialized before LoadApplication builds the
            // pages.
            LabelHtml.Forms.Plugin.Droid.HtmlLabelRenderer.Initialize();
            CarouselView.FormsPlugin.Android.CarouselViewRenderer.Init();
            ImageCircle.Forms.Plugin.Droid.ImageCircleRenderer.Init();
            FFImageLoading.Forms.Platform.CachedImageRenderer.Init(true);
            Xamarin.Forms.Forms.Init(this, savedInstanceState);
            LoadApplication(new App(messageTitle, metaData, true));
        }

    }
}
