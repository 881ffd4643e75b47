/*
 * Holds an XML document in memory, loaded from an existing file or created with a declaration and
 * a named root, and saves it back to the file name. Elements are looked up by tag name at any
 * depth, and XML fragments are appended under a slash-separated path that is created when missing.
 * Appending marks the document changed, and Dispose saves it, overwriting the file, only in that
 * case.
 */
using System.Xml;
using System.IO;

namespace XmlHelper
{

    public class StorageController : System.IDisposable
    {
        private XmlDocument _xmlDoc = null;
        private string _fileName;
        private bool changed;

        #region Properties

        public string FileName { 
            get { return _fileName; }
            set { _fileName = value; }
         }

        #endregion

        // Constructors
        #region Constructors
        
        /// <summary> Constructs a file handle given the file name </summary>
        public StorageController(string fileName)
        {
            changed = false;
            _fileName = fileName;

            FileStream fileStream = null;

            //try to open the file as if it's a normal XML file
            try
            {
                fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                _xmlDoc = new XmlDocument();
                _xmlDoc.Load(fileStream);
                fileStream.Close();
            }
            catch (System.Exception ex)
            {
                // On an XmlException the stream is closed and the document reset before
                // rethrowing; every exception, parse or I/O, reaches the caller, so no instance
                // comes from an unreadable file.
                if (ex is XmlException)
                {
                    if (fileStream != null) fileStream.Close();

                    _xmlDoc = null;
                }

                throw;
            }

        }        
        
        /// <summary>
        /// Nothing touches the disk here, and changed stays false, so Dispose writes nothing until
        /// a section is added; call Flush to save a document with just an empty root.
        /// </summary>
        public StorageController(string fileNameToCreate, string rootElementName)
        {
            _fileName = fileNameToCreate;
            _xmlDoc = new XmlDocument();

            XmlElement root = _xmlDoc.CreateElement(rootElementName);
                               
            _xmlDoc.AppendChild(_xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null));
            _xmlDoc.AppendChild(root);
        }


       
        #endregion Constructors

        public bool isSectionExist(string sectionName)
        {
            bool result = false;
            if (_xmlDoc != null)
            {
                // Matches by tag name at any depth, not by path; without a document it answers
                // false.
                result = (_xmlDoc.GetElementsByTagName(sectionName).Count > 0);
            }
            return result;
        }

        public void Flush()
        {

            if (_xmlDoc == null)
                throw (new System.NullReferenceException());

            // FileMode.Create truncates an existing file, so the saved document fully replaces its
            // earlier content.
            FileStream fileStream = new FileStream(_fileName, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite, FileShare.ReadWrite);
            _xmlDoc.Save(fileStream);
            fileStream.Close(); 
        }
        
        
        public string GetSectionValue(string sectionName, bool isRawDataNeeded)
        {
            string result = null;
            if (isSectionExist(sectionName))
            {
                System.Xml.XmlNodeList docNodes = _xmlDoc.GetElementsByTagName(sectionName);
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                // Every element with this tag contributes, each followed by a newline: two
                // <a>x</a> elements give x, newline, x, newline, or the full <a>x</a> markup when
                // raw data is asked for. Empty results are skipped, so a match can yield an empty
                // string, while no match yields null.
                for (int i = 0; i < docNodes.Count; i++)
                {
                    string xml = isRawDataNeeded ? docNodes[i].OuterXml : docNodes[i].InnerXml;
                    if (!string.IsNullOrEmpty(xml))
                    {
                        sb.AppendLine(xml);
                    }
                }

                result = sb.ToString();
            }
            return result;
        }


        public void AddSectionValue(string sectionValue)
        {
            // The root's own name, used as an XPath, selects the root element from the document
            // node, so the fragment lands directly under the root.
            this.SetSectionValue(_xmlDoc.DocumentElement.Name, sectionValue);
            changed = true;
        }

        /// <summary>
        /// place new element to xml structure after last element in placeToInsert path
        /// in case if there is no such path , new tree will be created in parent element
        /// /Configuration/NUnit/Configurations/Configuration
        /// if path is empty sectionValue will be added to root of xml
        /// </summary>
        /// <param name="placeToInsert">path where to place sectionValue</param>
        /// <param name="sectionValue">sectionValue to insert</param>
        public void SetSectionValue(string placeToInsert, string sectionValue)
        {
            // Set before any parsing, so even a call with a malformed fragment leaves the document
            // marked for saving on Dispose.
            changed = true;
            XmlElement xRoot = _xmlDoc.DocumentElement; 

            // path can be not empty
            if (!string.IsNullOrEmpty(placeToInsert))
            {
                
                XmlNode parentNode = _xmlDoc.SelectSingleNode(placeToInsert);
                // path can be long that has to be created
                string check = "/";
                if (parentNode == null)
                {
                    // Builds absolute prefixes step by step: for /Configuration/NUnit with root
                    // Configuration and no NUnit, /Configuration is found and becomes the parent,
                    // then /Configuration/NUnit is missing, so NUnit is created under it and
                    // becomes the new parent.
                    string[] sections = placeToInsert.Split('/'); // "/SectionName/NodeName/section2/section4"
                    foreach (string section in sections)
                    {
                        // add node from path
                        if (!string.IsNullOrEmpty(section))
                        {
                            XmlNode checkNode = _xmlDoc.SelectSingleNode(check += section);

                            if (checkNode != null)
                            {
                                xRoot = checkNode as XmlElement;
                            }
                            else
                            {
                                XmlElement xEle = _xmlDoc.CreateElement(section);

                                xRoot.AppendChild(xEle);
                                xRoot = xEle;
                            }
                            check += "/";
                        }
                    }
                }
                else
                {
                    xRoot = parentNode as XmlElement;
                }
            }

            // node with child sections
            XmlDocumentFragment xfrag = _xmlDoc.CreateDocumentFragment();
            // Parsed as an XML fragment, so the value may hold several sibling nodes; malformed
            // text throws XmlException here.
            xfrag.InnerXml = sectionValue;

            xRoot.AppendChild(xfrag); 
            
        }
        #region IDisposable Members
        
        public void Dispose()
        {
            if (changed == true)
                this.Flush();
        }

        #endregion

        private bool IsGZipHeader(FileStream fileStream)
        {
            fileStream.Seek(0, SeekOrigin.Begin);

            // Short-circuits, so a file whose first byte differs reads no second byte; the
            // position is rewound either way.
            bool result = fileStream.Length >= 2 &&
                fileStream.ReadByte() == 0x1f && // ID1
                fileStream.ReadByte() == 0x8b; // ID2

            fileStream.Seek(0, SeekOrigin.Begin);

            return result;
        }
    }
}
