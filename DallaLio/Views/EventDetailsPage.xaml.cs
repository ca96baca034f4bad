/*
 * Builds a detail view for the post at the given index: an uppercased title that may be shortened,
 * header sizing that depends on phone or tablet, a row of cached interest images, a carousel of
 * the post's image URLs, and a back arrow that pops navigation. All work happens in the
 * constructor, with BindSlider filling the carousel.
 */
using FFImageLoading.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using DallaLio.Helpers;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventDetailsPage : ContentPage
    {

        int indexer;
        string SubscriberID;
        int IsIDSubscribed;
        string eid;
        /// <summary>
        /// Side length of each interest image: 40 on tablets, raised to 60 on other idioms, so the
        /// idiom check must run before the image loop reads it.
        /// </summary>
        double h = 40;
        List<string> RegisteredTags;
        public EventDetailsPage(int index,List<Models.Post> PostChild)
        {
            InitializeComponent();
            var posts = PostChild;
            indexer = index;
            eid = posts[indexer].ID.ToString();

            // Titles of 32 or more characters keep their first 29 plus "...", so a 40-character
            // title shows as 32 characters; titles of 30 or 31 characters stay whole.
            if (posts[indexer].Title.ToCharArray().Count() >= 32)
            {
                string str = posts[indexer].Title.Substring(0, 29) + "...";
                title.Text = str.ToUpper();
            }
            else
            {
                title.Text = posts[indexer].Title.ToUpper();
            }



            if (Device.Idiom == TargetIdiom.Tablet)
            {
                backarrow.WidthRequest = 60;
            
            }
            else
            {
                backarrow.WidthRequest = 40;
                h = 60;
                title.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));

                // Uses the full title length, so any phone title over 15 characters gets the Small
                // font, truncated or not.
                if(posts[indexer].Title.ToCharArray().Count()> 15)
                {
                    title.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                }

            }


            if (posts[indexer].Interest.Count != 0)
            {
                for (int i = 0; i < posts[indexer].Interest.Count; i++)
                {
                    // Each image is cached for 30 days, downsampled to its square box, and not
                    // retried on failure.
                    CachedImage img = new CachedImage()
                    {
                        HeightRequest = h,
                        WidthRequest = h,
                        CacheDuration = TimeSpan.FromDays(30),
                        DownsampleToViewSize = true,
                        RetryCount = 0,
                        RetryDelay = 250,

                        Source = posts[indexer].Interest[i].Image

                    };


                    desc_holder.Children.Add(img);

                }

            }
            else
            {
                // With no interests, the scroll view and holder are both collapsed and hidden so
                // they take no space.
                descScroll.HeightRequest = 0;
                descScroll.IsVisible = false;
                desc_holder.HeightRequest = 0;
                desc_holder.IsVisible = false;
            }

            if (posts[indexer].Image_Url != null)
            {
                BindSlider(posts[indexer]);
            }
            else
            {
                // Heights are zeroed, but the carousel stays visible.
                carouselHolder.HeightRequest = 0;
                carousel.HeightRequest = 0;

            }


            var goTOBack = new TapGestureRecognizer();
            goTOBack.Tapped += (s, e) =>
            {
                
                     // Pops from the application's main page navigation, and the returned task is
                     // not awaited.
                     Application.Current.MainPage.Navigation.PopAsync();
                
            };
            backarrow.GestureRecognizers.Add(goTOBack);
        }

        void BindSlider(Models.Post res)
        {
            // Copies the URLs into a new list, which becomes the carousel's ItemsSource.
            List<string> car_images = new List<string>();
            foreach (var item in res.Image_Url)
            {
                car_images.Add(item);
            }
            carousel.ItemsSource = car_images;

        }



    }
}
