/*
 * A contact form page that validates the user's input and posts it to a contact endpoint. The
 * constructor clears the four entry fields, sizes the title and back arrow by screen width and
 * device idiom, and makes a tap on the back arrow pop the page. Button_Clicked checks the fields,
 * builds a ContactUsDto that includes the selected radio value, and awaits SaveContact, which
 * sends the DTO as JSON to App.ApiUrl plus the contact path. On success the response's Data text
 * is shown and the fields go back to null, which Button_Clicked's null checks rely on.
 */
using System;
using DallaLio.Models;
using DallaLio.ViewModel;
using System.Net.Http;
using Newtonsoft.Json;
using System.Text;
using Plugin.XamJam.Screen;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactUs : ContentPage
    {
        public ContactUs()
        {
            InitializeComponent();
            // The fields start as null so that Button_Clicked rejects any entry the user never
            // typed into.
            FullName.Text = null;
            Email.Text = null;
            MessageSubject.Text = null;
            MessageBody.Text = null;

            var size = CrossScreen.Current.Size;
            // A width above 760 units gives a Large title: 800 gives Large, and exactly 760 gives
            // Medium.
            if (size.Width > 760)
            {
                pgtitle.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
            }
            else 
            {
                pgtitle.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            }
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                // Tablets get a wider tap target for the back arrow: 60 rather than 40.
                backarrow.WidthRequest = 60;
            }
            else
            {
                backarrow.WidthRequest = 40;
            }

            var BackImg_tap = new TapGestureRecognizer();
            // The returned navigation task is not awaited, so the handler returns at once.
            BackImg_tap.Tapped += (s, e) => {
                // handle the tap
                Application.Current.MainPage.Navigation.PopAsync();
            };
            backarrow.GestureRecognizers.Add(BackImg_tap);
        }

        async void  Button_Clicked(object sender, EventArgs e)  
        {
            // Any null field stops the submit with an alert before the email is checked.
            if (FullName.Text == null || Email.Text == null || MessageSubject.Text == null || MessageBody.Text == null )
            {
                DisplayAlert("ERROR", "Please enter valid data properly", "Ok"); 
                return;
            }
            else if (Email.Text.Length < 7)
            {
                DisplayAlert("INVALID EMAIL !", "Please enter a valid email address", "Ok");
                return;
            }
            else
            {
                var check_at_sign = Email.Text.Contains("@");
                var check_dot = Email.Text.Contains(".");
                if (check_at_sign == false || check_dot == false)
                {
                    DisplayAlert("INVALID EMAIL !", "Please enter a valid email address", "Ok");
                    return;
                }
            }


            ContactUsDto contactUs = new ContactUsDto();
            contactUs.fullname = FullName.Text;
            contactUs.email = Email.Text;
            // The message type comes from the radio group's selected value.
            contactUs.message_type = rBtn.SelectedRadioValue;
            contactUs.subject = MessageSubject.Text;
            contactUs.message = MessageBody.Text;

            await SaveContact(contactUs);
            
        }


        public async System.Threading.Tasks.Task SaveContact(ContactUsDto data)
        {
            HttpClient client = new HttpClient();
            
            var output = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");

            // A network failure or a non-success status tells the user that the message was not
            // sent, and the form keeps the input.
            System.Net.Http.HttpResponseMessage response;
            try
            {
                response = await client.PostAsync(App.ApiUrl + "/wp-json/v1/contact", output);
            }
            catch (Exception)
            {
                await DisplayAlert("Network Error", "Please check your internet connection.", "OK");
                return;
            }



            if (response.IsSuccessStatusCode)
            {
                var content = await response.Content.ReadAsStringAsync();
                
                // The body is read as a ContactViewModel, and its Data string becomes the success
                // alert text.
                var contactResponse = JsonConvert.DeserializeObject<ContactViewModel>(content);

                var val = BindValues(contactResponse);

                DisplayAlert("SUCCESS", val, "Ok"); 

                // Resetting to null means the next submit needs fresh input in every field.
                FullName.Text = null;
                Email.Text = null;
                MessageSubject.Text = null;
                MessageBody.Text = null;
            }
            else
            {
                DisplayAlert("ERROR", "Your message was not sent, please try again", "Ok");
            }
        }

        private string BindValues(ContactViewModel ResponseList)
        {

            // Returns the server's Data text unchanged.
            return ResponseList.Data;

        }

    }
}
