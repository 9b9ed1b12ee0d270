using System;
using System.Windows.Forms;
using Support;

namespace QuadeRio
{
    public partial class frmMainControl : Form
    {
        /// <summary>
        /// Builds the output file name for one message according to OutputMode. Subject and sender
        /// come from mailMessage. The date comes from mapiMessage's delivery time, or from
        /// mailMessage's date if reading that throws. The integer is used only by mode 10 and the
        /// string only by mode 0.
        /// </summary>
        private string parseMorePath(Aspose.Email.Mapi.MapiMessage mapiMessage, Aspose.Email.MailMessage mailMessage, int variableResolutionIntegerForInput, string variableResolutionStringForInput) {
            string variableResolutionOutput = string.Empty;
            string finalSubjectReference = string.Empty;
            string finalFromReference = string.Empty;
            string reportDay = string.Empty;
            string reportMonth = string.Empty;
            string reportYear = string.Empty;
            string reportHour = string.Empty;
            string reportMinute = string.Empty;
            string reportSecond = string.Empty;

            try
            {
                // A missing subject or any exception here leaves this part empty instead of
                // stopping the name. The replaced characters are those Windows forbids in file
                // names, plus tab and newline, and each becomes an underscore.
                if (mailMessage.Subject.ToString().Length > 0)
                {
                    finalSubjectReference = mailMessage.Subject.ToString();
                    finalSubjectReference = finalSubjectReference.Trim();
                    finalSubjectReference = finalSubjectReference.Replace(':', '_');
                    finalSubjectReference = finalSubjectReference.Replace('*', '_');
                    finalSubjectReference = finalSubjectReference.Replace('?', '_');
                    finalSubjectReference = finalSubjectReference.Replace('>', '_');
                    finalSubjectReference = finalSubjectReference.Replace('<', '_');
                    finalSubjectReference = finalSubjectReference.Replace('|', '_');
                    finalSubjectReference = finalSubjectReference.Replace('"', '_');
                    finalSubjectReference = finalSubjectReference.Replace('\\', '_');
                    finalSubjectReference = finalSubjectReference.Replace('/', '_');
                    finalSubjectReference = finalSubjectReference.Replace('\t', '_');
                    finalSubjectReference = finalSubjectReference.Replace('\n', '_');
                }
            }
            catch { }

            // The sender gets the same handling as the subject: it is empty on failure and has the
            // same characters replaced.
            try
            {
                if (mailMessage.From.ToString().Length > 0)
                {
                    finalFromReference = mailMessage.From.ToString();
                    finalFromReference = finalFromReference.Trim();
                    finalFromReference = finalFromReference.Replace(':', '_');
                    finalFromReference = finalFromReference.Replace('*', '_');
                    finalFromReference = finalFromReference.Replace('?', '_');
                    finalFromReference = finalFromReference.Replace('>', '_');
                    finalFromReference = finalFromReference.Replace('<', '_');
                    finalFromReference = finalFromReference.Replace('|', '_');
                    finalFromReference = finalFromReference.Replace('"', '_');
                    finalFromReference = finalFromReference.Replace('\\', '_');
                    finalFromReference = finalFromReference.Replace('/', '_');
                    finalFromReference = finalFromReference.Replace('\t', '_');
                    finalFromReference = finalFromReference.Replace('\n', '_');
                }
            }
            catch { }

            // The fallback reassigns all six parts, so a failure partway through never mixes the
            // two sources.
            try
            {
                // Numbers are not zero-padded. 5 March 2024 at 09:05:07 gives "5", "3", "2024",
                // "9", "5" and "7", so names for different dates can differ in length.
                reportDay = mapiMessage.DeliveryTime.Day.ToString();
                reportMonth = mapiMessage.DeliveryTime.Month.ToString();
                reportYear = mapiMessage.DeliveryTime.Year.ToString();
                reportHour = mapiMessage.DeliveryTime.Hour.ToString();
                reportMinute = mapiMessage.DeliveryTime.Minute.ToString();
                reportSecond = mapiMessage.DeliveryTime.Second.ToString();
            }
            catch
            {
                reportDay = mailMessage.Date.Day.ToString();
                reportMonth = mailMessage.Date.Month.ToString();
                reportYear = mailMessage.Date.Year.ToString();
                reportHour = mailMessage.Date.Hour.ToString();
                reportMinute = mailMessage.Date.Minute.ToString();
                reportSecond = mailMessage.Date.Second.ToString();
            }

            if (OutputMode == 0)
            {
                string rightNameOfFile = string.Empty;
                // Takes the text after the last backslash, then drops everything from the last
                // dot, so "C:\mail\a.b.msg" gives "a.b". A path with no backslash leaves the name
                // empty. A name with no dot is kept whole.
                int currentPositionOfSlash = variableResolutionStringForInput.LastIndexOf('\\');
                if (currentPositionOfSlash != -1)
                {
                    rightNameOfFile = variableResolutionStringForInput.Substring(currentPositionOfSlash + 1);
                    currentPositionOfSlash = rightNameOfFile.ToString().LastIndexOf('.');
                    if (currentPositionOfSlash != -1)
                        rightNameOfFile = rightNameOfFile.ToString().Substring(0, currentPositionOfSlash);
                }
                variableResolutionOutput = rightNameOfFile;
            }
            else if (OutputMode == 1)
            {
                variableResolutionOutput = finalSubjectReference
                    + StringResources.GetString(232)
                    + reportDay
                    + StringResources.GetString(235)
                    + reportMonth
                    + StringResources.GetString(235)
                    + reportYear;
            }
            else if (OutputMode == 2)
            {
                // Modes 2 and 3 hold the same fields. Mode 2 puts the year first in the date, and
                // mode 3 puts the day first.
                variableResolutionOutput = finalFromReference
                    + StringResources.GetString(232)
                    + finalSubjectReference
                    + StringResources.GetString(232)
                    + reportYear
                    + StringResources.GetString(235)
                    + reportMonth
                    + StringResources.GetString(235)
                    + reportDay;
            }
            else if (OutputMode == 3)
            {
                variableResolutionOutput = finalFromReference
                    + StringResources.GetString(232)
                    + finalSubjectReference
                    + StringResources.GetString(232)
                    + reportDay
                    + StringResources.GetString(235)
                    + reportMonth
                    + StringResources.GetString(235)
                    + reportYear;
            }
            else if (OutputMode == 4)
            {
                variableResolutionOutput = reportDay
                    + StringResources.GetString(235)
                    + reportMonth
                    + StringResources.GetString(235)
                    + reportYear
                    + StringResources.GetString(232)
                    + finalFromReference
                    + StringResources.GetString(232)
                    + finalSubjectReference;
            }
            else if (OutputMode == 5)
            {
                // This is the only mode that includes seconds, and the time parts follow the date.
                variableResolutionOutput = reportYear
                    + StringResources.GetString(235)
                    + reportMonth
                    + StringResources.GetString(235)
                    + reportDay
                    + StringResources.GetString(158)
                    + reportHour
                    + StringResources.GetString(232)
                    + reportMinute
                    + StringResources.GetString(232)
                    + reportSecond
                    + StringResources.GetString(232)
                    + finalFromReference
                    + StringResources.GetString(232)
                    + finalSubjectReference;
            }
            else if (OutputMode == 6)
            {
                // Hour and minute are joined with no separator, so 9:05 gives "95" and 19:05 gives
                // "195".
                variableResolutionOutput = reportYear
                    + StringResources.GetString(235)
                    + reportMonth
                    + StringResources.GetString(235)
                    + reportDay
                    + StringResources.GetString(235)
                    + reportHour
                    + reportMinute;
            }
            else if (OutputMode == 7)
            {
                variableResolutionOutput = finalFromReference
                    + StringResources.GetString(232)
                    + reportYear
                    + StringResources.GetString(235)
                    + reportMonth
                    + StringResources.GetString(235)
                    + reportDay
                    + StringResources.GetString(235)
                    + reportHour
                    + reportMinute;
            }
            else if (OutputMode == 8)
            {
                // The month comes first here, unlike every other mode.
                variableResolutionOutput = reportMonth
                    + StringResources.GetString(235)
                    + reportDay
                    + StringResources.GetString(235)
                    + reportYear
                    + StringResources.GetString(232)
                    + finalSubjectReference
                    + StringResources.GetString(232)
                    + finalFromReference;
            }
            else if (OutputMode == 9)
            {
                variableResolutionOutput = reportYear
                    + StringResources.GetString(235)
                    + reportMonth
                    + StringResources.GetString(235)
                    + reportDay
                    + StringResources.GetString(232)
                    + finalFromReference
                    + StringResources.GetString(232)
                    + finalSubjectReference;
            }
            else if (OutputMode == 10)
            {
                // Uses the running number passed in, without padding.
                variableResolutionOutput = variableResolutionIntegerForInput.ToString();
            }

            // An OutputMode outside 0 to 10 returns an empty string.
            return variableResolutionOutput;
        }
    }
}
