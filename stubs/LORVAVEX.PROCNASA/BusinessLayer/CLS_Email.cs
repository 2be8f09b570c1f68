// Stand-in for PROCNASA's mail helper, on System.Net.Mail.
using System.Collections.Generic;
using System.Net;
using System.Net.Mail;
using System.Text;

namespace LORVAVEX.PROCNASA.BusinessLayer
{
    public static class CLS_Email
    {
        public static void SendEmailMessage(string server, int port, string user, string password, string sender, string displayFrom,
            List<string> to, string subject, string body, bool highPriority, bool isBodyHtml, List<string> attachments, bool ssl, List<string> cc)
        {
            using (var message = new MailMessage { From = new MailAddress(sender, displayFrom), Subject = subject, Body = body, IsBodyHtml = isBodyHtml, BodyEncoding = Encoding.UTF8, SubjectEncoding = Encoding.UTF8 })
            {
                if (highPriority) message.Priority = MailPriority.High;
                foreach (string address in to) if (!string.IsNullOrWhiteSpace(address)) message.To.Add(address.Trim());
                if (cc != null) foreach (string address in cc) if (!string.IsNullOrWhiteSpace(address)) message.CC.Add(address.Trim());
                if (attachments != null) foreach (string file in attachments) message.Attachments.Add(new Attachment(file));
                using (var client = new SmtpClient(server, port) { EnableSsl = ssl, Credentials = new NetworkCredential(user, password) })
                    client.Send(message);
            }
        }
    }
}
