/*
 * Event data for XmlCompleted: the path of the saved XML file and the name of the CODESYS object
 * it should become, both fixed at construction.
 */
using System;

namespace DRAVEVIO.LegacyPLCNode
{
    public class XmlCompletedArgs : EventArgs
    {
        private string _stFileName;
        private string _stObjectName;

        public XmlCompletedArgs(string stFileName, string stObjectName)
        {
            _stFileName = stFileName;
            _stObjectName = stObjectName;
        }

        public string FileName
        {
            get
            {
                return _stFileName;
            }
        }

        public string ObjectName
        {
            get
            {
                return _stObjectName;
            }
        }


    }
}
