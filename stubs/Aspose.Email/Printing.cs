// Plain stand-in for Aspose.Email's printing (a renderer, a paid library, not available here):
// it writes the message's HTML body to the target file.
using System;

namespace Aspose.Email.Printing
{
    public enum PrintFormat
    {
        XPS
    }

    [Flags]
    public enum MessageFormattingFlags
    {
        None = 0
    }

    public class MailPrinter
    {
        public MessageFormattingFlags FormattingFlags { get; set; }

        public void Print(MailMessage message, string path, PrintFormat format)
        {
            message.Save(path, SaveOptions.DefaultHtml);
        }
    }
}
