// Stand-in for the Plugin.Connectivity plugin: answers the stand-in device's connection state,
// which the device sets (connected unless switched off).
namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static Connectivity Current { get; } = new Connectivity();
    }

    public class Connectivity
    {
        public bool IsConnected { get; set; } = true;
    }
}
