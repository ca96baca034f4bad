/*
 * Lets the user pick English or Maltese by tapping one of two round flag images, storing "en" or
 * "mt" under the CYVOVAN_Language key of the app's persisted properties. The constructor builds
 * the images, adds them to their holders and gives each its own tap recognizer; the two named
 * handlers repeat the same steps. Each path saves the choice first, then opens DefaultHomePage and
 * recolors the navigation bar only when MyDeviceID.txt exists in local application data.
 */
using Newtonsoft.Json;
using DallaLio.Models;
using System;
using System.IO;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaLio.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SelectLanguagePage : ContentPage
    {
        /// <summary>
        /// Builds both flag images in code and swaps them into the englishHolder and malteseHolder
        /// declared in the XAML; each tap stores "en" or "mt" as the app language.
        /// </summary>
        public SelectLanguagePage()
		{
			InitializeComponent();
            // These replace the CircleImage instances created by InitializeComponent, so they must
            // be built after it and added to their holders before any gesture is attached.
            english = new ImageCircle.Forms.Plugin.Abstractions.CircleImage { BorderColor = Color.FromHex("#A1B2BE"), BorderThickness = 1, HeightRequest = 90, Aspect = Aspect.AspectFill, HorizontalOptions = LayoutOptions.Center, Source = "english.png" };
            maltese = new ImageCircle.Forms.Plugin.Abstractions.CircleImage { BorderColor = Color.FromHex("#A1B2BE"), BorderThickness = 1, HeightRequest = 90, Aspect = Aspect.AspectFill, HorizontalOptions = LayoutOptions.Center, Source = "maltese.png" };
            englishHolder.Children.Add(english);
            malteseHolder.Children.Add(maltese);

            // Each image gets its own recognizer because each Tapped handler writes a fixed
            // language code; one shared recognizer would make both images store the same value.
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (s, e) =>
                {
                    Application.Current.Properties["CYVOVAN_Language"] = "en";
                    // The save is started but not awaited, so the file check and navigation below
                    // run without waiting for it.
                    Application.Current.SavePropertiesAsync();
                    // Without MyDeviceID.txt the language is still stored, but the page stays
                    // where it is.
                    if (File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MyDeviceID.txt")))
                    {
                        // The cast below needs the app's MainPage to be a NavigationPage; any
                        // other root type throws InvalidCastException after the push has begun.
                        Navigation.PushAsync(new DefaultHomePage());
                        ((NavigationPage)App.Current.MainPage).BarBackgroundColor = Color.FromHex("#58327D");
                    }
                };
            english.GestureRecognizers.Add(tapGestureRecognizer);
            var tapGestureRecognizerForMaltese = new TapGestureRecognizer();
            tapGestureRecognizerForMaltese.Tapped += (s, e) =>
            {
                // Same sequence as the English recognizer, storing "mt" instead.
                Application.Current.Properties["CYVOVAN_Language"] = "mt";
                Application.Current.SavePropertiesAsync();
                if (File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MyDeviceID.txt")))
                {
                    Navigation.PushAsync(new DefaultHomePage());
                    ((NavigationPage)App.Current.MainPage).BarBackgroundColor = Color.FromHex("#58327D");

                }
            };
            maltese.GestureRecognizers.Add(tapGestureRecognizerForMaltese);


        }

        /// <summary>
        /// Repeats the English recognizer's steps with an (object, EventArgs) signature, so it can
        /// serve as a Tapped event handler.
        /// </summary>
        void OnEnglishTapped(object s,EventArgs e)
        {
            Application.Current.Properties["CYVOVAN_Language"] = "en";
            Application.Current.SavePropertiesAsync();
            if (File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MyDeviceID.txt")))
            {
                Navigation.PushAsync(new DefaultHomePage());
                ((NavigationPage)App.Current.MainPage).BarBackgroundColor = Color.FromHex("#58327D");
            }
        }
        /// <summary>
        /// Maltese counterpart of OnEnglishTapped, storing "mt".
        /// </summary>
        void OnMalteseTapped(object s, EventArgs e)
        {
            Application.Current.Properties["CYVOVAN_Language"] = "mt";
            Application.Current.SavePropertiesAsync();
            if (File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MyDeviceID.txt")))
            {
                Navigation.PushAsync(new DefaultHomePage());
                ((NavigationPage)App.Current.MainPage).BarBackgroundColor = Color.FromHex("#58327D");

            }
        }
    }
}
