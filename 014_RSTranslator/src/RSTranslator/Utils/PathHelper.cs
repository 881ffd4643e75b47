/*
 * Static path helpers: one creates the missing parent folder of a file path, and the other builds
 * a slash-separated element path by walking up an XML node's parents until it reaches a node with
 * a given stop name.
 */
using System;
using System.IO;
using System.Xml;

namespace RSTranslator.Utils
{
    class PathHelper
    {
        public static void EnsurePathExists(string filePath)
        {
            var directoryName = Path.GetDirectoryName(filePath);
            // An empty directory name means a bare file name in the current folder, so nothing is
            // created.
            if (directoryName != null && (directoryName != String.Empty) && (!Directory.Exists(directoryName)))
                Directory.CreateDirectory(directoryName);
        }
        /// <summary>
        /// Example: in root/a/b/c with stop name "a", starting at c gives "b/c", and starting at a
        /// gives an empty string; if no ancestor has the stop name, the walk goes up to the
        /// XmlDocument and prepends "#document".
        /// </summary>
        public static string BuildXSLTPathForNode(XmlNode node, string nodeToStopXSLTPathBuildingName)
        {
            if (node.Name == nodeToStopXSLTPathBuildingName)
                return string.Empty;

            string path = node.Name;
            while (node.ParentNode != null)
            {
                if (node.ParentNode.Name == nodeToStopXSLTPathBuildingName)
                    break;

                path = string.Format("{0}/{1}", node.ParentNode.Name, path);
                node = node.ParentNode;
            }

            return path;
        }
    }
}
