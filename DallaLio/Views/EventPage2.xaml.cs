/*
 * Fetches a category list from the API and lays it out as a two-column grid of tappable tiles. The
 * constructor records the screen height and starts GetAPIDataAsync without awaiting it. On a
 * successful response, GetAPIDataAsync hides the loader, shows the grid and passes the
 * deserialized model to BindValues. BindValues fills CatagoryArrayList and builds one grid row per
 * pair of categories, sized from the stored height. Taps on a tile's label or image call
 * OnLabelClicked with that tile's zero-based index as a string.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Plugin.XamJam.Screen;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DallaLio.Helpers;
using DallaLio.Models;
using DallaLio.ViewModel;

namespace DallaLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventPage2 : ContentPage
	{
        public ListView ListView;
        public ListView ListView2;
        public List<Category> CatagoryArrayList;
        int columnIndex;
        Label label;
        StackLayout content;
        Image image;
        double height;
        /// <summary>
        /// The screen height is read before the fetch starts because BindValues uses it for row
        /// heights; the constructor returns while the request is still running.
        /// </summary>
        public EventPage2 ()
		{
			InitializeComponent();
            Plugin.XamJam.Screen.Abstractions.ScreenSize screenSize = CrossScreen.Current.Size;
            height = screenSize.Height;
            CatagoryArrayList = new List<Category>();
            GetAPIDataAsync();
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (s,e)=>
            {
                
            };
		}

        public void OnLabelClicked(string pi)
        {
        }

		/// <summary>
		/// The URL is built from App.ApiUrl. The method returns the deserialized model, or null if
		/// the request throws or the status code is not a success.
		/// </summary>
		public async Task<CategoryViewModel> GetAPIDataAsync()
		{
            var baseUrl = App.ApiUrl + "/wp-json/wp/v2/events_schemes/categories";
			var httpClient = new HttpClient();
			HttpResponseMessage response;
			try
			{
				response = await httpClient.GetAsync(baseUrl);
			}
			catch (Exception)
			{
				// The constructor does not await this call, so a network failure is shown here.
				await DisplayAlert("Network Error", "Please check your internet connection.", "OK");
				return null;
			}

			if (response.IsSuccessStatusCode)
			{
				var result = JsonConvert.DeserializeObject<CategoryViewModel>(await response.Content.ReadAsStringAsync());
                // The loader is hidden and the grid revealed only on this success path.
                loader.IsVisible = false;
                gridLayout.IsVisible = true;
				BindValues(result);
                return result;
			}

			return null;
		}

        /// <summary>
        /// Each call adds two columns and new rows, so the layout assumes a single call per page.
        /// </summary>
        private void BindValues(CategoryViewModel catagoryList)
        {
            foreach (var catagory in catagoryList.Data)
            {
                CatagoryArrayList.Add(new Category() { Name = catagory.Name, ImageSource = catagory.Image, ID = 1 });
            }

            gridLayout.BackgroundColor = Color.White;

            gridLayout.ColumnDefinitions.Add(new ColumnDefinition { });
            gridLayout.ColumnDefinitions.Add(new ColumnDefinition { });

            // Two tiles per row, rounded up: 5 categories give Ceiling(2.5) = 3 rows.
            int rowsCount = (int)Math.Ceiling((double)CatagoryArrayList.Count / 2);

            for (int i = 0; i < rowsCount; i++)
            {
                // Each row is a fixed quarter of the screen height, so about four rows fit on
                // screen.
                gridLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(height/4, GridUnitType.Absolute) });
            }

            int count = 0;
            for (int i = 0; i < rowsCount; i++)
            {
                for (columnIndex = 0; columnIndex < 2; columnIndex++)
                {
                    // This guard leaves the second cell of the last row blank when the count is
                    // odd. With 5 categories, row 2 column 1 is skipped.
                    if (count < CatagoryArrayList.Count){
                        var catagory = CatagoryArrayList[count];
                        var newid = count.ToString();
                        label = new Label
                        {
                            ClassId = newid,
                            Text = catagory.Name,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            BackgroundColor = Color.FromRgb(175, 150, 193),
                            TextColor = Color.White
                        };

                        image = new Image
                        {
                            ClassId = newid,
                            Margin = new Thickness(0, 15, 0, 0),
                            Source = catagory.ImageSource,
                            HeightRequest = 50,
                            MinimumHeightRequest = 50,
                            VerticalOptions = LayoutOptions.Center,
                            HorizontalOptions = LayoutOptions.Center,
                            Aspect = Aspect.AspectFill,
                        };
                        
                        count++;
                        // label is a field reassigned on every iteration, so its ClassId is copied
                        // into a local. That way each tap closure keeps its own index.
                        var classID = label.ClassId;
                        content = new StackLayout
                        {
                            Padding = new Thickness(20,10,0,0),
                            BackgroundColor = Color.FromRgb(175, 150, 193)
                        };
                        content.Children.Add(label);
                            label.GestureRecognizers.Add(new TapGestureRecognizer((view) =>
                        {
                            OnLabelClicked(classID);
                        }));

                            image.GestureRecognizers.Add(new TapGestureRecognizer((view) =>
                        {
                            OnLabelClicked(classID);
                        }));

                        gridLayout.Children.Add(content, columnIndex, i);
                        // The image goes into the same cell after the StackLayout, so it is drawn
                        // on top of the label's background.
                        gridLayout.Children.Add(image, columnIndex, i);
                    }
                }
            }
        }
    }
}
