/*
 * Converts between file paths and bare file names relative to a folder, and trims a shared folder
 * prefix from slash-separated paths. Here "relative" means a path with no directory part at all,
 * so "sub\map.xml" counts as absolute and both conversions leave it alone.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SOLRETOR.Common.Helpers
{
    public class RelativePathHelper
    {
        /// <summary>
        /// Determines is the path specified is absolute or relative.
        /// </summary>
        /// <param name="fullPath">The path to a file.</param>
        /// <returns>True if the path is relative otherwise returns false.</returns>
        public static bool IsPathRelative(string fullPath)
        {
            if (string.IsNullOrEmpty(fullPath))
            {
                return false;
            }

            string directoryName = Path.GetDirectoryName(fullPath);

            return string.IsNullOrEmpty(directoryName);
        }

        public static string RelativeToAbsolute(string relativePath, string absoluteDirectory)
        {
            if(string.IsNullOrEmpty(relativePath))
            {
                return relativePath;
            }

            if(IsPathRelative(relativePath))
            {
                // Example: "map.xml" with "C:\Maps" becomes "C:\Maps\map.xml".
                return Path.Combine(absoluteDirectory, relativePath);
            }

            return relativePath;
        }

        public static string AbsoluteToRelative(string pathToFile, string pathToDirectory)
        {
            // Example: "C:\Maps\map.xml" against "C:\Maps" gives "map.xml"; the comparison is
            // exact text, so "C:\Maps\" would not match.
            if(IsPathesToFilesAreEqual(pathToFile, pathToDirectory))
            {
                return Path.GetFileName(pathToFile);
            }

            if(IsPathRelative(pathToFile))
            {
                return Path.GetFileName(pathToFile);
            }

            return pathToFile;
        }

        public static string CutWasteXSLTPathPrefix(string fullPath, string pathToCut)
        {
            // The last segment is treated as a file name and dropped; a pathToCut with no '/'
            // leaves nothing, and fullPath comes back unchanged.
            var pathElements = pathToCut.Split('/').ToList();
            pathElements.RemoveAt(pathElements.Count - 1);

            if (pathElements.Count == 0)
            {
                return fullPath;
            }

            string pathForRemove = pathElements.Aggregate((a, b) => a + "/" + b);

            // Every occurrence of the folder text is removed, not only a leading one. Example:
            // pathToCut "a/b/t.xslt" and fullPath "a/b/d.xml" give "/d.xml", then "d.xml".
            string withNoWaste = fullPath.Replace(pathForRemove, string.Empty);

            if (withNoWaste.StartsWith("/"))
            {
                withNoWaste = withNoWaste.Remove(0, 1);
            }

            return withNoWaste;
        }


        private static bool IsPathesToFilesAreEqual(string pathToFile, string pathToDirectory)
        {
            if(Path.GetDirectoryName(pathToFile) == pathToDirectory)
            {
                return true;
            }

            return false;
        }
    }
}
