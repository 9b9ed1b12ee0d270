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
        public void ReadMessageFile(int num, SavingType savingType, FolderInfo folderInfo_Write, string folderPath, string strTreePath, string strCurrentFolder)
        {
            try
            {
                // The folder stays a blank instance except for uploads (type 11), which take the
                // chosen server folder.
                ExchangeFolderInfo maFol = new ExchangeFolderInfo();
                if (savingType == SavingType.MBOX)
                {
                    string di = string.Empty;
                    // The mbox file takes its name from the last path segment, so "C:\Out\Inbox"
                    // gives "Inbox". With no backslash in folderPath the name part is empty.
                    int ip = folderPath.LastIndexOf('\\');
                    if (ip != -1)
                    {
                        di = folderPath.Substring(ip + 1);
                    }
                    string il = folderPath + Support.StringResources.GetString(220) + di + Support.StringResources.GetString(866);
                    // A new mbox writer is opened when this folder's mbox file is not on disk yet,
                    // or when no writer is open, as after an earlier run that left the file; that
                    // writer appends to it. Later calls for the same folder find the file and keep
                    // using the current writer. That is why the writer lives in a field rather than
                    // a local.
                    if (!File.Exists(il) || mboxWriter == null)
                    {
                        // The writer of the previous folder is disposed before it is replaced, so
                        // its file is flushed and closed and not left locked.
                        if (mboxWriter != null)
                        {
                            mboxWriter.Dispose();
                            mboxWriter = null;
                        }
                        mboxWriter = new MboxrdStorageWriter(il, File.Exists(il));
                    }
                }
                else if (savingType == SavingType.EXCHANGE) maFol = targetFolder;
                try
                {
                    // Progress advances before the load, so it still moves when this message fails
                    // to load or convert.
                    UpdateProgress(num);
                    MailMessage maMess = MailMessage.Load(strTreePath);
                    // This MAPI copy supplies the personal-folder entry, DeliveryTime and the
                    // file-name data.
                    MapiMessage maMesReceive = MapiMessage.FromMailMessage(maMess, MapiConversionOptions.UnicodeFormat);
                    if (savingType == SavingType.PST)
                    {
                        folderInfo_Write.AddMessage(maMesReceive);
                    }
                    else if (savingType == SavingType.MSG)
                    {
                        string strNmFormat, fileNmNew;
                        FileStream fs;
                        MsgSaveOptions mOpt;
                        strNmFormat = string.Empty;
                        fileNmNew = string.Empty;
                        // Output naming rule, repeated for every file type below. First try the
                        // built name. If that file exists, add resource 232 plus num. Then create
                        // and delete an empty file to test that the path can be written. If the
                        // create fails, for example because of a bad character or a path that is
                        // too long, fall back to num alone. For num 17 that gives folderPath,
                        // resource 220, "17" and the extension.
                        strNmFormat = BuildMessageFileName(maMesReceive, maMess, num, strTreePath);
                        fileNmNew = folderPath + Support.StringResources.GetString(220) + strNmFormat + Support.StringResources.GetString(877);
                        if (File.Exists(fileNmNew))
                        {
                            fileNmNew = string.Empty;
                            fileNmNew = folderPath + Support.StringResources.GetString(220) + strNmFormat + Support.StringResources.GetString(232) + num + Support.StringResources.GetString(877);
                        }
                        // The empty test file is closed at once so the delete below and the later
                        // save do not hit a locked file.
                        try { fs = File.Create(fileNmNew); fs.Close(); } catch { }
                        if (File.Exists(fileNmNew)) File.Delete(fileNmNew);
                        else fileNmNew = folderPath + Support.StringResources.GetString(220) + num + Support.StringResources.GetString(877);
                        mOpt = new MsgSaveOptions(MailMessageSaveType.OutlookMessageFormatUnicode);
                        // Keeps the message's own dates on the saved file instead of the export
                        // time.
                        mOpt.PreserveOriginalDates = true;
                        maMess.Save(fileNmNew, mOpt);
                    }
                    else if (savingType == SavingType.MHTML)
                    {
                        if (exportMode == 7)
                        {
                            string strNm_New = string.Empty;
                            string fileNm_New = string.Empty;
                            FileStream fsMhtNew;
                            strNm_New = BuildMessageFileName(maMesReceive, maMess, num, strTreePath);
                            fileNm_New = folderPath + Support.StringResources.GetString(220) + strNm_New + Support.StringResources.GetString(886);
                            if (File.Exists(fileNm_New))
                            {
                                fileNm_New = string.Empty;
                                fileNm_New = folderPath + Support.StringResources.GetString(220) + strNm_New + Support.StringResources.GetString(232) + num + Support.StringResources.GetString(886);
                            }
                            try { fsMhtNew = File.Create(fileNm_New); fsMhtNew.Close(); } catch { }
                            if (File.Exists(fileNm_New)) File.Delete(fileNm_New);
                            else fileNm_New = folderPath + Support.StringResources.GetString(220) + num + Support.StringResources.GetString(886);
                            maMess.Save(fileNm_New, SaveOptions.DefaultMhtml);
                        }
                        else
                        {
                            // A working MSG file named by num is written first and deleted again
                            // only after the HTML save below succeeds. Any leftover from an
                            // earlier run is removed before the save.
                            string fileNmNewMSG = folderPath + Support.StringResources.GetString(895) + num + Support.StringResources.GetString(877);
                            if (File.Exists(fileNmNewMSG)) File.Delete(fileNmNewMSG);
                            // Setting the body encoding sits in its own try so that a refusal does
                            // not stop the HTML export.
                            try { maMess.BodyEncoding = Encoding.UTF8; } catch { }
                            maMess.Save(fileNmNewMSG, SaveOptions.DefaultMsgUnicode);
                            try
                            {
                                string strNm_New = string.Empty;
                                string fileNm_New = string.Empty;
                                FileStream fsHtmlNew;
                                strNm_New = BuildMessageFileName(maMesReceive, maMess, num, strTreePath);
                                fileNm_New = folderPath + Support.StringResources.GetString(220) + strNm_New + Support.StringResources.GetString(904);
                                if (File.Exists(fileNm_New))
                                {
                                    fileNm_New = string.Empty;
                                    fileNm_New = folderPath + Support.StringResources.GetString(220) + strNm_New + Support.StringResources.GetString(232) + num + Support.StringResources.GetString(904);
                                }
                                try { fsHtmlNew = File.Create(fileNm_New); fsHtmlNew.Close(); } catch { }
                                if (File.Exists(fileNm_New)) File.Delete(fileNm_New);
                                else fileNm_New = folderPath + Support.StringResources.GetString(220) + num + Support.StringResources.GetString(904);
                                string fileNmNewHTML = fileNm_New;
                                maMess.Save(fileNmNewHTML, SaveOptions.DefaultHtml);
                                if (File.Exists(fileNmNewMSG)) File.Delete(fileNmNewMSG);
                                byte[] buffer_HTML = File.ReadAllBytes(fileNmNewHTML);
                                MapiMessage mm = MapiMessage.FromMailMessage(maMess, MapiConversionOptions.UnicodeFormat);
                                string strAttachedNames = string.Empty;
                                // Attachment names go into the header block. LongFileName is
                                // preferred, then DisplayName, then FileName. Empty names are left
                                // out, and each name is followed by resource 915.
                                foreach (MapiAttachment message_att in mm.Attachments)
                                {
                                    string strAttachNm = string.Empty;
                                    if (message_att.LongFileName != null) strAttachNm = message_att.LongFileName;
                                    else if (message_att.DisplayName != null) strAttachNm = message_att.DisplayName;
                                    else if (message_att.FileName != null) strAttachNm = message_att.FileName;
                                    if (strAttachNm.Length > 0)
                                    {
                                        strAttachedNames = strAttachedNames + strAttachNm;
                                        strAttachedNames = strAttachedNames + Support.StringResources.GetString(915);
                                    }
                                }
                                string strMessInfo = string.Empty;
                                string strFrom = string.Empty;
                                try { strFrom = Support.StringResources.GetString(918); } catch { }
                                // The header block is assembled from resource strings. Each field
                                // has its own try, so a missing From, To, CC, Bcc or Subject
                                // throws and drops only that line.
                                strMessInfo = Support.StringResources.GetString(929) + strFrom + Support.StringResources.GetString(1073);
                                try
                                {
                                    // The date shown comes from the MAPI DeliveryTime. The MIME
                                    // Date is the second choice.
                                    if (maMesReceive.DeliveryTime != DateTime.MinValue) strMessInfo = strMessInfo + Support.StringResources.GetString(1104) + maMesReceive.DeliveryTime.ToString() + Support.StringResources.GetString(1125);
                                    else if (maMess.Date.ToString().Length > 0) strMessInfo = strMessInfo + Support.StringResources.GetString(1104) + maMess.Date.ToString() + Support.StringResources.GetString(1125);
                                }
                                catch { }
                                try
                                {
                                    string str1 = maMess.From.ToString();
                                    // Resources 1146 and 1149 are removed from the shown address.
                                    // The length test still runs on the unstripped text.
                                    str1 = str1.Replace(Support.StringResources.GetString(1146), "");
                                    str1 = str1.Replace(Support.StringResources.GetString(1149), "");
                                    if (maMess.From.ToString().Length > 0) strMessInfo = strMessInfo + Support.StringResources.GetString(1152) + str1 + Support.StringResources.GetString(1125);
                                }
                                catch { }
                                try
                                {
                                    string str2 = maMess.To.ToString();
                                    str2 = str2.Replace(Support.StringResources.GetString(1146), "");
                                    str2 = str2.Replace(Support.StringResources.GetString(1149), "");
                                    if (maMess.To.ToString().Length > 0) strMessInfo = strMessInfo + Support.StringResources.GetString(1173) + str2 + Support.StringResources.GetString(1125);
                                }
                                catch { }
                                try { if (maMess.CC.Count > 0) strMessInfo = strMessInfo + Support.StringResources.GetString(1190) + System.Net.WebUtility.HtmlEncode(maMess.CC.ToString()) + Support.StringResources.GetString(1125); } catch { }
                                try { if (maMess.Bcc.Count > 0) strMessInfo = strMessInfo + Support.StringResources.GetString(1207) + System.Net.WebUtility.HtmlEncode(maMess.Bcc.ToString()) + Support.StringResources.GetString(1125); } catch { }
                                try { if (maMess.Subject.Length > 0) strMessInfo = strMessInfo + Support.StringResources.GetString(1226) + System.Net.WebUtility.HtmlEncode(maMess.Subject) + Support.StringResources.GetString(1125); } catch { }
                                if (strAttachedNames.Length > 0) strMessInfo = strMessInfo + Support.StringResources.GetString(1253) + System.Net.WebUtility.HtmlEncode(strAttachedNames) + Support.StringResources.GetString(1125);
                                strMessInfo = strMessInfo + Support.StringResources.GetString(1286);
                                // The saved HTML is read back as UTF-8 and rewritten as UTF-8 with
                                // the header in front and resource 1291 after it. The whole file
                                // is therefore re-encoded in one charset.
                                strMessInfo = strMessInfo + Encoding.UTF8.GetString(buffer_HTML);
                                strMessInfo = strMessInfo + Support.StringResources.GetString(1291);
                                File.WriteAllBytes(fileNmNewHTML, Encoding.UTF8.GetBytes(strMessInfo));
                            }
                            catch { }
                        }
                    }
                    else if (savingType == SavingType.EML)
                    {
                        string strsMHTNew = string.Empty;
                        string fileNmNewMHT = string.Empty;
                        FileStream fsMhtNew;
                        strsMHTNew = BuildMessageFileName(maMesReceive, maMess, num, strTreePath);
                        fileNmNewMHT = folderPath + Support.StringResources.GetString(220) + strsMHTNew + Support.StringResources.GetString(1320);
                        if (File.Exists(fileNmNewMHT))
                        {
                            fileNmNewMHT = string.Empty;
                            fileNmNewMHT = folderPath + Support.StringResources.GetString(220) + strsMHTNew + Support.StringResources.GetString(232) + num + Support.StringResources.GetString(1320);
                        }
                        try { fsMhtNew = File.Create(fileNmNewMHT); fsMhtNew.Close(); } catch { }
                        if (File.Exists(fileNmNewMHT)) File.Delete(fileNmNewMHT);
                        else fileNmNewMHT = folderPath + Support.StringResources.GetString(220) + num + Support.StringResources.GetString(1320);
                        // exportMode 3 appends resource 1329 after the name test. The saved name
                        // is then one that the collision check never looked at.
                        if (exportMode == 3) fileNmNewMHT += Support.StringResources.GetString(1329);
                        maMess.Save(fileNmNewMHT, SaveOptions.DefaultEml);
                    }
                    else if (savingType == SavingType.MBOX)
                    {
                        mboxWriter.WriteMessage(maMess);
                    }
                    else if (savingType == SavingType.PDF)
                    {
                        // PDF export takes several steps. It writes a working MSG and then HTML
                        // with the header added, renders the HTML to PDF, embeds the attachments
                        // through iTextSharp, and deletes the working files.
                        string fileNm_P = folderPath + Support.StringResources.GetString(895) + num + Support.StringResources.GetString(877);
                        maMess.Save(fileNm_P, SaveOptions.DefaultMsgUnicode);
                        try
                        {
                            string strNmFolder = folderPath + Support.StringResources.GetString(895) + num + Support.StringResources.GetString(904);
                            maMess.Save(strNmFolder, SaveOptions.DefaultHtml);
                            if (File.Exists(fileNm_P)) File.Delete(fileNm_P);
                            byte[] bodyBuffer = File.ReadAllBytes(strNmFolder);
                            MapiMessage mm = MapiMessage.FromMailMessage(maMess, MapiConversionOptions.UnicodeFormat);
                            string strAttchNames = string.Empty;
                            foreach (MapiAttachment message_att in mm.Attachments)
                            {
                                string strAttachNm = string.Empty;
                                if (message_att.LongFileName != null) strAttachNm = message_att.LongFileName;
                                else if (message_att.DisplayName != null) strAttachNm = message_att.DisplayName;
                                else if (message_att.FileName != null) strAttachNm = message_att.FileName;
                                if (strAttachNm.Length > 0)
                                {
                                    strAttchNames = strAttchNames + strAttachNm;
                                    strAttchNames = strAttchNames + Support.StringResources.GetString(915);
                                }
                            }
                            string strMInfo = string.Empty;
                            string strFrom = string.Empty;
                            try { strFrom = Support.StringResources.GetString(918); } catch { }
                            strMInfo = Support.StringResources.GetString(929) + strFrom + Support.StringResources.GetString(1073);
                            try
                            {
                                if (maMesReceive.DeliveryTime != DateTime.MinValue) strMInfo = strMInfo + Support.StringResources.GetString(1104) + maMesReceive.DeliveryTime.ToString() + Support.StringResources.GetString(1125);
                                else if (maMess.Date.ToString().Length > 0) strMInfo = strMInfo + Support.StringResources.GetString(1104) + maMess.Date.ToString() + Support.StringResources.GetString(1125);
                            }
                            catch { }
                            try
                            {
                                string srt1 = maMess.From.ToString();
                                srt1 = srt1.Replace(Support.StringResources.GetString(1146), "");
                                srt1 = srt1.Replace(Support.StringResources.GetString(1149), "");
                                if (maMess.From.ToString().Length > 0) strMInfo = strMInfo + Support.StringResources.GetString(1152) + srt1 + Support.StringResources.GetString(1125);
                            }
                            catch { }
                            try
                            {
                                string srt2 = maMess.To.ToString();
                                srt2 = srt2.Replace(Support.StringResources.GetString(1146), "");
                                srt2 = srt2.Replace(Support.StringResources.GetString(1149), "");
                                if (maMess.To.ToString().Length > 0) strMInfo = strMInfo + Support.StringResources.GetString(1173) + srt2 + Support.StringResources.GetString(1125);
                            }
                            catch { }
                            try { if (maMess.CC.Count > 0) strMInfo = strMInfo + Support.StringResources.GetString(1190) + System.Net.WebUtility.HtmlEncode(maMess.CC.ToString()) + Support.StringResources.GetString(1125); } catch { }
                            try { if (maMess.Bcc.Count > 0) strMInfo = strMInfo + Support.StringResources.GetString(1207) + System.Net.WebUtility.HtmlEncode(maMess.Bcc.ToString()) + Support.StringResources.GetString(1125); } catch { }
                            try { if (maMess.Subject.Length > 0) strMInfo = strMInfo + Support.StringResources.GetString(1226) + System.Net.WebUtility.HtmlEncode(maMess.Subject) + Support.StringResources.GetString(1125); } catch { }
                            if (strAttchNames.Length > 0) strMInfo = strMInfo + Support.StringResources.GetString(1253) + System.Net.WebUtility.HtmlEncode(strAttchNames) + Support.StringResources.GetString(1125);
                            strMInfo = strMInfo + Support.StringResources.GetString(1286);
                            strMInfo = strMInfo + Encoding.UTF8.GetString(bodyBuffer);
                            strMInfo = strMInfo + Support.StringResources.GetString(1291);
                            File.WriteAllBytes(strNmFolder, Encoding.UTF8.GetBytes(strMInfo));
                            string strsMHTNew2 = string.Empty;
                            string fileNmNewMHT2 = string.Empty;
                            FileStream fsMhtNew;
                            strsMHTNew2 = BuildMessageFileName(maMesReceive, maMess, num, strTreePath);
                            fileNmNewMHT2 = folderPath + Support.StringResources.GetString(220) + strsMHTNew2 + Support.StringResources.GetString(1332);
                            if (File.Exists(fileNmNewMHT2))
                            {
                                fileNmNewMHT2 = string.Empty;
                                fileNmNewMHT2 = folderPath + Support.StringResources.GetString(220) + strsMHTNew2 + Support.StringResources.GetString(232) + num + Support.StringResources.GetString(1332);
                            }
                            try { fsMhtNew = File.Create(fileNmNewMHT2); fsMhtNew.Close(); } catch { }
                            if (File.Exists(fileNmNewMHT2)) File.Delete(fileNmNewMHT2);
                            else fileNmNewMHT2 = folderPath + Support.StringResources.GetString(220) + num + Support.StringResources.GetString(1332);
                            string fileNm_All = fileNmNewMHT2;
                            // With attachments the render goes to an intermediate file, resource
                            // 1341, that is stamped later. Without attachments it goes straight to
                            // the final name.
                            if (mm.Attachments.Count > 0) fileNm_All = folderPath + Support.StringResources.GetString(220) + Support.StringResources.GetString(1341) + Support.StringResources.GetString(1332);
                            HtmlToPdfConverter htmToPdf = new HtmlToPdfConverter();
                            // A render failure is caught here so the retry below can run.
                            try { htmToPdf.GeneratePdfFromFile(strNmFolder, null, fileNm_All); } catch { }
                            if (!File.Exists(fileNm_All))
                            {
                                // The retry copies the HTML under a fixed name in the temp folder
                                // and renders there. The converter then never sees the original
                                // output path. Both temp files are deleted afterwards, and the
                                // result is copied over the target.
                                string SrcNm = Path.GetTempPath();
                                string destNm = Path.GetTempPath();
                                destNm = destNm + Support.StringResources.GetString(1341) + Support.StringResources.GetString(1332);
                                SrcNm = SrcNm + Support.StringResources.GetString(1341) + Support.StringResources.GetString(904);
                                if (File.Exists(strNmFolder)) File.Copy(strNmFolder, SrcNm, true);
                                htmToPdf.GeneratePdfFromFile(SrcNm, null, destNm);
                                if (File.Exists(destNm)) File.Copy(destNm, fileNm_All, true);
                                File.Delete(SrcNm);
                                File.Delete(destNm);
                            }
                            string fCFile = folderPath + Support.StringResources.GetString(220) + Support.StringResources.GetString(1350) + Support.StringResources.GetString(1332);
                            // If no PDF exists by this point the reader throws and the rest of
                            // this branch is skipped. The working HTML file is then left on disk.
                            iTextSharp.text.pdf.PdfReader pdfReader = new iTextSharp.text.pdf.PdfReader(fileNm_All);
                            // The stamped copy always goes to resource 1350 in folderPath, even
                            // when there is nothing to embed, because the stamper needs a separate
                            // output stream.
                            FileStream fs = new FileStream(fCFile, FileMode.Create);
                            iTextSharp.text.pdf.PdfStamper pdfStamper = new iTextSharp.text.pdf.PdfStamper(pdfReader, fs);
                            iTextSharp.text.pdf.PdfWriter writer = pdfStamper.Writer;
                            foreach (MapiAttachment message_att in mm.Attachments)
                            {
                                string fileNm_L = string.Empty;
                                if (message_att.LongFileName != null) fileNm_L = message_att.LongFileName;
                                else if (message_att.DisplayName != null) fileNm_L = message_att.DisplayName;
                                else if (message_att.FileName != null) fileNm_L = message_att.FileName;
                                // Characters that are not allowed in a file name are replaced
                                // before the attachment is written next to the output.
                                fileNm_L = AttachmentFileName(fileNm_L);
                                try
                                {
                                    if (fileNm_L != null)
                                    {
                                        // A name already taken in folderPath gets num and resource
                                        // 232 as a prefix, so no file there is overwritten and
                                        // then deleted below.
                                        if (File.Exists(folderPath + '\\' + fileNm_L)) fileNm_L = num + Support.StringResources.GetString(232) + fileNm_L;
                                        message_att.Save(folderPath + '\\' + fileNm_L);
                                        string fileNm = (folderPath + '\\' + fileNm_L);
                                        // No bytes are passed, so iTextSharp reads the attachment
                                        // from disk. The temp file may be deleted only after it
                                        // has been added. The full path serves as both the file
                                        // and the display name.
                                        iTextSharp.text.pdf.PdfFileSpecification fileSpecification = iTextSharp.text.pdf.PdfFileSpecification.FileEmbedded(writer, fileNm, fileNm, null);
                                        writer.AddFileAttachment(fileNm, fileSpecification);
                                        if (File.Exists(fileNm)) File.Delete(fileNm);
                                    }
                                }
                                catch { }
                            }
                            // Closing the stamper writes the stamped PDF and closes its stream and
                            // reader. It must happen before the copy and deletes below.
                            pdfStamper.Close();
                            // With attachments, the stamped copy becomes the final file and the
                            // intermediate file is removed. Without attachments, the direct render
                            // already carries the final name, so the stamped copy is discarded.
                            if (File.Exists(fCFile))
                                if (mm.Attachments.Count > 0)
                                {
                                    if (File.Exists(fileNm_All)) File.Delete(fileNm_All);
                                    // No overwrite is needed here: the name test deleted its probe
                                    // file and the render used another path.
                                    File.Copy(fCFile, fileNmNewMHT2);
                                    File.Delete(fCFile);
                                }
                                else
                                {
                                    if (File.Exists(fCFile)) File.Delete(fCFile);
                                }
                            if (File.Exists(strNmFolder)) File.Delete(strNmFolder);
                            DateTime dtSendTime = maMesReceive.DeliveryTime;
                            // The PDF gets the message's delivery time as its modified time, so
                            // the files sort by mail date.
                            File.SetLastWriteTime(fileNmNewMHT2, dtSendTime);
                        }
                        catch { }
                    }
                    else if (savingType == SavingType.TXT)
                    {
                        string fileNm_D = folderPath + Support.StringResources.GetString(895) + num + Support.StringResources.GetString(1320);
                        maMess.Save(fileNm_D, SaveOptions.DefaultEml);
                        try
                        {
                            string fileNmNewAttHTML = folderPath + Support.StringResources.GetString(895) + num + Support.StringResources.GetString(904);
                            maMess.Save(fileNmNewAttHTML, SaveOptions.DefaultHtml);
                            if (File.Exists(fileNm_D)) File.Delete(fileNm_D);
                            byte[] memsBufHTML = File.ReadAllBytes(fileNmNewAttHTML);
                            MapiMessage mm = MapiMessage.FromMailMessage(maMess, MapiConversionOptions.UnicodeFormat);
                            string strAttachedNames = string.Empty;
                            foreach (MapiAttachment message_att in mm.Attachments)
                            {
                                string strAttachNm = string.Empty;
                                if (message_att.LongFileName != null) strAttachNm = message_att.LongFileName;
                                else if (message_att.DisplayName != null) strAttachNm = message_att.DisplayName;
                                else if (message_att.FileName != null) strAttachNm = message_att.FileName;
                                strAttachNm = AttachmentFileName(strAttachNm);
                                // Types 6, 7 and 8 save every named attachment into the
                                // subfolder resource 1361 and keep it there; one without a name
                                // has no file name to take and is left out. A name clash gets num
                                // and resource 232 as a prefix. The header lists the name as saved.
                                string strNm_Folder = folderPath + Support.StringResources.GetString(1361);
                                if (!Directory.Exists(strNm_Folder)) Directory.CreateDirectory(strNm_Folder);
                                string strAttch = strNm_Folder + Support.StringResources.GetString(220) + strAttachNm;
                                if (File.Exists(strAttch))
                                {
                                    string s23 = num + Support.StringResources.GetString(232) + strAttachNm;
                                    strAttachNm = s23;
                                    strAttch = strNm_Folder + Support.StringResources.GetString(220) + strAttachNm;
                                }
                                if (strAttachNm.Length > 0)
                                {
                                    message_att.Save(strAttch);
                                    strAttachedNames = strAttachedNames + strAttachNm;
                                    strAttachedNames = strAttachedNames + Support.StringResources.GetString(915);
                                }
                            }
                            string strMessInfo = string.Empty;
                            string strFrom = string.Empty;
                            try { strFrom = Support.StringResources.GetString(918); } catch { }
                            strMessInfo = Support.StringResources.GetString(929) + strFrom + Support.StringResources.GetString(1073);
                            try
                            {
                                if (maMesReceive.DeliveryTime != DateTime.MinValue) strMessInfo = strMessInfo + Support.StringResources.GetString(1104) + maMesReceive.DeliveryTime.ToString() + Support.StringResources.GetString(1125);
                                else if (maMess.Date.ToString().Length > 0) strMessInfo = strMessInfo + Support.StringResources.GetString(1104) + maMess.Date.ToString() + Support.StringResources.GetString(1125);
                            }
                            catch { }
                            try
                            {
                                string sr1 = maMess.From.ToString();
                                sr1 = sr1.Replace(Support.StringResources.GetString(1146), "");
                                sr1 = sr1.Replace(Support.StringResources.GetString(1149), "");
                                if (maMess.From.ToString().Length > 0) strMessInfo = strMessInfo + Support.StringResources.GetString(1152) + sr1 + Support.StringResources.GetString(1125);
                            }
                            catch { }
                            try
                            {
                                string sr2 = maMess.To.ToString();
                                sr2 = sr2.Replace(Support.StringResources.GetString(1146), "");
                                sr2 = sr2.Replace(Support.StringResources.GetString(1149), "");
                                if (maMess.To.ToString().Length > 0) strMessInfo = strMessInfo + Support.StringResources.GetString(1173) + sr2 + Support.StringResources.GetString(1125);
                            }
                            catch { }
                            try { if (maMess.CC.Count > 0) strMessInfo = strMessInfo + Support.StringResources.GetString(1190) + System.Net.WebUtility.HtmlEncode(maMess.CC.ToString()) + Support.StringResources.GetString(1125); } catch { }
                            try { if (maMess.Bcc.Count > 0) strMessInfo = strMessInfo + Support.StringResources.GetString(1207) + System.Net.WebUtility.HtmlEncode(maMess.Bcc.ToString()) + Support.StringResources.GetString(1125); } catch { }
                            try { if (maMess.Subject.Length > 0) strMessInfo = strMessInfo + Support.StringResources.GetString(1226) + System.Net.WebUtility.HtmlEncode(maMess.Subject) + Support.StringResources.GetString(1125); } catch { }
                            try { if (strAttachedNames.Length > 0) strMessInfo = strMessInfo + Support.StringResources.GetString(1253) + System.Net.WebUtility.HtmlEncode(strAttachedNames) + Support.StringResources.GetString(1125); } catch { }
                            strMessInfo = strMessInfo + Support.StringResources.GetString(1286);
                            strMessInfo = strMessInfo + Encoding.UTF8.GetString(memsBufHTML);
                            strMessInfo = strMessInfo + Support.StringResources.GetString(1291);
                            // The header is put into the message body because the XPS printer
                            // renders the message, not the HTML file.
                            maMess.HtmlBody = strMessInfo;
                            File.WriteAllBytes(fileNmNewAttHTML, Encoding.UTF8.GetBytes(strMessInfo));
                            string strNm_All = string.Empty;
                            string fileNm_Alr = string.Empty;
                            FileStream fsDat;
                            strNm_All = BuildMessageFileName(maMesReceive, maMess, num, strTreePath);
                            fileNm_Alr = folderPath + Support.StringResources.GetString(220) + strNm_All + Support.StringResources.GetString(1384);
                            if (File.Exists(fileNm_Alr))
                            {
                                fileNm_Alr = string.Empty;
                                fileNm_Alr = folderPath + Support.StringResources.GetString(220) + strNm_All + Support.StringResources.GetString(232) + num + Support.StringResources.GetString(1384);
                            }
                            try { fsDat = File.Create(fileNm_Alr); fsDat.Close(); } catch { }
                            if (File.Exists(fileNm_Alr)) File.Delete(fileNm_Alr);
                            else fileNm_Alr = folderPath + Support.StringResources.GetString(220) + num + Support.StringResources.GetString(1384);
                            MailPrinter prnM = new MailPrinter();
                            // With no formatting flags, the printer adds nothing beyond the body,
                            // which already holds the header.
                            prnM.FormattingFlags = MessageFormattingFlags.None;
                            // The XPS is printed from the changed message. The working HTML is
                            // removed only after a successful print.
                            prnM.Print(maMess, fileNm_Alr, PrintFormat.XPS);
                            if (File.Exists(fileNmNewAttHTML)) File.Delete(fileNmNewAttHTML);
                        }
                        catch { }
                    }
                    else if (savingType == SavingType.DOC)
                    {
                        string fileNmNew = folderPath + Support.StringResources.GetString(895) + num + Support.StringResources.GetString(1320);
                        maMess.Save(fileNmNew, SaveOptions.DefaultEml);
                        try
                        {
                            string fileNm_Alile = folderPath + Support.StringResources.GetString(895) + num + Support.StringResources.GetString(904);
                            maMess.Save(fileNm_Alile, SaveOptions.DefaultHtml);
                            if (File.Exists(fileNmNew)) File.Delete(fileNmNew);
                            byte[] body_Bytes = File.ReadAllBytes(fileNm_Alile);
                            MapiMessage mm = MapiMessage.FromMailMessage(maMess, MapiConversionOptions.UnicodeFormat);
                            string strAttchmNms = string.Empty;
                            foreach (MapiAttachment message_att in mm.Attachments)
                            {
                                string strAttachNm = string.Empty;
                                if (message_att.LongFileName != null) strAttachNm = message_att.LongFileName;
                                else if (message_att.DisplayName != null) strAttachNm = message_att.DisplayName;
                                else if (message_att.FileName != null) strAttachNm = message_att.FileName;
                                strAttachNm = AttachmentFileName(strAttachNm);
                                string strNmFol = folderPath + Support.StringResources.GetString(1361);
                                if (!Directory.Exists(strNmFol))
                                {
                                    Directory.CreateDirectory(strNmFol);
                                }
                                string strAttn = strNmFol + Support.StringResources.GetString(220) + strAttachNm;
                                if (File.Exists(strAttn))
                                {
                                    string sft = num + Support.StringResources.GetString(232) + strAttachNm;
                                    strAttachNm = sft;
                                    strAttn = strNmFol + Support.StringResources.GetString(220) + strAttachNm;
                                }
                                if (strAttachNm.Length > 0)
                                {
                                    message_att.Save(strAttn);
                                    strAttchmNms = strAttchmNms + strAttachNm;
                                    strAttchmNms = strAttchmNms + Support.StringResources.GetString(915);
                                }
                            }
                            string strMessInfo = string.Empty;
                            string strFrom = string.Empty;
                            try { strFrom = Support.StringResources.GetString(918); } catch { }
                            strMessInfo = Support.StringResources.GetString(929) + strFrom + Support.StringResources.GetString(1073);
                            try
                            {
                                if (maMesReceive.DeliveryTime != DateTime.MinValue) strMessInfo = strMessInfo + Support.StringResources.GetString(1104) + maMesReceive.DeliveryTime.ToString() + Support.StringResources.GetString(1125);
                                else if (maMess.Date.ToString().Length > 0) strMessInfo = strMessInfo + Support.StringResources.GetString(1104) + maMess.Date.ToString() + Support.StringResources.GetString(1125);
                            }
                            catch { }
                            try
                            {
                                string sr1 = maMess.From.ToString();
                                sr1 = sr1.Replace(Support.StringResources.GetString(1146), "");
                                sr1 = sr1.Replace(Support.StringResources.GetString(1149), "");
                                if (maMess.From.ToString().Length > 0) strMessInfo = strMessInfo + Support.StringResources.GetString(1152) + sr1 + Support.StringResources.GetString(1125);
                            }
                            catch { }
                            try
                            {
                                string sr2 = maMess.To.ToString();
                                sr2 = sr2.Replace(Support.StringResources.GetString(1146), "");
                                sr2 = sr2.Replace(Support.StringResources.GetString(1149), "");
                                if (maMess.To.ToString().Length > 0) strMessInfo = strMessInfo + Support.StringResources.GetString(1173) + sr2 + Support.StringResources.GetString(1125);
                            }
                            catch { }
                            try { if (maMess.CC.Count > 0) strMessInfo = strMessInfo + Support.StringResources.GetString(1190) + System.Net.WebUtility.HtmlEncode(maMess.CC.ToString()) + Support.StringResources.GetString(1125); } catch { }
                            try { if (maMess.Bcc.Count > 0) strMessInfo = strMessInfo + Support.StringResources.GetString(1207) + System.Net.WebUtility.HtmlEncode(maMess.Bcc.ToString()) + Support.StringResources.GetString(1125); } catch { }
                            try { if (maMess.Subject.Length > 0) strMessInfo = strMessInfo + Support.StringResources.GetString(1226) + System.Net.WebUtility.HtmlEncode(maMess.Subject) + Support.StringResources.GetString(1125); } catch { }
                            try { if (strAttchmNms.Length > 0) strMessInfo = strMessInfo + Support.StringResources.GetString(1253) + System.Net.WebUtility.HtmlEncode(strAttchmNms) + Support.StringResources.GetString(1125); } catch { }
                            strMessInfo = strMessInfo + Support.StringResources.GetString(1286);
                            strMessInfo = strMessInfo + Encoding.UTF8.GetString(body_Bytes);
                            strMessInfo = strMessInfo + Support.StringResources.GetString(1291);
                            // The body is changed here as in the XPS branch. For DOC only the
                            // rewritten HTML file is converted.
                            maMess.HtmlBody = strMessInfo;
                            File.WriteAllBytes(fileNm_Alile, Encoding.UTF8.GetBytes(strMessInfo));
                            string strNmDoc = string.Empty;
                            string strDocFile = string.Empty;
                            FileStream fs7;
                            strNmDoc = BuildMessageFileName(maMesReceive, maMess, num, strTreePath);
                            strDocFile = folderPath + Support.StringResources.GetString(220) + strNmDoc + Support.StringResources.GetString(1393);
                            if (File.Exists(strDocFile))
                            {
                                strDocFile = string.Empty;
                                strDocFile = folderPath + Support.StringResources.GetString(220) + strNmDoc + Support.StringResources.GetString(232) + num + Support.StringResources.GetString(1393);
                            }
                            try { fs7 = File.Create(strDocFile); fs7.Close(); } catch { }
                            if (File.Exists(strDocFile)) File.Delete(strDocFile);
                            else strDocFile = folderPath + Support.StringResources.GetString(220) + num + Support.StringResources.GetString(1393);
                            // Conversion runs from the working HTML file, which is then deleted.
                            // The HTML is removed whether or not the converter reports success.
                            officeConverter.ConvertFile(fileNm_Alile, strDocFile, eDirection.HTML_to_DOC);
                            if (File.Exists(fileNm_Alile)) File.Delete(fileNm_Alile);
                        }
                        catch { }
                    }
                    else if (savingType == SavingType.DOCX)
                    {
                        string strNFol = folderPath + Support.StringResources.GetString(895) + num + Support.StringResources.GetString(1320);
                        maMess.Save(strNFol, SaveOptions.DefaultEml);
                        try
                        {
                            string strAch = folderPath + Support.StringResources.GetString(895) + num + Support.StringResources.GetString(904);
                            maMess.Save(strAch, SaveOptions.DefaultHtml);
                            if (File.Exists(strNFol)) File.Delete(strNFol);
                            byte[] bodyBuffer = File.ReadAllBytes(strAch);
                            MapiMessage mm = MapiMessage.FromMailMessage(maMess, MapiConversionOptions.UnicodeFormat);
                            string strAttchNames = string.Empty;
                            foreach (MapiAttachment message_att in mm.Attachments)
                            {
                                string strAttachNm = string.Empty;
                                if (message_att.LongFileName != null) strAttachNm = message_att.LongFileName;
                                else if (message_att.DisplayName != null) strAttachNm = message_att.DisplayName;
                                else if (message_att.FileName != null) strAttachNm = message_att.FileName;
                                strAttachNm = AttachmentFileName(strAttachNm);
                                string fileNameNew = folderPath + Support.StringResources.GetString(1361);
                                if (!Directory.Exists(fileNameNew)) Directory.CreateDirectory(fileNameNew);
                                string strAttch = fileNameNew + Support.StringResources.GetString(220) + strAttachNm;
                                if (File.Exists(strAttch))
                                {
                                    string sft = num + Support.StringResources.GetString(232) + strAttachNm;
                                    strAttachNm = sft;
                                    strAttch = fileNameNew + Support.StringResources.GetString(220) + strAttachNm;
                                }
                                if (strAttachNm.Length > 0)
                                {
                                    message_att.Save(strAttch);
                                    strAttchNames = strAttchNames + strAttachNm;
                                    strAttchNames = strAttchNames + Support.StringResources.GetString(915);
                                }
                            }
                            string strHinfo = string.Empty;
                            string strFrom = string.Empty;
                            try { strFrom = Support.StringResources.GetString(918); } catch { }
                            strHinfo = Support.StringResources.GetString(929) + strFrom + Support.StringResources.GetString(1073);
                            try
                            {
                                if (maMesReceive.DeliveryTime != DateTime.MinValue) strHinfo = strHinfo + Support.StringResources.GetString(1104) + maMesReceive.DeliveryTime.ToString() + Support.StringResources.GetString(1125);
                                else if (maMess.Date.ToString().Length > 0) strHinfo = strHinfo + Support.StringResources.GetString(1104) + maMess.Date.ToString() + Support.StringResources.GetString(1125);
                            }
                            catch { }
                            try
                            {
                                string sr1 = maMess.From.ToString();
                                sr1 = sr1.Replace(Support.StringResources.GetString(1146), "");
                                sr1 = sr1.Replace(Support.StringResources.GetString(1149), "");
                                if (maMess.From.ToString().Length > 0) strHinfo = strHinfo + Support.StringResources.GetString(1152) + sr1 + Support.StringResources.GetString(1125);
                            }
                            catch { }
                            try
                            {
                                string sr2 = maMess.To.ToString();
                                sr2 = sr2.Replace(Support.StringResources.GetString(1146), "");
                                sr2 = sr2.Replace(Support.StringResources.GetString(1149), "");
                                if (maMess.To.ToString().Length > 0) strHinfo = strHinfo + Support.StringResources.GetString(1173) + sr2 + Support.StringResources.GetString(1125);
                            }
                            catch { }
                            try { if (maMess.CC.Count > 0) strHinfo = strHinfo + Support.StringResources.GetString(1190) + System.Net.WebUtility.HtmlEncode(maMess.CC.ToString()) + Support.StringResources.GetString(1125); } catch { }
                            try { if (maMess.Bcc.Count > 0) strHinfo = strHinfo + Support.StringResources.GetString(1207) + System.Net.WebUtility.HtmlEncode(maMess.Bcc.ToString()) + Support.StringResources.GetString(1125); } catch { }
                            try { if (maMess.Subject.Length > 0) strHinfo = strHinfo + Support.StringResources.GetString(1226) + System.Net.WebUtility.HtmlEncode(maMess.Subject) + Support.StringResources.GetString(1125); } catch { }
                            try { if (strAttchNames.Length > 0) strHinfo = strHinfo + Support.StringResources.GetString(1253) + System.Net.WebUtility.HtmlEncode(strAttchNames) + Support.StringResources.GetString(1125); } catch { }
                            strHinfo = strHinfo + Support.StringResources.GetString(1286);
                            strHinfo = strHinfo + Encoding.UTF8.GetString(bodyBuffer);
                            strHinfo = strHinfo + Support.StringResources.GetString(1291);
                            maMess.HtmlBody = strHinfo;
                            File.WriteAllBytes(strAch, Encoding.UTF8.GetBytes(strHinfo));
                            string strNmFolder = string.Empty;
                            string strAttchmnt = string.Empty;
                            FileStream fs8;
                            strNmFolder = BuildMessageFileName(maMesReceive, maMess, num, strTreePath);
                            strAttchmnt = folderPath + Support.StringResources.GetString(220) + strNmFolder + Support.StringResources.GetString(1402);
                            if (File.Exists(strAttchmnt))
                            {
                                strAttchmnt = string.Empty;
                                strAttchmnt = folderPath + Support.StringResources.GetString(220) + strNmFolder + Support.StringResources.GetString(232) + num + Support.StringResources.GetString(1402);
                            }
                            try { fs8 = File.Create(strAttchmnt); fs8.Close(); } catch { }
                            if (File.Exists(strAttchmnt)) File.Delete(strAttchmnt);
                            else strAttchmnt = folderPath + Support.StringResources.GetString(220) + num + Support.StringResources.GetString(1402);
                            // RTF is converted the same way as DOC, from the working HTML file,
                            // which is then deleted.
                            officeConverter.ConvertFile(strAch, strAttchmnt, eDirection.HTML_to_RTF);
                            if (File.Exists(strAch)) File.Delete(strAch);
                        }
                        catch { }
                    }
                    else if (savingType == SavingType.NSF)
                    {
                        string fileNameFull = string.Empty;
                        string fileNm_All = string.Empty;
                        FileStream fsDat;
                        fileNameFull = BuildMessageFileName(maMesReceive, maMess, num, strTreePath);
                        fileNm_All = folderPath + Support.StringResources.GetString(220) + fileNameFull + Support.StringResources.GetString(1320);
                        if (File.Exists(fileNm_All))
                        {
                            fileNm_All = string.Empty;
                            fileNm_All = folderPath + Support.StringResources.GetString(220) + fileNameFull + Support.StringResources.GetString(232) + num + Support.StringResources.GetString(1320);
                        }
                        try { fsDat = File.Create(fileNm_All); fsDat.Close(); } catch { }
                        if (File.Exists(fileNm_All)) File.Delete(fileNm_All);
                        else fileNm_All = folderPath + Support.StringResources.GetString(220) + num + Support.StringResources.GetString(1320);
                        // EML for type 9. The path and date are recorded only when the file really
                        // exists.
                        maMess.Save(fileNm_All, SaveOptions.DefaultEml);
                        if (File.Exists(fileNm_All))
                        {
                            try
                            {
                                // The date is read before either Add. A date that fails to read
                                // therefore records neither entry, and folderNames and
                                // messageDates stay aligned by index.
                                DateTime sDTime = maMess.Date;
                                folderNames.Add(fileNm_All);
                                messageDates.Add(sDTime);
                            }
                            catch { }
                        }
                    }
                    else if (savingType == SavingType.EXCHANGE)
                    {
                        try
                        {
                            // The message is appended to the chosen server folder and then marked
                            // as read. A failing read flag leaves it uploaded but unread.
                            string sUID = Client.AppendMessage(maFol.Uri, maMess);
                            try { Client.SetReadFlag(sUID, true); } catch { }
                        }
                        catch { }
                    }
                }
                catch { }
            }
            catch { }
        }

        /// <summary>
        /// Makes an attachment name usable as a file name. Null or empty is returned unchanged.
        /// Every invalid file-name character becomes '_', so "a/b:c.txt" gives "a_b_c.txt".
        /// </summary>
        private static string AttachmentFileName(string name)
        {
            if (string.IsNullOrEmpty(name)) return name;
            foreach (char c in Path.GetInvalidFileNameChars()) name = name.Replace(c, '_');
            // A name made only of dots, such as "..", would name a directory, so its dots become
            // '_', giving "__".
            if (name.Trim('.').Length == 0) name = name.Replace('.', '_');
            return name;
        }
    }
}
