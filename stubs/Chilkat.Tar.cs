// Stand-in for Chilkat's Tar (a licensed library, not available here). UnlockComponent is a
// licence check and always refuses. The rest writes a tar.gz with SharpZipLib.
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;

namespace Chilkat
{
    public class Tar
    {
        string root;

        public bool UnlockComponent(string unlockCode)
        {
            return false;
        }

        /// <summary>
        /// Kept for the caller; the archive is always written in the ustar/GNU format.
        /// </summary>
        public string WriteFormat { get; set; }

        /// <summary>
        /// The folder whose tree the archive holds, under the folder's own name.
        /// </summary>
        public bool AddDirRoot(string dirPath)
        {
            if (!Directory.Exists(dirPath))
                return false;
            root = Path.GetFullPath(dirPath.Replace('\\', '/'));
            return true;
        }

        public bool WriteTarGz(string tarGzPath)
        {
            if (root == null)
                return false;
            using (GZipOutputStream gzip = new GZipOutputStream(File.Create(tarGzPath)))
            using (TarArchive archive = TarArchive.CreateOutputTarArchive(gzip, Encoding.UTF8))
            {
                archive.RootPath = Path.GetDirectoryName(root);
                archive.WriteEntry(TarEntry.CreateEntryFromFile(root), true);
            }
            return true;
        }
    }
}
