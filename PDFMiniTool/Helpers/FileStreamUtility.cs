using System.IO;
using System.Threading;

namespace PDFMiniTool.Helpers
{
    /// <summary>
    /// File operations used by Save to put a newly written file in the place of another.
    /// </summary>
    public static class FileStreamUtility
    {
        /// <summary>
        /// Full path of a new, unused file in the temporary folder.
        /// </summary>
        public static string GetRandomFileName()
        {
            string path;
            do
            {
                path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            } while (File.Exists(path));
            return path;
        }

        /// <summary>
        /// Puts inFile in the place of outFile. An existing outFile is replaced, its old content
        /// kept in backupFile unless that is null; a missing one is created by a move.
        /// </summary>
        public static void ReplaceOutWithInFile(string inFile, string outFile, string backupFile)
        {
            if (File.Exists(outFile))
                File.Replace(inFile, outFile, backupFile);
            else
                File.Move(inFile, outFile);
        }

        /// <summary>
        /// Deletes path, retrying for a short while if it is still held, for example by a reader
        /// that was just closed. A missing file is left alone.
        /// </summary>
        public static void DeleteFileWithWaiting(string path)
        {
            for (int attempt = 1; ; attempt++)
            {
                if (!File.Exists(path))
                    return;
                try
                {
                    File.Delete(path);
                    return;
                }
                catch (IOException)
                {
                    if (attempt == 10)
                        throw;
                    Thread.Sleep(100);
                }
            }
        }
    }
}
