/*
 * Builds a CODESYS gvl XML file whose interface CDATA holds a VAR_GLOBAL block, one AT-addressed
 * declaration per mapped parameter, and a closing END_VAR. The constructor loads or creates the
 * file and resets the block to VAR_GLOBAL. WritePath and WriteName set header elements, and
 * WriteVariable appends declarations. WriteEndVar closes the block, saves the file and raises
 * XmlCompleted. Declarations reach disk only through that final save.
 */
using System;
using System.Text;
using System.Xml;
using System.IO;
using System.Diagnostics;
using _3S.CoDeSys;
using DRAVEVIO.LegacyPLCNode.Properties;


namespace DRAVEVIO.LegacyPLCNode
{
    /// <summary>
    /// Class representing a GVL XML
    /// It is based on the CoDeSys XML format
    /// </summary>
    public class XmlGVLWrapperClass : AbstractXmlWrapperClass
    {
        private XmlDocument _doc;
        private XmlElement _interfaceElement;
        private XmlElement _pathElement;
        private XmlCDataSection _interfacedataSection;
        private XmlElement _nameElement;
        private XmlElement _flagsElement;
        private XmlElement _fileName;
        private XmlElement _fileTime;
        private XmlElement _expImp;
        private XmlCDataSection _fileNameDataSection;

        /// <summary>
        /// Consturctor
        /// </summary>
        public XmlGVLWrapperClass(string stContent, string stName, string stXmlFileName)
            :base(stContent, stXmlFileName, stName)
        {
            _doc = new XmlDocument();
            _stObjectName = stName;
            try
            {
                
                // An existing file is reused, and a load failure falls back to a new skeleton.
                // Either way, the lookups below take the first interface, path and name elements.
                if (File.Exists(_stXmlFileName))
                    _doc.Load(_stXmlFileName);
                else
                    WriteNewStructureToXmlDoc();
            }
            catch
            {
                WriteNewStructureToXmlDoc();
            }
            _interfaceElement = _doc.GetElementsByTagName("interface")[0] as XmlElement;
            _pathElement = _doc.GetElementsByTagName("path")[0] as XmlElement;
            _nameElement = _doc.GetElementsByTagName("name")[0] as XmlElement;
            _interfacedataSection = _interfaceElement.FirstChild as XmlCDataSection;
            // Any earlier declarations are discarded, so after construction the section holds just
            // VAR_GLOBAL.
            _interfacedataSection.Data = string.Empty;
            _interfacedataSection.AppendData("VAR_GLOBAL");

            Debug.Assert(_interfaceElement != null && _pathElement != null);
        }
        /// <summary>
        /// Writes the basic structure to the untilities XML document
        /// </summary>
        private void WriteNewStructureToXmlDoc()
        {
            // Writes the gvl skeleton: path, name, flags, and interface with an empty CDATA
            // section. Then it adds file-name with an empty CDATA section, file-time 0 and exp-imp
            // false. The skeleton is saved immediately.
            _doc.RemoveAll();
            string stEncoding = Encoding.Unicode.EncodingName;
            XmlDeclaration dec = _doc.CreateXmlDeclaration("1.0", stEncoding, string.Empty);
            _doc.AppendChild(dec);
            XmlElement gvlEle = _doc.CreateElement("gvl");
            _doc.AppendChild(gvlEle);
            _pathElement = _doc.CreateElement("path");
            _nameElement = _doc.CreateElement("name");
            _flagsElement = _doc.CreateElement("flags");
            _interfaceElement = _doc.CreateElement("interface");
            gvlEle.AppendChild(_pathElement);
            gvlEle.AppendChild(_nameElement);
            gvlEle.AppendChild(_flagsElement);
            gvlEle.AppendChild(_interfaceElement);
            _interfacedataSection = _doc.CreateCDataSection(string.Empty);
            _interfaceElement.AppendChild(_interfacedataSection);

            _fileName = _doc.CreateElement("file-name");
            _fileNameDataSection = _doc.CreateCDataSection(string.Empty);
            _fileName.AppendChild(_fileNameDataSection);
            _fileTime = _doc.CreateElement("file-time");
            _fileTime.InnerText = "0";
            _expImp = _doc.CreateElement("exp-imp");
            _expImp.InnerText = "false";
            gvlEle.AppendChild(_fileName);
            gvlEle.AppendChild(_fileTime);
            gvlEle.AppendChild(_expImp);
            _doc.Save(_stXmlFileName);
        }

        /// <summary>
        /// Writes the Path description into the XML object
        /// </summary>
        /// <param name="stPath">Description of the Path</param>
        public void WritePath(string stPath)
        {
            // Replaces any previous path text.
            _pathElement.InnerText = stPath;
        }

        /// <summary>
        /// Writes the Name of an verstecktes Interface into the XML object
        /// </summary>
        /// <param name="stName">Name of the verstecktes Interface</param>
        public void WriteName(string stName)
        {
            // Replaces the name element's text. The object name reported in XmlCompleted comes
            // from the constructor, not from this element.
            _nameElement.InnerText = stName;
        }

        /// <summary>
        /// Writes the definition on a single variable into the _interface-XmlElement
        /// </summary>
        /// <param name="para">Mapped parameter to be written</param>
        public void WriteVariable(MappedParameter para )
        {
            try
            {
                string bsType = string.Empty;
                // BIT is written as BOOL; every other base type passes through unchanged.
                if (para.BaseType == "BIT")
                    bsType = "BOOL";
                else
                    bsType = para.BaseType;

                // For example, VarName Valve1, Adress %QX0.0, BaseType BIT and a comment give a
                // new tab-indented line: Valve1 AT %QX0.0 : BOOL; followed by a tab and the
                // comment.
                String data = "\n\t" + para.VarName + " AT " + para.Adress + " : " + bsType + ";\t" + para.Comment;
                // Union parameters are still listed, but wrapped with the ERR_UnionType text in an
                // IEC (* *) comment, so they declare nothing.
                if (para.IsUnion)
                    data = "\n(*" + data + " " + Resources.ERR_UnionType + "\n*)";
                _interfacedataSection.AppendData(data);
            }
            catch
            {
                // Any failure is rethrown as a plain Exception without the original message.
                // SendVariablesToV23 catches it and returns false.
                throw new Exception();
            }

        }

        /// <summary>
        /// Writes all saved XML-stuff into the file
        /// </summary>
        public void WriteEndVar()
        {
            // Must be the last call, because it is the step that saves the appended declarations
            // and raises XmlCompleted.
            _interfacedataSection.AppendData("\n END_VAR");
            _doc.Save(_stXmlFileName);
            OnXmlCompleted(new XmlCompletedArgs(_stXmlFileName,_stObjectName));
        }
    }
}
