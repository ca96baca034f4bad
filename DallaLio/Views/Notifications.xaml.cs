/*
 * Shows the current subscriber's notifications on a page, lets the user open one in a detail page,
 * and can clear them all. The constructor sizes the title and back arrow for the device, reads the
 * subscriber id from a local file, and then starts GetAllNotifications, which downloads the list,
 * hands it to BindNotifications, and posts a mark-all-read request. BindNotifications fills
 * NotificationList, giving each entry an Indexer equal to its position, and ListView_ItemSelected
 * relies on that to find the tapped entry. The clear button starts DeleteAllNotifications and
 * hides the list at once.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.XamJam.Screen;
using DallaLio.Helpers;
using DallaLio.Models;
using DallaLio.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Notifications : ContentPage
    {
        /// <summary>
        /// Set once in the constructor and placed in the fetch and clear URLs, so it must be
        /// assigned before GetAllNotifications is started.
        /// </summary>
        string SubscriberID;
        /// <summary>
        /// Public alias of MenuItemsListView, assigned in the constructor after InitializeComponent
        /// has created the control.
        /// </summary>
        public ListView ListView;

        private int selectedindex;

        TrimTitle ob;
        /// <summary>
        /// Filled only by BindNotifications; its positions match each entry's Indexer, which the
        /// selection handler uses to look entries up.
        /// </summary>
        private ObservableCollection<ListNotificationsModel> NotificationList;
        public Notifications()
        {
            InitializeComponent();
            ob = new TrimTitle();
            ListView = MenuItemsListView;

            NotificationList = new ObservableCollection<ListNotificationsModel>();

            ListView.ItemSelected += ListView_ItemSelected;

            var screensize = CrossScreen.Current.Size;

            // Widths above 760 get the Large named size; a width of 800 gives Large, and 760 or
            // less gives Medium.
            if (screensize.Width > 760)
            {
                title.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
            }
            else
            {
                title.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            }

            // IPAD Backarrow resizing
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                backarrow.WidthRequest = 60;
            }
            else
            {
                backarrow.WidthRequest = 40;
            }

            // If the file exists, its whole text becomes SubscriberID; otherwise "0" is used.
            string filepath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MyDeviceID.txt");

            if (!File.Exists(filepath))
            {
                SubscriberID = "0";
            }
            else
            {
                SubscriberID = File.ReadAllText(filepath);
            }


            var backarrowTap = new TapGestureRecognizer();
            backarrowTap.Tapped += (s, e) =>
            {

                Application.Current.MainPage.Navigation.PopAsync();
            };
            backarrow.GestureRecognizers.Add(backarrowTap);

            // Not awaited, so the constructor returns before any data arrives and the list is
            // filled later on completion.
            GetAllNotifications();

        }


        private void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var itemvalue = e.SelectedItem as ListNotificationsModel;

            if (itemvalue == null)
                return;

            // Indexer was set to the item's position in NotificationList, so a tapped item with
            // Indexer 2 reads NotificationList[2].
            string Notificationtitle = NotificationList[itemvalue.Indexer].Post_Title;
            string NotificationDesc = NotificationList[itemvalue.Indexer].Meta_Value;
            Navigation.PushAsync(new NotificationDetailsPage(Notificationtitle, NotificationDesc, false));

            // Clearing the selection lets the same row be tapped again; the resulting ItemSelected
            // call carries a null item and exits at the null check.
            ListView.SelectedItem = null;
        }
        #region APIView
        public async Task<string> GetAllNotifications()
        {
            // With no id file this becomes ApiUrl + "/wp-json/v1/subscribers/0/notifications".
            string URI = App.ApiUrl + "/wp-json/v1/subscribers/" + SubscriberID + "/notifications";

            HttpClient client = new HttpClient();
            HttpResponseMessage response;
            try
            {
                response = await client.GetAsync(URI);
            }
            catch (Exception)
            {
                // The constructor does not await this call, so a network failure is shown here.
                await DisplayAlert("Network Error", "Please check your internet connection.", "OK");
                return null;
            }

            // A non-success status returns null with no alert, leaving the list empty and the
            // clear button hidden.
            if (response.IsSuccessStatusCode)
            {
                string content = await response.Content.ReadAsStringAsync();
                NotificationDataModel viewlist = JsonConvert.DeserializeObject<NotificationDataModel>(content);

                // The list is bound before the mark-read request, so the entries keep the read
                // state the server sent.
                BindNotifications(viewlist.Data);


                var data = new UpdateNotificationCountModel
                {
                    subscriber_id = SubscriberID
                };

                // MarkRead is started only when the connectivity plugin reports a connection; it
                // is not awaited and its result is ignored.
                if (CrossConnectivity.Current.IsConnected)
                {
                    MarkRead(data);
                }

                return content;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Sends the same request as MarkRead but waits on Result for each step, and the
        /// deserialized ContactViewModel is not returned to the caller.
        /// </summary>
        public void MarkRead_bkp(UpdateNotificationCountModel data)
        {
            HttpClient client = new HttpClient();
            var uri = App.ApiUrl + "/wp-json/v1/read-Allnotification";
            var content = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");

            HttpResponseMessage response = client.PostAsync(uri, content).Result;

            if (response.IsSuccessStatusCode)
            {
                string responseJson = response.Content.ReadAsStringAsync().Result;
                ContactViewModel NotificationData = JsonConvert.DeserializeObject<ContactViewModel>(responseJson);
            }
        }



        /// <summary>
        /// Serializes the model (only subscriber_id is set by the caller) as a UTF-8 JSON body and
        /// returns the response text on success or null otherwise.
        /// </summary>
        public async Task<string> MarkRead(UpdateNotificationCountModel data)
        {
            HttpClient client = new HttpClient();
            var uri = App.ApiUrl + "/wp-json/v1/read-Allnotification";
            var content = new StringContent
               (JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");

            HttpResponseMessage response = await client.PostAsync(uri, content);

            if (response.IsSuccessStatusCode)
            {
                string responseJson = await response.Content.ReadAsStringAsync();
                return responseJson;
            }
            else
            {
                return null;
            }
        }

        #endregion

        #region DeleteallNotification
        /// <summary>
        /// Posts with no body to the subscriber's clear endpoint; returns the response text on
        /// success, or null for a non-success status.
        /// </summary>
        public async Task<string> DeleteAllNotifications()
        {
            HttpClient client = new HttpClient();
            string URI = App.ApiUrl + "/wp-json/v1/subscribers/" + SubscriberID + "/clear";

            HttpResponseMessage response = await client.PostAsync(URI, null);

            if (response.IsSuccessStatusCode)
            {
                string responsecontent = await response.Content.ReadAsStringAsync();
                return responsecontent;
            }
            else
            {
                return null;
            }

        }
        #endregion

        void BindNotifications(List<NotificationsModel> datas)
        {
            string notificationtitle;

            // Counts from 0 so each entry's Indexer equals its position in NotificationList,
            // assuming the list starts empty.
            int testindex = 0;

            // The clear button is only ever made visible here, when at least one notification
            // arrived.
            if (datas.Count != 0)
            {
                clear_btn.IsVisible = true;
            }

            foreach (NotificationsModel data in datas)
            {
                notificationtitle = data.Post_Title;
                NotificationList.Add(new ListNotificationsModel()
                {
                    ID = data.ID,
                    Date = data.Date,
                    Is_Read = data.Is_Read,
                    Meta_Value = data.Meta_Value,
                    Post_Title = notificationtitle,
                    Indexer = testindex
                });
                testindex++;
            }

            // The ListView shows NotificationList itself; the BindingContext gets a separate copy
            // built by the view model.
            ListView.ItemsSource = NotificationList;
            this.BindingContext = new HomePageMasterViewModel(NotificationList);
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            // Not awaited: the list and button are hidden straight away, whatever the server
            // answers.
            DeleteAllNotifications();
            MenuItemsListView.IsVisible = false;
            clear_btn.IsVisible = false;

        }

        /// <summary>
        /// Builds MenuItems as a new collection copying ID, title, date and meta value of each
        /// entry, renumbering Indexer from 0.
        /// </summary>
        class HomePageMasterViewModel : INotifyPropertyChanged
        {
            string MetaValue;
            string s;
            string first;
            string notificationtitle;
            public ObservableCollection<ListNotificationsModel> MenuItems { get; set; }

            public HomePageMasterViewModel(ObservableCollection<ListNotificationsModel> datas)
            {
                //get Values from JSON and bound
                MenuItems = new ObservableCollection<ListNotificationsModel>();
                int testindex = 0;
                foreach (ListNotificationsModel data in datas)
                {
                    notificationtitle = data.Post_Title;
                    MetaValue = data.Meta_Value;
                    MenuItems.Add(new ListNotificationsModel()
                    {
                        ID = data.ID,
                        Post_Title = notificationtitle,
                        Date = data.Date,
                        Meta_Value = MetaValue,
                        Indexer = testindex
                    });

                    testindex++;
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;
        }
    }
}
