/*
 * Exports one stored message at a time. The message is loaded from its path and converted to a
 * MAPI copy, which supplies dates and naming data. The saving type then picks a target: a personal
 * folder, a message, EML, MHTML or HTML file, an mbox file, a rendered PDF, XPS or office
 * document, or a server folder. Most file targets share one naming pattern: build a base name,
 * make it unique with num, probe that the path can be created, and fall back to the number alone.
 * The rendered formats save the message as HTML, put a header block of date, sender, recipients,
 * subject and attachment names before it, and convert that page. Form fields carry state between
 * calls: the open mbox writer, the server client and target folder, the export mode, the office
 * converter, and the parallel lists of paths and dates filled by the NSF type.
 */
namespace QuadeRio
{
    using NReco.PdfGenerator;
    using static SautinSoft.UseOffice;
    using System;
    using System.IO;
    using System.Text;
    using System.Windows.Forms;
    using Aspose.Email;
    using Aspose.Email.Clients.Exchange;
    using Aspose.Email.Mapi;
    using Aspose.Email.Printing;
    using Aspose.Email.Storage.Mbox;
    using Aspose.Email.Storage.Pst;

    public partial class frmMainControl : Form
    {
        /// <summary>
        /// Exports one stored message, read from strTreePath, in the format chosen by savingType.
        /// 0 adds it to a personal folder, 1 writes a single-message file, 2 and 9 write EML, 3
        /// writes MHTML or HTML, 4 appends to mbox, 5 writes PDF, 6 XPS, 7 DOC, 8 RTF, and 11
        /// uploads to the server. Any other value only loads the message. num drives the progress
        /// bar and also makes file names unique. Every failure is swallowed, so a message that
        /// cannot be read or written is skipped without notice and the export goes on with the next
        /// call.
        /// </summary>
        public void ReadMessageFile(int num, SavingType savingType, FolderInfo pstFolder, string folderPath, string strTreePath, string strCurrentFolder)
        {
            try
            {
                // exchangeFolder starts as a new, empty folder info. Only the EXCHANGE type
                // replaces it with the targetFolder field, and only the EXCHANGE branch below
                // reads it. targetFolder and Client must therefore be set before a server export;
                // otherwise the failure is swallowed like any other.
                ExchangeFolderInfo exchangeFolder = new ExchangeFolderInfo();
                if (savingType == SavingType.MBOX)
                {
                    // folderName is the part of folderPath after its last backslash: a folderPath
                    // ending in \Out\Inbox gives Inbox, so each export folder gets an mbox file
                    // named after itself. A folderPath with no backslash leaves folderName empty,
                    // and the file name is then made of the resources alone.
                    string folderName = string.Empty;
                    int slashPos = folderPath.LastIndexOf('\\');
                    if (slashPos != -1)
                    {
                        folderName = folderPath.Substring(slashPos + 1);
                    }
                    // The mbox path joins folderPath, resource 220, the folder name and the
                    // extension resource 866. The same string is rebuilt on every call, so every
                    // call for one folder compares against the same file.
                    string mboxPath = folderPath + Support.StringResources.GetString(220) + folderName + Support.StringResources.GetString(866);
                    // A new mbox writer is opened when this folder's mbox file is not on disk yet,
                    // or when no writer is open, as after an earlier run that left the file; that
                    // writer appends to it. Later calls for the same folder find the file and keep
                    // using the current writer. That is why the writer lives in a field rather than
                    // a local.
                    if (!File.Exists(mboxPath) || mboxWriter == null)
                    {
                        // Before a new writer replaces the field, the old one is disposed. This
                        // happens, for example, when the export moves to a folder whose mbox file
                        // does not exist yet, so the previous folder's file is closed before the
                        // writer for the new one opens.
                        if (mboxWriter != null)
                        {
                            mboxWriter.Dispose();
                            mboxWriter = null;
                        }
                        mboxWriter = new MboxrdStorageWriter(mboxPath, File.Exists(mboxPath));
                    }
                }
                else if (savingType == SavingType.EXCHANGE) exchangeFolder = targetFolder;
                try
                {
                    // Progress is reported before the message is loaded. A message that then fails
                    // to load has still reported its num to UpdateProgress.
                    UpdateProgress(num);
                    // MailMessage.Load reads the file at strTreePath. A missing or unreadable file
                    // throws here, and the inner catch then skips every target for this message.
                    MailMessage mailMessage = MailMessage.Load(strTreePath);
                    // This MAPI copy supplies the personal-folder entry, DeliveryTime and the
                    // file-name data.
                    MapiMessage mapiMessage = MapiMessage.FromMailMessage(mailMessage, MapiConversionOptions.UnicodeFormat);
                    if (savingType == SavingType.PST)
                    {
                        // The PST target writes only the MAPI copy into the folder the caller
                        // passed. No file is written, and folderPath is not used on this path.
                        pstFolder.AddMessage(mapiMessage);
                    }
                    else if (savingType == SavingType.MSG)
                    {
                        string outputName, outputPath;
                        FileStream probe;
                        MsgSaveOptions msgSaveOptions;
                        outputName = string.Empty;
                        outputPath = string.Empty;
                        // BuildMessageFileName takes both forms of the message, num and the source
                        // path and returns the base name. Every file-writing branch below makes
                        // the same call and repeats the same steps, each with its own extension
                        // resource.
                        outputName = BuildMessageFileName(mapiMessage, mailMessage, num, strTreePath);
                        outputPath = folderPath + Support.StringResources.GetString(220) + outputName + Support.StringResources.GetString(877);
                        // On a name clash, resource 232 and num go between the base name and the
                        // extension. With num 12 and a base name Report that is already taken, the
                        // path becomes folderPath, resource 220, Report, resource 232, 12 and the
                        // extension.
                        if (File.Exists(outputPath))
                        {
                            outputPath = folderPath + Support.StringResources.GetString(220) + outputName + Support.StringResources.GetString(232) + num + Support.StringResources.GetString(877);
                        }
                        // The probe creates the chosen path and closes it at once. Any exception,
                        // such as one for a name the file system rejects or a path that is too
                        // long, is swallowed, so only the File.Exists check that follows tells
                        // whether the name works.
                        try { probe = File.Create(outputPath); probe.Close(); } catch { }
                        // If the probe left a file, the name is usable and the empty file is
                        // removed before the real save. Otherwise the path falls back to the
                        // number alone. num 12, for example, gives folderPath, resource 220, 12
                        // and the extension, which needs no characters from the message.
                        if (File.Exists(outputPath)) File.Delete(outputPath);
                        else outputPath = folderPath + Support.StringResources.GetString(220) + num + Support.StringResources.GetString(877);
                        // The message is written in Unicode Outlook message format.
                        // PreserveOriginalDates asks the library to keep the message's own dates
                        // instead of the time of the save.
                        msgSaveOptions = new MsgSaveOptions(MailMessageSaveType.OutlookMessageFormatUnicode);
                        msgSaveOptions.PreserveOriginalDates = true;
                        mailMessage.Save(outputPath, msgSaveOptions);
                    }
                    else if (savingType == SavingType.MHTML)
                    {
                        // exportMode is a form field. The value 7 sends the MHTML type down the
                        // single-file MHTML path. Any other value takes the HTML path below, which
                        // adds a header block.
                        if (exportMode == 7)
                        {
                            string outputName = string.Empty;
                            string outputPath = string.Empty;
                            FileStream probe;
                            outputName = BuildMessageFileName(mapiMessage, mailMessage, num, strTreePath);
                            // The MHTML path uses the extension resource 886 and follows the same
                            // clash, probe and fallback steps as the MSG branch.
                            outputPath = folderPath + Support.StringResources.GetString(220) + outputName + Support.StringResources.GetString(886);
                            if (File.Exists(outputPath))
                            {
                                outputPath = folderPath + Support.StringResources.GetString(220) + outputName + Support.StringResources.GetString(232) + num + Support.StringResources.GetString(886);
                            }
                            try { probe = File.Create(outputPath); probe.Close(); } catch { }
                            if (File.Exists(outputPath)) File.Delete(outputPath);
                            else outputPath = folderPath + Support.StringResources.GetString(220) + num + Support.StringResources.GetString(886);
                            // DefaultMhtml writes the whole message as one MHTML file. This path
                            // adds no header block and writes no working files.
                            mailMessage.Save(outputPath, SaveOptions.DefaultMhtml);
                        }
                        else
                        {
                            // The working file is named from folderPath, resource 895, num and the
                            // same extension resource as the MSG branch. num keeps the working
                            // files of different messages apart. A file left at that path by an
                            // earlier run is removed first.
                            string workingFile = folderPath + Support.StringResources.GetString(895) + num + Support.StringResources.GetString(877);
                            if (File.Exists(workingFile)) File.Delete(workingFile);
                            // The message is set to UTF-8 before it is saved, which matches the
                            // UTF-8 decoding of the saved page below. If the setting throws, it is
                            // ignored and the export goes on with the existing encoding.
                            try { mailMessage.BodyEncoding = Encoding.UTF8; } catch { }
                            // The Unicode MSG copy goes to the working file before the HTML step.
                            // The HTML step deletes it again once the HTML file is on disk.
                            mailMessage.Save(workingFile, SaveOptions.DefaultMsgUnicode);
                            // A failure anywhere in naming, HTML saving or header building lands
                            // in this catch. Any files already written stay, and only the rest of
                            // this message's work is skipped.
                            try
                            {
                                string outputName = string.Empty;
                                string outputPath = string.Empty;
                                FileStream probe;
                                outputName = BuildMessageFileName(mapiMessage, mailMessage, num, strTreePath);
                                // The HTML output uses the extension resource 904 and the same
                                // clash, probe and fallback steps as the other branches.
                                outputPath = folderPath + Support.StringResources.GetString(220) + outputName + Support.StringResources.GetString(904);
                                if (File.Exists(outputPath))
                                {
                                    outputPath = folderPath + Support.StringResources.GetString(220) + outputName + Support.StringResources.GetString(232) + num + Support.StringResources.GetString(904);
                                }
                                try { probe = File.Create(outputPath); probe.Close(); } catch { }
                                if (File.Exists(outputPath)) File.Delete(outputPath);
                                else outputPath = folderPath + Support.StringResources.GetString(220) + num + Support.StringResources.GetString(904);
                                // The HTML is saved straight to the final name. Its bytes are read
                                // back below and the file is then overwritten with the header
                                // block placed in front.
                                mailMessage.Save(outputPath, SaveOptions.DefaultHtml);
                                if (File.Exists(workingFile)) File.Delete(workingFile);
                                byte[] htmlBytes = File.ReadAllBytes(outputPath);
                                // A second Unicode MAPI conversion is made here to walk the
                                // attachments. mapiMessage is still the source of the delivery
                                // time in the header.
                                MapiMessage unicodeMessage = MapiMessage.FromMailMessage(mailMessage, MapiConversionOptions.UnicodeFormat);
                                string attachmentNames = string.Empty;
                                foreach (MapiAttachment attachment in unicodeMessage.Attachments)
                                {
                                    string attachmentName = string.Empty;
                                    // Each attachment's name is the first of LongFileName,
                                    // DisplayName and FileName that is not null. An attachment
                                    // with all three null keeps the empty string and is left out
                                    // of the list.
                                    if (attachment.LongFileName != null) attachmentName = attachment.LongFileName;
                                    else if (attachment.DisplayName != null) attachmentName = attachment.DisplayName;
                                    else if (attachment.FileName != null) attachmentName = attachment.FileName;
                                    if (attachmentName.Length > 0)
                                    {
                                        attachmentNames = attachmentNames + attachmentName;
                                        // Resource 915 follows every name, the last one included:
                                        // two attachments give the first name, resource 915, the
                                        // second name, resource 915. On this path attachments are
                                        // only listed by name, not saved.
                                        attachmentNames = attachmentNames + Support.StringResources.GetString(915);
                                    }
                                }
                                string htmlPage = string.Empty;
                                string headerTitle = string.Empty;
                                // The title lookup has its own catch. If the resource fails, the
                                // title stays empty and the header is still built.
                                try { headerTitle = Support.StringResources.GetString(918); } catch { }
                                // The header opens with resource 929, the title and resource 1073.
                                // Each row added after that is a label resource, a value, and the
                                // closing resource 1125.
                                htmlPage = Support.StringResources.GetString(929) + headerTitle + Support.StringResources.GetString(1073);
                                try
                                {
                                    // DeliveryTime is used when it is set; DateTime.MinValue means
                                    // it is not, and the message's Date is used instead. Either
                                    // value is written with the default ToString format of the
                                    // current culture.
                                    if (mapiMessage.DeliveryTime != DateTime.MinValue) htmlPage = htmlPage + Support.StringResources.GetString(1104) + mapiMessage.DeliveryTime.ToString() + Support.StringResources.GetString(1125);
                                    else if (mailMessage.Date.ToString().Length > 0) htmlPage = htmlPage + Support.StringResources.GetString(1104) + mailMessage.Date.ToString() + Support.StringResources.GetString(1125);
                                }
                                catch { }
                                try
                                {
                                    // The sender text has resources 1146 and 1149 removed and goes
                                    // into the page without HtmlEncode, unlike CC, BCC, subject
                                    // and attachment names. The length test uses the From text
                                    // before stripping, so a sender that strips down to nothing
                                    // still adds an empty row. A null From throws, and only this
                                    // row is dropped.
                                    string sender = mailMessage.From.ToString();
                                    sender = sender.Replace(Support.StringResources.GetString(1146), "");
                                    sender = sender.Replace(Support.StringResources.GetString(1149), "");
                                    if (mailMessage.From.ToString().Length > 0) htmlPage = htmlPage + Support.StringResources.GetString(1152) + sender + Support.StringResources.GetString(1125);
                                }
                                catch { }
                                try
                                {
                                    // Recipients follow the sender rules: the two resources are
                                    // stripped, there is no encoding, and whether the row appears
                                    // depends on the length of the unstripped To text.
                                    string recipients = mailMessage.To.ToString();
                                    recipients = recipients.Replace(Support.StringResources.GetString(1146), "");
                                    recipients = recipients.Replace(Support.StringResources.GetString(1149), "");
                                    if (mailMessage.To.ToString().Length > 0) htmlPage = htmlPage + Support.StringResources.GetString(1173) + recipients + Support.StringResources.GetString(1125);
                                }
                                catch { }
                                // CC, BCC and subject each have their own try, so a null
                                // collection or subject drops only its row. Their values pass
                                // through HtmlEncode before they go into the page.
                                try { if (mailMessage.CC.Count > 0) htmlPage = htmlPage + Support.StringResources.GetString(1190) + System.Net.WebUtility.HtmlEncode(mailMessage.CC.ToString()) + Support.StringResources.GetString(1125); } catch { }
                                try { if (mailMessage.Bcc.Count > 0) htmlPage = htmlPage + Support.StringResources.GetString(1207) + System.Net.WebUtility.HtmlEncode(mailMessage.Bcc.ToString()) + Support.StringResources.GetString(1125); } catch { }
                                try { if (mailMessage.Subject.Length > 0) htmlPage = htmlPage + Support.StringResources.GetString(1226) + System.Net.WebUtility.HtmlEncode(mailMessage.Subject) + Support.StringResources.GetString(1125); } catch { }
                                // This row has no try of its own, but attachmentNames is never
                                // null, because it starts empty and only grows. Its text ends with
                                // resource 915 from the loop.
                                if (attachmentNames.Length > 0) htmlPage = htmlPage + Support.StringResources.GetString(1253) + System.Net.WebUtility.HtmlEncode(attachmentNames) + Support.StringResources.GetString(1125);
                                // Resource 1286 closes the header block. The saved HTML, decoded
                                // as UTF-8, follows it, and resource 1291 ends the page.
                                htmlPage = htmlPage + Support.StringResources.GetString(1286);
                                htmlPage = htmlPage + Encoding.UTF8.GetString(htmlBytes);
                                htmlPage = htmlPage + Support.StringResources.GetString(1291);
                                // The combined page replaces the saved HTML at outputPath and is
                                // written as UTF-8 bytes.
                                File.WriteAllBytes(outputPath, Encoding.UTF8.GetBytes(htmlPage));
                            }
                            catch { }
                        }
                    }
                    else if (savingType == SavingType.EML)
                    {
                        string outputName = string.Empty;
                        string outputPath = string.Empty;
                        FileStream probe;
                        outputName = BuildMessageFileName(mapiMessage, mailMessage, num, strTreePath);
                        // EML output uses the extension resource 1320 with the shared clash, probe
                        // and fallback steps.
                        outputPath = folderPath + Support.StringResources.GetString(220) + outputName + Support.StringResources.GetString(1320);
                        if (File.Exists(outputPath))
                        {
                            outputPath = folderPath + Support.StringResources.GetString(220) + outputName + Support.StringResources.GetString(232) + num + Support.StringResources.GetString(1320);
                        }
                        try { probe = File.Create(outputPath); probe.Close(); } catch { }
                        if (File.Exists(outputPath)) File.Delete(outputPath);
                        else outputPath = folderPath + Support.StringResources.GetString(220) + num + Support.StringResources.GetString(1320);
                        // With exportMode 3, resource 1329 is added after the full path, extension
                        // included. This happens after the probe, which ran on the path without
                        // it.
                        if (exportMode == 3) outputPath += Support.StringResources.GetString(1329);
                        mailMessage.Save(outputPath, SaveOptions.DefaultEml);
                    }
                    else if (savingType == SavingType.MBOX)
                    {
                        // WriteMessage goes to the writer opened or kept at the top of the method
                        // for this folder. Consecutive messages of one folder therefore end up in
                        // one mbox file.
                        mboxWriter.WriteMessage(mailMessage);
                    }
                    else if (savingType == SavingType.PDF)
                    {
                        // The PDF path makes two working files named from resource 895 and num: a
                        // Unicode MSG copy, then an HTML file with extension resource 904. The
                        // HTML file receives the header page and is the converter's input. The MSG
                        // save sits outside the inner try, so a failure there is caught by the
                        // outer handler and nothing is written.
                        string workingFile = folderPath + Support.StringResources.GetString(895) + num + Support.StringResources.GetString(877);
                        mailMessage.Save(workingFile, SaveOptions.DefaultMsgUnicode);
                        try
                        {
                            string htmlFile = folderPath + Support.StringResources.GetString(895) + num + Support.StringResources.GetString(904);
                            mailMessage.Save(htmlFile, SaveOptions.DefaultHtml);
                            // The MSG working file is deleted once the HTML exists. The HTML file
                            // stays until the PDF is finished.
                            if (File.Exists(workingFile)) File.Delete(workingFile);
                            byte[] htmlBytes = File.ReadAllBytes(htmlFile);
                            // The loop below only builds the header list. The same attachments are
                            // read again after conversion so they can be embedded in the PDF.
                            MapiMessage unicodeMessage = MapiMessage.FromMailMessage(mailMessage, MapiConversionOptions.UnicodeFormat);
                            string attachmentNames = string.Empty;
                            foreach (MapiAttachment attachment in unicodeMessage.Attachments)
                            {
                                string attachmentName = string.Empty;
                                if (attachment.LongFileName != null) attachmentName = attachment.LongFileName;
                                else if (attachment.DisplayName != null) attachmentName = attachment.DisplayName;
                                else if (attachment.FileName != null) attachmentName = attachment.FileName;
                                if (attachmentName.Length > 0)
                                {
                                    attachmentNames = attachmentNames + attachmentName;
                                    attachmentNames = attachmentNames + Support.StringResources.GetString(915);
                                }
                            }
                            string htmlPage = string.Empty;
                            string headerTitle = string.Empty;
                            try { headerTitle = Support.StringResources.GetString(918); } catch { }
                            htmlPage = Support.StringResources.GetString(929) + headerTitle + Support.StringResources.GetString(1073);
                            try
                            {
                                if (mapiMessage.DeliveryTime != DateTime.MinValue) htmlPage = htmlPage + Support.StringResources.GetString(1104) + mapiMessage.DeliveryTime.ToString() + Support.StringResources.GetString(1125);
                                else if (mailMessage.Date.ToString().Length > 0) htmlPage = htmlPage + Support.StringResources.GetString(1104) + mailMessage.Date.ToString() + Support.StringResources.GetString(1125);
                            }
                            catch { }
                            try
                            {
                                string sender = mailMessage.From.ToString();
                                sender = sender.Replace(Support.StringResources.GetString(1146), "");
                                sender = sender.Replace(Support.StringResources.GetString(1149), "");
                                if (mailMessage.From.ToString().Length > 0) htmlPage = htmlPage + Support.StringResources.GetString(1152) + sender + Support.StringResources.GetString(1125);
                            }
                            catch { }
                            try
                            {
                                string recipients = mailMessage.To.ToString();
                                recipients = recipients.Replace(Support.StringResources.GetString(1146), "");
                                recipients = recipients.Replace(Support.StringResources.GetString(1149), "");
                                if (mailMessage.To.ToString().Length > 0) htmlPage = htmlPage + Support.StringResources.GetString(1173) + recipients + Support.StringResources.GetString(1125);
                            }
                            catch { }
                            try { if (mailMessage.CC.Count > 0) htmlPage = htmlPage + Support.StringResources.GetString(1190) + System.Net.WebUtility.HtmlEncode(mailMessage.CC.ToString()) + Support.StringResources.GetString(1125); } catch { }
                            try { if (mailMessage.Bcc.Count > 0) htmlPage = htmlPage + Support.StringResources.GetString(1207) + System.Net.WebUtility.HtmlEncode(mailMessage.Bcc.ToString()) + Support.StringResources.GetString(1125); } catch { }
                            try { if (mailMessage.Subject.Length > 0) htmlPage = htmlPage + Support.StringResources.GetString(1226) + System.Net.WebUtility.HtmlEncode(mailMessage.Subject) + Support.StringResources.GetString(1125); } catch { }
                            if (attachmentNames.Length > 0) htmlPage = htmlPage + Support.StringResources.GetString(1253) + System.Net.WebUtility.HtmlEncode(attachmentNames) + Support.StringResources.GetString(1125);
                            htmlPage = htmlPage + Support.StringResources.GetString(1286);
                            htmlPage = htmlPage + Encoding.UTF8.GetString(htmlBytes);
                            htmlPage = htmlPage + Support.StringResources.GetString(1291);
                            // Here the header page is written back to the working HTML file,
                            // because that file is what the converter reads. The final output name
                            // is chosen only after this.
                            File.WriteAllBytes(htmlFile, Encoding.UTF8.GetBytes(htmlPage));
                            string outputName = string.Empty;
                            string outputPath = string.Empty;
                            FileStream probe;
                            outputName = BuildMessageFileName(mapiMessage, mailMessage, num, strTreePath);
                            // The PDF name uses the extension resource 1332 and the same clash,
                            // probe and fallback steps as the other branches.
                            outputPath = folderPath + Support.StringResources.GetString(220) + outputName + Support.StringResources.GetString(1332);
                            if (File.Exists(outputPath))
                            {
                                outputPath = folderPath + Support.StringResources.GetString(220) + outputName + Support.StringResources.GetString(232) + num + Support.StringResources.GetString(1332);
                            }
                            try { probe = File.Create(outputPath); probe.Close(); } catch { }
                            if (File.Exists(outputPath)) File.Delete(outputPath);
                            else outputPath = folderPath + Support.StringResources.GetString(220) + num + Support.StringResources.GetString(1332);
                            // With no attachments, the converter writes straight to outputPath.
                            // With attachments, it writes to a fixed name made from resources 1341
                            // and 1332 in folderPath, because the finished file is then the
                            // stamped copy that embeds them. That fixed name is the same for every
                            // message.
                            string renderedPdf = outputPath;
                            if (unicodeMessage.Attachments.Count > 0) renderedPdf = folderPath + Support.StringResources.GetString(220) + Support.StringResources.GetString(1341) + Support.StringResources.GetString(1332);
                            HtmlToPdfConverter pdfConverter = new HtmlToPdfConverter();
                            // Errors from the first conversion are swallowed. Its result is judged
                            // only by whether renderedPdf exists afterwards.
                            try { pdfConverter.GeneratePdfFromFile(htmlFile, null, renderedPdf); } catch { }
                            // As a fallback, the HTML is copied to a fixed name in the temp
                            // folder, converted there, and the result copied back to renderedPdf
                            // with overwrite. This second attempt has no catch of its own, so a
                            // failure here ends the PDF branch through its outer catch. Both temp
                            // files are deleted afterwards.
                            if (!File.Exists(renderedPdf))
                            {
                                string tempHtml = Path.GetTempPath();
                                string tempPdf = Path.GetTempPath();
                                tempPdf = tempPdf + Support.StringResources.GetString(1341) + Support.StringResources.GetString(1332);
                                tempHtml = tempHtml + Support.StringResources.GetString(1341) + Support.StringResources.GetString(904);
                                if (File.Exists(htmlFile)) File.Copy(htmlFile, tempHtml, true);
                                pdfConverter.GeneratePdfFromFile(tempHtml, null, tempPdf);
                                if (File.Exists(tempPdf)) File.Copy(tempPdf, renderedPdf, true);
                                File.Delete(tempHtml);
                                File.Delete(tempPdf);
                            }
                            // Stamping always runs, with or without attachments. It reads
                            // renderedPdf and writes a second copy under a fixed name made from
                            // resources 1350 and 1332.
                            string stampedPdf = folderPath + Support.StringResources.GetString(220) + Support.StringResources.GetString(1350) + Support.StringResources.GetString(1332);
                            iTextSharp.text.pdf.PdfReader pdfReader = new iTextSharp.text.pdf.PdfReader(renderedPdf);
                            FileStream stampedStream = new FileStream(stampedPdf, FileMode.Create);
                            iTextSharp.text.pdf.PdfStamper pdfStamper = new iTextSharp.text.pdf.PdfStamper(pdfReader, stampedStream);
                            // The embedded file specifications are created on the stamper's writer
                            // and attached through it.
                            iTextSharp.text.pdf.PdfWriter writer = pdfStamper.Writer;
                            foreach (MapiAttachment attachment in unicodeMessage.Attachments)
                            {
                                string attachmentName = string.Empty;
                                if (attachment.LongFileName != null) attachmentName = attachment.LongFileName;
                                else if (attachment.DisplayName != null) attachmentName = attachment.DisplayName;
                                else if (attachment.FileName != null) attachmentName = attachment.FileName;
                                // AttachmentFileName replaces characters that are not allowed in
                                // file names, so the name can serve as a path on disk.
                                attachmentName = AttachmentFileName(attachmentName);
                                try
                                {
                                    // The name is never null here, since it starts empty and only
                                    // non-null names are assigned to it. An empty name passes this
                                    // check, and a failure while saving or embedding skips only
                                    // that attachment.
                                    if (attachmentName != null)
                                    {
                                        // A name already taken in folderPath gets num and resource
                                        // 232 as a prefix, so no file there is overwritten and
                                        // then deleted below.
                                        if (File.Exists(folderPath + '\\' + attachmentName)) attachmentName = num + Support.StringResources.GetString(232) + attachmentName;
                                        // The attachment exists on disk only long enough to be
                                        // embedded. FileEmbedded reads it from attachmentPath,
                                        // which also serves as its display name and description,
                                        // the writer attaches it, and the copy is then deleted.
                                        attachment.Save(folderPath + '\\' + attachmentName);
                                        string attachmentPath = (folderPath + '\\' + attachmentName);
                                        iTextSharp.text.pdf.PdfFileSpecification fileSpecification = iTextSharp.text.pdf.PdfFileSpecification.FileEmbedded(writer, attachmentPath, attachmentPath, null);
                                        writer.AddFileAttachment(attachmentPath, fileSpecification);
                                        if (File.Exists(attachmentPath)) File.Delete(attachmentPath);
                                    }
                                }
                                catch { }
                            }
                            // Close writes the stamped PDF. It has to come before the checks
                            // below, which look for that file on disk.
                            pdfStamper.Close();
                            // With attachments, the stamped copy is the result: the unstamped
                            // renderedPdf is deleted and the stamped file is copied to outputPath.
                            // Without attachments, renderedPdf already is outputPath, so the
                            // stamped copy is only deleted.
                            if (File.Exists(stampedPdf))
                                if (unicodeMessage.Attachments.Count > 0)
                                {
                                    if (File.Exists(renderedPdf)) File.Delete(renderedPdf);
                                    File.Copy(stampedPdf, outputPath);
                                    File.Delete(stampedPdf);
                                }
                                else
                                {
                                    if (File.Exists(stampedPdf)) File.Delete(stampedPdf);
                                }
                            if (File.Exists(htmlFile)) File.Delete(htmlFile);
                            // The PDF's last-write time is set to the MAPI delivery time. The file
                            // is already complete at this point, so a failure here only leaves the
                            // time as it was.
                            DateTime dtSendTime = mapiMessage.DeliveryTime;
                            File.SetLastWriteTime(outputPath, dtSendTime);
                        }
                        catch { }
                    }
                    else if (savingType == SavingType.TXT)
                    {
                        // XPS output starts from an EML working file, using extension resource
                        // 1320, rather than an MSG copy. That file is deleted once the HTML is
                        // saved.
                        string workingFile = folderPath + Support.StringResources.GetString(895) + num + Support.StringResources.GetString(1320);
                        mailMessage.Save(workingFile, SaveOptions.DefaultEml);
                        try
                        {
                            string htmlFile = folderPath + Support.StringResources.GetString(895) + num + Support.StringResources.GetString(904);
                            mailMessage.Save(htmlFile, SaveOptions.DefaultHtml);
                            if (File.Exists(workingFile)) File.Delete(workingFile);
                            byte[] htmlBytes = File.ReadAllBytes(htmlFile);
                            MapiMessage unicodeMessage = MapiMessage.FromMailMessage(mailMessage, MapiConversionOptions.UnicodeFormat);
                            string attachmentNames = string.Empty;
                            foreach (MapiAttachment attachment in unicodeMessage.Attachments)
                            {
                                string attachmentName = string.Empty;
                                if (attachment.LongFileName != null) attachmentName = attachment.LongFileName;
                                else if (attachment.DisplayName != null) attachmentName = attachment.DisplayName;
                                else if (attachment.FileName != null) attachmentName = attachment.FileName;
                                attachmentName = AttachmentFileName(attachmentName);
                                // Types 6, 7 and 8 save every named attachment into the
                                // subfolder resource 1361 and keep it there; one without a name
                                // has no file name to take and is left out. A name clash gets num
                                // and resource 232 as a prefix. The header lists the name as saved.
                                string attachmentFolder = folderPath + Support.StringResources.GetString(1361);
                                if (!Directory.Exists(attachmentFolder)) Directory.CreateDirectory(attachmentFolder);
                                string attachmentPath = attachmentFolder + Support.StringResources.GetString(220) + attachmentName;
                                if (File.Exists(attachmentPath))
                                {
                                    attachmentName = num + Support.StringResources.GetString(232) + attachmentName;
                                    attachmentPath = attachmentFolder + Support.StringResources.GetString(220) + attachmentName;
                                }
                                if (attachmentName.Length > 0)
                                {
                                    attachment.Save(attachmentPath);
                                    attachmentNames = attachmentNames + attachmentName;
                                    attachmentNames = attachmentNames + Support.StringResources.GetString(915);
                                }
                            }
                            string htmlPage = string.Empty;
                            string headerTitle = string.Empty;
                            try { headerTitle = Support.StringResources.GetString(918); } catch { }
                            htmlPage = Support.StringResources.GetString(929) + headerTitle + Support.StringResources.GetString(1073);
                            try
                            {
                                if (mapiMessage.DeliveryTime != DateTime.MinValue) htmlPage = htmlPage + Support.StringResources.GetString(1104) + mapiMessage.DeliveryTime.ToString() + Support.StringResources.GetString(1125);
                                else if (mailMessage.Date.ToString().Length > 0) htmlPage = htmlPage + Support.StringResources.GetString(1104) + mailMessage.Date.ToString() + Support.StringResources.GetString(1125);
                            }
                            catch { }
                            try
                            {
                                string sender = mailMessage.From.ToString();
                                sender = sender.Replace(Support.StringResources.GetString(1146), "");
                                sender = sender.Replace(Support.StringResources.GetString(1149), "");
                                if (mailMessage.From.ToString().Length > 0) htmlPage = htmlPage + Support.StringResources.GetString(1152) + sender + Support.StringResources.GetString(1125);
                            }
                            catch { }
                            try
                            {
                                string recipients = mailMessage.To.ToString();
                                recipients = recipients.Replace(Support.StringResources.GetString(1146), "");
                                recipients = recipients.Replace(Support.StringResources.GetString(1149), "");
                                if (mailMessage.To.ToString().Length > 0) htmlPage = htmlPage + Support.StringResources.GetString(1173) + recipients + Support.StringResources.GetString(1125);
                            }
                            catch { }
                            try { if (mailMessage.CC.Count > 0) htmlPage = htmlPage + Support.StringResources.GetString(1190) + System.Net.WebUtility.HtmlEncode(mailMessage.CC.ToString()) + Support.StringResources.GetString(1125); } catch { }
                            try { if (mailMessage.Bcc.Count > 0) htmlPage = htmlPage + Support.StringResources.GetString(1207) + System.Net.WebUtility.HtmlEncode(mailMessage.Bcc.ToString()) + Support.StringResources.GetString(1125); } catch { }
                            try { if (mailMessage.Subject.Length > 0) htmlPage = htmlPage + Support.StringResources.GetString(1226) + System.Net.WebUtility.HtmlEncode(mailMessage.Subject) + Support.StringResources.GetString(1125); } catch { }
                            // On this path the attachment row has its own try. The names in it are
                            // the ones actually saved, including any num prefix.
                            try { if (attachmentNames.Length > 0) htmlPage = htmlPage + Support.StringResources.GetString(1253) + System.Net.WebUtility.HtmlEncode(attachmentNames) + Support.StringResources.GetString(1125); } catch { }
                            htmlPage = htmlPage + Support.StringResources.GetString(1286);
                            htmlPage = htmlPage + Encoding.UTF8.GetString(htmlBytes);
                            htmlPage = htmlPage + Support.StringResources.GetString(1291);
                            // The header page becomes the message's HtmlBody. The printer below
                            // renders mailMessage itself, so this body is what reaches the XPS
                            // file.
                            mailMessage.HtmlBody = htmlPage;
                            File.WriteAllBytes(htmlFile, Encoding.UTF8.GetBytes(htmlPage));
                            string outputName = string.Empty;
                            string outputPath = string.Empty;
                            FileStream probe;
                            outputName = BuildMessageFileName(mapiMessage, mailMessage, num, strTreePath);
                            // The XPS name uses the extension resource 1384 and the same clash,
                            // probe and fallback steps as the other branches.
                            outputPath = folderPath + Support.StringResources.GetString(220) + outputName + Support.StringResources.GetString(1384);
                            if (File.Exists(outputPath))
                            {
                                outputPath = folderPath + Support.StringResources.GetString(220) + outputName + Support.StringResources.GetString(232) + num + Support.StringResources.GetString(1384);
                            }
                            try { probe = File.Create(outputPath); probe.Close(); } catch { }
                            if (File.Exists(outputPath)) File.Delete(outputPath);
                            else outputPath = folderPath + Support.StringResources.GetString(220) + num + Support.StringResources.GetString(1384);
                            MailPrinter printer = new MailPrinter();
                            printer.FormattingFlags = MessageFormattingFlags.None;
                            // PrintFormat.XPS writes the printed message to outputPath. The
                            // working HTML file is removed after printing.
                            printer.Print(mailMessage, outputPath, PrintFormat.XPS);
                            if (File.Exists(htmlFile)) File.Delete(htmlFile);
                        }
                        catch { }
                    }
                    else if (savingType == SavingType.DOC)
                    {
                        // DOC output follows the XPS steps up to the header page: an EML working
                        // file, the HTML save, attachments saved into the resource 1361 subfolder,
                        // and the header block placed in front.
                        string workingFile = folderPath + Support.StringResources.GetString(895) + num + Support.StringResources.GetString(1320);
                        mailMessage.Save(workingFile, SaveOptions.DefaultEml);
                        try
                        {
                            string htmlFile = folderPath + Support.StringResources.GetString(895) + num + Support.StringResources.GetString(904);
                            mailMessage.Save(htmlFile, SaveOptions.DefaultHtml);
                            if (File.Exists(workingFile)) File.Delete(workingFile);
                            byte[] htmlBytes = File.ReadAllBytes(htmlFile);
                            MapiMessage unicodeMessage = MapiMessage.FromMailMessage(mailMessage, MapiConversionOptions.UnicodeFormat);
                            string attachmentNames = string.Empty;
                            foreach (MapiAttachment attachment in unicodeMessage.Attachments)
                            {
                                string attachmentName = string.Empty;
                                if (attachment.LongFileName != null) attachmentName = attachment.LongFileName;
                                else if (attachment.DisplayName != null) attachmentName = attachment.DisplayName;
                                else if (attachment.FileName != null) attachmentName = attachment.FileName;
                                attachmentName = AttachmentFileName(attachmentName);
                                string attachmentFolder = folderPath + Support.StringResources.GetString(1361);
                                if (!Directory.Exists(attachmentFolder))
                                {
                                    Directory.CreateDirectory(attachmentFolder);
                                }
                                string attachmentPath = attachmentFolder + Support.StringResources.GetString(220) + attachmentName;
                                if (File.Exists(attachmentPath))
                                {
                                    attachmentName = num + Support.StringResources.GetString(232) + attachmentName;
                                    attachmentPath = attachmentFolder + Support.StringResources.GetString(220) + attachmentName;
                                }
                                if (attachmentName.Length > 0)
                                {
                                    attachment.Save(attachmentPath);
                                    attachmentNames = attachmentNames + attachmentName;
                                    attachmentNames = attachmentNames + Support.StringResources.GetString(915);
                                }
                            }
                            string htmlPage = string.Empty;
                            string headerTitle = string.Empty;
                            try { headerTitle = Support.StringResources.GetString(918); } catch { }
                            htmlPage = Support.StringResources.GetString(929) + headerTitle + Support.StringResources.GetString(1073);
                            try
                            {
                                if (mapiMessage.DeliveryTime != DateTime.MinValue) htmlPage = htmlPage + Support.StringResources.GetString(1104) + mapiMessage.DeliveryTime.ToString() + Support.StringResources.GetString(1125);
                                else if (mailMessage.Date.ToString().Length > 0) htmlPage = htmlPage + Support.StringResources.GetString(1104) + mailMessage.Date.ToString() + Support.StringResources.GetString(1125);
                            }
                            catch { }
                            try
                            {
                                string sender = mailMessage.From.ToString();
                                sender = sender.Replace(Support.StringResources.GetString(1146), "");
                                sender = sender.Replace(Support.StringResources.GetString(1149), "");
                                if (mailMessage.From.ToString().Length > 0) htmlPage = htmlPage + Support.StringResources.GetString(1152) + sender + Support.StringResources.GetString(1125);
                            }
                            catch { }
                            try
                            {
                                string recipients = mailMessage.To.ToString();
                                recipients = recipients.Replace(Support.StringResources.GetString(1146), "");
                                recipients = recipients.Replace(Support.StringResources.GetString(1149), "");
                                if (mailMessage.To.ToString().Length > 0) htmlPage = htmlPage + Support.StringResources.GetString(1173) + recipients + Support.StringResources.GetString(1125);
                            }
                            catch { }
                            try { if (mailMessage.CC.Count > 0) htmlPage = htmlPage + Support.StringResources.GetString(1190) + System.Net.WebUtility.HtmlEncode(mailMessage.CC.ToString()) + Support.StringResources.GetString(1125); } catch { }
                            try { if (mailMessage.Bcc.Count > 0) htmlPage = htmlPage + Support.StringResources.GetString(1207) + System.Net.WebUtility.HtmlEncode(mailMessage.Bcc.ToString()) + Support.StringResources.GetString(1125); } catch { }
                            try { if (mailMessage.Subject.Length > 0) htmlPage = htmlPage + Support.StringResources.GetString(1226) + System.Net.WebUtility.HtmlEncode(mailMessage.Subject) + Support.StringResources.GetString(1125); } catch { }
                            try { if (attachmentNames.Length > 0) htmlPage = htmlPage + Support.StringResources.GetString(1253) + System.Net.WebUtility.HtmlEncode(attachmentNames) + Support.StringResources.GetString(1125); } catch { }
                            htmlPage = htmlPage + Support.StringResources.GetString(1286);
                            htmlPage = htmlPage + Encoding.UTF8.GetString(htmlBytes);
                            htmlPage = htmlPage + Support.StringResources.GetString(1291);
                            mailMessage.HtmlBody = htmlPage;
                            File.WriteAllBytes(htmlFile, Encoding.UTF8.GetBytes(htmlPage));
                            string outputName = string.Empty;
                            string outputPath = string.Empty;
                            FileStream probe;
                            outputName = BuildMessageFileName(mapiMessage, mailMessage, num, strTreePath);
                            outputPath = folderPath + Support.StringResources.GetString(220) + outputName + Support.StringResources.GetString(1393);
                            if (File.Exists(outputPath))
                            {
                                outputPath = folderPath + Support.StringResources.GetString(220) + outputName + Support.StringResources.GetString(232) + num + Support.StringResources.GetString(1393);
                            }
                            try { probe = File.Create(outputPath); probe.Close(); } catch { }
                            if (File.Exists(outputPath)) File.Delete(outputPath);
                            else outputPath = folderPath + Support.StringResources.GetString(220) + num + Support.StringResources.GetString(1393);
                            // The converter reads the header page from htmlFile, not from
                            // mailMessage, and writes to outputPath in the HTML_to_DOC direction.
                            // officeConverter is a form field, so every call uses the same
                            // converter.
                            officeConverter.ConvertFile(htmlFile, outputPath, eDirection.HTML_to_DOC);
                            if (File.Exists(htmlFile)) File.Delete(htmlFile);
                        }
                        catch { }
                    }
                    else if (savingType == SavingType.DOCX)
                    {
                        // This type runs the same working file, attachment and header steps as DOC
                        // and changes only the output extension and the conversion direction.
                        string workingFile = folderPath + Support.StringResources.GetString(895) + num + Support.StringResources.GetString(1320);
                        mailMessage.Save(workingFile, SaveOptions.DefaultEml);
                        try
                        {
                            string htmlFile = folderPath + Support.StringResources.GetString(895) + num + Support.StringResources.GetString(904);
                            mailMessage.Save(htmlFile, SaveOptions.DefaultHtml);
                            if (File.Exists(workingFile)) File.Delete(workingFile);
                            byte[] htmlBytes = File.ReadAllBytes(htmlFile);
                            MapiMessage unicodeMessage = MapiMessage.FromMailMessage(mailMessage, MapiConversionOptions.UnicodeFormat);
                            string attachmentNames = string.Empty;
                            foreach (MapiAttachment attachment in unicodeMessage.Attachments)
                            {
                                string attachmentName = string.Empty;
                                if (attachment.LongFileName != null) attachmentName = attachment.LongFileName;
                                else if (attachment.DisplayName != null) attachmentName = attachment.DisplayName;
                                else if (attachment.FileName != null) attachmentName = attachment.FileName;
                                attachmentName = AttachmentFileName(attachmentName);
                                string attachmentFolder = folderPath + Support.StringResources.GetString(1361);
                                if (!Directory.Exists(attachmentFolder)) Directory.CreateDirectory(attachmentFolder);
                                string attachmentPath = attachmentFolder + Support.StringResources.GetString(220) + attachmentName;
                                if (File.Exists(attachmentPath))
                                {
                                    attachmentName = num + Support.StringResources.GetString(232) + attachmentName;
                                    attachmentPath = attachmentFolder + Support.StringResources.GetString(220) + attachmentName;
                                }
                                if (attachmentName.Length > 0)
                                {
                                    attachment.Save(attachmentPath);
                                    attachmentNames = attachmentNames + attachmentName;
                                    attachmentNames = attachmentNames + Support.StringResources.GetString(915);
                                }
                            }
                            string htmlPage = string.Empty;
                            string headerTitle = string.Empty;
                            try { headerTitle = Support.StringResources.GetString(918); } catch { }
                            htmlPage = Support.StringResources.GetString(929) + headerTitle + Support.StringResources.GetString(1073);
                            try
                            {
                                if (mapiMessage.DeliveryTime != DateTime.MinValue) htmlPage = htmlPage + Support.StringResources.GetString(1104) + mapiMessage.DeliveryTime.ToString() + Support.StringResources.GetString(1125);
                                else if (mailMessage.Date.ToString().Length > 0) htmlPage = htmlPage + Support.StringResources.GetString(1104) + mailMessage.Date.ToString() + Support.StringResources.GetString(1125);
                            }
                            catch { }
                            try
                            {
                                string sender = mailMessage.From.ToString();
                                sender = sender.Replace(Support.StringResources.GetString(1146), "");
                                sender = sender.Replace(Support.StringResources.GetString(1149), "");
                                if (mailMessage.From.ToString().Length > 0) htmlPage = htmlPage + Support.StringResources.GetString(1152) + sender + Support.StringResources.GetString(1125);
                            }
                            catch { }
                            try
                            {
                                string recipients = mailMessage.To.ToString();
                                recipients = recipients.Replace(Support.StringResources.GetString(1146), "");
                                recipients = recipients.Replace(Support.StringResources.GetString(1149), "");
                                if (mailMessage.To.ToString().Length > 0) htmlPage = htmlPage + Support.StringResources.GetString(1173) + recipients + Support.StringResources.GetString(1125);
                            }
                            catch { }
                            try { if (mailMessage.CC.Count > 0) htmlPage = htmlPage + Support.StringResources.GetString(1190) + System.Net.WebUtility.HtmlEncode(mailMessage.CC.ToString()) + Support.StringResources.GetString(1125); } catch { }
                            try { if (mailMessage.Bcc.Count > 0) htmlPage = htmlPage + Support.StringResources.GetString(1207) + System.Net.WebUtility.HtmlEncode(mailMessage.Bcc.ToString()) + Support.StringResources.GetString(1125); } catch { }
                            try { if (mailMessage.Subject.Length > 0) htmlPage = htmlPage + Support.StringResources.GetString(1226) + System.Net.WebUtility.HtmlEncode(mailMessage.Subject) + Support.StringResources.GetString(1125); } catch { }
                            try { if (attachmentNames.Length > 0) htmlPage = htmlPage + Support.StringResources.GetString(1253) + System.Net.WebUtility.HtmlEncode(attachmentNames) + Support.StringResources.GetString(1125); } catch { }
                            htmlPage = htmlPage + Support.StringResources.GetString(1286);
                            htmlPage = htmlPage + Encoding.UTF8.GetString(htmlBytes);
                            htmlPage = htmlPage + Support.StringResources.GetString(1291);
                            mailMessage.HtmlBody = htmlPage;
                            File.WriteAllBytes(htmlFile, Encoding.UTF8.GetBytes(htmlPage));
                            string outputName = string.Empty;
                            string outputPath = string.Empty;
                            FileStream probe;
                            outputName = BuildMessageFileName(mapiMessage, mailMessage, num, strTreePath);
                            outputPath = folderPath + Support.StringResources.GetString(220) + outputName + Support.StringResources.GetString(1402);
                            if (File.Exists(outputPath))
                            {
                                outputPath = folderPath + Support.StringResources.GetString(220) + outputName + Support.StringResources.GetString(232) + num + Support.StringResources.GetString(1402);
                            }
                            try { probe = File.Create(outputPath); probe.Close(); } catch { }
                            if (File.Exists(outputPath)) File.Delete(outputPath);
                            else outputPath = folderPath + Support.StringResources.GetString(220) + num + Support.StringResources.GetString(1402);
                            // Conversion here runs in the HTML_to_RTF direction, into a path whose
                            // extension comes from resource 1402.
                            officeConverter.ConvertFile(htmlFile, outputPath, eDirection.HTML_to_RTF);
                            if (File.Exists(htmlFile)) File.Delete(htmlFile);
                        }
                        catch { }
                    }
                    else if (savingType == SavingType.NSF)
                    {
                        string outputName = string.Empty;
                        string outputPath = string.Empty;
                        FileStream probe;
                        outputName = BuildMessageFileName(mapiMessage, mailMessage, num, strTreePath);
                        // This type writes the message exactly like an EML export with the same
                        // extension resource, but without the exportMode 3 suffix.
                        outputPath = folderPath + Support.StringResources.GetString(220) + outputName + Support.StringResources.GetString(1320);
                        if (File.Exists(outputPath))
                        {
                            outputPath = folderPath + Support.StringResources.GetString(220) + outputName + Support.StringResources.GetString(232) + num + Support.StringResources.GetString(1320);
                        }
                        try { probe = File.Create(outputPath); probe.Close(); } catch { }
                        if (File.Exists(outputPath)) File.Delete(outputPath);
                        else outputPath = folderPath + Support.StringResources.GetString(220) + num + Support.StringResources.GetString(1320);
                        mailMessage.Save(outputPath, SaveOptions.DefaultEml);
                        // An entry is recorded only when the save actually produced a file.
                        if (File.Exists(outputPath))
                        {
                            try
                            {
                                // The date is read before either Add. A date that fails to read
                                // therefore records neither entry, and messageFiles and
                                // messageDates stay aligned by index.
                                DateTime messageDate = mailMessage.Date;
                                messageFiles.Add(outputPath);
                                messageDates.Add(messageDate);
                            }
                            catch { }
                        }
                    }
                    else if (savingType == SavingType.EXCHANGE)
                    {
                        try
                        {
                            // AppendMessage places the message in the server folder given by the
                            // Uri and returns the URI that SetReadFlag uses next. Marking it read
                            // has its own catch, so the upload stays in place even if the flag
                            // cannot be set.
                            string messageUri = Client.AppendMessage(exchangeFolder.Uri, mailMessage);
                            try { Client.SetReadFlag(messageUri, true); } catch { }
                        }
                        catch { }
                    }
                }
                catch { }
            }
            catch { }
        }

        /// <summary>
        /// Makes an attachment name usable as a file name. Null or empty input is returned
        /// unchanged, so callers must cope with both. Each character from
        /// Path.GetInvalidFileNameChars becomes an underscore: a/b?.txt becomes a_b_.txt.
        /// </summary>
        private static string AttachmentFileName(string name)
        {
            if (string.IsNullOrEmpty(name)) return name;
            foreach (char c in Path.GetInvalidFileNameChars()) name = name.Replace(c, '_');
            // Trim('.') leaves nothing only when every character is a dot. Such a name, like ..,
            // would point at the current or parent folder, so its dots become underscores and ..
            // turns into __.
            if (name.Trim('.').Length == 0) name = name.Replace('.', '_');
            return name;
        }
    }
}
