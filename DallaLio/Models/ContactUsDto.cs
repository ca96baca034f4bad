namespace DallaLio.Models
{
    /// <summary>
    /// Body of the contact form request.
    /// </summary>
    public class ContactUsDto
    {
        public string fullname { get; set; }

        public string email { get; set; }

        public string message_type { get; set; }

        public string subject { get; set; }

        public string message { get; set; }
    }
}
