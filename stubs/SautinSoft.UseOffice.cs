// Stand-in for SautinSoft's UseOffice (it drives Microsoft Word, not available here): it runs
// LibreOffice's soffice --headless for each conversion.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace SautinSoft
{
    public class UseOffice
    {
        public enum eDirection
        {
            HTML_to_DOC,
            HTML_to_DOCX,
            HTML_to_RTF
        }

        /// <summary>
        /// Kept for the caller; nothing here checks it.
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// 0 when LibreOffice's soffice is on PATH, 4 when not.
        /// </summary>
        public int InitWord()
        {
            string[] folders = (Environment.GetEnvironmentVariable("PATH") ?? string.Empty).Split(Path.PathSeparator);
            return folders.Any(f => f.Length > 0 && File.Exists(Path.Combine(f, "soffice"))) ? 0 : 4;
        }

        /// <summary>
        /// Converts the HTML file; returns 0 on success and 1 when no file was written.
        /// </summary>
        public int ConvertFile(string sourcePath, string targetPath, eDirection direction)
        {
            string source = sourcePath.Replace('\\', '/');
            string target = targetPath.Replace('\\', '/');
            string extension = direction == eDirection.HTML_to_DOC ? "doc" : direction == eDirection.HTML_to_DOCX ? "docx" : "rtf";
            string outDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(outDir);
            try
            {
                ProcessStartInfo start = new ProcessStartInfo("soffice",
                    "--headless --infilter=\"HTML (StarWriter)\" --convert-to " + extension + " --outdir \"" + outDir + "\" \"" + source + "\"");
                start.UseShellExecute = false;
                start.RedirectStandardOutput = true;
                using (Process process = Process.Start(start))
                {
                    process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                }
                string written = Path.Combine(outDir, Path.GetFileNameWithoutExtension(source) + "." + extension);
                if (!File.Exists(written))
                    return 1;
                File.Copy(written, target, true);
                return 0;
            }
            finally
            {
                Directory.Delete(outDir, true);
            }
        }

        /// <summary>
        /// Each conversion's soffice has ended with it, so nothing is left running to end.
        /// </summary>
        public void CloseWord()
        {
        }
    }
}
