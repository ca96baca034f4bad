namespace DallaLio.Views
{
    using Newtonsoft.Json;
    using Plugin.Connectivity;
    using DallaLio.Helpers;
    using DallaLio.Models;
    using DallaLio.ViewModel;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.IO;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Text;
    using System.Threading.Tasks;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    /// <summary>
    /// Page listing the subscriptions of the device.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubscriptionPage : ContentPage
    {
        /// <summary>
        /// The subscriberid
        /// </summary>
        private string subscriberid;

        /// <summary>
        /// The subscription data.
        /// </summary>
        public ObservableCollection<SubscriptionData> SubscriptionList;

        /// <summary>
        /// The list view showing the subscriptions
        /// </summary>
        public ListView ListView;

        /// <summary>
        /// The notification tags of the current subscriptions
        /// </summary>
        private List<string> RegisteredTags;

        /// <summary>
        /// Initializes a new instance of the page
        /// </summary>
        public SubscriptionPage()
        {
            this.InitializeComponent();
            var ScreenSize = Plugin.XamJam.Screen.CrossScreen.Current.Size;
            this.ListView = this.SubCategoryItemsListView;
            this.ListView.ItemSelected += this.ListView_ItemSelected;

            var devicewidth = ScreenSize.Width;
            this.SubscriptionList = new ObservableCollection<SubscriptionData>();

            string language = (string)Application.Current.Properties["CYVOVAN_Language"];
            // The unsubscribe-all button starts hidden on UWP, but BindValues may show it later
            // when there are two or more subscriptions.
            if (Xamarin.Forms.Device.RuntimePlatform == "UWP")
            {
                this.unsubscribeall.IsVisible = false;
            }

            this.RegisteredTags = new List<string>();

            // With no connection, no list is loaded, so the unsubscribe-all button stays hidden.
            if (CrossConnectivity.Current.IsConnected == false)
            {
                this.unsubscribeall.IsVisible = false;
            }

            // Screens wider than 760 units get the medium title font, and all others get the small
            // one.
            if (devicewidth > 760)
            {
                this.title.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            }
            else
            {
                this.title.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            }

            if (Device.Idiom == TargetIdiom.Tablet)
            {
                this.backarrow.WidthRequest = 60;
            }
            else
            {
                this.backarrow.WidthRequest = 40;
                this.unsubscribeall.WidthRequest = 200;
            }

            if (CrossConnectivity.Current.IsConnected == false)
            {
                this.NetworkErrorLabel.IsVisible = true;
                this.Loader.IsVisible = false;
            }
            else
            {
                string filePath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "MyDeviceID.txt");
                // Without a stored device id there is no subscriber to query, so the loader keeps
                // spinning and no request is made.
                if (File.Exists(filePath))
                {
                    this.subscriberid = File.ReadAllText(filePath);
                    // Checksub is not awaited; it fills RegisteredTags when its request completes,
                    // while the list request below runs.
                    this.Checksub();
                    // The list is shown only when this request succeeds; a failed response leaves
                    // the loader visible and the list hidden.
                    this.GetAPIDataAsync();
                }
            }

            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) =>
            {
                // Errors from back navigation are ignored, so a failed pop leaves the user on this
                // page with no error shown.
                try
                {
                    Application.Current.MainPage.Navigation.PopAsync();
                }
                catch (Exception)
                {
                }
            };
            this.backarrow.GestureRecognizers.Add(tap);
        }

        /// <summary>
        /// Delete the data
        /// </summary>
        /// <param name="Sender">Returns the sender</param>
        /// <param name="args">Returns the arguments</param>
        public async void Delete(object Sender, EventArgs args)
        {
            int position;
            int.TryParse(((Button)Sender).ClassId, out position);
            // The button's ClassId holds the row's Indexer, which BindValues sets to the row's
            // position in SubscriptionList, so it indexes that list directly. If parsing fails,
            // position stays 0 and the first row is used.
            var delete = new EventSubscription { type = this.SubscriptionList[position].Object_Type, id = this.SubscriptionList[position].Object_ID.ToString(), subscriber_id = this.subscriberid };

            await this.UnSubscribeEvent(delete);
            // UnSubscribeEvent awaits Checksub, so the tags passed here are the ones rebuilt after
            // this delete.
            DependencyService.Get<AzureRegistration>().Register(this.RegisteredTags);
        }

        /// <summary>
        /// Buttons called when on cliked
        /// </summary>
        /// <param name="sender">Returns the sender</param>
        /// <param name="e">Returns the event argument</param>
        public async void button_OnClicked(object sender, EventArgs e)
        {
            string language = (string)Application.Current.Properties["CYVOVAN_Language"];
            // Any language other than "en" gets the Maltese confirmation dialog.
            if (language == "en")
            {
                var answer = await DisplayAlert("ALERT", "ARE YOU SURE ?", "YES", "CANCEL");

                if (answer == true)
                {
                    await this.UnSubscribeAllEvent();
                    // As with a single delete, these tags are the ones rebuilt after the
                    // unsubscribe.
                    DependencyService.Get<AzureRegistration>().Register(this.RegisteredTags);
                }
                else
                {
                    return;
                }
            }
            else
            {
                var answer = await DisplayAlert("ALLERT", "TINSAB ĊERT ?", "IVA", "IKKANĊELLA");

                if (answer == true)
                {
                    await this.UnSubscribeAllEvent();
                    DependencyService.Get<AzureRegistration>().Register(this.RegisteredTags);
                }
            }
        }

        /// <summary>
        /// Checks the subscriptions, builds the tag list and stores them locally
        /// </summary>
        /// <returns>Returns the task</returns>
        public async Task<CheckSubscriptions> Checksub()
        {
            string apiUrl = App.ApiUrl + "/wp-json/v1/subscribers/" + this.subscriberid;
            var client = new HttpClient();
            // The tags and the stored file are ready when the returned task completes; a network
            // failure leaves them as they were.
            HttpResponseMessage response;
            try
            {
                response = await client.GetAsync(apiUrl);
            }
            catch (Exception)
            {
                return null;
            }

            if (response.IsSuccessStatusCode)
            {
                string Content = await response.Content.ReadAsStringAsync();
                var subscriptions = JsonConvert.DeserializeObject<CheckSubscriptions>(Content);
                this.CreateTagList(subscriptions);
                // The raw response is stored as it came back, replacing the earlier copy of
                // Subscribes.txt.
                string filePath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "Subscribes.txt");
                File.WriteAllText(filePath, Content);
                return null;
            }

            return null;
        }

        /// <summary>
        /// Create a tag list with the subscriptions
        /// </summary>
        /// <param name="data">Returns the data</param>
        /// <returns>Always returns null</returns>
        public List<string> CreateTagList(CheckSubscriptions data)
        {
            // The list is cleared first so that tags from removed subscriptions are not registered
            // again; each call rebuilds it from the server's current state.
            this.RegisteredTags.Clear();
            // Each tag is a prefix plus the id, for example area "5" becomes "area_interest_5". A
            // null array in the response throws here.
            foreach (string area in data.Data.Area_Interest)
            {
                this.RegisteredTags.Add("area_interest_" + area);
            }

            foreach (string schemes in data.Data.Event_Scheme)
            {
                this.RegisteredTags.Add("event_scheme_" + schemes);
            }

            foreach (string category in data.Data.Category)
            {
                this.RegisteredTags.Add("category_" + category);
            }

            return null;
        }

        /// <summary>
        /// Unsubscribing from all the events
        /// </summary>
        public async Task UnSubscribeAllEvent()
        {
            var client = new HttpClient();
            var requestDelete = new HttpRequestMessage()
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(" " + App.ApiUrl + "/wp-json/v1/subscribers/" + this.subscriberid + "/all"),
            };

            HttpResponseMessage response;
            try
            {
                response = await client.SendAsync(requestDelete);
            }
            catch (Exception)
            {
                // A network failure or timeout is shown, and the list and tags stay as they were.
                await this.DisplayAlert("Network Error", "Please check your internet connection.", "OK");
                return;
            }

            if (response.IsSuccessStatusCode)
            {
                // For a language other than "en" or "mt", no success message is shown.
                string language = (string)Application.Current.Properties["CYVOVAN_Language"];
                if (language == "en")
                {
                    this.DisplayAlert("MESSAGE", "UNSUBSCRIBED SUCCESSFULLY", "OK");
                }
                else if (language == "mt")
                {
                    this.DisplayAlert("MESSAGE", "WAQQAFT L-AĠĠORNAMENTI", "OK");
                }

                // The list is cleared before it is fetched again, because BindValues only appends
                // rows and would otherwise show them twice.
                this.SubscriptionList.Clear();
                // This text is in English whatever the language setting; BindValues replaces it
                // when the new list comes back empty.
                this.NetworkErrorLabel.Text = "You have not subscribed to any events/schemes or categories. ";
                await this.Checksub();
                this.unsubscribeall.IsVisible = false;
                this.GetAPIDataAsync();
            }
            else
            {
                this.DisplayAlert("Message", "error unsubscribing", "Ok");
            }
        }

        /// <summary>
        /// Item selects and sets it to null
        /// </summary>
        /// <param name="sender">Returns the sender</param>
        /// <param name="e">Returns the event args</param>
        private void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection stops rows from staying highlighted; only the buttons act on
            // a row.
            this.ListView.SelectedItem = null;
        }

        /// <summary>
        /// UnsubscribeEvent from the event
        /// </summary>
        /// <param name="data">Returns pass data</param>
        public async Task UnSubscribeEvent(EventSubscription data)
        {
            var client = new HttpClient();
            var requestDelete = new HttpRequestMessage()
            {
                Content = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json"),
                Method = HttpMethod.Delete,
                RequestUri = new Uri(App.ApiUrl + "/wp-json/v1/subscribers"),
            };
            HttpResponseMessage response;
            try
            {
                response = await client.SendAsync(requestDelete);
            }
            catch (Exception)
            {
                // A network failure or timeout is shown, and the list and tags stay as they were.
                await this.DisplayAlert("Network Error", "Please check your internet connection.", "OK");
                return;
            }

            if (response.IsSuccessStatusCode)
            {
                string language = (string)Application.Current.Properties["CYVOVAN_Language"];
                if (language == "en")
                {
                    this.DisplayAlert("MESSAGE", "UNSUBSCRIBED SUCCESSFULLY", "OK");
                }
                else if (language == "mt")
                {
                    this.DisplayAlert("MESSAGE", "WAQQAFT L-AĠĠORNAMENTI", "OK");
                }

                // As with unsubscribing from all, the list is cleared first so the new fetch does
                // not append duplicate rows.
                this.SubscriptionList.Clear();
                await this.Checksub();
                this.GetAPIDataAsync();
            }
            else
            {
                this.DisplayAlert("Message", "error", "Ok");
            }
        }

        /// <summary>
        /// Bind the values form the subscription list
        /// </summary>
        /// <param name="categoryList">Returns the category list</param>
        private void BindValues(SubscriptionViewModel categoryList)
        {
            int count = 0;
            string theImageUrl, theTitle;
            Color colored = Color.White;
            // An empty list reuses the network error label as the empty message; for a language
            // other than "en" or "mt" the label keeps its earlier text.
            if (categoryList.Data.Count == 0)
            {
                this.NetworkErrorLabel.IsVisible = true;
                string language = (string)Application.Current.Properties["CYVOVAN_Language"];
                if (language == "en")
                {
                    this.NetworkErrorLabel.Text = "You have not subscribed to any events/schemes or categories. ";
                }
                else if (language == "mt")
                {
                    this.NetworkErrorLabel.Text = "Mintix abbonat ghal l-ebda kategorija / skema jew attivita.";
                }

                this.unsubscribeall.IsVisible = false;
            }
            else
            {
                this.NetworkErrorLabel.IsVisible = false;
                // The unsubscribe-all button is shown only when there are two or more
                // subscriptions; a single one is removed with its own row button.
                this.unsubscribeall.IsVisible = categoryList.Data.Count > 1;
            }

            foreach (var objJsonModel in categoryList.Data)
            {
                theImageUrl = objJsonModel.Image;
                theTitle = objJsonModel.Title;
                // A subscription with no image falls back to the app icon.
                if (objJsonModel.Image == null)
                {
                    theImageUrl = "ic_launcher.png";
                }

                // Category subscriptions get a light purple tile (175,150,193), and all other
                // kinds get a white one.
                if (objJsonModel.Object_Type == "category")
                {
                    colored = Color.FromRgb(175, 150, 193);
                }
                else
                {
                    colored = Color.White;
                }

                this.SubscriptionList.Add(new SubscriptionData
                {
                    ID = objJsonModel.ID,
                    Indexer = count.ToString(),
                    Title = theTitle,
                    Image = theImageUrl,
                    Object_ID = objJsonModel.Object_ID,
                    Object_Type = objJsonModel.Object_Type,
                    Color = colored,
                });
                count++;
            }

            // ItemsSource is set directly here, so the ItemsSource binding in the XAML is not what
            // fills the list.
            this.ListView.ItemsSource = this.SubscriptionList;
            this.BindingContext = new SubscriptionModel();
            this.SubCategoryItemsListView.IsVisible = true;
            this.Loader.IsVisible = false;
        }

        /// <summary>
        /// Retrieves the data from the API to see the subscription list
        /// </summary>
        /// <returns>Returns the data</returns>
        public async Task<SubscriptionViewModel> GetAPIDataAsync()
        {
            var apiUrl = App.ApiUrl + "/wp-json/v1/subscribers/" + this.subscriberid + "?format=complete";
            string apiContent = string.Empty;
            var client = new HttpClient();
            HttpResponseMessage response = await client.GetAsync(apiUrl);

            if (response.IsSuccessStatusCode)
            {
                var Content = await response.Content.ReadAsStringAsync();
                var subcribedcategorylist = JsonConvert.DeserializeObject<SubscriptionViewModel>(Content);
                this.BindValues(subcribedcategorylist);
                return subcribedcategorylist;
            }

            return null;
        }

        /// <summary>
        /// Model for the subscription model
        /// </summary>
        private class SubscriptionModel : INotifyPropertyChanged
        {
            /// <summary>
            ///  Gets or sets the menu items
            /// </summary>
            public ObservableCollection<ColorModel> MenuItems { get; set; }

            /// <summary>
            /// Initializes a new instance of the subscription model
            /// </summary>
            public SubscriptionModel()
            {
                string language = string.Empty;
                this.MenuItems = new ObservableCollection<ColorModel>()
                {
                    new ColorModel()
                    {
                        Color = "",
                    },
                     new ColorModel()
                     {
                         Color = "",
                     },
                };
            }

            /// <summary>
            /// Occurs when a property value changes
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;
        }
    }
}
