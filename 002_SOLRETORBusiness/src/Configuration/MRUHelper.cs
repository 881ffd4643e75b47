/*
 * Keeps a most-recently-used list of project paths, newest first, capped at MaxRecentProjectsCount
 * (5 unless changed). InitFromXMLNode replaces the list from the first RecentProjects element of a
 * document, keeping only paths whose files exist. SaveToXMLNode removes that element and returns a
 * new one that is not yet in the document. Add and Remove edit the list in between.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace SOLRETOR.Business.Configuration
{
    public class MRUHelper
    {
        #region Private constant values

        private const int RECENT_PROJECTS_NUMBER = 5;
        private const string RECENT_PROJECTS_PATH = "ProjectPath";

        private const string RECENT_PROJECTS_SECTION_NAME = "RecentProjects";

        #endregion


        public List<string> RecentProjects { get; private set; }
        public Int32 MaxRecentProjectsCount { get; set; }

        public MRUHelper()
        {
            RecentProjects = new List<string>();
            MaxRecentProjectsCount = RECENT_PROJECTS_NUMBER;
        }

        /// <summary>
        /// Initilize MRU from XMLNode.
        /// </summary>
        /// <param name="xmlDock">XmlDocument to gather data from</param>
        public void InitFromXMLNode(XmlDocument xmlDock)
        {
            XmlNodeList elements = xmlDock.GetElementsByTagName(RECENT_PROJECTS_SECTION_NAME);
            
            // With no RecentProjects section the current list is left untouched rather than
            // cleared.
            if (elements.Count == 0)
                return;
            
            XmlNode table = elements[0];

            RecentProjects.Clear();
            for (int i = 0; i < table.ChildNodes.Count; i++)
            {
                string path = table.ChildNodes[i].InnerText;
                // The limit is tested against the child index, not the list size: with the limit 5
                // and the third stored path missing, only four paths load and the sixth child is
                // never considered.
                if (File.Exists(path) && i < MaxRecentProjectsCount)
                {
                    RecentProjects.Add(path);
                }
            }
        }

        /// <summary>
        /// Saves MRU to XMLNode.
        /// </summary>
        /// <param name="xmlDoc">XmlDocument to save data to</param>
        public XmlNode SaveToXMLNode(XmlDocument xmlDoc)
        {
            XmlNodeList elements = xmlDoc.GetElementsByTagName(RECENT_PROJECTS_SECTION_NAME);
            // remove old table
            if (elements.Count != 0)
                elements[0].ParentNode.RemoveChild(elements[0]);

            // create new element
            XmlElement table = xmlDoc.CreateElement(RECENT_PROJECTS_SECTION_NAME);
            // add all entries
            foreach (string path in RecentProjects)
            {
                XmlElement entry = xmlDoc.CreateElement(RECENT_PROJECTS_PATH);
                entry.InnerText = path;
                table.AppendChild(entry);
            }

            // The returned element is not attached to xmlDoc; the caller must append it, since the
            // old section has already been removed.
            return table;
        }

        /// <summary>
        /// Moves an existing path to the front instead of duplicating it; when the list is full,
        /// the last (oldest) entry is dropped before inserting at index 0. With 5 of 5 entries,
        /// re-adding an existing one keeps 5 and drops nothing, while a new path pushes out the
        /// fifth.
        /// </summary>
        public void Add(string path)
        {
            if (RecentProjects.Contains(path)) // remove if it's already in MRU
            {
                RecentProjects.Remove(path);
            }
            // Remove last item from MRU if its size exceeded number of maximum elements
            if (RecentProjects.Count >= MaxRecentProjectsCount)
            {
                RecentProjects.RemoveAt(RecentProjects.Count - 1);
            }
            RecentProjects.Insert(0, path);
        }

        public void Remove(string path)
        {
            if (RecentProjects.Contains(path))
            {
                RecentProjects.Remove(path);
            }
        }
    }

   
}
