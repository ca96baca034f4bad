using System;

namespace DallaLio.Models
{
    /// <summary>
    /// One row of the notifications list; Indexer is its position in that list.
    /// </summary>
    public class ListNotificationsModel
    {
        public int ID { get; set; }

        public string Post_Title { get; set; }

        public string Meta_Value { get; set; }

        public DateTime Date { get; set; }

        public string Is_Read { get; set; }

        public int Indexer { get; set; }
    }
}
