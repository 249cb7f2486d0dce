/*
 * Runs Mail.MailAuto through the script host against local SMTP and POP3 servers whose ports are
 * read from mail.env in the test output folder. Each test sends with Send and opens a POP3 handle
 * with Connect. It then reads message n through that handle; the tests expect number 1 to be the
 * newest message, unlike Pop3Client, where 1 is the oldest. Other tests check the error strings
 * for bad handles, numbers and paths, that a failed login leaves no POP3 connection open, and that
 * handles stay distinct across garbage collections.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using MimeKit;
using MimeKit.Utils;
using Newtonsoft.Json.Linq;
using Xunit;
using static Plugins.Tests.HostCall;

namespace Plugins.Tests
{
    // Runs against the local mail servers of stubs/mail/start; alice sends, bob reads.
    public class MailTests
    {
        /// <summary>
        /// The static fields are read once per run, and First throws if a key is missing.
        /// </summary>
        private static readonly string[] Ports = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "mail.env"));
        /// <summary>
        /// Both "SMTP_PORT=" and "POP3_PORT=" are ten characters long, so Substring(10) keeps only
        /// the number, e.g. "SMTP_PORT=1025" gives 1025.
        /// </summary>
        private static readonly int Smtp = int.Parse(Ports.First(line => line.StartsWith("SMTP_PORT=")).Substring(10));
        private static readonly int Pop3 = int.Parse(Ports.First(line => line.StartsWith("POP3_PORT=")).Substring(10));
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own temporary folder;
        /// Attachment creates it on first use.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        /// <summary>
        /// The arguments go in Send's order: server, sender, password, recipient, title, content,
        /// attachments, SMTP port.
        /// </summary>
        private static string Send(string title, string content, string attachments = "", string server = "127.0.0.1", string password = "alice-pw")
        {
            return Call("Mail.MailAuto", "Send", server, "alice@localhost", password, "bob@localhost", title, content, attachments, Smtp);
        }

        private static int Connect()
        {
            // int.Parse throws if Connect answers with an error text instead of a handle, which
            // fails the test there.
            return int.Parse(Call("Mail.MailAuto", "Connect", "127.0.0.1", "bob@localhost", "bob-pw", "pop3", Pop3));
        }

        private static int OpenPop3Connections()
        {
            // Only client-side sockets have the POP3 port as their remote port, so server-side
            // sockets are not counted.
            return IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections().Count(c => c.RemoteEndPoint.Port == Pop3 && c.State == TcpState.Established);
        }

        private string Attachment(string name, string text)
        {
            // CreateDirectory does nothing when the folder exists, so several attachments share
            // it.
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, name), text);
            return Path.Combine(folder, name);
        }

        [Fact]
        public void Version()
        {
            Assert.Equal("1.0.0.1", Call("Mail.MailAuto", "Version"));
        }

        [Fact]
        public void SendIsReadBackNewestFirst()
        {
            string older = Guid.NewGuid().ToString(), newer = Guid.NewGuid().ToString();
            Assert.Equal("true", Send(older, "first body"));
            Assert.Equal("true", Send(newer, "second body", Attachment("note.txt", "attached")));
            int mail = Connect();
            // Titles are unique GUIDs, so the order is checked even if other tests left mail in
            // bob's box.
            Assert.Equal(newer, Call("Mail.MailAuto", "GetTitle", mail, 1));
            Assert.Equal(older, Call("Mail.MailAuto", "GetTitle", mail, 2));
            // With no number, Host passes the method's default, and the newest message is
            // expected.
            Assert.Equal("second body", Call("Mail.MailAuto", "GetContent", mail));
            Assert.Equal("alice", Call("Mail.MailAuto", "GetName", mail));
            Assert.Equal("alice@localhost", Call("Mail.MailAuto", "GetAddress", mail));
            DateTimeOffset date;
            // The date must parse with MimeKit's DateUtils and lie within a minute of now either
            // way.
            Assert.True(DateUtils.TryParse(Call("Mail.MailAuto", "GetDate", mail), out date));
            Assert.InRange(DateTimeOffset.Now - date, TimeSpan.FromMinutes(-1), TimeSpan.FromMinutes(1));
        }

        [Fact]
        public void GetNameGivesTheDisplayNameAndGetContentTheHtmlWhenThereIsNoPlainText()
        {
            // Sent with MailKit directly so the sender has a display name and the body has only an
            // HTML part, which GetContent is expected to return.
            MimeMessage message = new MimeMessage();
            message.From.Add(new MailboxAddress("Alice Example", "alice@localhost"));
            message.To.Add(new MailboxAddress("", "bob@localhost"));
            message.Body = new BodyBuilder { HtmlBody = "<p>html only</p>" }.ToMessageBody();
            using (MailKit.Net.Smtp.SmtpClient client = new MailKit.Net.Smtp.SmtpClient())
            {
                client.Connect("127.0.0.1", Smtp, false);
                client.Authenticate("alice@localhost", "alice-pw");
                client.Send(message);
            }
            int mail = Connect();
            Assert.Equal("Alice Example", Call("Mail.MailAuto", "GetName", mail));
            Assert.Equal("<p>html only</p>", Call("Mail.MailAuto", "GetContent", mail).Trim());
        }

        [Fact]
        public void SendRefusesEmptyParametersAndAWrongPassword()
        {
            // Each of server, password, sender and recipient being empty must give the same error;
            // the last two calls leave attachments and port to their defaults.
            Assert.Equal("error:parameter empty.", Send("t", "c", server: ""));
            Assert.Equal("error:parameter empty.", Send("t", "c", password: ""));
            Assert.Equal("error:parameter empty.", Call("Mail.MailAuto", "Send", "127.0.0.1", "", "pw", "bob@localhost", "t", "c"));
            Assert.Equal("error:parameter empty.", Call("Mail.MailAuto", "Send", "127.0.0.1", "alice@localhost", "pw", "", "t", "c"));
            // A wrong password passes the checks and fails at the server; only the prefix is
            // fixed.
            Assert.StartsWith("send failed.", Send("t", "c", password: "wrong"));
        }

        [Fact]
        public void SaveAttachmentMakesTheFolderAndReplacesFiles()
        {
            // Here attachments is a JSON array of paths, while at the earlier Send it is a single
            // path.
            string attachments = new JArray(Attachment("a.txt", "one"), Attachment("b.csv", "two")).ToString();
            Assert.Equal("true", Send(Guid.NewGuid().ToString(), "with attachments", attachments));
            string saved = Path.Combine(folder, "saved");
            int mail = Connect();
            // saved does not exist yet, so the first save must create it.
            Assert.Equal("true", Call("Mail.MailAuto", "SaveAttachment", mail, saved));
            // A stale file is written so that the second save, to message 1 given explicitly, is
            // seen to replace it.
            File.WriteAllText(Path.Combine(saved, "a.txt"), "stale");
            Assert.Equal("true", Call("Mail.MailAuto", "SaveAttachment", mail, saved, 1));
            Assert.Equal("one", File.ReadAllText(Path.Combine(saved, "a.txt")));
            Assert.Equal("two", File.ReadAllText(Path.Combine(saved, "b.csv")));
        }

        [Fact]
        public void FetchAllMessagesGivesEveryMessageNewestFirst()
        {
            Assert.Equal("true", Send(Guid.NewGuid().ToString(), "fetched"));
            // FetchAllMessages takes server, port, SSL flag, user and password and returns a JSON
            // array whose elements carry Headers.Subject.
            JArray all = JArray.Parse(Call("Mail.MailAuto", "FetchAllMessages", "127.0.0.1", Pop3, false, "bob@localhost", "bob-pw"));
            int mail = Connect();
            // Element n - 1 is compared with message n, so the array must follow the same
            // newest-first order.
            for (int n = 1; n <= all.Count; n++)
            {
                Assert.Equal(Call("Mail.MailAuto", "GetTitle", mail, n), (string)all[n - 1]["Headers"]["Subject"]);
            }
            Assert.Equal("error:MessageCount of the cross.", Call("Mail.MailAuto", "GetTitle", mail, all.Count + 1));
        }

        [Fact]
        public void GetMethodsAndSaveAttachmentCheckTheHandleTheNumberAndThePath()
        {
            Assert.Equal("true", Send(Guid.NewGuid().ToString(), "checked"));
            int mail = Connect();
            foreach (string method in new[] { "GetTitle", "GetName", "GetAddress", "GetDate", "GetContent" })
            {
                // mail + 1 serves as a handle that Connect did not give; 0 is below the first
                // number and int.MaxValue is past any mailbox.
                Assert.Equal("error:pop3client null.", Call("Mail.MailAuto", method, mail + 1, 1));
                Assert.Equal("error:iMessageNumber can't be less than 1.", Call("Mail.MailAuto", method, mail, 0));
                Assert.Equal("error:MessageCount of the cross.", Call("Mail.MailAuto", method, mail, int.MaxValue));
            }
            Assert.Equal("error:pop3client null.", Call("Mail.MailAuto", "SaveAttachment", mail + 1, folder));
            Assert.Equal("error:iMessageNumber can't be less than 1.", Call("Mail.MailAuto", "SaveAttachment", mail, folder, 0));
            Assert.Equal("error:AttPath empty.", Call("Mail.MailAuto", "SaveAttachment", mail, ""));
            Assert.Equal("error:MessageCount of the cross.", Call("Mail.MailAuto", "SaveAttachment", mail, folder, int.MaxValue));
            // The count before and after a failed login must match, so a failed Connect leaves no
            // socket open; its error comes back as the exception's message.
            int open = OpenPop3Connections();
            Assert.Equal("Authentication failed.", Call("Mail.MailAuto", "Connect", "127.0.0.1", "bob@localhost", "wrong", "pop3", Pop3));
            Assert.Equal(open, OpenPop3Connections());
            // Under Mono a new client may take the address, and so the hash code, of one that a collection moved.
            int[] handles = Enumerable.Range(0, 3).Select(i => { GC.Collect(); GC.WaitForPendingFinalizers(); GC.Collect(); return Connect(); }).ToArray();
            // Four distinct values: the first handle and the three made after the collections.
            Assert.Equal(4, handles.Concat(new[] { mail }).Distinct().Count());
        }
    }
}
