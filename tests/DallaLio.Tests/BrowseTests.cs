using System.Linq;
using Xunit;

namespace DallaLio.Tests
{
    public class BrowseTests
    {
        [Fact]
        public void BrowsesFromACategoryDownToAPostsDetails()
        {
            using var phone = new Phone().Home();
            phone.Tap("START-UPS");
            phone.See("RESEARCH, DEVELOPMENT AND INNOVATION GRANTS");
            // Shown joins all screen lines into one string, so Contains passes if the text appears
            // anywhere on the screen.
            Assert.Contains("image https://img.portal.example/interests/youth.png", phone.Shown);
            phone.Tap("INNOVATION");
            phone.See("Innovation Vouchers");
            Assert.Contains("image ic_launcher.png", phone.Shown);
            phone.Tap("Start-up Finance Scheme");
            phone.See("RELATED");
            Assert.Contains("Up to EUR 50,000 / Minimum EUR 5,000", phone.Shown);
            Assert.Contains("<p>Up to 75% of eligible costs.</p>", phone.Shown);
            Assert.Contains("<p>Applications close in March.</p>", phone.Shown);
            Assert.Contains("1, Example Street / Valletta", phone.Shown);
            // Tapping a contact or a video line hands the link to the device, which reports it as
            // an "OPENED" line.
            phone.Tap("+35621220000");
            phone.See("OPENED tel:+35621220000");
            phone.Tap("https://video.portal.example/startup-finance");
            phone.See("OPENED https://video.portal.example/startup-finance");
            // The left arrow pops one page, so the category's post list shows again.
            phone.Tap("image LeftArrow.png");
            phone.See("Innovation Vouchers");
        }

        [Fact]
        public void APostWithoutBudgetContactsOrVideoHidesThoseRows()
        {
            using var phone = new Phone().Home();
            phone.Tap("START-UPS");
            phone.Tap("INNOVATION");
            phone.Tap("Innovation Vouchers");
            phone.See("<p>Vouchers for innovation services.</p>");
            // Each check is a substring match over the whole screen, so an image name such as
            // Location.png matches any line that shows that image.
            foreach (var hidden in new[] { "BUDGET", "CO-FINANCING", "NOTES", "STATUS", "VIDEO", "Location.png", "Phoneg.png", "Email.png", "Web.png", "carousel" })
                Assert.DoesNotContain(hidden, phone.Shown);
        }

        [Fact]
        public void APostWithNoBudgetOrImageListStillOpens()
        {
            using var phone = new Phone().Home();
            // Takes the posts of the first child of the first main category in the stored file;
            // index 0 is the Start-up Finance Scheme, as the title checked below shows.
            var posts = Newtonsoft.Json.JsonConvert.DeserializeObject<DallaLio.ViewModel.CategoriesAndFiltersViewModel>(System.IO.File.ReadAllText(phone.AppFile("EnCategoriesAndFilters.txt")))
                .Data.MainCategories[0].Children[0].Posts;
            posts[0].Budget = null;
            posts[0].Image_Url = null;
            // Open builds and pushes the page on the device's thread, as the app's own navigation
            // would.
            phone.Open(() => new DallaLio.Views.PostDescriptionPage(0, posts));
            phone.See("START-UP FINANCE SCHEME");
            Assert.DoesNotContain("BUDGET", phone.Shown);
        }

        [Fact]
        public void ARelatedSchemeOpensItsOwnDetails()
        {
            using var phone = new Phone().Home();
            phone.Tap("START-UPS");
            phone.Tap("INNOVATION");
            phone.Tap("Start-up Finance Scheme");
            // See matches any line containing the text, so the comma narrows the match to a line
            // where the name is followed by one.
            phone.Tap("Research Grant,");
            phone.See("RESEARCH GRANT");
            Assert.Contains("Up to EUR 200,000", phone.Shown);
        }

        [Fact]
        public void ALeafCategoryOpensItsEventsAndALongTitleIsCut()
        {
            using var phone = new Phone().Home();
            // This category lists its events as soon as it is tapped, with no list of children
            // first.
            phone.Tap("EXPORTS");
            phone.See("Export Credit Guarantee");
            phone.Tap("image LeftArrow.png");
            phone.Tap("START-UPS");
            phone.Tap("RESEARCH, DEVELOPMENT AND INNOVATION GRANTS");
            phone.See("Research Grant");
            // The long category title is shortened with "..." and comes after a space on its line.
            Assert.Contains(phone.Screen, l => l.EndsWith(" RESEARCH, DEVELOPMENT AND INN..."));
        }
    }
}
