/*
 * Finds which data column holds a record's unique position ID, and keeps a set of position names
 * already seen. GetUniquePositionFieldIndex scans a field map's custom buckets and looks up the
 * matching value node in the caller's index dictionary. The register and check methods share one
 * name set for the manager's lifetime.
 */
using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace RSTranslator
{
    namespace src.UniquePositions
    {
        public class UniquePositionsManager
        {
            const string CUSTOM_BUCKETS_LIST_XSLT = "./customBucketList/customBucket";
            const string CUSTOM_DIMENSION_NODE_XSLT = "./customDimensionName";
            const string CUSTOM_BUCKET_VALUE_XSLT = "./customBucketValue";
            /// <summary>
            /// The match text includes the double-quote characters, so a dimension's inner text
            /// must be "uniquePositionID" with its quotes; case is ignored on both sides.
            /// </summary>
            const string UNIQUE_POSITION_ID_NODE_NAME = "\"uniquePositionID\"";
            HashSet<string> uniquePositionNames;

            public UniquePositionsManager() 
            {
                uniquePositionNames = new HashSet<string>();
            }

            public bool GetUniquePositionFieldIndex(XmlNode fieldMapNode, Dictionary<XmlNode, int> dataIndices, ref int uniquePositionFieldIndex)
            {
                XmlNodeList fieldIDNodeList = fieldMapNode.SelectNodes(CUSTOM_BUCKETS_LIST_XSLT);
                
                foreach (XmlNode customBucketNode in fieldIDNodeList) {

                    XmlNode customDimensionNode = customBucketNode.SelectSingleNode(CUSTOM_DIMENSION_NODE_XSLT);
                    XmlNode customBucketValueNode = customBucketNode.SelectSingleNode(CUSTOM_BUCKET_VALUE_XSLT);

                    if (customDimensionNode != null && customBucketValueNode != null
                        && customDimensionNode.InnerText.ToLower() == UNIQUE_POSITION_ID_NODE_NAME.ToLower()) {

                        // Position ID might not present in translated record, which is OK. Let's not throw exception here.
                        if (string.IsNullOrEmpty(customBucketValueNode.InnerText)) {
                            return false;
                        }

                        // The lookup key is the value node itself, so the caller must build the
                        // dictionary from these same XmlNode objects.
                        if (!dataIndices.TryGetValue(customBucketValueNode, out uniquePositionFieldIndex))
                        {
                            throw new InvalidDataException("Unable to look for Unique Position data index!");
                        }

                        // Only the first matching bucket counts; any later ones are not checked.
                        return true;
                    }
                }

                return false;
            }

            internal bool IsPositionNameRegistered(string positionNameToCheck) {
                return uniquePositionNames.Contains(positionNameToCheck);
            }

            internal void RegisterUniquePositionName(string positionName) {
                // Names compare case-sensitively, and registering a name again leaves the set
                // unchanged.
                if (!IsPositionNameRegistered(positionName)) {
                    uniquePositionNames.Add(positionName);
                }
            }
        }
    }
}
