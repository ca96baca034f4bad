// Stand-in for the Android API that the Android head calls. Activities, services, intents and
// notifications are handed to the stand-in device (AndroidDevice), which runs them.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public Content.PM.ScreenOrientation ScreenOrientation { get; set; }
        public Content.PM.LaunchMode LaunchMode { get; set; }
        public Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) => Actions = actions;
        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string DataScheme { get; set; }
        public bool AutoVerify { get; set; }
    }

    public class Activity : ContextWrapper
    {
        public Intent Intent { get; set; }
        public Window Window { get; } = new Window();
        public Content.PM.ScreenOrientation RequestedOrientation { get; set; }

        /// <summary>
        /// The base OnCreate does nothing here, unlike Android's, which restores saved view state
        /// and must be called by every override.
        /// </summary>
        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        /// <summary>
        /// The device's call that starts this activity.
        /// </summary>
        public void Create(Bundle savedInstanceState) => OnCreate(savedInstanceState);
    }

    public class Service : ContextWrapper
    {
    }

    public class Application : ContextWrapper
    {
        public static Context Context { get; } = new Application();
    }

    public enum PendingIntentFlags
    {
        OneShot = 1073741824,
        UpdateCurrent = 134217728
    }

    public class PendingIntent
    {
        public Intent Intent { get; private set; }

        /// <summary>
        /// The request code and flags are ignored here, unlike Android, where UpdateCurrent
        /// replaces the extras of a matching pending intent and OneShot lets it fire only once.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) =>
            new PendingIntent { Intent = intent };
    }

    public class Notification
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public PendingIntent ContentIntent { get; set; }
        public bool AutoCancel { get; set; }
    }

    public class NotificationManager
    {
        public static NotificationManager FromContext(Context context) => new NotificationManager();

        public void Notify(int id, Notification notification) => AndroidDevice.Current.Post(id, notification);
    }
}

namespace Android.Content
{
    public class Context
    {
        public ContentResolver ContentResolver { get; } = new ContentResolver();
        public Res.Resources Resources { get; } = new Res.Resources();

        public void StartActivity(Type type) => StartActivity(new Intent(this, type));

        public void StartActivity(Intent intent) => AndroidDevice.Current.StartActivity(intent);
    }

    public class ContextWrapper : Context
    {
    }

    public class ContentResolver
    {
    }

    [Flags]
    public enum ActivityFlags
    {
        ClearTop = 67108864,
        NewTask = 268435456
    }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string CategoryDefault = "android.intent.category.DEFAULT";

        public Intent(Context context, Type type) => Component = type;

        public Type Component { get; }
        public ActivityFlags Flags { get; private set; }

        /// <summary>
        /// Null until an extra is put, as on Android.
        /// </summary>
        public Bundle Extras { get; private set; }

        public Intent PutExtra(string name, string value)
        {
            Extras ??= new Bundle();
            Extras.PutString(name, value);
            return this;
        }

        public string GetStringExtra(string name) => Extras?.GetString(name);

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }
    }
}

namespace Android.Content.Res
{
    public class Resources
    {
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation
    {
        Unspecified = -1,
        Portrait = 1
    }

    public enum LaunchMode
    {
        Multiple = 0,
        SingleTask = 2
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenSize = 1024
    }
}

namespace Android.OS
{
    public class Bundle
    {
        readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public ICollection<string> KeySet() => values.Keys;

        public string GetString(string key) => values.TryGetValue(key, out var value) ? value : null;

        public void PutString(string key, string value) => values[key] = value;
    }

    public enum BuildVersionCodes
    {
        Lollipop = 21,
        P = 28
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// Always reports API level 28, unlike Android, which reports the level of the device
            /// it runs on.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.P;
        }
    }
}

namespace Android.Util
{
    public static class Log
    {
        /// <summary>
        /// Returns 0 rather than the number of bytes written, as Android's Log.d does.
        /// </summary>
        public static int Debug(string tag, string message)
        {
            System.Diagnostics.Debug.WriteLine(tag + ": " + message);
            return 0;
        }

        public static int Debug(string tag, string format, params object[] args) => Debug(tag, string.Format(format, args));
    }
}

namespace Android.Views
{
    [Flags]
    public enum WindowManagerFlags
    {
        TranslucentStatus = 67108864,
        DrawsSystemBarBackgrounds = int.MinValue
    }

    public class Window
    {
        public WindowManagerFlags Flags { get; private set; }
        public Graphics.Color StatusBarColor { get; private set; }

        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;

        public void ClearFlags(WindowManagerFlags flags) => Flags &= ~flags;

        /// <summary>
        /// Only records the color; on Android it shows only when DrawsSystemBarBackgrounds is set
        /// and TranslucentStatus is cleared.
        /// </summary>
        public void SetStatusBarColor(Graphics.Color color) => StatusBarColor = color;
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3
    }

    public class MotionEvent
    {
        public MotionEvent(MotionEventActions action) => Action = action;

        public MotionEventActions Action { get; }
    }

    public class View
    {
        public event EventHandler<TouchEventArgs> Touch;

        /// <summary>
        /// The device's finger on this view.
        /// </summary>
        public void DispatchTouch(MotionEventActions action) => Touch?.Invoke(this, new TouchEventArgs(new MotionEvent(action)));

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(MotionEvent e) => Event = e;

            public MotionEvent Event { get; }
        }
    }
}

namespace Android.Widget
{
    public class Button : Views.View
    {
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int r, int g, int b)
        {
            R = r;
            G = g;
            B = b;
        }

        public int R { get; }
        public int G { get; }
        public int B { get; }

        public static Color Rgb(int r, int g, int b) => new Color(r, g, b);
    }

    public class Bitmap
    {
    }

    public static class BitmapFactory
    {
        /// <summary>
        /// Ignores the resource id and gives an empty bitmap, where Android decodes the resource.
        /// </summary>
        public static Bitmap DecodeResource(Content.Res.Resources resources, int id) => new Bitmap();
    }
}

namespace Android.Media
{
    public enum RingtoneType
    {
        Notification = 2
    }

    public static class RingtoneManager
    {
        public static Net.Uri GetDefaultUri(RingtoneType type) => new Net.Uri("content://settings/system/notification_sound");
    }
}

namespace Android.Net
{
    public class Uri
    {
        public Uri(string text) => Text = text;

        public string Text { get; }
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";

            /// <summary>
            /// Any setting but ANDROID_ID gives null here, while Android also returns values for
            /// other secure settings.
            /// </summary>
            public static string GetString(ContentResolver resolver, string name) =>
                name == AndroidId ? AndroidDevice.Current.AndroidId : null;
        }
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.Support.V4.App
{
    public class NotificationCompat
    {
        public class Builder
        {
            readonly Android.App.Notification notification = new Android.App.Notification();

            public Builder(Context context)
            {
            }

            /// <summary>
            /// The sound, small icon and large icon setters ignore their arguments here; Android's
            /// builder keeps them on the notification.
            /// </summary>
            public Builder SetSound(Net.Uri sound) => this;

            public Builder SetSmallIcon(int icon) => this;

            public Builder SetLargeIcon(Graphics.Bitmap icon) => this;

            public Builder SetContentIntent(Android.App.PendingIntent intent)
            {
                notification.ContentIntent = intent;
                return this;
            }

            public Builder SetContentTitle(string title)
            {
                notification.Title = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                notification.Text = text;
                return this;
            }

            public Builder SetAutoCancel(bool autoCancel)
            {
                notification.AutoCancel = autoCancel;
                return this;
            }

            public Android.App.Notification Build() => notification;
        }
    }
}
