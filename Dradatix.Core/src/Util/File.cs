namespace Dradatix.Core.Util
{
    using System.Web;
    using Dradatix.Core.Properties;

    /// <summary>
    /// Content types of attachment files, from the file name's extension.
    /// </summary>
    public class File
    {
        public static readonly File Instance = new File();

        private File()
        {
        }

        public string DefaultContentType
        {
            get { return Resources.FileUtil_DefaultContentType; }
        }

        /// <summary>
        /// An unknown or missing extension gives application/octet-stream.
        /// </summary>
        public string GetContentType(string fileName)
        {
            return MimeMapping.GetMimeMapping(fileName);
        }
    }
}
