using System.Collections.Generic;
using Xamarin.Forms;

namespace DallaLio.Models
{
    /// <summary>
    /// An area of interest as a tile of the filter strip.
    /// </summary>
    public class Filter
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public ImageSource ImageUrl { get; set; }

        public List<Post> Posts { get; set; }
    }
}
