/*
 * These are the main form's event handlers. The format combo sets an export mode number, and that
 * number decides the proposed output path and which converter StartExport runs. Every mode except
 * 12 runs its converter on a new thread. Mode 12 first signs in to Exchange Web Services on a
 * BackgroundWorker. The fields exportMode, defaultExtension, workerThread, cancelRequested and the
 * output path box carry the user's choice from ModeChanged and BrowseOutput to StartExport.
 * UpdateProgress, changeCaption, Waiting, RestoreControls and CloseForm each re-run themselves on
 * the UI thread through Invoke, so they can be called from worker threads. A small helper class
 * shows message boxes owned by a top-most form.
 */
using System;
using System.ComponentModel;
using Aspose.Email.Clients.Exchange;
using System.Drawing;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Aspose.Email;
using System.Threading;
using Aspose.Email.Clients.Exchange.WebService;
using System.Net.Mail;
using Chilkat;
using Support;
using Attachment=Aspose.Email.Attachment;

namespace QuadeRio
{
    public partial class frmMainControl : System.Windows.Forms.Form
    {

        #region ModeChanged
        /// <summary>
        /// Resets the output controls for the chosen format and sets defaultExtension. StartExport
        /// later compares that value to choose between the folder branch and the PST branch. Mode 0
        /// proposes a timestamped .pst file on the desktop. Mode 12 hides the path controls and
        /// shows the sign-in boxes. Every other mode proposes a timestamped folder on the desktop.
        /// </summary>
        private void ModeChanged(object sender, EventArgs e)
        {
            outputPathBox.Text = "";
            namingLabel.Visible = true;
            namingComboBox.Visible = true;
            outputLabel.Visible = true;
            outputPathBox.Visible = true;
            browseOutputButton.Visible = true;

            // The user ID and password boxes stay hidden in every mode except 12.
            userIdLabel.Visible = false;
            userIdBox.Visible = false;
            passwordLabel.Visible = false;
            passwordBox.Visible = false;


            // exportMode is also read by StartExport, BrowseOutput and RestoreControls, so it must
            // be set before the mode-specific steps below.
            exportMode = formatComboBox.SelectedIndex;

            if (exportMode == 0)
            {
                // PST
                namingComboBox.Enabled = false;
                outputPathBox.Text = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                outputSaveDialog.InitialDirectory = outputPathBox.Text;
                defaultExtension = StringResources.GetString(161);

                    var timestamp = DateTime.Now.ToString(StringResources.GetString(174));
                    var strNewFileName = StringResources.GetString(207) + timestamp;
                    outputSaveDialog.FileName = strNewFileName;

                    // The box holds the full path with .pst added, while the save dialog gets only
                    // the bare file name. BrowseOutput replaces the box with whatever the dialog
                    // returns.
                    outputPathBox.Text = outputPathBox.Text + "\\" + strNewFileName + ".pst";
                   
            }
            else if (exportMode == 12)
            {
                // Mode 12 gets the folder extension as well, but StartExport tests exportMode 12
                // before it looks at defaultExtension.
                defaultExtension = StringResources.GetString(7206);

                namingLabel.Visible = false;
                namingComboBox.Visible = false;
                outputLabel.Visible = false;
                outputPathBox.Visible = false;
                browseOutputButton.Visible = false;

                userIdLabel.Visible = true;
                userIdBox.Visible = true;
                passwordLabel.Visible = true;
                passwordBox.Visible = true;
            }
            else
            {
                // Modes 5 and 11 offer no naming choice; RestoreControls repeats this rule when a
                // run ends.
                if (exportMode == 5 || exportMode == 11)
                    namingComboBox.Enabled = false;
                else
                    namingComboBox.Enabled = true;

                var timestamp = DateTime.Now.ToString(StringResources.GetString(174));
                string strDefaultDir = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                // The folder is only proposed here. StartExport creates it if it does not exist
                // yet.
                strDefaultDir += StringResources.GetString(7339) + timestamp;
                outputPathBox.Text = strDefaultDir;

                defaultExtension = StringResources.GetString(7206);
            }
        }
        #endregion


        #region GridCellClicked
        private void GridCellClicked(object sender,
            DataGridViewCellEventArgs e)
        {
        }
        #endregion

        #region StartExport

        #region - Main Section ...
        /// <summary>
        /// The same button starts and stops a run. When its text is "Stop", the handler asks
        /// whether to cancel and records the answer in cancelRequested. Otherwise it checks the
        /// source list and the output path, then starts the converter that matches exportMode.
        /// </summary>
        private void StartExport(object sender, EventArgs e)
        {
            try
            {
                if (runButton.Text == "Stop")
                {
                    // The worker is suspended while the question is open and resumed afterwards,
                    // whichever answer is given.
                    if (workerThread != null)
                        workerThread.Suspend();

                    string msg = StringResources.GetString(7363);
                    MessageBoxButtons buttons = MessageBoxButtons.YesNo;
                    DialogResult result = MessageBox.Show(msg, this.strMessageBoxCaption, buttons, MessageBoxIcon.Question);
                    if (result == System.Windows.Forms.DialogResult.Yes)
                    {

                        cancelRequested = true;

                    }
                    else
                    {

                        cancelRequested = false;

                    }

                    if (workerThread != null)
                        workerThread.Resume();

                }
                else
                {
                    // Maximum is one step per source file, and UpdateProgress moves the bar by
                    // file number. It is set even when the list is empty, just before the warning
                    // below returns.
                    exportProgress.Maximum = srcMboxFiles.Count;

                    if (srcMboxFiles.Count == 0)
                    {
                        System.Windows.Forms.MessageBox.Show("Please select Source", strMessageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }

                    // Mode 12 has no output folder, so the path box gets a timestamp string
                    // instead. The run continues on backgroundWorker, whose DoWork handler signs
                    // in before anything is exported.
                    if (exportMode == 12)
                    {
                        outputPathBox.Text = DateTime.Now.ToString(StringResources.GetString(7557));

                        runButton.Enabled = false;
                        userIdBox.Enabled = false;
                        passwordBox.Enabled = false;

                        backgroundWorker.RunWorkerAsync();

                    }
                    else
                    {
                        if (outputPathBox.Text.Trim() != "")
                        {
                            // After ModeChanged or BrowseOutput, mode 0 holds the string at 161
                            // and every other mode holds the string at 7206. This comparison
                            // therefore splits file-per-message output from PST output.
                            if (defaultExtension == StringResources.GetString(7206))
                            {
                                if (!Directory.Exists(outputPathBox.Text))
                                {
                                    Directory.CreateDirectory(outputPathBox.Text);
                                }
                                // Modes 2 and 3 share the EML converter, and modes 6 and 7 share
                                // the HTML converter.
                                if (exportMode == 2 || exportMode == 3)
                                    workerThread = new Thread(new ThreadStart(ExtractMboxFoldersToEml));

                                #region Extra Utilities checking
                                else if (exportMode == 1)
                                    workerThread = new Thread(new ThreadStart(ExtractMboxFoldersToMsg));
                                else if (exportMode == 4)
                                    workerThread = new Thread(new ThreadStart(ExtractMboxFoldersToPdf));
                                else if (exportMode == 5)
                                    workerThread = new Thread(new ThreadStart(ExtractMboxFoldersToMbox));
                                else if (exportMode == 6 || exportMode == 7)
                                    workerThread = new Thread(new ThreadStart(ConvertMboxFilesToHtml));
                                #endregion

                                else if (exportMode == 8)
                                    workerThread = new Thread(new ThreadStart(ExtractMboxFoldersToXps));
                                else if (exportMode == 9)
                                    workerThread = new Thread(new ThreadStart(ExtractMboxFoldersToDoc));
                                else if (exportMode == 10)
                                    workerThread = new Thread(new ThreadStart(ExtractMboxFoldersToDocxOrRtf));
                                else if (exportMode == 11)
                                {
                                    // For mode 11, archivePath is built from the chosen folder
                                    // plus a timestamp and a fixed suffix. The path box gets its
                                    // own suffix, and that folder is created. Both fields are set
                                    // before the thread starts.
                                    var timestamp = DateTime.Now.ToString(StringResources.GetString(7602));
                                    archivePath = outputPathBox.Text;
                                    archivePath = archivePath + "\\" + timestamp + "_Emails_to_PDF_Output";
                                    outputPathBox.Text = outputPathBox.Text + StringResources.GetString(7632);
                                    Directory.CreateDirectory(outputPathBox.Text);
                                    workerThread = new Thread(new ThreadStart(ExtractMboxFoldersToArchive));
                                }

                                // The controls are locked only when a thread was created;
                                // RestoreControls unlocks them when the run ends.
                                if (workerThread != null)
                                {
                                    runButton.Text = "Stop";
                                    browseOutputButton.Enabled = false;
                                    namingComboBox.Enabled = false;
                                    formatComboBox.Enabled = false;
                                }

                                workerThread.Start();
                            }
                            else if (defaultExtension == StringResources.GetString(161))
                            {
                                workerThread = new Thread(new ThreadStart(ConvertMailboxesToPst));
                                if (workerThread != null)
                                {
                                    runButton.Text = "Stop";
                                    namingComboBox.Enabled = false;
                                    formatComboBox.Enabled = false;
                                }
                                workerThread.Start();
                            }
                        }
                        else
                        {

                            System.Windows.Forms.MessageBox.Show("Please select Output", strMessageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);

                            return;
                        }


                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception while starting or stopping is shown in full, and the form stays
                // open.
                System.Windows.Forms.MessageBox.Show(ex.ToString());
                
            }
        }
        #endregion



        #endregion


        #region BrowseOutput
        /// <summary>
        /// For mode 0, picks the .pst file through the save dialog and proposes a timestamped name.
        /// For every other mode, picks a parent folder and at once creates a timestamped subfolder
        /// inside it.
        /// </summary>
        private void BrowseOutput(object sender, EventArgs e)
        {
            string currentTime;
            string strDefaultDir;

            if (exportMode == 0)
            {
                currentTime = DateTime.Now.ToString(StringResources.GetString(174));
                outputSaveDialog.FileName = StringResources.GetString(207) + currentTime;
                if (outputSaveDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    outputPathBox.Text = outputSaveDialog.FileName;
                    defaultExtension = StringResources.GetString(161);
                }
            }
            else
            {
                // The box is cleared before the dialog opens. If the dialog is cancelled, the box
                // stays empty and StartExport asks for an output.
                outputPathBox.Text = string.Empty;

                //Get Output folder if All files selected ...
                folderBrowserDialog.SelectedPath = string.Empty;
                if (folderBrowserDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }

                currentTime = DateTime.Now.ToString(StringResources.GetString(174));
                strDefaultDir = folderBrowserDialog.SelectedPath;
                strDefaultDir += StringResources.GetString(7339) + currentTime;
                // The folder is created here at once, unlike the path ModeChanged only proposes.
                Directory.CreateDirectory(strDefaultDir);

                outputPathBox.Text = strDefaultDir;
                defaultExtension = StringResources.GetString(7206);
            }

        }
        #endregion

        #region Office365Option()

        /// <summary>
        /// Runs on the BackgroundWorker thread.
        /// </summary>
        public void Office365Option()
        {
            // Both boxes must be non-blank. Signs in with them to the fixed EWS address from the
            // resource strings, reads the mailbox info, and then passes control to
            // RunMailboxExport. Every failure path shows a warning and calls RestoreControls,
            // because StartExport disabled the run button and both boxes before starting the
            // worker.
            try
            {

                if ((userIdBox.Text.Trim() != string.Empty)
                    && (passwordBox.Text.Trim() != string.Empty))
                {
                    try
                    {
                        // -1 puts the bar into marquee style while the sign-in runs.
                        UpdateProgress(-1);
                        // Cleared first, so that info left from an earlier run is never used when
                        // this sign-in fails.
                        mailboxInfo = null;

                        // The domain is empty, so only the user ID and password are sent.
                        System.Net.NetworkCredential cred = new System.Net.NetworkCredential(userIdBox.Text, passwordBox.Text, "");
                        Client = EWSClient.GetEWSClient(
                            StringResources.GetString(7722),
                            cred);

                        // Folder paths on this client use '/' between levels.
                        Client.UseSlashAsFolderSeparator = true;
                        mailboxInfo = Client.GetMailboxInfo(userIdBox.Text);
                        
                     

                        if (Client == null)
                        {
                            System.Windows.Forms.MessageBox.Show("The specified user ID is wrong, Please input the correct User Id.", strMessageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            RestoreControls();
                            return;
                        }
                    }
                    catch
                    {
                        // Any failure here leaves mailboxInfo empty, so the message appears and
                        // the export does not start.
                        if (mailboxInfo == null)
                        {
                            System.Windows.Forms.MessageBox.Show("The specified user ID is wrong, Please input the correct User Id.", strMessageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            RestoreControls();
                            return;
                        }
                    }

                    // Reached when no exception occurred, or when one occurred after mailboxInfo
                    // had already been set.
                    RunMailboxExport();

                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("Please input connecting URL, User Id and User Password.", strMessageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    RestoreControls();

                }


            }
            catch (Exception)
            {
                // Reached by any exception that escapes the inner sign-in handling or
                // RunMailboxExport.
                System.Windows.Forms.MessageBox.Show(StringResources.GetString(7908), strMessageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                RestoreControls();
            }

        }
        #endregion

        #region RunMailboxExport()
        /// <summary>
        /// Called on the BackgroundWorker thread, so it first moves itself to the UI thread. It
        /// then starts ExportMboxFiles on its own thread, and the BackgroundWorker finishes while
        /// that thread keeps running. The run button is re-enabled so that it can act as Stop.
        /// </summary>
        private void RunMailboxExport()
        {
            try
            {
                if (this.statusLabel.InvokeRequired == false)
                {
                    this.runButton.Enabled = true;

                    // The path box gets the same timestamp format that StartExport uses for mode
                    // 12.
                    outputPathBox.Text = DateTime.Now.ToString(StringResources.GetString(7557));
                    
                    workerThread = new Thread(new ThreadStart(ExportMboxFiles));

                    if (workerThread != null)
                    {
                        runButton.Text = "Stop";
                        browseOutputButton.Enabled = false;
                        userIdBox.Enabled = false;
                        passwordBox.Enabled = false;
                    }

                    workerThread.Start();

                }
                else
                {
                    // Invoke waits, so the BackgroundWorker thread does not return until the
                    // export thread has been started.
                    InvokeDelegate d = new InvokeDelegate(RunMailboxExport);
                    this.Invoke(d, new object[0]);
                }
            }
            catch 
            {

                // Any failure while starting ends the run through RestoreControls.
                RestoreControls();
            }

        }
        #endregion



        #region OnExportDoWork
        /// <summary>
        /// Office365Option handles its own failures, so anything still thrown here is dropped and
        /// does not end the worker with an error.
        /// </summary>
        private void OnExportDoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                this.Office365Option();
            }
            catch { }
        }
        #endregion

        #region NamingChanged
        private void NamingChanged(object sender, EventArgs e)
        {
            // fileNameMode keeps the naming choice for the converters to read.
            fileNameMode = namingComboBox.SelectedIndex;
        }
        #endregion

        #region Progress and end of run
        /// <summary>
        /// Moves the progress bar to file num; -1 shows it busy with no count. Like the methods
        /// below, it is called from the worker thread and runs on the UI thread.
        /// </summary>
        private void UpdateProgress(int num)
        {
            if (exportProgress.InvokeRequired)
            {
                this.Invoke(new ProgressDelegate(UpdateProgress), new object[] { num });
                return;
            }
            if (num == -1)
                exportProgress.Style = ProgressBarStyle.Marquee;
            else
            {
                exportProgress.Style = ProgressBarStyle.Blocks;
                // Value must stay between 0 and the file count that StartExport set as Maximum, or
                // the progress bar throws ArgumentOutOfRangeException.
                exportProgress.Value = num;
            }
        }

        /// <summary>
        /// Shows the current file and how many of its messages have been read.
        /// </summary>
        private void changeCaption(int count)
        {
            if (statusLabel.InvokeRequired)
            {
                this.Invoke(new TotalChangedDelegate(changeCaption), new object[] { count });
                return;
            }
            // The label reads like "inbox.mbox : 42", using the shared shortFileName field.
            statusLabel.Text = shortFileName + " : " + count;
        }

        /// <summary>
        /// Shows the bar busy: -1 while the archive is stamped and written, -2 while the output
        /// folder is deleted.
        /// </summary>
        private void Waiting(int state)
        {
            if (exportProgress.InvokeRequired)
            {
                this.Invoke(new MaximumDelegate(Waiting), new object[] { state });
                return;
            }
            exportProgress.Style = ProgressBarStyle.Marquee;
            // Any state other than -2 shows the general wait text.
            statusLabel.Text = state == -2 ? "Deleting the output folder..." : "Please wait...";
        }

        /// <summary>
        /// Gives back the controls that StartExport and RunMailboxExport locked. cancelRequested
        /// is left as it is.
        /// </summary>
        private void RestoreControls()
        {
            if (runButton.InvokeRequired)
            {
                this.Invoke(new InvokeDelegate(RestoreControls));
                return;
            }
            // "Convert" is any text other than "Stop", so the next click of the button starts a
            // new run.
            runButton.Text = "Convert";
            runButton.Enabled = true;
            browseOutputButton.Enabled = true;
            formatComboBox.Enabled = true;
            // As ModeChanged leaves it: modes 0, 5 and 11 have no folder choice.
            namingComboBox.Enabled = !(exportMode == 0 || exportMode == 5 || exportMode == 11);
            userIdBox.Enabled = true;
            passwordBox.Enabled = true;
            exportProgress.Style = ProgressBarStyle.Blocks;
            // This returns the bar to block style from the marquee that UpdateProgress(-1) or
            // Waiting set.
            exportProgress.Value = 0;
        }

        private void CloseForm()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new CloseDelegate(CloseForm));
                return;
            }
            // Closing from the UI thread raises FormClosing, which sets cancelRequested if the
            // worker is still alive.
            this.Close();
        }

        /// <summary>
        /// The line a run's summary ends with when files failed and were skipped; empty when none
        /// was, so that such a run is not reported as a full success.
        /// </summary>
        private static string SkippedFilesNote(int count)
        {
            // A count of 3 gives a new line followed by "3 file(s) could not be converted and were
            // skipped.".
            return count == 0 ? string.Empty : Environment.NewLine + count + " file(s) could not be converted and were skipped.";
        }

        /// <summary>
        /// Closing the window asks a running export to stop.
        /// </summary>
        private void frmMainControl_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only the flag is set. The close itself is not cancelled or delayed.
            if (workerThread != null && workerThread.IsAlive)
                cancelRequested = true;
        }
        #endregion

        /// <summary>
        /// These delegate types match the signatures of the methods above, so Invoke can call each
        /// of them on the UI thread.
        /// </summary>
        public delegate void CloseDelegate();
        private delegate void StepDelegate();
        private delegate void ProgressDelegate(int Total);
        private delegate void MaximumDelegate(int Total);
        private delegate void TotalChangedDelegate(int Total);
        private delegate void InvokeDelegate();
    } // End of frmmainControl 

    ///////////////////////////////////TopMostMessageBox class///////////////
    public static class TopMostMessageBox
    {
        /// <summary>
        /// Every overload ends in the three-argument Show, with OK as the default buttons and an
        /// empty title as the default caption.
        /// </summary>
        public static System.Windows.Forms.DialogResult Show(string message)
        {
            return Show(message, string.Empty, MessageBoxButtons.OK);
        }

        public static System.Windows.Forms.DialogResult Show(string message, string title)
        {
            return Show(message, title, MessageBoxButtons.OK);
        }

        public static System.Windows.Forms.DialogResult Show(string message, string title,
            MessageBoxButtons buttons)
        {
            // A 1×1 form is placed just past the virtual screen's bounds and made top-most. It
            // then owns the message box, so the box opens above other windows.
            Form topmostForm = new Form();
            topmostForm.Size = new Size(1, 1);
            topmostForm.StartPosition = FormStartPosition.Manual;
            System.Drawing.Rectangle rect = SystemInformation.VirtualScreen;
            topmostForm.Location = new System.Drawing.Point(rect.Bottom + 10, rect.Right + 10);
            topmostForm.Show();
            topmostForm.Focus();
            topmostForm.BringToFront();
            topmostForm.TopMost = true;
            System.Windows.Forms.DialogResult result = System.Windows.Forms.MessageBox.Show(topmostForm, message, title, buttons);
            // The owner form is disposed only after the modal box returns the user's answer.
            topmostForm.Dispose();
            return result;
        }
    }

}
