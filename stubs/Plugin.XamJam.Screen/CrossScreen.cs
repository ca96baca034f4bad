// Stand-in for the Plugin.XamJam.Screen plugin: the stand-in device's screen size, which the
// device sets.
using Plugin.XamJam.Screen.Abstractions;

namespace Plugin.XamJam.Screen
{
    public static class CrossScreen
    {
        public static Screen Current { get; } = new Screen();
    }

    public class Screen
    {
        public ScreenSize Size { get; set; } = new ScreenSize(360, 640);
    }
}

namespace Plugin.XamJam.Screen.Abstractions
{
    public struct ScreenSize
    {
        public ScreenSize(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public double Width { get; }

        public double Height { get; }
    }
}
