/*
 * Builds a settings-style menu page whose rows come from a private view model and whose taps open
 * the matching page. The view model reads the screen width to pick a font-size name and reads the
 * stored "CYVOVAN_Language" property to choose English or Maltese titles. The constructor binds
 * that model, hooks row selection on MenuItemsListView, makes backarrow pop the navigation stack,
 * and sizes the header for wide screens. The selection handler maps each row's Id to a page and
 * then clears the selection so the same row can fire again.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using FFImageLoading.Forms;
using Plugin.XamJam.Screen;
using DallaLio.Helpers;
using DallaLio.Models;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace DallaLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainMenuPage : ContentPage
    {
        public ListView ListView = null;
        public ListView ListView2 = null;
        /// <summary>
        /// Holds the menu rows; the list and titles are fixed when it is constructed, so a language
        /// change only shows on a newly built page.
        /// </summary>
        private class HomePageMasterViewModel : INotifyPropertyChanged
        {
            public ObservableCollection<MainMenuModel> MenuItems { get; set; }
            
            public HomePageMasterViewModel()
            {               
                var SCREEN = CrossScreen.Current.Size;
                string fontsize = "Small";

                // A width of 800 gives "Medium", while exactly 760 stays "Small"; the chosen name
                // is copied into every row's size.
                if (SCREEN.Width > 760)
                {
                    fontsize = "Medium";
                }

                string language = string.Empty;
                if (Application.Current.Properties.ContainsKey("CYVOVAN_Language"))
                {
                    language = (string)Application.Current.Properties["CYVOVAN_Language"];
                }

                // For any value other than "en" or "mt", including a missing key, MenuItems stays
                // null and the list shows no rows.
                if (language == "en")
                {
                    MenuItems = new ObservableCollection<MainMenuModel>(new[]
                    {
                        new MainMenuModel { Id = 0, Title = "Language", Icon = "Messageg.png", size = fontsize },
                        new MainMenuModel { Id = 1, Title = "General Info", Icon = "Infog.png", size = fontsize },
                        new MainMenuModel { Id = 2, Title = "Contact Us", Icon = "Phoneg.png", size = fontsize },
                        new MainMenuModel { Id = 3, Title = "Terms of Use", Icon = "Listg.png", size = fontsize },
                        new MainMenuModel { Id = 4, Title = "Subscriptions", Icon = "Settings.png", size = fontsize },
                        
                    });
                }
                else if (language == "mt")
                {
                    MenuItems = new ObservableCollection<MainMenuModel>(new[]
                    {
                        new MainMenuModel { Id = 0, Title = "Lingwi", Icon = "Messageg.png", size = fontsize },
                        new MainMenuModel { Id = 1, Title = "Informazzjoni Ġenerali", Icon = "Infog.png", size = fontsize },
                        new MainMenuModel { Id = 2, Title = "Ikkuntatjana", Icon = "Phoneg.png", size = fontsize },
                        new MainMenuModel { Id = 3, Title = "Termini ta' Użu", Icon = "Listg.png", size = fontsize },
                        new MainMenuModel { Id = 4, Title = "Abbonamenti", Icon = "Settings.png", size = fontsize },
                    });
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;
            void OnPropertyChanged([CallerMemberName] string propertyName = "")
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        
        double height = 0;
        double width = 0;
        string fontsize = "Small";

        public MainMenuPage()
        {
            InitializeComponent();
            var SCREEN = CrossScreen.Current.Size;

            height = SCREEN.Height;
            width = SCREEN.Width;
                                    
            // The view model reads the language and screen size here, once per page instance.
            BindingContext = new HomePageMasterViewModel();
            ListView = MenuItemsListView;
            ListView.ItemSelected += ListView_ItemSelected;
            NavigationPage.SetBackButtonTitle(this, string.Empty);

            var gestureTapImage = new TapGestureRecognizer();
                         
            gestureTapImage.Tapped += (s, e) =>
            {
                // Pops from the application's main page navigation without animation, and the task
                // is not awaited.
                Application.Current.MainPage.Navigation.PopAsync(false);
            };

            backarrow.GestureRecognizers.Add(gestureTapImage);

            // Tablets get a wider tap target for the back arrow.
            if (Device.Idiom == TargetIdiom.Tablet)
                backarrow.WidthRequest = 60;
            else
                backarrow.WidthRequest = 40;

            // The same 760 threshold as the view model, so a wide screen gets a Large header and
            // Medium row text together.
            if (width > 760)
            {
                pagetitle.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
                fontsize = "Medium";
            }
            else
                pagetitle.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
        }

        /// <summary>
        /// Returning true marks the hardware back press as handled, so only the unanimated pop
        /// runs.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Application.Current.MainPage.Navigation.PopAsync(false);
            return true;
        }

        void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as MainMenuModel;
            // Clearing the selection at the end raises this event again with a null item, and this
            // guard ends that second call.
            if (item == null)
                return;

            // The Ids 0 to 4 match the rows built in the view model; any other Id pushes nothing
            // but still clears the selection.
            switch (item.Id)
            {
                case 0:
                    Navigation.PushAsync(new LanguagePage());
                    break;
                case 1:
                    Navigation.PushAsync(new GeneralInfoPage());
                    break;
                case 2:
                    Navigation.PushAsync(new ContactUs());
                    break;
                case 3:
                    Navigation.PushAsync(new TermsOfUse());
                    break;
                case 4:
                    Navigation.PushAsync(new SubscriptionPage());
                    break;
            }

            // Without this reset, tapping the row that is already selected would not raise
            // ItemSelected again.
            ListView.SelectedItem = null;
        }
    }
}
