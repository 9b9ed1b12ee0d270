/*
 * Converts each queued source file into MHTML output under the chosen export folder, recreating
 * the file's relative folder path below a folder named after the source directory. Each file is
 * classified by CheckMboxFile. A mailbox is opened with an Aspose MboxrdStorageReader and handed
 * to ReadFolderStructure, while anything else goes to ReadMessageFile. Failures per file are
 * counted and reported through SkippedFilesNote. Afterwards the controls are restored, a summary
 * is shown and the export folder opens in Explorer.
 */
using System;
using System.Collections.Generic;

namespace QuadeRio
{
    public partial class frmMainControl : System.Windows.Forms.Form
    {
        // Methods

        #region Methods


        private void ConvertMboxFilesToHtml()
        {
            try
            {
                // Used to strip the source directory and its trailing separator from each file
                // path, which leaves the relative path that is mirrored under the export folder.
                int sourceLength = strSourceDirectory.Length;
                int i = 0;
                int nSkipped = 0;
                while (i < srcMboxFiles.Count)
                {
                    // Errors for one file are counted and the rest still convert; i++ sits
                    // outside this try, so the loop always advances.
                    try
                    {
                        bool blMboxFile = false;
                        // A result of 1 marks a mailbox. Any other value, including -1, leaves
                        // blMboxFile false, so the file is read as a single message file.
                        var fileType = CheckMboxFile(srcMboxFiles[i].ToString());
                        if (fileType == -1)
                        {
                            RestoreControls();
                        }
                        else if (fileType == 1) blMboxFile = true;
                        // Checked once per file after classification, so a cancel stops before the
                        // current file is converted. The summary then reports the abort.
                        if (cancelRequested)
                        {
                            break;
                        }
                        string foldername = string.Empty;
                        var pos = srcMboxFiles[i].ToString().LastIndexOf('\\');
                        if (pos != -1) 
                        {
                            foldername = srcMboxFiles[i].ToString().Substring(pos + 1);
                            string strShortName = foldername;
                            // Keeps only the last 40 characters for display. For example, a
                            // 50-character name loses its first 10 characters and becomes "..."
                            // plus 40 characters, 43 in all.
                            if (strShortName.Length > 40)
                            {
                                strShortName = strShortName.Remove(0, strShortName.Length - 40);
                                strShortName = "..." + strShortName;
                            }
                            shortFileName = strShortName;
                            pos = foldername.LastIndexOf('.');
                            if (pos != -1) foldername = foldername.Substring(0, pos);
                        }
                        string strDestDirectory = string.Empty;
                        string strTmpFolder = string.Empty;
                        // For a source directory such as C:\Mail\Local Folders.sbd, the folder
                        // name becomes "Local Folders", and output goes under exportFolder\Local
                        // Folders.
                        pos = strSourceDirectory.LastIndexOf('\\');
                        if (pos != -1)
                        {
                            strTmpFolder = strSourceDirectory.Substring(pos + 1);
                            if (strTmpFolder.Length > 4)
                            {
                                string tmpLastFourLetters = strTmpFolder.Substring(strTmpFolder.Length - 4, 4);
                                if (tmpLastFourLetters == ".sbd") strTmpFolder = strTmpFolder.Replace(".sbd", "");
                            }
                            strDestDirectory = strTmpFolder;
                            // A failed CreateDirectory is ignored here. strDestDirectory still
                            // points at the path, so a later failure writing into it lands in the
                            // per-file catch and is counted as skipped.
                            try
                            {
                                strDestDirectory = outputPathBox.Text + "\\" + strDestDirectory;
                                if (!System.IO.Directory.Exists(strDestDirectory))
                                {
                                    System.IO.Directory.CreateDirectory(strDestDirectory);
                                }
                            }
                            catch
                            {
                            }
                        }
                        else
                            strDestDirectory = outputPathBox.Text;

                        // Throws when the file path is not longer than the source directory plus a
                        // separator. The per-file catch then counts it as skipped.
                        string folderpath = srcMboxFiles[i].ToString().Substring(sourceLength + 1);
                        if (folderpath.Length > 4)
                        {
                            string strSegment = folderpath.Substring(folderpath.Length - 4, 4);
                            if (strSegment == ".sbd")   folderpath = folderpath.Replace(".sbd", "");
                        }
                        // This pos only decides whether the loop runs at all. If neither path
                        // contains a backslash, the file is written straight into
                        // strDestDirectory.
                        pos = strSourceDirectory.LastIndexOf('\\');
                        if (pos == -1) pos = srcMboxFiles[i].ToString().LastIndexOf('\\');
                        folderpath = folderpath.Replace("/", "\\");
                        if (pos != -1)
                            while (pos != -1)
                            {
                                // Each pass peels off the leading segment. For example,
                                // "Work\Inbox" first appends and creates "\Work", then leaves
                                // "Inbox" for the final-segment branch.
                                pos = folderpath.IndexOf('\\');
                                if (pos != -1)
                                {
                                    string strSegment = folderpath.Substring(0, pos);
                                    if (!System.IO.Directory.Exists(strDestDirectory + '\\' + strSegment))
                                    {
                                        strDestDirectory = strDestDirectory + '\\' + strSegment;
                                        System.IO.Directory.CreateDirectory(strDestDirectory);
                                    }
                                    else
                                        strDestDirectory = strDestDirectory + '\\' + strSegment;
                                    folderpath = folderpath.Remove(0, pos + 1);
                                }
                                else
                                {
                                    // The last segment becomes a folder of its own only when
                                    // blMboxFile is set; otherwise the file is written into its
                                    // parent folder.
                                    string strSegment = folderpath;
                                    // A new mailbox folder is created and used at once. An
                                    // existing one is still appended below, so both paths end with
                                    // the segment in strDestDirectory.
                                    if (blMboxFile)
                                    {
                                        if (!System.IO.Directory.Exists(strDestDirectory + '\\' + strSegment))
                                        {
                                            strDestDirectory = strDestDirectory + '\\' + strSegment;
                                            System.IO.Directory.CreateDirectory(strDestDirectory);
                                            break;
                                        }
                                    }
                                    if (!blMboxFile)
                                    {
                                        break;
                                    }
                                    else
                                        strDestDirectory = strDestDirectory + '\\' + strSegment;

                                    break;
                                }
                            }
                        if (!blMboxFile)
                            ReadMessageFile(i, SavingType.MHTML, null, strDestDirectory, srcMboxFiles[i].ToString(),"");
                        else
                        {
                            // The stream is opened read-only, and the reader walks the mailbox
                            // through ReadFolderStructure, which writes into the folder built
                            // above.
                            System.IO.FileStream srcStream = new System.IO.FileStream(srcMboxFiles[i].ToString(), System.IO.FileMode.Open, System.IO.FileAccess.Read);
                            Aspose.Email.Storage.Mbox.MboxrdStorageReader srcReader = new Aspose.Email.Storage.Mbox.MboxrdStorageReader(srcStream, false);
                            ReadFolderStructure(SavingType.MHTML, srcReader, null, strDestDirectory, srcMboxFiles[i].ToString(),"");
                            srcReader.Dispose();
                        }
                    }
                    catch
                    {
                        // Any exception from classification, path building or conversion lands
                        // here, so one bad file never stops the rest.
                        nSkipped++;
                    }
                    i++;
                }

                string str;

                if (cancelRequested)
                    str = "Process aborted" + Environment.NewLine;
                else
                    str = "Process completed" + Environment.NewLine + Environment.NewLine;
                // The export folder is shown trimmed, and SkippedFilesNote appends the count of
                // files that threw.
                str+= "Export Folder : " + outputPathBox.Text.Trim();
                str += SkippedFilesNote(nSkipped);

                string exportFolder = outputPathBox.Text;
                RestoreControls();
                TopMostMessageBox.Show(str, strMessageBoxCaption);
                if (blDemo)
                {
                    str = "This is demo version. it have limitation in converting messages";
                    TopMostMessageBox.Show(str, strMessageBoxCaption);
                }

                if (System.IO.Directory.Exists(exportFolder))
                {
                    // The path is wrapped in quotes so that a folder containing spaces reaches
                    // Explorer as a single argument.
                    System.Diagnostics.Process.Start("explorer.exe", "\"" + exportFolder + "\"");
                }
            }
            catch(Exception ex)
            {
                // Catches errors outside the per-file loop, such as a failure while showing the
                // summary or starting Explorer, and only displays the message.
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }


        #endregion

    }
}
