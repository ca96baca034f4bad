/*
 * A page that shows terms-of-use HTML fetched from the site API. The constructor sizes the title
 * and back arrow for the screen, starts the fetch without awaiting it, and wires a tap on the
 * arrow to pop the page. GetAPIDataAsync picks the URL from the stored language and deserializes
 * the reply. It passes the result through BindValues to BindTitle, which appends a platform font
 * style and loads the HTML into the web view.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using DallaLio.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TermsOfUse : ContentPage
    {
        public TermsOfUse()
        {
            InitializeComponent();
            var size = Plugin.XamJam.Screen.CrossScreen.Current.Size;

            // For example, a width of 768 gets the Large named size, and a width of 760 or less
            // gets Medium.
            if (size.Width > 760)
            {
                title.FontSize = Device.GetNamedSize(Xamarin.Forms.NamedSize.Large, typeof(Label));
            }
            else {
                title.FontSize = Device.GetNamedSize(Xamarin.Forms.NamedSize.Medium, typeof(Label));

            }

            if (Device.Idiom == TargetIdiom.Tablet)
            {
                backarrow.WidthRequest = 60;
            }
            else {
                backarrow.WidthRequest = 40;

            }
            // This call is not awaited, so the constructor returns before the content arrives, and
            // binding happens once the request completes.
            GetAPIDataAsync();
            TapGestureRecognizer TapBack = new TapGestureRecognizer();
            TapBack.Tapped += (s, e) =>
            {
                Application.Current.MainPage.Navigation.PopAsync();
            
            };
            backarrow.GestureRecognizers.Add(TapBack);
        }

        public async Task<TermsOfUseModel> GetAPIDataAsync()
        {
            var staticUrl = string.Empty;

            var language = string.Empty;
            // If the key is absent, language stays empty.
            if (Application.Current.Properties.ContainsKey("CYVOVAN_Language"))
            {
                language = (string)Application.Current.Properties["CYVOVAN_Language"];
            }
            // Only "en" and "mt" set a URL, so any other language value leaves staticUrl empty
            // when it reaches GetAsync.
            if (language == "en")
            {
                staticUrl = App.ApiUrl + "/wp-json/v1/pages/62";

            }else if(language == "mt"){

                staticUrl = App.ApiUrl + "/wp-json/v1/pages/62?lang=mt";


            }

            var baseClient = new HttpClient();

            var response = await baseClient.GetAsync(staticUrl);

            // On a non-success status nothing is bound and the method returns null.
            if (response.IsSuccessStatusCode)
            {
                var responseContent = await response.Content.ReadAsStringAsync();

                try
                {
                    var result = JsonConvert.DeserializeObject<TermsOfUseModel>(responseContent);

                    BindValues(result);

                    return result;

                }
                catch (Exception ex)
                {
                    // An exception from deserializing or binding is shown in an alert with its
                    // full text, and the method then falls through to return null.
                    DisplayAlert("Alert", ex.ToString(), "OK");
                }

            }


            return null;


        }

        private void BindValues(TermsOfUseModel result)
        {
            BindTitle(result.Data);

        }
        void BindTitle(ViewModel.Terms  result){

            string fontExtension = null;

            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    fontExtension =
@"<style>
@font-face {
   font-family: -apple-system, BlinkMacSystemFont, SF-Pro-Text-Light;
    src: url('SF-Pro-Text-Light.otf');
}


body,p {

  font-family: -apple-system, BlinkMacSystemFont, SF-Pro-Text-Light;


} </style>";
                    break;
                case Device.Android:
                    fontExtension =
@"<style>
@font-face {
    font-family: 'Roboto-Light';
    src: url('Roboto-Light.ttf');
}
body {

  font-family: 'Roboto-Light';

} </style>";
                    break;

                default:
                    break;
            }
        
            var htmlSource = new HtmlWebViewSource();
            // The style block goes after the content. On platforms other than iOS and Android,
            // fontExtension stays null and the concatenation adds nothing.
            htmlSource.Html = result.Content + fontExtension;

            browser.Source = htmlSource;

        }
    }
}
