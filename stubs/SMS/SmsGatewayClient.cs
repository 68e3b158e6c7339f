// Stand-in for the SMS gateway (an outside SMS provider's send API). Nothing is sent: each message is
// appended as one tab-separated line (from, sender name, to, text with line breaks as \n) to the file
// named by appSettings "SmsOutboxFile", where a test can read it.
using System;
using System.Configuration;
using System.IO;

namespace SMSGateway
{
    public static class SmsGatewayClient
    {
        private static readonly object s_lock = new object();

        public static void Send(string from, string fromName, string to, string text)
        {
            string file = ConfigurationManager.AppSettings["SmsOutboxFile"];
            if (string.IsNullOrEmpty(file))
                throw new InvalidOperationException("SMS gateway is not configured");
            string line = string.Join("\t", from, fromName, to, (text ?? "").Replace("\r", "").Replace("\n", "\\n"));
            lock (s_lock)
                File.AppendAllText(file, line + Environment.NewLine);
        }
    }
}
