// Plain stand-in for Aspose.Email's Exchange Web Services client, for the server and its
// sign-in (a paid library and a remote server, neither available here). Any credentials are
// taken; each user's mailbox is a local folder under the folder named by the environment
// variable EWS_MAILBOX_ROOT (by default "ews-mailboxes" in the temp folder). Folders are
// folders, each message is an .eml file, and the messages marked as read are listed in the
// file "read" of their folder. URIs are file URIs.
using System;
using System.IO;
using System.Net;
using Aspose.Email.Clients.Exchange.WebService;

namespace Aspose.Email.Clients.Exchange
{
    public class ExchangeMailboxInfo
    {
        public string RootUri { get; internal set; }
    }

    public class ExchangeFolderInfo
    {
        public string Uri { get; internal set; }
    }
}

namespace Aspose.Email.Clients.Exchange.WebService
{
    public interface IEWSClient
    {
        bool UseSlashAsFolderSeparator { get; set; }
        ExchangeMailboxInfo GetMailboxInfo(string mailbox);
        ExchangeFolderInfo CreateFolder(string parentUri, string folderName);
        string AppendMessage(string folderUri, MailMessage message);
        void SetReadFlag(string messageUri, bool isRead);
    }

    public static class EWSClient
    {
        public static IEWSClient GetEWSClient(string mailboxUri, NetworkCredential credentials)
        {
            string root = Environment.GetEnvironmentVariable("EWS_MAILBOX_ROOT");
            if (string.IsNullOrEmpty(root))
                root = Path.Combine(Path.GetTempPath(), "ews-mailboxes");
            return new LocalMailboxClient(Path.Combine(root, credentials.UserName));
        }

        class LocalMailboxClient : IEWSClient
        {
            readonly string mailboxPath;

            internal LocalMailboxClient(string mailboxPath)
            {
                this.mailboxPath = mailboxPath;
                Directory.CreateDirectory(mailboxPath);
            }

            public bool UseSlashAsFolderSeparator { get; set; }

            /// <summary>
            /// The mailbox of the signed-in user.
            /// </summary>
            public ExchangeMailboxInfo GetMailboxInfo(string mailbox)
            {
                return new ExchangeMailboxInfo { RootUri = new Uri(mailboxPath).AbsoluteUri };
            }

            /// <summary>
            /// Makes every folder of the nested name that is not there yet.
            /// </summary>
            public ExchangeFolderInfo CreateFolder(string parentUri, string folderName)
            {
                string path = new Uri(parentUri).LocalPath;
                foreach (string name in folderName.Split(UseSlashAsFolderSeparator ? '/' : '\\'))
                    if (name.Length > 0)
                        path = Path.Combine(path, name);
                Directory.CreateDirectory(path);
                return new ExchangeFolderInfo { Uri = new Uri(path).AbsoluteUri };
            }

            public string AppendMessage(string folderUri, MailMessage message)
            {
                string path = Path.Combine(new Uri(folderUri).LocalPath, Guid.NewGuid().ToString("N") + ".eml");
                message.Save(path, SaveOptions.DefaultEml);
                return new Uri(path).AbsoluteUri;
            }

            public void SetReadFlag(string messageUri, bool isRead)
            {
                string path = new Uri(messageUri).LocalPath;
                if (isRead)
                    File.AppendAllText(Path.Combine(Path.GetDirectoryName(path), "read"), Path.GetFileName(path) + "\n");
            }
        }
    }
}
