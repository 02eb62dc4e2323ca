/*
 * Base class for the XML writers that build CODESYS object files. The constructor records the
 * target file and the object name, and writes the initial content to the file when there is any.
 * Subclasses raise XmlCompleted through OnXmlCompleted once their document is saved, so a listener
 * can import it.
 */
using System;
using System.Text;
using System.IO;
using DRAVEVIO.LegacyPLCNode.Properties;
using _3S.CoDeSys;

namespace DRAVEVIO.LegacyPLCNode
{
    public abstract class AbstractXmlWrapperClass
    {
        public event XmlCompletedEventHandler XmlCompleted;

        public AbstractXmlWrapperClass(string stXmlContent, string stXmlFileName, string stObjectName)
        {
            _stObjectName = stObjectName;

            _stXmlFileName = stXmlFileName;

            if (stXmlContent != string.Empty)
                WriteXmlTmpFile(stXmlContent);
        }

        private void WriteXmlTmpFile(string stTemp)
        {
            StreamWriter file = null;
            try
            {
                // Overwrites any existing file, because append is false, and uses windows-1252.
                // Only opening the file is guarded, and a failure there surfaces as a plain
                // Exception carrying Resources.FileError.
                file = new StreamWriter(_stXmlFileName, false, System.Text.Encoding.GetEncoding("windows-1252"));
            }
            catch
            {
                throw new Exception(Resources.FileError);
            }
            file.WriteLine(stTemp);
            file.Close();
        }

        protected virtual void OnXmlCompleted(XmlCompletedArgs e)
        {
            if (XmlCompleted != null)
                XmlCompleted(this, e);
        }

        protected string _stXmlFileName;
        protected string _stObjectName;
    }
}
