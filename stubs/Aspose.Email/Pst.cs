// Plain stand-in for Aspose.Email's PST storage (a paid library, not available here; no package
// writes PST). It keeps the folders and messages in memory, and on Dispose writes into the
// target file a plain listing: the display name, each folder path and, under it, each message's
// subject, sender and date.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Aspose.Email.Mapi;

namespace Aspose.Email.Storage.Pst
{
    public enum FileFormatVersion
    {
        Unicode
    }

    public enum StandardIpmFolder
    {
        IpmSubtree
    }

    public class PersonalStorage : IDisposable
    {
        readonly string path;
        readonly FolderInfo root = new FolderInfo(string.Empty);
        readonly Dictionary<StandardIpmFolder, FolderInfo> predefined = new Dictionary<StandardIpmFolder, FolderInfo>();

        PersonalStorage(string path)
        {
            this.path = path;
            File.WriteAllText(path, string.Empty);
        }

        public static PersonalStorage Create(string path, FileFormatVersion version)
        {
            return new PersonalStorage(path);
        }

        public MessageStore Store { get; } = new MessageStore();

        /// <summary>
        /// Throws when that predefined folder was already created.
        /// </summary>
        public FolderInfo CreatePredefinedFolder(string name, StandardIpmFolder folder)
        {
            if (predefined.ContainsKey(folder))
                throw new InvalidOperationException("The folder " + folder + " already exists.");
            predefined[folder] = root.AddSubFolder(name);
            return predefined[folder];
        }

        /// <summary>
        /// The created predefined folder, or the top of the store before one is created.
        /// </summary>
        public FolderInfo GetPredefinedFolder(StandardIpmFolder folder)
        {
            FolderInfo info;
            return predefined.TryGetValue(folder, out info) ? info : root;
        }

        public void Dispose()
        {
            StringBuilder listing = new StringBuilder();
            listing.AppendLine(Store.DisplayName);
            root.List(listing);
            File.WriteAllText(path, listing.ToString());
        }
    }

    public class MessageStore
    {
        internal string DisplayName = string.Empty;

        public void ChangeDisplayName(string name)
        {
            DisplayName = name;
        }
    }

    public class FolderInfo
    {
        readonly string folderPath;
        readonly List<FolderInfo> subFolders = new List<FolderInfo>();
        readonly List<MapiMessage> messages = new List<MapiMessage>();

        internal FolderInfo(string folderPath)
        {
            this.folderPath = folderPath;
        }

        /// <summary>
        /// The sub-folder of that name, or null.
        /// </summary>
        public FolderInfo GetSubFolder(string name)
        {
            return subFolders.Find(f => f.folderPath == folderPath + "/" + name);
        }

        public FolderInfo AddSubFolder(string name)
        {
            FolderInfo folder = new FolderInfo(folderPath + "/" + name);
            subFolders.Add(folder);
            return folder;
        }

        /// <summary>
        /// Returns the message's entry ID in this folder.
        /// </summary>
        public string AddMessage(MapiMessage message)
        {
            messages.Add(message);
            return folderPath + "/" + messages.Count;
        }

        internal void List(StringBuilder listing)
        {
            listing.AppendLine(folderPath.Length == 0 ? "/" : folderPath);
            foreach (MapiMessage message in messages)
                listing.AppendLine("  " + message.Message.Subject + " | " + message.Message.From + " | " + message.Message.Mime.Date.ToString("u"));
            foreach (FolderInfo folder in subFolders)
                folder.List(listing);
        }
    }
}
