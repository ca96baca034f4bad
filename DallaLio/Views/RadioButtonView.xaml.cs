/*
 * Acts as a two-option radio group built from images: tapping an option shows its checked image,
 * swaps the other to its unchecked image, and stores the tapped option's label text in
 * SelectedRadioValue for callers to read.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DallaLio.Helpers;

namespace DallaLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RadioButtonView : ContentView
    {
        public string SelectedRadioValue { get; set; }
        /// <summary>
        /// These flags record which image is shown checked; both start true, so the first tap on
        /// either option always resets the other option's image.
        /// </summary>
        bool contactradio, feedbackradio;
        public RadioButtonView()
        {
           InitializeComponent();
            contactradio = true;
            feedbackradio = true;
            // Contact starts checked in the XAML, so the default is its translated label. This
            // must follow InitializeComponent, which creates contactLabel.
            SelectedRadioValue = contactLabel.Text;
        }
        void OnContactTapped(object sender, EventArgs e)
        {
            contactradio = true;
            contact.Source = "radiobtnchk.png";
            SelectedRadioValue = contactLabel.Text;
            if (feedbackradio.Equals(true))
            {
                feedback.Source = "radiobtnunchk.png";
                feedbackradio = false;
            }
        }

        /// <summary>
        /// Mirrors OnContactTapped with the two options' roles swapped.
        /// </summary>
        void OnFeedbackTapped(object sender, EventArgs e)
        {
            feedbackradio = true;
            feedback.Source = "radiobtnchk.png";
            SelectedRadioValue = feedbackLabel.Text;
            if (contactradio.Equals(true))
            {
                contact.Source = "radiobtnunchk.png";
                contactradio = false;
            }
        }
    }
}
