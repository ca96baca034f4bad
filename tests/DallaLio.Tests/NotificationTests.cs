/*
 * Covers the notification bell, the notification list and its details, clearing, pushed messages
 * and the device's push registration. Subscribed prepares the API: a first Phone subscribes its
 * device to two categories and is then closed. A second Phone is started on the same folder, so
 * the same stored settings and device are used again. Tests check the screen and, through
 * Phone.Get, the API's unread count and list, so the app's reads and clears are seen on both
 * sides.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace DallaLio.Tests
{
    public class NotificationTests
    {
        /// <summary>
        /// Subscribes the device to categories 7 and 10, then restarts on the same folder. The
        /// caller owns and must dispose the returned phone.
        /// </summary>
        static Phone Subscribed()
        {
            string folder;
            using (var first = new Phone().Home())
            {
                first.Subscribe("category", "7");
                first.Subscribe("category", "10");
                folder = first.Folder;
            }
            var phone = new Phone(folder);
            phone.See("START-UPS");
            return phone;
        }

        [Fact]
        public void TheBellCountsTheUnreadAndTheListShowsAndMarksThemRead()
        {
            string folder;
            using (var phone = Subscribed())
            {
                folder = phone.Folder;
                // Waits for a line ending " 2", the bell's count of the two unread notifications.
                Assert.True(phone.Device.WaitFor(s => s.Any(l => l.EndsWith(" 2"))));
                phone.Tap("bell.png");
                phone.See("Register for the export fair.");
                Assert.Contains("A new call for start-ups is open.", phone.Shown);
                phone.Tap("Export fair");
                phone.See("NOTIFICATION DETAILS");
                Assert.Contains("Register for the export fair.", phone.Shown);
                phone.Tap("image LeftArrow.png");
                phone.See("New start-up call");
                // Opening the list and a notification leaves the API with no unread notifications
                // for this device.
                Assert.Contains("\"0\"", phone.Get("v1/subscribers/" + phone.Device.AndroidId + "/unread-count"));
            }
            using var again = new Phone(folder);
            again.See("START-UPS");
            // After the restart the count of two must not appear within two seconds, so WaitFor is
            // expected to give up and return false.
            Assert.False(again.Device.WaitFor(s => s.Any(l => l.EndsWith(" 2")), 2));
        }

        [Fact]
        public void ClearHidesTheListAndTheApiClearsThem()
        {
            using var phone = Subscribed();
            phone.Tap("bell.png");
            phone.Tap("[clear]");
            Assert.True(phone.Device.WaitFor(s => !s.Any(l => l.Contains("Export fair"))));
            // Clearing is checked on the screen and on the API separately, since either may lag
            // behind the other.
            Assert.True(phone.Device.WaitFor(s => phone.Get("v1/subscribers/" + phone.Device.AndroidId + "/notifications").Contains("\"data\":[]")));
        }

        [Fact]
        public void APushMessageBecomesANotificationThatOpensItsDetails()
        {
            using var phone = new Phone().Home();
            // The "push" command delivers a message as a title and body split by "|".
            phone.Do("push Deadline | The call closes on Friday");
            phone.Tap("NOTIFICATION Deadline: The call closes on Friday");
            phone.See("NOTIFICATION DETAILS");
            Assert.Contains("The call closes on Friday", phone.Shown);
            // Tapping the system notification removes it.
            Assert.DoesNotContain("NOTIFICATION Deadline", phone.Shown);
            phone.Tap("image LeftArrow.png");
            phone.See("START-UPS");
        }

        [Fact]
        public void APushWithoutATitleIsShownAndTheListSaysWhenTheApiIsUnreachable()
        {
            using var phone = new Phone().Home();
            // Calls the messaging service directly on the device's thread, with a message that has
            // no title key. Invoke expects a result, so the lambda returns 0.
            phone.Device.Invoke(() =>
            {
                new DallaLio.Droid.MyFirebaseMessagingService().OnMessageReceived(
                    new Firebase.Messaging.RemoteMessage("firebase", new Dictionary<string, string> { ["message"] = "No title here" }));
                return 0;
            });
            phone.See("No title here");
            phone.Unreachable();
            phone.Tap("bell.png");
            phone.See("ALERT Network Error");
            phone.Reachable();
        }

        [Fact]
        public void APushWithABlankMessageIsDropped()
        {
            // No Home here: the phone stays on the first-run language page while the push arrives.
            using var phone = new Phone();
            phone.See("LANGUAGE/LINGWI");
            // The body is only spaces.
            phone.Do("push Empty |   ");
            Assert.DoesNotContain("NOTIFICATION", phone.Shown);
        }

        [Fact]
        public void MainActivityWithADataExtraOpensInNotificationMode()
        {
            // Starts the main activity with a "data" extra, as tapping a notification would.
            using var phone = new Phone(activity: "MainActivity", extras: new Dictionary<string, string> { ["data"] = "1" });
            phone.See("NOTIFICATION DETAILS");
        }

        [Fact]
        public void TheFirstTokenIsStoredAndRegisteredUnderTheUserTag()
        {
            using var phone = new Phone();
            // The hub must end up holding exactly one tag, "user_", for this device's token.
            Assert.True(phone.Device.WaitFor(s => phone.Tags.SequenceEqual(new[] { "user_" })));
            // The token is also written to token.txt in the app's data folder.
            Assert.Equal(phone.Device.Token, File.ReadAllText(phone.AppFile("token.txt")));
        }
    }
}
