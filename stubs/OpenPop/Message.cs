// Stand-in for OpenPop.NET's parsed message, which NuGet does not serve: only the members that
// Mail.MailAuto calls, handing on to MimeKit's parser.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MimeKit;

namespace OpenPop.Mime
{
    public class Message
    {
        private readonly MimeMessage message;

        public MessageHeader Headers { get; }

        internal Message(MimeMessage message)
        {
            this.message = message;
            Headers = new MessageHeader(message);
        }

        public MessagePart FindFirstPlainTextVersion()
        {
            return FindFirstBody(true);
        }

        public MessagePart FindFirstHtmlVersion()
        {
            return FindFirstBody(false);
        }

        public List<MessagePart> FindAllAttachments()
        {
            return message.Attachments.OfType<MimePart>().Select(part => new MessagePart(part)).ToList();
        }

        private MessagePart FindFirstBody(bool plain)
        {
            TextPart body = message.BodyParts.OfType<TextPart>().FirstOrDefault(part => !part.IsAttachment && (plain ? part.IsPlain : part.IsHtml));
            return body == null ? null : new MessagePart(body);
        }
    }

    public class MessagePart
    {
        private readonly MimePart part;

        internal MessagePart(MimePart part)
        {
            this.part = part;
        }

        public string FileName
        {
            get { return part.FileName; }
        }

        public string GetBodyAsText()
        {
            return ((TextPart)part).Text;
        }

        public void Save(FileInfo file)
        {
            using (FileStream stream = file.Create())
            {
                part.Content.DecodeTo(stream);
            }
        }
    }

    public class MessageHeader
    {
        internal MessageHeader(MimeMessage message)
        {
            Subject = message.Subject;
            // A message with no From makes First throw in this stub, where OpenPop.NET gives a
            // null From.
            From = new RfcMailAddress(message.From.Mailboxes.First());
            Date = message.Headers[HeaderId.Date];
        }

        public string Subject { get; }

        public RfcMailAddress From { get; }

        // The Date header as the message gives it.
        public string Date { get; }
    }

    public class RfcMailAddress
    {
        internal RfcMailAddress(MailboxAddress mailbox)
        {
            DisplayName = mailbox.Name ?? "";
            Address = mailbox.Address;
            // An address that System.Net.Mail cannot parse throws here, where OpenPop.NET leaves
            // MailAddress null.
            MailAddress = new System.Net.Mail.MailAddress(mailbox.Address);
        }

        // "" where the address has no display name.
        public string DisplayName { get; }

        public string Address { get; }

        public System.Net.Mail.MailAddress MailAddress { get; }
    }
}
