// Stand-in for OpenPop.NET's POP3 client, which NuGet does not serve: only the members that
// Mail.MailAuto calls, handing on to MailKit's Pop3Client.
using System;
using OpenPop.Mime;

namespace OpenPop.Pop3
{
    public class Pop3Client : IDisposable
    {
        private readonly MailKit.Net.Pop3.Pop3Client client = new MailKit.Net.Pop3.Pop3Client();

        public void Connect(string hostname, int port, bool useSsl)
        {
            client.Connect(hostname, port, useSsl);
        }

        public void Authenticate(string username, string password)
        {
            client.Authenticate(username, password);
        }

        public int GetMessageCount()
        {
            return client.Count;
        }

        // Messages are numbered from 1, the oldest, to GetMessageCount(), the newest.
        public Message GetMessage(int messageNumber)
        {
            return new Message(client.GetMessage(messageNumber - 1));
        }

        public void Dispose()
        {
            if (client.IsConnected)
            {
                client.Disconnect(true);
            }
            client.Dispose();
        }
    }
}
