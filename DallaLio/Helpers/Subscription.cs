using System;
using System.IO;

namespace DallaLio.Helpers
{
    /// <summary>
    /// Keeps the device id as this device's subscriber id in MyDeviceID.txt, which the pages read
    /// for every subscriber request.
    /// </summary>
    public class Subscription
    {
        public string Subscribe(string deviceId)
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MyDeviceID.txt");
            File.WriteAllText(path, deviceId);
            return deviceId;
        }
    }
}
