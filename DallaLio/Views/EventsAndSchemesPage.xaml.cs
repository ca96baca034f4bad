/*
 * Shows the posts of one category as a tappable list, with a horizontally scrolling strip of
 * interest filters above it and a button that subscribes this device to the category. The
 * constructor reads the cached categories-and-filters JSON for the current language, builds the
 * filter strip and marks the filters passed in, then binds either the full or the filtered post
 * list. Tapping filter tiles changes filterdata and rebinds the list. Subscription state starts
 * from the cached Subscribes.txt and is changed by POST or DELETE calls to the subscribers
 * endpoint, after which Checksub refreshes that file and the tag list that subscribe_Clicked
 * passes to the platform registration service. The arrow beside the strip pages it left or right;
 * flag1, kept in step by move and onScrolled, decides which way.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Collections.Generic;
using System.Threading.Tasks;
using DallaLio.Models;
using DallaLio.ViewModel;
using DallaLio.Helpers;
using System.Collections.ObjectModel;
using System.Text;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Linq;
using Plugin.Connectivity;
using Plugin.XamJam.Screen;
using FFImageLoading.Forms;

namespace DallaLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventsAndSchemesPage : ContentPage
    {
        public ListView ListView;
        public static CheckClass flag = new CheckClass();
        public List<Filter> FilterArrayList;
        public List<Category> CategoryArrayList;
        private double width, height;
        private FilterViewModel filterresult;
        private Dictionary<string, string> filterdata;
        private string filterselected;
        private string fileName;
        private double gridunitwidth;
        private int flag1;
        private int gridspace;
        private double totalgridwidth;
        /// <summary>
        /// Set as the page's BindingContext in the constructor, where it only supplies a two-entry
        /// MenuItems collection for the XAML bindings.
        /// </summary>
        private class HomePageMasterViewModel : System.ComponentModel.INotifyPropertyChanged
        {
            public ObservableCollection<ColorModel> MenuItems { get; set; }
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
            public HomePageMasterViewModel()
            {
                MenuItems = new ObservableCollection<ColorModel>(new[]
                {
                    new ColorModel{Color=""},
                    new ColorModel{Color=""}
                });
            }
        }
        #region[CheckSub]
        /// <summary>
        /// Looks for this page's category id in the cached subscription's Category list. On a match
        /// it sets IsIDSubscribed to 1, stops searching and, for "en" or "mt", switches the button
        /// to the unsubscribe label. The return value is false in every case, so the outcome is
        /// read from IsIDSubscribed and the button text.
        /// </summary>
        private  bool IsSubscribed(CheckSubscriptions datas)
        {
            // The indexer is used without a ContainsKey check, so the language key must already be
            // stored when this runs.
            var Lang = (string)Application.Current.Properties["CYVOVAN_Language"];
            foreach (var i in datas.Data.Category)
            {
                if (i == eid.ToString())
                {
                    if (Lang == "en")
                    {
                        subscribe.Text = "UNSUBSCRIBE";
                        IsIDSubscribed = 1;
                        break;

                    }
                    else if (Lang == "mt")
                    {
                        subscribe.Text = "ISSEGWIX";
                        IsIDSubscribed = 1;
                        break;
                    }
                }


            }
            return false;

        }
        #endregion
        /// <summary>
        /// Opens the detail page for the tapped row, passing the row's position together with the
        /// whole post list so that the detail page can look the post up.
        /// </summary>
        void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var _subcategoryListItems = e.SelectedItem as SubcategoryModel;

            // Setting SelectedItem to null below raises this event again with a null item; this
            // guard ends that second call.
            if (_subcategoryListItems == null)
                return;
            // IndexId is the post's position in PostChild, set by the bind methods, not its server
            // id.
            int p = _subcategoryListItems.IndexId;
            Navigation.PushAsync(new PostDescriptionPage(p, PostChild));
           // Clearing the selection removes the highlight and lets the same row be tapped again.
           ListView.SelectedItem = null;
        }

        int indexer;
        ObservableCollection<SubcategoryModel> SubcategoryList;
        List<Post> PostChild;
        /// <summary>
        /// Set to the same list object as fil in the constructor, so clearing one clears the other.
        /// </summary>
        List<int> filters;
        int cid;
        int ind;
        List<Post> pos;
        string et;
        List<int> fil;
        /// <summary>
        /// Number of extra pages the back arrow removes before popping; ResetButton_Clicked raises
        /// it by one for each reset page it pushes.
        /// </summary>
        int pg_count;
        /// <summary>
        /// String form of cid, sent as the subscription id and compared against cached Category
        /// ids.
        /// </summary>
        string eid;
        string SubscriberID;
        /// <summary>
        /// 1 while this category counts as subscribed, 0 otherwise; subscribe_Clicked uses it to
        /// choose between subscribing and unsubscribing.
        /// </summary>
        int IsIDSubscribed = 0;
        /// <summary>
        /// Tags built by CreateTagList from the latest subscription data and handed to the
        /// registration service after each subscribe or unsubscribe.
        /// </summary>
        List<String> RegisteredTags;
        /// <summary>
        /// category_id selects the category, Posts is the list to show, filter holds interest ids
        /// that start out selected, and page_count is the number of pages the back arrow removes
        /// first.
        /// </summary>
        public EventsAndSchemesPage(int category_id, int index, List<Post> Posts, String EventTitle, List<int> filter,int page_count)
        {
            InitializeComponent();
             cid = category_id;
            eid = cid.ToString();
            ind = index;
            pos = Posts;
            et = EventTitle;
            pg_count = page_count;
            RegisteredTags = new List<String>();
            var screensize = CrossScreen.Current.Size;
            // fil and filters both end up pointing at the caller's filter list rather than at
            // copies.
            fil = filter;
            BindingContext = new HomePageMasterViewModel();
            filters = new List<int>();
            filters = filter;
            // Long titles are cut to fit: a 40-character title becomes its first 29 characters
            // plus "...", which is 32 characters in all.
            if (EventTitle.ToCharArray().Count() >= 32)
            {
                var ec = EventTitle.Substring(0, 29) + "...";
                title.Text = ec.ToUpper();
            }
            else
            {
                title.Text = EventTitle.ToUpper();
            }
            indexer = index;
            ListView = SubCategoryItemsListView;
            ListView.ItemSelected += new EventHandler<SelectedItemChangedEventArgs>(ListView_ItemSelected);
            height = screensize.Height;
            width = screensize.Width;
            // Titles longer than 15 characters get the small font, but the wide-screen block below
            // runs afterwards and wins when width is over 760.
            if (EventTitle.ToCharArray().Count() > 15)
            {
                title.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));

            }

            // Screens wider than 760 units get large fonts and a wider subscribe button.
            if (width > 760)
            {
                subscribe.FontSize = Device.GetNamedSize(NamedSize.Large, (typeof(Label)));
                subscribe.WidthRequest = 200;
                searchlabel.FontSize = Device.GetNamedSize(NamedSize.Large, (typeof(Label)));
                arealabel.FontSize = Device.GetNamedSize(NamedSize.Large, (typeof(Label)));
                pageTitle.FontSize = Device.GetNamedSize(NamedSize.Large, (typeof(Label)));
                title.FontSize = Device.GetNamedSize(NamedSize.Large, (typeof(Label)));
            }
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                backarrow.WidthRequest = 60;
            }
            else
            {
                backarrow.WidthRequest = 40;

            }
            FilterArrayList = new List<Filter>();
            CategoryArrayList = new List<Category>();
            string Lang = string.Empty;
            PostChild = Posts;
            filterdata = new Dictionary<string, string>();
            // Without a stored language, Lang stays empty and neither branch below runs.
            if (Application.Current.Properties.ContainsKey("CYVOVAN_Language"))
            {
                Lang = (string)Application.Current.Properties["CYVOVAN_Language"];
            }
            // The language must be "en" or "mt": only these branches set fileName, and the read of
            // fileName further down needs it.
            if (Lang == "en")
            {
                subscribe.Text = "SUBSCRIBE";
                fileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "EnCategoriesAndFilters.txt");
            }
            else if (Lang == "mt")
            {
                subscribe.Text = "ABBONA";
                fileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MtCategoriesAndFilters.txt");
            }

            if(!CrossConnectivity.Current.IsConnected)
            {
                subscribe.IsVisible = false;
            }
            // This read runs whether or not the device is online; the online branch below reads
            // the same file again.
            var sub = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MyDeviceID.txt");
            if (File.Exists(sub))
            {
                SubscriberID = File.ReadAllText(sub);

            }
            // Offline, the subscribe button is hidden and no subscription state is read. Online,
            // the stored subscriptions file sets the button label and the tag list. With no device
            // id file yet there is no subscriber of this device's own, so the button is hidden.
            if (!CrossConnectivity.Current.IsConnected)
            {
                subscribe.IsVisible = false;
            }
            else
            {
                var deviceid = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MyDeviceID.txt");
                if (!File.Exists(deviceid))
                {
                    subscribe.IsVisible = false;
                }
                else
                {
                    SubscriberID = File.ReadAllText(deviceid);
                }
                var subValue = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Subscribes.txt");
                if (File.Exists(subValue))
                {
                    var sb = JsonConvert.DeserializeObject<CheckSubscriptions>(File.ReadAllText(subValue));
                    IsSubscribed(sb);
                    CreateTagList(sb);
                }
            }
               // This is the cached JSON for the current language and must exist. BindFilterValues
               // runs first because it fills filterdata from the filters passed in, and
               // FilterBindSubcategory then matches posts against filterdata.
               var data = File.ReadAllText(fileName);
            result = JsonConvert.DeserializeObject<CategoriesAndFiltersViewModel>(data);
            BindFilterValues(result.Data,filters);
            if (filters.Count > 0)
            {
                FilterBindSubcategory();
            }
            else
            {
                BindSubcategory();
            }
            // The filter cell is one twelfth of the screen height. For example, with a height of
            // 1200 and a width of 720, f_unit is 100, width_box is 680, f_count is 6, and the
            // arrow box becomes a square of about 113.
            double f_unit = (height / 12);
            var width_box = width - 40;
            var f_count = (int)(width_box / f_unit);
            ScrollWidth = width / f_count;
            arrowbox.HeightRequest = (width_box / f_count);
            arrowbox.WidthRequest = (width_box / f_count);
            // Keeps the arrow image and flag1 matched to the strip's position when the user
            // scrolls it by hand.
            myScrollView.Scrolled += (object sender, ScrolledEventArgs e) =>
            {
                onScrolled();
            };
            var backarrowTap = new TapGestureRecognizer();
            backarrowTap.Tapped += async (s, e) =>
            {
                // Each RemovePage shrinks the stack by one while pagesLeft also drops by one, so
                // Count - pagesLeft stays at the same index and the loop removes the top pg_count
                // entries. For example, with five pages and pg_count 2, index 3 is removed twice.
                // PopAsync then runs in both branches.
                var pagesLeft = pg_count;

                if (pg_count > 0)
                {
                    for (int i = 0; i < pg_count; i++)
                    {
                        Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - pagesLeft]);
                        pagesLeft--;
                    }
                    await Navigation.PopAsync(false);
                }
                else
                {
                    await Navigation.PopAsync(false);
                }
             
            };
            backarrow.GestureRecognizers.Add(backarrowTap);
           
            // gridspace is an extra offset used by move: 5 on iOS and 0 on Android. Other
            // platforms keep the default of 0.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    gridspace = 5;
                    break;
                case Device.Android:
                    gridspace = 0;
                    break;

            }
            // The arrow pages the filter strip; move reads flag1 to decide the direction.
            var gridArrow = new TapGestureRecognizer();
            gridArrow.Tapped += async (s, e) =>
            {
                this.move();

            };
            arrow.GestureRecognizers.Add(gridArrow);

        }
        double ScrollWidth;

        TapGestureRecognizer filterclick;
        public CategoriesAndFiltersViewModel result;

        /// <summary>
        /// Once the strip reaches its right end, the arrow points left and flag1 becomes 1. Back at
        /// zero, it points right and flag1 becomes 0. Positions in between leave both as they are.
        /// </summary>
        private void onScrolled()
        {
            if (myScrollView.ScrollX >= myScrollView.ContentSize.Width - myScrollView.Width)
            {
                arrow.Source = "LeftArrow1.png";
                flag1 = 1;
            }
            else if (myScrollView.ScrollX == 0)
            {
                arrow.Source = "RightArrow1.png";
                flag1 = 0;
            }
        }

        /// <summary>
        /// Copies each main category into CategoryArrayList, keeping name, image, id and children.
        /// </summary>
        private void BindValues(CategoriesAndFiltersViewModelData categoryList)
        {
            foreach (var item in categoryList.MainCategories)
            {
                CategoryArrayList.Add(new Category { Name = item.Name, ImageSource = item.ImageSource, ID = item.ID, Children = item.Children });
            }
        }
        /// <summary>
        /// Pulls the message text out of a subscribers endpoint reply.
        /// </summary>
        private string BindReplyValues(ContactViewModel ResponseList)
        {
            return ResponseList.Data;
        }
        /// <summary>
        /// Does the same copy as BindValues.
        /// </summary>
        private void FilterBindValues(CategoriesAndFiltersViewModelData categoryList)
        {
            foreach (var item in categoryList.MainCategories)
            {
                CategoryArrayList.Add(new Category { Name = item.Name, ImageSource = item.ImageSource, ID = item.ID, Children = item.Children });
            }
        }
        /// <summary>
        /// Binds every post to the list, unfiltered. Each row shows the featured image, the title
        /// and the images of at most the first three interests.
        /// </summary>
        private void BindSubcategory()
        {
            SubcategoryList = new ObservableCollection<SubcategoryModel>();



            var post_counts = PostChild.Count;
            string[] interests = new string[3] { null, null, null };
            int max_int = 3;
            for (int i = 0; i < post_counts; i++)
            {
                // The count is capped at three to fit the three icon slots: a post with five
                // interests shows the first three, and a post with one interest fills only Icon1.
                var post_interest = PostChild[i].Interest.Count;
                if (post_interest > 3)
                {
                    max_int = 3;
                }
                else
                {
                    max_int = post_interest;
                }
                for (int j = 0; j < max_int; j++)
                {
                    interests[j] = PostChild[i].Interest[j].Image;
                }
                // An empty featured image is replaced by the app icon; a null value is passed on
                // as it is.
                var x1 = PostChild[i].Featured_image;
                if (x1 == string.Empty)
                {
                    x1 = "ic_launcher.png";
                    
                }
                // IndexId records the post's position so that ListView_ItemSelected can find it in
                // PostChild.
                SubcategoryList.Add(new SubcategoryModel
                {
                    Icon = x1,
                    Title = PostChild[i].Title,
                    Icon1 = interests[0],
                    Icon2 = interests[1],
                    Icon3 = interests[2],
                    IndexId = i,
                });
                // Clearing the slots after each post keeps a post with fewer interests from
                // showing icons left over from the post before it.
                interests[0] = null;
                interests[1] = null;
                interests[2] = null;
            }

            ListView.ItemsSource = SubcategoryList;

        }
        /// <summary>
        /// Filtered binding into the ObservableCollection. It adds one row for every interest of a
        /// post that is in filterdata, and uses the app icon when the featured image is null.
        /// </summary>
        private void FilterBindSubcategory_bkp()
        {
            SubcategoryList = new ObservableCollection<SubcategoryModel>();


            var post_counts = PostChild.Count;
            string[] interests = new string[3] { null, null, null };
            int max_int = 3;
            for (int i = 0; i < post_counts; i++)
            {
                var post_interest = PostChild[i].Interest.Count;
                if (post_interest > 3)
                {
                    max_int = 3;
                }
                else
                {
                    max_int = post_interest;
                }
                for (int j = 0; j < max_int; j++)
                {
                    interests[j] = PostChild[i].Interest[j].Image;
                }

                for (int j = 0; j < post_interest; j++)
                {
                    if (filterdata.ContainsValue(PostChild[i].Interest[j].ID.ToString()))
                    {
                        var x1 = PostChild[i].Featured_image;
                        if (x1 == null)
                        {
                            x1 = "ic_launcher.png";
                        }
                        SubcategoryList.Add(new SubcategoryModel
                        {
                            Icon = x1,
                            Title = PostChild[i].Title,
                            Icon1 = interests[0],
                            Icon2 = interests[1],
                            Icon3 = interests[2],
                            IndexId = i,

                        });
                    }
                }
            }
            ListView.ItemsSource = SubcategoryList;
          
        }
        /// <summary>
        /// Binds only the posts that have at least one interest whose id is in filterdata, so a
        /// post is shown if it matches any selected filter.
        /// </summary>
        private void FilterBindSubcategory()
        {
            List<SubcategoryModel> SubcategoryList1 = new List<SubcategoryModel>();
            List<SubcategoryModel> SubcategoryList2 = new List<SubcategoryModel>();
            var post_counts = PostChild.Count;
            string[] interests = new string[3] { null, null, null };
            int max_int = 3;
            for (int i = 0; i < post_counts; i++)
            {
                var post_interest = PostChild[i].Interest.Count;
                if (post_interest > 3)
                {
                    max_int = 3;
                }
                else
                {
                    max_int = post_interest;
                }
                for (int j = 0; j < max_int; j++)
                {
                    interests[j] = PostChild[i].Interest[j].Image;
                }
                for (int j = 0; j < max_int; j++)
                {
                    interests[j] = PostChild[i].Interest[j].Image;
                }

                // All of a post's interests are checked here, not just the three that have icons,
                // so a match on a fourth interest still includes the post.
                for (int j = 0; j < post_interest; j++)
                {
                    if (filterdata.ContainsValue(PostChild[i].Interest[j].ID.ToString()))
                    {
                        var x1 = PostChild[i].Featured_image;
                        if (x1 == string.Empty)
                        {
                            x1 = "ic_launcher.png";
                        }
                        SubcategoryList2.Add(new SubcategoryModel
                        {
                            Icon = x1,
                            Title = PostChild[i].Title,
                            Icon1 = interests[0],
                            Icon2 = interests[1],
                            Icon3 = interests[2],
                            IndexId = i,

                        });
                    }
                }
                interests[0] = null;
                interests[1] = null;
                interests[2] = null;
            }
            // A post that matches two selected filters was added twice above. Grouping by IndexId
            // and keeping the first entry leaves one row per post, in the order the posts first
            // appear.
            SubcategoryList2 = SubcategoryList2.GroupBy(x => x.IndexId).Select(y => y.First()).ToList();
            SubcategoryList = new ObservableCollection<SubcategoryModel>(SubcategoryList1.Distinct());
            // The view gets a plain List, so each filter change rebinds by assigning ItemsSource
            // again.
            ListView.ItemsSource = SubcategoryList2;
        }
        /// <summary>
        /// Builds the filter strip, with one square tile per interest in a single-row grid, and
        /// marks the tiles whose interest id is in activefilters.
        /// </summary>
        private void BindFilterValues(CategoriesAndFiltersViewModelData filterList, List<int> activefilters)
        {
            foreach (var filter in filterList.Interests)
            {
                FilterArrayList.Add(new Filter { ID = filter.ID, ImageUrl = filter.ImageSource, Name = filter.Name });
            }

            double f_unit = (height /12);
            // The width of the arrow box is subtracted here as well as the 40-unit margin, so cell
            // sizes can differ slightly from the ones the constructor works out.
            var width_box = width - 40 - arrowbox.Width;
            var f_count = (int)(width_box / f_unit);
            // When every tile fits in the visible strip there is nothing to page through, so the
            // arrow is hidden.
            if (FilterArrayList.Count <= f_count)
            {
                arrow.IsVisible = false;
            }
            FiltergridLayout.BackgroundColor = Color.White;
            for (int e = 0; e < FilterArrayList.Count; e++)
            {
                FiltergridLayout.ColumnDefinitions.Add(
                    new ColumnDefinition { Width = new GridLength((width_box / f_count)) });


            }
            // totalgridwidth is the full strip width. For example, 10 tiles of 113 give 1130. move
            // uses it to stop paging at the right end.
            totalgridwidth = (width_box / f_count) * ((FilterArrayList.Count) + (double)0);
            gridunitwidth = (width_box / f_count);
            FiltergridLayout.RowDefinitions.Add
                (new RowDefinition
                {
                    Height = new GridLength(((width_box / f_count)))
                });
           

            for (var i = 0; i < FilterArrayList.Count; i++)
            {
                var interest = FilterArrayList[i];
                // The tile's position, as a string, is its key in filterdata and its index into
                // FilterArrayList.
                var filterId = i.ToString();
                StackLayout filter = new StackLayout()
                {
                };
                // This label sits behind the image and acts as the selection marker: ClassId "off"
                // or "on" is the tile's state, and a coloured background shows "on".
                Label filterlabel = new Label
                {
                    Margin = new Thickness(2.5, 2.5, 2.5, 2.5),
                    ClassId = "off",
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.White,
                    TextColor = Color.White,
                };

                // Images are cached for 30 days, scaled down to the view size, and not retried if
                // loading fails.
                CachedImage cachedImage = new CachedImage
                {
                    ClassId = filterId,
                    Margin = new Thickness(10, 10, 10, 10),
                    HeightRequest = ((width_box / f_count) - 10),
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    CacheDuration = TimeSpan.FromDays(30),
                    DownsampleToViewSize = true,
                    RetryCount = 0,
                    RetryDelay = 250,
                    Source = interest.ImageUrl,
                };
                // Every id passed in is compared with this tile; matching tiles start out
                // selected.
                for (int j = 0; j < activefilters.Count; j++)
                {


                    if (interest.ID == activefilters[j])
                    {

                        filterlabel.BackgroundColor = Color.FromRgb(175, 150, 193);
                        filterlabel.ClassId = "on";
                        filterselected = cachedImage.ClassId;
                        // The key is the tile's position, so the same id appearing twice in
                        // activefilters would make Dictionary.Add throw on the duplicate key.
                        filterdata.Add(cachedImage.ClassId, interest.ID.ToString());
                    }
                }
                FiltergridLayout.Children.Add(filter, i, 0);
                FiltergridLayout.Children.Add(filterlabel, i, 0);
                FiltergridLayout.Children.Add(cachedImage, i, 0);

                // The handler reads filterlabel, cachedImage and interest, which are declared
                // inside the loop, so each tile toggles only itself. The field is overwritten on
                // each pass.
                filterclick = new TapGestureRecognizer();
                filterclick.Tapped += (s, e) =>
                {
                    // First selection while nothing is marked as last chosen: turn the tile on,
                    // record it, rebind the filtered list and name the interest in arealabel.
                    if (filterlabel.ClassId == "off" && filterselected == null)
                    {
                        filterlabel.BackgroundColor = Color.FromRgb(175, 150, 193);
                        filterlabel.ClassId = "on";
                        filterselected = cachedImage.ClassId;
                        filterdata.Add(cachedImage.ClassId, interest.ID.ToString());
                        FilterBindSubcategory();
                        arealabel.Text = "BY " + interest.Name.ToUpper();
                    }
                    else if (filterlabel.ClassId == "on")
                    {

                        // Turning a tile off removes its key and clears filterselected. If no
                        // filters remain, the full list comes back; otherwise the list is filtered
                        // again.
                        filterlabel.BackgroundColor = Color.White;
                        cachedImage.BackgroundColor = Color.White;
                        filterlabel.ClassId = "off";
                        filterdata.Remove(cachedImage.ClassId.ToString());
                        filterselected = null;
                        if (filterdata.Count == 0)
                        {
                            BindSubcategory();
                            arealabel.Text = "BY AREA OF INTEREST";
                        }
                        else
                        {
                            FilterBindSubcategory();
                            // The label then names the interest whose key is last in filterdata's
                            // key order; for example, key "3" gives FilterArrayList[3].
                            var y = int.Parse(filterdata.Keys.Last());
                            arealabel.Text = "BY " + FilterArrayList[y].Name.ToUpper();
                        }
                    }
                    else if (filterlabel.ClassId == "off" && filterselected != cachedImage.ClassId)
                    {
                        // An off tile that differs from the last one chosen is added to the
                        // selection, so several filters can be on at once.
                        filterlabel.BackgroundColor = Color.FromRgb(175, 150, 193);
                        filterlabel.ClassId = "on";
                        filterdata.Add(cachedImage.ClassId, interest.ID.ToString());
                        filterselected = cachedImage.ClassId;
                        FilterBindSubcategory();
                        arealabel.Text = "BY " + interest.Name.ToUpper();
                    }
                };
                cachedImage.GestureRecognizers.Add(filterclick);
            }

        }


        /// <summary>
        /// Fetches this device's subscriptions and rewrites Subscribes.txt and RegisteredTags from
        /// them. It always returns null, so callers rely on these side effects only; a network
        /// failure leaves them as they were.
        /// </summary>
        public async Task<CheckSubscriptions> Checksub()
        {
            // The subscriber id read from MyDeviceID.txt is appended to the path; a new HttpClient
            // is created on every call.
            var contentTagToBeRequested = App.ApiUrl + "/wp-json/v1/subscribers/"+ SubscriberID;


            HttpClient client1 = new HttpClient();
            HttpResponseMessage httpResponseMessage;
            try
            {
                httpResponseMessage = await client1.GetAsync(contentTagToBeRequested);
            }
            catch (Exception)
            {
                return null;
            }
            // A non-success status also leaves Subscribes.txt and RegisteredTags unchanged.
            if (httpResponseMessage.IsSuccessStatusCode)
            {
                var resultString = await httpResponseMessage.Content.ReadAsStringAsync();
                var tagsData = JsonConvert.DeserializeObject<CheckSubscriptions>(resultString);
                CreateTagList(tagsData);
                var tofile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Subscribes.txt");
                File.WriteAllText(tofile, resultString);
            }
            return null;
        }
        /// <summary>
        /// Rebuilds RegisteredTags from scratch, prefixing each id with its group: an Area_Interest
        /// id of 4 becomes "area_interest_4". The return value is always null; the result is the
        /// updated field.
        /// </summary>
        public List<string> CreateTagList(CheckSubscriptions data)
        {
            RegisteredTags.Clear();
            foreach (var i in data.Data.Area_Interest)
            {
                RegisteredTags.Add("area_interest_" + i);

            }
            foreach (var i in data.Data.Event_Scheme)
            {
                RegisteredTags.Add("event_scheme_" + i);
            }
            foreach (var i in data.Data.Category)
            {
                RegisteredTags.Add("category_" + i);
            }
            return null;
        }

        /// <summary>
        /// Resets by pushing a fresh copy of this page with no filters and one more page for the
        /// back arrow to remove.
        /// </summary>
        private void ResetButton_Clicked(object sender, EventArgs e)
        {
            filterdata.Clear();
            // Because fil is the same list as filters, this also empties the filter list handed to
            // the new page, so that page binds every post.
            filters.Clear();
            pg_count = pg_count + 1;
            Navigation.PushAsync(new EventsAndSchemesPage(cid, ind, pos, et, fil,pg_count), false);
            BindSubcategory();
        }

        /// <summary>
        /// Subscribes this device to the category with a POST of the serialized EventSubscription.
        /// On success it updates the label and IsIDSubscribed and then refreshes tags through
        /// Checksub; on failure it shows the server's message.
        /// </summary>
        public async Task RegisterDevice(EventSubscription data)
        {
            HttpClient client = new HttpClient();
            var content = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");

            HttpResponseMessage httpResponseMessage;
            try
            {
                httpResponseMessage = await client.PostAsync(App.ApiUrl + "/wp-json/v1/subscribers", content);
            }
            catch (Exception)
            {
                // A network failure or timeout is shown, and the state and tags stay as they were.
                await DisplayAlert("Network Error", "Please check your internet connection.", "OK");
                return;
            }
            if (httpResponseMessage.IsSuccessStatusCode)
            {
                var resultString = await httpResponseMessage.Content.ReadAsStringAsync();
                var tagsData = JsonConvert.DeserializeObject<ContactViewModel>(resultString);
                BindReplyValues(tagsData);
                var Lang = (string)Application.Current.Properties["CYVOVAN_Language"];
                if (Lang == "en")
                {
                    // The alert is not awaited, so the label and tag refresh below go ahead while
                    // it is on screen.
                    DisplayAlert("MESSAGE", "SUBSCRIBED SUCCESSFULLY", "OK");
                }
                else if (Lang == "mt")
                {
                    DisplayAlert("MESSAGE", "ABBONAJT", "OK");
                }
                IsIDSubscribed = 1;
                var Lang1 = (string)Application.Current.Properties["CYVOVAN_Language"];
                if (Lang1 == "en")
                {
                    subscribe.Text = "UNSUBSCRIBE";

                }
                else if (Lang1 == "mt")
                {
                    subscribe.Text = "ISSEGWIX";
                    IsIDSubscribed = 1;
                }
                // Checksub is awaited so that RegisteredTags includes the new subscription before
                // subscribe_Clicked registers the tags.
                await Checksub();
            }
            else
            {
                // On an error status, the reply's Data text is shown to the user.
                var resultString = await httpResponseMessage.Content.ReadAsStringAsync();
                var tagsData = JsonConvert.DeserializeObject<ContactViewModel>(resultString);
                var result = BindReplyValues(tagsData);
                DisplayAlert("Message", result, "Ok");

            }


        }
        /// <summary>
        /// Removes the subscription. The JSON body goes into a DELETE request, which on success
        /// resets the label and IsIDSubscribed and refreshes tags through Checksub.
        /// </summary>
        public async Task UnSubscribeEvent(Models.EventSubscription data)
        {
            HttpClient client = new HttpClient();

            // A hand-built HttpRequestMessage is used because HttpClient.DeleteAsync has no
            // parameter for a request body.
            var request = new HttpRequestMessage()
            {
                RequestUri = new Uri(
                   App.ApiUrl + "/wp-json/v1/subscribers"),
                Method = HttpMethod.Delete,
                Content = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json"),
            };

            HttpResponseMessage httpResponseMessage;
            try
            {
                httpResponseMessage = await client.SendAsync(request);
            }
            catch (Exception)
            {
                // A network failure or timeout is shown, and the state and tags stay as they were.
                await DisplayAlert("Network Error", "Please check your internet connection.", "OK");
                return;
            }
            if (httpResponseMessage.IsSuccessStatusCode)
            {
                var Lang2 = (string)Application.Current.Properties["CYVOVAN_Language"];
                if ( Lang2== "en")
                {
                    DisplayAlert("MESSAGE", "UNSUBSCRIBED SUCCESSFULLY", "OK");
                }
                else if (Lang2 == "mt")
                {
                    DisplayAlert("MESSAGE", "WAQQAFT L-AĠĠORNAMENTI", "OK");
                }
                IsIDSubscribed = 0;
                var Lang3 = (string)Application.Current.Properties["CYVOVAN_Language"];
                if (Lang3 == "en")
                {
                    subscribe.Text = "SUBSCRIBE";

                }
                else if (Lang3 == "mt")
                {
                    subscribe.Text = "ABBONA";
                }
                // The refresh is awaited so that RegisteredTags no longer contains this category
                // when subscribe_Clicked registers them.
                await Checksub();
            }
            else
            {
                // Any non-success status gets the same generic message; the server reply is not
                // read.
                DisplayAlert("Message", "error", "Ok");
            }


        }
        /// <summary>
        /// Pages the filter strip by one viewport in the direction set by flag1 (0 moves right, 1
        /// moves left), then updates the arrow image and flag1.
        /// </summary>
        public void move()
        {
            // scrollby is how many tiles fit in the viewport, possibly a fraction, so scrollby
            // times gridunitwidth is about one viewport width.
            double scrollby = (myScrollView.Width / gridunitwidth);
            if (flag1 == 0)
            {
                if (gridspace == 0)
                {
                    // On Android gridspace is 0 and the strip moves right by exactly the viewport
                    // width; the ScrollView limits the target to its range.
                    myScrollView.ScrollToAsync(myScrollView.ScrollX + myScrollView.Width + gridspace, 0, true);

                }
                else
                {
                    double currentPosition = myScrollView.ScrollX;
                    double shift = ((scrollby * gridunitwidth) + gridspace);
                    double newPosition = (currentPosition + shift);
                    // On iOS the step is clamped so the strip ends flush at the right. For
                    // example, with a total width of 1000, a viewport of 600 and ScrollX at 450,
                    // remaining is -55 and the target is 450 - 55 + 5 = 400, which is total minus
                    // viewport.
                    var remaining = totalgridwidth - newPosition;
                    if (remaining <= 0)
                    {
                        myScrollView.ScrollToAsync(myScrollView.ScrollX + remaining + gridspace, 0, true);
                    }
                    else
                    {
                        myScrollView.ScrollToAsync(myScrollView.ScrollX + (scrollby * gridunitwidth) + gridspace, 0, true);

                    }
                }
            }
            else
            {
                if (gridspace == 0)
                    myScrollView.ScrollToAsync(myScrollView.ScrollX - (scrollby * gridunitwidth) - gridspace, 0, true);
                else
                {
                    double currentPosition = myScrollView.ScrollX;
                    double shift = ((scrollby * gridunitwidth) + gridspace);
                    var newPosition = currentPosition - shift;
                    // Moving left never aims below zero: a step that would overshoot goes straight
                    // to the start.
                    if (newPosition < 0)
                    {
                        myScrollView.ScrollToAsync(0, 0, true);
                    }
                    else
                    {
                        myScrollView.ScrollToAsync(myScrollView.ScrollX - (scrollby * gridunitwidth) - gridspace, 0, true);

                    }
                }

            }

            // ScrollToAsync is not awaited, so the checks below can still read ScrollX from before
            // the animated move. onScrolled corrects the arrow once scrolling actually reaches
            // either end.
            if (gridspace == 0)
            {
                if (myScrollView.ScrollX > myScrollView.ContentSize.Width - ((2) * myScrollView.Width))
                {
                    arrow.Source = "LeftArrow1.png";
                    flag1 = 1;
                }
                else if (myScrollView.ScrollX == 0)
                {
                    arrow.Source = "RightArrow1.png";
                    flag1 = 0;
                }
            }
            else
            {
                // On iOS, the 50-unit margin switches the arrow to point left a little before the
                // strip is within one viewport of its end.
                if ((myScrollView.ScrollX + 50) > myScrollView.ContentSize.Width - ((2) * myScrollView.Width))
                {
                    arrow.Source = "LeftArrow1.png";
                    flag1 = 1;
                }
                else if ((myScrollView.ScrollX - myScrollView.Width) < 0)
                {
                    arrow.Source = "RightArrow1.png";
                    flag1 = 0;
                }
            }
        }

        /// <summary>
        /// Subscribes or unsubscribes the device for this category, depending on IsIDSubscribed,
        /// and on iOS and Android then registers the refreshed tag list with the platform service.
        /// </summary>
        private async void subscribe_Clicked(object sender, EventArgs e)
        {
            var details = new EventSubscription
            {
                type = "category",
                id = eid,
                subscriber_id = SubscriberID
            };
            // IsIDSubscribed comes from the cached subscriptions at start-up and is updated by
            // RegisterDevice and UnSubscribeEvent.
            if (IsIDSubscribed == 0)
            {
                switch (Device.RuntimePlatform)
                {

                    case Device.iOS:
                        await RegisterDevice(details);
                        // The tags are registered after the await, even when the request failed;
                        // in that case RegisteredTags still holds the earlier set.
                        DependencyService.Get<AzureRegistration>().Register(RegisteredTags);
                        break;
                    case Device.Android:
                        await RegisterDevice(details);
                        DependencyService.Get<AzureRegistration>().Register(RegisteredTags);
                        break;

                    // On UWP, and on any other platform, the tap does nothing.
                    case Device.UWP:
                        break;


                }
            }
            else
            {
                switch (Device.RuntimePlatform)
                {

                    case Device.iOS:
                        await UnSubscribeEvent(details);
                        DependencyService.Get<AzureRegistration>().Register(RegisteredTags);
                        break;

                    case Device.Android:
                        await UnSubscribeEvent(details);
                        DependencyService.Get<AzureRegistration>().Register(RegisteredTags);
                        break;

                    case Device.UWP:
                        break;

                }
            }


        }
    }
}
