// Stand-in for Aspose.Email's MAPI message types (a paid library, not available here). A
// MapiMessage keeps its own MimeKit copy of the message it was made from.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MimeKit;

namespace Aspose.Email.Mapi
{
    public class MapiMessage
    {
        internal readonly MailMessage Message;

        MapiMessage(MailMessage message)
        {
            Message = message;
            Attachments = message.Mime.Attachments.Select(a => new MapiAttachment(a)).ToList();
        }

        public static MapiMessage FromMailMessage(MailMessage message)
        {
            return new MapiMessage(message.Copy());
        }

        public static MapiMessage FromMailMessage(MailMessage message, MapiConversionOptions options)
        {
            return FromMailMessage(message);
        }

        public MailMessage ToMailMessage(MailConversionOptions options)
        {
            return Message.Copy();
        }

        public DateTime DeliveryTime
        {
            get { return Message.Date; }
        }

        public List<MapiAttachment> Attachments { get; }
    }

    public class MapiAttachment
    {
        readonly MimeEntity entity;

        internal MapiAttachment(MimeEntity entity)
        {
            this.entity = entity;
        }

        public string LongFileName
        {
            get { return entity.ContentDisposition?.FileName ?? entity.ContentType.Name; }
        }

        /// <summary>
        /// The file name, or for an attached message without one its subject.
        /// </summary>
        public string DisplayName
        {
            get { return LongFileName ?? (entity as MessagePart)?.Message?.Subject; }
        }

        public string FileName
        {
            get { return LongFileName; }
        }

        /// <summary>
        /// Writes the decoded content, or an attached message as it stands.
        /// </summary>
        public void Save(string path)
        {
            using (FileStream file = File.Create(path))
            {
                if (entity is MimePart part)
                    part.Content.DecodeTo(file);
                else
                    ((MessagePart)entity).Message.WriteTo(file);
            }
        }
    }

    /// <summary>
    /// Messages here always keep Unicode text, so the options change nothing.
    /// </summary>
    public class MapiConversionOptions
    {
        public static MapiConversionOptions UnicodeFormat
        {
            get { return new MapiConversionOptions(); }
        }
    }

    /// <summary>
    /// No TNEF is written here, so ConvertAsTnef changes nothing.
    /// </summary>
    public class MailConversionOptions
    {
        public bool ConvertAsTnef { get; set; }
    }
}
