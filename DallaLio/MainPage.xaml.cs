/*
 * Acts as a start-up gate: after a two-second pause it checks local storage and connectivity and
 * pushes the first real page. A cached file plus a saved language lead to the home page, and a
 * cached file alone leads to language selection; without the file, a connection is required first.
 */
using FFImageLoading.Forms;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using DallaLio.Views;
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaLio
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MainPage : ContentPage
	{
        string os, id;
        public MainPage()
		{
			InitializeComponent();
        }

        /// <summary>
        /// OnAppearing runs each time this page becomes visible, so popping back here repeats the
        /// delay and the navigation.
        /// </summary>
        protected async override void OnAppearing()
        {
            await Task.Delay(2000);

            if (File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "EnCategoriesAndFilters.txt")))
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
                // When offline with no cached file, only an alert is shown and the user stays on
                // this page.
                if (!CrossConnectivity.Current.IsConnected)
                {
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
