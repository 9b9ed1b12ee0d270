using System;
using System.Windows.Forms;

namespace QuadeRio
{
    public partial class frmMainControl : Form
    {
        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - creates only the controls the code uses. The
        /// format items follow exportMode (0 to 12) and the naming items parseMorePath's
        /// OutputMode (0 to 10).
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.logoPicture = new System.Windows.Forms.PictureBox();
            this.fileNameLabel = new System.Windows.Forms.Label();
            this.demoButton = new System.Windows.Forms.Button();
            this.formatLabel = new System.Windows.Forms.Label();
            this.formatComboBox = new System.Windows.Forms.ComboBox();
            this.folderLabel = new System.Windows.Forms.Label();
            this.folderComboBox = new System.Windows.Forms.ComboBox();
            this.fileLabel = new System.Windows.Forms.Label();
            this.outputPathBox = new System.Windows.Forms.TextBox();
            this.browseButton2 = new System.Windows.Forms.Button();
            this.subjectLabel = new System.Windows.Forms.Label();
            this.subjectBox = new System.Windows.Forms.TextBox();
            this.dateLabel = new System.Windows.Forms.Label();
            this.dateBox = new System.Windows.Forms.TextBox();
            this.statusLabel = new System.Windows.Forms.Label();
            this.exportProgress = new System.Windows.Forms.ProgressBar();
            this.runButton = new System.Windows.Forms.Button();
            this.outputSaveDialog = new System.Windows.Forms.SaveFileDialog();
            this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.backgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.SuspendLayout();
            //
            // logoPicture
            //
            this.logoPicture.Location = new System.Drawing.Point(16, 12);
            this.logoPicture.Size = new System.Drawing.Size(48, 48);
            //
            // fileNameLabel
            //
            this.fileNameLabel.Location = new System.Drawing.Point(76, 28);
            this.fileNameLabel.Size = new System.Drawing.Size(380, 20);
            //
            // demoButton
            //
            this.demoButton.Location = new System.Drawing.Point(470, 24);
            this.demoButton.Size = new System.Drawing.Size(100, 26);
            this.demoButton.Text = "Demo";
            //
            // formatLabel
            //
            this.formatLabel.Location = new System.Drawing.Point(16, 84);
            this.formatLabel.Size = new System.Drawing.Size(110, 20);
            this.formatLabel.Text = "Save as:";
            //
            // formatComboBox
            //
            this.formatComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.formatComboBox.Items.AddRange(new object[] {
            "PST",
            "MSG",
            "EML",
            "EMLX",
            "PDF",
            "MBOX",
            "HTML",
            "MHT",
            "XPS",
            "DOC",
            "DOCX / RTF",
            "EML in TAR.GZ",
            "Office 365"});
            this.formatComboBox.Location = new System.Drawing.Point(130, 81);
            this.formatComboBox.Size = new System.Drawing.Size(330, 21);
            this.formatComboBox.SelectedIndexChanged += new System.EventHandler(this.ModeChanged);
            //
            // folderLabel
            //
            this.folderLabel.Location = new System.Drawing.Point(16, 118);
            this.folderLabel.Size = new System.Drawing.Size(110, 20);
            this.folderLabel.Text = "File names:";
            //
            // folderComboBox
            //
            this.folderComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.folderComboBox.Items.AddRange(new object[] {
            "Source file name",
            "Subject, date (D M Y)",
            "Sender, subject, date (Y M D)",
            "Sender, subject, date (D M Y)",
            "Date (D M Y), sender, subject",
            "Date (Y M D), time (h m s), sender, subject",
            "Date (Y M D), time (hm)",
            "Sender, date (Y M D), time (hm)",
            "Date (M D Y), subject, sender",
            "Date (Y M D), sender, subject",
            "Running number"});
            this.folderComboBox.Location = new System.Drawing.Point(130, 115);
            this.folderComboBox.Size = new System.Drawing.Size(330, 21);
            this.folderComboBox.SelectedIndexChanged += new System.EventHandler(this.NamingChanged);
            //
            // fileLabel
            //
            this.fileLabel.Location = new System.Drawing.Point(16, 152);
            this.fileLabel.Size = new System.Drawing.Size(110, 20);
            this.fileLabel.Text = "Output:";
            //
            // outputPathBox
            //
            this.outputPathBox.Location = new System.Drawing.Point(130, 149);
            this.outputPathBox.Size = new System.Drawing.Size(330, 20);
            //
            // browseButton2
            //
            this.browseButton2.Location = new System.Drawing.Point(470, 147);
            this.browseButton2.Size = new System.Drawing.Size(100, 26);
            this.browseButton2.Text = "Browse...";
            this.browseButton2.Click += new System.EventHandler(this.BrowseOutput);
            //
            // subjectLabel
            //
            this.subjectLabel.Location = new System.Drawing.Point(16, 118);
            this.subjectLabel.Size = new System.Drawing.Size(110, 20);
            this.subjectLabel.Text = "User ID:";
            this.subjectLabel.Visible = false;
            //
            // subjectBox
            //
            this.subjectBox.Location = new System.Drawing.Point(130, 115);
            this.subjectBox.Size = new System.Drawing.Size(330, 20);
            this.subjectBox.Visible = false;
            //
            // dateLabel
            //
            this.dateLabel.Location = new System.Drawing.Point(16, 152);
            this.dateLabel.Size = new System.Drawing.Size(110, 20);
            this.dateLabel.Text = "Password:";
            this.dateLabel.Visible = false;
            //
            // dateBox
            //
            this.dateBox.Location = new System.Drawing.Point(130, 149);
            this.dateBox.PasswordChar = '*';
            this.dateBox.Size = new System.Drawing.Size(330, 20);
            this.dateBox.Visible = false;
            //
            // statusLabel
            //
            this.statusLabel.Location = new System.Drawing.Point(16, 196);
            this.statusLabel.Size = new System.Drawing.Size(554, 20);
            //
            // exportProgress
            //
            this.exportProgress.Location = new System.Drawing.Point(16, 220);
            this.exportProgress.Size = new System.Drawing.Size(554, 20);
            //
            // runButton
            //
            this.runButton.Location = new System.Drawing.Point(470, 256);
            this.runButton.Size = new System.Drawing.Size(100, 28);
            this.runButton.Text = "Convert";
            this.runButton.Click += new System.EventHandler(this.StartExport);
            //
            // outputSaveDialog
            //
            this.outputSaveDialog.DefaultExt = "pst";
            this.outputSaveDialog.Filter = "PST files (*.pst)|*.pst";
            //
            // backgroundWorker
            //
            this.backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.OnExportDoWork);
            //
            // frmMainControl
            //
            this.ClientSize = new System.Drawing.Size(590, 300);
            this.Controls.Add(this.logoPicture);
            this.Controls.Add(this.fileNameLabel);
            this.Controls.Add(this.demoButton);
            this.Controls.Add(this.formatLabel);
            this.Controls.Add(this.formatComboBox);
            this.Controls.Add(this.folderLabel);
            this.Controls.Add(this.folderComboBox);
            this.Controls.Add(this.fileLabel);
            this.Controls.Add(this.outputPathBox);
            this.Controls.Add(this.browseButton2);
            this.Controls.Add(this.subjectLabel);
            this.Controls.Add(this.subjectBox);
            this.Controls.Add(this.dateLabel);
            this.Controls.Add(this.dateBox);
            this.Controls.Add(this.statusLabel);
            this.Controls.Add(this.exportProgress);
            this.Controls.Add(this.runButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Mail Converter";
            this.Load += new System.EventHandler(this.OnFormLoad);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
