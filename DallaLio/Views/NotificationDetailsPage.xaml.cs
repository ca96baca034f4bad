/*
 * Shows a notification's title and body, and sets what the back arrow does when tapped based on
 * the constructor flag. If the page came from a tapped notification, the arrow pushes a new
 * DefaultHomePage on iOS and Android. Otherwise it pops this page. The arrow's width and the
 * title's font size depend on whether the device is a tablet.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Connectivity;
using Plugin.XamJam.Screen;
using System.Resources;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;
namespace DallaLio.Views
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer 
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationDetailsPage : ContentPage
    {
        public NotificationDetailsPage(string Notificationtitle, string data, bool isNotificationClicked)
        {
            InitializeComponent();
            // Tablets get a 60-unit-wide arrow and the Large title font; every other idiom gets 40
            // units and Medium.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                this.backarrow.WidthRequest = 60;
                this.title.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
            }
            else
            {
                this.backarrow.WidthRequest = 40;
                this.title.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            }
            ntitle.Text = Notificationtitle;
            ndata.Text = data;

            // Each branch adds exactly one tap recognizer, so a tap never triggers both
            // behaviours.
            if (isNotificationClicked)
            {
                TapGestureRecognizer recognizer = new TapGestureRecognizer();
                recognizer.Tapped += (s, e) =>
                {
                    var platform = Device.RuntimePlatform;
                    switch (platform)
                    {
                        case "iOS":
                            // Pushing leaves this page on the stack beneath the new home page.
                            Navigation.PushAsync(new DefaultHomePage());
                            break;
                        case "Android":
                            Navigation.PushAsync(new DefaultHomePage());
                            break;
                        // On any other platform, tapping the arrow does nothing.
                        default:
                            break;
                    }

                };
                this.backarrow.GestureRecognizers.Add(recognizer);
                
              }
            else
            {
                TapGestureRecognizer recognizer = new TapGestureRecognizer();
                recognizer.Tapped += (s, e) =>
                {
                    // Returns to whichever page pushed this one.
                    Navigation.PopAsync();
                };
                this.backarrow.GestureRecognizers.Add(recognizer);
            }

        }

    }
}
