/*
 * Loads general-information content for the saved app language from App.ApiUrl and fills this
 * page's controls from the response. The constructor wires up controls and starts the request
 * without awaiting it. It then sizes the title and back arrow by screen width and device idiom,
 * and makes the arrow pop navigation. On a successful response the JSON is deserialized,
 * BindValues puts the content into the generalInfos label, and BindSlider fills the carousel and
 * icon list, hiding each one that has no entries.
 */
using DallaLio.ViewModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System;
using DallaLio.Helpers;
using Plugin.XamJam.Screen;
using Plugin.XamJam.Screen.Abstractions;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using System.Net.Http.Headers;


namespace DallaLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GeneralInfoPage
    {
        /// <summary>
        /// Set in the constructor to the same control as MenuItemsListView; BindSlider sets its
        /// height from the icon count.
        /// </summary>
        public ListView ListView;
        /// <summary>
        /// Is not cleared before BindSlider adds to it, so each call appends to any icons already
        /// held.
        /// </summary>
        public List<Icons> ico;

        public GeneralInfoPage()
        {
            InitializeComponent();
            ListView = MenuItemsListView;
            ico = new List<Icons>();
          // Not awaited, so the page finishes constructing and can appear before the content
          // arrives and is bound.
          GetAPIDataAsync();

            ScreenSize size = CrossScreen.Current.Size;
            // Widths above 760 get the Large named size and all others Medium; for example, 800
            // gives Large and 760 gives Medium.
            if (size.Width > 760)
            {
                title.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
            }
            else
            {
                title.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            }

            if (Xamarin.Forms.Device.Idiom == TargetIdiom.Tablet) {
                backarrow.WidthRequest = 60;

            } else {
                backarrow.WidthRequest = 40;


            }
            TapGestureRecognizer tabBack = new TapGestureRecognizer();
            tabBack.Tapped += (s, e) =>
            {
                Application.Current.MainPage.Navigation.PopAsync();
            };
            backarrow.GestureRecognizers.Add(tabBack);


        }

        /// <summary>
        /// Copies the given icons into MenuItems once, at construction, so icons added to the
        /// source list later are not shown.
        /// </summary>
        private class HomePageMasterViewModel : INotifyPropertyChanged
        {
            public ObservableCollection<Icons> MenuItems { get; set; }
            public HomePageMasterViewModel(List<Icons> ic )
            {
                MenuItems = new ObservableCollection<Icons>();


                foreach (var item in ic)
                {

                    MenuItems.Add(item);
                }
            }
            public event PropertyChangedEventHandler PropertyChanged;

            private void OnPropertyChanged([CallerMemberName] string propertyName = "")
            {
                if (PropertyChanged == null)
                    return;

                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        public async Task<GeneralInfosModel> GetAPIDataAsync()
        {
            var RestUrl = string.Empty;
            var lang = string.Empty;
            // When no language has been stored, lang stays empty.
            if (Application.Current.Properties.ContainsKey("CYVOVAN_Language"))
            {
                lang = (string)Application.Current.Properties["CYVOVAN_Language"];
            }
            // Both languages request page 52; "mt" only adds a lang query parameter.
            if (lang == "en")
            {
                RestUrl = App.ApiUrl + "/wp-json/v1/pages/52";
            }
            else if (lang == "mt")
            {
                RestUrl = App.ApiUrl + "/wp-json/v1/pages/52?lang=mt";
            }


            var client = new HttpClient();
            HttpResponseMessage response;
            try
            {
                response = await client.GetAsync(RestUrl);
            }
            catch (Exception)
            {
                // The constructor does not await this call, so a failed request, or an empty URL
                // for an unknown language, is shown here.
                await DisplayAlert("Network Error", "Please check your internet connection.", "OK");
                return null;
            }
            // A non-success status returns null with no alert, leaving the content unbound.
            if (response.IsSuccessStatusCode)
            {
                var content = await response.Content.ReadAsStringAsync();
                var result = Newtonsoft.Json.JsonConvert.DeserializeObject<GeneralInfosModel>(content);
                BindValues(result);
                return result;
               
            }
            else
            {
                
                return null;
            }

           
        }

   
        void BindValues(GeneralInfosModel result)
        {
            
            BindSlider(result.Data);
            string fontFamily = null;
           
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    // On iOS a style block declaring the system font is appended to the content.
                    // Android appends an empty string, and on any other platform fontFamily stays
                    // null, which adds nothing when concatenated.
                    fontFamily = "<style>\n@font-face {\n   font-family: -apple-system, BlinkMacSystemFont, SF-Pro-Text-Light;\n    src: url('SF-Pro-Text-Light.otf');\n}\n\n\nbody,p {\n\n  font-family: -apple-system, BlinkMacSystemFont, SF-Pro-Text-Light;\n\n\n} </style>";
                    break;
                case Device.Android:
                    fontFamily = "";
                    break;

            }
            var htmlSource = new HtmlWebViewSource();
            htmlSource.Html = result.Data.Content + fontFamily;
            // The content is shown through the label's Text, with any style markup appended after
            // it.
            generalInfos.Text = result.Data.Content + fontFamily;
            // Picks a font per platform: a font name on iOS, a file#family reference on Android,
            // and an Assets path for any other platform.
            generalInfos.FontFamily = Device.RuntimePlatform == "iOS" ? "SF-Pro-Text-Light" : (Device.RuntimePlatform == "Android" ? "Roboto-Light.ttf#Roboto-Light" : "Assets/Fonts/Roboto-Light.ttf#Roboto-Light");
            browserview.Children.Add(generalInfos);
          

        }

        void BindSlider(Infos res)
        {
            List<string> sliderImages = new List<string>();
            foreach (var s in res.Slider)
            {
                sliderImages.Add(s.Image);
            }

            foreach (var i in res.Icons)
            {
                ico.Add(i);
            }
            // Each icon row gets 165 units, so 3 icons give 495; the count includes any icons held
            // from earlier calls.
            ListView.HeightRequest = ico.Count * 165;
            BindingContext = new HomePageMasterViewModel(ico);

            // With no slider images, the carousel and its container are hidden, and the
            // container's height is set to 0 so it takes no space.
            if (sliderImages.Count == 0)
            {

                carousel.IsVisible = false;
                iSlider.IsVisible = false;
                iSlider.HeightRequest = 0;
            }
            else
            {
                carousel.ItemsSource = sliderImages;

            }
            // Tests the icons in this response rather than ico, so the list is hidden when this
            // response has no icons.
            if(res.Icons.Count == 0)
            {
                MenuItemsListView.IsVisible = false;
                MenuItemsListView.HeightRequest = 0;

            }


        }


    }
}
