/*
 * Checks app start-up: the first start, a later start in a stored language, Maltese texts, and
 * starts without a network or with the API unreachable. The first test runs the device as its own
 * dotnet process. It reads the screen from standard output and writes tap and quit commands to
 * standard input. The other tests use the Phone harness. The data folder keeps the chosen language
 * and the files written on the first start, so a second Phone on the same folder starts
 * differently.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace DallaLio.Tests
{
    public class StartTests
    {
        [Fact]
        public void TheStartCommandShowsTheSplashThenTheLanguageThenTheHomePage()
        {
            // A fresh folder per run under the temp path, so no stored language or files from an
            // earlier run turn this into a later start.
            var folder = Path.Combine(Path.GetTempPath(), "dallalio-" + Guid.NewGuid().ToString("N"));
            var start = new ProcessStartInfo("dotnet", "DallaLio.Device.dll --data " + folder)
            {
                WorkingDirectory = AppContext.BaseDirectory, RedirectStandardInput = true, RedirectStandardOutput = true
            };
            // The child process must not inherit DALLALIO_API_URL; the device is expected to
            // announce its own local API replacement, which is awaited first.
            start.Environment.Remove("DALLALIO_API_URL");
            using var device = Process.Start(start);
            var shown = new List<string>();
            // Await reads output lines one at a time, keeps each one in shown, and returns the
            // first line containing the text. If the output ends first, it fails and lists
            // everything shown. It has no timeout of its own, so it blocks while the process runs
            // without printing.
            string Await(string text)
            {
                string line;
                while ((line = device.StandardOutput.ReadLine()) != null)
                {
                    shown.Add(line);
                    if (line.Contains(text))
                        return line;
                }
                throw new Xunit.Sdk.XunitException("Not shown: " + text + "\n" + string.Join("\n", shown));
            }
            try
            {
                Await("Portal API replacement at http://127.0.0.1:");
                Await("ENTERPRISE INCENTIVES");
                Await("LANGUAGE/LINGWI");
                // The English image line is trimmed and its first space-separated token is sent
                // after 'tap', so that token names the element; for a line such as '  12 image
                // english.png' the command would be 'tap 12'.
                device.StandardInput.WriteLine("tap " + Await("image english.png").Trim().Split(' ')[0]);
                Await("START-UPS");
                Await("EXPORTS");
                Await("interests/green.png");
                device.StandardInput.WriteLine("quit");
                // quit must end the process within 10000 ms; the finally block kills the process
                // if this or any Await throws, so it does not outlive the test.
                Assert.True(device.WaitForExit(10000));
            }
            finally
            {
                if (!device.HasExited)
                    device.Kill();
            }
            // After exit, the first start must have left both language category files and the
            // device id file in the app subfolder.
            foreach (var file in new[] { "EnCategoriesAndFilters.txt", "MtCategoriesAndFilters.txt", "MyDeviceID.txt" })
                Assert.True(File.Exists(Path.Combine(folder, "app", file)), file);
        }

        [Fact]
        public void ALaterStartGoesStraightHomeInTheStoredLanguage()
        {
            string folder;
            // The first Phone is disposed before the second opens the same folder, so the two
            // devices never run on it at once.
            using (var first = new Phone())
            {
                first.Home("maltese.png", "NEGOZJI ĠODDA");
                folder = first.Folder;
            }
            using var phone = new Phone(folder);
            phone.See("NEGOZJI ĠODDA");
            // The current screen must not hold the language prompt, because the stored choice
            // skips it.
            Assert.DoesNotContain(phone.Device.Screen, l => l.Contains("LANGUAGE/LINGWI"));
        }

        [Fact]
        public void MalteseShowsTheMalteseTextsAndNames()
        {
            using var phone = new Phone().Home("maltese.png", "NEGOZJI ĠODDA");
            Assert.Contains("INĊENTIVI GĦAL INTRAPRIŻI", phone.Shown);
            Assert.Contains("SKOND IL-QASAM TA' INTERESS", phone.Shown);
            Assert.Contains("ESPORTAZZJONI", phone.Shown);
        }

        [Fact]
        public void AnOfflineFirstStartShowsTheNetworkErrorAndStays()
        {
            using var phone = new Phone(offline: true);
            phone.See("ALERT Network Error");
            phone.Tap("[OK]");
            // Dismissing the alert must remove every ALERT line, and the app stays on the start
            // screen, still showing NATIONAL AUTHORITY.
            Assert.True(phone.Device.WaitFor(s => !s.Any(l => l.Contains("ALERT")), 5));
            Assert.Contains("NATIONAL AUTHORITY", phone.Shown);
        }

        [Fact]
        public void AFirstStartWithTheApiUnreachableShowsTheNetworkError()
        {
            using var phone = new Phone();
            phone.See("LANGUAGE/LINGWI");
            // The API is cut only after the language page is up, so the failure applies to what
            // tapping English triggers; Reachable restores it for the harness.
            phone.Unreachable();
            phone.Tap("english.png");
            phone.See("ALERT Network Error");
            phone.Reachable();
        }
    }
}
