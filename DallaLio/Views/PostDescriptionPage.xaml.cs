/*
 * Builds a detail page for one post, picked by index from a list, and lets the user subscribe to
 * it or unsubscribe from it over HTTP. The constructor fills the title and HTML fields. It
 * collapses sections whose data is null or empty by zeroing height, margin and visibility, and
 * adds tappable labels for links, phone numbers, emails, the video and interest icons. It then
 * reads the device ID and cached subscriptions from local files to set the button state and the
 * tag list, and requests related posts, whose labels push another instance of this page. The
 * button posts or deletes a subscription; on success Checksub refreshes the cached subscriptions
 * and tag list before the tags are passed to the AzureRegistration service.
 */
using DallaLio.Models;
using DallaLio.ViewModel;
using FFImageLoading.Forms;
using LabelHtml.Forms.Plugin.Abstractions;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.XamJam.Screen;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PostDescriptionPage : ContentPage
    {
        /// <summary>
        /// Position of the shown post in the list given to the constructor; the tap handlers read
        /// the post through it when they fire.
        /// </summary>
        int indexer;
        /// <summary>
        /// Subscriber ID read from MyDeviceID.txt; it is sent with each subscription request and
        /// forms the Checksub URL.
        /// </summary>
        string SubscriberID;
        /// <summary>
        /// Button state: 0 means a tap registers, 1 means a tap unsubscribes. It starts at 0 and is
        /// set by IsSubscribed, RegisterDevice and UnSubscribeEvent.
        /// </summary>
        int IsIDSubscribed;
        /// <summary>
        /// ID of the shown post as a string; it is compared with Event_Scheme entries, sent as the
        /// subscription id and used in the related-posts URL.
        /// </summary>
        string eid;
        /// <summary>
        /// Side length of each interest icon: 40 by default, raised to 60 on screens wider than 760
        /// before the icons are built.
        /// </summary>
        double h = 40;
        /// <summary>
        /// Notification tags built by CreateTagList from the subscription data and handed to the
        /// AzureRegistration service after each subscribe or unsubscribe.
        /// </summary>
        List<string> RegisteredTags;
        /// <summary>
        /// Requires index to be within PostChild and a non-null Title. Email, Telephone, Address,
        /// Url and Interest have Count read directly, so they must be non-null lists.
        /// Application.Current.Properties must hold the "CYVOVAN_Language" key, because the
        /// dictionary indexer throws on a missing key.
        /// </summary>
        public PostDescriptionPage(int index,List<Post> PostChild)
        {
            InitializeComponent();
            // MainPost and PostChild are the same list reference, and index and indexer hold the
            // same value, so both spellings below read the same post.
            var MainPost = PostChild;
            indexer = index;
            eid = PostChild[indexer].ID.ToString();



            // Tablets show the title in upper case at its default size. On phones a long title
            // also gets a smaller font.
            if(Device.Idiom == TargetIdiom.Tablet)
            {
                title.Text = MainPost[index].Title.ToUpper();
            }
            else
            {
                // Titles under 33 characters keep the default size. For longer ones iOS switches
                // to Small at 66 characters and Android at 64, so a 65-character title is Small on
                // Android and Medium on iOS.
                if (MainPost[index].Title.ToCharArray().Count() >= 33)
                {
                    switch (Device.RuntimePlatform)
                    {
                        case Device.iOS:

                            title.Text = MainPost[indexer].Title.ToUpper();
                            if(MainPost[indexer].Title.ToCharArray().Count()>=66)
                                title.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                            else
                                title.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));

                            break;

                        case Device.Android:

                            title.Text = MainPost[indexer].Title.ToUpper();
                            if (MainPost[indexer].Title.ToCharArray().Count() >= 64)
                                title.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                            else
                                title.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                            break;

                    }
                }
                else
                {
                    title.Text = MainPost[indexer].Title.ToUpper();
                }
            }


            // Each empty contact list hides its row; setting HeightRequest to 0 as well as
            // IsVisible false keeps it from holding height.
            if (MainPost[index].Email.Count == 0)
            {
                emailspace.HeightRequest = 0;
                emailspace.IsVisible = false;

            }

            if (MainPost[index].Telephone.Count == 0)
            {
                phonespace.HeightRequest = 0;
                phonespace.IsVisible = false;

            }

            if (MainPost[index].Address.Count == 0)
            {
                locationspace.HeightRequest = 0;
                locationspace.IsVisible = false;
            }

            if (MainPost[index].Url.Count == 0)
            {
                webspace.HeightRequest = 0;
                webspace.IsVisible = false;
            }

            // A null image list collapses the carousel and its holder here; an empty one is
            // handled in BindSlider.
            if (MainPost[index].Image_Url == null)
            {
                carousel.HeightRequest = 0;
                carousel.Margin = new Thickness(0);
                carouselHolder.HeightRequest = 0;
            }

            // The notes label is still built further down, but it goes into notesSize, which this
            // branch has already hidden.
            if (MainPost[index].Notes == null)
            {
                notesHeading.HeightRequest = 0;
                notesHeading.IsVisible = false;
                notesHeading.Margin = new Thickness(0);
                notesSize.Margin = new Thickness(0);
                notesSize.HeightRequest = 0;
                notesSize.IsVisible = false;

            }

            // A null Budget and an empty Budget collapse the heading and the text the same way.
            // Otherwise the entries go one per line, so ["A", "B"] becomes "A\r\nB".
            if (MainPost[index].Budget == null)
            {
                budget.HeightRequest = 0;
                budgetHeading.HeightRequest = 0;
                budget.IsVisible = false;
                budget.Margin = new Thickness(0);
                budgetHeading.IsVisible = false;
                budgetHeading.Margin = new Thickness(0);

            }

            else if (MainPost[index].Budget.Count == 0)
            {
                budget.HeightRequest = 0;
                budgetHeading.HeightRequest = 0;
                budget.IsVisible = false;
                budget.Margin = new Thickness(0);
                budgetHeading.IsVisible = false;
                budgetHeading.Margin = new Thickness(0);
            }
            else
            {

                budget.Text = string.Join("\r\n", MainPost[index].Budget);
            }

            // Only null is handled here. An empty string is caught by the separate check where the
            // co-financing label is built.
            if (MainPost[index].Co_Financing == null)
            {
                coFinanceHeading.IsVisible = false;
                financeSize.IsVisible = false;
                coFinanceHeading.Margin = new Thickness(0);
                financeSize.Margin = new Thickness(0);
                coFinanceHeading.HeightRequest = 0;
                financeSize.HeightRequest = 0;


            }


            // Without a video URL both the heading and its container collapse. Otherwise a single
            // underlined label is added that opens the URL when tapped.
            if (MainPost[index].Video_Url == null)
            {
                videolabel.IsVisible = false;
                videoUrl.IsVisible = false;
                videolabel.Margin = new Thickness(0);
                videoUrl.Margin = new Thickness(0);
                videolabel.HeightRequest = 0;
                videoUrl.HeightRequest = 0;
            }
            else
            {
                Label videoUrlLabel = new Label
                {
                    TextColor = Color.FromHex("#58327D"),
                    TextDecorations = TextDecorations.Underline,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    Text = MainPost[index].Video_Url.ToString(),
                    VerticalOptions = LayoutOptions.Start,
                    FontFamily = Device.RuntimePlatform == Device.iOS ? "SF-Pro-Text-Light" : Device.RuntimePlatform == Device.Android ? "Roboto-Light.ttf#Roboto-Light" : "Assets/Fonts/Roboto-Light.ttf#Roboto-Light",


                };
                var tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.Tapped += (s, e) =>
                {

                    // The handler reads the post through the indexer field at tap time, so the
                    // string must parse as an absolute URI.
                    Device.OpenUri(new Uri(MainPost[indexer].Video_Url)); // Uri object

                };
                videoUrlLabel.GestureRecognizers.Add(tapGestureRecognizer);
                videoUrl.Children.Add(videoUrlLabel);
            }

            // With no interests, the scroll area and the icon holder both collapse; the icon loop
            // further down is skipped for the same case.
            if (MainPost[index].Interest.Count == 0)
            {
                descScroll.HeightRequest = 0;
                descScroll.IsVisible = false;
                descScroll.Margin = new Thickness(0);
                desc_holder.Margin = new Thickness(0);
                desc_holder.HeightRequest = 0;
                desc_holder.IsVisible = false;

            }


            // CSS appended to every HTML field below. iOS gets a font-face block for the system
            // font. Android, and any other platform through the initial empty value, adds nothing.
            var StyleElement = string.Empty;

            switch (Device.RuntimePlatform)
            {
                case Device.iOS:

                    StyleElement = "<style>\n" +
 "@font-face {\n" +
 "   font-family: -apple-system, BlinkMacSystemFont, SF-Pro-Text-Light;\n" +
 "    src: url('SF-Pro-Text-Light.otf');\n" + "}\n" +
 "\n" +
  "\n" +
 "body,p {\n" +
 "\n" +
 "  font-family: -apple-system, BlinkMacSystemFont, SF-Pro-Text-Light;\n" +
 "\n" +
  "\n" +
 "} </style>";
                    break;
                case Device.Android:

                    StyleElement = "";

                    break;

               

            }




            // An empty or null status hides the label and its container. Otherwise the status HTML
            // is rendered with the platform CSS appended.
            if (MainPost[index].Status == string.Empty|| MainPost[index].Status == null)
            {
                statuslabel.HeightRequest = 0;
                statuslabel.Margin = new Thickness(0);
                statuslabel.IsVisible = false;
                statusSize.HeightRequest = 0;
                statusSize.IsVisible = false;

            }
            else
            {
                var htmlLabel = new HtmlLabel();
                htmlLabel.Text = MainPost[index].Status + StyleElement;
                htmlLabel.FontFamily = Device.RuntimePlatform == Device.iOS ? "SF-Pro-Text-Light" : Device.RuntimePlatform == Device.Android ? "Roboto-Light.ttf#Roboto-Light" : "Assets/Fonts/Roboto-Light.ttf#Roboto-Light";
                htmlLabel.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));

                statusSize.Children.Add(htmlLabel);
            }



            // Content has no null or empty check; it is always rendered into descSize.
            var htmlLabel1 = new HtmlLabel();
            htmlLabel1.Text = MainPost[index].Content + StyleElement;
            htmlLabel1.FontFamily = Device.RuntimePlatform == Device.iOS ? "SF-Pro-Text-Light" : Device.RuntimePlatform == Device.Android ? "Roboto-Light.ttf#Roboto-Light" : "Assets/Fonts/Roboto-Light.ttf#Roboto-Light";
            htmlLabel1.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));

            descSize.Children.Add(htmlLabel1);




            // A null value also reaches this branch. Its label is added to financeSize, which the
            // null check above already hid. An empty string hides the heading and zeroes the
            // container's height instead.
            if (MainPost[index].Co_Financing != string.Empty)
            {
                var htmlLabel2 = new HtmlLabel();
                htmlLabel2.Text = MainPost[index].Co_Financing + StyleElement;
                htmlLabel2.FontFamily = Device.RuntimePlatform == Device.iOS ? "SF-Pro-Text-Light" : Device.RuntimePlatform == Device.Android ? "Roboto-Light.ttf#Roboto-Light" : "Assets/Fonts/Roboto-Light.ttf#Roboto-Light";
                htmlLabel2.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));

                financeSize.Children.Add(htmlLabel2);


            }
            else
            {
                coFinanceHeading.IsVisible = false;
                coFinanceHeading.HeightRequest = 0;
                financeSize.HeightRequest = 0;
            }





            // Notes are always rendered. When they are null, the target container was hidden
            // earlier.
            var htmlLabel3 = new HtmlLabel();
            htmlLabel3.Text = MainPost[index].Notes + StyleElement;
            htmlLabel3.FontFamily = Device.RuntimePlatform == Device.iOS ? "SF-Pro-Text-Light" : Device.RuntimePlatform == Device.Android ? "Roboto-Light.ttf#Roboto-Light" : "Assets/Fonts/Roboto-Light.ttf#Roboto-Light";
            htmlLabel3.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));

            notesSize.Children.Add(htmlLabel3);


            // Fills the carousel from Image_Url, or collapses it when that list is null or empty.
            BindSlider(MainPost[index]);


            // Every entry but the last gets a trailing ", ", so ["a.com", "b.com"] gives the
            // labels "a.com, " and "b.com".
            if (MainPost[index].Url != null)
            {
                int i = 0;
                foreach (var contact in MainPost[index].Url)
                {
                    // Each pass copies the entry into its own local, so each tap handler opens its
                    // own address.
                    var webcontact = contact;
                    var contactLabel = contact + ", ";


                    if (i == MainPost[index].Url.Count - 1)
                    {
                        contactLabel = contact;
                    }

                    Label WebLabel = new Label
                    {
                        TextColor = Color.FromHex("#58327D"),
                        TextDecorations = TextDecorations.Underline,
                        FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                        Text = contactLabel,
                        VerticalOptions = LayoutOptions.Center,
                        FontFamily = Device.RuntimePlatform == Device.iOS ? "SF-Pro-Text-Light" : Device.RuntimePlatform == Device.Android ? "Roboto-Light.ttf#Roboto-Light" : "Assets/Fonts/Roboto-Light.ttf#Roboto-Light",


                    };
                    var tapGestureRecognizer = new TapGestureRecognizer();
                    tapGestureRecognizer.Tapped += (s, e) =>
                    {

                        // The label text carries the comma separator, but the URI is built from
                        // the bare entry, so a non-absolute entry will fail to parse here.
                        Device.OpenUri(new Uri(webcontact)); // Uri object

                    };
                    WebLabel.GestureRecognizers.Add(tapGestureRecognizer);
                    Websites.Children.Add(WebLabel);
                    i++;
                }

            }
            // Same comma rule as the links. A tap opens a "tel:" URI, so "123" becomes "tel:123".
            if (MainPost[index].Telephone != null)
            {
                int i = 0;
                foreach (var contact in MainPost[index].Telephone)
                {
                    var telcontact = contact;
                    var contactLabel = contact + ", ";


                    if (i == MainPost[index].Telephone.Count - 1)
                    {
                        contactLabel = contact;
                    }

                    Label phoneLabel = new Label
                    {
                        TextColor = Color.FromHex("#58327D"),
                        FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                        Text = contactLabel,
                        VerticalOptions = LayoutOptions.Center,
                        FontFamily = Device.RuntimePlatform == Device.iOS ? "SF-Pro-Text-Light" : Device.RuntimePlatform == Device.Android ? "Roboto-Light.ttf#Roboto-Light" : "Assets/Fonts/Roboto-Light.ttf#Roboto-Light",


                    };
                    var tapGestureRecognizer = new TapGestureRecognizer();
                    tapGestureRecognizer.Tapped += (s, e) => {

                        // Uses the per-iteration copy of the number, so each label dials its own
                        // entry.
                        Device.OpenUri(new Uri("tel:" + telcontact)); // Uri object
                    };
                    phoneLabel.GestureRecognizers.Add(tapGestureRecognizer);
                    ContactNumbers.Children.Add(phoneLabel);
                    i++;
                }

            }

            // Same comma rule. A tap opens a "mailto:" URI with a fixed subject and body appended
            // as query parameters.
            if (MainPost[index].Email != null)
            {
                int i = 0;
                foreach (var contact in MainPost[index].Email)
                {
                    var mailid = contact;
                    var contactLabel = contact + ", ";


                    if (i == MainPost[index].Email.Count - 1)
                    {
                        contactLabel = contact;
                    }

                    Label emailLabel = new Label
                    {
                        TextColor = Color.FromHex("#58327D"),
                        FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                        Text = contactLabel,
                        VerticalOptions = LayoutOptions.Center,

                    };
                    var tapGestureRecognizer = new TapGestureRecognizer();
                    tapGestureRecognizer.Tapped += async (s, e) => {

                        Device.OpenUri(new Uri("mailto:" + mailid + "?subject= Email Title" + "&body=Your email body")); // Uri object

                    };

                    emailLabel.FontFamily = Device.RuntimePlatform == Device.iOS ? "SF-Pro-Text-Light" : Device.RuntimePlatform == Device.Android ? "Roboto-Light.ttf#Roboto-Light" : "Assets/Fonts/Roboto-Light.ttf#Roboto-Light";
                    emailLabel.GestureRecognizers.Add(tapGestureRecognizer);
                    ContactEmails.Children.Add(emailLabel);
                    i++;
                }

            }

            // Line break used to put budget and address entries on separate lines.
            var fullTagString = "\r\n";

            // Repeats the budget decision made above with the same separator, so the result
            // matches the earlier branch.
            if (MainPost[index].Budget == null || MainPost[index].Budget.Count == 0)
            {
                budgetHeading.IsVisible = false;
                budgetHeading.HeightRequest = 0;
                budget.HeightRequest = 0;
            }
            else
            {
                budget.Text = string.Join(fullTagString, MainPost[index].Budget);
            }

            // Address was checked only for an empty count; its entries are joined one per line.
            address.Text = string.Join(fullTagString, MainPost[index].Address);


            // Screens wider than 760 get larger headings. This runs after the title sizing above,
            // so it overrides the size picked for long titles.
            var screenSize = CrossScreen.Current.Size;

            if (screenSize.Width > 760)
            {
                // Set before the interest loop below so the icons pick up the larger size.
                h = 60;
                title.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
                subscribe.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
                subscribe.WidthRequest = 300;
                descriptionHeading.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                budgetHeading.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                coFinanceHeading.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                notesHeading.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
                contactHeading.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                relatedHeading.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            }


            // The back arrow is wider on tablets.
            if (Device.Idiom == TargetIdiom.Tablet)

                backarrow.WidthRequest = 60;
            else
                backarrow.WidthRequest = 40;

            // The play button and video view are hidden; the video is offered only through the
            // tappable link label.
            PlayButton.IsVisible = false;
            Video_View.IsVisible = false;

            // Created before the subscription block below, because CreateTagList clears and
            // refills this list.
            RegisteredTags = new List<string>();

            // Without a connection no subscription request can run, so the button is hidden.
            if (!CrossConnectivity.Current.IsConnected)
            {
                subscribe.IsVisible = false;
            }
            // The app stores its language under "CYVOVAN_Language". Only "en" and "mt" replace the
            // button's translated text.
            var language = (string)Application.Current.Properties["CYVOVAN_Language"];

            if (language == "en")
            {

                subscribe.Text = "SUBSCRIBE";
            }
            else if (language == "mt")
            {
                subscribe.Text = "ABBONA";

            }


            // The device ID file is read whether or not the device is online.
            string SubcriberPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MyDeviceID.txt");

            if (File.Exists(SubcriberPath))
            {
                SubscriberID = File.ReadAllText(SubcriberPath);
            }


            if (!CrossConnectivity.Current.IsConnected)
            {

                subscribe.IsVisible = false;

            }
            else
            {
                // When online, the same file decides whether the button is shown. It is read again
                // into SubscriberID if present.
                string mydeviceId = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MyDeviceID.txt");
                // Without a stored device ID there is no subscriber of this device's own, so the
                // button is hidden.
                if (!File.Exists(mydeviceId))
                {
                    subscribe.IsVisible = false;
                }
                else
                {
                    SubscriberID = File.ReadAllText(mydeviceId);
                }

                // Subscribes.txt holds the last subscription JSON written by Checksub. When it
                // exists it drives the related-posts request, the button state and the tag list.
                // When it is missing, none of those three run.
                string SubcriberPath1 = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Subscribes.txt");

                if (File.Exists(SubcriberPath1))
                {
                    var json = File.ReadAllText(SubcriberPath1);

                    // The cached file is parsed as CheckSubscriptions, the same shape Checksub
                    // downloads.
                    var subscribedata = JsonConvert.DeserializeObject<CheckSubscriptions>(json);
                    // Not awaited, so the constructor goes on and the related labels appear once
                    // the response arrives.
                    FetchRelatedScheme();
                    // Marks the page as subscribed when eid appears among the cached event
                    // schemes.
                    IsSubscribed(subscribedata);
                    CreateTagList(subscribedata);
                }
            }


            // Each interest becomes a tile with an icon of side h. The icon's ClassId holds the
            // interest name, and tapping the icon shows that name in descname.
            if (MainPost[index].Interest.Count != 0)
            {
                for (int i = 0; i < MainPost[index].Interest.Count; i++)
                {
                    var interestName = MainPost[index].Interest[i].Name;

                    var interestTile = new StackLayout
                    {
                        Orientation = StackOrientation.Vertical,

                    };

                    // Icons are cached for 30 days, downsampled to their view size and not retried
                    // on failure.
                    var cachedImage = new CachedImage()
                    {
                        HeightRequest = h,
                        WidthRequest = h,

                        ClassId = interestName,
                        CacheDuration = TimeSpan.FromDays(30),
                        DownsampleToViewSize = true,
                        RetryCount = 0,
                        RetryDelay = 250,
                        Source = (MainPost[index].Interest[i].Image),

                    };

                    // An empty label placed under each icon in the tile.
                    var add = new Label()
                    {
                        Text = "",
                        FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    };

                    interestTile.Children.Add(cachedImage);
                    interestTile.Children.Add(add);

                    var tapGestureRecognizer = new TapGestureRecognizer();

                    tapGestureRecognizer.NumberOfTapsRequired = 1;
                    tapGestureRecognizer.Tapped += (s, e) => {

                        descname.IsVisible = true;
                        descname.Text = cachedImage.ClassId;


                    };

                    cachedImage.GestureRecognizers.Add(tapGestureRecognizer);

                    desc_holder.Children.Add(interestTile);
                    // descname is made visible as soon as any tile is added, before any tap.
                    descname.IsVisible = true;
                }
            }




            // Tapping the back arrow pops the top page from the main page's navigation stack.
            var backarrowTapped = new TapGestureRecognizer();
            backarrowTapped.Tapped += (s, e) => {
                Application.Current.MainPage.Navigation.PopAsync();
            };
            backarrow.GestureRecognizers.Add(backarrowTapped);

        }
        /// <summary>
        /// Scans the subscribed event schemes for eid and stops at the first match. For "en" or
        /// "mt" it switches the button to its unsubscribe text and sets IsIDSubscribed to 1.
        /// </summary>
        public bool IsSubscribed(CheckSubscriptions datas)
        {
            var language = (string)Application.Current.Properties["CYVOVAN_Language"];

            foreach (var id in datas.Data.Event_Scheme)
            {


                if (id == eid.ToString())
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
                    break;
                }

            }

            return false;
        }

        /// <summary>
        /// Copies Image_Url into the carousel source; a missing or empty list collapses the carousel.
        /// </summary>
        private void BindSlider(Post res)
        {
            // Copies the URLs into a new list that becomes the carousel's ItemsSource.
            List<string> ImageList = new List<string>();
            if (res.Image_Url != null && res.Image_Url.Count != 0)
            {
                foreach (var item in res.Image_Url)
                {
                    ImageList.Add(item);
                }
                carousel.ItemsSource = ImageList;
            }

            else
            {
                // Only the height is zeroed here; the null case in the constructor also clears the
                // margin and the holder.
                carousel.HeightRequest = 0;
            }
        }

        


        /// <summary>
        /// Chooses the request from IsIDSubscribed. On iOS and Android the request is awaited
        /// before the tags go to AzureRegistration. On a successful request, Checksub has already
        /// rebuilt RegisteredTags from the server, so the new list is registered. On failure the
        /// previous tags are registered again. UWP does nothing.
        /// </summary>
        private async void register_Clicked(object sender, EventArgs e)
        {
            // The same payload serves both directions: type "event_scheme", the post's ID and the
            // device's subscriber ID.
            var subscriberJson = new EventSubscription { type = "event_scheme", id = eid, subscriber_id = SubscriberID };

            if (IsIDSubscribed == 0)
            {
                var platform = Device.RuntimePlatform;
                switch (platform)
                {
                    case Device.iOS:
                        await RegisterDevice(subscriberJson);
                        DependencyService.Get<AzureRegistration>().Register(RegisteredTags);
                        break;
                    case Device.Android:

                        await RegisterDevice(subscriberJson);
                        DependencyService.Get<AzureRegistration>().Register(RegisteredTags);
                        break;
                    case Device.UWP:
                        break;
                }
            }
            else
            {
                var platform = Device.RuntimePlatform;
                switch (platform)
                {
                    case Device.iOS:
                        await UnSubscribeEvent(subscriberJson);
                        DependencyService.Get<AzureRegistration>().Register(RegisteredTags);
                        break;
                    case Device.Android:

                        await UnSubscribeEvent(subscriberJson);
                        DependencyService.Get<AzureRegistration>().Register(RegisteredTags);
                        break;
                    case Device.UWP:
                        break;
                }
            }
        }




        /// <summary>
        /// Posts the subscription and awaits the response. On success the button
        /// flips to unsubscribe; on failure the Data string from the response body becomes the
        /// alert text.
        /// </summary>
        public async Task RegisterDevice(EventSubscription data)
        {
            // A new HttpClient is created for each request.
            HttpClient client = new HttpClient();

            var content = new
            StringContent(JsonConvert.SerializeObject(data),
            Encoding.UTF8, "application/json");

            HttpResponseMessage response;
            try
            {
                // POSTs the JSON payload to the subscribers endpoint under App.ApiUrl.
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
                var responseString = await response.Content.ReadAsStringAsync();

                // On success the body is parsed and BindValues is called, but its returned text is
                // not shown.
                var results = JsonConvert.DeserializeObject<ContactViewModel>(responseString);
                 BindValues(results);

                var language = (string)Application.Current.Properties["CYVOVAN_Language"];

                if (language == "en")
                {
                    DisplayAlert("MESSAGE", "SUBSCRIBED SUCCESSFULLY", "OK");
                }
                else if (language == "mt")
                {
                    DisplayAlert("MESSAGE", "ABBONAJT", "OK");
                }


                // The flag becomes 1 for every language; only "en" and "mt" change the button
                // text.
                IsIDSubscribed = 1;

                var language1 = (string)Application.Current.Properties["CYVOVAN_Language"];

                if (language1 == "en")
                {
                    subscribe.Text = "UNSUBSCRIBE";
                }
                else if (language1 == "mt")
                {
                    subscribe.Text = "ISSEGWIX";
                    IsIDSubscribed = 1;

                }


                // Refreshes the cached subscriptions and the tag list before register_Clicked
                // passes the tags on.
                await Checksub();

            }

            else
            {
                var responseString = await response.Content.ReadAsStringAsync();

                var results = JsonConvert.DeserializeObject<ContactViewModel>(responseString);
                var text = BindValues(results);
               DisplayAlert("MESSAGE", text, "OK");

            }

        }






        /// <summary>
        /// Returns the Data string from a parsed response; RegisterDevice shows it as the failure
        /// message.
        /// </summary>
        string BindValues(ContactViewModel ResponseList)
        {
            return ResponseList.Data;
        }


        /// <summary>
        /// Sends a DELETE with the same JSON body to the subscribers endpoint.
        /// HttpClient.DeleteAsync takes no content, so the request message is built by hand.
        /// </summary>
        public async Task UnSubscribeEvent(EventSubscription data)
        {
            HttpClient client = new HttpClient();



            var httpRequestMessage = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                Content = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json"),
                RequestUri = new Uri(App.ApiUrl + "/wp-json/v1/subscribers")
            };
            HttpResponseMessage response;
            try
            {
                response = await client.SendAsync(httpRequestMessage);
            }
            catch (Exception)
            {
                // A network failure or timeout is shown, and the state and tags stay as they were.
                await DisplayAlert("Network Error", "Please check your internet connection.", "OK");
                return;
            }

            if (response.IsSuccessStatusCode)
            {
                var language = (string)Application.Current.Properties["CYVOVAN_Language"];

                if (language == "en")
                {
                    DisplayAlert("MESSAGE", "UNSUBSCRIBED SUCCESSFULLY", "OK");
                }
                else if (language == "mt")
                {
                    // Only these strings were given; they are shown as they stand.
                    DisplayAlert("MESSAĠĠ", " WAQQAFT L-AĠĠORNAMENTI", "OK");
                }

                // Resets the flag so the next tap registers again; the button text changes only
                // for "en" and "mt".
                IsIDSubscribed = 0;

                if (language == "en")
                {
                    subscribe.Text = "SUBSCRIBE";
                }
                else if (language == "mt")
                {
                    subscribe.Text = "ABBONA";

                }


                // Refreshes the cache and the tags so the registration that follows drops this
                // post's tag.
                await Checksub();
            }
            else
            {
                // Any non-success status shows a generic alert and leaves the flag and text
                // unchanged.
                DisplayAlert("Message", "error", "Ok");
            }
        }




        /// <summary>
        /// GETs the related posts, for example ApiUrl + "/wp-json/v1/events-schemes/42/related"
        /// when eid is "42". Non-null Data shows and fills the section, and null Data collapses it.
        /// Returns the parsed model, or null on a non-success status.
        /// </summary>
        public async Task<RelatedDataModel> FetchRelatedScheme()
        {


            var url = App.ApiUrl + "/wp-json/v1/events-schemes/" + eid + "/related";


            HttpClient client = new HttpClient();
            HttpResponseMessage response = await client.GetAsync(url);
            if (response.IsSuccessStatusCode)
            {
                var content = await response.Content.ReadAsStringAsync();
                var items = JsonConvert.DeserializeObject<RelatedDataModel>(content);

                if(items.Data!=null)
                {
                    relatedHeading.IsVisible = true;  
                    relateddatas.IsVisible = true;
                    BindRelatedScheme(items);
                }
                else
                {
                    relatedHeading.IsVisible = false;
                    relatedHeading.HeightRequest = 0;
                    relateddatas.IsVisible = false;
                    relateddatas.HeightRequest = 0;
                }

                return items;

            }
            else
            {
                return null;
            }

        }



        /// <summary>
        /// Adds one label per related item. Titles "A", "B", "C" give "A,", "B," and "C", and each
        /// label's ClassId holds its position.
        /// </summary>
        public void BindRelatedScheme(RelatedDataModel result)
        {
            string text;
            int i = 0;
            foreach (var data in result.Data)
            {

                if (i < result.Data.Count - 1)
                {
                    text = data.Title + ",";
                }
                else
                {
                    text = data.Title;
                }

                var relatedDataLable = new Label
                {
                    Margin = new Thickness(0, 0, 2.5, 0),
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    Text = text,
                    TextColor = Color.FromRgb(175, 150, 193),
                    ClassId = i.ToString()
                };

                var tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.Tapped += async (s, e) => {

                   var classid = relatedDataLable.ClassId;
                    // Turns the stored position back into an index and opens a new page with
                    // result.Data as its post list, so the new page can follow its own related
                    // posts.
                    int index = Int32.Parse(classid);
                    await this.Navigation.PushAsync(new PostDescriptionPage(index, result.Data));

                };
                relatedDataLable.GestureRecognizers.Add(tapGestureRecognizer);

               

                relateddatas.Children.Add(relatedDataLable);
                i++;
            }

        }

        /// <summary>
        /// Fetches the current subscriptions for SubscriberID. On success it rebuilds
        /// RegisteredTags and overwrites Subscribes.txt with the raw response for the next page to
        /// read. A network error or a non-success status leaves both unchanged.
        /// </summary>
        public async Task<CheckSubscriptions> Checksub()
        {
            var url = App.ApiUrl + "/wp-json/v1/subscribers/" + SubscriberID;


            HttpClient client = new HttpClient();
            HttpResponseMessage response;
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
                var responseString = await response.Content.ReadAsStringAsync();

                var results = JsonConvert.DeserializeObject<CheckSubscriptions>(responseString);


                CreateTagList(results);



                string path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Subscribes.txt");
                // Stores the response exactly as received, so the constructor can parse it with
                // the same type.
                System.IO.File.WriteAllText(path, responseString);

                return null;

            }

            else
            {
                return null;
            }





        }

        /// <summary>
        /// Clears RegisteredTags first so repeated calls do not add duplicates, then prefixes each
        /// ID by kind. Area 5, scheme 12 and category 3 give "area_interest_5", "event_scheme_12"
        /// and "category_3".
        /// </summary>
        public List<string> CreateTagList(CheckSubscriptions data)
        {
            RegisteredTags.Clear();

            foreach (var tag in data.Data.Area_Interest)
            {

                RegisteredTags.Add("area_interest_" + tag);
            }

            foreach (var tag in data.Data.Event_Scheme)
            {

                RegisteredTags.Add("event_scheme_" + tag);
            }

            foreach (var tag in data.Data.Category)
            {

                RegisteredTags.Add("category_" + tag);
            }
            return null;
        }

    }
}
