/*
 * Sends mail over SMTP with MailKit/MimeKit and reads mail over POP3 with OpenPop, behind an
 * interface that COM callers can bind to. Connect opens and authenticates a POP3 client, keeps it
 * in a list and returns a 1-based handle; each reader method takes that handle, finds the client
 * and downloads one message. Callers count messages from the end of the server's list, so message
 * 1 is the last one there. Connect must succeed before any reader call, and a client stays in the
 * list for the object's lifetime.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Mime;
using OpenPop.Mime;
using OpenPop.Pop3;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Runtime.InteropServices;
using MailKit;
using MimeKit.Tnef;
using MailKit.Security;


namespace Mail
{
    /// <summary>
    /// The fixed Guid gives COM clients a stable interface identity, and the DispIds fix the
    /// dispatch numbers of the first three methods; the later members have none, so the runtime
    /// assigns theirs.
    /// </summary>
    [Guid("B622998C-4667-405A-8E9E-5AD5302B1471")] 
    public interface MailAuto_Interface
    {
        [DispId(1)] 
        string Version();

        [DispId(2)] 
        bool Send(string strServer, string strUid, string strPwd, string strTo, string strTitle, string strContent, string strAttr = "", int iPort = 25, bool useSsl = false);

        /// <summary>
        /// Returns the handle that every reader method below expects, or 0 when no client was
        /// opened.
        /// </summary>
        [DispId(3)] 
        int Connect(string strServer, string strUid, string strPwd, string strType = "pop3", int iPort = 110, bool useSsl = false);

        /// <summary>
        /// In each reader, iMessageNumber counts back from the end of the server's list, starting
        /// at 1.
        /// </summary>
        string GetTitle(int objMail, int iMessageNumber = 1);
        string GetName(int iObjMail, int iMessageNumber = 1);
        string GetAddress(int iObjMail, int iMessageNumber = 1);
        string GetDate(int iObjMail, int iMessageNumber = 1);
        string GetContent(int iObjMail, int iMessageNumber = 1);
        bool SaveAttachment(int iObjMail, string strAttPath, int iMessageNumber = 1);
    }



    public class MailAuto : MailAuto_Interface
    {
        /// <summary>
        /// Downloads every message in reverse server order, so index 0 holds the last message on
        /// the server. The client is disposed when the using block ends.
        /// </summary>
        public static List<Message> FetchAllMessages(string hostname, int port, bool useSsl, string username, string password)
        {
            using (Pop3Client client = new Pop3Client())
            {
                client.Connect(hostname, port, useSsl);
                client.Authenticate(username, password);

                int messageCount = client.GetMessageCount();
                List<Message> allMessages = new List<Message>(messageCount);
                for (int i = messageCount; i > 0; i--)
                {
                    allMessages.Add(client.GetMessage(i));
                }
                return allMessages;
            }
        }

        /// <summary>
        /// A client's position in this list plus one is the handle that Connect returned for it.
        /// </summary>
        private List<Pop3Client> m_listPop3Client = new List<Pop3Client>();

        /// <summary>
        /// Scans for the client whose index + 1 equals the handle, so with two clients, handle 2
        /// gives the second. Handle 0, a negative handle or one above the count yields null, which
        /// every caller turns into an exception.
        /// </summary>
        private Pop3Client GetCurPop3Client(int iObjMail)
        {
            if (m_listPop3Client != null && m_listPop3Client.Count == 0)
                return null;

            Pop3Client objCurPop3Client = null;
            foreach (Pop3Client item in m_listPop3Client)
            {
                if (iObjMail == m_listPop3Client.IndexOf(item) + 1)
                {
                    objCurPop3Client = item;
                    break;
                }
            }

            return objCurPop3Client;
        }

        #region 收信函数

        /// <summary>
        /// POP3收件函数，返回此pop3客户端对象
        /// </summary>
        private int RecvPop3(string strServer, int iPort, string strUid, string strPwd, bool useSsl)
        {
            // The client is added before connecting, so the list count after a successful login is
            // its handle. On failure only this last entry is removed and disposed, which leaves
            // the handles of earlier clients unchanged, and the exception reaches the caller.
            Pop3Client objPop3Client = new Pop3Client();
            m_listPop3Client.Add(objPop3Client);

            try
            {
                objPop3Client.Connect(strServer, iPort, useSsl); // 使用 useSsl 参数
                objPop3Client.Authenticate(strUid, strPwd);
            }
            catch
            {
                m_listPop3Client.Remove(objPop3Client);
                objPop3Client.Dispose();
                throw;
            }

            // The third successful connection returns 3.
            return m_listPop3Client.Count;
        }

        #endregion

        public string Version()
        {
            return "1.0.0.1";
        }

        /// <summary>
        /// Returns true or throws; it never returns false. Any failure during connect, login or
        /// send is rethrown as an ArgumentException that carries only the original message text.
        /// </summary>
        public bool Send(string strServer, string strUid, string strPwd, string strTo, string strTitle, string strContent, string strAttr = "", int iPort = 25, bool useSsl = false)
        {
            if (strServer == "" || strUid == "" || strPwd == "" || strTo == "")
                throw new ArgumentException("error:parameter empty.");

            MimeKit.MimeMessage message = new MimeKit.MimeMessage();
            // The login name doubles as the From address, with no display name.
            message.From.Add(new MimeKit.MailboxAddress("", strUid));
            message.To.Add(new MimeKit.MailboxAddress("", strTo));
            message.Subject = strTitle;

            MimeKit.BodyBuilder bodyBuilder = new MimeKit.BodyBuilder();
            bodyBuilder.TextBody = strContent;

            List<string> list;
            if (strAttr != "")
            {
                list = new List<string>();
                // A value starting with '[' is read as a JSON array of paths, so ["a.txt","b.pdf"]
                // adds two attachments; any other value is taken as one path.
                if (!strAttr.StartsWith("["))
                    list.Add(strAttr);
                else
                    list = JArray.Parse(strAttr).ToObject<List<string>>();

                foreach (string item in list)
                {
                    // Each file is read from disk here, before any connection. Because this is
                    // outside the try below, a missing file throws its own exception, not the
                    // wrapped one.
                    bodyBuilder.Attachments.Add(item);
                }
            }

            message.Body = bodyBuilder.ToMessageBody();

            using (MailKit.Net.Smtp.SmtpClient smtpClient = new MailKit.Net.Smtp.SmtpClient())
            {
                try
                {
                    // The bool selects SSL on connect; the default port is 25.
                    smtpClient.Connect(strServer, iPort, useSsl);
                    smtpClient.Authenticate(strUid, strPwd);
                    smtpClient.Send(message);
                    smtpClient.Disconnect(true);
                    return true;
                }
                catch (Exception ex)
                {
                    throw new ArgumentException("send failed. Exception message: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Only "pop3", matched in any case, opens a client. "imap" and any other type return 0,
        /// and every reader rejects that handle.
        /// </summary>
        public int Connect(string strServer, string strUid, string strPwd, string strType = "pop3", int iPort = 110, bool useSsl = false)
        {
            int iConnectRet = 0;
            switch (strType.ToLower())
            {
                case "pop3":
                    iConnectRet = RecvPop3(strServer, iPort, strUid, strPwd, useSsl);
                    break;
                case "imap":
                    break;
                default:
                    break;
            }

            return iConnectRet;
        }

        /// <summary>
        /// All readers check the handle, then range-check the number against the server count, then
        /// convert it before downloading the whole message.
        /// </summary>
        public string GetTitle(int iObjMail, int iMessageNumber = 1)
        {
            Pop3Client objPop3Client = GetCurPop3Client(iObjMail);
            if (objPop3Client == null)
                throw new ArgumentException("error:pop3client null.");

            if (iMessageNumber < 1)
                throw new ArgumentException("error:iMessageNumber can't be less than 1.");

            if (iMessageNumber > objPop3Client.GetMessageCount())
                throw new ArgumentException("error:MessageCount of the cross.");

            // With 10 messages on the server, caller number 1 becomes POP3 number 10 and caller
            // number 10 becomes POP3 number 1.
            iMessageNumber = objPop3Client.GetMessageCount() - iMessageNumber + 1;

            Message message = objPop3Client.GetMessage(iMessageNumber);
            return message.Headers.Subject;
        }

        public string GetName(int iObjMail, int iMessageNumber = 1)
        {
            Pop3Client objPop3Client = GetCurPop3Client(iObjMail);
            if (objPop3Client == null)
                throw new ArgumentException("error:pop3client null.");

            if (iMessageNumber < 1)
                throw new ArgumentException("error:iMessageNumber can't be less than 1.");

            if (iMessageNumber > objPop3Client.GetMessageCount())
                throw new ArgumentException("error:MessageCount of the cross.");

            iMessageNumber = objPop3Client.GetMessageCount() - iMessageNumber + 1;

            Message message = objPop3Client.GetMessage(iMessageNumber);

            string str = "";
            if (message.Headers.From.DisplayName != "")
                str = message.Headers.From.DisplayName;
            else
                str = message.Headers.From.MailAddress.User;

            return str;
        }

        public string GetAddress(int iObjMail, int iMessageNumber = 1)
        {
            Pop3Client objPop3Client = GetCurPop3Client(iObjMail);
            if (objPop3Client == null)
                throw new ArgumentException("error:pop3client null.");

            if (iMessageNumber < 1)
                throw new ArgumentException("error:iMessageNumber can't be less than 1.");

            if (iMessageNumber > objPop3Client.GetMessageCount())
                throw new ArgumentException("error:MessageCount of the cross.");

            iMessageNumber = objPop3Client.GetMessageCount() - iMessageNumber + 1;

            Message message = objPop3Client.GetMessage(iMessageNumber);
            return message.Headers.From.Address;
        }

        public string GetDate(int iObjMail, int iMessageNumber = 1)
        {
            Pop3Client objPop3Client = GetCurPop3Client(iObjMail);
            if (objPop3Client == null)
                throw new ArgumentException("error:pop3client null.");

            if (iMessageNumber < 1)
                throw new ArgumentException("error:iMessageNumber can't be less than 1.");

            if (iMessageNumber > objPop3Client.GetMessageCount())
                throw new ArgumentException("error:MessageCount of the cross.");

            iMessageNumber = objPop3Client.GetMessageCount() - iMessageNumber + 1;

            Message message = objPop3Client.GetMessage(iMessageNumber);
            // Returns the Date header as a string.
            return message.Headers.Date;
        }

        public string GetContent(int iObjMail, int iMessageNumber = 1)
        {
            Pop3Client objPop3Client = GetCurPop3Client(iObjMail);
            if (objPop3Client == null)
                throw new ArgumentException("error:pop3client null.");

            if (iMessageNumber < 1)
                throw new ArgumentException("error:iMessageNumber can't be less than 1.");

            if (iMessageNumber > objPop3Client.GetMessageCount())
                throw new ArgumentException("error:MessageCount of the cross.");

            iMessageNumber = objPop3Client.GetMessageCount() - iMessageNumber + 1;

            Message message = objPop3Client.GetMessage(iMessageNumber);
            string str = "";
            // Plain text is preferred, HTML is used only when no plain-text part exists, and a
            // message with neither yields an empty string.
            MessagePart plainText = message.FindFirstPlainTextVersion();
            if (plainText != null)
            {
                str = plainText.GetBodyAsText();
                return str;
            }
            else
            {
                MessagePart html = message.FindFirstHtmlVersion();
                if (html != null)
                {
                    str = html.GetBodyAsText();
                    return str;
                }
                else
                    return str;
            }
        }

        /// <summary>
        /// Writes each attachment into strAttPath under its own file name, replacing existing
        /// files, and returns true or throws. A message with no attachments still creates the
        /// directory and returns true.
        /// </summary>
        public bool SaveAttachment(int iObjMail, string strAttPath, int iMessageNumber = 1)
        {
            Pop3Client objPop3Client = GetCurPop3Client(iObjMail);
            if (objPop3Client == null)
                throw new ArgumentException("error:pop3client null.");

            if (iMessageNumber < 1)
                throw new ArgumentException("error:iMessageNumber can't be less than 1.");

            if (strAttPath == "")
                throw new ArgumentException("error:AttPath empty.");

            if (iMessageNumber > objPop3Client.GetMessageCount())
                throw new ArgumentException("error:MessageCount of the cross.");

            iMessageNumber = objPop3Client.GetMessageCount() - iMessageNumber + 1;

            Message message = objPop3Client.GetMessage(iMessageNumber);

            if (!Directory.Exists(strAttPath))
            {
                Directory.CreateDirectory(strAttPath);
            }

            // The base path is made absolute and given exactly one trailing separator, so the
            // prefix test below cannot match a sibling folder such as "out2" when the base is
            // "out".
            string strBasePath = Path.GetFullPath(strAttPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;

            List<MessagePart> list = message.FindAllAttachments();
            foreach (MessagePart item in list)
            {
                // GetFileName drops any directory part of the attachment's name; a missing name
                // becomes "" and stops the whole save.
                string strFileName = Path.GetFileName(item.FileName ?? "");
                if (string.IsNullOrEmpty(strFileName))
                    throw new ArgumentException("error:attachment file name invalid.");

                string strFullName = Path.GetFullPath(Path.Combine(strBasePath, strFileName));
                // After resolving, the target must still lie under the base folder; the comparison
                // ignores case.
                if (!strFullName.StartsWith(strBasePath, StringComparison.OrdinalIgnoreCase))
                    throw new ArgumentException("error:attachment file name invalid.");

                FileInfo fileInfo = new FileInfo(strFullName);
                // An existing file of the same name is deleted first, so the saved file replaces
                // it.
                if (fileInfo.Exists)
                {
                    fileInfo.Delete();
                }

                try
                {
                    item.Save(fileInfo);
                }
                catch (Exception ex)
                {
                    // A failure stops the loop, and attachments saved before it remain on disk.
                    throw new ArgumentException("Attachment saving failed. Exception message: " + ex.Message);
                }
            }

            return true;
        }
    }
}
