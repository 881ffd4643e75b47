using System.IO;

namespace SOLRETOR.Presentation.SynoLin.Helpers
{
    /// <summary>
    /// This class is used for some custom behavior when opening/closing file connections.
    /// </summary>
    public static class FileConnectionHelper
    {
        /// <summary>
        /// Determines whether we can open the connection to the specified file path (the path represents a local file).
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns>
        ///   <c>true</c> if we can open connection to the specified file path; otherwise, <c>false</c>.
        /// </returns>
        public static bool CanOpenConnection(string filePath)
        {
            try
            {
                // Read access with FileShare.Read fails with an IOException, including a missing
                // file, when the file cannot be opened for reading now. The handle is closed
                // before the method returns.
                using (File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    return true;
                }
            }
            catch (IOException)
            {
                // Only IOException becomes false. An empty path or denied access still throws to
                // the caller.
                return false;
            }
        }
    }
}
