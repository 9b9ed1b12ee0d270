using System;
using System.Windows.Forms;

namespace QuadeRio
{
    public partial class frmMainControl : Form
    {
        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - creates only the controls the code uses. The
        /// format items follow exportMode (0 to 12) and the naming items BuildMessageFileName's
        /// fileNameMode (0 to 10).
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.logoPicture = new System.Windows.Forms.PictureBox();
            this.fileNameLabel = new System.Windows.Forms.Label();
            this.demoButton = new System.Windows.Forms.Button();
            this.formatLabel = new System.Windows.Forms.Label();
            this.formatComboBox = new System.Windows.Forms.ComboBox();
            this.namingLabel = new System.Windows.Forms.Label();
            this.namingComboBox = new System.Windows.Forms.ComboBox();
            this.outputLabel = new System.Windows.Forms.Label();
            this.outputPathBox = new System.Windows.Forms.TextBox();
            this.browseOutputButton = new System.Windows.Forms.Button();
            this.userIdLabel = new System.Windows.Forms.Label();
            this.userIdBox = new System.Windows.Forms.TextBox();
            this.passwordLabel = new System.Windows.Forms.Label();
            this.passwordBox = new System.Windows.Forms.TextBox();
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
            // namingLabel
            //
            this.namingLabel.Location = new System.Drawing.Point(16, 118);
            this.namingLabel.Size = new System.Drawing.Size(110, 20);
            this.namingLabel.Text = "File names:";
            //
            // namingComboBox
            //
            this.namingComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.namingComboBox.Items.AddRange(new object[] {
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
            this.namingComboBox.Location = new System.Drawing.Point(130, 115);
            this.namingComboBox.Size = new System.Drawing.Size(330, 21);
            this.namingComboBox.SelectedIndexChanged += new System.EventHandler(this.NamingChanged);
            //
            // outputLabel
            //
            this.outputLabel.Location = new System.Drawing.Point(16, 152);
            this.outputLabel.Size = new System.Drawing.Size(110, 20);
            this.outputLabel.Text = "Output:";
            //
            // outputPathBox
            //
            this.outputPathBox.Location = new System.Drawing.Point(130, 149);
            this.outputPathBox.Size = new System.Drawing.Size(330, 20);
            //
            // browseOutputButton
            //
            this.browseOutputButton.Location = new System.Drawing.Point(470, 147);
            this.browseOutputButton.Size = new System.Drawing.Size(100, 26);
            this.browseOutputButton.Text = "Browse...";
            this.browseOutputButton.Click += new System.EventHandler(this.BrowseOutput);
            //
            // userIdLabel
            //
            this.userIdLabel.Location = new System.Drawing.Point(16, 118);
            this.userIdLabel.Size = new System.Drawing.Size(110, 20);
            this.userIdLabel.Text = "User ID:";
            this.userIdLabel.Visible = false;
            //
            // userIdBox
            //
            this.userIdBox.Location = new System.Drawing.Point(130, 115);
            this.userIdBox.Size = new System.Drawing.Size(330, 20);
            this.userIdBox.Visible = false;
            //
            // passwordLabel
            //
            this.passwordLabel.Location = new System.Drawing.Point(16, 152);
            this.passwordLabel.Size = new System.Drawing.Size(110, 20);
            this.passwordLabel.Text = "Password:";
            this.passwordLabel.Visible = false;
            //
            // passwordBox
            //
            this.passwordBox.Location = new System.Drawing.Point(130, 149);
            this.passwordBox.PasswordChar = '*';
            this.passwordBox.Size = new System.Drawing.Size(330, 20);
            this.passwordBox.Visible = false;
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
            this.Controls.Add(this.namingLabel);
            this.Controls.Add(this.namingComboBox);
            this.Controls.Add(this.outputLabel);
            this.Controls.Add(this.outputPathBox);
            this.Controls.Add(this.browseOutputButton);
            this.Controls.Add(this.userIdLabel);
            this.Controls.Add(this.userIdBox);
            this.Controls.Add(this.passwordLabel);
            this.Controls.Add(this.passwordBox);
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
