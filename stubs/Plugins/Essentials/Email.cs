// Stand-in for Xamarin.Essentials Email, called members only. No mail app opens: ComposeAsync
// prints "email: to <addresses> subject <subject>" through DeviceLog, the addresses joined by ", ".
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message)
        {
            List<string> to = message?.To ?? new List<string>();
            DeviceLog.Write("email: to " + string.Join(", ", to) + " subject " + message?.Subject);
            return Task.CompletedTask;
        }

        public static Task ComposeAsync(string subject, string body, params string[] to)
        {
            return ComposeAsync(new EmailMessage(subject, body, to));
        }
    }

    public class EmailMessage
    {
        public EmailMessage()
        {
        }

        public EmailMessage(string subject, string body, params string[] to)
        {
            Subject = subject;
            Body = body;
            if (to != null)
                To.AddRange(to);
        }

        public string Subject { get; set; }
        public string Body { get; set; }
        public List<string> To { get; set; } = new List<string>();
    }
}
