/*
 * Turns one email message into a file-name string for export. The subject and sender are cleaned
 * of characters Windows forbids in file names, and the six date and time parts are read as
 * unpadded numbers. The form's fileNameMode field then picks which parts are joined and in what
 * order, with text fetched from StringResources by number placed between them. Failures while
 * reading the subject or sender are swallowed and leave that part empty, so a name can still be
 * built from the remaining parts.
 */
using System;
using System.Windows.Forms;
using Support;

namespace QuadeRio
{
    public partial class frmMainControl : Form
    {
        /// <summary>
        /// Builds the output file name for one message according to fileNameMode. Subject and sender
        /// come from mailMessage. The date comes from mapiMessage's delivery time, or from
        /// mailMessage's date if reading that throws. messageNumber is used only by mode 10 and
        /// sourcePath only by mode 0.
        /// </summary>
        private string BuildMessageFileName(Aspose.Email.Mapi.MapiMessage mapiMessage, Aspose.Email.MailMessage mailMessage, int messageNumber, string sourcePath) {
            // All parts start empty so that any part whose read fails below still concatenates as
            // nothing rather than null.
            string fileName = string.Empty;
            string subject = string.Empty;
            string sender = string.Empty;
            string day = string.Empty;
            string month = string.Empty;
            string year = string.Empty;
            string hour = string.Empty;
            string minute = string.Empty;
            string second = string.Empty;

            try
            {
                // A null Subject throws on Length and lands in the empty catch, leaving subject
                // empty; an empty subject is skipped the same way.
                if (mailMessage.Subject.Length > 0)
                {
                    subject = mailMessage.Subject;
                    subject = subject.Trim();
                    // Trimming runs before replacement, so a trailing newline is removed rather
                    // than turned into an underscore; inner tabs, newlines and the characters : *
                    // ? > < | " \ / become underscores, so "Re: Q3?" becomes "Re_ Q3_".
                    subject = subject.Replace(':', '_');
                    subject = subject.Replace('*', '_');
                    subject = subject.Replace('?', '_');
                    subject = subject.Replace('>', '_');
                    subject = subject.Replace('<', '_');
                    subject = subject.Replace('|', '_');
                    subject = subject.Replace('"', '_');
                    subject = subject.Replace('\\', '_');
                    subject = subject.Replace('/', '_');
                    subject = subject.Replace('\t', '_');
                    subject = subject.Replace('\n', '_');
                }
            }
            catch { }

            try
            {
                // From is converted to text with ToString and cleaned with the same replacements
                // as the subject; a null From throws inside the try and leaves sender empty.
                if (mailMessage.From.ToString().Length > 0)
                {
                    sender = mailMessage.From.ToString();
                    sender = sender.Trim();
                    sender = sender.Replace(':', '_');
                    sender = sender.Replace('*', '_');
                    sender = sender.Replace('?', '_');
                    sender = sender.Replace('>', '_');
                    sender = sender.Replace('<', '_');
                    sender = sender.Replace('|', '_');
                    sender = sender.Replace('"', '_');
                    sender = sender.Replace('\\', '_');
                    sender = sender.Replace('/', '_');
                    sender = sender.Replace('\t', '_');
                    sender = sender.Replace('\n', '_');
                }
            }
            catch { }

            // If any DeliveryTime read throws, the catch reassigns all six parts from
            // mailMessage.Date, so parts read before the failure are never mixed with the
            // fallback; an exception from mailMessage.Date itself is not caught and leaves the
            // method.
            try
            {
                // Parts are plain integer text without zero padding, so day 5 gives "5" and minute
                // 7 gives "7".
                day = mapiMessage.DeliveryTime.Day.ToString();
                month = mapiMessage.DeliveryTime.Month.ToString();
                year = mapiMessage.DeliveryTime.Year.ToString();
                hour = mapiMessage.DeliveryTime.Hour.ToString();
                minute = mapiMessage.DeliveryTime.Minute.ToString();
                second = mapiMessage.DeliveryTime.Second.ToString();
            }
            catch
            {
                day = mailMessage.Date.Day.ToString();
                month = mailMessage.Date.Month.ToString();
                year = mailMessage.Date.Year.ToString();
                hour = mailMessage.Date.Hour.ToString();
                minute = mailMessage.Date.Minute.ToString();
                second = mailMessage.Date.Second.ToString();
            }

            if (fileNameMode == 0)
            {
                string sourceName = string.Empty;
                // Mode 0 takes the text after the last backslash of sourcePath and drops
                // everything from its last dot, so "in\box\note.msg" yields "note" and
                // "in\box\note" also yields "note". A path with no backslash leaves sourceName
                // empty, and a null sourcePath throws out of the method.
                int position = sourcePath.LastIndexOf('\\');
                if (position != -1)
                {
                    sourceName = sourcePath.Substring(position + 1);
                    position = sourceName.LastIndexOf('.');
                    if (position != -1)
                        sourceName = sourceName.Substring(0, position);
                }
                fileName = sourceName;
            }
            else if (fileNameMode == 1)
            {
                // Modes 1 to 4, 8 and 9 differ only in the order of sender, subject and the day,
                // month and year parts, with resource 232 between the groups and resource 235
                // between the date parts. An empty subject or sender still keeps its neighbouring
                // resource text, so the result can begin or end with that text.
                fileName = subject
                    + StringResources.GetString(232)
                    + day
                    + StringResources.GetString(235)
                    + month
                    + StringResources.GetString(235)
                    + year;
            }
            else if (fileNameMode == 2)
            {
                fileName = sender
                    + StringResources.GetString(232)
                    + subject
                    + StringResources.GetString(232)
                    + year
                    + StringResources.GetString(235)
                    + month
                    + StringResources.GetString(235)
                    + day;
            }
            else if (fileNameMode == 3)
            {
                fileName = sender
                    + StringResources.GetString(232)
                    + subject
                    + StringResources.GetString(232)
                    + day
                    + StringResources.GetString(235)
                    + month
                    + StringResources.GetString(235)
                    + year;
            }
            else if (fileNameMode == 4)
            {
                fileName = day
                    + StringResources.GetString(235)
                    + month
                    + StringResources.GetString(235)
                    + year
                    + StringResources.GetString(232)
                    + sender
                    + StringResources.GetString(232)
                    + subject;
            }
            else if (fileNameMode == 5)
            {
                // Mode 5 is the only mode that uses resource 158, placed between the date and the
                // hour, and the only one that includes the seconds.
                fileName = year
                    + StringResources.GetString(235)
                    + month
                    + StringResources.GetString(235)
                    + day
                    + StringResources.GetString(158)
                    + hour
                    + StringResources.GetString(232)
                    + minute
                    + StringResources.GetString(232)
                    + second
                    + StringResources.GetString(232)
                    + sender
                    + StringResources.GetString(232)
                    + subject;
            }
            else if (fileNameMode == 6)
            {
                // Hour and minute are joined with nothing between them, so hour 9 with minute 5
                // gives "95" and hour 19 with minute 5 gives "195".
                fileName = year
                    + StringResources.GetString(235)
                    + month
                    + StringResources.GetString(235)
                    + day
                    + StringResources.GetString(235)
                    + hour
                    + minute;
            }
            else if (fileNameMode == 7)
            {
                // Mode 7 is mode 6 with the sender and resource 232 placed in front.
                fileName = sender
                    + StringResources.GetString(232)
                    + year
                    + StringResources.GetString(235)
                    + month
                    + StringResources.GetString(235)
                    + day
                    + StringResources.GetString(235)
                    + hour
                    + minute;
            }
            else if (fileNameMode == 8)
            {
                fileName = month
                    + StringResources.GetString(235)
                    + day
                    + StringResources.GetString(235)
                    + year
                    + StringResources.GetString(232)
                    + subject
                    + StringResources.GetString(232)
                    + sender;
            }
            else if (fileNameMode == 9)
            {
                fileName = year
                    + StringResources.GetString(235)
                    + month
                    + StringResources.GetString(235)
                    + day
                    + StringResources.GetString(232)
                    + sender
                    + StringResources.GetString(232)
                    + subject;
            }
            else if (fileNameMode == 10)
            {
                // Mode 10 ignores every part read above and uses only messageNumber, so distinct
                // numbers give distinct names regardless of subject or date.
                fileName = messageNumber.ToString();
            }

            // A fileNameMode outside 0 to 10 returns an empty string.
            return fileName;
        }
    }
}
