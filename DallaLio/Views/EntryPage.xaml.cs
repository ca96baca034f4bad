/*
 * Acts as a start screen: after a two-second wait it picks the next page from a cached file in
 * local app data and a saved language setting, and with no cached file it needs a network
 * connection to continue.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaLio.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EntryPage : ContentPage
	{
		public EntryPage()
		{
			InitializeComponent ();
			
		}
		/// <summary>
		/// Runs on each appearance, so coming back to this page waits again and pushes another
		/// page.
		/// </summary>
		protected async override void OnAppearing()
		{
			await Task.Delay(2000);
			var root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
			var result = System.IO.Path.Combine(root, "EnCategoriesAndFilters.txt");
			if (System.IO.File.Exists(result))
			{
				if (Application.Current.Properties.ContainsKey("CYVOVAN_Language"))
				{
					await Navigation.PushAsync(new DefaultHomePage());
				}
				else
				{
					await Navigation.PushAsync(new SelectLanguagePage());
				}

			}
			else
			{
				if (!CrossConnectivity.Current.IsConnected)
				{
					nointernetlabel.IsVisible = true;
					await DisplayAlert("Network Error", "Please check your internet connection.", "OK");
				}
				else
				{
					await Navigation.PushAsync(new SelectLanguagePage());
				}

			}
		}

        public void exitApp()
        {
			
        }
    }
}
