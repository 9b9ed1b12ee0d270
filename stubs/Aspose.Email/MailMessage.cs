// Stand-in for Aspose.Email's MailMessage and its address and save-option types (a paid
// library, not available here). It reads and writes the message with MimeKit, and writes
// Outlook .msg files with MsgKit.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using MimeKit;
using MimeKit.Text;

namespace Aspose.Email
{
    public class MailMessage
    {
        internal readonly MimeMessage Mime;

        internal MailMessage(MimeMessage mime)
        {
            Mime = mime;
        }

        public static MailMessage Load(string path)
        {
            return new MailMessage(MimeMessage.Load(path));
        }

        public string Subject
        {
            get { return Mime.Subject; }
        }

        /// <summary>
        /// The first sender, or null when the message names none.
        /// </summary>
        public MailAddress From
        {
            get { return Addresses(Mime.From).FirstOrDefault(); }
        }

        public MailAddressCollection To
        {
            get { return Addresses(Mime.To); }
        }

        public MailAddressCollection CC
        {
            get { return Addresses(Mime.Cc); }
        }

        public MailAddressCollection Bcc
        {
            get { return Addresses(Mime.Bcc); }
        }

        public DateTime Date
        {
            get { return Mime.Date.LocalDateTime; }
        }

        /// <summary>
        /// Setting it replaces the body with this HTML, keeping the text body and the attachments.
        /// </summary>
        public string HtmlBody
        {
            get { return Mime.HtmlBody; }
            set
            {
                BodyBuilder builder = new BodyBuilder { HtmlBody = value, TextBody = Mime.TextBody };
                foreach (MimeEntity attachment in Mime.Attachments.ToList())
                    builder.Attachments.Add(attachment);
                Mime.Body = builder.ToMessageBody();
            }
        }

        /// <summary>
        /// The encoding of the body written by an HTML save; UTF-8 when not set.
        /// </summary>
        public Encoding BodyEncoding { get; set; }

        public void Save(string path, SaveOptions options)
        {
            switch (options.SaveType)
            {
                case MailMessageSaveType.EmlFormat:
                    Mime.WriteTo(path);
                    break;
                case MailMessageSaveType.MHtmlFormat:
                    MimeMessage mht = new MimeMessage();
                    mht.From.AddRange(Mime.From);
                    mht.To.AddRange(Mime.To);
                    mht.Cc.AddRange(Mime.Cc);
                    mht.Subject = Mime.Subject;
                    mht.Date = Mime.Date;
                    // The page comes first, then the resources it refers to by Content-ID.
                    MultipartRelated related = new MultipartRelated();
                    related.Add(new TextPart(TextFormat.Html) { Text = HtmlText() });
                    foreach (MimeEntity part in Mime.BodyParts)
                        if (part.ContentId != null && !(part is TextPart))
                            related.Add(part);
                    mht.Body = related;
                    mht.WriteTo(path);
                    break;
                case MailMessageSaveType.HtmlFormat:
                    File.WriteAllBytes(path, (BodyEncoding ?? new UTF8Encoding(false)).GetBytes(HtmlText()));
                    break;
                default:
                    using (MemoryStream eml = new MemoryStream())
                    using (FileStream msg = File.Create(path))
                    {
                        Mime.WriteTo(eml);
                        eml.Position = 0;
                        MsgKit.Converter.ConvertEmlToMsg(eml, msg);
                    }
                    break;
            }
        }

        /// <summary>
        /// A copy that shares nothing with this message.
        /// </summary>
        internal MailMessage Copy()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                Mime.WriteTo(stream);
                stream.Position = 0;
                return new MailMessage(MimeMessage.Load(stream));
            }
        }

        // A text-only body is escaped and kept in its lines.
        string HtmlText()
        {
            if (Mime.HtmlBody != null)
                return Mime.HtmlBody;
            return "<pre>" + WebUtility.HtmlEncode(Mime.TextBody ?? string.Empty) + "</pre>";
        }

        static MailAddressCollection Addresses(InternetAddressList list)
        {
            MailAddressCollection addresses = new MailAddressCollection();
            foreach (MailboxAddress mailbox in list.Mailboxes)
                addresses.Add(new MailAddress(mailbox.Name, mailbox.Address));
            return addresses;
        }
    }

    public class MailAddress
    {
        readonly string displayName;
        readonly string address;

        internal MailAddress(string displayName, string address)
        {
            this.displayName = displayName;
            this.address = address;
        }

        public override string ToString()
        {
            return string.IsNullOrEmpty(displayName) ? address : displayName + " <" + address + ">";
        }
    }

    public class MailAddressCollection : List<MailAddress>
    {
        public override string ToString()
        {
            return string.Join(", ", this);
        }
    }

    /// <summary>
    /// Named by the program's using directives only; no member of it is called.
    /// </summary>
    public class Attachment
    {
    }

    public enum MailMessageSaveType
    {
        EmlFormat,
        MHtmlFormat,
        HtmlFormat,
        OutlookMessageFormatUnicode
    }

    public class SaveOptions
    {
        internal readonly MailMessageSaveType SaveType;

        internal SaveOptions(MailMessageSaveType saveType)
        {
            SaveType = saveType;
        }

        public static SaveOptions DefaultEml
        {
            get { return new SaveOptions(MailMessageSaveType.EmlFormat); }
        }

        public static SaveOptions DefaultMhtml
        {
            get { return new SaveOptions(MailMessageSaveType.MHtmlFormat); }
        }

        public static SaveOptions DefaultHtml
        {
            get { return new SaveOptions(MailMessageSaveType.HtmlFormat); }
        }

        public static SaveOptions DefaultMsgUnicode
        {
            get { return new MsgSaveOptions(MailMessageSaveType.OutlookMessageFormatUnicode); }
        }
    }

    public class MsgSaveOptions : SaveOptions
    {
        public MsgSaveOptions(MailMessageSaveType saveType) : base(saveType)
        {
        }

        /// <summary>
        /// The .msg file takes the dates of the message it is made from in any case.
        /// </summary>
        public bool PreserveOriginalDates { get; set; }
    }
}
