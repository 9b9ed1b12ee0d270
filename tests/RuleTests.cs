/*
 * Checks the limits and guards that every job run obeys, through the same Mail fixture: the trial
 * cap, cancellation, naming when a name is already taken, and attachment-name cleanup. The last is
 * reached by reflection on the private static AttachmentFileName.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace QuadeRio.Tests
{
    /// <summary>
    /// The rules and error paths that the jobs rest on.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void TrialStopsAfter25Messages()
        {
            using (Mail mail = new Mail())
            {
                // blDemo alone caps the run: of 30 messages, only 25 are expected in the store
                // listing.
                mail.Form.blDemo = true;

                string listing = mail.Pst(inbox => mail.ReadMbox(SavingType.PST, mail.Mbox(30), inbox));

                Assert.Equal(25, listing.Split('\n').Count(l => l.StartsWith("  Message ")));
            }
        }

        [Fact]
        public void CancelledRunWritesNothing()
        {
            using (Mail mail = new Mail())
            {
                mail.Set("cancelRequested", true);

                mail.ReadMbox(SavingType.EML, mail.Mbox(2));

                Assert.Empty(Directory.GetFiles(mail.Output));
            }
        }

        [Fact]
        public void TakenNameGetsTheMessageNumber()
        {
            using (Mail mail = new Mail())
            {
                mail.ReadMbox(SavingType.EML, mail.Mbox(3));

                // All three messages share the name Inbox, so the first keeps it and each later
                // one adds its message number.
                Assert.Equal(new[] { "Inbox.eml", "Inbox_2.eml", "Inbox_3.eml" }, Directory.GetFiles(mail.Output).Select(Path.GetFileName).OrderBy(n => n));
            }
        }

        [Fact]
        public void AttachmentNamesBecomeFileNames()
        {
            MethodInfo attachmentFileName = typeof(frmMainControl).GetMethod("AttachmentFileName", BindingFlags.Static | BindingFlags.NonPublic);

            // A slash turns into '_' while the extension dot stays, and ".." turns into "__".
            Assert.Equal("a_b.txt", attachmentFileName.Invoke(null, new object[] { "a/b.txt" }));
            Assert.Equal("__", attachmentFileName.Invoke(null, new object[] { ".." }));
        }
    }
}
