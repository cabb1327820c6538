/*
 * Sends an HTML mail built from the Configration options, choosing the delivery mode according to
 * which options are set.
 */
using System.IO;
using System.Net;
using System.Net.Mail;
using APModels;
using Microsoft.Extensions.Options;

namespace TelleLia.Services.Mailservice
{
    public interface IEmailutilityService
    {
        void SendEmail(string To, string Subject, string Body);
    }

    /// <summary>Sends mail over SMTP; with a PickupDirectory set, each mail is written there as an .eml file.</summary>
    public class EmailutilityService : IEmailutilityService
    {
        private readonly Configration _configurations;

        public EmailutilityService(IOptions<Configration> configurations)
        {
            _configurations = configurations.Value;
        }

        public void SendEmail(string To, string Subject, string Body)
        {
            using var client = new SmtpClient(_configurations.SmtpHost, _configurations.SmtpPort);
            // A PickupDirectory takes precedence, so credentials and SSL are not set even when a
            // user name is configured.
            if (!string.IsNullOrEmpty(_configurations.PickupDirectory))
            {
                client.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
                // CreateDirectory makes the folder if it is missing, and FullName gives the
                // absolute path that PickupDirectoryLocation requires.
                client.PickupDirectoryLocation = Directory.CreateDirectory(_configurations.PickupDirectory).FullName;
            }
            else if (!string.IsNullOrEmpty(_configurations.SmtpUserName))
            {
                client.EnableSsl = true;
                client.Credentials = new NetworkCredential(_configurations.SmtpUserName, _configurations.SmtpPassword);
            }
            using var message = new MailMessage(_configurations.FromEmail, To, Subject, Body) { IsBodyHtml = true };
            client.Send(message);
        }
    }
}
