/*
 * Exports mail files listed in srcMboxFiles into an Exchange mailbox through the IEWSClient held
 * in Client, and prepares the form that drives that export. On load, PrepareForm sets the control
 * defaults, trims the format list for non-professional editions and shows the first selected
 * file's name. ExportMboxFiles walks srcMboxFiles in order. For each file it rebuilds the relative
 * folder tree under strSourceDirectory, creates a matching folder under mailboxInfo.RootUri, and
 * hands the file to ReadMessageFile or, for files CheckMboxFile reports as 1, to an
 * MboxrdStorageReader and ReadFolderStructure. Files whose processing throws are counted and
 * reported in a final summary, and cancelRequested is polled once per file. BuildFileName composes
 * message names from subject, sender and date in the layout chosen by fileNameMode.
 */
using System;
using System.IO;
using System.Text;
using System.Data;
using System.Drawing;
using System.Threading;
using System.Diagnostics;
using System.Windows.Forms;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using NReco.PdfGenerator;
using Aspose.Email;
using Aspose.Email.Mapi;
using Aspose.Email.Storage;
using Aspose.Email.Storage.Mbox;
using Aspose.Email.Clients.Exchange.WebService;
using Aspose.Email.Clients.Exchange;
using iTextSharp.text;
using iTextSharp.text.xml;
using SautinSoft;
using Support;

namespace QuadeRio
{
    public partial class frmMainControl : Form
    {
        #region private and protected fields
        string pendingStatus;
        /// <summary>
        /// Set to each source file's export path in ExportMboxFiles before that file is read, so
        /// the reader methods see the current file's folder.
        /// </summary>
        string currentFolderPath;
        ExchangeMailboxInfo mailboxInfo;
        /// <summary>
        /// Folder returned by Client.CreateFolder for the source file being processed; replaced on
        /// every pass of the export loop.
        /// </summary>
        ExchangeFolderInfo targetFolder;
        int exportMode2;
        MboxrdStorageWriter mboxWriter;
        UseOffice officeConverter;
        #endregion

        #region public fields
        public List<string> ListSelectedPath;
        public bool blProfessionalEd;
        public string strApplicationTitle;
        /// <summary>
        /// Caption used for the export summary box and the demo notice.
        /// </summary>
        public string strMessageBoxCaption;
        string statusText;
        /// <summary>
        /// When true, PrepareForm hides demoButton and ExportMboxFiles shows an extra notice after
        /// the summary.
        /// </summary>
        public bool blDemo;
        /// <summary>
        /// Read once per source file in ExportMboxFiles, after CheckMboxFile and before the folder
        /// is created, so a request stops the loop before the next file starts and selects the
        /// cancelled wording in the summary.
        /// </summary>
        bool cancelRequested = false;
        private Thread workerThread = null;
        /// <summary>
        /// Last path segment of the current source file; names longer than 40 characters keep only
        /// their last 40, behind a prefix.
        /// </summary>
        string shortFileName;
        /// <summary>
        /// Selects the file-name layout in BuildMessageFileName, from 0 to 10.
        /// </summary>
        int fileNameMode;
        int exportMode;
        /// <summary>
        /// Root that every srcMboxFiles entry must start with; its length plus one separator is cut
        /// from each entry to get the relative path.
        /// </summary>
        public string strSourceDirectory;
        #endregion

        #region controls
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ProgressBar mainProgressBar;
        private System.Windows.Forms.OpenFileDialog openMboxDialog;
        private System.Windows.Forms.TextBox outputPathBox;
        private System.Windows.Forms.SaveFileDialog outputSaveDialog;
        private System.Windows.Forms.RadioButton radioOneFile;
        private System.Windows.Forms.TextBox filterTextBox;
        private System.Windows.Forms.Label titleLabel;
        private System.Windows.Forms.Label statusLabel;
        private System.Windows.Forms.Button browseButton;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;
        private System.Windows.Forms.Label progressLabel;
        private System.Windows.Forms.ProgressBar exportProgress;
        private System.Windows.Forms.Label infoLabel;
        private System.Windows.Forms.Label countLabel;
        private System.Windows.Forms.DataGridView resultsGrid;
        private System.Windows.Forms.GroupBox optionsGroup;
        private System.Windows.Forms.PictureBox logoPicture;
        private System.Windows.Forms.PictureBox bannerPicture;
        private System.Windows.Forms.Button demoButton;
        private System.Windows.Forms.ComboBox namingComboBox;
        private System.Windows.Forms.ComboBox formatComboBox;
        private System.Windows.Forms.Label formatLabel;
        private System.Windows.Forms.Label namingLabel;
        private System.Windows.Forms.Button runButton;
        private System.Windows.Forms.Label outputLabel;
        private System.Windows.Forms.PictureBox iconPicture;
        private System.Windows.Forms.Label pathLabel;
        private System.Windows.Forms.Label fileNameLabel;
        private System.Windows.Forms.Label userIdLabel;
        private System.Windows.Forms.TextBox userIdBox;
        private System.Windows.Forms.Label passwordLabel;
        private System.Windows.Forms.TextBox passwordBox;
        private System.ComponentModel.BackgroundWorker backgroundWorker;
        private System.Windows.Forms.Button browseOutputButton;
        #endregion

        /// <summary>
        /// Backing field for the Client property.
        /// </summary>
        IEWSClient exchangeClient;
        List<string> messageFiles = new List<string>();
        List<System.DateTime> messageDates = new List<System.DateTime>();
        string archivePath = string.Empty;
        string exportPrefix = string.Empty;
        string exportSuffix = string.Empty;
        string defaultExtension = string.Empty;
        /// <summary>
        /// PrepareForm reads element 0, so the list must hold at least one path before the form
        /// loads.
        /// </summary>
        public ArrayList srcMboxFiles = new ArrayList();
        public string GlobalFolderName = string.Empty;

        ArrayList pendingFiles = new ArrayList();
        int nestingLevel = 1;
        ArrayList processedFiles = new ArrayList();

        #region Client Property
        /// <summary>
        /// ExportMboxFiles calls CreateFolder on this client once per source file, so it must be
        /// set before an export starts.
        /// </summary>
        public IEWSClient Client
        {
            get { return exchangeClient; }
            set { exchangeClient = value; }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the frmMainControl class.
        /// </summary>
        public frmMainControl()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // Attached in code after InitializeComponent, so the designer-created controls already
            // exist when the handler can run.
            FormClosing += new FormClosingEventHandler(frmMainControl_FormClosing);
        }


        #endregion

        /// <summary>
        /// Prefixes the caption with repeated copies of string resource 158 until they fill the
        /// space left of a centred title, so the title text appears centred in the title bar.
        /// </summary>
        private void PadTitle()
        {

            // One Graphics object serves both measurements and is disposed once both are taken.
            Graphics grpText = CreateGraphics();

            // Width / 2 is integer division done before the float conversion, so a form 601 wide
            // gives 300.
            float halfWidthOfForm = this.Width / 2;
            SizeF widthOfMessage = grpText.MeasureString(this.Text.Trim(), this.Font);
            // Left offset at which the trimmed title would start if it were centred.
            double initialXPosition = halfWidthOfForm - (widthOfMessage.Width / 2);
            // Write the title 

            widthOfMessage = grpText.MeasureString(StringResources.GetString(158), this.Font);
            double widthOfDash = widthOfMessage.Width;
            grpText.Dispose();

            // The line starts with one copy, so even a title too wide to centre still gets a
            // single piece in front.
            String strLine = StringResources.GetString(158);
            // With halfWidthOfForm 300 and a title 200 wide, initialXPosition is 200. With a 10-wide
            // piece the loop runs 19 times (cumulative 0 to 180), so with the first copy 20 pieces
            // fill exactly 200. A title wider than the form gets only the first copy.
            for (double cumulativeWidth = 0; cumulativeWidth + widthOfDash < initialXPosition; cumulativeWidth = cumulativeWidth + widthOfDash)
            {
                strLine = strLine + StringResources.GetString(158);
            }
            // The result replaces Text, so a second call would measure the already prefixed
            // caption and add more pieces.
            this.Text = strLine + this.Text.Trim();

        }

       

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                if (components != null)
                    components.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// PrepareForm sets the defaults first; RestoreControls then runs, the same call
        /// ExportMboxFiles makes when an export ends.
        /// </summary>
        private void OnFormLoad(object sender, EventArgs e)
        {
            PrepareForm();
            RestoreControls();
        }

        /// <summary>
        /// Sets the initial control state and output path; the shown code returns only true, and
        /// any exception, such as an empty srcMboxFiles, reaches the caller.
        /// </summary>
        private bool PrepareForm()
        {
            // Demo mode hides demoButton; otherwise the button shows and logoPicture is disabled.
            if (blDemo == true)
            {
                demoButton.Visible = false;
            }
            else
            {
                demoButton.Visible = true;
                logoPicture.Enabled = false;
            }
            // Mode 0 keeps the source file's name, in BuildMessageFileName.
            fileNameMode = 0;

            //set the format defaults
            this.namingComboBox.SelectedIndex = 0;
            // exportMode is kept in step with the first entry of formatComboBox.
            this.formatComboBox.SelectedIndex = 0;
            exportMode = 0;
            this.namingComboBox.Enabled = false;

            //set the default output directory
            this.outputPathBox.Text = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

            //set up the default save as dialog
            this.outputSaveDialog.InitialDirectory = outputPathBox.Text;

            // Extension taken from string resource 161 and kept for later use.
            defaultExtension = StringResources.GetString(161);

            string strDefaultName;
            string strDefaultDate;

            DateTime now = DateTime.Now;
            // Timestamp in the format held by string resource 174, appended to resource 207 to
            // form the default output name.
            strDefaultDate = now.ToString(StringResources.GetString(174));

            strDefaultName = StringResources.GetString(207) + strDefaultDate;

            this.outputSaveDialog.FileName = strDefaultName;
            // The output path becomes the desktop folder, the separator resource 220, the default
            // name and the ending resource 223.
            outputPathBox.Text = outputPathBox.Text + StringResources.GetString(220) + strDefaultName + StringResources.GetString(223);


            // Each RemoveAt(4) drops whatever item has slid into index 4, so nine calls remove
            // original items 4 to 12 and keep items 0 to 3 and any after 12; fewer than 13 items
            // makes a call throw ArgumentOutOfRangeException.
            if (blProfessionalEd == false)
            {

                this.formatComboBox.Items.RemoveAt(4);
                this.formatComboBox.Items.RemoveAt(4);
                this.formatComboBox.Items.RemoveAt(4);
                this.formatComboBox.Items.RemoveAt(4);
                this.formatComboBox.Items.RemoveAt(4);
                this.formatComboBox.Items.RemoveAt(4);
                this.formatComboBox.Items.RemoveAt(4);
                this.formatComboBox.Items.RemoveAt(4);
                this.formatComboBox.Items.RemoveAt(4);                
            }

            // With C:\Mail\Inbox.mbox the label shows Inbox.mbox; a path with no backslash leaves
            // the label unchanged.
            int intLastFileSeparatorPos = srcMboxFiles[0].ToString().LastIndexOf('\\');
            if (intLastFileSeparatorPos != -1)
            {
                string strSelectedFile = srcMboxFiles[0].ToString().Substring(intLastFileSeparatorPos + 1);
                fileNameLabel.Text = strSelectedFile;
            }

            return true;
        }

        /// <summary>
        /// Builds the export name from subject, sender and delivery date in the layout chosen by
        /// fileNameMode. Counter is used only by mode 9, and a fileNameMode outside 0 to 9 returns an
        /// empty string.
        /// </summary>
        string BuildFileName(MapiMessage mapiMessage, MailMessage msgMail, int Counter)
        {
            // Every part starts empty, so a part whose try block fails simply leaves an empty
            // segment in the name.
            string strFileName = string.Empty;
            string strSubject = string.Empty;
            string strSender = string.Empty;
            string strDay = string.Empty;
            string strMonth = string.Empty;
            string strYear = string.Empty;
            string strHour = string.Empty;
            string strMin = string.Empty;
            string strSec = string.Empty;

            try
            {
                // A null Subject throws inside the try and the empty default is kept.
                if (msgMail.Subject.Length > 0)
                {
                    strSubject = msgMail.Subject;
                    strSubject = strSubject.Trim();

                    // Characters that Windows does not allow in file names, plus tab and newline,
                    // become underscores.
                    strSubject = strSubject.Replace(':', '_');
                    strSubject = strSubject.Replace('*', '_');
                    strSubject = strSubject.Replace('?', '_');
                    strSubject = strSubject.Replace('>', '_');
                    strSubject = strSubject.Replace('<', '_');
                    strSubject = strSubject.Replace('|', '_');
                    strSubject = strSubject.Replace('\"', '_');
                    strSubject = strSubject.Replace('\\', '_');
                    strSubject = strSubject.Replace('/', '_');
                    strSubject = strSubject.Replace('\t', '_');
                    strSubject = strSubject.Replace('\n', '_');
                }
            }
            catch
            {
                ;
            }

            try
            {
                // A null From throws inside the try and the sender segment stays empty.
                if (msgMail.From.ToString().Length > 0)
                {
                    strSender = msgMail.From.ToString();
                    strSender = strSender.Trim();

                    strSender = strSender.Replace(':', '_');
                    strSender = strSender.Replace('*', '_');
                    strSender = strSender.Replace('?', '_');
                    strSender = strSender.Replace('>', '_');
                    strSender = strSender.Replace('<', '_');
                    strSender = strSender.Replace('|', '_');
                    strSender = strSender.Replace('\"', '_');
                    strSender = strSender.Replace('\\', '_');
                    strSender = strSender.Replace('/', '_');
                    strSender = strSender.Replace('\t', '_');
                    strSender = strSender.Replace('\n', '_');
                }
            }
            catch
            {
                ;
            }

            // The MAPI delivery time is tried first; if that access throws, for example when
            // mapiMessage is null, the date of msgMail is used. Numbers are not zero padded: 5
            // March 2021 gives 5, 3 and 2021.
            try
            {
                strDay = mapiMessage.DeliveryTime.Day.ToString();
                strMonth = mapiMessage.DeliveryTime.Month.ToString();
                strYear = mapiMessage.DeliveryTime.Year.ToString();
                strHour = mapiMessage.DeliveryTime.Hour.ToString();
                strMin = mapiMessage.DeliveryTime.Minute.ToString();
                strSec = mapiMessage.DeliveryTime.Second.ToString();
            }
            catch
            {
                strDay = msgMail.Date.Day.ToString();
                strMonth = msgMail.Date.Month.ToString();
                strYear = msgMail.Date.Year.ToString();
                strHour = msgMail.Date.Hour.ToString();
                strMin = msgMail.Date.Minute.ToString();
                strSec = msgMail.Date.Second.ToString();
            }

            // Mode 0 is subject, then day, month and year, with resources 232 and 235 as
            // separators.
            if (fileNameMode == 0)
            {
                strFileName = strSubject + StringResources.GetString(232) + strDay + StringResources.GetString(235) + strMonth + StringResources.GetString(235) + strYear;
            }
            else if (fileNameMode == 1)
            {
                strFileName = strSender + StringResources.GetString(232) + strSubject + StringResources.GetString(232) + strYear + StringResources.GetString(235) + strMonth + StringResources.GetString(235) + strDay;
            }
            else if (fileNameMode == 2)
            {
                strFileName = strSender + StringResources.GetString(232) + strSubject + StringResources.GetString(232) + strDay + StringResources.GetString(235) + strMonth + StringResources.GetString(235) + strYear;
            }
            else if (fileNameMode == 3)
            {
                strFileName = strDay + StringResources.GetString(235) + strMonth + StringResources.GetString(235) + strYear + StringResources.GetString(232) + strSender + StringResources.GetString(232) + strSubject;
            }
            else if (fileNameMode == 4)
            {
                // Mode 4 puts resource 158 between the date and the time parts.
                strFileName = strYear + StringResources.GetString(235) + strMonth + StringResources.GetString(235) + strDay + StringResources.GetString(158) + strHour + StringResources.GetString(232) + strMin + StringResources.GetString(232) + strSec + StringResources.GetString(232) + strSender + StringResources.GetString(232) + strSubject;
            }
            else if (fileNameMode == 5)
            {
                // Hour and minute are joined with no separator, so 9:05 becomes 95 and 10:15
                // becomes 1015.
                strFileName = strYear + StringResources.GetString(235) + strMonth + StringResources.GetString(235) + strDay + StringResources.GetString(235) + strHour + strMin;
            }
            else if (fileNameMode == 6)
            {
                strFileName = strSender + StringResources.GetString(232) + strYear + StringResources.GetString(235) + strMonth + StringResources.GetString(235) + strDay + StringResources.GetString(235) + strHour + strMin;
            }
            else if (fileNameMode == 7)
            {
                strFileName = strMonth + StringResources.GetString(235) + strDay + StringResources.GetString(235) + strYear + StringResources.GetString(232) + strSubject + StringResources.GetString(232) + strSender;
            }
            else if (fileNameMode == 8)
            {
                strFileName = strYear + StringResources.GetString(235) + strMonth + StringResources.GetString(235) + strDay + StringResources.GetString(232) + strSender + StringResources.GetString(232) + strSubject;
            }
            else if (fileNameMode == 9)
            {
                // Mode 9 uses only the counter, so message 7 is named 7.
                strFileName = Counter.ToString();
            }
            // No extension is added here; callers append any they need.
            return strFileName;
        }

        /// <summary>
        /// Exports every file in srcMboxFiles, one at a time, and then shows the summary and opens
        /// the output folder.
        /// </summary>
        private void ExportMboxFiles()
        {
            try
            {
                // skip the files path 
                int sourceLength = strSourceDirectory.Length;
                int fCntr = 0;
                // Counts source files whose processing threw; the count is reported by
                // SkippedFilesNote.
                int nSkipped = 0;

                while (fCntr < srcMboxFiles.Count)
                {
                    try
                    {
                        bool blMboxFile = false;
                        // A result of -1 calls RestoreControls but does not skip the file; it goes
                        // on as a non-mbox file because blMboxFile stays false.
                        int fileType = CheckMboxFile(srcMboxFiles[fCntr].ToString());
                        if (fileType == -1)
                        {
                            RestoreControls();
                        }
                        else if (fileType == 1)
                        {
                            blMboxFile = true;
                        }

                        // if stop flag is true return back 
                        if (cancelRequested == true)
                        {
                            break;
                        }

                        string strFolderTree = string.Empty;

                        // The relative path is everything after strSourceDirectory and one
                        // separator character, so with source D:\M the file D:\M\Inbox gives
                        // Inbox. An entry that does not start with strSourceDirectory, or is not
                        // longer than it, makes Substring throw. The inner catch then skips that
                        // file, which the summary counts.
                        string strFolderPath = srcMboxFiles[fCntr].ToString().Substring(sourceLength + 1);

                        // Remove the extension from the root folder name if it exists
                        if (strFolderPath.Length > 4)
                        {
                            // When the last four characters equal resource 238, Replace removes
                            // every occurrence of it in the path, not only the trailing one.
                            string strTmp = strFolderPath.Substring(strFolderPath.Length - 4, 4);

                            if (strTmp == StringResources.GetString(238))
                                strFolderPath = strFolderPath.Replace(StringResources.GetString(238), "");

                        }
                        // Check if there is some folder structure exists for managing seq folders problem 
                        int intCheckFolderStructure = strSourceDirectory.LastIndexOf('\\');

                        // If root choosen is folder than create the same structure 
                        // Otherwise create the folder from the files name to handle the seq problem 
                        if (intCheckFolderStructure == -1)
                            intCheckFolderStructure = srcMboxFiles[fCntr].ToString().LastIndexOf('\\');

                        // If there is some structure check if choosen folder is root or include some structure 
                        if (intCheckFolderStructure != -1)
                        {
                            int intLastFileSeparatorPos = srcMboxFiles[fCntr].ToString().LastIndexOf('\\');
                            if (intLastFileSeparatorPos != -1)
                            {
                                string strSelectedFile = srcMboxFiles[fCntr].ToString().Substring(intLastFileSeparatorPos + 1);
                                string strShortName = strSelectedFile;

                                // check the length is grater  
                                if (strShortName.Length > 40)
                                {
                                    strShortName = strShortName.Remove(0, strShortName.Length - 40);

                                    strShortName = StringResources.GetString(247) + strShortName;
                                }
                                shortFileName = strShortName;
                            }

                            // Occurrences of resource 254 become resource 220 before the path is
                            // split into segments.
                            strFolderPath = strFolderPath.Replace(StringResources.GetString(254), StringResources.GetString(220));
                            // Now create the subfolder structure 
                            while (intCheckFolderStructure != -1)
                            {
                                intCheckFolderStructure = strFolderPath.IndexOf('\\');
                                if (intCheckFolderStructure != -1)
                                {
                                    string strCurFolder = strFolderPath.Substring(0, intCheckFolderStructure);
                                    strFolderTree = strFolderTree + strCurFolder + StringResources.GetString(265);
                                    strFolderPath = strFolderPath.Remove(0, intCheckFolderStructure + 1);
                                }
                                else
                                {
                                    // Check if the file list selection is from one level 
                                    if (blMboxFile == false)
                                    {
                                        // No need to copy the last name 
                                        // Since that same has been selected to export and its the root folder 
                                        // for the selected files 
                                        break;
                                    }
                                    strFolderTree = strFolderTree + strFolderPath;
                                    break;
                                }
                            }
                        }
                        // Create the folder 
                        string strExportPath = outputPathBox.Text + StringResources.GetString(265) + strFolderTree;
                        currentFolderPath = strExportPath;
                        // If CreateFolder throws, the inner catch skips this file and counts it,
                        // and the loop goes on.
                        targetFolder = Client.CreateFolder(mailboxInfo.RootUri, strExportPath);

                        // A CheckMboxFile result of 1 sends the file through MboxrdStorageReader
                        // and ReadFolderStructure. Any other result goes to
                        // ReadMessageFile.
                        if (blMboxFile == false)
                            ReadMessageFile(fCntr, SavingType.EXCHANGE, null, "", srcMboxFiles[fCntr].ToString(), "");
                        else
                        {
                            // The stream is opened read-only and handed to the reader, which walks
                            // the folders through ReadFolderStructure.
                            FileStream fsSrcFile = new FileStream(srcMboxFiles[fCntr].ToString(), FileMode.Open, FileAccess.Read);
                            MboxrdStorageReader mboxStorageReader = new MboxrdStorageReader(fsSrcFile, false);
                            ReadFolderStructure(SavingType.EXCHANGE, mboxStorageReader, null, "", srcMboxFiles[fCntr].ToString(), "");
                            // Released only after ReadFolderStructure returns.
                            mboxStorageReader.Dispose();
                        }
                    }
                    catch
                    {
                        nSkipped++;
                    }
                    // The index moves on even after a failure, so a failed file is never retried.
                    fCntr++;
                }

                String strMessage;
                // Cancelled and completed runs use different summary wording; both add the output
                // path and the skipped count.
                if (cancelRequested == true)
                    strMessage = StringResources.GetString(268);
                else
                    strMessage = StringResources.GetString(307);

                strMessage = strMessage + StringResources.GetString(376) + outputPathBox.Text.Trim();
                strMessage += SkippedFilesNote(nSkipped);

                // Get the folder of the output file
                string strDestFolder = string.Empty;
                // strDestFolder keeps the output text up to and including its last backslash, so
                // C:\Out\Name gives C:\Out\; with no backslash it stays empty.
                int index = outputPathBox.Text.LastIndexOf('\\');
                if (index != -1)
                {
                    strDestFolder = outputPathBox.Text.Substring(0);
                    strDestFolder = strDestFolder.Remove(index + 1);
                }
                
                // Controls are restored before the summary box, so the form is usable again while
                // the message shows.
                RestoreControls();

                TopMostMessageBox.Show(strMessage, strMessageBoxCaption);

                if (blDemo == true)
                {
                    strMessage = StringResources.GetString(518);

                    TopMostMessageBox.Show(strMessage, strMessageBoxCaption);
                }

                // The folder is opened through the program named by string resource 752, and only
                // when it exists.
                if (Directory.Exists(strDestFolder))
                    Process.Start(StringResources.GetString(752), strDestFolder);
            }
            catch (System.Exception x)
            {
                MessageBox.Show(x.Message);

                RestoreControls();
            }

        }


    }
}
