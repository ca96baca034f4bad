/*
 * Drives the app through the Phone harness to check search: an area of interest picked on the home
 * page, on a category page or on the events page, followed by a search, must list matching posts
 * and leave the others out. Each test starts on the home page through Home(). Tap gives input and
 * See checks that a text appears. Assert then checks Shown for what must or must not be on screen
 * at that point. Each See confirms that the page changed before the next tap is sent.
 */
using System.Linq;
using Xunit;

namespace DallaLio.Tests
{
    public class SearchTests
    {
        [Fact]
        public void SearchesTheHomePageByAnAreaOfInterest()
        {
            using var phone = new Phone().Home();
            phone.Tap("interests/youth.png");
            phone.See("YOUTH");
            phone.Tap("PRESS HERE TO SEARCH");
            phone.See("Coding Bootcamp Support");
            // Both a kept post and an excluded one are checked, so the youth choice must narrow
            // the list and not just fill it.
            Assert.Contains("Start-up Finance Scheme", phone.Shown);
            Assert.DoesNotContain("Export Credit Guarantee", phone.Shown);
            phone.Tap("Coding Bootcamp Support");
            phone.See("CODING BOOTCAMP SUPPORT");
        }

        [Fact]
        public void TappingTheChosenInterestUnchoosesItAndAnotherIsChosenInstead()
        {
            using var phone = new Phone().Home();
            phone.Tap("SEARCH");
            Assert.Contains("START-UPS", phone.Shown);
            phone.Tap("interests/green.png");
            phone.See("GREEN ECONOMY");
            // Tapping the chosen interest a second time clears the choice, so the header goes back
            // to the generic prompt texts.
            phone.Tap("interests/green.png");
            phone.See("BY AREA OF INTEREST");
            phone.See("SELECT YOUR PREFERRED AREA OF INTEREST BELOW");
            // Green is picked and then tourism, which checks that the second pick replaces the
            // first rather than adding to it: the results include a tourism post but not the
            // green-economy Research Grant.
            phone.Tap("interests/green.png");
            phone.Tap("interests/tourism.png");
            phone.See("TOURISM");
            phone.Tap("PRESS HERE TO SEARCH");
            phone.See("Export Credit Guarantee");
            Assert.DoesNotContain("Research Grant", phone.Shown);
        }

        [Fact]
        public void TheSubCategoryStripSearchesThePostsUnderIt()
        {
            using var phone = new Phone().Home();
            phone.Tap("START-UPS");
            phone.Tap("interests/digital.png");
            phone.See(": DIGITALISATION");
            phone.Tap("PRESS HERE TO SEARCH");
            phone.See("Innovation Vouchers");
            Assert.Contains("Start-up Finance Scheme", phone.Shown);
            Assert.DoesNotContain("Coding Bootcamp Support", phone.Shown);
        }

        [Fact]
        public void ASubCategoryPageHandsItsActiveFiltersOnToTheEventsPage()
        {
            using var phone = new Phone().Home();
            // Reads the English categories file stored in the app folder and takes its first main
            // category, so the page can be opened directly without navigating to it.
            var startups = Newtonsoft.Json.JsonConvert.DeserializeObject<DallaLio.ViewModel.CategoriesAndFiltersViewModel>(System.IO.File.ReadAllText(phone.AppFile("EnCategoriesAndFilters.txt")))
                .Data.MainCategories[0];
            // Passes a list holding 5 as the active filters; tapping INNOVATION must carry that
            // filter to the events page, which is why Innovation Vouchers is left out.
            phone.Open(() => new DallaLio.Views.CategoryChildrenPage(startups.ID, 0, startups.Children, startups.Name, new System.Collections.Generic.List<int> { 5 }));
            phone.Tap("INNOVATION");
            phone.See("Start-up Finance Scheme");
            Assert.DoesNotContain("Innovation Vouchers", phone.Shown);
        }

        [Fact]
        public void TheEventsPageFiltersItsListAndResetsIt()
        {
            using var phone = new Phone().Home();
            phone.Tap("EXPORTS");
            // LineAfter returns the line containing green.png that follows the BY AREA OF INTEREST
            // heading, and 'tap ' plus that line is sent as a raw device command, so the green
            // image under that heading is the one tapped.
            phone.Do("tap " + phone.LineAfter("BY AREA OF INTEREST", "green.png"));
            phone.See("BY GREEN ECONOMY");
            Assert.DoesNotContain("Export Credit Guarantee", phone.Shown);
            // Tapping the chosen green image again resets the filter: the excluded post comes back
            // and the heading returns to area of interest.
            phone.Do("tap " + phone.LineAfter("BY GREEN ECONOMY", "green.png"));
            phone.See("Export Credit Guarantee");
            Assert.Contains(" BY AREA OF INTEREST", phone.Shown);
        }

        [Fact]
        public void TheArrowScrollsTheStripAndBack()
        {
            using var phone = new Phone().Home();
            // After the right arrow the screen reports a scroll; the left arrow must undo it,
            // showing the right arrow again with no scroll note.
            phone.Tap("RightArrow1.png");
            phone.See("(scrolled to");
            phone.Tap("LeftArrow1.png");
            phone.See("RightArrow1.png");
            Assert.DoesNotContain("(scrolled to", phone.Shown);
        }
    }
}
