namespace DallaLio.Models
{
    /// <summary>
    /// One row of a post list: IndexId is the post's position in the list the page was given.
    /// </summary>
    public class SubcategoryModel
    {
        public string Icon { get; set; }

        public string Title { get; set; }

        public string Icon1 { get; set; }

        public string Icon2 { get; set; }

        public string Icon3 { get; set; }

        public int IndexId { get; set; }
    }
}
