/*
 * Converts the selected source files into one Unicode PST at the path in the output box. For each
 * entry in srcMboxFiles, it checks the file type with CheckMboxFile. It then builds a folder chain
 * under the IPM subtree that mirrors the entry's path relative to strSourceDirectory, and hands
 * either an mbox reader or the single message file to ReadFolderStructure or ReadMessageFile with
 * that folder as the target. Failures are counted per entry, and cancelRequested stops the loop.
 * Afterwards the store is disposed, a summary is shown and the output folder is opened in
 * Explorer.
 */
using Aspose.Email.Storage.Mbox;
using Aspose.Email.Storage.Pst;
using System;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using System.Collections;
using Support;

namespace QuadeRio
{
    public partial class frmMainControl : Form
    {
        /// <summary>
        /// Every srcMboxFiles entry must start with strSourceDirectory plus one separator, because
        /// the relative name is cut at sourceLength + 1. Any exception outside the per-file try is
        /// shown in a message box and ends the run.
        /// </summary>
        private void ConvertMailboxesToPst()
        {
            try
            {
                PersonalStorage store;
                // The created file uses the trimmed output box text, while the root display name
                // is set from the save dialog's file name.
                store = PersonalStorage.Create(outputPathBox.Text.Trim(), FileFormatVersion.Unicode);
                store.Store.ChangeDisplayName(outputSaveDialog.FileName);

                int sourceLength = strSourceDirectory.Length;
                int nSkipped = 0;
                for (int i = 0; i < srcMboxFiles.Count; i++)
                {
                    // Each file has its own try, so a failing file is skipped, counted for the
                    // summary, and the loop goes on.
                    try
                    {
                        bool bMboxFile = false;

                        // Any result other than 1 leaves bMboxFile false, so the entry is read as
                        // a single message file. A result of -1 only restores the cursor.
                        int fileType = CheckMboxFile(srcMboxFiles[i].ToString());
                        if(fileType == -1)
                        {
                            this.Cursor = Cursors.Default;
                        }
                        else if (fileType == 1)
                            bMboxFile = true;

                        // Cancellation is checked only between files, after the type probe, so a
                        // file whose reading has begun is finished first.
                        if (cancelRequested)
                        {
                            break;
                        }

                        FolderInfo root;

                        string subFolderName = string.Empty;
                        // The top folder is the last segment of the source directory with a
                        // trailing .mbox removed, e.g. C:\Mail\Work.mbox gives Work. A directory
                        // without a backslash uses Mailbox instead.
                        int slashPos = strSourceDirectory.LastIndexOf('\\');
                        if (slashPos != -1)
                        {
                            subFolderName = strSourceDirectory.Substring(slashPos + 1);
                            if (subFolderName.Length > 5)
                            {
                                string strSuffix = subFolderName.Substring(subFolderName.Length - 5, 5);
                                if (strSuffix == ".mbox")
                                    subFolderName = subFolderName.Remove(subFolderName.Length - 5);
                            }
                            // If creating the folder throws, the IPM subtree itself becomes root,
                            // so this entry's folders are built directly under it.
                            try { root = store.CreatePredefinedFolder(subFolderName, StandardIpmFolder.IpmSubtree); }
                            catch
                            {
                                //If Sub folder already created, Let get Reference	
                                root = store.GetPredefinedFolder(StandardIpmFolder.IpmSubtree);
                            }
                        }
                        else
                        {
                            try { root = store.CreatePredefinedFolder("Mailbox", StandardIpmFolder.IpmSubtree); }
                            catch { root = store.GetPredefinedFolder(StandardIpmFolder.IpmSubtree); }
                        }

                        // This is the entry's path relative to the source, e.g. source C:\Mail and
                        // file C:\Mail\Inbox\Work.mbox give Inbox\Work. The length check needs
                        // more than five characters, so a name that is exactly .mbox is kept.
                        string strMboxFileName = srcMboxFiles[i].ToString().Substring(sourceLength + 1);
                        if (strMboxFileName.Length > 5)
                        {
                            string strSuffix = strMboxFileName.Substring(strMboxFileName.Length - 5, 5);
                            if (strSuffix == ".mbox")
                                strMboxFileName = strMboxFileName.Remove(strMboxFileName.Length - 5);
                        }

                        // When the source directory has no backslash, the entry's own backslash
                        // decides whether the folder walk below runs at all.
                        slashPos = strSourceDirectory.LastIndexOf('\\');
                        if (slashPos == -1)
                            slashPos = srcMboxFiles[i].ToString().LastIndexOf('\\');

                        if (slashPos != -1)
                        {
                            int nEnd = srcMboxFiles[i].ToString().LastIndexOf('\\');
                            if (nEnd != -1)
                            {
                                string strTemp = srcMboxFiles[i].ToString().Substring(nEnd + 1);

                                string strShortName = strTemp;
                                // Names longer than 40 characters keep only their last 40 behind
                                // an ellipsis, so a 50-character name loses its first 10. The
                                // result goes into the shared shortFileName field.
                                if (strShortName.Length > 40)
                                {
                                    strShortName = strShortName.Remove(0, strShortName.Length - 40);
                                    strShortName = "..." + strShortName;
                                }

                                shortFileName = strShortName;
                            }

                            // One resource string is swapped for another in the relative name
                            // before it is split into folder names.
                            strMboxFileName = strMboxFileName.Replace(StringResources.GetString(254), StringResources.GetString(220));
                            // Each pass takes the leading segment off strMboxFileName and moves to
                            // that subfolder, creating it if missing, so Inbox\Work descends into
                            // Inbox. When no backslash remains, an mbox entry gets a folder named
                            // after its last segment and the loop breaks. A message file ends the
                            // loop because slashPos is -1, which leaves root at the parent folder.
                            while (slashPos != -1)
                            {
                                slashPos = strMboxFileName.IndexOf('\\');
                                if (slashPos != -1)
                                {
                                    string strSegment = strMboxFileName.Substring(0, slashPos);
                                    FolderInfo info = root.GetSubFolder(strSegment);
                                    if (info == null)
                                        root = root.AddSubFolder(strSegment);
                                    else
                                        root = info;

                                    strMboxFileName = strMboxFileName.Remove(0, slashPos + 1);
                                }
                                else
                                {
                                    if (bMboxFile == true)
                                    {
                                        root = root.AddSubFolder(strMboxFileName);
                                        break;
                                    }
                                }
                            }
                        }

                        if (bMboxFile)
                        {
                            // The mbox file is opened read-only and wrapped in an
                            // MboxrdStorageReader, whose messages are read into the folder built
                            // above.
                            FileStream mailboxStream = new FileStream(srcMboxFiles[i].ToString(), FileMode.Open, FileAccess.Read);
                            MboxrdStorageReader storageReader = new MboxrdStorageReader(mailboxStream, false);

                            ReadFolderStructure(SavingType.PST, storageReader, root, "", srcMboxFiles[i].ToString(), "");

                            storageReader.Dispose();
                        }
                        else
                        {
                            // A non-mbox entry passes its index i and the parent folder, so its
                            // single message lands there.
                            ReadMessageFile(i, SavingType.PST, root, "", srcMboxFiles[i].ToString(), "");
                        }
                    }
                    catch { nSkipped++; }
                }

                // The store is disposed before the summary, so the PST is closed by the time the
                // user is told it is saved.
                store.Dispose();

                string strMsg;
                if (cancelRequested)
                    strMsg = "Conversion has been interrupted!\r\nData is saved at ";
                else
                    strMsg = "Conversion is done.\r\nData is saved at ";

                strMsg += " " + outputPathBox.Text.Trim();
                // The summary text adds a note built from the count of entries that threw.
                strMsg += SkippedFilesNote(nSkipped);

                string strFilePath = string.Empty;
                // The folder to open is the output path up to and including its last backslash.
                // With no backslash it stays empty, and the Directory.Exists check below then
                // skips Explorer.
                int nEndPos = outputPathBox.Text.LastIndexOf('\\');
                if (nEndPos != -1)
                {
                    strFilePath = outputPathBox.Text.Substring(0);
                    strFilePath = strFilePath.Remove(nEndPos + 1);
                }

                this.Cursor = Cursors.Default;
                TopMostMessageBox.Show(strMsg, strMessageBoxCaption);

                // In demo mode, a second message box follows the summary.
                if (blDemo)
                {
                    strMsg = "Buy MBOX To PST Converter to import all Mailboxes! \r\nSee it at http://www.converter-vendor.example/mbox-to-pst-converter/";
                    TopMostMessageBox.Show(strMsg, strMessageBoxCaption);
                }

                if (System.IO.Directory.Exists(strFilePath))
                    Process.Start("explorer.exe", "\"" + strFilePath + "\"");
            }
            catch (Exception exp)
            {
                System.Windows.Forms.MessageBox.Show(exp.Message);
                this.Cursor = Cursors.Default;
            }
        }
    }
}
