// Stand-in for NReco.PdfGenerator (its package bundles a Windows build of wkhtmltopdf): it runs
// Debian's wkhtmltopdf, offscreen, so no display is needed.
using System;
using System.Diagnostics;

namespace NReco.PdfGenerator
{
    public class HtmlToPdfConverter
    {
        public void GeneratePdfFromFile(string htmlFilePath, string coverHtml, string outputPdfFilePath)
        {
            string arguments = "--quiet --enable-local-file-access ";
            if (coverHtml != null)
                arguments += "cover " + Quoted(coverHtml) + " ";
            arguments += Quoted(htmlFilePath) + " " + Quoted(outputPdfFilePath);

            ProcessStartInfo start = new ProcessStartInfo("wkhtmltopdf", arguments);
            start.UseShellExecute = false;
            start.RedirectStandardError = true;
            start.EnvironmentVariables["QT_QPA_PLATFORM"] = "offscreen";
            using (Process process = Process.Start(start))
            {
                string errors = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new Exception("wkhtmltopdf failed: " + errors);
            }
        }

        // The program writes Windows paths; the converter is given them with '/'.
        static string Quoted(string path)
        {
            return "\"" + path.Replace('\\', '/') + "\"";
        }
    }
}
