/*
 * Exports every message that an MboxrdStorageReader yields into one target format, chosen by
 * SavingType: a PST folder, MSG, EML, MHTML or HTML, MBOX, PDF, a printed file, DOC, DOCX, EML
 * files listed for NSF, or an Exchange folder. ReadFolderStructure reads the first message, does
 * any one-time setup for the format, then loops until the reader returns null, a cancel is
 * requested or a demo cap is reached. Each message is turned into a MapiMessage and back into a
 * MailMessage, and that copy is what nearly every branch saves. It relies on form state:
 * mboxWriter is kept across calls, and messageFiles and messageDates collect NSF results. Most
 * failures are caught and ignored, so one bad message, field or attachment is skipped rather than
 * ending the export.
 */
using System;
using System.Text;
using System.Data;
using System.Windows.Forms;
using System.IO;
using Microsoft.Win32;
using System.Runtime.InteropServices;

//Aspose Email Library
using Aspose.Email;
using Aspose.Email.Storage.Pst;
using Aspose.Email.Storage.Mbox;
using Aspose.Email.Mapi;
using Aspose.Email.Printing;
using Aspose.Email.Clients.Exchange;

//Application Library
using NReco.PdfGenerator;
using iTextSharp.text.pdf;
using iTextSharp.text;
using System.Drawing.Imaging;
using static SautinSoft.UseOffice;
using Support;


namespace QuadeRio
{
    /// <summary>
    /// The saving types of ReadFolderStructure.
    /// </summary>
    public enum SavingType
    {
        /// <summary>
        /// The values are explicit, so casting an integer to SavingType gives the member with that
        /// number; ReadFolderStructure checks each member in its own branch.
        /// </summary>
        PST = 0,
        MSG = 1,
        EML = 2,
        MHTML = 3,
        MBOX = 4,
        PDF = 5,
        TXT = 6,
        DOC = 7,
        DOCX = 8,
        NSF = 9,
        /// <summary>
        /// 10 belongs to no member, so a SavingType cast from 10 matches no branch in
        /// ReadFolderStructure: each message is still read, counted and converted, but nothing is
        /// written.
        /// </summary>
        EXCHANGE = 11
    }

    public partial class frmMainControl : Form
    {
        /// <summary>
        /// pstFolder is used only for PST and strTreePath only as an argument to
        /// BuildMessageFileName. Output files go into folderPath, which is joined to file names
        /// with a backslash, so it is expected without a trailing separator. Nothing is returned;
        /// the results are the files written, the PST folder, the MBOX writer, the Exchange folder,
        /// or the NSF lists.
        /// </summary>
        public void ReadFolderStructure(SavingType savingType, MboxrdStorageReader mboxReader, FolderInfo pstFolder, string folderPath, string strTreePath, string strCurrentFolder)
        {
            // This catch takes whatever the inner handlers let through, such as a failing first
            // read or a failing second read at the bottom of the loop. It ends the method quietly
            // and keeps every file already written.
            try
            {
                // This placeholder is replaced by targetFolder only in the EXCHANGE case; for
                // other types it is never read.
                ExchangeFolderInfo exchangeFolder = new ExchangeFolderInfo();
                // The first message is read before the setup below, so for an empty mailbox this
                // is null and the loop is skipped. The MBOX writer is still created in that case.
                MailMessage objMailMessage = mboxReader.ReadNextMessage();
                if (savingType == SavingType.MBOX)
                {
                    #region convert
                    // mboxWriter is a form field, so it is created only once and then reused by
                    // later calls while it stays non-null. Messages from several folders therefore
                    // go into one .mbox file.
                    if (mboxWriter == null)
                    {
                        string strMboxFileName = string.Empty;
                        // The timestamp layout comes from resource string 174, and it makes the
                        // export file name differ from one run to the next.
                        string strTimestamp = DateTime.Now.ToString(StringResources.GetString(174));
                        strMboxFileName = "Export_" + strTimestamp + ".mbox";
                        string strTargetFile = folderPath + "\\" + strMboxFileName;
                        // The writer opens the file at strTargetFile; the second argument is
                        // passed as false.
                        mboxWriter = new MboxrdStorageWriter(strTargetFile, false);
                    }
                    #endregion
                }
                else if (savingType == SavingType.EXCHANGE)
                {
                    #region EXCHANGE

                    // The Exchange target is read from form state once per call, and every message
                    // in this folder is appended to it.
                    exchangeFolder = targetFolder;
                    #endregion
                }
                // The counter is raised before each message is handled, so the first message is
                // number 1. The number is used for the caption, in fallback and collision file
                // names, and in the names of intermediate files.
                int messagecounter = 0;
                while (objMailMessage != null)
                {
                    try
                    {
                        // A cancel is checked before each message, so the message being saved when
                        // cancel is set still completes, and files already written stay on disk.
                        if (cancelRequested == true)
                            break;
                        // With blDemo set, the loop stops once 25 messages have been handled; a
                        // demo export of a 100-message folder writes messages 1 to 25 only.
                        if (blDemo == true && messagecounter >= 25)
                            break;

                        messagecounter = messagecounter + 1;
                        // The caption is updated with the running count before the message is
                        // converted, so it shows the number of the message now being worked on.
                        changeCaption(messagecounter);
                        // Converting to MapiMessage and back gives every branch the same kind of
                        // MailMessage to save. The MapiMessage itself is kept for the PST branch
                        // and for reading DeliveryTime and building file names.
                        MapiMessage objMapiMessage = MapiMessage.FromMailMessage(objMailMessage);
                        Aspose.Email.Mapi.MailConversionOptions options = new MailConversionOptions();
                        // ConvertAsTnef is false, so the MailMessage built back from the
                        // MapiMessage is not produced as a TNEF-wrapped message.
                        options.ConvertAsTnef = false;
                        MailMessage objMailMessageTemp = objMapiMessage.ToMailMessage(options);

                        if (savingType == SavingType.PST)
                        {
                            #region PST

                            // PST adds the MapiMessage form straight to the given folder and
                            // writes no file in folderPath.
                            pstFolder.AddMessage(objMapiMessage);

                            #endregion
                        }
                        else if (savingType == SavingType.MSG)
                        {
                            #region MSG

                            string strOutputName = string.Empty;
                            string strTargetFile = string.Empty;
                            // BuildMessageFileName gives the base name without an extension; the
                            // branch adds the folder and ".msg".
                            strOutputName = BuildMessageFileName(objMapiMessage, objMailMessageTemp, messagecounter, strTreePath);
                            strTargetFile = folderPath + "\\" + strOutputName + ".msg";
                            // If the name is taken, the message number is appended. For base
                            // "Report" and message 7 this gives folder\Report_7.msg; a second
                            // collision on that name is not checked again here.
                            if (System.IO.File.Exists(strTargetFile)==true)
                            {
                                strTargetFile = folderPath + "\\" + strOutputName + "_" + messagecounter + ".msg"; 
                            }
                            // Test write: if a file can be created at this path, the name can be
                            // used. Exceptions are ignored, and the existence check below decides.
                            try
                            {
                                using (FileStream fileStream = File.Create(strTargetFile))
                                {
                                    File.Create(strTargetFile).Close();
                                }
                            }
                            catch { }
                            // If the test left a file, it is deleted and the name is kept. If not
                            // (for example, when the base name is not a valid file name), the path
                            // falls back to the bare number, so message 7 becomes folder\7.msg.
                            if (File.Exists(strTargetFile))
                                File.Delete(strTargetFile);
                            else
                                strTargetFile = folderPath + "\\" + messagecounter + ".msg";
                            
                            // Saved as Unicode Outlook MSG, with PreserveOriginalDates so the
                            // message keeps its own dates rather than the export time.
                            MsgSaveOptions msgSaveOptions = new MsgSaveOptions(MailMessageSaveType.OutlookMessageFormatUnicode);
                            msgSaveOptions.PreserveOriginalDates = true;
                            objMailMessageTemp.Save(strTargetFile, msgSaveOptions);

                            #endregion
                        }
                        else if (savingType == SavingType.MHTML)
                        {
                            #region MHTML

                            // exportMode 7 writes a single .mht per message. Any other mode writes
                            // a .htm with a header block added ahead of the body.
                            if (exportMode == 7)
                            {
                                string strTargetPath = string.Empty;
                                // The .mht path gets the same collision suffix and test-write
                                // fallback as the MSG branch, only with the .mht extension.
                                string strOutputName = BuildMessageFileName(objMapiMessage, objMailMessageTemp, messagecounter, strTreePath);
                                strTargetPath = folderPath + "\\" + strOutputName + ".mht";
                                if (System.IO.File.Exists(strTargetPath) == true)
                                {
                                    strTargetPath = folderPath + "\\" + strOutputName + "_" + messagecounter + ".mht"; 
                                }
                                try
                                {
                                    using (FileStream fileStream = File.Create(strTargetPath))
                                    {
                                        File.Create(strTargetPath).Close();
                                    }
                                }
                                catch { }
                                if (File.Exists(strTargetPath))
                                    File.Delete(strTargetPath);
                                else
                                    strTargetPath = folderPath + "\\" + messagecounter + ".mht";

                                // SaveOptions.DefaultMhtml gives the library's standard MHTML
                                // output, so this branch adds no header block.
                                objMailMessageTemp.Save(strTargetPath, SaveOptions.DefaultMhtml);
                            }
                            else
                            {
                                // An intermediate MSG path, made from resource string 895,
                                // folderPath and the message number. Any older file at that path
                                // is removed first.
                                string strMsgTargetPath = folderPath + StringResources.GetString(895) + messagecounter + ".msg";
                                if (System.IO.File.Exists(strMsgTargetPath))
                                    System.IO.File.Delete(strMsgTargetPath);
                                try
                                {
                                    // The body encoding is set to UTF-8 before saving so the HTML
                                    // read back below can be decoded as UTF-8. A failure here is
                                    // ignored and the save goes on.
                                    objMailMessageTemp.BodyEncoding = System.Text.Encoding.UTF8;
                                }
                                catch
                                {
                                }
                                // The MSG copy is saved here and deleted again once the HTML file
                                // exists; an exception from this save leaves this message's branch
                                // before the HTML step.
                                objMailMessageTemp.Save(strMsgTargetPath, SaveOptions.DefaultMsgUnicode);
                                
                               
                                // Any failure from here on drops only the HTML output of this
                                // message; the loop moves on to the next one.
                                try
                                {
                                    string strTargetPath = string.Empty;
                                    string strTargetName = string.Empty;
                                    string strOutputName = BuildMessageFileName(objMapiMessage, objMailMessageTemp, messagecounter, strTreePath);
                                    // The .htm name follows the same rules as the other branches:
                                    // collision suffix first, then the test write, then the bare
                                    // number as fallback.
                                    strTargetName = folderPath + "\\" + strOutputName + ".htm";
                                    if (System.IO.File.Exists(strTargetName) == true)
                                    {
                                        strTargetName = folderPath + "\\" + strOutputName + "_" + messagecounter + ".htm"; 
                                    }
                                    try
                                    {
                                        using (FileStream fileStream = File.Create(strTargetName))
                                        {
                                            File.Create(strTargetName).Close();
                                        }
                                    }
                                    catch { }
                                    if (File.Exists(strTargetName))
                                        File.Delete(strTargetName);
                                    else
                                        strTargetName = folderPath + "\\" + messagecounter + ".htm";

                                    strTargetPath = strTargetName;
                                    // The library writes the message as HTML. That file is later
                                    // read back and overwritten with the header block in front of
                                    // it.
                                    objMailMessageTemp.Save(strTargetPath, SaveOptions.DefaultHtml);

                                    // The intermediate MSG is removed as soon as the HTML exists,
                                    // so it does not stay in folderPath.
                                    if (System.IO.File.Exists(strMsgTargetPath))
                                        System.IO.File.Delete(strMsgTargetPath);
                                    // The raw HTML is captured before the file is rewritten,
                                    // because the final content is header + these bytes + closing
                                    // tags.
                                    byte[] bytes = System.IO.File.ReadAllBytes(strTargetPath);

                                    // A fresh Unicode MapiMessage is made from the saved copy only
                                    // to list its attachments. The file names shown in the header
                                    // come from this list.
                                    MapiMessage mMessage = MapiMessage.FromMailMessage(objMailMessageTemp, MapiConversionOptions.UnicodeFormat);

                                    string strAttachmentNames = string.Empty;
                                    // Each attachment name is the first non-null of LongFileName,
                                    // DisplayName and FileName. If all three are null the name
                                    // stays empty and the attachment is left off the list.
                                    foreach (Aspose.Email.Mapi.MapiAttachment attachment in mMessage.Attachments)
                                    {
                                        string fileName = string.Empty;
                                        if (attachment.LongFileName != null)
                                            fileName = attachment.LongFileName;
                                        else if (attachment.DisplayName != null)
                                            fileName = attachment.DisplayName;
                                        else if (attachment.FileName != null)
                                            fileName = attachment.FileName;
                                        // Each name is followed by " | ", so the list keeps a
                                        // trailing separator: two attachments a.pdf and b.txt give
                                        // "a.pdf | b.txt | ".
                                        if (fileName.Length > 0)
                                        {
                                            strAttachmentNames = strAttachmentNames + fileName;
                                            strAttachmentNames = strAttachmentNames + " | ";
                                        }
                                    }

                                    string strContent = string.Empty;
                                    string strTitle = string.Empty;
                                    try
                                    {
                                        // The header title is a fixed string; the try around it
                                        // has no effect on the result.
                                        strTitle = "Original Message";
                                    }
                                    catch
                                    {
                                    }
                                    // The header opens two divs: an outer one with id
                                    // divAttachment, and an inner grey box with a border that
                                    // holds the lines below.
                                    strContent = "<div id='divAttachment' name='divAttachment'>" + strTitle + " : <span class=\"externalwarn\"><span></span></span><div style=\"font-size:90%; border:1px solid #dddddd;background-color:#fafafa;position:static;display:block;padding:1em 1.5em;\">";

                                    try
                                    {
                                        // Sent uses the MAPI DeliveryTime unless it is
                                        // DateTime.MinValue, which means no value; in that case it
                                        // falls back to the MailMessage Date. The date shown is in
                                        // the current culture's format from ToString.
                                        if (objMapiMessage.DeliveryTime != DateTime.MinValue)
                                            strContent = strContent + "<b>" + "Sent" + ": " + "<font color=\"#8B2323\">" + objMapiMessage.DeliveryTime.ToString() + "<br/></b>";
                                        else
                                            if (objMailMessageTemp.Date.ToString().Length > 0)
                                                strContent = strContent + "<b>" + "Sent" + ": " + "<font color=\"#8B2323\">" + objMailMessageTemp.Date.ToString() + "<br/></b>";
                                    }
                                    catch
                                    {
                                    }
                                    try
                                    {
                                        // From is escaped only for < and >, so an address such as
                                        // "Ann <ann@host>" shows as text rather than being read as
                                        // a tag. Other characters such as & pass through
                                        // unchanged.
                                        string strFrom = objMailMessageTemp.From.ToString();
                                        strFrom = strFrom.Replace("<", "&lt;");
                                        strFrom = strFrom.Replace(">", "&gt;");
                                        if (objMailMessageTemp.From.ToString().Length > 0)
                                            strContent = strContent + "<b>" + "From" + ": " + strFrom + "<br/></b>";
                                    }
                                    catch
                                    {
                                    }
                                    try
                                    {
                                        // To is escaped the same way as From, replacing only the
                                        // angle brackets.
                                        string strTo = objMailMessageTemp.To.ToString();
                                        strTo = strTo.Replace("<", "&lt;");
                                        strTo = strTo.Replace(">", "&gt;");
                                        if (objMailMessageTemp.To.ToString().Length > 0)
                                            strContent = strContent + "<b>" + "To" + ": " + strTo + "<br/></b>";
                                    }
                                    catch
                                    {
                                    }
                                    try
                                    {
                                        // Cc and Bcc are written only when they have at least one
                                        // address, and they are fully HTML-encoded.
                                        if (objMailMessageTemp.CC.Count > 0)
                                            strContent = strContent + "<b>" + "Cc" + ": " + System.Net.WebUtility.HtmlEncode(objMailMessageTemp.CC.ToString()) + "<br/></b>";
                                    }
                                    catch
                                    {
                                    }
                                    try
                                    {
                                        if (objMailMessageTemp.Bcc.Count > 0)
                                            strContent = strContent + "<b>" + "Bcc" + ": " + System.Net.WebUtility.HtmlEncode(objMailMessageTemp.Bcc.ToString()) + "<br/></b>";
                                    }
                                    catch
                                    {
                                    }
                                    try
                                    {
                                        // The subject is HTML-encoded; a null subject throws, the
                                        // catch skips it, and the header simply has no Subject
                                        // line.
                                        if (objMailMessageTemp.Subject.Length > 0)
                                            strContent = strContent + "<b>" + "Subject" + ": " + System.Net.WebUtility.HtmlEncode(objMailMessageTemp.Subject) + "<br/></b>";
                                    }
                                    catch
                                    {
                                    }

                                    // The attachment list, trailing separator included, is
                                    // HTML-encoded and added only when at least one name was
                                    // collected.
                                    if (strAttachmentNames.Length > 0)
                                        strContent = strContent + "<b>" + "Attachment" + ": " + System.Net.WebUtility.HtmlEncode(strAttachmentNames) + "<br/></b>";

                                    // The header is closed, then the library HTML is added as
                                    // UTF-8 text, then a fixed set of closing tags and a line
                                    // break.
                                    strContent = strContent + "</font></div></div>";
                                    strContent = strContent + System.Text.Encoding.UTF8.GetString(bytes);
                                    strContent = strContent + "</FONT></SPAN></DIV><br>";
                                    

                                    // The .htm is overwritten as UTF-8, with the header block now
                                    // ahead of the original message HTML.
                                    System.IO.File.WriteAllBytes(strTargetPath, System.Text.Encoding.UTF8.GetBytes(strContent));
                                }
                                catch
                                {
                                }
                            }

                            #endregion
                        }
                        else if (savingType == SavingType.EML)
                        {
                            #region EML

                            string strOutputName = string.Empty;
                            string strTargetPath = string.Empty;
                            // EML uses the same naming as MSG: a collision suffix with the message
                            // number, then the test write, then the bare number as fallback.
                            strOutputName = BuildMessageFileName(objMapiMessage, objMailMessageTemp, messagecounter, strTreePath);
                            strTargetPath = folderPath + "\\" +  strOutputName + ".eml";
                            if (System.IO.File.Exists(strTargetPath) == true)
                            {
                                strTargetPath = folderPath + "\\" + strOutputName + "_" + messagecounter + ".eml"; 
                            }
                            try
                            {
                                using (FileStream fileStream = File.Create(strTargetPath))
                                {
                                    File.Create(strTargetPath).Close();
                                }
                            }
                            catch { }
                            if (File.Exists(strTargetPath))
                                File.Delete(strTargetPath);
                            else
                                strTargetPath = folderPath + "\\" + messagecounter + ".eml";

                            // In exportMode 3, resource string 1329 is appended to the whole path
                            // after the checks above, so the test write and collision check ran on
                            // a different name from the one saved.
                            if (exportMode == 3)
                                strTargetPath = strTargetPath + StringResources.GetString(1329);
                            // Saved with the library's default EML options.
                            objMailMessageTemp.Save(strTargetPath, SaveOptions.DefaultEml);

                            #endregion
                        }
                        else if (savingType == SavingType.MBOX)
                        {
                            #region MBOX

                            // Every message in this folder goes to the single writer created
                            // before the loop, in the order the reader returns them.
                            mboxWriter.WriteMessage(objMailMessageTemp);

                            #endregion
                        }
                        else if (savingType == SavingType.PDF)
                        {
                            #region PDF

                            // PDF starts like the HTML path: an intermediate MSG, then an HTML
                            // file with a header block. Here the HTML file itself also has an
                            // intermediate name (resource 895 plus the message number) instead of
                            // the message's file name.
                            string strMsgTargetPath = folderPath + StringResources.GetString(895) + messagecounter + ".msg";
                            if (System.IO.File.Exists(strMsgTargetPath))
                                System.IO.File.Delete(strMsgTargetPath);

                            try
                            {
                                objMailMessageTemp.BodyEncoding = System.Text.Encoding.UTF8;
                            }
                            catch
                            {
                            }
                            objMailMessageTemp.Save(strMsgTargetPath, SaveOptions.DefaultMsgUnicode);


                            // Any failure inside this block, including in the PDF steps, drops
                            // this message's PDF; an HTML or attachment file written before the
                            // failure may stay behind.
                            try
                            {
                                string strTargetPath = folderPath + StringResources.GetString(895) + messagecounter + ".htm";
                                // The intermediate .htm is the source both for the header rewrite
                                // and for the PDF render.
                                objMailMessageTemp.Save(strTargetPath, SaveOptions.DefaultHtml);

                                if (System.IO.File.Exists(strMsgTargetPath))
                                    System.IO.File.Delete(strMsgTargetPath);
                                byte[] bytes = System.IO.File.ReadAllBytes(strTargetPath);

                                MapiMessage mMessage = MapiMessage.FromMailMessage(objMailMessageTemp, MapiConversionOptions.UnicodeFormat);

                                string strAttachmentNames = string.Empty;
                                // Names are only listed here for the header; the attachments are
                                // saved and embedded further down, after the PDF is rendered.
                                foreach (Aspose.Email.Mapi.MapiAttachment attachment in mMessage.Attachments)
                                {
                                    string fileName = string.Empty;
                                    if (attachment.LongFileName != null)
                                        fileName = attachment.LongFileName;
                                    else if (attachment.DisplayName != null)
                                        fileName = attachment.DisplayName;
                                    else if (attachment.FileName != null)
                                        fileName = attachment.FileName;
                                    if (fileName.Length > 0)
                                    {
                                        strAttachmentNames = strAttachmentNames + fileName;
                                        strAttachmentNames = strAttachmentNames + " | ";
                                    }
                                }


                                string strContent = string.Empty;
                                string strTitle = string.Empty;
                                try
                                {
                                    strTitle = "Original Message";
                                }
                                catch
                                {
                                }
                                strContent = "<div id='divAttachment' name='divAttachment'>" + strTitle + " : <span class=\"externalwarn\"><span></span></span><div style=\"font-size:90%; border:1px solid #dddddd;background-color:#fafafa;position:static;display:block;padding:1em 1.5em;\">";

                                try
                                {
                                    // The header is built the same way as in the HTML branch: Sent
                                    // from DeliveryTime or Date, From and To with angle brackets
                                    // escaped, other fields HTML-encoded.
                                    if (objMapiMessage.DeliveryTime != DateTime.MinValue)
                                        strContent = strContent + "<b>" + "Sent" + ": " + "<font color=\"#8B2323\">" + objMapiMessage.DeliveryTime.ToString() + "<br/></b>";
                                    else
                                        if (objMailMessageTemp.Date.ToString().Length > 0)
                                            strContent = strContent + "<b>" + "Sent" + ": " + "<font color=\"#8B2323\">" + objMailMessageTemp.Date.ToString() + "<br/></b>";
                                }
                                catch
                                {
                                }
                                try
                                {
                                    string strFrom = objMailMessageTemp.From.ToString();
                                    strFrom = strFrom.Replace("<", "&lt;");
                                    strFrom = strFrom.Replace(">", "&gt;");
                                    if (objMailMessageTemp.From.ToString().Length > 0)
                                        strContent = strContent + "<b>" + "From" + ": " + strFrom + "<br/></b>";
                                }
                                catch
                                {
                                }
                                try
                                {
                                    string strTo = objMailMessageTemp.To.ToString();
                                    strTo = strTo.Replace("<", "&lt;");
                                    strTo = strTo.Replace(">", "&gt;");
                                    if (objMailMessageTemp.To.ToString().Length > 0)
                                        strContent = strContent + "<b>" + "To" + ": " + strTo + "<br/></b>";
                                }
                                catch
                                {
                                }
                                try
                                {
                                    if (objMailMessageTemp.CC.Count > 0)
                                        strContent = strContent + "<b>" + "Cc" + ": " + System.Net.WebUtility.HtmlEncode(objMailMessageTemp.CC.ToString()) + "<br/></b>";
                                }
                                catch
                                {
                                }
                                try
                                {
                                    if (objMailMessageTemp.Bcc.Count > 0)
                                        strContent = strContent + "<b>" + "Bcc" + ": " + System.Net.WebUtility.HtmlEncode(objMailMessageTemp.Bcc.ToString()) + "<br/></b>";
                                }
                                catch
                                {
                                }
                                try
                                {
                                    if (objMailMessageTemp.Subject.Length > 0)
                                        strContent = strContent + "<b>" + "Subject" + ": " + System.Net.WebUtility.HtmlEncode(objMailMessageTemp.Subject) + "<br/></b>";
                                }
                                catch
                                {
                                }

                                // The attachment line lists the names that are embedded in the PDF
                                // below, so readers see them on the page as well.
                                if (strAttachmentNames.Length > 0)
                                    strContent = strContent + "<b>" + "Attachment" + ": " + System.Net.WebUtility.HtmlEncode(strAttachmentNames) + "<br/></b>";


                                strContent = strContent + "</font></div></div>";
                                strContent = strContent + System.Text.Encoding.UTF8.GetString(bytes);
                                strContent = strContent + "</FONT></SPAN></DIV><br>";

                                // The rewritten HTML is the input to the PDF renderer.
                                System.IO.File.WriteAllBytes(strTargetPath, System.Text.Encoding.UTF8.GetBytes(strContent));


                                // The final PDF name follows the other branches: the message's
                                // file name, then a collision suffix, then the test write with the
                                // bare number as fallback. The test file is deleted, so strPdfPath
                                // does not exist yet when the final copy is made below.
                                string strPdfFileName = BuildMessageFileName(objMapiMessage, objMailMessageTemp, messagecounter, strTreePath);
                                string strPdfPath = folderPath + "\\" + strPdfFileName + ".pdf";
                                if (System.IO.File.Exists(strPdfPath) == true)
                                {
                                    strPdfPath = folderPath + "\\" + strPdfFileName + "_" + messagecounter + ".pdf"; 
                                }
                                try
                                {
                                    using (FileStream fileStream = File.Create(strPdfPath))
                                    {
                                        File.Create(strPdfPath).Close();
                                    }
                                }
                                catch { }
                                if (File.Exists(strPdfPath))
                                    File.Delete(strPdfPath);
                                else
                                    strPdfPath = folderPath + "\\" + messagecounter + ".pdf";


                                string strRenderedPdfPath = strPdfPath;
                                // With attachments, rendering goes to an intermediate PDF
                                // (resource 1341) in folderPath, because the file with embedded
                                // attachments is built from it and copied to the final name.
                                // Without attachments the render goes straight to the final path.
                                if (mMessage.Attachments.Count > 0)
                                    strRenderedPdfPath = folderPath + "\\" + StringResources.GetString(1341) + ".pdf";

                                // HtmlToPdfConverter renders the HTML file to a PDF file; a failed
                                // first attempt is ignored and the check below decides on a retry.
                                HtmlToPdfConverter objHtmlToPdfConverter = new HtmlToPdfConverter();
                                try
                                {
                                    objHtmlToPdfConverter.GeneratePdfFromFile(strTargetPath, null, strRenderedPdfPath);
                                }
                                catch
                                {
                                }


                                // If no PDF came out, rendering is tried again from copies in the
                                // system temp folder under resource 1341 names, and the result is
                                // copied back to strRenderedPdfPath. A failure in this retry goes
                                // to the outer catch and drops this message's PDF.
                                if (!System.IO.File.Exists(strRenderedPdfPath))
                                {
                                    string strTempHtmlPath = Path.GetTempPath();
                                    string strTempPdfPath = Path.GetTempPath();

                                    strTempPdfPath = strTempPdfPath + StringResources.GetString(1341) + ".pdf";
                                    strTempHtmlPath = strTempHtmlPath + StringResources.GetString(1341) + ".htm";

                                    if (System.IO.File.Exists(strTargetPath))
                                        System.IO.File.Copy(strTargetPath, strTempHtmlPath, true);

                                    objHtmlToPdfConverter.GeneratePdfFromFile(strTempHtmlPath, null, strTempPdfPath);
                                    if (System.IO.File.Exists(strTempPdfPath))
                                        System.IO.File.Copy(strTempPdfPath, strRenderedPdfPath, true);

                                    // The temp HTML and PDF copies are removed whether or not the
                                    // retry produced output.
                                    System.IO.File.Delete(strTempHtmlPath);
                                    System.IO.File.Delete(strTempPdfPath);
                                }



                                // The PDF with embedded attachments is written to a second
                                // intermediate file (resource 1350) in folderPath, because the
                                // stamper reads strRenderedPdfPath while it writes.
                                string strStampedPdfPath = folderPath + "\\" + StringResources.GetString(1350) + ".pdf";

                                PdfReader reader = new PdfReader(strRenderedPdfPath);
                                FileStream fs = new FileStream(strStampedPdfPath, FileMode.Create);
                                // PdfStamper copies every page of the rendered PDF into fs. Its
                                // Writer is used to add the attachments as embedded files.
                                PdfStamper stamper = new PdfStamper(reader, fs);
                                PdfWriter writer = stamper.Writer;
                                // The name is chosen the same way as for the header list: the
                                // first non-null of LongFileName, DisplayName and FileName.
                                foreach (Aspose.Email.Mapi.MapiAttachment attachment in mMessage.Attachments)
                                {
                                    string fileName = string.Empty;
                                    if (attachment.LongFileName != null)
                                        fileName = attachment.LongFileName;
                                    else if (attachment.DisplayName != null)
                                        fileName = attachment.DisplayName;
                                    else if (attachment.FileName != null)
                                        fileName = attachment.FileName;
                                    // A failure on one attachment, such as an empty or unusable
                                    // name, skips only that attachment; the PDF is still finished
                                    // without it.
                                    try
                                    {
                                        if (fileName != null)
                                        {
                                            // Path.GetFileName removes any folder part of the
                                            // attachment name, so "docs\\a.pdf" is saved as
                                            // folderPath\a.pdf and never outside folderPath.
                                            fileName = Path.GetFileName(fileName);
                                            // A name already taken in folderPath gets the message
                                            // number as a prefix, so no file there is overwritten
                                            // and then deleted below.
                                            if (System.IO.File.Exists(folderPath + '\\' + fileName))
                                                fileName = messagecounter + "_" + fileName;
                                            // Each attachment is written to disk only so that
                                            // PdfFileSpecification can read it. It is deleted
                                            // right after it is embedded.
                                            attachment.Save(folderPath + '\\' + fileName);

                                            string strAttachmentPath = folderPath + '\\' + fileName;

                                            PdfFileSpecification specification = PdfFileSpecification.FileEmbedded(writer, strAttachmentPath, strAttachmentPath, null);
                                            // The full file path is used both as the embedded
                                            // file's description and as its stored name.
                                            writer.AddFileAttachment(strAttachmentPath, specification);

                                            if (System.IO.File.Exists(strAttachmentPath))
                                                System.IO.File.Delete(strAttachmentPath);
                                        }
                                    }
                                    catch
                                    { }
                                }
                                // Closing the stamper finishes the stamped PDF and writes it to
                                // fs.
                                stamper.Close();


                                // With attachments, the stamped file becomes the result: the
                                // intermediate render is deleted, the stamped file is copied to
                                // strPdfPath (which the test write left free), and the stamped
                                // file is deleted.
                                if (System.IO.File.Exists(strStampedPdfPath))
                                {
                                    if (mMessage.Attachments.Count > 0)
                                    {
                                        if (System.IO.File.Exists(strRenderedPdfPath))
                                            System.IO.File.Delete(strRenderedPdfPath);

                                        System.IO.File.Copy(strStampedPdfPath, strPdfPath);
                                        System.IO.File.Delete(strStampedPdfPath);
                                    }
                                    else
                                    {
                                        // Without attachments, the render already sits at
                                        // strPdfPath, so the stamped copy is just discarded.
                                        if (System.IO.File.Exists(strStampedPdfPath))
                                            System.IO.File.Delete(strStampedPdfPath);
                                    }

                                }
                                // The intermediate HTML is deleted once the PDF exists.
                                if (System.IO.File.Exists(strTargetPath))
                                    System.IO.File.Delete(strTargetPath);



                                // The PDF's last-write time is set to the MAPI DeliveryTime, so
                                // sorting the folder by date follows the message dates rather than
                                // the export time.
                                DateTime oDateTime = objMapiMessage.DeliveryTime;
                                File.SetLastWriteTime(strPdfPath, oDateTime);
                            }
                            catch
                            {
                            }


                            #endregion
                        }
                        else if (savingType == SavingType.TXT)
                        {
                            #region TXT

                            // TXT builds the same intermediate MSG and HTML as PDF, then prints
                            // the message to a file.
                            string strMsgTargetPath = folderPath + StringResources.GetString(895) + messagecounter + ".msg";
                            if (System.IO.File.Exists(strMsgTargetPath))
                                System.IO.File.Delete(strMsgTargetPath);

                            try
                            {
                                objMailMessageTemp.BodyEncoding = System.Text.Encoding.UTF8;
                            }
                            catch
                            {
                            }
                            objMailMessageTemp.Save(strMsgTargetPath, SaveOptions.DefaultMsgUnicode);


                            try
                            {

                                string strTargetPath = folderPath + StringResources.GetString(895) + messagecounter + ".htm";
                                objMailMessageTemp.Save(strTargetPath, SaveOptions.DefaultHtml);

                                if (System.IO.File.Exists(strMsgTargetPath))
                                    System.IO.File.Delete(strMsgTargetPath);
                                byte[] bytes = System.IO.File.ReadAllBytes(strTargetPath);

                                MapiMessage mMessage = MapiMessage.FromMailMessage(objMailMessageTemp, MapiConversionOptions.UnicodeFormat);

                                string strAttachmentNames = string.Empty;
                                // Here each attachment is also saved, into a subfolder of
                                // folderPath that is created on first use and shared by all
                                // messages in the run.
                                foreach (Aspose.Email.Mapi.MapiAttachment attachment in mMessage.Attachments)
                                {
                                    string fileName = string.Empty;
                                    if (attachment.LongFileName != null)
                                        fileName = attachment.LongFileName;
                                    else if (attachment.DisplayName != null)
                                        fileName = attachment.DisplayName;
                                    else if (attachment.FileName != null)
                                        fileName = attachment.FileName;
                                    string strAttachmentFolder = folderPath + "\\" + "___@@___EMAIL_ATTACHMENT";
                                    if (!Directory.Exists(strAttachmentFolder))
                                    {
                                        Directory.CreateDirectory(strAttachmentFolder);
                                    }
                                    // The folder part of the name is removed, so attachments land
                                    // directly in the attachment folder. A name already there gets
                                    // the message number as a prefix: a.pdf from message 7 becomes
                                    // 7_a.pdf.
                                    fileName = Path.GetFileName(fileName);
                                    string strEmailAttachmentPath = strAttachmentFolder + "\\" + fileName;
                                    if (System.IO.File.Exists(strEmailAttachmentPath) == true)
                                    {
                                        fileName = messagecounter + "_" + fileName;
                                        strEmailAttachmentPath = strAttachmentFolder + "\\" + fileName;
                                    }

                                    // An attachment whose name came out empty is neither saved nor
                                    // listed.
                                    if (fileName.Length > 0)
                                    {
                                        attachment.Save(strEmailAttachmentPath);
                                        strAttachmentNames = strAttachmentNames + fileName;
                                        strAttachmentNames = strAttachmentNames + " | ";
                                    }
                                }


                                string strContent = string.Empty;
                                string strTitle = string.Empty;
                                try
                                {
                                    strTitle = "Original Message";
                                }
                                catch
                                {
                                }
                                strContent = "<div id='divAttachment' name='divAttachment'>" + strTitle + " : <span class=\"externalwarn\"><span></span></span><div style=\"font-size:90%; border:1px solid #dddddd;background-color:#fafafa;position:static;display:block;padding:1em 1.5em;\">";

                                try
                                {
                                    if (objMapiMessage.DeliveryTime != DateTime.MinValue)
                                        strContent = strContent + "<b>" + "Sent" + ": " + "<font color=\"#8B2323\">" + objMapiMessage.DeliveryTime.ToString() + "<br/></b>";
                                    else
                                        if (objMailMessageTemp.Date.ToString().Length > 0)
                                            strContent = strContent + "<b>" + "Sent" + ": " + "<font color=\"#8B2323\">" + objMailMessageTemp.Date.ToString() + "<br/></b>";
                                }
                                catch
                                {
                                }
                                try
                                {
                                    string strFrom = objMailMessageTemp.From.ToString();
                                    strFrom = strFrom.Replace("<", "&lt;");
                                    strFrom = strFrom.Replace(">", "&gt;");
                                    if (objMailMessageTemp.From.ToString().Length > 0)
                                        strContent = strContent + "<b>" + "From" + ": " + strFrom + "<br/></b>";
                                }
                                catch
                                {
                                }
                                try
                                {
                                    string strTo = objMailMessageTemp.To.ToString();
                                    strTo = strTo.Replace("<", "&lt;");
                                    strTo = strTo.Replace(">", "&gt;");
                                    if (objMailMessageTemp.To.ToString().Length > 0)
                                        strContent = strContent + "<b>" + "To" + ": " + strTo + "<br/></b>";
                                }
                                catch
                                {
                                }
                                try
                                {
                                    if (objMailMessageTemp.CC.Count > 0)
                                        strContent = strContent + "<b>" + "Cc" + ": " + System.Net.WebUtility.HtmlEncode(objMailMessageTemp.CC.ToString()) + "<br/></b>";
                                }
                                catch
                                {
                                }
                                try
                                {
                                    if (objMailMessageTemp.Bcc.Count > 0)
                                        strContent = strContent + "<b>" + "Bcc" + ": " + System.Net.WebUtility.HtmlEncode(objMailMessageTemp.Bcc.ToString()) + "<br/></b>";
                                }
                                catch
                                {
                                }
                                try
                                {
                                    if (objMailMessageTemp.Subject.Length > 0)
                                        strContent = strContent + "<b>" + "Subject" + ": " + System.Net.WebUtility.HtmlEncode(objMailMessageTemp.Subject) + "<br/></b>";
                                }
                                catch
                                {
                                }

                                try
                                {
                                    if (strAttachmentNames.Length > 0)
                                        strContent = strContent + "<b>" + "Attachment" + ": " + System.Net.WebUtility.HtmlEncode(strAttachmentNames) + "<br/></b>";
                                }
                                catch
                                {
                                }

                                strContent = strContent + "</font></div></div>";
                                strContent = strContent + System.Text.Encoding.UTF8.GetString(bytes);
                                strContent = strContent + "</FONT></SPAN></DIV><br>";

                               

                                // The header-plus-body HTML is also set as the message's HtmlBody,
                                // so what MailPrinter prints below includes the header block.
                                objMailMessageTemp.HtmlBody = strContent;
                                System.IO.File.WriteAllBytes(strTargetPath, System.Text.Encoding.UTF8.GetBytes(strContent));


                                string strXpsFileName = BuildMessageFileName(objMapiMessage, objMailMessageTemp, messagecounter, strTreePath);


                                // The printed file's extension comes from resource string 1384.
                                // The name follows the same collision, test-write and bare-number
                                // rules as the other outputs.
                                string strXpsPath = folderPath + "\\" + strXpsFileName + StringResources.GetString(1384);
                                if (System.IO.File.Exists(strXpsPath) == true)
                                {
                                    strXpsPath = folderPath + "\\" + strXpsFileName + "_" + messagecounter + StringResources.GetString(1384); 
                                }
                                try
                                {
                                    using (FileStream fileStream = File.Create(strXpsPath))
                                    {
                                        File.Create(strXpsPath).Close();
                                    }
                                }
                                catch { }
                                if (File.Exists(strXpsPath))
                                    File.Delete(strXpsPath);
                                else
                                    strXpsPath = folderPath + "\\" + messagecounter + StringResources.GetString(1384);
                                // MailPrinter writes objMailMessageTemp to strXpsPath with no
                                // extra formatting flags and the default PrintFormat value.
                                MailPrinter objPrinter = new MailPrinter();
                                objPrinter.FormattingFlags = MessageFormattingFlags.None;
                                objPrinter.Print(objMailMessageTemp, strXpsPath, default(PrintFormat));

                                // The intermediate HTML is removed after printing; the attachment
                                // subfolder and the files in it stay.
                                if (System.IO.File.Exists(strTargetPath))
                                    System.IO.File.Delete(strTargetPath);
                            }
                            catch
                            {
                            }

                            #endregion
                        }
                        else if (savingType == SavingType.DOC)
                        {
                            #region DOC

                            // DOC repeats the TXT steps up to the HTML file, including saving
                            // attachments to the shared attachment folder, and then has the HTML
                            // converted to a Word document.
                            string strMsgTargetPath = folderPath + StringResources.GetString(895) + messagecounter + ".msg";
                            if (System.IO.File.Exists(strMsgTargetPath))
                                System.IO.File.Delete(strMsgTargetPath);

                            try
                            {
                                objMailMessageTemp.BodyEncoding = System.Text.Encoding.UTF8;
                            }
                            catch
                            {
                            }
                            objMailMessageTemp.Save(strMsgTargetPath, SaveOptions.DefaultMsgUnicode);


                            try
                            {

                                string strTargetPath = folderPath + StringResources.GetString(895) + messagecounter + ".htm";
                                objMailMessageTemp.Save(strTargetPath, SaveOptions.DefaultHtml);

                                if (System.IO.File.Exists(strMsgTargetPath))
                                    System.IO.File.Delete(strMsgTargetPath);
                                byte[] bytes = System.IO.File.ReadAllBytes(strTargetPath);

                                MapiMessage mMessage = MapiMessage.FromMailMessage(objMailMessageTemp, MapiConversionOptions.UnicodeFormat);

                                string strAttachmentNames = string.Empty;
                                foreach (Aspose.Email.Mapi.MapiAttachment attachment in mMessage.Attachments)
                                {
                                    string fileName = string.Empty;
                                    if (attachment.LongFileName != null)
                                        fileName = attachment.LongFileName;
                                    else if (attachment.DisplayName != null)
                                        fileName = attachment.DisplayName;
                                    else if (attachment.FileName != null)
                                        fileName = attachment.FileName;
                                    string strAttachmentFolder = folderPath + "\\" + "___@@___EMAIL_ATTACHMENT";
                                    if (!Directory.Exists(strAttachmentFolder))
                                        Directory.CreateDirectory(strAttachmentFolder);

                                    // An attachment whose name is already in the attachment folder
                                    // gets the message number as a prefix, so attachments with the
                                    // same name from different messages do not overwrite each
                                    // other.
                                    fileName = Path.GetFileName(fileName);
                                    string strEmailAttachmentPath = strAttachmentFolder + "\\" + fileName;
                                    if (System.IO.File.Exists(strEmailAttachmentPath) == true)
                                    {
                                        fileName = messagecounter + "_" + fileName;
                                        strEmailAttachmentPath = strAttachmentFolder + "\\" + fileName;
                                    }


                                    if (fileName.Length > 0)
                                    {
                                        attachment.Save(strEmailAttachmentPath);
                                        strAttachmentNames = strAttachmentNames + fileName;
                                        strAttachmentNames = strAttachmentNames + " | ";
                                    }
                                }


                                string strContent = string.Empty;
                                string strTitle = string.Empty;
                                try
                                {
                                    strTitle = "Original Message";
                                }
                                catch
                                {
                                }
                                strContent = "<div id='divAttachment' name='divAttachment'>" + strTitle + " : <span class=\"externalwarn\"><span></span></span><div style=\"font-size:90%; border:1px solid #dddddd;background-color:#fafafa;position:static;display:block;padding:1em 1.5em;\">";

                                try
                                {
                                    // Header fields follow the same rules as in the other
                                    // branches; each field has its own try, so one unreadable
                                    // field leaves only its own line out.
                                    if (objMapiMessage.DeliveryTime != DateTime.MinValue)
                                        strContent = strContent + "<b>" + "Sent" + ": " + "<font color=\"#8B2323\">" + objMapiMessage.DeliveryTime.ToString() + "<br/></b>";
                                    else
                                        if (objMailMessageTemp.Date.ToString().Length > 0)
                                            strContent = strContent + "<b>" + "Sent" + ": " + "<font color=\"#8B2323\">" + objMailMessageTemp.Date.ToString() + "<br/></b>";
                                }
                                catch
                                {
                                }
                                try
                                {
                                    string strFrom = objMailMessageTemp.From.ToString();
                                    strFrom = strFrom.Replace("<", "&lt;");
                                    strFrom = strFrom.Replace(">", "&gt;");
                                    if (objMailMessageTemp.From.ToString().Length > 0)
                                        strContent = strContent + "<b>" + "From" + ": " + strFrom + "<br/></b>";
                                }
                                catch
                                {
                                }
                                try
                                {
                                    string strTo = objMailMessageTemp.To.ToString();
                                    strTo = strTo.Replace("<", "&lt;");
                                    strTo = strTo.Replace(">", "&gt;");
                                    if (objMailMessageTemp.To.ToString().Length > 0)
                                        strContent = strContent + "<b>" + "To" + ": " + strTo + "<br/></b>";
                                }
                                catch
                                {
                                }
                                try
                                {
                                    if (objMailMessageTemp.CC.Count > 0)
                                        strContent = strContent + "<b>" + "Cc" + ": " + System.Net.WebUtility.HtmlEncode(objMailMessageTemp.CC.ToString()) + "<br/></b>";
                                }
                                catch
                                {
                                }
                                try
                                {
                                    if (objMailMessageTemp.Bcc.Count > 0)
                                        strContent = strContent + "<b>" + "Bcc" + ": " + System.Net.WebUtility.HtmlEncode(objMailMessageTemp.Bcc.ToString()) + "<br/></b>";
                                }
                                catch
                                {
                                }
                                try
                                {
                                    if (objMailMessageTemp.Subject.Length > 0)
                                        strContent = strContent + "<b>" + "Subject" + ": " + System.Net.WebUtility.HtmlEncode(objMailMessageTemp.Subject) + "<br/></b>";
                                }
                                catch
                                {
                                }

                                try
                                {
                                    if (strAttachmentNames.Length > 0)
                                        strContent = strContent + "<b>" + "Attachment" + ": " + System.Net.WebUtility.HtmlEncode(strAttachmentNames) + "<br/></b>";
                                }
                                catch
                                {
                                }

                                strContent = strContent + "</font></div></div>";
                                strContent = strContent + System.Text.Encoding.UTF8.GetString(bytes);
                                strContent = strContent + "</FONT></SPAN></DIV><br>";

                                

                                // HtmlBody is updated as in TXT, although the DOC output below is
                                // made from the rewritten HTML file, not from the message.
                                objMailMessageTemp.HtmlBody = strContent;
                                System.IO.File.WriteAllBytes(strTargetPath, System.Text.Encoding.UTF8.GetBytes(strContent));


                                // The .doc name follows the usual rules: a collision suffix with
                                // the message number, then the test write with the bare number as
                                // fallback.
                                string strDocFileName = BuildMessageFileName(objMapiMessage, objMailMessageTemp, messagecounter, strTreePath);
                                string strDocPath = folderPath + "\\" + strDocFileName + ".doc";
                                if (System.IO.File.Exists(strDocPath) == true)
                                {
                                    strDocPath = folderPath + "\\" + strDocFileName + "_" + messagecounter + ".doc"; 
                                }
                                try
                                {
                                    using (FileStream fileStream = File.Create(strDocPath))
                                    {
                                        File.Create(strDocPath).Close();
                                    }
                                }
                                catch { }
                                if (File.Exists(strDocPath))
                                    File.Delete(strDocPath);
                                else
                                    strDocPath = folderPath + "\\" + messagecounter + ".doc";

                                // officeConverter converts the rewritten HTML file to .doc; a
                                // failure lands in the catch below, and in that case the
                                // intermediate HTML is not deleted.
                                officeConverter.ConvertFile(strTargetPath, strDocPath, eDirection.HTML_to_DOC);
                                
                                if (System.IO.File.Exists(strTargetPath))
                                    System.IO.File.Delete(strTargetPath);
                            }
                            catch
                            {
                            }

                            #endregion
                        }
                        else if (savingType == SavingType.DOCX)
                        {
                            #region DOCX

                            // DOCX follows the DOC steps exactly, except for the target extension
                            // and conversion direction, and for the To line below.
                            string strMsgTargetPath = folderPath + StringResources.GetString(895) + messagecounter + ".msg";
                            if (System.IO.File.Exists(strMsgTargetPath))
                                System.IO.File.Delete(strMsgTargetPath);

                            try
                            {
                                objMailMessageTemp.BodyEncoding = System.Text.Encoding.UTF8;
                            }
                            catch
                            {
                            }
                            objMailMessageTemp.Save(strMsgTargetPath, SaveOptions.DefaultMsgUnicode);


                            try
                            {

                                string strTargetPath = folderPath + StringResources.GetString(895) + messagecounter + ".htm";
                                objMailMessageTemp.Save(strTargetPath, SaveOptions.DefaultHtml);

                                if (System.IO.File.Exists(strMsgTargetPath))
                                    System.IO.File.Delete(strMsgTargetPath);
                                byte[] bytes = System.IO.File.ReadAllBytes(strTargetPath);

                                MapiMessage mMessage = MapiMessage.FromMailMessage(objMailMessageTemp, MapiConversionOptions.UnicodeFormat);

                                string strAttachmentNames = string.Empty;
                                foreach (Aspose.Email.Mapi.MapiAttachment attachment in mMessage.Attachments)
                                {
                                    string fileName = string.Empty;
                                    if (attachment.LongFileName != null)
                                        fileName = attachment.LongFileName;
                                    else if (attachment.DisplayName != null)
                                        fileName = attachment.DisplayName;
                                    else if (attachment.FileName != null)
                                        fileName = attachment.FileName;
                                    string strAttachmentFolder = folderPath + "\\" + "___@@___EMAIL_ATTACHMENT";
                                    if (!Directory.Exists(strAttachmentFolder))
                                    {
                                        Directory.CreateDirectory(strAttachmentFolder);
                                    }

                                    // Attachment names are reduced to file names and prefixed with
                                    // the message number on a collision, as in the DOC and TXT
                                    // branches.
                                    fileName = Path.GetFileName(fileName);
                                    string strEmailAttachmentPath = strAttachmentFolder + "\\" + fileName;
                                    if (System.IO.File.Exists(strEmailAttachmentPath) == true)
                                    {
                                        fileName = messagecounter + "_" + fileName;
                                        strEmailAttachmentPath = strAttachmentFolder + "\\" + fileName;
                                    }


                                    if (fileName.Length > 0)
                                    {
                                        attachment.Save(strEmailAttachmentPath);
                                        strAttachmentNames = strAttachmentNames + fileName;
                                        strAttachmentNames = strAttachmentNames + " | ";
                                    }
                                }


                                string strContent = string.Empty;
                                string strTitle = string.Empty;
                                try
                                {
                                    strTitle = "Original Message";
                                }
                                catch
                                {
                                }
                                strContent = "<div id='divAttachment' name='divAttachment'>" + strTitle + " : <span class=\"externalwarn\"><span></span></span><div style=\"font-size:90%; border:1px solid #dddddd;background-color:#fafafa;position:static;display:block;padding:1em 1.5em;\">";

                                try
                                {
                                    if (objMapiMessage.DeliveryTime != DateTime.MinValue)
                                        strContent = strContent + "<b>" + "Sent" + ": " + "<font color=\"#8B2323\">" + objMapiMessage.DeliveryTime.ToString() + "<br/></b>";
                                    else
                                        if (objMailMessageTemp.Date.ToString().Length > 0)
                                            strContent = strContent + "<b>" + "Sent" + ": " + "<font color=\"#8B2323\">" + objMailMessageTemp.Date.ToString() + "<br/></b>";
                                }
                                catch
                                {
                                }
                                try
                                {
                                    string strFrom = objMailMessageTemp.From.ToString();
                                    strFrom = strFrom.Replace("<", "&lt;");
                                    strFrom = strFrom.Replace(">", "&gt;");
                                    if (objMailMessageTemp.From.ToString().Length > 0)
                                        strContent = strContent + "<b>" + "From" + ": " + strFrom + "<br/></b>";
                                }
                                catch
                                {
                                }
                                try
                                {
                                    // Unlike the other branches, To is fully HTML-encoded here, so
                                    // & and quotes are escaped as well as angle brackets.
                                    if (objMailMessageTemp.To.ToString().Length > 0)
                                        strContent = strContent + "<b>" + "To" + ": " + System.Net.WebUtility.HtmlEncode(objMailMessageTemp.To.ToString()) + "<br/></b>";
                                }
                                catch
                                {
                                }
                                try
                                {
                                    if (objMailMessageTemp.CC.Count > 0)
                                        strContent = strContent + "<b>" + "Cc" + ": " + System.Net.WebUtility.HtmlEncode(objMailMessageTemp.CC.ToString()) + "<br/></b>";
                                }
                                catch
                                {
                                }
                                try
                                {
                                    if (objMailMessageTemp.Bcc.Count > 0)
                                        strContent = strContent + "<b>" + "Bcc" + ": " + System.Net.WebUtility.HtmlEncode(objMailMessageTemp.Bcc.ToString()) + "<br/></b>";
                                }
                                catch
                                {
                                }
                                try
                                {
                                    if (objMailMessageTemp.Subject.Length > 0)
                                        strContent = strContent + "<b>" + "Subject" + ": " + System.Net.WebUtility.HtmlEncode(objMailMessageTemp.Subject) + "<br/></b>";
                                }
                                catch
                                {
                                }

                                try
                                {
                                    if (strAttachmentNames.Length > 0)
                                        strContent = strContent + "<b>" + "Attachment" + ": " + System.Net.WebUtility.HtmlEncode(strAttachmentNames) + "<br/></b>";
                                }
                                catch
                                {
                                }


                                strContent = strContent + "</font></div></div>";
                                strContent = strContent + System.Text.Encoding.UTF8.GetString(bytes);
                                strContent = strContent + "</FONT></SPAN></DIV><br>";

                                

                                objMailMessageTemp.HtmlBody = strContent;
                                System.IO.File.WriteAllBytes(strTargetPath, System.Text.Encoding.UTF8.GetBytes(strContent));


                                // The .docx path is chosen with the same collision suffix, test
                                // write and bare-number fallback as the .doc path.
                                string strDocxFileName = BuildMessageFileName(objMapiMessage, objMailMessageTemp, messagecounter, strTreePath);
                                string strDocxPath = folderPath + "\\" + strDocxFileName + ".docx";
                                if (System.IO.File.Exists(strDocxPath) == true)
                                {
                                    strDocxPath = folderPath + "\\" + strDocxFileName + "_" + messagecounter + ".docx"; 
                                }
                                try
                                {
                                    using (FileStream fileStream = File.Create(strDocxPath))
                                    {
                                        File.Create(strDocxPath).Close();
                                    }
                                }
                                catch { }
                                if (File.Exists(strDocxPath))
                                    File.Delete(strDocxPath);
                                else
                                    strDocxPath = folderPath + "\\" + messagecounter + ".docx";

                                // The rewritten HTML is converted to .docx; the HTML file is then
                                // removed only if the conversion did not throw.
                                officeConverter.ConvertFile(strTargetPath, strDocxPath, eDirection.HTML_to_DOCX);
                                
                                if (System.IO.File.Exists(strTargetPath))
                                    System.IO.File.Delete(strTargetPath);
                            }
                            catch
                            {
                            }

                            #endregion
                        }
                        else if (savingType == SavingType.NSF)
                        {
                            #region NSF

                            // NSF writes each message as an .eml file with the same naming rules
                            // as EML, without the exportMode 3 suffix. It also records the file
                            // for a later step.
                            string strOutputName = string.Empty;
                            string strTargetPath = string.Empty;
                            strOutputName = BuildMessageFileName(objMapiMessage, objMailMessageTemp, messagecounter, strTreePath);
                            strTargetPath = folderPath + "\\" + strOutputName + ".eml";
                            if (System.IO.File.Exists(strTargetPath) == true)
                            {
                                strTargetPath = folderPath + "\\" + strOutputName + "_" + messagecounter + ".eml";
                            }
                            try
                            {
                                using (FileStream fileStream = File.Create(strTargetPath))
                                {
                                    File.Create(strTargetPath).Close();
                                }
                            }
                            catch { }
                            if (File.Exists(strTargetPath))
                                File.Delete(strTargetPath);
                            else
                                strTargetPath = folderPath + "\\" + messagecounter + ".eml";

                            objMailMessageTemp.Save(strTargetPath, SaveOptions.DefaultEml);

                            // Only files that exist after the save are recorded, so the lists
                            // never name a message whose save failed.
                            if (System.IO.File.Exists(strTargetPath))
                            {
                                try
                                {
                                    // The date is read before either Add, so a failing Date adds
                                    // to neither list; messageFiles and messageDates stay the same
                                    // length with matching positions.
                                    DateTime oMessageDate = objMailMessageTemp.Date;
                                    messageFiles.Add(strTargetPath);
                                    messageDates.Add(oMessageDate);
                                }
                                catch
                                {
                                }
                            }

                            #endregion
                        }
                        else if (savingType == SavingType.EXCHANGE)
                        {
                            #region EXCHANGE

                            try
                            {
                                // AppendMessage uploads the message to the target folder and
                                // returns its URI, which is then used to mark the message as read.
                                string strMessageUri = Client.AppendMessage(exchangeFolder.Uri, objMailMessageTemp);
                                try
                                {
                                    // A failure to set the read flag is caught on its own, so the
                                    // appended message stays in the folder, unread.
                                    Client.SetReadFlag(strMessageUri, true);
                                }
                                catch
                                {
                                }
                            }
                            catch
                            {
                            }

                            #endregion
                        }
                    }
                    catch { }
                    // The next message is read outside the per-message try, so a failed save never
                    // stops the loop. A failed read is tried once more; if that also throws, the
                    // outer catch ends the export of this folder.
                    try
                    {
                        objMailMessage = mboxReader.ReadNextMessage();
                    }
                    catch
                    {
                        objMailMessage = mboxReader.ReadNextMessage();
                    }
                }
            }
            catch
            {
            }
        }
    }
}
