/*
 * Sends one mail with optional attachments, configured entirely from appSettings: it uses the
 * pickup directory when one is set, otherwise the SMTP host.
 */
using System;
using System.Configuration;
using System.Net;
using System.Net.Mail;

namespace POPsAPI.Senders
{
    // 메일 발송 (System.Net.Mail). appSettings: SmtpFrom, 그리고 SmtpPickupDirectory (파일로 떨굼) 또는
    // SmtpHost / SmtpPort / SmtpUser / SmtpPassword / SmtpEnableSsl (SMTP 서버).
    public static class EmailSender
    {
        private static string Setting(string key)
        {
            // Missing keys become "", so every check below compares with "".
            return ConfigurationManager.AppSettings[key] ?? "";
        }

        public static bool CanSendEmail
        {
            // Needs a sender and at least one delivery target; Send throws when this is false.
            get { return Setting("SmtpFrom") != "" && (Setting("SmtpPickupDirectory") != "" || Setting("SmtpHost") != ""); }
        }

        public static void Send(string subject, string to, string[] attachments, string body)
        {
            if (!CanSendEmail)
                throw new Exception("Email Server does not Configured");

            using (MailMessage mail = new MailMessage(Setting("SmtpFrom"), to, subject, body))
            using (SmtpClient smtp = new SmtpClient())
            {
                // A null attachments array sends the mail without attachments.
                foreach (string file in attachments ?? new string[0])
                    mail.Attachments.Add(new Attachment(file));

                // When both are set, the pickup directory wins and the SMTP settings are ignored.
                if (Setting("SmtpPickupDirectory") != "")
                {
                    smtp.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
                    smtp.PickupDirectoryLocation = Setting("SmtpPickupDirectory");
                }
                else
                {
                    int port;
                    smtp.Host = Setting("SmtpHost");
                    // Port 25 is used when SmtpPort is missing or not a number.
                    smtp.Port = int.TryParse(Setting("SmtpPort"), out port) ? port : 25;
                    // Only the text true, in any letter case, turns SSL on.
                    smtp.EnableSsl = string.Equals(Setting("SmtpEnableSsl"), "true", StringComparison.OrdinalIgnoreCase);
                    // Credentials are set only when a user name is given; the password may be
                    // empty.
                    if (Setting("SmtpUser") != "")
                        smtp.Credentials = new NetworkCredential(Setting("SmtpUser"), Setting("SmtpPassword"));
                }
                // The using blocks dispose the message, its attachments and the client, whether
                // sending succeeds or fails.
                smtp.Send(mail);
            }
        }
    }
}
