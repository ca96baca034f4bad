/*
 * Code-behind for a XAML page that loads its compiled markup and exposes a category list and an
 * orientation bindable property.
 */
using DallaLio.Models;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class FisheriesDescription : ContentPage
    {
        /// <summary>
        /// Stays null until a caller assigns it, because the constructor never creates it.
        /// </summary>
        public List<Category> CatagoryArrayList;
        /// <summary>
        /// Reads as LayoutOptions.Start until a value is set with this key.
        /// </summary>
        public static readonly BindableProperty OrientationProperty = BindableProperty.Create("Orientation", typeof(LayoutOptions), typeof(FisheriesDescription), LayoutOptions.Start);

        public FisheriesDescription()
        {
            InitializeComponent();
        }
    }
}
