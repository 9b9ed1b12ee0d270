using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Aspose.Email;
using Aspose.Email.Storage.Mbox;
using Support;

namespace QuadeRio
{
    /// <summary>
    /// This form controls main program's work. Supports all big program methods
    /// </summary>
    public partial class frmMainControl : System.Windows.Forms.Form
    {
        /// <summary>
        /// Rebuilds the source folder structure in the output directory and extracts the selected mailboxes (mode 2)
        /// </summary>
        private void ExtractMboxFoldersToEml()
        {
            try
            {
                // Path to the source directory:
                int sourceLength = strSourceDirectory.Length;

                int slashPos;

                // Convert files from source directory:
                int i = 0;
                int nSkipped = 0;
                // Files are handled in list order. This method checks cancelRequested once per
                // file, after the format check and before extraction.
                while(i < srcMboxFiles.Count)
                {
                    // Any exception for one file is swallowed and the loop moves to the next file.
                    // The summary below depends only on cancelRequested, not on how many files
                    // failed.
                    try
                    {
                        bool blIsMbox = false;
                        // Check is it mailbox file (format):
                        int fileType = CheckMboxFile(srcMboxFiles[i].ToString());
                        // A result of -1 means CheckMboxFile could not open the file. It has
                        // already shown the error and set cancelRequested, so the cancel check
                        // below ends the whole run rather than skipping only this file.
                        if ( fileType == -1 )
                            CloseForm();
                        else if ( fileType == 1 )
                            blIsMbox = true;

                        // If need to stop:
                        if(cancelRequested == true)
                            {
                                // We should exit
                                break;
                            }
                        
                        // Get name of the mailbox:
                        string mailName = string.Empty;

                        slashPos = srcMboxFiles[i].ToString().LastIndexOf('\\');
                        if(slashPos != -1)
                        {
                            mailName = srcMboxFiles[i].ToString().Substring(slashPos + 1);
                            //if the name is longer than 40 keep only its last 40 characters
                            string strTmp1 = mailName;
                            // Names over 40 characters keep only their last 40, prefixed with
                            // resource 247. For example, a 55-character name loses its first 15,
                            // so shortFileName can exceed 40 characters.
                            if(strTmp1.Length > 40)
                            {
                                strTmp1 = strTmp1.Remove(0, strTmp1.Length - 40);
                                strTmp1 = StringResources.GetString(247) + strTmp1;
                            }

                            // Remember the short name of the current mailbox:
                            shortFileName = strTmp1;

                            // Delete the file extension:
                            slashPos = mailName.LastIndexOf('.');
                            if (slashPos != -1)
                                mailName = mailName.Substring(0, slashPos);
                        }
                        
                        // Create resulting directory:
                        // Destination Directory (init):
                        string destPath = string.Empty;

                        // Pointer to dest directory:
                        string strSegment;
                        string strTmp = string.Empty;
                        // The output root gets a folder named after the last segment of the source
                        // directory, with the resource 238 text removed when the name ends with
                        // it. With no backslash in the source directory, files go straight into
                        // the output root.
                        slashPos = strSourceDirectory.LastIndexOf('\\');
                        if(slashPos != -1)
                        {
                            // get mailbox name and path to new location:
                            strTmp = strSourceDirectory.Substring(slashPos + 1);
                            // A name of four characters or fewer is never stripped, and this test
                            // also keeps the four-character Substring in range.
                            if (strTmp.Length > 4)
                            {
                                string strTmp1 = strTmp.Substring(strTmp.Length - 4, 4);
                                if (strTmp1 == StringResources.GetString(238))
                                    strTmp = strTmp.Replace(StringResources.GetString(238), "");
                            }
                            destPath = strTmp;
                            // A failure to create this folder is ignored, and destPath keeps the
                            // joined value either way.
                            try
                            {
                                destPath = outputPathBox.Text + '\\' + destPath;
                                if(!Directory.Exists(destPath)) 
                                {
                                    Directory.CreateDirectory(destPath);
                                }

                            }
                            catch
                            {
                            }
                            
                        }
                        else
                            destPath =  outputPathBox.Text;
                        // Path of the mailbox relative to the source directory:
                        strTmp = srcMboxFiles[i].ToString().Substring(sourceLength + 1);
                        // strTmp above assumes each file path starts with strSourceDirectory plus
                        // one separator. For example, source "C:\Data" (7 characters) and file
                        // "C:\Data\A\B\Inbox" give Substring(8) = "A\B\Inbox". A path shorter than
                        // that throws, and the catch below skips the file.
                        if (strTmp.Length > 4)
                        {
                            string strTmp1 = strTmp.Substring(strTmp.Length - 4, 4);
                            if (strTmp1 == StringResources.GetString(238))
                                strTmp = strTmp.Replace(StringResources.GetString(238), "");
                        }
                        // This slashPos only decides whether the folder loop runs at all, which
                        // happens when either the source directory or the file path holds a
                        // backslash. Inside the loop it is reset from strTmp.
                        slashPos = strSourceDirectory.LastIndexOf('\\');

                        if(slashPos == -1)
                            slashPos = srcMboxFiles[i].ToString().LastIndexOf('\\');
                        
                        // Resource 254 text is replaced with resource 220 throughout the relative
                        // path before any folder is created, so output folder names differ from
                        // source names wherever it occurs.
                        strTmp = strTmp.Replace(StringResources.GetString(254), StringResources.GetString(220));
                        // Create neccessary dir structure:
                        if(slashPos != -1)
                            // while there are smth to convert:
                            while(slashPos != -1)
                            {
                                // find the '\' from the beginning and save to make folders structure as in source dir:
                                slashPos = strTmp.IndexOf('\\');
                                // Each leading segment becomes a folder under destPath, and both
                                // branches append it, so destPath always ends at the deepest
                                // folder so far. For "A\B\Inbox" this gives dest\A, then dest\A\B,
                                // leaving "Inbox" in strTmp.
                                if(slashPos != -1)
                                {
                                    strSegment = strTmp.Substring(0, slashPos);
                                    if (!Directory.Exists(destPath + '\\' + strSegment))
                                    {
                                        // if there's no such dir - create it:
                                        destPath = destPath + '\\' + strSegment;
                                        Directory.CreateDirectory(destPath);
                                    }
                                    else destPath = destPath + '\\' + strSegment;

                                    // cut this dir:
                                    strTmp = strTmp.Remove(0, slashPos + 1);
                                }
                                // else - the last part of the path:
                                else
                                {
                                    // Only a mailbox gets a folder of its own name, e.g.
                                    // dest\A\B\Inbox. Anything else is handed to
                                    // ReadMessageFile with its parent folder as
                                    // destPath.
                                    strSegment = strTmp;
                                    // a mailbox file gets its own directory:
                                    if (blIsMbox)
                                    {
                                        destPath = destPath + '\\' + strSegment;
                                        if (!Directory.Exists(destPath))
                                            Directory.CreateDirectory(destPath);
                                    }
                                    break;
                                }
                            }

                        // Extract the mailbox into the prepared directory:
                        if (!blIsMbox)
                            ReadMessageFile(i, SavingType.EML, null, destPath, srcMboxFiles[i].ToString(), "");
                        else
                        {
                            //load file into stream
                            FileStream mboxStream = new FileStream(srcMboxFiles[i].ToString(), FileMode.Open, FileAccess.Read);
                            MboxrdStorageReader mboxReader = new MboxrdStorageReader(mboxStream, false);
                            ReadFolderStructure(SavingType.EML, mboxReader, null, destPath, srcMboxFiles[i].ToString(), "");
                            mboxReader.Dispose();
                        }
                         
                    }
                    catch
                    { nSkipped++; }

                    // Convert the next file:
                    i++;
                }
                
                // OUT: the run has ended if the function is here:
                string strConvResMessage;
                // The summary is chosen only by cancelRequested: resource 268 after a cancel,
                // resource 307 otherwise.
                if (cancelRequested == true)
                    strConvResMessage = StringResources.GetString(268);
                else
                    strConvResMessage = StringResources.GetString(307);

                strConvResMessage += StringResources.GetString(786) + outputPathBox.Text.Trim();
                strConvResMessage += SkippedFilesNote(nSkipped);
                // Both the message and the folder to open are read from outputPathBox before
                // CloseForm. The message uses the trimmed text, while the existence test and the
                // launch use it untrimmed.
                string strOutputFolder = outputPathBox.Text;

                CloseForm();

                TopMostMessageBox.Show(strConvResMessage, strMessageBoxCaption);
                // The demo notice follows the result message whenever blDemo is set, whether the
                // run finished or was cancelled.
                if (blDemo == true)
                {
                    strConvResMessage = StringResources.GetString(518);
                    TopMostMessageBox.Show(strConvResMessage, strMessageBoxCaption);
                }

                // Open directory of resulting files in explorer direct from this program:
                if (Directory.Exists(strOutputFolder) == true)
                {
                    // The folder is opened only if it exists, by starting resource 752 with the
                    // path as its argument.
                    Process.Start(StringResources.GetString(752), strOutputFolder);
                }
            }
            catch (System.Exception e)
            {
                // Reached only by failures outside the per-file try. If the failure comes before
                // CloseForm, the form is not closed.
                MessageBox.Show(e.Message);
            }
        }
        /// <summary>
        /// Checks if the file is an eml mbox file or it contatins folder
        /// </summary>
        /// <param name="strTreePath">Path to file</param>
        /// <returns>0 - not a mailbox, 1 - mailbox, -1 - the file can't be opened</returns>
        public int CheckMboxFile(string strTreePath)
        {
            // Starting at 1 means any path that does not end with resource 1411 is treated as a
            // possible mailbox. The else-if below only sets 1 again and never narrows that.
            int type = 1;

            try
            {
                //if it's a file we can easely check it
                if (strTreePath.ToLower().EndsWith(StringResources.GetString(1411)))
                {   
                    // A path ending with resource 1411 gets 0 without the file being opened.
                    type = 0;
                }
                else if (strTreePath.ToLower().EndsWith(StringResources.GetString(1424)) 
                        || strTreePath.ToLower().EndsWith(StringResources.GetString(1433))
                        || strTreePath.ToLower().EndsWith(StringResources.GetString(1440))
                        || strTreePath.ToLower().StartsWith(StringResources.GetString(1424)))
                    type = 1;

                FileStream fileStr = null;
                MboxrdStorageReader mboxrdReader = null;
                MailMessage mailMsg = null;
                StreamReader sReader = null;
                
                //if file may be a mailbox
                if (type == 1)
                {
                    try
                    {
                        //load file into stream
                        fileStr = new FileStream(strTreePath, FileMode.Open, FileAccess.Read);
                        mboxrdReader = new MboxrdStorageReader(fileStr, false);
                    }
                    catch (Exception fnfEx)
                    {
                        // Failing to open the file marks the whole run as cancelled and shows the
                        // error here, so callers only have to react to -1.
                        cancelRequested = true;
                        TopMostMessageBox.Show(fnfEx.Message, strMessageBoxCaption);
                        return -1;
                    }

                    // i counts parsed messages, up to two. Only two parsed messages settle the
                    // result as 1. One message, none, or a reader exception falls through to the
                    // first-line test with the count reached so far.
                    int i = 0;
                    try
                    {
                        //read first message
                        mailMsg = mboxrdReader.ReadNextMessage();
                        //it's a possible format error if first message is null
                        if (mailMsg != null)
                        {	
                            i++;
                            //read second message for check
                            mailMsg = mboxrdReader.ReadNextMessage();
                            if (mailMsg != null)
                                i++;
                        }
                    }
                    catch
                    {
                    }
                    //less than two messages were read: check the first line of the file
                    if (i <= 1 || mailMsg == null)
                    {
                        //free resources before the file is opened again
                        try
                        {
                            // Reader and stream are released before StreamReader opens the same
                            // path again. A failure while releasing them is ignored so the
                            // first-line test still runs.
                            mboxrdReader.Dispose();
                            fileStr.Close();
                        }
                        catch
                        {
                        }
                        sReader = new StreamReader(strTreePath);
                        if (sReader != null)
                        {
                            // Once here, the first line alone decides the result, even if one
                            // message was read above. It must begin at position 0 with resource
                            // 1447 or 1472, otherwise (an empty file too) the result is 0.
                            string strLine = sReader.ReadLine();
                            //a mailbox starts with one of the known header lines
                            if (strLine != null && (strLine.IndexOf(StringResources.GetString(1447)) == 0 || strLine.IndexOf(StringResources.GetString(1472)) == 0))
                                type = 1;
                            else
                                type = 0;
                            //free resource
                            sReader.Close();
                        }
                    }                   
                    else
                    {
                        // Two messages were read: the reader and its stream are released here.
                        mboxrdReader.Dispose();
                        fileStr.Close();
                    }
                }
            }
            catch {}

            // Any other exception is swallowed, and whatever type holds at that point is returned.
            // Before the first-line test assigns it, that value is still 1.
            return type;
        }
        
        /// <summary>
        /// Rebuilds the source folder structure in the output directory and extracts the selected mailboxes (mode 1)
        /// </summary>
        private void ExtractMboxFoldersToMsg()
        {
            // Same steps as mode 2; only the mode number 1 passed to the readers differs.
            try
            {
                // Path to the source directory:
                int sourceLength = strSourceDirectory.Length;

                int slashPos;

                // Convert files from source directory:
                int i = 0;
                int nSkipped = 0;
                while (i < srcMboxFiles.Count)
                {
                    // A failure for one file is swallowed and the next file is tried.
                    try
                    {
                        bool blIsMbox = false;
                        // Check is it mailbox file (format):
                        int fileType = CheckMboxFile(srcMboxFiles[i].ToString());
                        // On -1 CheckMboxFile has already set cancelRequested, so the check below
                        // stops the run.
                        if (fileType == -1)
                            CloseForm();
                        else if (fileType == 1)
                            blIsMbox = true;

                        // If need to stop:
                        if (cancelRequested == true)
                        {
                            // We should exit
                            break;
                        }

                        // Get name of the mailbox:
                        string mailName = string.Empty;

                        slashPos = srcMboxFiles[i].ToString().LastIndexOf('\\');
                        if (slashPos != -1)
                        {
                            mailName = srcMboxFiles[i].ToString().Substring(slashPos + 1);
                            //if the name is longer than 40 keep only its last 40 characters
                            string strTmp1 = mailName;
                            if (strTmp1.Length > 40)
                            {
                                strTmp1 = strTmp1.Remove(0, strTmp1.Length - 40);
                                strTmp1 = StringResources.GetString(247) + strTmp1;
                            }

                            // Remember the short name of the current mailbox:
                            shortFileName = strTmp1;

                            // Delete the file extension:
                            slashPos = mailName.LastIndexOf('.');
                            if (slashPos != -1)
                                mailName = mailName.Substring(0, slashPos);
                        }

                        // Create resulting directory:
                        // Destination Directory (init):
                        string destPath = string.Empty;

                        // Pointer to dest directory:
                        string strSegment;
                        string strTmp = string.Empty;

                        slashPos = strSourceDirectory.LastIndexOf('\\');
                        if (slashPos != -1)
                        {
                            // get mailbox name and path to new location:
                            strTmp = strSourceDirectory.Substring(slashPos + 1);
                            if (strTmp.Length > 4)
                            {
                                string strTmp1 = strTmp.Substring(strTmp.Length - 4, 4);
                                if (strTmp1 == StringResources.GetString(238))
                                    strTmp = strTmp.Replace(StringResources.GetString(238), "");
                            }
                            destPath = strTmp;
                            try
                            {
                                destPath = outputPathBox.Text + '\\' + destPath;
                                if (!Directory.Exists(destPath))
                                {
                                    Directory.CreateDirectory(destPath);
                                }

                            }
                            catch
                            {
                            }

                        }
                        else
                            destPath = outputPathBox.Text;
                        // Path of the mailbox relative to the source directory:
                        strTmp = srcMboxFiles[i].ToString().Substring(sourceLength + 1);
                        // The relative path above needs each file path to start with
                        // strSourceDirectory plus one separator, otherwise Substring throws and
                        // the file is skipped.
                        if (strTmp.Length > 4)
                        {
                            string strTmp1 = strTmp.Substring(strTmp.Length - 4, 4);
                            if (strTmp1 == StringResources.GetString(238))
                                strTmp = strTmp.Replace(StringResources.GetString(238), "");
                        }
                        // Decides only whether the folder loop runs; inside it slashPos is taken
                        // from strOutputFolder.
                        slashPos = strSourceDirectory.LastIndexOf('\\');

                        if (slashPos == -1)
                            slashPos = srcMboxFiles[i].ToString().LastIndexOf('\\');

                        strTmp = strTmp.Replace(StringResources.GetString(254), StringResources.GetString(220));
                        // Create neccessary dir structure:
                        if (slashPos != -1)
                            // while there are smth to convert:
                            while (slashPos != -1)
                            {
                                // find the '\' from the beginning and save to make folders structure as in source dir:
                                slashPos = strTmp.IndexOf('\\');
                                // Each leading segment is appended to destPath whether or not the
                                // folder already existed.
                                if (slashPos != -1)
                                {
                                    strSegment = strTmp.Substring(0, slashPos);
                                    if (!Directory.Exists(destPath + '\\' + strSegment))
                                    {
                                        // if there's no such dir - create it:
                                        destPath = destPath + '\\' + strSegment;
                                        Directory.CreateDirectory(destPath);
                                    }
                                    else destPath = destPath + '\\' + strSegment;

                                    // cut this dir:
                                    strTmp = strTmp.Remove(0, slashPos + 1);
                                }
                                // else - the last part of the path:
                                else
                                {
                                    // Only a mailbox gets a folder of its own name; anything else
                                    // is extracted into its parent folder.
                                    strSegment = strTmp;
                                    // a mailbox file gets its own directory:
                                    if (blIsMbox == true)
                                    {
                                        destPath = destPath + '\\' + strSegment;
                                        if (!Directory.Exists(destPath))
                                            Directory.CreateDirectory(destPath);
                                    }
                                    break;
                                }
                            }

                        // Extract the mailbox into the prepared directory:
                        if (!blIsMbox)
                            ReadMessageFile(i, SavingType.MSG, null, destPath, srcMboxFiles[i].ToString(), "");
                        else
                        {
                            //load file into stream
                            FileStream mboxStream = new FileStream(srcMboxFiles[i].ToString(), FileMode.Open, FileAccess.Read);
                            MboxrdStorageReader mboxReader = new MboxrdStorageReader(mboxStream, false);
                            ReadFolderStructure(SavingType.MSG, mboxReader, null, destPath, srcMboxFiles[i].ToString(), "");
                            mboxReader.Dispose();
                        }

                    }
                    catch
                    {
                        nSkipped++;
                    }

                    // Convert the next file:
                    i++;
                }

                // OUT: the run has ended if the function is here:
                string strConvResMessage;
                if (cancelRequested == true)
                    strConvResMessage = StringResources.GetString(268);
                else
                    strConvResMessage = StringResources.GetString(307);

                strConvResMessage += StringResources.GetString(786) + outputPathBox.Text.Trim();
                strConvResMessage += SkippedFilesNote(nSkipped);
                // Read before CloseForm; the message uses the trimmed text and the launch uses it
                // as entered.
                string strOutputFolder = outputPathBox.Text;

                CloseForm();

                TopMostMessageBox.Show(strConvResMessage, strMessageBoxCaption);
                if (blDemo == true)
                {
                    strConvResMessage = StringResources.GetString(518);
                    TopMostMessageBox.Show(strConvResMessage, strMessageBoxCaption);
                }

                // Open directory of resulting files in explorer direct from this program:
                if (Directory.Exists(strOutputFolder) == true)
                {
                    Process.Start(StringResources.GetString(752), strOutputFolder);
                }
            }
            catch (System.Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Rebuilds the source folder structure in the output directory and extracts the selected mailboxes (mode 5)
        /// </summary>
        private void ExtractMboxFoldersToPdf()
        {
            // Same steps as mode 2, passing mode 5 to the readers.
            try
            {
                // Path to the source directory:
                int sourceLength = strSourceDirectory.Length;

                int slashPos;

                // Convert files from source directory:
                int i = 0;
                int nSkipped = 0;
                while(i < srcMboxFiles.Count)
                {
                    // A failure for one file is swallowed and the next file is tried.
                    try
                    {
                        bool blIsMbox = false;
                        // Check is it mailbox file (format):
                        int fileType = CheckMboxFile(srcMboxFiles[i].ToString());
                        // On -1 the run stops at the cancel check below, because CheckMboxFile has
                        // set cancelRequested.
                        if ( fileType == -1 )
                            CloseForm();
                        else if ( fileType == 1 )
                            blIsMbox = true;

                        // If need to stop:
                        if(cancelRequested == true)
                        {
                            // We should exit
                            break;
                        }
                        
                        // Get name of the mailbox:
                        string mailName = string.Empty;

                        slashPos = srcMboxFiles[i].ToString().LastIndexOf('\\');
                        if(slashPos != -1)
                        {
                            mailName = srcMboxFiles[i].ToString().Substring(slashPos + 1);
                            //if the name is longer than 40 keep only its last 40 characters
                            string tmpStr1 = mailName;
                            if(tmpStr1.Length > 40)
                            {
                                tmpStr1 = tmpStr1.Remove(0, tmpStr1.Length - 40);
                                tmpStr1 = StringResources.GetString(247) + tmpStr1;
                            }

                            // Remember the short name of the current mailbox:
                            shortFileName = tmpStr1;

                            // Delete the file extension:
                            slashPos = mailName.LastIndexOf('.');
                            if (slashPos != -1)
                                mailName = mailName.Substring(0, slashPos);
                        }
                        
                        // Create resulting directory:
                        // Destination Directory (init):
                        string destPath = string.Empty;

                        // Pointer to dest directory:
                        string strSegment;
                        string tmpStr = string.Empty;
                        slashPos = strSourceDirectory.LastIndexOf('\\');
                        if(slashPos != -1)
                        {
                            // get mailbox name and path to new location:
                            tmpStr = strSourceDirectory.Substring(slashPos + 1);
                            if (tmpStr.Length > 4)
                            {
                                string strTmp1 = tmpStr.Substring(tmpStr.Length - 4, 4);
                                if (strTmp1 == StringResources.GetString(238))
                                    tmpStr = tmpStr.Replace(StringResources.GetString(238), "");
                            }
                            destPath = tmpStr;
                            try
                            {
                                destPath = outputPathBox.Text + '\\' + destPath;
                                if(!Directory.Exists(destPath)) 
                                    Directory.CreateDirectory(destPath);
                            }
                            catch
                            {
                            }
                            
                        }
                        else
                            destPath =  outputPathBox.Text;
                        // Path of the mailbox relative to the source directory:
                        tmpStr = srcMboxFiles[i].ToString().Substring(sourceLength + 1);
                        // tmpStr above assumes each file path starts with strSourceDirectory and
                        // one separator; a shorter path throws and the file is skipped.
                        if (tmpStr.Length > 4)
                        {
                            string strTmp1 = tmpStr.Substring(tmpStr.Length - 4, 4);
                            if (strTmp1 == StringResources.GetString(238))
                                tmpStr = tmpStr.Replace(StringResources.GetString(238), "");
                        }
                        slashPos = strSourceDirectory.LastIndexOf('\\');

                        if(slashPos == -1)
                            slashPos = srcMboxFiles[i].ToString().LastIndexOf('\\');

                        tmpStr = tmpStr.Replace(StringResources.GetString(254), StringResources.GetString(220));
                        // Create neccessary dir structure:
                        if(slashPos != -1)
                            // while there are smth to convert:
                            while(slashPos != -1)
                            {
                                // find the '\' from the beginning and save to make folders structure as in source dir:
                                slashPos = tmpStr.IndexOf('\\');
                                // Each leading segment is appended to destPath whether or not the
                                // folder already existed.
                                if(slashPos != -1)
                                {
                                    strSegment = tmpStr.Substring(0, slashPos);
                                    if (!Directory.Exists(destPath + '\\' + strSegment))
                                    {
                                        // if there's no such dir - create it:
                                        destPath = destPath + '\\' + strSegment;
                                        Directory.CreateDirectory(destPath);
                                    }
                                    else destPath = destPath + '\\' + strSegment;

                                    // cut this dir:
                                    tmpStr = tmpStr.Remove(0, slashPos + 1);
                                }
                                // else - the last part of the path:
                                else
                                {
                                    // Only a mailbox gets a folder of its own name.
                                    strSegment = tmpStr;
                                    // a mailbox file gets its own directory:
                                    if (blIsMbox)
                                    {
                                        destPath = destPath + '\\' + strSegment;
                                        if (!Directory.Exists(destPath))
                                            Directory.CreateDirectory(destPath);
                                    }
                                    break;
                                }
                            }

                        // Extract the mailbox into the prepared directory:
                        if (!blIsMbox)
                            ReadMessageFile(i, SavingType.PDF, null, destPath, srcMboxFiles[i].ToString(), "");
                        else
                        {
                            //load file into stream
                            FileStream mboxStream = new FileStream(srcMboxFiles[i].ToString(), FileMode.Open, FileAccess.Read);
                            MboxrdStorageReader mboxReader = new MboxrdStorageReader(mboxStream, false);
                            ReadFolderStructure(SavingType.PDF, mboxReader, null, destPath, srcMboxFiles[i].ToString(), "");
                            mboxReader.Dispose();
                        }
                         
                    }
                    catch
                    { nSkipped++; }

                    // Convert the next file:
                    i++;
                }
                
                // OUT: the run has ended if the function is here:
                string strConvResMessage;
                if (cancelRequested == true)
                    strConvResMessage = StringResources.GetString(268);
                else
                    strConvResMessage = StringResources.GetString(307);

                strConvResMessage += StringResources.GetString(786) + outputPathBox.Text.Trim();
                strConvResMessage += SkippedFilesNote(nSkipped);
                // Read before CloseForm, so the message and the folder to open share the path
                // shown when the run ended.
                string strOutputFolder = outputPathBox.Text;

                CloseForm();

                TopMostMessageBox.Show(strConvResMessage, strMessageBoxCaption);
                if (blDemo == true)
                {
                    strConvResMessage = StringResources.GetString(518);
                    TopMostMessageBox.Show(strConvResMessage, strMessageBoxCaption);
                }

                // Open directory of resulting files in explorer direct from this program:
                if (Directory.Exists(strOutputFolder) == true)
                {
                    Process.Start(StringResources.GetString(752), strOutputFolder);
                }
            }
            catch (System.Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Rebuilds the source folder structure in the output directory and extracts the selected mailboxes (mode 6)
        /// </summary>
        private void ExtractMboxFoldersToXps()
        {
            // Same steps as mode 2, passing mode 6 to the readers.
            try
            {
                // Path to the source directory:
                int sourceLength = strSourceDirectory.Length;

                int slashPos;

                // Convert files from source directory:
                int i = 0;
                int nSkipped = 0;
                while(i < srcMboxFiles.Count)
                {
                    // A failure for one file is swallowed and the next file is tried.
                    try
                    {
                        bool blIsMbox = false;
                        // Check is it mailbox file (format):
                        int fileType = CheckMboxFile(srcMboxFiles[i].ToString());
                        // On -1 the run stops at the cancel check below, because CheckMboxFile has
                        // set cancelRequested.
                        if ( fileType == -1 )
                            CloseForm();
                        else if ( fileType == 1 )
                            blIsMbox = true;

                        // If need to stop:
                        if(cancelRequested == true)
                        {
                            // We should exit
                            break;
                        }

                        //the name of current folder
                        string mailName = string.Empty;

                        slashPos = srcMboxFiles[i].ToString().LastIndexOf('\\');
                        if(slashPos != -1)
                        {
                            mailName = srcMboxFiles[i].ToString().Substring(slashPos + 1);
                            //if the name is longer than 40 keep only its last 40 characters
                            string tmpStr1 = mailName;
                            if(tmpStr1.Length > 40)
                            {
                                tmpStr1 = tmpStr1.Remove(0, tmpStr1.Length - 40);
                                tmpStr1 = StringResources.GetString(247) + tmpStr1;
                            }

                            // Remember the short name of the current mailbox:
                            shortFileName = tmpStr1;

                            // Delete the file extension:
                            slashPos = mailName.LastIndexOf('.');
                            if (slashPos != -1)
                                mailName = mailName.Substring(0, slashPos);
                        }
                        
                        // Create resulting directory:
                        // Destination Directory (init):
                        string destPath = string.Empty;

                        // Pointer to dest directory:
                        string strSegment;
                        string tmpStr = string.Empty;
                        slashPos = strSourceDirectory.LastIndexOf('\\');
                        if(slashPos != -1)
                        {
                            // get mailbox name and path to new location:
                            tmpStr = strSourceDirectory.Substring(slashPos + 1);
                            if (tmpStr.Length > 4)
                            {
                                string strTmp1 = tmpStr.Substring(tmpStr.Length - 4, 4);
                                if (strTmp1 == StringResources.GetString(238))
                                    tmpStr = tmpStr.Replace(StringResources.GetString(238), "");
                            }
                            destPath = tmpStr;
                            try
                            {
                                destPath = outputPathBox.Text + '\\' + destPath;
                                if(!Directory.Exists(destPath)) 
                                {
                                    Directory.CreateDirectory(destPath);
                                }

                            }
                            catch
                            {;}
                            
                        }
                        else
                            destPath =  outputPathBox.Text;
                        // Path of the mailbox relative to the source directory:
                        tmpStr = srcMboxFiles[i].ToString().Substring(sourceLength + 1);
                        // tmpStr above assumes each file path starts with strSourceDirectory and
                        // one separator; a shorter path throws and the file is skipped.
                        if (tmpStr.Length > 4)
                        {
                            string strTmp1 = tmpStr.Substring(tmpStr.Length - 4, 4);
                            if (strTmp1 == StringResources.GetString(238))
                                tmpStr = tmpStr.Replace(StringResources.GetString(238), "");
                        }
                        slashPos = strSourceDirectory.LastIndexOf('\\');

                        if(slashPos == -1)
                            slashPos = srcMboxFiles[i].ToString().LastIndexOf('\\');

                        tmpStr = tmpStr.Replace(StringResources.GetString(254), StringResources.GetString(220));
                        // Create neccessary dir structure:
                        if(slashPos != -1)
                            // while there are smth to convert:
                            while(slashPos != -1)
                            {
                                // find the '\' from the beginning and save to make folders structure as in source dir:
                                slashPos = tmpStr.IndexOf('\\');
                                if(slashPos != -1)
                                {
                                    strSegment = tmpStr.Substring(0, slashPos);
                                    if (!Directory.Exists(destPath + '\\' + strSegment))
                                    {
                                        // if there's no such dir - create it:
                                        destPath = destPath + '\\' + strSegment;
                                        Directory.CreateDirectory(destPath);
                                    }
                                    else destPath = destPath + '\\' + strSegment;

                                    // cut this dir:
                                    tmpStr = tmpStr.Remove(0, slashPos + 1);
                                }
                                // else - the last part of the path:
                                else
                                {
                                    // Only a mailbox gets a folder of its own name.
                                    strSegment = tmpStr;
                                    // a mailbox file gets its own directory:
                                    if (blIsMbox)
                                    {
                                        destPath = destPath + '\\' + strSegment;
                                        if (!Directory.Exists(destPath))
                                            Directory.CreateDirectory(destPath);
                                    }
                                    break;
                                }
                            }

                        // Extract the mailbox into the prepared directory:
                        if (!blIsMbox)
                            ReadMessageFile(i, SavingType.TXT, null, destPath, srcMboxFiles[i].ToString(), "");
                        else
                        {
                            //load file into stream
                            FileStream mboxStream = new FileStream(srcMboxFiles[i].ToString(), FileMode.Open, FileAccess.Read);
                            MboxrdStorageReader mboxReader = new MboxrdStorageReader(mboxStream, false);
                            ReadFolderStructure(SavingType.TXT, mboxReader, null, destPath, srcMboxFiles[i].ToString(), "");
                            mboxReader.Dispose();
                        }
                         
                    }
                    catch
                    { nSkipped++; }

                    // Convert the next file:
                    i++;
                }
                
                // OUT: the run has ended if the function is here:
                string strConvResMessage;
                    if(cancelRequested == true)
                    strConvResMessage= StringResources.GetString(268);
                    else
                    strConvResMessage= StringResources.GetString(307);

                    strConvResMessage += StringResources.GetString(786) + outputPathBox.Text.Trim();
                    strConvResMessage += SkippedFilesNote(nSkipped);
                string strOutputFolder = outputPathBox.Text;

                CloseForm();

                TopMostMessageBox.Show(strConvResMessage, strMessageBoxCaption);
                    // The demo notice follows the result message whether the run finished or was
                    // cancelled.
                    if(blDemo == true)
                    {
                        strConvResMessage = StringResources.GetString(518);
                        TopMostMessageBox.Show(strConvResMessage, strMessageBoxCaption);
                    }
                // Open directory of resulting files in explorer direct from this program:
                if (Directory.Exists(strOutputFolder) == true)
                {
                    Process.Start(StringResources.GetString(752), strOutputFolder);
                }
            }
            catch (System.Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
    }
}
