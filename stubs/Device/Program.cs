// The start: a stand-in Android device that launches the app. Unless DALLALIO_API_URL names an
// API, it first starts the portal API replacement on 127.0.0.1 and points the app at it.
// Options: --data DIR (the device's storage, default ./device-data), --offline,
// --activity NAME and --extra KEY=VALUE (start that activity with those extras).
using System;
using System.Collections.Generic;
using System.Linq;
using Android;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;

string Option(string name) => args.SkipWhile(a => a != name).Skip(1).FirstOrDefault();

if (Environment.GetEnvironmentVariable("DALLALIO_API_URL") == null)
{
    var server = DallaLio.Server.PortalServer.Create(new[] { "--urls", "http://127.0.0.1:0" });
    server.StartAsync().Wait();
    var address = server.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
    Environment.SetEnvironmentVariable("DALLALIO_API_URL", address);
    Console.WriteLine("Portal API replacement at " + address);
}

var extras = new Dictionary<string, string>();
for (int i = 0; i < args.Length - 1; i++)
    if (args[i] == "--extra" && args[i + 1].Contains('='))
        extras[args[i + 1].Split('=', 2)[0]] = args[i + 1].Split('=', 2)[1];

var device = new AndroidDevice(typeof(DallaLio.Droid.MainActivity).Assembly, Option("--data") ?? "device-data") { Output = Console.Out };
if (args.Contains("--offline"))
    Plugin.Connectivity.CrossConnectivity.Current.IsConnected = false;
Console.WriteLine("Commands: tap N, type N TEXT, back, push TITLE | MESSAGE, offline, online, quit");
device.Run(Console.In, Option("--activity"), extras);
