/*
 * Builds a CODESYS dut XML file declaring one struct type in a CDATA body of the form TYPE name :
 * STRUCT cmp0 : T0; ... END_STRUCT END_TYPE. It saves the file and raises XmlCompleted so a
 * listener can import it. The constructor loads an existing file or builds a fresh skeleton, and
 * WriteComponents writes the whole body in one call.
 */
using System.Xml;
using System.Diagnostics;
using DRAVEVIO.LegacyPLCNode.Properties;
using _3S.CoDeSys;

namespace DRAVEVIO.LegacyPLCNode
{
    public class XMLTypesWrapperClass : AbstractXmlWrapperClass
    {
        private XmlDocument _doc;
        private XmlElement _interfaceElement;
        private XmlElement _pathElement;
        private XmlElement _nameElement;
        private XmlElement _flagsElement;
        private XmlCDataSection _interfacedataSection;

        /// <summary>
        /// Constructor
        /// </summary>
        public XMLTypesWrapperClass(string stTypeListName, string stXmlFileName)
            : base(stXmlFileName, stXmlFileName, stTypeListName)
        {
            _doc = new XmlDocument();
            try
            {
                // When the load throws, a new skeleton is built in memory; it reaches disk only
                // through a later Save.
                _doc.Load(_stXmlFileName);
            }
            catch
            {
                WriteNewStructureToXmlDoc();
            }
            // The CDATA section is expected as the first child of the first interface element.
            _interfaceElement = _doc.GetElementsByTagName("interface")[0] as XmlElement;
            _interfacedataSection = _interfaceElement.FirstChild as XmlCDataSection;
            _interfacedataSection.RemoveAll();

            Debug.Assert(_interfaceElement != null);
        }

        /// <summary>
        /// Writes the basic structure to the untilities XML document
        /// </summary>
        private void WriteNewStructureToXmlDoc()
        {
            // Resets the document to a declaration plus a dut root holding path, name, flags and
            // interface, with an empty CDATA section under interface. Unlike the GVL variant,
            // nothing is saved here.
            _doc.RemoveAll();
            XmlDeclaration dec = _doc.CreateXmlDeclaration("1.0", "ISO-8859-1", string.Empty);
            _doc.AppendChild(dec);
            XmlElement gvlEle = _doc.CreateElement("dut");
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
        }

        public void WriteComponents(string stTypeName, MappedParameter parameter)
        {
            try
            {
                // For example, type MyT with components INT and BOOL gives TYPE MyT :, then
                // STRUCT, then cmp0 : INT; and cmp1 : BOOL; on separate tab-indented lines,
                // followed by END_STRUCT and END_TYPE.
                _interfacedataSection.AppendData("TYPE " + stTypeName + " :\n");
                _interfacedataSection.AppendData("STRUCT");

                int nCounter = 0;
                foreach (string component in parameter.StructComponent)
                {
                    _interfacedataSection.AppendData("\n\t" + "cmp" + nCounter + " : " + component + ";");
                    nCounter++;
                }
            }
            finally
            {
                // Runs even when appending a component throws. The closing keywords are still
                // written, the file saved and XmlCompleted raised before the exception propagates.
                _interfacedataSection.AppendData("\nEND_STRUCT");
                _interfacedataSection.AppendData("\nEND_TYPE");
                _doc.Save(_stXmlFileName);
                OnXmlCompleted(new XmlCompletedArgs(_stXmlFileName, _stObjectName));
            }
        }

        public void WritePath(string stPath)
        {
            _pathElement.InnerText = stPath;
        }

        public void WriteEndVar()
        {
            // Appends END_VAR and saves without raising XmlCompleted.
            _interfacedataSection.AppendData("\n END_VAR");
            _doc.Save(_stXmlFileName);
        }
    }
}
