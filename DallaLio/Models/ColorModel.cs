/*
 * Holds a single color, kept as a string in Color.
 */
namespace DallaLio.Models
{
    public class ColorModel
    {
        public string Color { get; set; }
    }
}
