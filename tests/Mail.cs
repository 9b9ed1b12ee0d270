/*
 * Builds throwaway input and a form for one test. Each instance owns a uniquely named temporary
 * folder with an out subfolder. Input mbox and eml files go into the folder itself, while every
 * job is pointed at out. Set and Get reach the form's fields by reflection, ReadMbox and Pst run
 * its readers over the input, and Dispose deletes the whole tree.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using Aspose.Email.Storage.Mbox;
using Aspose.Email.Storage.Pst;
using QuadeRio;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace QuadeRio.Tests
{
    /// <summary>
    /// Test input in a temporary folder, and the main window set up as StartExport leaves it.
    /// </summary>
    public sealed class Mail : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "quaderio-" + Guid.NewGuid().ToString("N"));
        public readonly string Output;
        public readonly frmMainControl Form = new frmMainControl();

        public Mail()
        {
            // Output lies inside Folder, so this call creates both, and input written to Folder
            // never appears in output listings.
            Output = Path.Combine(Folder, "out");
            Directory.CreateDirectory(Output);
        }

        public static string Message(int n, string attachment = null)
        {
            // Lines end in '\n' alone. The day is "0" plus n % 9 + 1, always a single digit, so n
            // = 1 gives "02", n = 9 gives "01" and n = 30 gives "04".
            string head = "From: Sender " + n + " <sender" + n + "@example.com>\nTo: Bob <bob@example.com>\nSubject: Message " + n +
                "\nDate: Mon, 0" + (n % 9 + 1) + " Jan 2024 10:00:00 +0000\nMIME-Version: 1.0\n";
            if (attachment == null)
                return head + "Content-Type: text/plain\n\nBody of message " + n + ".\n";
            return head + "Content-Type: multipart/mixed; boundary=b\n\n--b\nContent-Type: text/plain\n\nSee the attachment.\n" +
                "--b\nContent-Type: text/plain; name=" + attachment + "\nContent-Disposition: attachment; filename=" + attachment +
                "\nContent-Transfer-Encoding: base64\n\n" + Convert.ToBase64String(Encoding.ASCII.GetBytes("attached text")) + "\n--b--\n";
        }

        /// <summary>
        /// An mbox of count messages, the second with an attachment.
        /// </summary>
        public string Mbox(int count)
        {
            StringBuilder mbox = new StringBuilder();
            // Each message follows a "From " separator line and ends with a blank line, the layout
            // the mboxrd reader splits on. Every call overwrites the same Inbox file.
            for (int n = 1; n <= count; n++)
                mbox.Append("From sender" + n + "@example.com Mon Jan 01 10:00:00 2024\n").Append(Message(n, n == 2 ? "notes.txt" : null)).Append("\n");
            string path = Path.Combine(Folder, "Inbox");
            File.WriteAllText(path, mbox.ToString());
            return path;
        }

        public string Eml()
        {
            string path = Path.Combine(Folder, "a.eml");
            File.WriteAllText(path, Message(7));
            return path;
        }

        public void Set(string field, object value)
        {
            // A misspelt field name makes GetField return null and this call throw; the value must
            // also fit the field's type.
            typeof(frmMainControl).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(Form, value);
        }

        public object Get(string field)
        {
            return typeof(frmMainControl).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(Form);
        }

        /// <summary>
        /// ReadFolderStructure on the mbox, named as if it stood at treePath.
        /// </summary>
        public void ReadMbox(SavingType savingType, string mboxPath, object folder = null, string treePath = "C:\\mail\\Inbox")
        {
            using (MboxrdStorageReader reader = new MboxrdStorageReader(File.OpenRead(mboxPath), false))
                Form.ReadFolderStructure(savingType, reader, (FolderInfo)folder, Output, treePath, "");
        }

        /// <summary>
        /// Runs read on the Inbox of a new store and gives back the store's listing.
        /// </summary>
        public string Pst(Action<FolderInfo> read)
        {
            string path = Path.Combine(Output, "mail.pst");
            PersonalStorage store = PersonalStorage.Create(path, FileFormatVersion.Unicode);
            read(store.CreatePredefinedFolder("Inbox", StandardIpmFolder.IpmSubtree));
            // The store is disposed before its file is read so that everything written to it has
            // reached the file.
            store.Dispose();
            return File.ReadAllText(path);
        }

        public void Dispose()
        {
            Form.Dispose();
            Directory.Delete(Folder, true);
        }
    }
}
