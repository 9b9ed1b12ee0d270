/*
 * Asks for a source folder and hands the mail files under it to frmMainControl. Browse fills the
 * text box from a folder dialog. Next trims the text, and PrepareMainControl lists every file
 * beneath it recursively, drops .msf files, turns slashes into backslashes and sorts the paths
 * ordinally. The main window is then shown modally with this dialog as owner and disposed when it
 * closes. A missing or empty folder gives a warning instead.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace QuadeRio
{
    /// <summary>
    /// The start: picks the source folder and opens frmMainControl with the files under it.
    /// </summary>
    public class Wizard : Form
    {
        private System.Windows.Forms.Label sourceLabel;
        private System.Windows.Forms.TextBox sourceBox;
        private System.Windows.Forms.Button browseButton;
        private System.Windows.Forms.Button nextButton;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;

        /// <summary>
        /// Builds the controls by hand in a fixed 484 by 134 dialog. BrowseSource and OnNext are
        /// the only handlers.
        /// </summary>
        public Wizard()
        {
            this.sourceLabel = new System.Windows.Forms.Label();
            this.sourceBox = new System.Windows.Forms.TextBox();
            this.browseButton = new System.Windows.Forms.Button();
            this.nextButton = new System.Windows.Forms.Button();
            this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();

            this.sourceLabel.Location = new System.Drawing.Point(16, 20);
            this.sourceLabel.Size = new System.Drawing.Size(450, 20);
            this.sourceLabel.Text = "Folder that holds the mailboxes (mbox files, .sbd folders, .eml files):";
            this.sourceBox.Location = new System.Drawing.Point(16, 44);
            this.sourceBox.Size = new System.Drawing.Size(340, 20);
            this.browseButton.Location = new System.Drawing.Point(366, 42);
            this.browseButton.Size = new System.Drawing.Size(100, 26);
            this.browseButton.Text = "Browse...";
            this.browseButton.Click += new System.EventHandler(this.BrowseSource);
            this.nextButton.Location = new System.Drawing.Point(366, 90);
            this.nextButton.Size = new System.Drawing.Size(100, 28);
            this.nextButton.Text = "Next >";
            this.nextButton.Click += new System.EventHandler(this.OnNext);

            this.ClientSize = new System.Drawing.Size(484, 134);
            this.Controls.Add(this.sourceLabel);
            this.Controls.Add(this.sourceBox);
            this.Controls.Add(this.browseButton);
            this.Controls.Add(this.nextButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Mail Converter";
        }

        private void BrowseSource(object sender, EventArgs e)
        {
            // A cancelled dialog leaves whatever path was already typed in the box.
            if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                sourceBox.Text = folderBrowserDialog.SelectedPath;
        }

        private void OnNext(object sender, EventArgs e)
        {
            // Trimmed so that stray spaces around a typed or pasted path don't make
            // Directory.Exists fail.
            frmMainControl frmMain = PrepareMainControl(sourceBox.Text.Trim());
            if (frmMain == null)
            {
                MessageBox.Show("Please choose a folder that holds mail files.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // The window is modal with this dialog as owner, so OnNext waits here. It is disposed
            // right after it closes, so each Next builds a fresh one.
            frmMain.ShowDialog(this);
            frmMain.Dispose();
        }

        /// <summary>
        /// The main window for every file under the folder, in name order, without the mail
        /// client's .msf index files; null when the folder is missing or holds no such file.
        /// Paths are given with backslashes, which the main window's path handling splits on
        /// (Mono maps them back with MONO_IOMAP=all).
        /// </summary>
        internal frmMainControl PrepareMainControl(string folder)
        {
            if (!Directory.Exists(folder))
                return null;
            // The search is recursive, so files inside .sbd sub-folders are included. Ordinal
            // ordering compares character codes: Sent sorts before archive, because 'S' is 83 and
            // 'a' is 97.
            string[] files = Directory.GetFiles(folder, "*", SearchOption.AllDirectories)
                .Where(f => !f.EndsWith(".msf", StringComparison.OrdinalIgnoreCase))
                .Select(f => f.Replace('/', '\\'))
                .OrderBy(f => f, StringComparer.Ordinal)
                .ToArray();
            // Also reached when the folder holds only .msf files.
            if (files.Length == 0)
                return null;

            frmMainControl frmMain = new frmMainControl();
            frmMain.srcMboxFiles = new ArrayList(files);
            // Normalised the same way as the file paths so both use backslashes, and trailing
            // separators are dropped: C:/mail/ becomes C:\mail\ and then C:\mail.
            frmMain.strSourceDirectory = folder.Replace('/', '\\').TrimEnd('\\');
            frmMain.strMessageBoxCaption = this.Text;
            frmMain.blDemo = true;
            return frmMain;
        }
    }
}
