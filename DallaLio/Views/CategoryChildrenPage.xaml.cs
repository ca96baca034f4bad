/*
 * Shows the child categories of one category in a two-column grid, with a row of interest filter
 * tiles above it that scrolls sideways. The constructor reads the language setting, the device id
 * and the cached subscriptions from files under LocalApplicationData, and loads the cached
 * categories-and-filters JSON for the current language. It then calls BindFilterValues and
 * BindValues to build the two grids. Tapping a filter tile gathers the matching posts from every
 * child category and its descendants, and tapping the instruction labels opens FiltersEventPage
 * with them. The subscribe button calls RegisterDevice or UnSubscribeEvent depending on
 * IsIDSubscribed; each success awaits Checksub, which rewrites Subscribes.txt and RegisteredTags
 * before those tags go to AzureRegistration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DallaLio.Models;
using Plugin.XamJam.Screen.Abstractions;
using Plugin.XamJam.Screen;
using FFImageLoading.Forms;
using Plugin.Connectivity;
using Newtonsoft.Json;
using DallaLio.ViewModel;
using ImageCircle.Forms.Plugin.Abstractions;
using System.Threading.Tasks;
using DallaLio.Helpers;
namespace DallaLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CategoryChildrenPage : ContentPage
    {
        /// <summary>
        /// Column index of the highlighted filter tile, parsed from the tapped image's ClassId, or
        /// -1 when no tile is selected. The filter tap handler branches on it.
        /// </summary>
        int PreviousSelectedFilter = -1;
        /// <summary>
        /// Children are the categories shown in the grid, and category_id (kept in eid) is the id
        /// sent when subscribing. filter holds the interest ids highlighted on entry and is passed
        /// unchanged to the pages opened from here.
        /// </summary>
        public CategoryChildrenPage(int category_id, int index, List<Category> Children, string Categorytitle, List<int> filter)
        {

            // This must run first because every step below sets properties on elements declared in
            // the XAML, such as subscribe, gridScroll and title.
            InitializeComponent();
            eid = category_id;
            cur_postlist = new List<Post>();
            // This indexer throws KeyNotFoundException if "CYVOVAN_Language" was never stored. The
            // later read in the constructor checks ContainsKey, but this read runs first.
            string lan = (string)Application.Current.Properties["CYVOVAN_Language"];
            // Only "en" and "mt" set a text here; any other value keeps the text the XAML gives
            // the button.
            if (lan == "en")
            {
                subscribe.Text = "SUBSCRIBE";
            }
            else if (lan == "mt")
            {
                subscribe.Text = "ABBONA";
            }
            if (!CrossConnectivity.Current.IsConnected)
            {
                subscribe.IsVisible = false;
            }
            // gridspace is 5 on iOS and 0 on Android. move() uses zero versus non-zero to choose
            // between its two paging calculations, so any other platform keeps the default 0 and
            // pages like Android.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    gridspace = 5;
                    break;
                case Device.Android:
                    gridspace = 0;
                    break;
            }

            RegisteredTags = new List<string>();
            // If MyDeviceID.txt is missing, SubscriberID stays null, and that null is what
            // Checksub puts into its URL and register_Clicked puts into the payload.
            var pathToFile = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MyDeviceID.txt");

            if (System.IO.File.Exists(pathToFile))
            {
                SubscriberID = System.IO.File.ReadAllText(pathToFile);
            }

            if (CrossConnectivity.Current.IsConnected)
            {
                string path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MyDeviceID.txt");

                if (!System.IO.File.Exists(path))
                {
                    // With no device id file yet there is no subscriber of this device's own, so
                    // the button is hidden.
                    subscribe.IsVisible = false;
                }
                else
                {
                    SubscriberID = System.IO.File.ReadAllText(path);
                }
                string path2 = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Subscribes.txt");
                // Subscribes.txt holds the last subscriber JSON that Checksub saved. It is read
                // only while online, marks the button as unsubscribe when eid is listed, and fills
                // RegisteredTags so a later register call sends the whole tag set.
                if (System.IO.File.Exists(path2))
                {
                    CheckSubscriptions CheckSubscriptionsdata = JsonConvert.DeserializeObject<CheckSubscriptions>(System.IO.File.ReadAllText(path2));
                    IsSubscribed(CheckSubscriptionsdata);
                    CreateTagList(CheckSubscriptionsdata);
                }
            }
            else
            {
                subscribe.IsVisible = false;
            }

            ScreenSize screenSize = CrossScreen.Current.Size;
            height = screenSize.Height;
            width = screenSize.Width;
            // On a tablet the category area is height / 1.66, for example 1024 / 1.66 ≈ 617. On a
            // phone it is a square as tall as the screen is wide.
            if(Device.Idiom == TargetIdiom.Tablet)
            {
                gridScroll.HeightRequest = height / 1.66;
            }

            else
            {
                gridScroll.HeightRequest = width;
            }

            // Wide screens (over 760) get large fonts on all three labels. Otherwise only titles
            // longer than 15 characters drop to the small size.
            if (width > 760)
            {
                searchlabel.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
                arealabel.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
                title.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));

            }
            else if (Categorytitle.Count() > 15)
            {
                title.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            }

            if (Device.Idiom == TargetIdiom.Tablet)
            {
                backarrow.WidthRequest = 60;
            }
            else
            {
                backarrow.WidthRequest = 40;
            }
            indexer = index;
            filterdata = filter;
            Filtered_Posts = new List<Post>();
            CategoryArrayList = new List<Category>();
            FilterArrayList = new List<Filter>();
            CategoryChild = Children;
            title.Text = Categorytitle.ToUpper();
            // A title of 32 or more characters is cut to its first 29 characters plus "...", which
            // is 32 characters in all. For example, a 40-character title shows its first 29
            // characters and the ellipsis.
            if (Categorytitle.ToCharArray().Count() >= 32)
            {
                string newcategory = Categorytitle.Substring(0, 29) + "...";
                title.Text = newcategory.ToUpper();
            }
            else
            {
                title.Text = Categorytitle.ToUpper();
            }

            string lang = string.Empty;
            string file = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MyDeviceID.txt");
            var pathToFile2 = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MyDeviceID.txt");

            if (System.IO.File.Exists(pathToFile2))
            {
                SubscriberID = System.IO.File.ReadAllText(pathToFile2);
            }
            // lang stays empty when no language is stored. fileName is assigned only for "en" and
            // "mt", and the read below needs one of those two paths.
            if (Application.Current.Properties.ContainsKey("CYVOVAN_Language"))
            {
                lang = (string)Application.Current.Properties["CYVOVAN_Language"];
            }
            if (lang == "en")
            {
                fileName = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "EnCategoriesAndFilters.txt");
            }
            else if (lang == "mt")
            {
                fileName = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MtCategoriesAndFilters.txt");
            }
            string responseString = System.IO.File.ReadAllText(fileName);
            // result.Data.Interests is the source of the filter tiles built by BindFilterValues.
            result = JsonConvert.DeserializeObject<CategoriesAndFiltersViewModel>(responseString);

            // The target tile size is one twelfth of the screen height, and val is how many such
            // tiles fit across the width minus 40. With a 375 × 667 screen: size ≈ 55.58, wid =
            // 335, val = 6, tile ≈ 55.83, so arrowbox becomes one tile square and ScrollWidth =
            // 62.5.
            var size = height / 12;
            var wid = width - 40;
            int val = (int)(wid / size);
            ScrollWidth = width / val;
            arrowbox.HeightRequest = (wid / val);
            arrowbox.WidthRequest = (wid / val);

            // Both grids are built before any tap can fire. This matters because the filter tap
            // handlers read CategoryArrayList, which BindValues assigns.
            BindFilterValues(result.Data, filterdata);
            BindValues(CategoryChild);

            // Keeps the arrow image and flag1 in step when the user drags the filter row by hand
            // rather than using the arrow.
            myScrollView.Scrolled += (sender, e) =>
            {
                onScrolled();
            };

            var backimage = new TapGestureRecognizer();
            backimage.Tapped += (s, e) =>
            {
                Application.Current.MainPage.Navigation.PopAsync();
            };
            backarrow.GestureRecognizers.Add(backimage);

            var arrowimage = new TapGestureRecognizer();
            // Each tap pages the filter row one screenful in the direction held in flag1.
            arrowimage.Tapped += async (s, e) =>
            {
                move();
            };
            arrow.GestureRecognizers.Add(arrowimage);

            // One recognizer is shared by three labels. It does nothing until a filter tile has
            // set isClicked, and then it passes the id, posts and name stored by that tap.
            var instructionTap = new TapGestureRecognizer();
            instructionTap.Tapped += (s, e) =>
            {
                if (isClicked != 0) {
                    Navigation.PushAsync(new FiltersEventPage(cur_iD, cur_postlist, cur_EventTitle));
                }
            };
            instruction.GestureRecognizers.Add(instructionTap);
            searchlabel.GestureRecognizers.Add(instructionTap);
            arealabel.GestureRecognizers.Add(instructionTap);

        }
        /// <summary>
        /// Compares each entry of datas.Data.Category with eid as text. On the first match it sets
        /// the unsubscribe text and IsIDSubscribed = 1, but only for "en" or "mt", and then stops.
        /// It returns false in every case, so its effect lies only in those two side effects.
        /// </summary>
        public bool IsSubscribed(CheckSubscriptions datas)
        {
            string lan3 = (string)Application.Current.Properties["CYVOVAN_Language"];
            foreach (var data in  datas.Data.Category)
            {
                if (data == eid.ToString())
                {
                    if (lan3 == "en")
                    {
                        subscribe.Text = "UNSUBSCRIBE";
                        IsIDSubscribed = 1;
                    }
                    else if (lan3 == "mt")
                    {
                        subscribe.Text = "ISSEGWIX";
                        IsIDSubscribed = 1;
                    }
                    break;
                }
            }

            return false;
        }
        /// <summary>
        /// gridlayoutlength is how many tiles fit in the visible width, which may be fractional.
        /// When flag1 is 0 the row moves forward, otherwise back. With gridspace 0 it moves by one
        /// view width. Otherwise it moves by the visible tiles' width plus gridspace; for example,
        /// six tiles of 55.83 plus 5 gives a step of 340 from ScrollX 0.
        /// </summary>
        public void move()
        {
            var gridlayoutlength = (myScrollView.Width / gridunitwidth);
            if (flag1 == 0)
            {
                if (gridspace == 0)
                {
                    myScrollView.ScrollToAsync((myScrollView.ScrollX + myScrollView.Width + gridspace), 0, true);
                }
                else
                {
                    var currentPosition = myScrollView.ScrollX;
                    var shift = gridlayoutlength * gridunitwidth + gridspace;
                    var newPosition = shift + currentPosition;
                    // remaining is the distance from the forward target to the end of the tile
                    // strip. When it is zero or negative, the overshoot is added to the current
                    // position instead of the full step.
                    double remaining = totalgridwidth - newPosition;
                    if (remaining <= 0)
                    {
                        myScrollView.ScrollToAsync((myScrollView.ScrollX + remaining + gridspace), 0, true);
                    }
                    else
                    {
                        myScrollView.ScrollToAsync((myScrollView.ScrollX + gridlayoutlength * gridunitwidth + gridspace), 0, true);
                    }
                }
            }
            else
            {
                if (gridspace == 0)
                {
                    myScrollView.ScrollToAsync((myScrollView.ScrollX - gridlayoutlength * gridunitwidth - gridspace), 0, true);
                }
                else
                {
                    var currentPosition = myScrollView.ScrollX;
                    var shift = gridlayoutlength * gridunitwidth + gridspace;
                    // Moving back by a full step would pass the start, so the row scrolls to 0
                    // instead.
                    if ((currentPosition - shift) < 0)
                    {
                        myScrollView.ScrollToAsync((0), 0, true);
                    }
                    else
                    {
                        myScrollView.ScrollToAsync((myScrollView.ScrollX - gridlayoutlength * gridunitwidth - gridspace), 0, true);
                    }
                }
            }

            // ScrollToAsync is not awaited, so the checks below read ScrollX as it stands right
            // after the scroll is started. The Android branch flips to the left arrow once ScrollX
            // passes the content width minus two view widths. The other branch adds a 50-point
            // margin to that test and flips right when within one view width of the start.
            if (gridspace == 0)
            {
                if (myScrollView.ScrollX > myScrollView.ContentSize.Width - 2 * (myScrollView.Width) )
                {
                    arrow.Source = "LeftArrow1.png";
                    flag1 = 1;
                    return;
                }
                if (myScrollView.ScrollX == 0)
                {
                    arrow.Source = "RightArrow1.png";
                    flag1 = 0;
                    return;
                }
            }
            else
            {
                if (myScrollView.ScrollX + 50 > myScrollView.ContentSize.Width - 2 * (myScrollView.Width))
                {
                    arrow.Source = "LeftArrow1.png";
                    flag1 = 1;
                    return;
                }
                if ((myScrollView.ScrollX - myScrollView.Width) < 0)
                {
                    arrow.Source = "RightArrow1.png";
                    flag1 = 0;
                    return;
                }
            }


        }
        /// <summary>
        /// Copies each interest into a Filter and builds one grid row with one column per filter,
        /// each wid / val wide, so the strip can be wider than the screen. Unlike the constructor,
        /// wid here also subtracts arrowbox.Width.
        /// </summary>
        private void BindFilterValues(CategoriesAndFiltersViewModelData filterList, List<int> activefilters)
        {
            foreach (var item in filterList.Interests)
            {
                FilterArrayList.Add
                    (
                            new Filter
                            {
                                ID = item.ID,
                                ImageUrl = item.ImageSource,
                                Name = item.Name,
                            }
                    );
            }
            var size = height / 12;
            var wid = width - 40 - arrowbox.Width;
            int val = (int)(wid / size);
            // When every tile fits in the visible width there is nothing to page, so the arrow is
            // hidden.
            if (FilterArrayList.Count <= val)
            {
                arrow.IsVisible = false;
            }
            this.FiltergridLayout.BackgroundColor = Color.White;
            var filterCount = FilterArrayList.Count;
            for (var index = 0; index < filterCount; index += 1)
            {
                FiltergridLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(wid / val) });
            }
            // move() uses these two values to size each paging step and to find the end of the
            // strip.
            totalgridwidth = (wid / val) * FilterArrayList.Count();
            gridunitwidth = wid / val;
            FiltergridLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(wid / val) });
            for (int i = 0; i < FilterArrayList.Count; i++)
            {
                var interest = FilterArrayList[i];
                var ID = i.ToString();
                string fname = interest.Name;
                // Each cell stacks three views: layer (ClassId is the column index), the
                // background inside it that turns lilac on selection, and the image. The image is
                // added after layer in the same cell, so it sits above layer.
                var background = new StackLayout
                {
                    Margin = new Thickness(2.5, 2.5, 2.5, 2.5),
                    ClassId = "off",
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.White,
                };
                var layer = new StackLayout
                {
                    ClassId = ID.ToString(),
                    Children = { background },
                    Margin = new Thickness(5, 5, 5, 5),
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                };
                var image = new CachedImage()
                {
                    ClassId = ID,
                    Margin = new Thickness(10),
                    HeightRequest = ((wid/val) - 10),
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    CacheDuration = TimeSpan.FromDays(30),
                    DownsampleToViewSize = true,
                    RetryCount = 0,
                    RetryDelay = 250,
                    Source = interest.ImageUrl
                };

                FiltergridLayout.Children.Add(layer, i, 0);
                FiltergridLayout.Children.Add(image, i, 0);


                // Interests passed in as active only get a lilac image background. The background
                // stack and PreviousSelectedFilter are not touched, so the first tap still takes
                // the nothing-selected branch.
                for (int j = 0; j < activefilters.Count; j++)
                {
                    if(interest.ID == activefilters[j])
                    {
                        image.BackgroundColor = Color.FromRgb(175, 150, 193);
                    }
                }

                var imagetap = new TapGestureRecognizer();
                // The handler has three cases. With no tile selected, it selects this one. On the
                // selected tile again, it clears the selection. On another tile while one is
                // selected, it moves the highlight and recomputes the posts. fname and interest
                // are captured per iteration, so each tile reports its own filter.
                imagetap.Tapped += (s, e) =>
                {
                    if (PreviousSelectedFilter == -1) {
                        arealabel.Text = ": " + fname.ToUpper();
                        searchlabel.TextColor = Color.FromRgb(88, 50, 125);
                        instruction.TextColor = Color.FromRgb(88, 50, 125);
                        arealabel.TextColor = Color.FromRgb(88, 50, 125);
                        string lan = (string)Application.Current.Properties["CYVOVAN_Language"];
                        if(lan == "en")
                        {
                            instruction.Text = "PRESS HERE TO SEARCH";
                        }
                        else
                        {
                            instruction.Text = "AGĦFAS HAWN BIEX TFITTEX";
                        }
                        image.BackgroundColor = Color.FromRgb(175, 150, 193);
                        background.BackgroundColor = Color.FromRgb(175, 150, 193);
                        oldlayout = image;
                        oldlayer = background;
                        // The image's ClassId is the column index i, so PreviousSelectedFilter
                        // becomes that index rather than the interest id.
                        Int32.TryParse(image.ClassId, out PreviousSelectedFilter);

                        Filtered_Posts.Clear();
                        foreach (var category in CategoryArrayList)
                        {
                            // Traverse yields the category's descendants. The Union adds their
                            // posts to the category's own, and each post that carries this
                            // interest id is kept.
                            var traverseList = IEnumerableExtensions.Traverse(category);

                            foreach (var post in category.Posts.Union(traverseList.SelectMany(y => y.Posts)))
                            {
                                for (int k = 0, count = post.Interest.Count; k < count; k++)
                                {
                                    if (post.Interest[k].ID == interest.ID)
                                    {
                                        Filtered_Posts.Add(post);
                                    }
                                }
                                    
                            }
                        }
                        // A post can be added more than once, for example when it lists the
                        // interest twice or is reached through two categories. Grouping by ID
                        // keeps the first of each, so ids 7, 7, 9 become 7, 9.
                        Filtered_Posts = Filtered_Posts.GroupBy(m => m.ID).Select(y => y.First()).ToList();
                        cur_postlist = Filtered_Posts;
                        cur_iD = interest.ID;
                        cur_EventTitle = interest.Name;
                        // isClicked = 1 is what lets the instruction labels open FiltersEventPage.
                        isClicked = 1;
                    }

                    else if (interest.ID == cur_iD && isClicked == 1) {
                        if (PreviousSelectedFilter != -1) {
                            searchlabel.TextColor = Color.Black;
                            arealabel.TextColor = Color.Black;
                            instruction.TextColor = Color.Black;

                            string lan = (string)Application.Current.Properties["CYVOVAN_Language"];
                            if (lan == "en")
                            {
                                arealabel.Text = "BY AREA OF INTEREST";
                                instruction.Text = "SELECT YOUR PREFERRED AREA OF INTEREST BELOW";
                            }
                            else
                            {
                                arealabel.Text = "SKOND IL-QASAM TA' INTERESS";
                                instruction.Text = "AGĦŻEL MINN HAWN TAĦT";
                            }
                            image.BackgroundColor = Color.White;
                            background.BackgroundColor = Color.White;
                            PreviousSelectedFilter = -1;
                            isClicked = 0;
                            // After a selection, Filtered_Posts and cur_postlist refer to the same
                            // list object, so this Clear also empties the list cur_postlist held
                            // until the line below drops it.
                            Filtered_Posts.Clear();
                            cur_postlist = null;
                            cur_iD = -1;
                            cur_EventTitle = null;
                        }
                    }
                    else if (PreviousSelectedFilter != -1 && interest.ID != cur_iD && isClicked == 1) {
                        image.BackgroundColor = Color.FromRgb(175, 150, 193);
                        background.BackgroundColor = Color.FromRgb(175, 150, 193);
                        arealabel.Text = ": " + fname.ToUpper();
                        searchlabel.TextColor = Color.FromRgb(88, 50, 125);
                        instruction.TextColor = Color.FromRgb(88, 50, 125);
                        arealabel.TextColor = Color.FromRgb(88, 50, 125);
                        string lan = (string)Application.Current.Properties["CYVOVAN_Language"];
                        if (lan == "en")
                        {
                            instruction.Text = "PRESS HERE TO SEARCH";
                        }
                        else
                        {
                            instruction.Text = "AGĦFAS HAWN BIEX TFITTEX";
                        }
                        oldlayout.BackgroundColor = Color.White;
                        oldlayer.BackgroundColor= Color.White;
                        Int32.TryParse(image.ClassId, out PreviousSelectedFilter);
                        oldlayout = image;
                        oldlayer = background;
                        cur_postlist = null;
                        cur_EventTitle = null;
                        Filtered_Posts.Clear();
                        foreach (var category in CategoryArrayList)
                        {
                            var traverseList = IEnumerableExtensions.Traverse(category);

                            foreach (var post in category.Posts.Union(traverseList.SelectMany(y => y.Posts)))
                            {
                                for (int k = 0, count = post.Interest.Count; k < count; k++)
                                {
                                    if (post.Interest[k].ID == interest.ID)
                                    {
                                        Filtered_Posts.Add(post);
                                    }
                                }

                            }
                        }
                        Filtered_Posts = Filtered_Posts.GroupBy(m => m.ID).Select(y => y.First()).ToList();
                        cur_postlist = Filtered_Posts;
                        cur_iD = interest.ID;
                        cur_EventTitle = interest.Name;
                        isClicked = 1;
                    }
                };
                layer.GestureRecognizers.Add(imagetap);
                image.GestureRecognizers.Add(imagetap);
            }
        }

        /// <summary>
        /// Fetches the subscriber record for SubscriberID. Only on a success status does it push
        /// FiltersEventPage, and it then returns the parsed record; any other status returns null.
        /// There is no try block here, so an exception from GetAsync reaches the caller.
        /// </summary>
        public async Task<CheckSubscriptions> Checksub(int iD, List<Post> postlist, string EventTitle)
        {
            string _baseUri = App.ApiUrl + "/wp-json/v1/subscribers/" + SubscriberID;
            var httpClient = new HttpClient();
            var response = await httpClient.GetAsync(_baseUri);
            if (response.IsSuccessStatusCode)
            {
                var responseMsg = await response.Content.ReadAsStringAsync();
                CheckSubscriptions ResponseList = JsonConvert.DeserializeObject<CheckSubscriptions>(responseMsg);
                await Navigation.PushAsync(new FiltersEventPage(iD, postlist, EventTitle));
                return ResponseList;

            }
            return null;
        }

        /// <summary>
        /// Shows the left arrow and sets flag1 = 1 once the row is scrolled to within one view
        /// width of the content's end. At exactly 0 it shows the right arrow and sets flag1 = 0.
        /// Any position in between leaves both as they were.
        /// </summary>
        void onScrolled()
        {
            double currentpostition = myScrollView.ScrollX;
            double maxScroll = myScrollView.ContentSize.Width;
            if (currentpostition >= maxScroll - myScrollView.Width)
            {
                arrow.Source = "LeftArrow1.png";
                flag1 = 1;
                return;
            }
            if (currentpostition == 0)
            {
                arrow.Source = "RightArrow1.png";
                flag1 = 0;
                return;
            }
        }
        /// <summary>
        /// columnIndex is the inner loop variable in BindValues. The tap lambdas there use the
        /// local pi instead, so they do not depend on this field's later value.
        /// </summary>
        private int columnIndex;
        /// <summary>
        /// Read from MyDeviceID.txt. It is used both in the subscriber URL and as subscriber_id in
        /// the subscribe payload.
        /// </summary>
        private string SubscriberID;
        /// <summary>
        /// BindValues sets this to the same list object as CategoryChild. That is why a grid
        /// position can index CategoryChild in OnLabelClicked.
        /// </summary>
        public List<Category> CategoryArrayList;
        public List<Filter> FilterArrayList;
        /// <summary>
        /// Rebuilt by CreateTagList and passed whole to AzureRegistration.Register after each
        /// subscribe or unsubscribe.
        /// </summary>
        private List<string> RegisteredTags;
        private double width;
        Label label;
        string filterselected;
        StackLayout content;
        StackLayout contenter;
        StackLayout container;
        double height;
        /// <summary>
        /// Interest ids given to the constructor. They highlight tiles and are passed on to each
        /// page opened from the grid.
        /// </summary>
        List<int> filterdata;
        List<Post> Filtered_Posts;
        private double ScrollWidth;
        public CategoriesAndFiltersViewModel result;
        string fileName;
        int eid;
        /// <summary>
        /// 0 makes the button subscribe and 1 makes it unsubscribe. It is set by IsSubscribed,
        /// RegisterDevice and UnSubscribeEvent.
        /// </summary>
        int IsIDSubscribed;
        List<Category> CategoryChild;
        int indexer;
        double gridunitwidth;
        /// <summary>
        /// 0 means the arrow pages forward and 1 means it pages back. Both move() and onScrolled
        /// set it.
        /// </summary>
        int flag1;
        /// <summary>
        /// 5 on iOS and 0 on Android. Besides adding to each step, it selects the branch move()
        /// takes.
        /// </summary>
        int gridspace;
        double totalgridwidth;
        /// <summary>
        /// The image and background of the currently highlighted tile, so they can be painted white
        /// when another tile is chosen.
        /// </summary>
        CachedImage oldlayout;
        StackLayout oldlayer;
        /// <summary>
        /// Interest id of the selected tile, or -1 after a deselect. It starts at 0 before any tap.
        /// </summary>
        int cur_iD;
        List<Post> cur_postlist;
        string cur_EventTitle;
        /// <summary>
        /// 1 while a filter is selected and 0 otherwise. It gates the instruction tap and the
        /// deselect and switch cases.
        /// </summary>
        int isClicked;
        public void movegrid()
        {
            // Scrolls the filter row, animated, to an x offset of 10.
            myScrollView.ScrollToAsync((10), 0, true);
        }
        /// <summary>
        /// Lays out the categories two per row in columns each half the screen wide. There are
        /// ceil(count / 2) rows, so 5 categories give 3 rows and the last row has one cell. Rows
        /// are height / 3.33 tall on a tablet and square (width / 2) on a phone.
        /// </summary>
        private void BindValues(List<Category> categoryList)
        {
            CategoryArrayList = categoryList;
            this.gridLayout.BackgroundColor = Color.White;
            gridLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength((width / 2)) });
            gridLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength((width / 2)) });
            int range = (int)Math.Ceiling(CategoryArrayList.Count / 2.0);
            for (var index = 0; index < range; index += 1)
            {
                if (Device.Idiom == TargetIdiom.Tablet)
                {
                    gridLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength((height / 3.33)) });
                }
                else
                {
                    gridLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength((width / 2)) });
                }
            }
            int count = 0;
            for (var index = 0; index < range; index += 1)
            {
                for(columnIndex = 0; columnIndex < 2; columnIndex++)
                {
                    // With an odd count the last row's second cell stays empty, because count
                    // reaches the list size there.
                    if (count >= CategoryArrayList.Count)
                    {
                        break;
                    }
                        
                    var c = CategoryArrayList[count];
                    var ID = count.ToString();
                    label = new Label
                    {
                        ClassId = ID.ToString(),
                        Margin = new Thickness(5),
                        Text = c.Name.ToUpper(),
                        FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        BackgroundColor = Color.FromRgb(175, 150, 193),
                        TextColor = Color.White,
                    };
                    if (width > 760)
                    {
                        label.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                    }
                    // Chooses a light font file per platform. Platforms other than iOS and Android
                    // get the Lobster asset path.
                    label.FontFamily = Device.RuntimePlatform == "iOS" ? "SF-Pro-Text-Light" : (Device.RuntimePlatform == "Android" ? "Roboto-Light.ttf#Roboto-Light" : "Assets/Fonts/Lobster-Regular.ttf#Lobster"); ;
                    //Add DealImage
                    var image = new CachedImage()
                    {
                        ClassId = ID,
                        Margin = new Thickness(0, 15, 0, 0),
                        HeightRequest = width / 4.5,
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.Center,
                        Aspect = Aspect.AspectFit,
                        CacheDuration = TimeSpan.FromDays(30),
                        DownsampleToViewSize = true,
                        RetryCount = 0,
                        RetryDelay = 250,
                        Source = c.ImageSource
                    };
                    count++;
                    // pi and categoryTitle are locals per iteration, so each tap closure keeps its
                    // own category index and display title. The title is the upper-cased name.
                    string pi = label.ClassId;
                    string categoryTitle = label.Text;

                    contenter = new StackLayout
                    {
                        Margin = new Thickness(0.5, 0.5, 0.5, 0.5),
                        BackgroundColor = Color.FromRgb(175, 150, 193),
                    };
                    container = new StackLayout
                    {
                        ClassId = ID.ToString(),
                        Children = { label },
                        Padding = new Thickness(15, 10, 0, 0),
                        BackgroundColor = Color.FromRgb(175, 150, 193),
                    };
                    content = new StackLayout
                    {
                        BackgroundColor = Color.Gray,
                    };
                    contenter.Children.Add(container);
                    contenter.GestureRecognizers.Add(new TapGestureRecognizer((Xamarin.Forms.View view) =>
                    {
                        this.OnLabelClicked(pi, categoryTitle);
                    }));
                    image.GestureRecognizers.Add(new TapGestureRecognizer((Xamarin.Forms.View view) =>
                    {
                        this.OnLabelClicked(pi, categoryTitle);
                    }));

                    // content, contenter and image share one cell and are drawn in that order, so
                    // the image sits on top. Both contenter and the image route taps to the same
                    // OnLabelClicked call.
                    gridLayout.Children.Add(content, columnIndex, index);
                    gridLayout.Children.Add(contenter, columnIndex, index);
                    gridLayout.Children.Add(image, columnIndex, index);
                    
                }
            }
        }
        /// <summary>
        /// pi is the grid position written as text, and it indexes CategoryChild. A category that
        /// has children opens another CategoryChildrenPage one level down. A category without
        /// children opens EventsAndSchemesPage with its posts. Both receive the same filterdata.
        /// </summary>
        public void OnLabelClicked(string pi, string categoryTitle)
        {
            int i = int.Parse(pi);
            int id = CategoryChild[i].ID;
            List<Category> Children = CategoryChild[i].Children;
            List<Post> PostList = CategoryChild[i].Posts;
            if (Children.Count != 0)
            {
                this.Navigation.PushAsync(new CategoryChildrenPage(id, i, Children, categoryTitle, filterdata));
            }
            else
            {
                this.Navigation.PushAsync(new EventsAndSchemesPage(id, i, PostList, categoryTitle, filterdata, 0));
            }
        }

        /// <summary>
        /// Builds a "category" subscription for eid and this device's SubscriberID, then registers
        /// or unregisters depending on IsIDSubscribed. Register runs after the request is awaited,
        /// so on success it gets the tags Checksub rebuilt. If the request fails, it is still
        /// called with the previous tags. Only iOS and Android take either branch.
        /// </summary>
        private async void register_Clicked(object sender, EventArgs e)
        {

            EventSubscription data = new EventSubscription
            {
                type = "category",
                id = eid.ToString(),
                subscriber_id = SubscriberID
            };

            if (IsIDSubscribed == 0)
            {

                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        await RegisterDevice(data);
                        DependencyService.Get<AzureRegistration>().Register(RegisteredTags);
                        break;
                    case Device.Android:
                        await RegisterDevice(data);
                        DependencyService.Get<AzureRegistration>().Register(RegisteredTags);
                        break;
                }


            }
            else
            {
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        await UnSubscribeEvent(data);
                        DependencyService.Get<AzureRegistration>().Register(RegisteredTags);
                        break;
                    case Device.Android:
                        await UnSubscribeEvent(data);
                        DependencyService.Get<AzureRegistration>().Register(RegisteredTags);
                        break;
                }

            }

        }

        /// <summary>
        /// POSTs the subscription as JSON. On a success status it shows the localized message, sets
        /// IsIDSubscribed = 1 and the unsubscribe text, and awaits Checksub so the cache and tags
        /// include this category.
        /// </summary>
        public async Task RegisterDevice(EventSubscription data)
        {
            var httpClient = new HttpClient();
            var httpContent = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");

            HttpResponseMessage response;
            try
            {
                response = await httpClient.PostAsync(App.ApiUrl + "/wp-json/v1/subscribers", httpContent);
            }
            catch (Exception)
            {
                // A network failure or timeout is shown, and the state and tags stay as they were.
                await DisplayAlert("Network Error", "Please check your internet connection.", "OK");
                return;
            }

            if (response.IsSuccessStatusCode)
            {
                var responseMsg = await response.Content.ReadAsStringAsync();
                ContactViewModel ResponseList = JsonConvert.DeserializeObject<ContactViewModel>(responseMsg);
                // This BindValues overload only returns ResponseList.Data. It does not touch the
                // grid.
                BindValues(ResponseList);

                string lan = (string)Application.Current.Properties["CYVOVAN_Language"];
                if (lan == "en")
                {
                    DisplayAlert("MESSAGE", "SUBSCRIBED SUCCESSFULLY", "OK");
                }
                else if (lan == "mt")
                {
                    DisplayAlert("MESSAGE", "ABBONAJT", "OK");
                }
                IsIDSubscribed = 1;
                string lan3 = (string)Application.Current.Properties["CYVOVAN_Language"];
                if (lan3 == "en")
                {
                    subscribe.Text = "UNSUBSCRIBE";
                }
                else if (lan3 == "mt")
                {
                    subscribe.Text = "ISSEGWIX";
                    IsIDSubscribed = 1;
                }
                await Checksub();

            }
            else
            {
                // On an error status, the Data text from the server's reply is what the alert
                // shows.
                var responseMsg = await response.Content.ReadAsStringAsync();
                ContactViewModel ResponseList = JsonConvert.DeserializeObject<ContactViewModel>(responseMsg);
                string response1 = BindValues(ResponseList);
                DisplayAlert("MESSAGE", response1, "OK");
            }

        }

        /// <summary>
        /// Chosen over BindValues(List&lt;Category&gt;) by the argument type. It returns the Data
        /// string from the reply.
        /// </summary>
        private string BindValues(ContactViewModel ResponseList)
        {
            return ResponseList.Data;
        }

        /// <summary>
        /// DELETE with a JSON body is built as an HttpRequestMessage because HttpClient.DeleteAsync
        /// takes no content. A success status resets IsIDSubscribed to 0 and the button text, then
        /// awaits Checksub. An error status shows a generic alert and leaves the state as it was.
        /// </summary>
        public async Task UnSubscribeEvent(EventSubscription data)
        {

            var httpClient = new HttpClient();
            HttpRequestMessage requestObj = new HttpRequestMessage
            {
                Content = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json"),
                Method = HttpMethod.Delete,
                RequestUri = new Uri(App.ApiUrl + "/wp-json/v1/subscribers")
            };
            HttpResponseMessage response;
            try
            {
                response = await httpClient.SendAsync(requestObj);
            }
            catch (Exception)
            {
                // A network failure or timeout is shown, and the state and tags stay as they were.
                await DisplayAlert("Network Error", "Please check your internet connection.", "OK");
                return;
            }


            if (response.IsSuccessStatusCode)
            {
                string lan = (string)Application.Current.Properties["CYVOVAN_Language"];
                if (lan == "en")
                {
                    DisplayAlert("MESSAGE", "UNSUBSCRIBED SUCCESSFULLY", "OK");
                }
                else if (lan == "mt")
                {
                    DisplayAlert("MESSAGE", "WAQQAFT L-AĠĠORNAMENTI", "OK");
                }
                IsIDSubscribed = 0;

                if (lan == "en")
                {
                    subscribe.Text = "SUBSCRIBE";
                }
                else if (lan == "mt")
                {
                    subscribe.Text = "ABBONA";
                }
                await Checksub();
            }
            else
            {
                DisplayAlert("Message", "error", "Ok");
            }
        }

        /// <summary>
        /// This refreshes the cached subscriptions and the tag list. It always returns null; a
        /// network failure leaves them as they were.
        /// </summary>
        public async Task<CheckSubscriptions> Checksub()
        {
            string _baseUri = App.ApiUrl + "/wp-json/v1/subscribers/" + SubscriberID;
            var httpClient = new HttpClient();
            HttpResponseMessage response;
            try
            {
                response = await httpClient.GetAsync(_baseUri);
            }
            catch (Exception)
            {
                return null;
            }
            // On success the tags are rebuilt before the raw reply overwrites Subscribes.txt,
            // which the next page's constructor reads. A non-success status leaves both the tags
            // and the file unchanged.
            if (response.IsSuccessStatusCode)
            {
                var responseMsg = await response.Content.ReadAsStringAsync();
                CheckSubscriptions ResponseList = JsonConvert.DeserializeObject<CheckSubscriptions>(responseMsg);
                CreateTagList(ResponseList);
                var pathToFile = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Subscribes.txt");
                System.IO.File.WriteAllText(pathToFile, responseMsg);
                return null;

            }
            return null;
        }
        /// <summary>
        /// Clears RegisteredTags and refills it with one tag per subscribed item, each prefixed by
        /// its kind. For example, an area interest 3, an event scheme 12 and a category 5 give
        /// area_interest_3, event_scheme_12 and category_5. The list is left in RegisteredTags, and
        /// the method returns null.
        /// </summary>
        public List<string> CreateTagList(CheckSubscriptions data)
        {
            RegisteredTags.Clear();
            for (int i = 0; i < data.Data.Area_Interest.Count(); i++)
            {
                RegisteredTags.Add("area_interest_" + data.Data.Area_Interest[i]);
            }
            for (int i = 0; i < data.Data.Event_Scheme.Count(); i++)
            {
                RegisteredTags.Add("event_scheme_" + data.Data.Event_Scheme[i]);
            }
            for (int i = 0; i < data.Data.Category.Count(); i++)
            {
                RegisteredTags.Add("category_" + data.Data.Category[i]);
            }

            return null;
        }

        /// <summary>
        /// Returns true when any interest on the posts of this category or its descendants has an
        /// id in filterArray. While doing so, it appends to Filtered_Posts the posts whose
        /// interests include filterArray[0], so the first id in the array is the only one used for
        /// that list.
        /// </summary>
        bool filterCategory(List<int> filterArray, Category category) {

            var traverseList = IEnumerableExtensions.Traverse(category);
            var interestList = category.Posts.SelectMany(a => a.Interest).Union(traverseList.SelectMany(x => x.Posts.SelectMany(y => y.Interest)));
            var postList = category.Posts.Union(traverseList.SelectMany(y => y.Posts));
            var categoryPostInterest = category.Posts.SelectMany(z => z.Interest);
            var PostList1 = postList.Where(x => filterArray.Contains(x.ID));
            foreach (var post in postList)
            {
                for (int i = 0, count = post.Interest.Count; i < count; i++)
                {
                    if (post.Interest[i].ID == filterArray[0])
                    {
                        Filtered_Posts.Add(post);
                    }
                }
            }
            var filteredList = interestList.Where(c => filterArray.Contains(c.ID));
            return filteredList.Count() > 0;
        }
    }
}
