/*
 * Checks the side menu: the contact form's validation and sending, the language switch and whether
 * it survives a restart, and the General Info and Terms of Use pages. Every form test first opens
 * the form through ContactForm, then fills it with Fill. The API's stored answers, read with
 * Phone.Get, show what actually arrived. Where a test cuts the API off, it points it back
 * afterwards, because the address is held in a process-wide variable.
 */
using System.Linq;
using Xunit;

namespace DallaLio.Tests
{
    public class MenuTests
    {
        /// <summary>
        /// Opens the menu, checks that its four entries are listed and opens Contact Us. The phone
        /// is returned undisposed, so the caller must dispose it.
        /// </summary>
        static Phone ContactForm()
        {
            var phone = new Phone().Home();
            phone.Tap("Menu.png");
            foreach (var entry in new[] { "Language", "General Info", "Terms of Use", "Subscriptions" })
                phone.See(entry);
            phone.Tap("Contact Us");
            phone.See("Message Body");
            return phone;
        }

        void Fill(Phone phone, string email)
        {
            // LineAfter gives the number of the first line after the label that holds "<", which
            // is the label's input field. The "type" command then enters text into that line.
            phone.Do("type " + phone.LineAfter("Full Name", "<") + " Ann Borg");
            phone.Do("type " + phone.LineAfter("Email", "<") + " " + email);
            phone.Do("type " + phone.LineAfter("Message Subject", "<") + " Grants");
            phone.Do("type " + phone.LineAfter("Message Body", "<") + " Please call me");
        }

        [Fact]
        public void ContactUsSendsTheFormAndTheApiStoresIt()
        {
            using var phone = ContactForm();
            Fill(phone, "ann@mail.mt");
            phone.Tap("Feedback");
            phone.Tap("[SUBMIT]");
            phone.See("ALERT SUCCESS: Thank you Ann Borg, your message has been received.");
            // After a successful send the name no longer shows in a field.
            Assert.DoesNotContain("<Ann Borg>", phone.Shown);
            // Reads back what the API stored, so the feedback type tapped earlier is checked along
            // with the email.
            Assert.Contains("\"email\":\"ann@mail.mt\",\"message_type\":\"Feedback\"", phone.Get("v1/contact"));
        }

        [Fact]
        public void ContactUsWithTheApiUnreachableSaysSoAndKeepsTheForm()
        {
            using var phone = ContactForm();
            Fill(phone, "ann@mail.mt");
            // Unreachable points the app at an address where nothing answers.
            phone.Unreachable();
            phone.Tap("[SUBMIT]");
            phone.See("ALERT Network Error");
            phone.Reachable();
            // After the failed send the field still holds the typed name.
            Assert.Contains("<Ann Borg>", phone.Shown);
        }

        [Fact]
        public void ContactUsRefusesAnEmptyFieldAndABadEmail()
        {
            using var phone = ContactForm();
            // Snapshot of the stored contacts; the equal check at the end proves that none of the
            // refused submits reached the API.
            var sent = phone.Get("v1/contact");
            phone.Tap("[SUBMIT]");
            phone.See("ALERT ERROR: Please enter valid data properly");
            phone.Tap("[Ok]");
            // The app's email check rejects each of these three addresses.
            foreach (var email in new[] { "a@b.mt", "ann.mail.mt", "ann@mailmt" })
            {
                Fill(phone, email);
                phone.Tap("[SUBMIT]");
                phone.See("ALERT INVALID EMAIL !: Please enter a valid email address");
                phone.Tap("[Ok]");
            }
            Assert.Equal(sent, phone.Get("v1/contact"));
        }

        [Fact]
        public void TheLanguagePageSwitchesToMalteseForLaterStartsToo()
        {
            string folder;
            using (var phone = new Phone().Home())
            {
                // The folder is kept so that a second Phone can start on the same stored settings.
                folder = phone.Folder;
                phone.Tap("Menu.png");
                phone.Tap("Language");
                phone.Tap("maltese.png");
                phone.See("NEGOZJI ĠODDA");
                phone.Tap("Menu.png");
                phone.See("Informazzjoni Ġenerali");
            }
            // This Phone is not sent through Home: it opens straight on Maltese categories, which
            // shows the choice was stored in the folder.
            using var again = new Phone(folder);
            again.See("NEGOZJI ĠODDA");
        }

        [Fact]
        public void GeneralInfoShowsPage52()
        {
            using var phone = new Phone().Home();
            phone.Tap("Menu.png");
            phone.Tap("General Info");
            phone.See("<p>The portal lists the incentives open to enterprises.</p>");
            Assert.Contains("carousel https://img.portal.example/slider/one.png | https://img.portal.example/slider/two.png", phone.Shown);
            Assert.Contains("Grants and loans", phone.Shown);
            phone.Tap("image LeftArrow.png");
            // The page is left first, so that reopening it makes a new request while the API
            // cannot be reached.
            phone.Unreachable();
            phone.Tap("General Info");
            phone.See("ALERT Network Error");
            phone.Reachable();
        }

        [Fact]
        public void TermsOfUseShowsPage62InMaltese()
        {
            // Home picks the Maltese flag and waits for the Maltese name of the first category.
            using var phone = new Phone().Home("maltese.png", "NEGOZJI ĠODDA");
            phone.Tap("Menu.png");
            phone.Tap("Termini ta' Użu");
            phone.See("web <p>Billi tuża din l-app taċċetta dawn it-termini.</p>");
        }
    }
}
