/*
 * Reads an embedded resource once, decodes it into a shared byte array of length-prefixed strings,
 * and returns strings from that array by byte offset. It also holds the program entry point, which
 * starts the Windows Forms message loop on a Wizard form. The static constructor fills StringBlob
 * before the first GetString call, so every caller reads the same decoded array.
 */
using System;
using System.Windows.Forms;
using QuadeRio;
using System.Resources;
using System.IO;
using Aspose.Email;
using System.Text;

namespace Support
{
    internal class StringResources
    {
        internal static readonly byte[] StringBlob;

        static StringResources()
        {
            if (StringBlob == null)
            {
                // A base64 literal is turned into the name of the manifest resource; the stream
                // with that name is passed to ResourceDecoder.Decode with 97.
                String ms = "VGh1bmRlcmJpcmRXSVpBUkQk";
                byte[] data = Convert.FromBase64String(ms);
                ms = Encoding.UTF8.GetString(data, 0, data.Length);
                Stream resStr = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(ms);
                StringBlob = ResourceDecoder.Decode(97, resStr);
            }
        }
        /// <summary>
        /// The prefix at offset sets the text length in bytes. A clear top bit means one byte
        /// (0–127). Top bits 10 mean 14 bits over two bytes. Top bits 11 mean 30 bits over four
        /// bytes. For example, 0x81 0x02 gives (0x01 &lt;&lt; 8) | 0x02 = 258 bytes, which is 129
        /// UTF-16 characters.
        /// </summary>
        internal static string GetString(int offset)
        {
            int l = 0;
            if ((StringBlob[offset] & 0x80) == 0)
            {
                l = StringBlob[offset];
                offset++;
            }
            else if ((StringBlob[offset] & 0x40) == 0)
            {
                l = (StringBlob[offset] & ~0x80) << 8;
                l |= StringBlob[offset + 1];
                offset += 2;
            }
            else
            {
                l = (StringBlob[offset] & ~0xC0) << 24;
                l |= StringBlob[offset + 1] << 16;
                l |= StringBlob[offset + 2] << 8;
                l |= StringBlob[offset + 3];
                offset += 4;
            }
            // A zero length returns an empty string without reading past the prefix.
            if (l < 1)
                return string.Empty;
            string s = Encoding.Unicode.GetString(StringBlob, offset, l);
            // Interning makes repeated lookups of one offset share a single string instance.
            return string.Intern(s);
        }
    }
}
namespace Support
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Wizard());
        }
    }
}
