using System.Collections;
using System.Collections.Generic;
using SOLRETOR.Data.Enums;

namespace RSTranslator.Output
{
    /// <summary>
    /// Class represents data source for XML Layer Data Merger.
    /// </summary>
    internal class MergeDataSource : IEnumerable
    {
        /// <summary>
        /// Dictionary which stores Path for XMLFile created for specified 
        /// layer type.
        /// </summary>
        private Dictionary<LayerType, string> pathDic = new Dictionary<LayerType, string>();
        
        /// <summary>
        /// Adds XMLFile path for layer type.
        /// </summary>
        /// <param name="layerType"> Layer type.</param>
        /// <param name="path"> Path to XMLFile.</param>
        public void AddXmlFilePathForLayerType(LayerType layerType, string path)
        {
            // Each layer can be added only once, because a duplicate key throws.
            pathDic.Add(layerType, path);
        }

        /// <summary>
        /// Gets XMLFile path by layer type.
        /// </summary>
        /// <param name="type">Layer type for that XMLFile path created.</param>
        /// <returns>path to XMLFile.</returns>
        public string GetXmlFilePathByLayerType(LayerType type)
        {
            return pathDic[type];
        }

        #region Implementation of IEnumerable

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>
        /// An <see cref="T:System.Collections.IEnumerator"/> object that can be used to iterate through the collection.
        /// </returns>
        /// <filterpriority>2</filterpriority>
        IEnumerator IEnumerable.GetEnumerator()
        {
            // Yields KeyValuePair<LayerType, string> items in dictionary order, and
            // OutputFileMerger casts to that type.
            return pathDic.GetEnumerator();
        }

        #endregion
    }
}
