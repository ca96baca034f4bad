/*
 * Fetches the unread notification count for the subscriber id saved in MyDeviceID.txt. It blocks
 * on the HTTP call and gives 0 when that file is missing or the request does not succeed.
 */
using System;
using System.IO;
using System.Net.Http;
using Newtonsoft.Json;
using DallaLio.ViewModel;

namespace DallaLio.Helpers
{
    /// <summary>
    /// Reads this subscriber's unread notification count from the API; 0 when it can't be had.
    /// </summary>
    public class UnreadNotificationCount
    {
        public int CountNotifications()
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MyDeviceID.txt");
            if (!File.Exists(path))
                return 0;

            var url = App.ApiUrl + "/wp-json/v1/subscribers/" + File.ReadAllText(path) + "/unread-count";
            var response = new HttpClient().GetAsync(url).Result;
            if (!response.IsSuccessStatusCode)
                return 0;

            var result = JsonConvert.DeserializeObject<NotificationCountDataModel>(response.Content.ReadAsStringAsync().Result);
            int count;
            // A Data value that is not an integer leaves count at 0, because TryParse sets its out
            // argument to 0 when it fails.
            int.TryParse(result.Data, out count);
            return count;
        }
    }
}
