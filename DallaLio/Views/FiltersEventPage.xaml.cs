/*
 * Shows the posts handed to the page as a list and lets the device subscribe to, or unsubscribe
 * from, this event's ID as an "area_interest". The constructor reads the stored device ID from
 * MyDeviceID.txt and the cached subscriptions from Subscribes.txt to set the button's label,
 * IsIDSubscribed and RegisteredTags. It then builds the rows from the post list. A button click
 * sends a POST or DELETE to the subscribers endpoint through SubscribeEvent or UnSubscribeEvent.
 * On success, Checksub fetches the current subscriptions, rebuilds RegisteredTags and rewrites
 * Subscribes.txt. Only after that does the click handler pass RegisteredTags to the platform's
 * AzureRegistration service.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Text;
using System.IO;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using Newtonsoft.Json;
using Plugin.Connectivity;
using DallaLio.Models;
using DallaLio.ViewModel;
using DallaLio.Helpers;
using Plugin.XamJam.Screen;
using System.Threading.Tasks;

namespace DallaLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FiltersEventPage : ContentPage
    {

        /// <summary>
        /// Row models built by BindSubcategory; each row's IndexId is the post's position in
        /// PostChild.
        /// </summary>
        ObservableCollection<SubcategoryModel> SubcategoryList;
        /// <summary>
        /// Set to the XAML list in the constructor before BindSubcategory runs, because
        /// BindSubcategory assigns ItemsSource through this field.
        /// </summary>
        public ListView ListView;
        public List<Filter> FilterArrayList;
        /// <summary>
        /// Filled only by the two category-copying methods; neither clears it first, so repeated
        /// calls append duplicates.
        /// </summary>
        public List<Category> CategoryArrayList;
        /// <summary>
        /// The event ID as text; it is sent as the subscription id and compared with each
        /// Area_Interest entry.
        /// </summary>
        string eid;
        List<Post> PostChild;
        /// <summary>
        /// Contents of MyDeviceID.txt, or null when that file does not exist; it is sent as
        /// subscriber_id and forms the path of the Checksub request.
        /// </summary>
        string SubscriberID;
        /// <summary>
        /// 0 means not subscribed and 1 means subscribed; Button_Clicked uses it to choose between
        /// POST and DELETE.
        /// </summary>
        int IsIDSubscribed;
        /// <summary>
        /// Push tags rebuilt by CreateTagList from the subscription lists, for example
        /// "area_interest_12".
        /// </summary>
        List<string> RegisteredTags;
        CheckSubscriptions sublist;
        public FiltersEventPage(int iD, List<Post> postlist, string EventTitle)
        {
            InitializeComponent();
            eid = iD.ToString();
            // The device ID is read here whether or not the device is online, so SubscriberID is
            // set even on the offline path.
            string folderPath1 = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MyDeviceID.txt");
            if (File.Exists(folderPath1))
            {
                SubscriberID = File.ReadAllText(folderPath1);
            }
            RegisteredTags = new List<string>();
            // The cached subscriptions set the label and IsIDSubscribed before any network check,
            // so the state is right even when offline.
            string folderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Subscribes.txt");
            if (File.Exists(folderPath))
            {
                String TxtValue = File.ReadAllText(folderPath);
                CheckSubscriptions Data = JsonConvert.DeserializeObject<CheckSubscriptions>(TxtValue);
                IsSubscribed(Data);
            }
            // Only "en" and "mt" change the label; any other value leaves the text set in XAML.
            string language = (string)Application.Current.Properties["CYVOVAN_Language"];
            if (language == "en")
            {
                subscribe.Text = "SUBSCRIBE";
            }
            else if (language == "mt")
            {
                subscribe.Text = "ABBONA";
            }
            // When online, the cache is parsed again so that CreateTagList also fills
            // RegisteredTags, which a later Register call needs.
            if (CrossConnectivity.Current.IsConnected)
            {
                if (!File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MyDeviceID.txt")))
                {
                    // Without a stored device ID there is no subscriber of this device's own, so
                    // the button is hidden.
                    this.subscribe.IsVisible = false;
                    string folderPath11 = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Subscribes.txt");
                    if (File.Exists(folderPath11))
                    {
                        String TxtValue = File.ReadAllText(folderPath11);
                        CheckSubscriptions Data = JsonConvert.DeserializeObject<CheckSubscriptions>(TxtValue);
                        IsSubscribed(Data);
                        CreateTagList(Data);
                    }
                }
                else
                {
                    string folderPath2 = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MyDeviceID.txt");
                    SubscriberID = File.ReadAllText(folderPath2);
                    string folderPath11 = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Subscribes.txt");
                    if (File.Exists(folderPath11))
                    {
                        String TxtValue = File.ReadAllText(folderPath11);
                        CheckSubscriptions Data = JsonConvert.DeserializeObject<CheckSubscriptions>(TxtValue);
                        IsSubscribed(Data);
                        CreateTagList(Data);
                    }


                }
            }
            // Offline, the button is hidden, so no subscribe or unsubscribe request can start
            // without a connection.
            if (!CrossConnectivity.Current.IsConnected)
            {
                this.subscribe.IsVisible = false;
            }
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                this.backarrow.WidthRequest = 60;
                this.title.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
                this.headertitle.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
                this.subscribe.WidthRequest = 250;

            }
            else
            {
                this.backarrow.WidthRequest = 40;
            }
            title.Text = EventTitle.ToUpper();
            // ListView and PostChild must both be set before BindSubcategory, which reads
            // PostChild and writes ListView.ItemsSource.
            ListView = SubCategoryItemsListView;
            ListView.ItemSelected += ListView_ItemSelected;
            var screensize = CrossScreen.Current.Size;
            FilterArrayList = new List<Filter>();
            CategoryArrayList = new List<Category>();
            PostChild = postlist;
            this.BindSubcategory();
            var tapGestureRecognizer = new TapGestureRecognizer();
            // Going back pops the application's main page navigation stack, not this page's own
            // Navigation property.
            tapGestureRecognizer.Tapped += (s, e) => {
                Application.Current.MainPage.Navigation.PopAsync();
            };
            backarrow.GestureRecognizers.Add(tapGestureRecognizer);

        }

        void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection at the end raises this event again with a null item; this
            // check makes that second call do nothing.
            var item = e.SelectedItem as SubcategoryModel;
            if (item == null)
                return;
            int idindex = item.IndexId;
            // IndexId is the post's index in PostChild, so the detail page gets the whole list and
            // the position of the tapped post.
            Navigation.PushAsync(new PostDescriptionPage(idindex, PostChild));
            // Clearing the selection lets the same row be tapped again to reopen it.
            ListView.SelectedItem = null;

        }

        /// <summary>
        /// Copies each main category's name, image, ID and children into a new Category appended to
        /// CategoryArrayList.
        /// </summary>
        void BindValues(CategoriesAndFiltersViewModelData categoryList)
        {
            foreach (var cate in categoryList.MainCategories)
            {
                CategoryArrayList.Add(new Category { Name = cate.Name, ImageSource = cate.ImageSource, ID = cate.ID, Children = cate.Children });
            }
        }

        /// <summary>
        /// Same copy into CategoryArrayList as the method above.
        /// </summary>
        void FilterBindValues(CategoriesAndFiltersViewModelData categoryList)
        {
            foreach (var cate in categoryList.MainCategories)
            {
                CategoryArrayList.Add(new Category { Name = cate.Name, ImageSource = cate.ImageSource, ID = cate.ID, Children = cate.Children });
            }
        }

        void BindSubcategory()
        {
            this.SubcategoryList = new ObservableCollection<SubcategoryModel>();
            int size = this.PostChild.Count;
            // A four-slot buffer reused for every post; only the first three slots become row
            // icons.
            string[] myval = new string[] { null, null, null, null };

            for (int i = 0; i < size; i++)
            {
                int interestsize = this.PostChild[i].Interest.Count;
                // Clearing the buffer stops a post with fewer interests from showing the previous
                // post's images.
                Array.Clear(myval, 0, myval.Length);

                // The loop stops at four interests. A post with two interest images fills Icon1
                // and Icon2, and Icon3 stays null.
                for (int j = 0; j < interestsize && j < myval.Length; j++)
                {
                    myval[j] = this.PostChild[i].Interest[j].Image;
                }
                string img = this.PostChild[i].Featured_image;

                // Only an empty string is replaced with the launcher icon; a null Featured_image
                // stays null.
                if (img == string.Empty)
                {
                    img = "ic_launcher.png";
                }
                this.SubcategoryList.Add(new SubcategoryModel { Icon = img, Title = this.PostChild[i].Title, Icon1 = myval[0], Icon2 = myval[1], Icon3 = myval[2], IndexId = i });
            }
            this.ListView.ItemsSource = this.SubcategoryList;
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            // The payload type is fixed to "area_interest", so this page subscribes only by the
            // event ID.
            EventSubscription subscriptionData = new EventSubscription
            {
                type = "area_interest",
                id = eid.ToString(),
                subscriber_id = SubscriberID
            };

            if (IsIDSubscribed == 0)
            {
                // On iOS and Android the request is awaited first, so Checksub has refreshed
                // RegisteredTags before Register receives it; UWP and other platforms send
                // nothing.
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        await SubscribeEvent(subscriptionData);
                        DependencyService.Get<AzureRegistration>().Register(RegisteredTags);
                        break;
                    case Device.Android:
                        await SubscribeEvent(subscriptionData);
                        DependencyService.Get<AzureRegistration>().Register(RegisteredTags);
                        break;

                    case Device.UWP:
                        break;
                }

            }
            else
            {
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        await UnSubscribeEvent(subscriptionData);
                        DependencyService.Get<AzureRegistration>().Register(RegisteredTags);
                        break;
                    case Device.Android:
                        await UnSubscribeEvent(subscriptionData);
                        DependencyService.Get<AzureRegistration>().Register(RegisteredTags);
                        break;

                    case Device.UWP:
                        break;
                }

            }


        }

        public async Task SubscribeEvent(EventSubscription data)
        {
            var client = new HttpClient();
            // The body is the serialised EventSubscription, with fields type, id and
            // subscriber_id.
            var content = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");
            HttpResponseMessage response;
            try
            {
                response = await client.PostAsync(App.ApiUrl + "/wp-json/v1/subscribers", content);
            }
            catch (Exception)
            {
                // A network failure or timeout is shown, and the state and tags stay as they were.
                await DisplayAlert("Network Error", "Please check your internet connection.", "OK");
                return;
            }

            if (response.IsSuccessStatusCode)
            {
                var jsonData = (await response.Content.ReadAsStringAsync());
                // The server reply is read as a ContactViewModel; its Data string is the message
                // text.
                ContactViewModel apiResponse = JsonConvert.DeserializeObject<ContactViewModel>(jsonData);
               // This call resolves to the BindValues overload that takes a ContactViewModel and
               // returns Data; here the returned string is not used.
               BindValues(apiResponse);

                string language = (string)Application.Current.Properties["CYVOVAN_Language"];
                if (language == "en")
                {
                    // The alerts are not awaited, so the state change and the refresh below run
                    // while the alert is open.
                    DisplayAlert("MESSAGE", "SUBSCRIBED SUCCESSFULLY", "OK");
                }
                else if (language == "mt")
                {
                    DisplayAlert("MESSAGE", "ABBONAJT", "OK");
                }
                // The flag and label flip only after a success status, so the next click sends the
                // opposite request.
                IsIDSubscribed = 1;
                if (language == "en")
                {
                    subscribe.Text = "UNSUBSCRIBE";
                }
                else if (language == "mt")
                {
                    subscribe.Text = "ISSEGWIX";
                }
                // Refreshes the stored subscriptions and RegisteredTags so the caller registers
                // the updated tag set.
                await Checksub();
            }
            else
            {
                var jsonData = (await response.Content.ReadAsStringAsync());
                ContactViewModel apiResponse = JsonConvert.DeserializeObject<ContactViewModel>(jsonData);
                // On a failure status, the server's Data string becomes the body of the alert.
                var ContactStatus = BindValues(apiResponse);
                DisplayAlert("Message", ContactStatus, "Ok");
            }
        }

        public async Task UnSubscribeEvent(EventSubscription data)
        {
            var client = new HttpClient();
            // The request is built by hand because HttpClient.DeleteAsync cannot carry a request
            // body, and the server needs the same JSON payload as the POST.
            var req = new HttpRequestMessage
            {
                Content = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json"),
                Method = HttpMethod.Delete,
                RequestUri = new Uri(App.ApiUrl + "/wp-json/v1/subscribers")
            };
            HttpResponseMessage response;
            try
            {
                response = await client.SendAsync(req);
            }
            catch (Exception)
            {
                // A network failure or timeout is shown, and the state and tags stay as they were.
                await DisplayAlert("Network Error", "Please check your internet connection.", "OK");
                return;
            }

            if (response.IsSuccessStatusCode)
            {
                string language = (string)Application.Current.Properties["CYVOVAN_Language"];
                if (language == "en")
                {
                    DisplayAlert("MESSAGE", "UNSUBSCRIBED SUCCESSFULLY", "OK");
                }
                else if (language == "mt")
                {
                    DisplayAlert("MESSAGE", "WAQQAFT L-AĠĠORNAMENTI", "OK");
                }

                IsIDSubscribed = 0;
                if (language == "en")
                {
                    subscribe.Text = "SUBSCRIBE";
                }
                else if (language == "mt")
                {
                    subscribe.Text = "ABBONA";
                }
                await Checksub();

            }
            else
            {
                // Failure statuses show a fixed text; the response body is not read.
                DisplayAlert("Message", "error", "Ok");
            }
        }

        string BindValues(ContactViewModel ResponseList)
        {

            // Returns the message text carried in the reply's Data field.
            return ResponseList.Data;
        }

        /// <summary>
        /// Scans the subscribed area-interest IDs for this event's ID. On a match under "en" or
        /// "mt", it sets the UNSUBSCRIBE label and IsIDSubscribed to 1. It never resets the flag to
        /// 0, and callers here ignore the returned bool.
        /// </summary>
        public bool IsSubscribed(CheckSubscriptions datas)
        {
            var language = (string)Application.Current.Properties["CYVOVAN_Language"];
            foreach (var item in datas.Data.Area_Interest)
            {
                // Comparison is exact and case-sensitive on strings, so "12" matches eid "12" but
                // " 12" does not.
                if (item == eid.ToString())
                {
                    if (language == "en")
                    {
                        subscribe.Text = "UNSUBSCRIBE";
                        IsIDSubscribed = 1;
                        break;

                    }
                    else if (language == "mt")
                    {
                        subscribe.Text = "ISSEGWIX";
                        IsIDSubscribed = 1;
                        break;

                    }

                }

            }
            return false;
        }
        /// <summary>
        /// Performs the same scan and sets the same state as IsSubscribed.
        /// </summary>
        public bool IsSubscribedbKP(CheckSubscriptions datas)
        {
            var language = (string)Application.Current.Properties["CYVOVAN_Language"];
            foreach (var item in datas.Data.Area_Interest)
            {
                if (item == eid.ToString())
                {
                    if (language == "en")
                    {
                        subscribe.Text = "UNSUBSCRIBE";
                        IsIDSubscribed = 1;
                        break;

                    }
                    else if (language == "mt")
                    {
                        subscribe.Text = "ISSEGWIX";
                        IsIDSubscribed = 1;
                        break;

                    }

                }

            }
            return false;
        }

        /// <summary>
        /// Every path returns null. Callers await it only for its side effects on RegisteredTags
        /// and Subscribes.txt.
        /// </summary>
        public async Task<CheckSubscriptions> Checksub()
        {
            var url = App.ApiUrl + "/wp-json/v1/subscribers/" + SubscriberID + "";

            var client = new HttpClient();
            HttpResponseMessage response;
            try
            {
                response = await client.GetAsync(url);
            }
            catch (Exception)
            {
                // A network failure returns quietly, leaving the tags and the cache as they were.
                return null;
            }
            if (response.IsSuccessStatusCode)
            {


                var jsonData = await response.Content.ReadAsStringAsync();
                CheckSubscriptions apiResponse = JsonConvert.DeserializeObject<CheckSubscriptions>(jsonData);
                // Tags are rebuilt from the fresh server data before the file write, and before
                // the awaiting caller goes on to Register.
                CreateTagList(apiResponse);

                var path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Subscribes.txt");
                // Subscribes.txt is overwritten only when the lookup succeeds, so a failed request
                // or a network failure keeps the last stored subscriptions.
                File.WriteAllText(path, jsonData);
            }
            return null;
        }

        /// <summary>
        /// The list is cleared first so that removed subscriptions drop out. Area_Interest ["12"],
        /// Event_Scheme ["3"] and an empty Category give ["area_interest_12", "event_scheme_3"].
        /// The result is read through RegisteredTags, not from the returned value.
        /// </summary>
        public List<string> CreateTagList(CheckSubscriptions data)
        {
            RegisteredTags.Clear();
            foreach (var id in data.Data.Area_Interest)
            {
                RegisteredTags.Add("area_interest_" + id);
            }
            foreach (var id in data.Data.Event_Scheme)
            {
                RegisteredTags.Add("event_scheme_" + id);
            }
            foreach (var id in data.Data.Category)
            {
                RegisteredTags.Add("category_" + id);
            }
            return null;
        }
    }
}
