using System.IO;
using System.Linq;
using Xunit;

namespace DallaLio.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstStartChoosesEnglishAndShowsTheHomePage()
        {
            using var phone = new Phone();
            phone.See("ENTERPRISE INCENTIVES");
            phone.See("LANGUAGE/LINGWI");
            phone.Home();
            Assert.Contains("EXPORTS", phone.Shown);
            Assert.Contains("image https://img.portal.example/interests/green.png", phone.Shown);
            Assert.Contains("SELECT YOUR PREFERRED AREA OF INTEREST BELOW", phone.Shown);
            Assert.True(File.Exists(phone.AppFile("EnCategoriesAndFilters.txt")));
            Assert.True(File.Exists(phone.AppFile("MtCategoriesAndFilters.txt")));
            Assert.Equal(phone.Device.AndroidId, File.ReadAllText(phone.AppFile("MyDeviceID.txt")));
        }

        [Fact]
        public void ALaterStartGoesStraightHomeInTheStoredLanguage()
        {
            string folder;
            using (var first = new Phone())
            {
                first.Home("maltese.png", "NEGOZJI ĠODDA");
                folder = first.Folder;
            }
            using var phone = new Phone(folder);
            phone.See("NEGOZJI ĠODDA");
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
            Assert.True(phone.Device.WaitFor(s => !s.Any(l => l.Contains("ALERT")), 5));
            Assert.Contains("NATIONAL AUTHORITY", phone.Shown);
        }
    }
}
