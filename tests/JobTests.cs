/*
 * Each test builds a fresh Mail fixture, sets fields of its frmMainControl, runs one export job
 * and then checks only what that job produced. Most tests send the same two-message mbox through
 * ReadFolderStructure with a different SavingType. Some also add one eml file through
 * ReadMessageFile. Input files sit one level above the output folder, so that folder holds only
 * what the job wrote. Setting fileNameMode to 10 makes each output name the message's running
 * number, so the expected names are 1 and 2.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using Aspose.Email;
using Aspose.Email.Clients.Exchange.WebService;
using Xunit;

namespace QuadeRio.Tests
{
    /// <summary>
    /// One test a job, behind the hidden string table: the job code that the worker methods call.
    /// </summary>
    public class JobTests
    {
        [Fact]
        public void WizardPreparesEveryFileButTheIndexFiles()
        {
            using (Mail mail = new Mail())
            {
                string source = Path.Combine(mail.Folder, "profile");
                Directory.CreateDirectory(Path.Combine(source, "Inbox.sbd"));
                // Inbox.sbd holds a nested mailbox and Inbox.msf sits beside Inbox; the expected
                // list has every file except the .msf one.
                foreach (string name in new[] { "Inbox", "Inbox.msf", "Inbox.sbd/Work", "a.eml" })
                    File.WriteAllText(Path.Combine(source, name), Mail.Message(1));
                Wizard wizard = new Wizard();

                frmMainControl frmMain = wizard.PrepareMainControl(source);

                // The wizard is expected to report backslash paths on any platform, so the
                // temporary path's separators are turned into '\\'. The list must come in this
                // order: Inbox, the nested Work, then a.eml.
                string root = source.Replace('/', '\\');
                Assert.Equal(new[] { root + "\\Inbox", root + "\\Inbox.sbd\\Work", root + "\\a.eml" }, frmMain.srcMboxFiles.Cast<string>());
                Assert.Equal(root, frmMain.strSourceDirectory);
                Assert.True(frmMain.blDemo);
                Assert.False(frmMain.blProfessionalEd);
                // The output folder exists but is empty, so an empty folder and a missing one are
                // both expected to give null.
                Assert.Null(wizard.PrepareMainControl(mail.Output));
                Assert.Null(wizard.PrepareMainControl(Path.Combine(mail.Folder, "missing")));
            }
        }

        [Fact]
        public void PstStoreHoldsEveryMessage()
        {
            using (Mail mail = new Mail())
            {
                // Messages 1 and 2 from the mbox and message 7 from the eml go into the same
                // Inbox, so all three should appear under one "/Inbox" heading. Each is expected
                // as a two-space indented line of subject, " | " and sender.
                string listing = mail.Pst(inbox =>
                {
                    mail.ReadMbox(SavingType.PST, mail.Mbox(2), inbox);
                    mail.Form.ReadMessageFile(0, SavingType.PST, inbox, "", mail.Eml(), "");
                });

                Assert.Contains("/Inbox\n  Message 1 | Sender 1 <sender1@example.com>", listing);
                Assert.Contains("  Message 2 | ", listing);
                Assert.Contains("  Message 7 | ", listing);
            }
        }

        [Fact]
        public void MsgFilesAreNamedByRunningNumber()
        {
            using (Mail mail = new Mail())
            {
                mail.Set("fileNameMode", 10);

                mail.ReadMbox(SavingType.MSG, mail.Mbox(2));

                // D0 CF 11 E0 begins the compound-file signature that .msg files use, so each
                // output must be a compound document rather than text.
                foreach (string name in new[] { "1.msg", "2.msg" })
                    Assert.Equal(new byte[] { 0xD0, 0xCF, 0x11, 0xE0 }, File.ReadAllBytes(Path.Combine(mail.Output, name)).Take(4));
                Assert.Equal(2, Directory.GetFiles(mail.Output).Length);
            }
        }

        [Fact]
        public void EmlFilesHoldTheirMessages()
        {
            using (Mail mail = new Mail())
            {
                mail.Set("fileNameMode", 10);

                mail.ReadMbox(SavingType.EML, mail.Mbox(2));

                Assert.Contains("Subject: Message 1", File.ReadAllText(Path.Combine(mail.Output, "1.eml")));
                // Mbox gives only message 2 the notes.txt attachment, so its eml must keep that
                // part.
                Assert.Contains("filename=notes.txt", File.ReadAllText(Path.Combine(mail.Output, "2.eml")));
            }
        }

        [Fact]
        public void MhtFilesAreWrittenForExportMode7()
        {
            using (Mail mail = new Mail())
            {
                mail.Set("fileNameMode", 10);
                mail.Set("exportMode", 7);

                mail.ReadMbox(SavingType.MHTML, mail.Mbox(2));

                Assert.Equal(new[] { "1.mht", "2.mht" }, Directory.GetFiles(mail.Output).Select(Path.GetFileName).OrderBy(n => n));
                Assert.Contains("multipart/related", File.ReadAllText(Path.Combine(mail.Output, "1.mht")));
            }
        }

        [Fact]
        public void ArchiveRecordsEachFileWithItsDate()
        {
            using (Mail mail = new Mail())
            {
                mail.Set("fileNameMode", 10);

                mail.ReadMbox(SavingType.NSF, mail.Mbox(2));

                List<string> names = (List<string>)mail.Get("messageFiles");
                // GetFileName splits on '\\' only on Windows, so backslashes become '/' first to
                // get the bare name anywhere.
                Assert.Equal(new[] { "1.eml", "2.eml" }, names.Select(n => Path.GetFileName(n.Replace('\\', '/'))));
                Assert.All(names, n => Assert.True(File.Exists(n)));
                List<DateTime> dates = (List<DateTime>)mail.Get("messageDates");
                // Message(n) dates its message on day n % 9 + 1, so messages 1 and 2 fall on the
                // 2nd and 3rd. The headers say +0000, so the UTC day matches.
                Assert.Equal(new[] { 2, 3 }, dates.Select(d => d.ToUniversalTime().Day));
            }
        }

        [Fact]
        public void UploadLeavesMessagesInTheChosenFolder()
        {
            using (Mail mail = new Mail())
            {
                Environment.SetEnvironmentVariable("EWS_MAILBOX_ROOT", mail.Output);
                mail.Form.Client = EWSClient.GetEWSClient("https://localhost/ews", new NetworkCredential("user", "secret"));
                mail.Form.Client.UseSlashAsFolderSeparator = true;
                // With '/' as separator, "Export/Inbox" makes two nested folders rather than one
                // name with a slash. The test expects uploads as .eml files under
                // EWS_MAILBOX_ROOT, then the user, then each segment: out/user/Export/Inbox.
                mail.Set("targetFolder", mail.Form.Client.CreateFolder(mail.Form.Client.GetMailboxInfo("user").RootUri, "Export/Inbox"));

                mail.ReadMbox(SavingType.EXCHANGE, mail.Mbox(2));
                mail.Form.ReadMessageFile(0, SavingType.EXCHANGE, null, "", mail.Eml(), "");

                string folder = Path.Combine(mail.Output, "user", "Export", "Inbox");
                string[] subjects = Directory.GetFiles(folder, "*.eml").Select(f => MailMessage.Load(f).Subject).OrderBy(s => s).ToArray();
                Assert.Equal(new[] { "Message 1", "Message 2", "Message 7" }, subjects);
                Assert.Equal(3, File.ReadAllLines(Path.Combine(folder, "read")).Length);
            }
        }

        [Fact]
        public void NamingKeepsTheSourceNameOrTheRunningNumber()
        {
            using (Mail mail = new Mail())
            {
                MailMessage message = MailMessage.Load(mail.Eml());
                MethodInfo buildMessageFileName = typeof(frmMainControl).GetMethod("BuildMessageFileName", BindingFlags.Instance | BindingFlags.NonPublic);
                Func<string, object> name = path => buildMessageFileName.Invoke(mail.Form, new object[] { null, message, 12, path });

                // In the default mode the name is the last backslash-separated segment without its
                // final extension: "a.b.msg" gives "a.b", "Inbox" stays whole, and a path with no
                // backslash gives "".
                Assert.Equal("a.b", name("C:\\mail\\a.b.msg"));
                Assert.Equal("Inbox", name("C:\\mail\\Inbox"));
                Assert.Equal("", name("a.b.msg"));
                mail.Set("fileNameMode", 10);
                Assert.Equal("12", name("C:\\mail\\a.b.msg"));
            }
        }
    }
}
