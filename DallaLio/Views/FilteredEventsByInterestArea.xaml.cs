/*
 * Lists the posts handed in for one interest area and lets this device subscribe to or unsubscribe
 * from that area. The constructor sets the title, the localised button text and the sizes, fills
 * the list through BindRelatedEvents, and reads the cached Subscribes.txt to set the button state
 * and RegisteredTags. A button tap posts or deletes the subscription on the server. Checksub then
 * refetches the subscriber's subscriptions, rebuilds the tags through CreateTagList and rewrites
 * the cache, and the click handler passes those tags to the AzureRegistration service.
 * IsIDSubscribed picks subscribe or unsubscribe, and SubscriberID, read from MyDeviceID.txt, names
 * the subscriber in every request.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Plugin.Connectivity;
using DallaLio.Helpers;
using DallaLio.Models;
using DallaLio.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FilteredEventsByInterestArea : ContentPage
    {
        /// <summary>
        /// Interest-area id. It is compared in string form against cached Area_Interest entries and
        /// is sent as the id of the subscription.
        /// </summary>
        private int FilterID;
        /// <summary>
        /// Each row's IndexId is a position in this list, and the whole list goes to
        /// PostDescriptionPage along with that index.
        /// </summary>
        private List<Post> FilterRelatedPosts;
        private string FiltersName;
        public ListView RelatedEventListView;
        private ObservableCollection<SubcategoryModel> RelatedEventList;
        /// <summary>
        /// Stays null when MyDeviceID.txt does not exist; the subscribe button is hidden in that
        /// case.
        /// </summary>
        string SubscriberID;
        /// <summary>
        /// 0 means not subscribed, and 0 is also the default. It becomes 1 when IsSubscribed finds
        /// a match or SubscribeEvent succeeds, and 0 again after UnSubscribeEvent succeeds.
        /// </summary>
        int IsIDSubscribed;
        /// <summary>
        /// Prefixed tags such as "area_interest_4" that CreateTagList builds from the subscriber's
        /// current subscriptions.
        /// </summary>
        List<string> RegisteredTags;

        public FilteredEventsByInterestArea(int iD,List<Post> postlist, string EventTitle)
        {
            InitializeComponent();
            FilterID = iD;
            FilterRelatedPosts = new List<Post>();
            RegisteredTags = new List<string>();
            FilterRelatedPosts = postlist;
            this.FiltersName = EventTitle;
            // The count here is the string length. Titles of 32 or more characters are cut to 29
            // plus "...": a 40-character title shows as 32 characters, while a 31-character title
            // is shown whole.
            if (FiltersName.ToCharArray().Count() >= 32)
            {
                String newString = FiltersName.Substring(0, 29) + "...";
                title.Text = newString.ToUpper();
            }
            else
            {
                title.Text = FiltersName.ToUpper();
            }

            // Read through the Properties dictionary indexer, so the key must exist. Any language
            // other than "en" or "mt" leaves the button text as set in XAML.
            String language = (String)Xamarin.Forms.Application.Current.Properties["CYVOVAN_Language"];

            if (language == "en")
            {
                subscribe.Text = "SUBSCRIBE";
            }
            else if (language == "mt")
            {
                subscribe.Text = "ABBONA";
            }

            Plugin.XamJam.Screen.Abstractions.ScreenSize currentSize = Plugin.XamJam.Screen.CrossScreen.Current.Size;

            if (currentSize.Width > 760)
            {
                pgTitle.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
                title.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));

                subscribe.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
                subscribe.WidthRequest = 300;
            }

            if (Device.Idiom == TargetIdiom.Tablet)
            {
                backarrow.WidthRequest = 60;
            }
            else
            {
                backarrow.WidthRequest = 40;
            }

            // Has to be assigned before BindRelatedEvents, which sets ItemsSource on this field.
            RelatedEventListView = SubCategoryItemsListView;
            BindRelatedEvents();
            RelatedEventListView.ItemSelected += ListView_ItemSelected;

            // Only hides the button when offline. The block below is then skipped, so no cached
            // state or tags are loaded for this page.
            checkConnection();

            if (CrossConnectivity.Current.IsConnected)
            {
                // Without a stored device ID there is no subscriber of this device's own, so the
                // button is hidden. Either way, the cached Subscribes.txt decides the button state
                // and the tags.
                if (!File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MyDeviceID.txt")))
                {
                    subscribe.IsVisible = false;
                    var subscribesPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Subscribes.txt");

                    if (File.Exists(subscribesPath))
                    {
                        var JsonData = File.ReadAllText(subscribesPath);
                        CheckSubscriptions data = JsonConvert.DeserializeObject<CheckSubscriptions>(JsonData);
                        IsSubscribed(data);
                        CreateTagList(data);
                    }
                }
                else
                {
                    // The file's whole text is used as the subscriber id, both in URLs and in
                    // request bodies.
                    var SubDetails = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MyDeviceID.txt");
                    SubscriberID = File.ReadAllText(SubDetails);
                    var subscribesPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Subscribes.txt");

                    if (File.Exists(subscribesPath))
                    {
                        var JsonData = File.ReadAllText(subscribesPath);
                        CheckSubscriptions data = JsonConvert.DeserializeObject<CheckSubscriptions>(JsonData);
                        IsSubscribed(data);
                        CreateTagList(data);
                    }
                }
            }

            var tappedGestureRecognizer1 = new TapGestureRecognizer();
            tappedGestureRecognizer1.Tapped += (s, e) =>
            {
                // Pops from the application's MainPage navigation stack, not from this page's own
                // Navigation.
                Application.Current.MainPage.Navigation.PopAsync();
            };
            backarrow.GestureRecognizers.Add(tappedGestureRecognizer1);
        }

        private void BindRelatedEvents()
        {
            // Builds one SubcategoryModel per post, in list order, and binds the finished
            // collection to the list view at the end.
            RelatedEventList = new ObservableCollection<SubcategoryModel>();
            var listlimit = FilterRelatedPosts.Count;
            // Reused for every post and reset to null after each one. Without the reset, a post
            // with fewer interests would show the previous post's leftover icons. For example,
            // after a post with 5 interests fills all three slots, a next post with 1 interest
            // sets only slot 0 and leaves slots 1 and 2 null.
            string[] icons = { null, null, null };
            var iconloops = 3;
            for (var i = 0; i < listlimit; i++)
            {
                // At most the first three interests supply icons: 5 interests give 3 loops and 2
                // give 2.
                var interestCount = FilterRelatedPosts[i].Interest.Count;
                if (interestCount > 3)
                {
                    iconloops = 3;
                }
                else {
                    iconloops = interestCount;
                }
                for (int h = 0; h < iconloops; h++)
                {
                    icons[h] = FilterRelatedPosts[i].Interest[h].Image;
                }
                var eventimage = FilterRelatedPosts[i].Featured_image;
                // Only an exact empty string gets the fallback image; a null Featured_image is
                // passed through as it is.
                if (eventimage == String.Empty)
                {
                    eventimage = "ic_launcher.png";
                }
                RelatedEventList.Add(new SubcategoryModel
                {
                    Icon = eventimage,
                    Title = FilterRelatedPosts[i].Title,
                    Icon1 = icons[0],
                    Icon2 = icons[1],
                    Icon3 = icons[2],
                    IndexId = i
                });
                icons[0] = null;
                icons[1] = null;
                icons[2] = null;
            }

            RelatedEventListView.ItemsSource = RelatedEventList;
        }

        private void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as SubcategoryModel;
            // Clearing the selection below raises this event again with a null item, and this
            // guard ends that second call.
            if (item == null)
                return;
            var value = item.IndexId;
            Navigation.PushAsync(new PostDescriptionPage(value, FilterRelatedPosts));
            //Deselect Item
            ((ListView)sender).SelectedItem = null;

        }

        public void checkConnection()
        {
            // Never makes the button visible again; it only hides it when there is no connection.
            if (!CrossConnectivity.Current.IsConnected)
            {
                subscribe.IsVisible = false;
            }
        }

        /// <summary>
        /// Looks for FilterID's string form among the cached Area_Interest ids and stops at the
        /// first match. The flag and the button text change only for "en" or "mt", so under any
        /// other language the flag stays 0. Returns false on every path, and the constructor
        /// ignores the result.
        /// </summary>
        public Boolean IsSubscribed(CheckSubscriptions datas)
        {
            String language = (String)Xamarin.Forms.Application.Current.Properties["CYVOVAN_Language"];

            foreach (String item in datas.Data.Area_Interest)
            {
                String ID = FilterID.ToString();
                if (item == ID)
                {
                    if (language == "en")
                    {
                        subscribe.Text = "UNSUBSCRIBE";
                        IsIDSubscribed = 1;
                    }
                    else if (language == "mt")
                    {
                        subscribe.Text = "ISSEGWIX";
                        IsIDSubscribed = 1;
                    }
                    break;
                }
            }

            return false;
        }

        private async void Button_Clicked(object sender, EventArgs e)
        { 
            // The same body is used both for subscribing and for unsubscribing; only the HTTP
            // method differs.
            EventSubscription data = new EventSubscription
            {
                type = "area_interest",
                id =  FilterID.ToString(),
                subscriber_id = SubscriberID
            };


            // The flag chooses the action. Only iOS and Android send a request and re-register
            // tags; UWP and any other platform do nothing on a tap.
            if (IsIDSubscribed == 0)
            {
                var platform = Device.RuntimePlatform;
                switch (platform)
                {
                    case "iOS":
                        await SubscribeEvent(data);
                        // SubscribeEvent is awaited until the request and the Checksub refresh finish.
                        // On success, RegisteredTags already reflects the new server state when
                        // Register runs. On failure, the previous tags are re-registered.
                        DependencyService.Get<AzureRegistration>().Register(RegisteredTags);
                        break;
                    case "Android":
                        await SubscribeEvent(data);
                        DependencyService.Get<AzureRegistration>().Register(RegisteredTags);
                        break;
                    case "UWP":
                        break;
                }
            }
            else
            {
                var platform = Device.RuntimePlatform;
                switch (platform)
                {
                    case "iOS":
                        await UnSubscribeEvent(data);
                        DependencyService.Get<AzureRegistration>().Register(RegisteredTags);
                        break;
                    case "Android":
                        await UnSubscribeEvent(data);
                        DependencyService.Get<AzureRegistration>().Register(RegisteredTags);
                        break;
                    case "UWP":
                        break;
                }
            }
        }


        /// <summary>
        /// Posts the subscription as JSON. On success it updates the flag and the button, then
        /// awaits Checksub so that RegisteredTags is current before the caller registers them.
        /// </summary>
        public async System.Threading.Tasks.Task SubscribeEvent(EventSubscription data)
        {
            var client = new System.Net.Http.HttpClient();
            var content = new System.Net.Http.StringContent(JsonConvert.SerializeObject(data), System.Text.Encoding.UTF8, "application/json");
            string url = App.ApiUrl + "/wp-json/v1/subscribers";
            System.Net.Http.HttpResponseMessage response;
            try
            {
                response = await client.PostAsync(url, content);
            }
            catch (Exception)
            {
                // A network failure or timeout is shown, and the state and tags stay as they were.
                await DisplayAlert("Network Error", "Please check your internet connection.", "OK");
                return;
            }

            if (response.IsSuccessStatusCode)
            {
                var ResponseDetails = response.Content.ReadAsStringAsync();
                ContactViewModel datas = JsonConvert.DeserializeObject<ContactViewModel>(await ResponseDetails);
                var Value = BindValues(datas);

                String language = (String)Xamarin.Forms.Application.Current.Properties["CYVOVAN_Language"];

                if (language == "en")
                {
                    DisplayAlert("MESSAGE", "SUBSCRIBED SUCCESSFULLY", "OK");
                }
                else if (language == "mt")
                {
                    DisplayAlert("MESSAGE", "ABBONAJT", "OK");
                }

                // Set whatever the language, while the button text below changes only for "en" or
                // "mt".
                IsIDSubscribed = 1;

                if (language == "en")
                {
                    subscribe.Text = "UNSUBSCRIBE";
                }
                else if (language == "mt")
                {
                    subscribe.Text = "ISSEGWIX";
                }

                await Checksub();
            }
            else
            {
                // The error body is expected to deserialize as a ContactViewModel, and its Data
                // string is shown as the message.
                var ResponseDetails = response.Content.ReadAsStringAsync();
                ContactViewModel datas = JsonConvert.DeserializeObject<ContactViewModel>(await ResponseDetails);
                var Value = BindValues(datas);
                DisplayAlert("MESSAGE", Value, "OK");
            }

        }

        /// <summary>
        /// Sends a DELETE with a JSON body to the same endpoint SubscribeEvent posts to.
        /// </summary>
        public async System.Threading.Tasks.Task UnSubscribeEvent(EventSubscription data)
        {
            var client = new System.Net.Http.HttpClient();

            // A DELETE request needs an explicit HttpRequestMessage here because it carries a
            // body.
            var request = new System.Net.Http.HttpRequestMessage
            {
                Content = new System.Net.Http.StringContent(JsonConvert.SerializeObject(data), System.Text.Encoding.UTF8, "application/json"),
                Method = System.Net.Http.HttpMethod.Delete,
                RequestUri = new Uri(App.ApiUrl + "/wp-json/v1/subscribers"),
            };


            System.Net.Http.HttpResponseMessage response;
            try
            {
                response = await client.SendAsync(request);
            }
            catch (Exception)
            {
                // A network failure or timeout is shown, and the state and tags stay as they were.
                await DisplayAlert("Network Error", "Please check your internet connection.", "OK");
                return;
            }
            if (response.IsSuccessStatusCode)
            {
                String language = (String)Xamarin.Forms.Application.Current.Properties["CYVOVAN_Language"];

                if (language == "en")
                {
                    DisplayAlert("MESSAGE", "UNSUBSCRIBED SUCCESSFULLY", "OK");
                }
                else if (language == "mt")
                {
                    DisplayAlert("MESSAGE", "WAQQAFT L-AĠĠORNAMENTI", "OK");
                }
                // Reset before Checksub runs, so the next tap subscribes again, even if the
                // refresh that follows fails.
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
                // A non-success status leaves the flag, the button text and the tags unchanged.
                DisplayAlert("Message", "error", "Ok");
            }

        }

        private String BindValues(ContactViewModel ResponseList)
        {
            return ResponseList.Data;
        }

        /// <summary>
        /// This returns null on every path, so callers use only its side effects. A non-success
        /// status or a network failure leaves the tags and the cached file untouched.
        /// </summary>
        public async System.Threading.Tasks.Task<CheckSubscriptions> Checksub()
        {
            // With SubscriberID null, the concatenation adds nothing and the URL ends at
            // "/subscribers/".
            string url = App.ApiUrl + "/wp-json/v1/subscribers/" + SubscriberID;
            var client = new System.Net.Http.HttpClient();
            System.Net.Http.HttpResponseMessage response;
            try
            {
                response = await client.GetAsync(url);
            }
            catch (Exception)
            {
                return null;
            }

            if (response.IsSuccessStatusCode)
            {
                var ResponseDetails = await response.Content.ReadAsStringAsync();
                CheckSubscriptions data = JsonConvert.DeserializeObject<CheckSubscriptions>(ResponseDetails);
                // The tags are rebuilt before the cache is written, so this page and the next page
                // opened read the same subscription state.
                CreateTagList(data);
                File.WriteAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Subscribes.txt"), ResponseDetails);

                return null;
            }
            return null;
        }

        /// <summary>
        /// Clears RegisteredTags and refills it with prefixed tags from Area_Interest, then
        /// Event_Scheme, then Category. Duplicate ids give duplicate tags. For Area_Interest ["4"],
        /// Event_Scheme ["2"] and an empty Category, the result is ["area_interest_4",
        /// "event_scheme_2"].
        /// </summary>
        public List<string> CreateTagList(CheckSubscriptions data)
        {
            RegisteredTags.Clear();
            foreach (String Items in data.Data.Area_Interest)
            {
                String tag = "area_interest_" + Items;
                RegisteredTags.Add(tag);
            }

            foreach (String Items in data.Data.Event_Scheme)
            {
                String tag = "event_scheme_" + Items;
                RegisteredTags.Add(tag);
            }

            foreach (String Items in data.Data.Category)
            {
                String tag = "category_" + Items;
                RegisteredTags.Add(tag);
            }

            // Callers use the RegisteredTags field, not the return value, which is null on every
            // call.
            return null;
        }

    }
}
