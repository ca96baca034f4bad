namespace DallaLio.Models
{
    /// <summary>
    /// One entry of the main menu; size is a named font size such as "Small".
    /// </summary>
    public class MainMenuModel
    {
        public int Id { get; set; }

        public string Title { get; set; }

        public string Icon { get; set; }

        public string size { get; set; }
    }
}
