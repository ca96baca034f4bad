/*
 * Checks subscribing and unsubscribing to categories, areas of interest and schemes. The tests
 * look at what the app shows and at what it records: the Subscribes.txt file, the device tags, and
 * the subscriber record that Get fetches from the API. Phone.Subscribe puts a subscription in
 * place outside the UI, so a test can start from a subscribed state or from one the page does not
 * know about. Some tests make the API unreachable or send the device offline. They check that a
 * failure shows an alert and leaves each button as it was.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace DallaLio.Tests
{
    public class SubscriptionTests
    {
        [Fact]
        public void SubscribesACategoryAndUnsubscribesItOnTheSubscriptionsPage()
        {
            using var phone = new Phone().Home();
            phone.Tap("START-UPS");
            phone.Tap("[SUBSCRIBE]");
            phone.See("ALERT MESSAGE: SUBSCRIBED SUCCESSFULLY");
            phone.Tap("[OK]");
            phone.See("[UNSUBSCRIBE]");
            // The file and the tags are checked with WaitFor, since they may lag behind the alert;
            // START-UPS is category 7, so the file holds "7" and the tag is category_7.
            Assert.True(phone.Device.WaitFor(s => File.ReadAllText(phone.AppFile("Subscribes.txt")).Contains("\"7\"")));
            Assert.True(phone.Device.WaitFor(s => phone.Tags.Contains("category_7")));
            // Leaving START-UPS and opening it again checks that the subscribed state is shown
            // again and not just kept by the page that was already open.
            phone.Tap("image LeftArrow.png");
            phone.Tap("START-UPS");
            phone.See("[UNSUBSCRIBE]");
            phone.Tap("image LeftArrow.png");
            phone.Tap("Menu.png");
            phone.Tap("Subscriptions");
            phone.See("Start-ups");
            phone.Tap("[UNSUBSCRIBE]");
            phone.See("ALERT MESSAGE: UNSUBSCRIBED SUCCESSFULLY");
            phone.See("You have not subscribed to any events/schemes or categories.");
            Assert.True(phone.Device.WaitFor(s => !phone.Tags.Contains("category_7")));
            // The API record, keyed by the device's AndroidId, must end with an empty category
            // list.
            Assert.Contains("\"category\":[]", phone.Get("v1/subscribers/" + phone.Device.AndroidId));
        }

        [Fact]
        public void SchemesAndAreasOfInterestAreSubscribedWithTheirOwnTags()
        {
            using var phone = new Phone().Home();
            phone.Tap("interests/green.png");
            phone.Tap("PRESS HERE TO SEARCH");
            phone.Tap("[SUBSCRIBE]");
            phone.Tap("[OK]");
            phone.See("[UNSUBSCRIBE]");
            phone.Tap("Research Grant");
            phone.See("RESEARCH GRANT");
            phone.Tap("[SUBSCRIBE]");
            phone.Tap("[OK]");
            phone.See("[UNSUBSCRIBE]");
            // Each kind gets its own tag prefix: the green area of interest is area_interest_5 and
            // the Research Grant scheme is event_scheme_16.
            Assert.True(phone.Device.WaitFor(s => phone.Tags.Contains("area_interest_5") && phone.Tags.Contains("event_scheme_16")));
        }

        [Fact]
        public void UnsubscribeAllAsksFirstAndCancelKeepsThem()
        {
            using var phone = new Phone().Home();
            phone.Subscribe("category", "10");
            phone.Subscribe("event_scheme", "3");
            phone.Tap("Menu.png");
            phone.Tap("Subscriptions");
            phone.Tap("[UNSUBSCRIBE ALL]");
            phone.See("ALERT ALERT: ARE YOU SURE ?");
            // Cancel must leave everything on the API, so category 10 is still in the record.
            phone.Tap("[CANCEL]");
            Assert.Contains("\"10\"", phone.Get("v1/subscribers/" + phone.Device.AndroidId));
            phone.Tap("[UNSUBSCRIBE ALL]");
            phone.Tap("[YES]");
            phone.See("ALERT MESSAGE: UNSUBSCRIBED SUCCESSFULLY");
            phone.Tap("[OK]");
            phone.See("You have not subscribed to any events/schemes or categories.");
            // Exports is category 10, the one subscribed above, so it must be gone from the list.
            Assert.DoesNotContain("Exports", phone.Shown);
            // The check is on exact JSON text, so both emptied arrays must appear next to each
            // other in this key order.
            Assert.Contains("\"category\":[],\"event_scheme\":[]", phone.Get("v1/subscribers/" + phone.Device.AndroidId));
        }

        [Fact]
        public void ARefusedSubscriptionShowsTheApisMessage()
        {
            using var phone = new Phone().Home();
            phone.Tap("EXPORTS");
            phone.Subscribe("category", "10");
            phone.Tap("[SUBSCRIBE]");
            // The alert shows the API's refusal text, and the button is not switched to
            // UNSUBSCRIBE.
            phone.See("ALERT Message: Already subscribed");
            Assert.Contains("[SUBSCRIBE]", phone.Shown);
        }

        [Fact]
        public void WithTheApiUnreachableEachSubscribeButtonSaysSoAndStaysAsItWas()
        {
            using var phone = new Phone().Home();
            // TapUnreachable cuts the API only for the tap and restores it before the alert is
            // dismissed. It then expects the same label, so a failed call must never flip the
            // button.
            void TapUnreachable(string button)
            {
                phone.Unreachable();
                phone.Tap(button);
                phone.See("ALERT Network Error");
                phone.Reachable();
                phone.Tap("[OK]");
                phone.See(button);
            }
            // The walk covers each subscribe button in turn: the category page, the INNOVATION
            // sub-category, a scheme, the digitalisation results and the green results, and then
            // the unsubscribe button on the subscriptions page.
            phone.Tap("START-UPS");
            TapUnreachable("[SUBSCRIBE]");
            phone.Tap("INNOVATION");
            TapUnreachable("[SUBSCRIBE]");
            phone.Tap("Start-up Finance Scheme");
            TapUnreachable("[SUBSCRIBE]");
            phone.Tap("image LeftArrow.png");
            phone.Tap("image LeftArrow.png");
            phone.Tap("interests/digital.png");
            phone.Tap("PRESS HERE TO SEARCH");
            TapUnreachable("[SUBSCRIBE]");
            phone.Tap("image LeftArrow.png");
            phone.Tap("image LeftArrow.png");
            phone.Tap("interests/green.png");
            phone.Tap("PRESS HERE TO SEARCH");
            TapUnreachable("[SUBSCRIBE]");
            // Category 10 is subscribed outside the UI so that the subscriptions page has an entry
            // whose unsubscribe can fail.
            phone.Subscribe("category", "10");
            phone.Tap("image LeftArrow.png");
            phone.Tap("Menu.png");
            phone.Tap("Subscriptions");
            phone.See("Exports");
            TapUnreachable("[UNSUBSCRIBE]");
            // The API record still holds 10 after the failed unsubscribe.
            Assert.Contains("\"10\"", phone.Get("v1/subscribers/" + phone.Device.AndroidId));
        }

        [Fact]
        public void OfflineTheSubscriptionsPageSaysSoInMaltese()
        {
            using var phone = new Phone().Home("maltese.png", "NEGOZJI ĠODDA");
            // 'offline' is sent as a raw device command; the page then shows the English connect
            // message under a Maltese title, and no button starting with [ISSEGWIX is listed.
            phone.Do("offline");
            phone.Tap("Menu.png");
            phone.Tap("Abbonamenti");
            phone.See("Please Connect to Internet");
            Assert.DoesNotContain("[ISSEGWIX", phone.Shown);
            Assert.Contains("ABBONAMENTI", phone.Shown);
        }
    }
}
