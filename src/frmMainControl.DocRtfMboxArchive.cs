/*
 * Converts every path in srcMboxFiles into output under the folder named in outputPathBox, with
 * one method per target: SavingType.DOC, SavingType.DOCX, SavingType.MBOX, or SavingType.NSF
 * followed by packing the output folder into a tar.gz at archivePath. Each method classifies a
 * file with CheckMboxFile. Mbox files go through an MboxrdStorageReader to ReadFolderStructure,
 * other files go to ReadMessageFile, and a file counts as skipped when anything in its pass
 * throws. The DOC, DOCX and NSF methods first rebuild the file's relative folder path beneath a
 * folder named after strSourceDirectory, while the MBOX method writes into the output folder
 * itself. The Word-based methods call InitWord before the loop and CloseWord after it; a method
 * that finishes its loop calls RestoreControls, shows a summary with the skipped count, and starts
 * the process named by resource 752 on the result folder.
 */
using Aspose.Email.Storage.Mbox;
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using SautinSoft;
using Support;

namespace QuadeRio
{
    public partial class frmMainControl : System.Windows.Forms.Form
    {
        /// <summary>
        /// Converts each listed file to DOC through the Word converter, mirroring the source folder
        /// layout under the output folder. An error within one file is counted in nSkipped and the
        /// loop moves on. Only an exception outside the per-file try, such as one from the summary
        /// or Process.Start, reaches the outer handler and its plain message box.
        /// </summary>
        private void ExtractMboxFoldersToDoc()
        {
            try
            {
                // initiating the Word converter
                try
                {
                    // Creation and the serial assignment share one empty catch, so a failure here
                    // is silent and InitWord below is still attempted; if officeConverter cannot
                    // be used, that call throws into its own empty catch as well.
                    officeConverter = new UseOffice();
                    officeConverter.Serial = StringResources.GetString(1497);
                }
                catch { }

                try
                {
                    // A result of 4 is the one value treated as fatal. The resource 1520 message
                    // is shown and the method returns before the loop, so RestoreControls,
                    // CloseWord and the summary are not reached. Any other result, or an
                    // exception, lets the conversion go on.
                    int initResult = officeConverter.InitWord();
                    if (initResult == 4)
                    {
                        string msg = StringResources.GetString(1520);
                        TopMostMessageBox.Show(msg, strMessageBoxCaption);
                        return;
                    }
                }
                catch { }

                // sourceLength is used below to cut the source directory and the character after
                // it off each file path. A listed path shorter than that makes Substring throw,
                // and the file is counted as skipped.
                int sourceLength = strSourceDirectory.Length;
                int nSkipped = 0;

                for (int i = 0; i < srcMboxFiles.Count; i++)
                {
                    try
                    {
                        bool bMboxFile = false;
                        // A result of 1 routes the file to the MboxrdStorageReader branch. A
                        // result of -1 restores the controls first. Any other value falls through to
                        // the single-message reader.
                        int fileType = CheckMboxFile(srcMboxFiles[i].ToString());
                        if (fileType == -1) RestoreControls();
                        else if (fileType == 1)  bMboxFile = true;

                        // Cancellation is polled once per file, after classification and before
                        // any folder is created. A cancel ends the loop with no output for the
                        // current file, and the summary then uses the cancel text.
                        if (cancelRequested) break;

                        string strFolderName = string.Empty;
                        // Only the part after the last backslash is used for the display name in
                        // shortFileName. Names over 40 characters keep their last 40 and get
                        // resource 247 in front, so a 50-character name loses its first 10.
                        // strFolderName is the same name cut at its last dot.
                        int slashPos = srcMboxFiles[i].ToString().LastIndexOf('\\');
                        if (slashPos != -1)
                        {
                            strFolderName = srcMboxFiles[i].ToString().Substring(slashPos + 1);
                            string strShortName = strFolderName;
                            if (strShortName.Length > 40)
                            {
                                strShortName = strShortName.Remove(0, strShortName.Length - 40);
                                strShortName = StringResources.GetString(247) + strShortName;
                            }
                            shortFileName = strShortName;
                            slashPos = strFolderName.LastIndexOf('.');
                            if (slashPos != -1)
                                strFolderName = strFolderName.Substring(0, slashPos);
                        }

                        string strResultDir = string.Empty;
                        string strSourceName = string.Empty;
                        // The result root is outputPathBox plus the last segment of
                        // strSourceDirectory: source C:\Mail\Export with output D:\Out gives
                        // D:\Out\Export. When the segment's last four characters equal resource
                        // 238, Replace removes that string wherever it occurs in the segment. With
                        // no backslash in the source directory, output goes straight into the
                        // output folder.
                        slashPos = strSourceDirectory.LastIndexOf('\\');
                        if (slashPos != -1)
                        {
                            strSourceName = strSourceDirectory.Substring(slashPos + 1);
                            if (strSourceName.Length > 4)
                            {
                                string strSuffix = strSourceName.Substring(strSourceName.Length - 4, 4);

                                if (strSuffix == StringResources.GetString(238)) strSourceName = strSourceName.Replace(StringResources.GetString(238), "");
                            }

                            strResultDir = strSourceName;

                            // A failure to create the root folder is ignored here, and
                            // strResultDir keeps the path as built.
                            try
                            {
                                strResultDir = outputPathBox.Text + '\\' + strResultDir;
                                if (!Directory.Exists(strResultDir))
                                {
                                    Directory.CreateDirectory(strResultDir);
                                }
                            }
                            catch { }
                        }
                        else
                            strResultDir = outputPathBox.Text;

                        // strTemp is the file's path relative to the source directory. With source
                        // C:\Mail (7 characters) and file C:\Mail\Inbox\Sub\Work, Substring(8)
                        // gives Inbox\Sub\Work. The resource 238 test then works on this relative
                        // path the same way as on the source name.
                        string strTemp = srcMboxFiles[i].ToString().Substring(sourceLength + 1);

                        if (strTemp.Length > 4)
                        {
                            string strSuffix = strTemp.Substring(strTemp.Length - 4, 4);

                            if (strSuffix == StringResources.GetString(238)) strTemp = strTemp.Replace(StringResources.GetString(238), "");
                        }

                        // Here slashPos only decides whether the loop below runs at all: it runs when
                        // either path contains a backslash.
                        slashPos = strSourceDirectory.LastIndexOf('\\');
                        if (slashPos == -1) slashPos = srcMboxFiles[i].ToString().LastIndexOf('\\');

                        // Occurrences of resource 254 are swapped for resource 220 before the path
                        // is split on backslashes, so the swap also shapes the folder names
                        // created below.
                        strTemp = strTemp.Replace(StringResources.GetString(254), StringResources.GetString(220));

                        // Each pass peels one leading segment off strTemp and appends it to
                        // strResultDir. For "Inbox\Sub\Work" this creates Inbox, then Inbox\Sub.
                        // The last segment becomes a folder only for mbox files, while a single
                        // message file keeps its parent folder.
                        while (slashPos != -1) // there were folders
                        {
                            // IndexOf finds the first backslash, so segments are taken from the
                            // left and strResultDir grows by one level per pass.
                            slashPos = strTemp.IndexOf('\\');
                            if (slashPos != -1)
                            {
                                string strSegment = strTemp.Substring(0, slashPos);
                                // Both branches append the segment. The existence check only
                                // avoids calling CreateDirectory for a folder that is already
                                // there, as when two files share a parent.
                                if (!Directory.Exists(strResultDir + '\\' + strSegment))
                                {
                                    strResultDir = strResultDir + '\\' + strSegment;
                                    Directory.CreateDirectory(strResultDir);
                                }
                                else
                                    strResultDir = strResultDir + '\\' + strSegment;
                                strTemp = strTemp.Remove(0, slashPos + 1);
                            }
                            else
                            {
                                // No backslash is left, so this is the file's own name segment,
                                // and the loop ends on every path through this branch.
                                string strSegment = strTemp;
                                if (bMboxFile)
                                {
                                    // For an mbox file the name becomes the folder that
                                    // ReadFolderStructure writes into. An existing folder is
                                    // reused rather than created again.
                                    if (!Directory.Exists(strResultDir + '\\' + strSegment))
                                    {
                                        strResultDir = strResultDir + '\\' + strSegment;
                                        Directory.CreateDirectory(strResultDir);
                                        break;
                                    }
                                    else
                                        strResultDir = strResultDir + '\\' + strSegment;
                                }
                                break;
                            }
                        }
                        
                        // SavingType.DOC (7) is handed to both readers. The sibling
                        // methods differ mainly in this value (8, 4, 9).
                        if (!bMboxFile) ReadMessageFile(i, SavingType.DOC, null, strResultDir, srcMboxFiles[i].ToString(), "");
                        else
                        {
                            // The stream is opened read-only and handed to MboxrdStorageReader
                            // with false as its second argument. The reader is disposed after
                            // ReadFolderStructure returns.
                            FileStream stream = new FileStream(srcMboxFiles[i].ToString(), FileMode.Open, FileAccess.Read);
                            MboxrdStorageReader reader = new MboxrdStorageReader(stream, false);

                            // null and the empty last argument are the same starting values that
                            // ReadMessageFile receives. The source path travels alongside the
                            // reader.
                            ReadFolderStructure(SavingType.DOC, reader, null, strResultDir, srcMboxFiles[i].ToString(), "");

                            reader.Dispose();
                        }
                    }
                    catch
                    { nSkipped++; }
                }
                // closing the MS Word
                try
                {
                    // CloseWord runs once after the whole loop, including after a cancel, because
                    // the converter from InitWord serves every file. A failure here is ignored, so
                    // the summary still appears.
                    officeConverter.CloseWord();
                }
                catch { }
                string strMessage;

                // The summary is resource 268 after a cancel, otherwise 307. Resource 786 follows
                // with the trimmed output path, and then the SkippedFilesNote text for nSkipped.
                if (cancelRequested) strMessage = StringResources.GetString(268);
                else
                    strMessage = StringResources.GetString(307);
                strMessage += StringResources.GetString(786) + outputPathBox.Text.Trim();
                strMessage += SkippedFilesNote(nSkipped);
                // The folder to open is read from outputPathBox before RestoreControls runs, and
                // it is untrimmed, unlike the path in the message.
                string strOutputFolder = outputPathBox.Text;
                RestoreControls();

                TopMostMessageBox.Show(strMessage , strMessageBoxCaption);

                // In demo mode a second message, resource 518, follows the summary.
                if (blDemo)
                {
                    strMessage = StringResources.GetString(518);
                    TopMostMessageBox.Show(strMessage, strMessageBoxCaption);
                }

                // The process named by resource 752 is started with the quoted output folder as
                // its argument, and only if that folder exists.
                if (Directory.Exists(strOutputFolder))
                    Process.Start(StringResources.GetString(752), "\"" + strOutputFolder + "\"");
            }
            catch (Exception outEx)
            {
                MessageBox.Show(outEx.Message);
            }
        }

        /// <summary>
        /// Follows the same steps as ExtractMboxFoldersToDoc and differs in handing SavingType.DOCX
        /// to both readers. Only that value is passed here, for every file.
        /// </summary>
        private void ExtractMboxFoldersToDocxOrRtf()
        {
            try
            {
                // initiating the Word converter
                try
                {
                    officeConverter = new UseOffice();
                    officeConverter.Serial = StringResources.GetString(1497);
                }
                catch { }

                try
                {
                    // As in the DOC path, only result 4 stops the run, and the method then returns
                    // before the loop without restoring the controls.
                    int initResult = officeConverter.InitWord();
                    if (initResult == 4)
                    {
                        string msg = StringResources.GetString(1520);
                        TopMostMessageBox.Show(msg, strMessageBoxCaption);
                        return;
                    }
                }
                catch { }

                int sourceLength = strSourceDirectory.Length;
                int nSkipped = 0;

                for (int i = 0; i < srcMboxFiles.Count; i++)
                {
                    try
                    {
                        bool bMboxFile = false;
                        // The classification matches ExtractMboxFoldersToDoc: 1 selects the mbox
                        // reader, and -1 restores the controls while the file is still handled as
                        // a single message.
                        int fileType = CheckMboxFile(srcMboxFiles[i].ToString());
                        if (fileType == -1) RestoreControls();
                        else if (fileType == 1) bMboxFile = true;


                        if (cancelRequested) break;

                        string strFolderName = string.Empty;
                        // shortFileName is overwritten for every file, so after this block it
                        // holds the current file's name, at most 40 characters plus the resource
                        // 247 prefix.
                        int slashPos = srcMboxFiles[i].ToString().LastIndexOf('\\');
                        if (slashPos != -1)
                        {
                            strFolderName = srcMboxFiles[i].ToString().Substring(slashPos + 1);
                            string strShortName = strFolderName;
                            if (strShortName.Length > 40)
                            {
                                strShortName = strShortName.Remove(0, strShortName.Length - 40);
                                strShortName = StringResources.GetString(247) + strShortName;
                            }
                            shortFileName = strShortName;
                            slashPos = strFolderName.LastIndexOf('.');
                            if (slashPos != -1)
                                strFolderName = strFolderName.Substring(0, slashPos);
                        }

                        string strResultDir = string.Empty;
                        string strSourceName = string.Empty;
                        slashPos = strSourceDirectory.LastIndexOf('\\');
                        // The root folder is built as in the DOC method, one folder named after
                        // the last segment of the source directory.
                        if (slashPos != -1)
                        {
                            strSourceName = strSourceDirectory.Substring(slashPos + 1);
                            if (strSourceName.Length > 4)
                            {
                                string strSuffix = strSourceName.Substring(strSourceName.Length - 4, 4);

                                if (strSuffix == StringResources.GetString(238)) strSourceName = strSourceName.Replace(StringResources.GetString(238), "");
                            }

                            strResultDir = strSourceName;

                            try
                            {
                                strResultDir = outputPathBox.Text + '\\' + strResultDir;
                                if (!Directory.Exists(strResultDir))
                                {
                                    Directory.CreateDirectory(strResultDir);
                                }
                            }
                            catch { }
                        }
                        else
                            strResultDir = outputPathBox.Text;

                        // The same relative path as in the DOC method: the source directory and
                        // one separator are cut off the front.
                        string strTemp = srcMboxFiles[i].ToString().Substring(sourceLength + 1);

                        if (strTemp.Length > 4)
                        {
                            string strSuffix = strTemp.Substring(strTemp.Length - 4, 4);

                            if (strSuffix == StringResources.GetString(238)) strTemp = strTemp.Replace(StringResources.GetString(238), "");
                        }

                        slashPos = strSourceDirectory.LastIndexOf('\\');
                        if (slashPos == -1) slashPos = srcMboxFiles[i].ToString().LastIndexOf('\\');

                        strTemp = strTemp.Replace(StringResources.GetString(254), StringResources.GetString(220));

                        // This loop recreates the file's relative folders under the root. The last
                        // segment becomes a folder only when bMboxFile is true.
                        while (slashPos != -1) // there were folders
                        {
                            slashPos = strTemp.IndexOf('\\');
                            if (slashPos != -1)
                            {
                                string strSegment = strTemp.Substring(0, slashPos);
                                if (!Directory.Exists(strResultDir + '\\' + strSegment))
                                {
                                    strResultDir = strResultDir + '\\' + strSegment;
                                    Directory.CreateDirectory(strResultDir);
                                }
                                else
                                    strResultDir = strResultDir + '\\' + strSegment;
                                strTemp = strTemp.Remove(0, slashPos + 1);
                            }
                            else
                            {
                                string strSegment = strTemp;
                                if (bMboxFile)
                                {
                                    if (!Directory.Exists(strResultDir + '\\' + strSegment))
                                    {
                                        strResultDir = strResultDir + '\\' + strSegment;
                                        Directory.CreateDirectory(strResultDir);
                                        break;
                                    }
                                    else
                                        strResultDir = strResultDir + '\\' + strSegment;
                                }
                                break;
                            }
                        }

                        // SavingType.DOCX is the format handed on, and strResultDir is the deepest
                        // folder built by the loop above.
                        if (!bMboxFile) ReadMessageFile(i, SavingType.DOCX, null, strResultDir, srcMboxFiles[i].ToString(), "");
                        else
                        {
                            // The stream is opened read-only for this file only. If
                            // ReadFolderStructure throws, the per-file catch counts the file as
                            // skipped.
                            FileStream stream = new FileStream(srcMboxFiles[i].ToString(), FileMode.Open, FileAccess.Read);
                            MboxrdStorageReader reader = new MboxrdStorageReader(stream, false);

                            ReadFolderStructure(SavingType.DOCX, reader, null, strResultDir, srcMboxFiles[i].ToString(), "");

                            reader.Dispose();
                        }
                    }
                    catch
                    { nSkipped++; }
                }
                // closing the MS Word
                try
                {
                    // Word is closed once after all files, whether the loop finished or was
                    // cancelled.
                    officeConverter.CloseWord();
                }
                catch { }

                string strMessage;

                // The summary is built exactly as in the DOC method: cancel or done text, output
                // path, and skipped-file note.
                if (cancelRequested) strMessage = StringResources.GetString(268);
                else
                    strMessage = StringResources.GetString(307);
                strMessage += StringResources.GetString(786) + outputPathBox.Text.Trim();
                strMessage += SkippedFilesNote(nSkipped);

                string strOutputFolder = outputPathBox.Text;
                RestoreControls();

                TopMostMessageBox.Show(strMessage, strMessageBoxCaption);

                if (blDemo)
                {
                    strMessage = StringResources.GetString(518);
                    TopMostMessageBox.Show(strMessage, strMessageBoxCaption);
                }

                // The output folder read before RestoreControls is opened only if it exists.
                if (Directory.Exists(strOutputFolder))
                    Process.Start(StringResources.GetString(752), "\"" + strOutputFolder + "\"");
            }
            catch (Exception outEx)
            {
                MessageBox.Show(outEx.Message);
            }
        }

        /// <summary>
        /// Writes MBOX output through ReadMessageFile and ReadFolderStructure with SavingType.MBOX.
        /// Unlike the other three methods it starts no Word converter and mirrors no folders, so
        /// every file's results go to the output folder itself.
        /// </summary>
        private void ExtractMboxFoldersToMbox()
        {
            try
            {
                int sourceLength = strSourceDirectory.Length;
                int nSkipped = 0;

                for (int i = 0; i < srcMboxFiles.Count; i++)
                {
                    try
                    {
                        bool bMboxFile = false;
                        // Classification and the cancel check match the other methods. A cancel
                        // leaves the output already written for earlier files in place.
                        int fileType = CheckMboxFile(srcMboxFiles[i].ToString());
                        if (fileType == -1)
                        { RestoreControls(); }
                        else if (fileType == 1) bMboxFile = true;

                        if (cancelRequested) break;

                        string strFolderName = string.Empty;
                        // Same display-name step as the other methods: shortFileName keeps at most
                        // the last 40 characters, plus the resource 247 prefix.
                        int slashPos = srcMboxFiles[i].ToString().LastIndexOf('\\');
                        if (slashPos != -1)
                        {
                            strFolderName = srcMboxFiles[i].ToString().Substring(slashPos + 1);
                            string strShortName = strFolderName;
                            if (strShortName.Length > 40)
                            {
                                strShortName = strShortName.Remove(0, strShortName.Length - 40);
                                strShortName = StringResources.GetString(247) + strShortName;
                            }
                            shortFileName = strShortName;
                            slashPos = strFolderName.LastIndexOf('.');
                            if (slashPos != -1)
                                strFolderName = strFolderName.Substring(0, slashPos);
                        }

                        // strResultDir is the output folder for every file, so all files share one
                        // target directory.
                        string strResultDir = outputPathBox.Text;

                        if (!bMboxFile) ReadMessageFile(i, SavingType.MBOX, null, strResultDir, srcMboxFiles[i].ToString(), "");
                        else
                        {
                            // streamSrc is opened read-only for each file, and readerSrc is
                            // disposed after ReadFolderStructure returns.
                            FileStream streamSrc = new FileStream(srcMboxFiles[i].ToString(), FileMode.Open, FileAccess.Read);
                            MboxrdStorageReader readerSrc = new MboxrdStorageReader(streamSrc, false);

                            ReadFolderStructure(SavingType.MBOX, readerSrc, null, strResultDir, srcMboxFiles[i].ToString(), "");
                            readerSrc.Dispose();
                        }
                    }
                    catch
                    { nSkipped++; }
                }

                // mboxWriter is a field that is not reset per file in this method, so it is
                // disposed once after all files, and cleared so that the next run opens its own.
                if (mboxWriter != null) mboxWriter.Dispose();
                mboxWriter = null;

                string strMessage;

                // The summary follows the same pattern as the Word methods: resource 268 or 307,
                // the output path, and the skipped-file note.
                if (cancelRequested) strMessage = StringResources.GetString(268);
                else
                    strMessage = StringResources.GetString(307);
                strMessage += StringResources.GetString(786) + outputPathBox.Text.Trim();
                strMessage += SkippedFilesNote(nSkipped);

                // The output folder is captured before RestoreControls and opened at the end only
                // if it exists.
                string strOutputFolder = outputPathBox.Text;
                RestoreControls();
                TopMostMessageBox.Show(strMessage, strMessageBoxCaption);

                if (blDemo)
                {
                    strMessage = StringResources.GetString(518);
                    TopMostMessageBox.Show(strMessage, strMessageBoxCaption);
                }    

                if (Directory.Exists(strOutputFolder))
                    Process.Start(StringResources.GetString(752), "\"" + strOutputFolder + "\"");
            }
            catch (Exception outEx)
            {
                MessageBox.Show(outEx.Message);
            }
        }

        /// <summary>
        /// Converts each file with SavingType.NSF into a mirrored folder tree under outputPathBox.
        /// It then sets each path in messageFiles to its matching time in messageDates, packs the
        /// output folder into archivePath with Chilkat.Tar, and deletes that folder once the
        /// archive is written. No Word converter is started here.
        /// </summary>
        private void ExtractMboxFoldersToArchive()
        {
            try
            {
                // messageFiles and messageDates are parallel lists, matched by index. They are
                // cleared first so entries from an earlier run are not re-stamped.
                messageFiles.Clear();
                messageDates.Clear();
                // sourceLength plays the same role as in the DOC method: it cuts the source
                // directory and one separator off each file path.
                int sourceLength = strSourceDirectory.Length;
                int nSkipped = 0;

                for (int i = 0; i < srcMboxFiles.Count; i++)
                {
                    try
                    {
                        bool bMboxFile = false;
                        // 1 selects the mbox reader. -1 restores the controls and the file is
                        // still read as a single message.
                        int fileType = CheckMboxFile(srcMboxFiles[i].ToString());
                        if (fileType == -1)
                        {
                            RestoreControls();
                        }
                        else if (fileType == 1)
                            bMboxFile = true;

                        if (cancelRequested) break;

                        string strFolderName = string.Empty;
                        // shortFileName is set per file in the same way as in the other methods.
                        int slashPos = srcMboxFiles[i].ToString().LastIndexOf('\\');
                        if (slashPos != -1)
                        {
                            strFolderName = srcMboxFiles[i].ToString().Substring(slashPos + 1);
                            string strShortName = strFolderName;
                            if (strShortName.Length > 40)
                            {
                                strShortName = strShortName.Remove(0, strShortName.Length - 40);
                                strShortName = StringResources.GetString(247) + strShortName;
                            }
                            shortFileName = strShortName;
                            slashPos = strFolderName.LastIndexOf('.');
                            if (slashPos != -1)
                                strFolderName = strFolderName.Substring(0, slashPos);
                        }

                        string strResultDir = string.Empty;
                        string strSourceName = string.Empty;
                        // The root is outputPathBox plus the source directory's last segment, with
                        // any resource 238 text removed from that segment.
                        slashPos = strSourceDirectory.LastIndexOf('\\');
                        if (slashPos != -1)
                        {
                            strSourceName = strSourceDirectory.Substring(slashPos + 1);
                            if (strSourceName.Length > 4)
                            {
                                string strSuffix = strSourceName.Substring(strSourceName.Length - 4, 4);

                                if (strSuffix == StringResources.GetString(238)) strSourceName = strSourceName.Replace(StringResources.GetString(238), "");
                            }

                            strResultDir = strSourceName;

                            try
                            {
                                strResultDir = outputPathBox.Text + '\\' + strResultDir;
                                if (!Directory.Exists(strResultDir))
                                {
                                    Directory.CreateDirectory(strResultDir);
                                }
                            }
                            catch { }
                        }
                        else
                            strResultDir = outputPathBox.Text;

                        // The relative path that the loop below turns into folders, e.g.
                        // Inbox\Sub\Work for file C:\Mail\Inbox\Sub\Work under C:\Mail.
                        string strTemp = srcMboxFiles[i].ToString().Substring(sourceLength + 1);

                        if (strTemp.Length > 4)
                        {
                            string strSuffix = strTemp.Substring(strTemp.Length - 4, 4);

                            if (strSuffix == StringResources.GetString(238)) strTemp = strTemp.Replace(StringResources.GetString(238), "");
                        }

                        slashPos = strSourceDirectory.LastIndexOf('\\');
                        if (slashPos == -1) slashPos = srcMboxFiles[i].ToString().LastIndexOf('\\');

                        strTemp = strTemp.Replace(StringResources.GetString(254), StringResources.GetString(220));

                        // Each pass creates or reuses one folder level. The file's own name
                        // becomes a folder only for mbox files.
                        while (slashPos != -1) // there were folders
                        {
                            slashPos = strTemp.IndexOf('\\');
                            if (slashPos != -1)
                            {
                                string strSegment = strTemp.Substring(0, slashPos);
                                if (!Directory.Exists(strResultDir + '\\' + strSegment))
                                {
                                    strResultDir = strResultDir + '\\' + strSegment;
                                    Directory.CreateDirectory(strResultDir);
                                }
                                else
                                    strResultDir = strResultDir + '\\' + strSegment;
                                strTemp = strTemp.Remove(0, slashPos + 1);
                            }
                            else
                            {
                                string strSegment = strTemp;
                                if (bMboxFile)
                                {
                                    if (!Directory.Exists(strResultDir + '\\' + strSegment))
                                    {
                                        strResultDir = strResultDir + '\\' + strSegment;
                                        Directory.CreateDirectory(strResultDir);
                                        break;
                                    }
                                    else
                                        strResultDir = strResultDir + '\\' + strSegment;
                                }
                                break;
                            }
                        }
                        
                        // SavingType.NSF is passed, and the files written here are what the tar
                        // step below packs.
                        if (!bMboxFile) ReadMessageFile(i, SavingType.NSF, null, strResultDir, srcMboxFiles[i].ToString(), "");
                        else
                        {
                            // The stream is opened read-only, and the reader is disposed once
                            // ReadFolderStructure returns.
                            FileStream stream = new FileStream(srcMboxFiles[i].ToString(), FileMode.Open, FileAccess.Read);
                            MboxrdStorageReader reader = new MboxrdStorageReader(stream, false);

                            ReadFolderStructure(SavingType.NSF, reader, null, strResultDir, srcMboxFiles[i].ToString(), "");

                            reader.Dispose();
                        }
                    }
                    catch
                    { nSkipped++; }
                }

                try
                {
                    // Waiting(-1) is called before the stamping, and the thread then sleeps for
                    // ten seconds before any last write time is set.
                    Waiting(-1);
                    Thread.Sleep(10000);
                    // Each path is paired with the date at the same index. The first exception,
                    // such as a missing file or a shorter date list, ends the loop through the
                    // empty catch. The remaining files stay unstamped and the Clear calls are
                    // skipped.
                    for (int i = 0; i < messageFiles.Count; i++)                    
                        File.SetLastWriteTime(messageFiles[i], messageDates[i]);

                    messageFiles.Clear();
                    messageDates.Clear();
                }
                catch
                {}

                try
                {
                    // source is the whole output folder, which becomes the root added to the
                    // archive.
                    string source = outputPathBox.Text;
                    Waiting(-1);
                    Chilkat.Tar tarObj = new Chilkat.Tar();
                    // Each step runs only if the one before returned true: unlock with resource
                    // 1639, set WriteFormat from resource 1692, add the output folder, and write
                    // the archive to archivePath.
                    bool bSuccess = tarObj.UnlockComponent(StringResources.GetString(1639));

                    if (bSuccess == true)
                    {
                        tarObj.WriteFormat = StringResources.GetString(1692);

                        bSuccess = tarObj.AddDirRoot(source);

                        if (bSuccess == true)
                        {
                            bSuccess = tarObj.WriteTarGz(archivePath);

                            if (bSuccess == true)
                            {
                                // Only after the archive is written does Waiting(-2) run and the
                                // output folder get deleted recursively. On any false result or
                                // exception the converted files stay in the output folder.
                                Waiting(-2);
                                Directory.Delete(source, true);
                            }
                        }
                    }
                }
                catch
                {}

                string strMessage;

                if (cancelRequested) strMessage = StringResources.GetString(268);
                else
                    strMessage = StringResources.GetString(307);
                // The archive path is reported here, since the output folder may already be gone.
                // With no archive written, the output folder, which still holds the files, is
                // reported instead.
                strMessage += StringResources.GetString(786) + (File.Exists(archivePath) ? archivePath : outputPathBox.Text.Trim());
                strMessage += SkippedFilesNote(nSkipped);

                string strDestination = string.Empty; // for open folder after operation
                // strDestination keeps archivePath up to and including its last backslash, so
                // D:\Out\mail.tar.gz gives D:\Out\. With no backslash it stays empty,
                // Directory.Exists is false, and nothing is opened.
                int inds = archivePath.LastIndexOf('\\');
                if (inds != -1)
                {
                    strDestination = archivePath.Substring(0);
                    strDestination = strDestination.Remove(inds + 1);
                }
                RestoreControls();

                TopMostMessageBox.Show(strMessage, strMessageBoxCaption);

                if (blDemo)
                {
                    strMessage = StringResources.GetString(518);
                    TopMostMessageBox.Show(strMessage, strMessageBoxCaption);
                }

                // The archive's folder is opened rather than the output folder, which the tar step
                // may have deleted.
                if (Directory.Exists(strDestination))
                    Process.Start(StringResources.GetString(752), "\"" + strDestination + "\"");
            }
            catch (Exception outEx)
            {
                MessageBox.Show(outEx.Message);
            }
        }

    }
}
