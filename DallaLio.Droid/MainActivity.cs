/*
 * Main launcher activity that sets up the Forms layouts, plugin renderers and status bar,
 * subscribes the device's Android ID through Subscription, and then loads the shared App. It is
 * also the target of links with the declared custom scheme. Whether the launching intent carries a
 * "data" extra decides the last argument passed to App.
 */
using System;

using Android.App;
using Android.Content.PM;
using Android.OS;
using WindowsAzure.Messaging;

using Firebase.Messaging;
using Android.Util;
using Android.Graphics;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using System.Runtime;
using Android.Widget;
using Android.Provider;
using Android.Views;
using Android.Content;
using Color = Android.Graphics.Color;
using DallaLio.Helpers;

namespace DallaLio.Droid
{
    /// <summary>
    /// SingleTask keeps one instance of this activity, and the declared configuration changes are
    /// handled without recreating it.
    /// </summary>
    [Activity(Label = "Enterprise INC", Icon = "@drawable/ic_launcher", Theme = "@style/MainTheme", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTask, ConfigurationChanges = (ConfigChanges.ScreenSize | ConfigChanges.Orientation))]
    [IntentFilter(new[] { Intent.ActionView },
       Categories = new[] { Intent.CategoryBrowsable, Intent.CategoryDefault },
       DataScheme = "govmtenterpriseincentives",
       AutoVerify = true)]
    public class MainActivity : FormsAppCompatActivity
    {
        NotificationHub hub;
        public const string TAG = "MainActivity";


        protected override void OnCreate(Bundle bundle)
        {
            // Both layout resources are set before base.OnCreate so the Forms activity inflates
            // them during creation.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            base.OnCreate(bundle);

            RequestedOrientation = ScreenOrientation.Portrait;
            // Debug aid: every non-null extra key is logged with its value read as a string.
            if (this.Intent.Extras != null)
            {
                foreach (var key in this.Intent.Extras.KeySet())
                {
                    if (key != null)
                    {
                        var value = this.Intent.Extras.GetString(key);
                        Log.Debug(TAG, "Key: {0} Value: {1}", key, value);
                    }
                }
            }

            // The plugin renderers are initialized around Forms.Init and before LoadApplication,
            // so pages that use them can be rendered.
            LabelHtml.Forms.Plugin.Droid.HtmlLabelRenderer.Initialize();
            Xamarin.Forms.Forms.Init(this, bundle);
            CarouselView.FormsPlugin.Android.CarouselViewRenderer.Init();
            ImageCircle.Forms.Plugin.Droid.ImageCircleRenderer.Init();
            FFImageLoading.Forms.Platform.CachedImageRenderer.Init(true);
            FFImageLoading.Forms.Platform.CachedImageRenderer.InitImageViewHandler();
            var window = Window;
            window.ClearFlags(WindowManagerFlags.TranslucentStatus);
            window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);

            var sub = new Subscription();
            // The Android ID is read through the Forms context, which Forms.Init above has set up.
            var uuid = Android.Provider.Settings.Secure.GetString(Xamarin.Forms.Forms.Context.ContentResolver, Android.Provider.Settings.Secure.AndroidId);
            sub.Subscribe(uuid);

            // SetStatusBarColor exists only from API 21 (Lollipop), so older devices keep the
            // theme's bar color.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                window.SetStatusBarColor(Color.Rgb(88, 50, 125));
            }

            // An intent with a "data" extra gives App("", "", true), and a plain launch from the
            // icon gives App("", "", false).
            var intentStr = Intent.GetStringExtra("data");
            if(intentStr == null)
            {
                LoadApplication(new App("", "", false));

            }
            else
            {
                LoadApplication(new App("", "", true));
            }
        }
    }
}
