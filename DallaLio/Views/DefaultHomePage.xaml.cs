/*
 * Builds the app's home screen: a two-column grid of main categories and a horizontally scrolling
 * bar of interest filters. Both are bound from a cached JSON file for the current language, or
 * fetched from the API when no cache file exists yet. When a cache is present, the page binds from
 * it at once and then refreshes both language caches in the background, comparing MD5 hashes of
 * the stored and downloaded text. Tapping a filter image records it in the current_* fields; the
 * search labels then open the filtered events page with those posts. The constructor also looks up
 * the subscriber, builds notification tags and shows an unread-notification badge.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Security.Cryptography;
using DallaLio.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DallaLio.ViewModel;
using Newtonsoft.Json;
using FFImageLoading.Forms;
using DallaLio.Helpers;
using System.Windows.Input;
using Plugin.Connectivity;
using Plugin.XamJam.Screen;

#endregion

namespace DallaLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DefaultHomePage : ContentPage
    {
        /// <summary>
        /// Public list views exposed by the page; the code here never assigns or reads them.
        /// </summary>
        public ListView ListView;
        public ListView ListView2;
        /// <summary>
        /// Latest unread-notification count; it is parsed from the API, reset to 0 when the bell is
        /// tapped, and read by NotificationCount.
        /// </summary>
        int unreadcount;

        /// <summary>
        /// Main categories from the bound data. The ClassId of each tile is an index into this
        /// list, which OnLabelClicked uses.
        /// </summary>
        public IList<Category> CategoryArrayList;
        /// <summary>
        /// Index of the highlighted filter image, taken from its ClassId, or -1 when none is
        /// highlighted; the filter tap handler branches on it.
        /// </summary>
        int PreviousSelectedFilter = -1;

        /// <summary>
        /// Posts of the selected filter, handed to FilteredEventsByInterestArea together with
        /// current_ID and current_EventTitle.
        /// </summary>
        List<Post> current_post;
        int current_ID;
        string current_EventTitle;
        /// <summary>
        /// 1 while a filter is selected, 0 otherwise; the search-label tap only navigates when it
        /// is nonzero.
        /// </summary>
        int isClicked;
        public List<Filter> FilterArrayList;
        List<string> RegisteredTags;
        /// <summary>
        /// gridunitwidth is one filter cell's width and totalgridwidth is all cells together;
        /// move() uses both to size each scroll step.
        /// </summary>
        double scrollx, gridunitwidth;
        int countfilter;
        double totalgridwidth;
        /// <summary>
        /// Declared for subscription results; Checksub keeps its result in a local instead.
        /// </summary>
        CheckSubscriptions checksubresult;
        private double width;
        private int columnIndex;
        /// <summary>
        /// Filter IDs passed on to the category pages; this file creates the list but never adds to
        /// it.
        /// </summary>
        List<int> filterdata;
        private Label label;
        private StackLayout content;
        private StackLayout contenter;
        private StackLayout container;
        /// <summary>
        /// Subscriber ID used in the subscriber and unread-count URLs; read from MyDeviceID.txt, or
        /// a fixed default when that file is absent.
        /// </summary>
        string subscriberid;
        double height;
        double ScrollWidth;
        /// <summary>
        /// Deserialized categories-and-filters payload; each bind path overwrites it.
        /// </summary>
        public CategoriesAndFiltersViewModel result;
        /// <summary>
        /// fileName is the cache path for the current language; language is the code read from the
        /// application properties ("en" or "mt").
        /// </summary>
        private string fileName, language;
        /// <summary>
        /// flag is 0 while the arrow points right (scroll forward) and 1 while it points left
        /// (scroll back); gridspace is 5 on iOS and 0 on Android.
        /// </summary>
        int page_count, flag,gridspace;
        int tapcount;
        string checkid;
        /// <summary>
        /// oldlayout and oldlayer hold the currently highlighted filter views, so they can be reset
        /// to white when another filter is chosen.
        /// </summary>
        CachedImage oldlayout;
        StackLayout oldlayer;
        /// <summary>
        /// Set to an empty list in the constructor and not otherwise used in this file.
        /// </summary>
        List<Post> wildSearchItems;
        public DefaultHomePage()
        {
            InitializeComponent();
            // The screen size from the plugin drives every layout size below, because no view has
            // been measured yet.
            Plugin.XamJam.Screen.Abstractions.ScreenSize size = CrossScreen.Current.Size;
            current_post = new List<Post>();

            height = size.Height;
            width = size.Width;
            scrollx = myScrollView.Width;
            // Offline: hide the badge holder and set the bell margin it uses when no count is
            // shown.
            if (!CrossConnectivity.Current.IsConnected)
            {
                notiholder.IsVisible = false;
                notification.Margin = new Thickness(0,0,20, 0);
            }

            if (language == "en")
            {
                instruction.Text = "DOUBLE TAP TO VIEW NAMES";
            }
            else if (language == "mt")
            {
                instruction.Text = "AGĦFAS DARBTEJN BIEX TARA L-ISMIJIET";
            }

            searchlabel.FontAttributes = Xamarin.Forms.FontAttributes.Bold;

            // Tablets get a grid area 1/1.66 of the screen height and wider icons; phones get a
            // square area as tall as the screen is wide.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                gridScroll.HeightRequest = height / 1.66;

                menu.WidthRequest = 60;
                notification.WidthRequest = 60;
            }
            else
            {
                menu.WidthRequest = 40;
                notification.WidthRequest = 40;
                gridScroll.HeightRequest = width;
            }

            // Wide screens (over 760 units) switch the header labels to the Large named size.
            if (width > 760)
            {
                pagetitle.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
                searchlabel.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
                arealabel.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
            }
            // gridspace makes move() use its stepped iOS path; other platforms keep the default 0
            // and take the Android path.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    gridspace = 5;
                    break;
                case Device.Android:
                    gridspace = 0;
                    break;
            }
            CategoryArrayList = new List<Category>();
            FilterArrayList = new List<Filter>();
            filterdata = new List<int>();
            wildSearchItems = new List<Post>();
            // Sets the page's IsBusy; the visible spinner is the Loader view, hidden once a bind
            // finishes.
            IsBusy = true;
            RegisteredTags = new List<string>();
            // Reads the language choice from Application.Current.Properties; the cast fails if the
            // key was never set.
            language = (string)Application.Current.Properties["CYVOVAN_Language"];
            // Each language has its own cache file. Any other value leaves fileName null, and
            // File.Exists(null) returns false, so the fetch path runs.
            if (language == "en")
            {
                fileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "EnCategoriesAndFilters.txt");
            }
            else if (language == "mt")
            {
                fileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MtCategoriesAndFilters.txt");
            }

            // No cache for this language: start both downloads without awaiting. The download
            // matching the current language binds the grids itself after writing its file.
            if (!File.Exists(fileName))
            {
                GetMtApiData();///to check for maltese file
                GetEnApiData();///to check for english file

                // The device ID file, when present, supplies the subscriber ID for the
                // subscription and notification calls.
                string fileName1 = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MyDeviceID.txt");
                if (!File.Exists(fileName1))
                {
                    subscriberid = "1005400";
                    if (CrossConnectivity.Current.IsConnected)
                    {
                        Checksub();/////to check for sub api
                    }

                }
                else
                {
                    subscriberid = File.ReadAllText(fileName1);
                    if (CrossConnectivity.Current.IsConnected)
                    {
                        Checksub();/////to check for sub api
                    }
                }
            }
            else
            {
                // Cached path: bind synchronously from the stored JSON so the grids show at once,
                // then look for newer data below.
                var results = File.ReadAllText(fileName);
                result = JsonConvert.DeserializeObject<CategoriesAndFiltersViewModel>(results);

                BindFilterValues(result.Data);
                BindValues(result.Data);

                Loader.IsVisible = false;
                gridLayout.IsVisible = true;

                // On this path the subscriber ID is only read when the file exists. Otherwise
                // subscriberid stays null, and the unread-count URL is built with an empty
                // segment.
                string fileName1 = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MyDeviceID.txt");
                if (File.Exists(fileName1))
                {
                    subscriberid = File.ReadAllText(fileName1);
                    if (CrossConnectivity.Current.IsConnected)
                    {
                        Checksub();/////to check for sub api
                    }
                }

                // Neither call is awaited. Each rewrites its cache and pushes a fresh page when
                // the server text's hash differs from the stored one.
                UpdateMtApiData();
                UpdateEnApiData();
            }
            // Filter cell sizing: the cell target is a twelfth of the screen height. Example:
            // height 800, width 400 gives x ≈ 66.7, widthfilter 360, load 5.4, widthcount 5,
            // ScrollWidth 80, and a 72×72 arrow box.
            double x = height / 12;
            double widthfilter = width - 40;
            double load = widthfilter / x;
            int widthcount = (int)(load);
            ScrollWidth = (width) / widthcount;
            arrowbox.HeightRequest = widthfilter / widthcount;

            arrowbox.WidthRequest = widthfilter / widthcount;

            // Each scroll of the filter bar updates the arrow direction and the flag that move()
            // reads.
            myScrollView.Scrolled += (sender, e) =>
            {
                onScrolled();

            };
            // One recognizer is shared by the instruction, search and area labels. It opens the
            // filtered events page only while a filter is selected (isClicked set by the filter
            // tap handler).
            TapGestureRecognizer tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) =>
            {
                if (isClicked != 0)
                {
                    Navigation.PushAsync(new FilteredEventsByInterestArea(current_ID, current_post, current_EventTitle));
                }

            };
            instruction.GestureRecognizers.Add(tap);
            searchlabel.GestureRecognizers.Add(tap);
            arealabel.GestureRecognizers.Add(tap);
            // The arrow pages the filter bar forwards or back depending on flag.
            TapGestureRecognizer tap2 = new TapGestureRecognizer();
            tap2.Tapped += (s, e) =>
            {
                move();


            };
            arrow.GestureRecognizers.Add(tap2);

            // Opening notifications hides the badge and zeroes the local count before the page is
            // pushed, so the bell shows no count on return.
            TapGestureRecognizer tap3 = new TapGestureRecognizer();
            tap3.Tapped += (s, e) =>
            {
                notiholder.IsVisible = false;
                notiholder.Margin = new Thickness(0);
                notification.Margin = new Thickness(0, 0, 20, 0);
                unreadcount = 0;
                Navigation.PushAsync(new Notifications());

            };
            notification.GestureRecognizers.Add(tap3);

            TapGestureRecognizer tap4 = new TapGestureRecognizer();
            tap4.Tapped += (s, e) =>
            {
                Navigation.PushAsync(new MainMenuPage(), false);
            };
            menu.GestureRecognizers.Add(tap4);
            // The unread-count request runs unawaited. When it returns, notificationLabel draws
            // the badge.
            if (!CrossConnectivity.Current.IsConnected)
            {
                notiholder.IsVisible = false;
                notification.Margin = new Thickness(0, 0, 20, 0);
            }
            else
                GetNotificationCount();
        }
        ///on scrolling the filter bar
        private void onScrolled()
        {
            // At the right end (ScrollX at or past content width minus viewport width) the arrow
            // flips to point left, and move() scrolls backwards. At ScrollX 0 it flips back to
            // point right.
            if (myScrollView.ScrollX >= (myScrollView.ContentSize.Width - myScrollView.Width))
            {
                arrow.Source = "LeftArrow1.png";

                flag = 1;
            }
            else if (myScrollView.ScrollX == 0)
            {
                arrow.Source = "RightArrow1.png";
                flag = 0;

            }
        }
        ///on clicking arrow
        public void move()
        {
            // Number of filter cells that fit in the viewport, not rounded, so widthvalue *
            // gridunitwidth equals the viewport width.
            double widthvalue = (myScrollView.Width / gridunitwidth);
            if (flag == 0)
            {
                // Android path (gridspace 0): jump forward by exactly one viewport width.
                if (gridspace == 0)
                {
                    myScrollView.ScrollToAsync((myScrollView.ScrollX + myScrollView.Width) + gridspace, 0, true);
                }
                else
                {
                    // iOS path: step by one viewport width plus gridspace. Example: viewport 288,
                    // cells 72, total 720, ScrollX 0 gives newPosition 293, remaining 427, so the
                    // view scrolls to 293.
                    double currentPosition = myScrollView.ScrollX;
                    double shift = (widthvalue * gridunitwidth) + gridspace;
                    double newPosition = currentPosition + shift;
                    double remaining = totalgridwidth - newPosition;
                    // When the step would reach or pass the end of the grid, the target is built
                    // from lastStep = totalgridwidth - newPosition - 10 instead of a full
                    // viewport.
                    if (remaining <= 0)
                    {
                        double lastStep = totalgridwidth - newPosition - 10;
                        myScrollView.ScrollToAsync((myScrollView.ScrollX + lastStep) + gridspace, 0, true);
                    }
                    else
                    {
                        myScrollView.ScrollToAsync((myScrollView.ScrollX + (widthvalue * gridunitwidth)) + gridspace, 0, true);
                    }

                }
            }
            else
            {
                // flag 1: scroll back by one viewport width. On Android this is a plain
                // subtraction.
                if (gridspace == 0)
                {
                    myScrollView.ScrollToAsync((myScrollView.ScrollX - (widthvalue * gridunitwidth)) - gridspace, 0, true);
                }
                else
                {
                    double currentPosition = myScrollView.ScrollX;
                    double shift = (widthvalue * gridunitwidth) + gridspace;
                    double newPosition = currentPosition - shift;

                    // On iOS, a backward step that would go below zero scrolls to the start
                    // instead.
                    if (newPosition < 0)
                    {

                        // Handle the case when ScrollX is close to or at 0
                        myScrollView.ScrollToAsync(0, 0, true);
                    }
                    else
                    {

                        myScrollView.ScrollToAsync((myScrollView.ScrollX - (widthvalue * gridunitwidth)) - gridspace, 0, true);
                    }
                }

            }
            // After each tap the arrow direction is recomputed from ScrollX. Android flips to left
            // within 50 units of the end; the iOS test compares against content width minus two
            // viewport widths.
            if (gridspace == 0)
            {
                if (myScrollView.ScrollX > (myScrollView.ContentSize.Width - myScrollView.Width - 50))
                {
                    arrow.Source = "LeftArrow1.png";
                    flag = 1;
                }
                else if (myScrollView.ScrollX == 0)
                {
                    arrow.Source = "RightArrow1.png";
                    flag = 0;

                }
            }
            else
            {
                if (myScrollView.ScrollX + 50 > (myScrollView.ContentSize.Width - (2 * myScrollView.Width)))
                {
                    arrow.Source = "LeftArrow1.png";
                    flag = 1;
                }
                else if (myScrollView.ScrollX - myScrollView.Width < 0)
                {
                    arrow.Source = "RightArrow1.png";
                    flag = 0;
                }
            }
        }

        /// <summary>
        /// Pops the whole stack to the root page. Returning false lets the platform's default back
        /// handling run as well.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Navigation.PopToRootAsync();
            return false;
        }

        /// <summary>
        /// pi is the tile's ClassId, which holds its index in CategoryArrayList; int.Parse throws
        /// if it is not numeric. A category with children opens the child-category page; otherwise
        /// its posts open the events page.
        /// </summary>
        public void OnLabelClicked(string pi, string title)
        {
            int item = int.Parse(pi);
            int databaseId = CategoryArrayList[item].ID;
            var Children = CategoryArrayList[item].Children;
            var Posts = CategoryArrayList[item].Posts;

            if (Children.Count != 0)  /// if main category has child level categories
            {
                Navigation.PushAsync(new CategoryChildrenPage(databaseId, item, Children, title, filterdata));
            }
            else
            {
                Navigation.PushAsync(new EventsAndSchemesPage(databaseId, item, Posts, title, filterdata, page_count));

            }

        }
        /// <summary>
        /// True when any interest on the category's own posts, or on posts of the categories from
        /// Traverse, has an ID in filterArray. Union merges the two interest sequences before the
        /// IDs are matched.
        /// </summary>
        private bool filterCategory(List<int> filterArray, Category category)
        {
            var list = category.Traverse();

            var Interests = category.Posts.SelectMany(a => a.Interest).Union(list.SelectMany(x => x.Posts.SelectMany(y => y.Interest))).ToList();
            var intersectcount = Interests.Where(c => filterArray.Contains(c.ID)).Count();

            return intersectcount > 0;
        }

        /// <summary>
        /// Copies each interest into FilterArrayList, then lays them out as one row of square,
        /// equal-width columns in FiltergridLayout, one column per filter. Each filter image gets a
        /// single-tap handler that drives the selection state.
        /// </summary>
        private void BindFilterValues(CategoriesAndFiltersViewModelData filterList)
        {
            foreach (var x in filterList.Interests)
            {
                FilterArrayList.Add(new Filter
                {
                    ID = x.ID,
                    ImageUrl = x.ImageSource,
                    Name = x.Name,
                    Posts = x.Posts
                });
            }
            double y = height / 12;

            // Usable width leaves 40 units of margin and subtracts the arrow box's current Width.
            // Example: width 400, height 800, arrow width 72 gives widthfilter 288, y ≈ 66.7, 4
            // cells of 72 each.
            double widthfilter = width - 40 - arrowbox.Width;
            double loadfilter = widthfilter / y;
            int widthcountfilter = (int)(loadfilter);
            // When every filter fits in one screenful, the paging arrow is hidden.
            if (FilterArrayList.Count <= widthcountfilter)
            {
                arrow.IsVisible = false;
            }
            FiltergridLayout.BackgroundColor = Color.White;

            for (int i = 0; i < FilterArrayList.Count; i++)
            {

                // Every filter column has the same absolute width, so scroll positions in move()
                // can be computed as multiples of gridunitwidth.
                FiltergridLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(widthfilter / widthcountfilter, GridUnitType.Absolute)
                });

            }

            // Example: 10 filters at 72 units each give totalgridwidth 720, the figure move() uses
            // to detect the end of the bar.
            totalgridwidth = (widthfilter / widthcountfilter) * FilterArrayList.Count();
            gridunitwidth = (widthfilter / widthcountfilter);

            FiltergridLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(widthfilter / widthcountfilter, GridUnitType.Absolute) });

            for (int index = 0; index < FilterArrayList.Count; index++)
            {
                Filter row = FilterArrayList[index];
                string item = index.ToString();
                string fname = FilterArrayList[index].Name;

                // This layout is never added to the grid; the tap handler only recolors it
                // alongside the image.
                StackLayout stacklayout = new StackLayout
                {
                    Margin = new Thickness(2.5, 2.5, 2.5, 2.5),
                    ClassId = "off",

                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.White
                };

                // ClassId stores the filter's index, which is parsed into PreviousSelectedFilter
                // on tap. The height leaves 10 units inside the square cell.
                CachedImage cachedImage = new CachedImage
                {
                    ClassId = item,
                    Margin = new Thickness(10),
                    HeightRequest = (widthfilter / widthcountfilter) - 10,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    CacheDuration = TimeSpan.FromDays(30),
                    DownsampleToViewSize = true,
                    RetryCount = 0,
                    RetryDelay = 250,
                    Source = FilterArrayList[index].ImageUrl
                };

                {

                    var tabImage = new TapGestureRecognizer();
                    tabImage.NumberOfTapsRequired = 1;
                    // The handler has three cases: no filter selected, so select this one; this
                    // filter is already selected, so deselect it; another filter is selected, so
                    // move the highlight here.
                    tabImage.Tapped += (s, e) =>
                    {
                        // First selection: highlight the image and its stack, point the
                        // instruction at searching, and record this filter as current.
                        if (PreviousSelectedFilter == -1)
                        {
                            arealabel.Text = fname.ToUpper() ?? "";
                            searchlabel.TextColor = Color.FromRgb(88, 50, 125);
                            instruction.TextColor = Color.FromRgb(88, 50, 125);
                            arealabel.TextColor = Color.FromRgb(88, 50, 125);
                            if ((String)Application.Current.Properties["CYVOVAN_Language"] == "en")
                            {
                                instruction.Text = "PRESS HERE TO SEARCH";
                            }
                            else
                            {
                                instruction.Text = "AGĦFAS HAWN BIEX TFITTEX";
                            }
                            cachedImage.BackgroundColor = Color.FromRgb(175, 150, 193);
                            stacklayout.BackgroundColor = Color.FromRgb(175, 150, 193);
                            oldlayout = cachedImage;
                            oldlayer = stacklayout;
                            int.TryParse(cachedImage.ClassId, out PreviousSelectedFilter);
                            current_post = row.Posts;
                            current_ID = row.ID;

                            current_EventTitle = row.Name;
                            isClicked = 1;

                        }
                        else
                        {
                            // Tapping the selected filter again restores the default labels and
                            // white backgrounds, then clears every selection field. This leaves
                            // PreviousSelectedFilter at -1, so the next tap takes the first
                            // branch.
                            if (row.ID == current_ID && isClicked == 1 && PreviousSelectedFilter != -1)
                            {
                                searchlabel.TextColor = Color.Black;
                                arealabel.TextColor = Color.Black;
                                instruction.TextColor = Color.Black;
                                if ((String)Application.Current.Properties["CYVOVAN_Language"] == "en")
                                {
                                    arealabel.Text = "BY AREA OF INTEREST";
                                    instruction.Text = "SELECT YOUR PREFERRED AREA OF INTEREST BELOW";
                                }
                                else
                                {
                                    arealabel.Text = "SKOND IL-QASAM TA' INTERESS";
                                    instruction.Text = "AGĦŻEL MINN HAWN TAĦT";
                                }
                                cachedImage.BackgroundColor = Color.White;
                                stacklayout.BackgroundColor = Color.White;
                                PreviousSelectedFilter = -1;
                                isClicked = 0;
                                current_post = null;
                                current_ID = -1;
                                current_EventTitle = null;

                            }
                            else if (PreviousSelectedFilter != -1 && row.ID != current_ID && isClicked == 1)
                            {
                                // Switching filters: highlight the tapped image, reset the
                                // previous pair held in oldlayout and oldlayer to white, then make
                                // this one current.
                                cachedImage.BackgroundColor = Color.FromRgb(175, 150, 193);
                                stacklayout.BackgroundColor = Color.FromRgb(175, 150, 193);
                                arealabel.Text = fname.ToUpper() ?? "";
                                searchlabel.TextColor = Color.FromRgb(88, 50, 125);
                                instruction.TextColor = Color.FromRgb(88, 50, 125);
                                arealabel.TextColor = Color.FromRgb(88, 50, 125);
                                if ((String)Application.Current.Properties["CYVOVAN_Language"] == "en")
                                {
                                    instruction.Text = "PRESS HERE TO SEARCH";
                                }
                                else
                                {
                                    instruction.Text = "AGĦFAS HAWN BIEX TFITTEX";
                                }
                                // oldlayout and oldlayer are always set by an earlier
                                // first-selection or switch, because PreviousSelectedFilter is not
                                // -1 here.
                                oldlayout.BackgroundColor = Color.White;
                                oldlayer.BackgroundColor = Color.White;
                                int.TryParse(cachedImage.ClassId, out PreviousSelectedFilter);
                                oldlayout = cachedImage;
                                oldlayer = stacklayout;
                                current_post = null;
                                current_EventTitle = null;
                                current_post = row.Posts;
                                current_ID = row.ID;
                                current_EventTitle = row.Name;
                                isClicked = 1;


                            }
                        }
                    };

                    cachedImage.GestureRecognizers.Add(tabImage);
                    FiltergridLayout.Children.Add(cachedImage, index, 0);


                }


            }


        }
        /// <summary>
        /// Same filter bar as BindFilterValues, but with a two-case tap handler keyed only on
        /// isClicked and current_ID. Here a tap selects a filter only when nothing is selected, and
        /// tapping the selected filter clears it.
        /// </summary>
        private void BindFilterValuesBkp(CategoriesAndFiltersViewModelData filterList)
        {
            foreach (var x in filterList.Interests)
            {
                FilterArrayList.Add(new Filter
                {
                    ID = x.ID,
                    ImageUrl = x.ImageSource,
                    Name = x.Name,
                    Posts = x.Posts
                });
            }
            double y = height / 12;

            double widthfilter = width - 40 - arrowbox.Width;
            double loadfilter = widthfilter / y;
            int widthcountfilter = (int)(loadfilter);
            if (FilterArrayList.Count <= widthcountfilter)
            {
                arrow.IsVisible = false;
            }
            FiltergridLayout.BackgroundColor = Color.White;

            for (int i = 0; i < FilterArrayList.Count; i++)
            {

                FiltergridLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(widthfilter / widthcountfilter, GridUnitType.Absolute)
                });

            }

            totalgridwidth = (widthfilter / widthcountfilter) * FilterArrayList.Count();
            gridunitwidth = (widthfilter / widthcountfilter);

            FiltergridLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(widthfilter / widthcountfilter, GridUnitType.Absolute) });

            for (int index = 0; index < FilterArrayList.Count; index++)
            {
                Filter row = FilterArrayList[index];
                string item = index.ToString();
                string fname = FilterArrayList[index].Name;

                StackLayout stacklayout = new StackLayout
                {
                    Margin = new Thickness(2.5, 2.5, 2.5, 2.5),
                    ClassId = "off",

                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.White
                };

                CachedImage cachedImage = new CachedImage
                {
                    ClassId = item,
                    Margin = new Thickness(10),
                    HeightRequest = (widthfilter / widthcountfilter) - 10,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    CacheDuration = TimeSpan.FromDays(30),
                    DownsampleToViewSize = true,
                    RetryCount = 0,
                    RetryDelay = 250,
                    Source = FilterArrayList[index].ImageUrl
                };

                {
                    var tabImage = new TapGestureRecognizer();
                    tabImage.NumberOfTapsRequired = 1;
                    tabImage.Tapped += (s, e) =>
                    {
                        // Deselect: reset the labels and the selection fields. This handler has no
                        // branch that resets an image's background.
                        if (row.ID == current_ID && isClicked == 1)
                        {
                            searchlabel.TextColor = Color.Black;
                            arealabel.TextColor = Color.Black;
                            instruction.TextColor = Color.Black;
                            if ((String)Application.Current.Properties["CYVOVAN_Language"] == "en")
                            {
                                arealabel.Text = "BY AREA OF INTEREST";
                                instruction.Text = "SELECT YOUR PREFERRED AREA OF INTEREST BELOW";
                            }
                            else
                            {
                                arealabel.Text = "SKOND IL-QASAM TA' INTERESS";
                                instruction.Text = "AGĦŻEL MINN HAWN TAĦT";
                            }
                            isClicked = 0;
                            current_post = null;
                            current_ID = -1;
                            current_EventTitle = null;

                        }
                        else if (isClicked == 0 && current_ID != row.ID)
                        {
                            arealabel.Text = fname.ToUpper() ?? "";
                            searchlabel.TextColor = Color.FromRgb(88, 50, 125);
                            arealabel.TextColor = Color.FromRgb(88, 50, 125);
                            cachedImage.BackgroundColor = Color.FromRgb(175, 150, 193);
                            instruction.TextColor = Color.FromRgb(88, 50, 125);
                            if ((String)Application.Current.Properties["CYVOVAN_Language"] == "en")
                            {
                                instruction.Text = "PRESS HERE TO SEARCH";
                            }
                            else
                            {
                                instruction.Text = "AGĦFAS HAWN BIEX TFITTEX";
                            }
                            current_post = row.Posts;
                            current_ID = row.ID;
                            current_EventTitle = row.Name;
                            isClicked = 1;

                        }
                    };

                    cachedImage.GestureRecognizers.Add(tabImage);
                    FiltergridLayout.Children.Add(cachedImage, index, 0);


                }


            }


        }

        /// <summary>
        /// Lays the main categories into a two-column grid, filling left to right and then top to
        /// bottom. Each cell holds a gray backdrop, a colored name box and a category image, and
        /// both the name box and the image open the category on tap.
        /// </summary>
        private void BindValues(CategoriesAndFiltersViewModelData categoryList)
        {
            // Replaces the list built in the constructor, so later OnLabelClicked indexes refer to
            // this payload.
            CategoryArrayList = categoryList.MainCategories;
            gridLayout.BackgroundColor = Color.White;

            gridLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(width / 2, GridUnitType.Absolute) });
            gridLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(width / 2, GridUnitType.Absolute) });

            // Rows needed for two per row. Example: 7 categories give ceil(3.5) = 4 rows, with the
            // last row holding one tile.
            int value = (int)Math.Ceiling((CategoryArrayList.Count) / 2.0);

            for (int i = 0; i < value; i++)
            {
                // Tablet rows are 1/3.33 of the screen height; phone rows are square at half the
                // screen width.
                if (Device.Idiom == TargetIdiom.Tablet)
                {
                    gridLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(height / 3.33, GridUnitType.Absolute) });
                }
                else
                {
                    gridLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(width / 2, GridUnitType.Absolute) });
                }
            }

            // j runs across all rows and is the index into CategoryArrayList. The break ends a row
            // early once every category is placed.
            int j = 0;
            for (int i = 0; i < value; i++)
            {
                columnIndex = 0;
                while (columnIndex < 2)
                {
                    if (j >= CategoryArrayList.Count)
                    {
                        break;
                    }

                    Category row = CategoryArrayList[j];
                    string item = j.ToString();
                    label = new Label
                    {
                        ClassId = item,
                        Margin = new Thickness(5),
                        FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                        Text = row.Name.ToUpper(),
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        BackgroundColor = Color.FromRgb(175, 150, 193),
                        TextColor = Color.White
                    };

                    if (width > 760)
                    {
                        label.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                    }

                    // Picks a light font per platform; platforms other than iOS and Android fall
                    // back to a font file path.
                    label.FontFamily = Device.RuntimePlatform == Device.iOS ? "SF-Pro-Text-Light" : (Device.RuntimePlatform == Device.Android ? "Roboto-Light.ttf#Roboto-Light" : "Assets/Fonts/Lobster-Regular.ttf#Lobster");
                    var image = new CachedImage
                    {
                        ClassId = item,

                        Margin = new Thickness(0, 15, 0, 0),
                        HeightRequest = (width / 4.5),
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        CacheDuration = TimeSpan.FromDays(30),
                        DownsampleToViewSize = true,
                        Aspect = Aspect.AspectFill,
                        RetryCount = 0,
                        RetryDelay = 250,
                        Source = row.ImageSource
                    };

                    // j is advanced before the closures below; they use item and label_detail,
                    // captured earlier, so each tap still sees its own index.
                    j++;

                    // The label field is reassigned on every pass, so the tap closures capture
                    // these locals instead of the field. Otherwise every tile would open the last
                    // category.
                    String label_detail = label.ClassId;
                    String label_name = label.Text;
                    contenter = new StackLayout
                    {
                        Margin = new Thickness(0.5, 0.5, 0.5, 0.5),
                        BackgroundColor = Color.FromRgb(175, 150, 193)
                    };
                    container = new StackLayout
                    {
                        ClassId = item,
                        Padding = new Thickness(15, 10, 0, 0),
                        BackgroundColor = Color.FromRgb(175, 150, 193)
                    };

                    container.Children.Add(label);
                    content = new StackLayout
                    {
                        BackgroundColor = Color.Gray

                    };
                    contenter.Children.Add(container);

                    contenter.GestureRecognizers.Add(new TapGestureRecognizer((view) => { OnLabelClicked(label_detail, label_name); }));

                    image.GestureRecognizers.Add(new TapGestureRecognizer((view) => { OnLabelClicked(label_detail, label_name); }));

                    // Added in this order so later children draw over earlier ones in the same
                    // cell: backdrop, then name box, then image on top.
                    gridLayout.Children.Add(content, columnIndex, i);

                    gridLayout.Children.Add(contenter, columnIndex, i);

                    gridLayout.Children.Add(image, columnIndex, i);

                    columnIndex++;
                }
            }
        }

        /// <summary>
        /// Posts the model as JSON to the mark-all-read endpoint and blocks on .Result for the
        /// response. The parsed reply is discarded.
        /// </summary>
        public void MarkRead(UpdateNotificationCountModel data)
        {

            HttpClient httpClient = new HttpClient();
            var content = new StringContent(JsonConvert.SerializeObject(data), System.Text.Encoding.UTF8, "application/json");

            HttpResponseMessage response = httpClient.PostAsync(App.ApiUrl + "/wp-json/v1/read-Allnotification", content).Result;
            if (response.IsSuccessStatusCode)
            {
                var results = response.Content.ReadAsStringAsync().Result;
                var resultsArray = JsonConvert.DeserializeObject<ContactViewModel>(results);
            }
        }

        /// <summary>
        /// Gets the subscriber's unread count. If the Data field does not parse, TryParse leaves 0,
        /// and notificationLabel hides the badge. A non-success status returns null and leaves the
        /// badge unchanged.
        /// </summary>
        public async Task<string> GetNotificationCount()
        {
            string url = App.ApiUrl + "/wp-json/v1/subscribers/" + subscriberid + "/unread-count";

            HttpClient httpClient = new HttpClient();

            HttpResponseMessage response = await httpClient.GetAsync(url);
            if (response.IsSuccessStatusCode)
            {
                var content = await response.Content.ReadAsStringAsync();
                var results = JsonConvert.DeserializeObject<NotificationCountDataModel>(content);
                Int32.TryParse(results.Data, out unreadcount);
                notificationLabel(unreadcount);
                return content;
            }

            return null;
        }

        /// <summary>
        /// Downloads the Maltese taxonomy and always writes it to the Maltese cache file. It binds
        /// the grids only when the current language is "mt", after a 3-second delay, re-reading the
        /// file it just wrote.
        /// </summary>
        public async Task<string> GetMtApiData()
        {
            string url = App.ApiUrl + "/wp-json/v1/taxonomies?with_post=1&lang=mt" ;

            HttpClient httpClient = new HttpClient();
            HttpResponseMessage response;
            try
            {
                response = await httpClient.GetAsync(url);
            }
            catch (Exception)
            {
                // GetEnApiData, called beside this one, shows the network failure.
                return null;
            }
            if (response.IsSuccessStatusCode)
            {
                var content = await response.Content.ReadAsStringAsync();

      
                string MtfileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MtCategoriesAndFilters.txt");
                File.WriteAllText(MtfileName, content);
                var language = (string)Application.Current.Properties["CYVOVAN_Language"];
                if (language == "mt")
                {
                    await Task.Delay(3000);
                    var results = File.ReadAllText(MtfileName);
                    result = JsonConvert.DeserializeObject<CategoriesAndFiltersViewModel>(results);

                    BindFilterValues(result.Data);
                    BindValues(result.Data);
                    Loader.IsVisible = false;
                    gridLayout.IsVisible = true;
                }
                return content;
            }
            return null;
        }

        /// <summary>
        /// Rebuilds RegisteredTags from the subscription data, prefixing each value with its group;
        /// for example, area of interest "5" becomes "area_interest_5". Callers get the tags
        /// through the field, since the method returns null.
        /// </summary>
        public List<string> CreateTagList(CheckSubscriptions data)
        {
            RegisteredTags.Clear();
            foreach (string tag1 in data.Data.Area_Interest)
            {
                RegisteredTags.Add("area_interest_" + tag1);
            }

            foreach (string tag2 in data.Data.Event_Scheme)
            {
                RegisteredTags.Add("event_scheme_" + tag2);
            }

            foreach (string tag3 in data.Data.Category)
            {
                RegisteredTags.Add("category_" + tag3);
            }
            return null;
        }
        /// <summary>
        /// English counterpart of GetMtApiData. It also hides the loader as soon as the file is
        /// written, whatever the current language.
        /// </summary>
        public async Task<string> GetEnApiData()
        {
            string url = App.ApiUrl + "/wp-json/v1/taxonomies?with_post=1";

            HttpClient httpClient = new HttpClient();
            HttpResponseMessage response;
            try
            {
                response = await httpClient.GetAsync(url);
            }
            catch (Exception)
            {
                // The constructor does not await this call, so a network failure is shown here.
                await DisplayAlert("Network Error", "Please check your internet connection.", "OK");
                return null;
            }
            if (response.IsSuccessStatusCode)
            {
                var content = await response.Content.ReadAsStringAsync();

                string EnfileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "EnCategoriesAndFilters.txt");
                File.WriteAllText(EnfileName, content);
                Loader.IsVisible = false;
                var language = (string)Application.Current.Properties["CYVOVAN_Language"];
                // Bind only for English users. The Maltese download, running at the same time,
                // binds for Maltese users.
                if (language == "en")
                {
                    await Task.Delay(3000);
                    var results = File.ReadAllText(EnfileName);
                    result = JsonConvert.DeserializeObject<CategoriesAndFiltersViewModel>(results);
               
                    BindFilterValues(result.Data);
                    BindValues(result.Data);
                    Loader.IsVisible = false;
                    gridLayout.IsVisible = true;
                }

                return content;
            }
            return null;
        }

        /// <summary>
        /// Returns the MD5 digest as 32 uppercase hex characters ("X2" per byte). Encoding.ASCII
        /// turns each non-ASCII character into '?' before hashing, so only ASCII content is
        /// compared.
        /// </summary>
        public string CalculateMD5Hash(string input)
        {
            // step 1, calculate MD5 hash from input
            MD5 md5 = System.Security.Cryptography.MD5.Create();
            byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
            byte[] hash = md5.ComputeHash(inputBytes);

            // step 2, convert byte array to hex string
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("X2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Compares the count from UnreadNotificationCount with the stored unreadcount. When they
        /// differ, it hides the badge if the stored count is 0; otherwise it clears the holder and
        /// draws a red circle showing the stored count.
        /// </summary>
        public void NotificationCount()
        {
            var UnreadNotifications = new UnreadNotificationCount();
            int n;
            n = UnreadNotifications.CountNotifications();

            if (n != unreadcount)
            {

                if (unreadcount == 0)
                {
                    notiholder.IsVisible = false;
                    notification.Margin = new Thickness(0, 0, 20, 0);
                }
                else
                {
                    notiholder.Children.Clear();

                    Frame frame = new Frame
                    {
                        CornerRadius = 10,
                        HeightRequest = 20,
                        WidthRequest = 20,
                        BackgroundColor = Color.Red,
                        BorderColor = Color.Red,
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Start,
                        Margin = 0,
                        Padding = 0,
                        Content = new Label
                        {
                            Text = unreadcount.ToString(),
                            FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                            BackgroundColor = Color.Red,
                            TextColor = Color.White,
                            Margin = 0,
                            HorizontalOptions = LayoutOptions.Center,
                            VerticalOptions = LayoutOptions.Center,
                            HorizontalTextAlignment = TextAlignment.Center,
                            VerticalTextAlignment = TextAlignment.Center


                        }
                    };
                    notiholder.Children.Add(frame);
                }
            }

        }

        /// <summary>
        /// Refreshes the English cache. It downloads the text, hashes it and hashes the stored
        /// file. If the two differ, it overwrites the file and, for English users, pushes a new
        /// DefaultHomePage, which binds from the updated cache.
        /// </summary>
        public async Task<string> UpdateEnApiData()
        {
            string url = App.ApiUrl + "/wp-json/v1/taxonomies?with_post=1";

            HttpClient httpClient = new HttpClient();
            // GetStringAsync throws on a non-success status. File.ReadAllText below needs the
            // English cache file to exist, which it does on the constructor path that calls this.
            string newresp = await httpClient.GetStringAsync(url);
            var newHash = CalculateMD5Hash(newresp);
            string EnfileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "EnCategoriesAndFilters.txt");
            var storedjson = File.ReadAllText(EnfileName);
            var storedHash = CalculateMD5Hash(storedjson);
            // A second request to the same URL supplies the string this method returns.
            HttpResponseMessage response = await httpClient.GetAsync(url);

            if (response.IsSuccessStatusCode)
            {
                var content = await response.Content.ReadAsStringAsync();
                if (newHash != storedHash)

                {
                    File.WriteAllText(EnfileName, newresp);
                    var language = (string)Application.Current.Properties["CYVOVAN_Language"];
                    if (language == "en")
                    {
                     
                        var results = File.ReadAllText(EnfileName);
                        result = JsonConvert.DeserializeObject<CategoriesAndFiltersViewModel>(results);
          
                        await Navigation.PushAsync(new DefaultHomePage());

                    }

                }

                return content;
            }

            return null;
        }

        /// <summary>
        /// Fetches the subscriber record and builds the tag list from it. It saves the raw JSON to
        /// Subscribes.txt and returns the parsed result, or null on a non-success status.
        /// </summary>
        public async Task<CheckSubscriptions> Checksub()
        {
            //subscribers/:id

            var url = App.ApiUrl + "/wp-json/v1/subscribers/" + subscriberid;
            var httpClient = new HttpClient();
            HttpResponseMessage response = await httpClient.GetAsync(url);
            if (response.IsSuccessStatusCode)
            {
                var content = await response.Content.ReadAsStringAsync();
                var result = JsonConvert.DeserializeObject<CheckSubscriptions>(content);
                CreateTagList(result);

                string json = await httpClient.GetStringAsync(url);
                String fileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Subscribes.txt");
                File.WriteAllText(fileName, content);
                return result;
            }
            return null;

        }
        /// <summary>
        /// Maltese counterpart of UpdateEnApiData: hash-compare against MtCategoriesAndFilters.txt,
        /// rewrite it on change, and push a fresh page only when the language is "mt".
        /// </summary>
        public async Task<string> UpdateMtApiData()
        {

            string url = App.ApiUrl + "/wp-json/v1/taxonomies?with_post=1&lang=mt";

            HttpClient httpClient = new HttpClient();
            string newresp = await httpClient.GetStringAsync(url);
            var newHash = CalculateMD5Hash(newresp);
            string MtfileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MtCategoriesAndFilters.txt");

            var storedjson = File.ReadAllText(MtfileName);
            var storedHash = CalculateMD5Hash(storedjson);
            HttpResponseMessage response = await httpClient.GetAsync(url);

            if (response.IsSuccessStatusCode)
            {
                var content = await response.Content.ReadAsStringAsync();
                if (newHash != storedHash)

                {
                    File.WriteAllText(MtfileName, newresp);
                    var language = (string)Application.Current.Properties["CYVOVAN_Language"];
                    if (language == "mt")
                    {
                        var results = File.ReadAllText(MtfileName);
                        result = JsonConvert.DeserializeObject<CategoriesAndFiltersViewModel>(results);
                      
                        await Navigation.PushAsync(new DefaultHomePage());

                    }
                }

                return content;
            }

            return null;
        }
        /// <summary>
        /// Zero hides the badge holder. Any other count makes it visible, pulls the bell left by 10
        /// units so the badge overlaps it, and adds a 20×20 red circle with the number.
        /// </summary>
        private void notificationLabel(int ncount)
        {
            if (ncount == 0)
            {
                notiholder.IsVisible = false;
                notification.Margin = new Thickness(0, 0, 20, 0);
            }
            else
            {
                Frame frame = new Frame
                {
                    CornerRadius = 10,
                    HeightRequest = 20,
                    WidthRequest = 20,
                    BackgroundColor = Color.Red,
                    BorderColor = Color.Red,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Start,
                    Margin = 0,
                    Padding = 0,
                    Content = new Label
                    {
                        Text = ncount.ToString(),
                        FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                        BackgroundColor = Color.Red,
                        TextColor = Color.White,
                        Margin = 0,
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center


                    }
                };
                notiholder.IsVisible = true;
                notiholder.Margin = new Thickness(0,0,5,0);
                notification.Margin = new Thickness(0, 0, -10, 0);
                notiholder.Children.Add(frame);
            }
        }


    }
}
