/*
 * Option classes bound in Program from configuration sections named after each class. Configration
 * feeds both the GST lookup and the mail sender.
 */
namespace APModels
{
    public class Configration
    {
        public string GSTAPIURL { get; set; }
        public string SMSURL { get; set; }
        public string SmtpHost { get; set; }
        public int SmtpPort { get; set; }
        public string SmtpUserName { get; set; }
        public string SmtpPassword { get; set; }
        public string FromEmail { get; set; }
        public string PickupDirectory { get; set; }
    }

    public class WebLinkConfiguration
    {
        public string SiteUrl { get; set; }
    }
}
