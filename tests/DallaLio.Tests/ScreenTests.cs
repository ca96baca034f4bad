/*
 * Creates pages and a control directly, on the device's thread, after the app has gone home. Each
 * test then checks what the screen shows. Two tests repeat the request with the API cut off or the
 * device offline, and expect the network error alert. The posts for the detail page come from the
 * category file the app stored.
 */
using System.IO;
using DallaLio.ViewModel;
using DallaLio.Views;
using Newtonsoft.Json;
using Xunit;

namespace DallaLio.Tests
{
    /// <summary>
    /// The screens and the control that no page opens yet, created as a caller would.
    /// </summary>
    public class ScreenTests
    {
        [Fact]
        public void EntryPageGoesHomeWhenTheCategoriesAndLanguageAreStored()
        {
            using var phone = new Phone().Home();
            // Replaces the whole navigation with an entry page, while the categories and language
            // from Home are already stored, so it passes through Loading to the home page.
            phone.Device.Invoke(() => Xamarin.Forms.Application.Current.MainPage = new Xamarin.Forms.NavigationPage(new EntryPage()));
            phone.See("Loading...");
            phone.See("START-UPS");
        }

        [Fact]
        public void EntryPageOfflineWithoutCategoriesSaysItNeedsTheInternet()
        {
            // Offline with a fresh folder, nothing is stored; the [OK] tap dismisses the dialog
            // this start shows.
            using var phone = new Phone(offline: true);
            phone.Tap("[OK]");
            phone.Device.Invoke(() => Xamarin.Forms.Application.Current.MainPage = new Xamarin.Forms.NavigationPage(new EntryPage()));
            phone.See("ALERT Network Error");
            Assert.Contains("This App requires an active internet connection", phone.Shown);
        }

        [Fact]
        public void EventPage2ShowsTheEventsAndSchemesCategories()
        {
            using var phone = new Phone().Home();
            phone.Open(() => new EventPage2());
            phone.See("Start-ups");
            Assert.Contains("image https://img.portal.example/categories/training.png", phone.Shown);
            // The second instance fetches again while the API cannot be reached, and must show the
            // network error.
            phone.Unreachable();
            phone.Open(() => new EventPage2());
            phone.See("ALERT Network Error");
            phone.Reachable();
        }

        [Fact]
        public void EventDetailsPageShowsAPostOfAList()
        {
            using var phone = new Phone().Home();
            // Takes the first post of the first child category from the file the app stored.
            var posts = JsonConvert.DeserializeObject<CategoriesAndFiltersViewModel>(File.ReadAllText(phone.AppFile("EnCategoriesAndFilters.txt")))
                .Data.MainCategories[0].Children[0].Posts;
            phone.Open(() => new EventDetailsPage(0, posts));
            phone.See("START-UP FINANCE SCHEME");
            Assert.Contains("carousel https://img.portal.example/posts/startup-1.png", phone.Shown);
        }

        [Fact]
        public void EventSchemePage2ShowsItsContent()
        {
            using var phone = new Phone().Home();
            phone.Open(() => new EventSchemePage2());
            phone.See("CO-FINANCING");
            Assert.Contains("[REGISTER FOR UPDATES]", phone.Shown);
        }

        [Fact]
        public void FisheriesDescriptionShowsItsContent()
        {
            using var phone = new Phone().Home();
            phone.Open(() => new FisheriesDescription());
            phone.See("DESCRIPTION");
            Assert.Contains("image temperature.png", phone.Shown);
        }

        [Fact]
        public void EidLoginPageShowsItsFields()
        {
            using var phone = new Phone().Home();
            phone.Open(() => new eidLoginPage());
            phone.See("PASSWORD");
            Assert.Contains("[LOGIN]", phone.Shown);
        }

        [Fact]
        public void CustomButtonIsPressedAndReleasedThroughItsRenderer()
        {
            using var phone = new Phone().Home();
            var events = "";
            // The control is created inside Open, so it is built on the device's thread and its
            // handlers run there.
            phone.Open(() =>
            {
                var button = new CustomButton { Text = "HOLD" };
                button.Pressed += (s, e) => events += "pressed ";
                button.Released += (s, e) => events += "released";
                return new Xamarin.Forms.ContentPage { Content = button };
            });
            phone.Tap("[HOLD]");
            // One tap goes through the renderer as a press followed by a release, in that order.
            Assert.Equal("pressed released", events);
        }
    }
}
