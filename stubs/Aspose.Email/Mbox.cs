// Stand-in for Aspose.Email's mbox storage (a paid library, not available here). Reading uses
// MimeKit's mbox parser; writing writes mboxrd: a From_ line before each message and one more
// '>' before each line that starts with ">*From ".
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using MimeKit;

namespace Aspose.Email.Storage.Mbox
{
    public class MboxrdStorageReader : IDisposable
    {
        readonly Stream stream;
        readonly bool leaveOpen;
        readonly MimeParser parser;

        public MboxrdStorageReader(Stream stream, bool leaveOpen)
        {
            this.stream = stream;
            this.leaveOpen = leaveOpen;
            parser = new MimeParser(stream, MimeFormat.Mbox);
        }

        /// <summary>
        /// The next message, or null after the last one.
        /// </summary>
        public MailMessage ReadNextMessage()
        {
            if (parser.IsEndOfStream)
                return null;
            return new MailMessage(parser.ParseMessage());
        }

        public void Dispose()
        {
            if (!leaveOpen)
                stream.Dispose();
        }
    }

    public abstract class MboxStorageWriter : IDisposable
    {
        protected readonly Stream stream;

        protected MboxStorageWriter(string path, bool append)
        {
            stream = new FileStream(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write);
        }

        public abstract void WriteMessage(MailMessage message);

        public void Dispose()
        {
            stream.Dispose();
        }
    }

    public class MboxrdStorageWriter : MboxStorageWriter
    {
        // Latin-1 maps every byte to one character and back, so 8-bit content stays as it is.
        static readonly Encoding Bytes = Encoding.GetEncoding(28591);

        public MboxrdStorageWriter(string path, bool append) : base(path, append)
        {
        }

        public override void WriteMessage(MailMessage message)
        {
            MimeMessage mime = message.Mime;
            string sender = mime.From.Mailboxes.Select(m => m.Address).FirstOrDefault() ?? "MAILER-DAEMON";
            DateTime date = (mime.Date == DateTimeOffset.MinValue ? DateTimeOffset.Now : mime.Date).UtcDateTime;
            string fromLine = "From " + sender + " " + date.ToString("ddd MMM dd HH:mm:ss yyyy", CultureInfo.InvariantCulture) + "\n";

            string text;
            using (MemoryStream buffer = new MemoryStream())
            {
                mime.WriteTo(new FormatOptions { NewLineFormat = NewLineFormat.Unix }, buffer);
                text = Bytes.GetString(buffer.ToArray());
            }
            text = Regex.Replace(text, "^>*From ", ">$0", RegexOptions.Multiline);
            if (!text.EndsWith("\n"))
                text += "\n";

            byte[] data = Bytes.GetBytes(fromLine + text + "\n");
            stream.Write(data, 0, data.Length);
        }
    }
}
