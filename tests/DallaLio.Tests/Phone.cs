using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using Android;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DallaLio.Tests
{
    /// <summary>
    /// The app on a stand-in device, against the portal API replacement, as the start command
    /// runs them; each phone has a storage folder of its own unless one is handed on.
    /// </summary>
    public sealed class Phone : IDisposable
    {
        static readonly Lazy<string> api = new Lazy<string>(() =>
        {
            var server = DallaLio.Server.PortalServer.Create(new[] { "--urls", "http://127.0.0.1:0" });
            server.StartAsync().Wait();
            var address = server.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            Environment.SetEnvironmentVariable("DALLALIO_API_URL", address);
            return address;
        });

        public Phone(string folder = null, bool offline = false, string activity = null, IDictionary<string, string> extras = null)
        {
            Api = api.Value;
            Reachable();
            Folder = folder ?? Path.Combine(Path.GetTempPath(), "dallalio-" + Guid.NewGuid().ToString("N"));
            Device = new AndroidDevice(typeof(DallaLio.Droid.MainActivity).Assembly, Folder);
            Plugin.Connectivity.CrossConnectivity.Current.IsConnected = !offline;
            Device.Start(activity, extras);
        }

        public string Api { get; }
        public string Folder { get; }
        public AndroidDevice Device { get; }

        public IReadOnlyList<string> Screen => Device.Screen;

        public string Shown => string.Join("\n", Device.Screen);

        public int See(string text, int seconds = 15) => Device.WaitFor(text, seconds);

        public void Tap(string text) => Do("tap " + See(text));

        public void Type(string field, string text) => Do("type " + See(field) + " " + text);

        public void Do(string command)
        {
            var reply = Device.Command(command);
            Assert.True(reply == null, reply);
        }

        /// <summary>
        /// The number of the first line after the line holding the anchor that holds the text.
        /// </summary>
        public int LineAfter(string anchor, string text)
        {
            See(anchor);
            return Screen.SkipWhile(l => !l.Contains(anchor)).Select(l => int.Parse(l.Trim().Split(' ')[0]))
                .First(n => Screen[n - 1].Contains(text));
        }

        /// <summary>
        /// Shows a page the way a caller of it would: pushed on the app's navigation.
        /// </summary>
        public void Open(Func<Xamarin.Forms.Page> page) =>
            Device.Invoke(() => Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(page()));

        /// <summary>
        /// The push tags the hub holds for this device.
        /// </summary>
        public IReadOnlyList<string> Tags => WindowsAzure.Messaging.NotificationHub.RegistrationOf(Device.Token)?.Tags ?? new string[0];

        public void Subscribe(string type, string id) =>
            Assert.True(new HttpClient().PostAsync(Api + "/wp-json/v1/subscribers",
                new StringContent("{\"type\":\"" + type + "\",\"id\":\"" + id + "\",\"subscriber_id\":\"" + Device.AndroidId + "\"}")).Result.IsSuccessStatusCode);

        /// <summary>
        /// Points the app at an address where nothing answers, until Reachable.
        /// </summary>
        public void Unreachable() => Environment.SetEnvironmentVariable("DALLALIO_API_URL", "http://127.0.0.1:1");

        public void Reachable() => Environment.SetEnvironmentVariable("DALLALIO_API_URL", Api);

        public string AppFile(string name) => Path.Combine(Device.AppDataFolder, name);

        /// <summary>
        /// An answer of the API, as the app's requests left it.
        /// </summary>
        public string Get(string route) => new HttpClient().GetStringAsync(Api + "/wp-json/" + route).Result;

        /// <summary>
        /// From the splash page through the first-run language page to the home page's categories.
        /// </summary>
        public Phone Home(string flag = "english.png", string category = "START-UPS")
        {
            Tap(flag);
            See(category);
            return this;
        }

        public void Dispose()
        {
            Device.Dispose();
            Assert.Empty(Device.Errors);
        }
    }
}
