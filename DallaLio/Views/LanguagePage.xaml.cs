/*
 * Builds a language-choice screen with two circular flag images and a back arrow. The constructor
 * sizes the title and images from the screen width and the back arrow from the device idiom, then
 * adds the flags to holder layouts from the XAML and attaches tap handlers. Tapping a flag stores
 * a language code in the application properties, saves them, pushes DefaultHomePage and recolours
 * the navigation bar. Tapping the back arrow pops a page.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.XamJam.Screen;

namespace DallaLio.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LanguagePage : ContentPage
	{
		public LanguagePage ()
		{
			InitializeComponent ();
			var screenSize = CrossScreen.Current.Size;
			// A screen width above 760 gives 120-unit images and a Large title. Otherwise it is 90
			// with Medium; for example, a width of 800 gives 120.
			int imageSize = 90;
            if (screenSize.Width > 760)
            {
				imageSize = 120;
				title.FontSize = Device.GetNamedSize(NamedSize.Large,typeof(Label));
				
			}
			else
            {
				title.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
			}

			// The back arrow width follows the device idiom, not the screen width: 60 on tablets
			// and 40 everywhere else.
			if (Device.Idiom == TargetIdiom.Tablet)
			{
				backarrow.WidthRequest = 60;
			}
			else
			{
				backarrow.WidthRequest = 40;
			}
			// Replacing the XAML-created CircleImage reassigns the field; only the instances added
			// to englishHolder and malteseHolder below are shown, and the tap recognizers attach to
			// these new ones.
			english = new ImageCircle.Forms.Plugin.Abstractions.CircleImage
			{
		
				BorderColor = Color.FromHex("#A1B2BE"),
				BorderThickness = 1,
				HeightRequest = imageSize,
				Aspect=Aspect.AspectFill,
				
				HorizontalOptions=LayoutOptions.Center,
				Source=ImageSource.FromFile("english.png"),
			
			};
			maltese = new ImageCircle.Forms.Plugin.Abstractions.CircleImage
			{

				BorderColor = Color.FromHex("#A1B2BE"),
				BorderThickness = 1,
				HeightRequest = imageSize,
				Aspect = Aspect.AspectFill,
				HorizontalOptions = LayoutOptions.Center,
				Source = ImageSource.FromFile("maltese.png"),
				
			
			};
			// The holders are declared in the XAML, so InitializeComponent must run before these
			// adds.
			englishHolder.Children.Add(english);
			malteseHolder.Children.Add(maltese);
			var tap1 = new TapGestureRecognizer();
			
			tap1.Tapped += async(s, e) => {
				// The value is saved under "CYVOVAN_Language" as "en" or "mt";
				// SavePropertiesAsync writes it to storage before the home page is pushed.
				Application.Current.Properties["CYVOVAN_Language"] = "en";
				await Application.Current.SavePropertiesAsync();
				// The bar colour is set only after the push finishes. The cast needs MainPage to
				// be a NavigationPage, or it throws InvalidCastException.
				await Navigation.PushAsync(new DefaultHomePage());

				    ((NavigationPage)Application.Current.MainPage).BarBackgroundColor =  Color.FromHex("#58327D");
			};

			english.GestureRecognizers.Add(tap1);	
			var tap2 = new TapGestureRecognizer();

			tap2.Tapped += async (s, e) => {
				Application.Current.Properties["CYVOVAN_Language"] = "mt";
				await Application.Current.SavePropertiesAsync();
				await Navigation.PushAsync(new DefaultHomePage());
				((NavigationPage)Application.Current.MainPage).BarBackgroundColor = Color.FromHex("#58327D");
			};

			maltese.GestureRecognizers.Add(tap2);
			var tap = new TapGestureRecognizer();

			tap.Tapped += async (s, e) => {
				// This pops from the main page's navigation stack, not through this page's own
				// Navigation property.
				await Application.Current.MainPage.Navigation.PopAsync();

			};

			backarrow.GestureRecognizers.Add(tap);
		}
		/// <summary>
		/// Runs the same steps as the English flag's tap handler.
		/// </summary>
		private async void english_Tapped(object s, EventArgs e)
		{
			Application.Current.Properties["CYVOVAN_Language"] = "en";
			await Application.Current.SavePropertiesAsync();
			await Navigation.PushAsync(new DefaultHomePage());

			((NavigationPage)Application.Current.MainPage).BarBackgroundColor = Color.FromHex("#58327D");
		}
		/// <summary>
		/// Runs the same steps as the Maltese flag's tap handler.
		/// </summary>
		private async void maltese_Tapped(object s, EventArgs e)
		{
			Application.Current.Properties["CYVOVAN_Language"] = "mt";
			await Application.Current.SavePropertiesAsync();
			await Navigation.PushAsync(new DefaultHomePage());
			((NavigationPage)Application.Current.MainPage).BarBackgroundColor = Color.FromHex("#58327D");
		}
    }
}
