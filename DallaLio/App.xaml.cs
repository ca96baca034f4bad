/*
 * Picks the app's first page, wrapped in a NavigationPage, from the runtime platform. On iOS the
 * choice rests only on whether a marker file exists in local application data. On Android and UWP
 * the shallNavigate flag decides between the main page and a notification details page built from
 * the given title and data. On any other platform MainPage is left unassigned. ApiUrl reads the
 * environment variable again on every access, so a change takes effect on the next read.
 */
using System;
using System.IO;
using DallaLio.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaLio
{
    public partial class App : Application
    {
        /// <summary>
        /// Base address of the portal's web API; the environment variable DALLALIO_API_URL points
        /// it elsewhere.
        /// </summary>
        public static string ApiUrl => Environment.GetEnvironmentVariable("DALLALIO_API_URL") ?? "https://portal.example";

        /// <summary>
        /// ntitle and ndata are used only when shallNavigate is true on Android or UWP; iOS ignores
        /// all three arguments.
        /// </summary>
        public App(string ntitle, string ndata, bool shallNavigate)
        {
            InitializeComponent();

            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    var docFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

                    // Only the file's existence is checked, not its contents, so even an empty
                    // file leads to DefaultHomePage.
                    if (File.Exists(Path.Combine(docFolder, "EnCategoriesAndFilters.txt")))
                    {
                        MainPage = new NavigationPage(new DefaultHomePage());

                    }
                    else
                    {
                        MainPage = new NavigationPage(new EntryPage());
                    }
                    break;
                case Device.Android:

                    if (!shallNavigate)
                    {
                        MainPage =
                        new NavigationPage(new MainPage());
                    }
                    else
                    {
                        // The notification page gets the raw title and data strings as passed in,
                        // with no check for null or empty.
                        MainPage =
                        new NavigationPage(new NotificationDetailsPage(ntitle, ndata, true));
                    }
                    break;
                case Device.UWP:

                    if (!shallNavigate)
                    {
                        MainPage =
                        new NavigationPage(new MainPage());
                    }
                    else
                    {
                        MainPage =
                        new NavigationPage(new NotificationDetailsPage(ntitle, ndata, true));
                    }
                    break;
                // No page is set here, so MainPage stays unassigned on unlisted platforms.
                default:
                    break;
            }
            
        }

        protected override void OnStart()
        {
            // Handle when your app starts
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }
    }
}
