using System.Text;

namespace PDFMiniTool.Helpers
{
    /// <summary>
    /// Values shared across the application.
    /// </summary>
    public class LocalStore
    {
        private static readonly LocalStore instance = new LocalStore();

        public static LocalStore GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// Passwords are turned into bytes as Latin-1, the form in which
        /// PdfStamper.SetEncryption writes them, so a saved password opens the file again.
        /// </summary>
        public Encoding EncodingForConvert
        {
            get { return Encoding.GetEncoding("ISO-8859-1"); }
        }
    }
}
