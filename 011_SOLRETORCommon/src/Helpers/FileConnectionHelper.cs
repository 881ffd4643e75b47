/*
 * Tests whether a file can be opened for reading while sharing reads, returning false instead of
 * throwing when it is missing, locked for writing or access is denied; other exceptions, such as
 * for an invalid path, still propagate.
 */
using System.IO;

namespace SOLRETOR.Common.Helpers
{
    public static class FileConnectionHelper
    {
        public static bool CanOpenConnection(string filePath)
        {
            try
            {
                // The stream is disposed at once; only whether the open succeeds matters.
                using (var fileStream = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    return true;
                }
            }
            catch (IOException)
            {
                return false;
            }
            catch (System.UnauthorizedAccessException)
            {
                return false;
            }
        }
    }
}
