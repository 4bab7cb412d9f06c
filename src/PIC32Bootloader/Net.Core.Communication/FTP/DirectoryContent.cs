using System;

namespace Net.Core.Communication.FTP
{
    /// <summary>
    /// A directory or file entry of a FTP directory listing
    /// </summary>
    public class DirectoryContent
    {
        /// <summary>
        /// Name of the directory or file
        /// </summary>
        public String Name { get; set; }

        /// <summary>
        /// Uri of the directory which holds this entry
        /// </summary>
        public Uri BaseUri { get; set; }

        /// <summary>
        /// Flag whether the entry is a directory
        /// </summary>
        public Boolean IsDirectory { get; set; }

        /// <summary>
        /// Entries of the directory, null for a file
        /// </summary>
        public DirectoryContent[] Items { get; set; }

        /// <summary>
        /// Full uri of the entry (a directory's one ends with 'slash (/)')
        /// </summary>
        public Uri AbsolutePath
        {
            get { return new Uri(BaseUri, IsDirectory ? Name + "/" : Name); }
        }
    }
}
