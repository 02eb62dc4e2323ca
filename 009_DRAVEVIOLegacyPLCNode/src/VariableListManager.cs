/*
 * Generates a global variable list of the mapped parameters, plus one struct type for each
 * parameter with struct components, and hands the XML files to the ICoDeSysV23Communication
 * object. SendVariablesToV23 feeds every mapped parameter to an XmlGVLWrapperClass and runs
 * CreateStructType for each one. The actual imports happen in the XmlCompleted handlers, which the
 * wrappers raise once their file is saved.
 */
using System;
using System.IO;

using PELTELOR.ElreVia.GarnoRen;

namespace DRAVEVIO.LegacyPLCNode
{
    internal class VariableListManager
    {
        private ICoDeSysV23Communication _communication;

        public VariableListManager(ICoDeSysV23Communication communication)
        {
            _communication = communication;
        }

        public bool SendVariablesToV23(V23ParameterCollection v23WithMappedParameters)
        {
            string stXmlFileName = string.Empty;
            try
            {
                // Fixed file name in the temp folder; an existing file there is loaded and reused
                // by the wrapper.
                stXmlFileName = Path.Combine(Path.GetTempPath(),"tmp.txt");
                // The object name is the collection's Path with _Module_Mapping appended. The
                // empty content means the base class writes nothing before the load.
                XmlGVLWrapperClass gvlWrapper = new XmlGVLWrapperClass(string.Empty, v23WithMappedParameters.Path + "_Module_Mapping", stXmlFileName);

                // For example, Path Folder\Sub\List gives the directory Folder\Sub, then
                // \Folder\Sub, and after the replace \/Folder\/Sub. A Path with no directory
                // yields \/.
                string stPath = Path.Combine(@"\", Path.GetDirectoryName(v23WithMappedParameters.Path));
                stPath = stPath.Replace(@"\", @"\/");
                gvlWrapper.WritePath(stPath);

                // Must be subscribed before WriteEndVar, which raises XmlCompleted and so triggers
                // the import.
                gvlWrapper.XmlCompleted += new XmlCompletedEventHandler(OnWrapperClassXmlCompleted);
                for (int i = 0; i < v23WithMappedParameters.Count; i++)
                {
                    V23Parameter para = v23WithMappedParameters[i];

                    foreach (MappedParameter mappedPara in para.GetMappedParameters())
                    {
                        gvlWrapper.WriteVariable(mappedPara);
                        // Each struct type is written and imported while the variable list is
                        // still being built.
                        CreateStructType(mappedPara);
                    }
                }

                gvlWrapper.WriteEndVar();
            }
            catch
            {
                // Any failure, including one from CreateStructType or from the list import
                // handler, turns into false. Struct types already imported stay in place.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Does nothing when the parameter has no struct components. Otherwise it deletes any
        /// existing DUT named after BaseType, ignoring failures, and writes a new one through
        /// XMLTypesWrapperClass, whose completion event imports it.
        /// </summary>
        private void CreateStructType(MappedParameter mappedParameter)
        {
            if (mappedParameter == null)
                throw new ArgumentNullException("mappedParameter == null");

            if (mappedParameter.StructComponent.Count == 0)
            {
                //there is no struct member so no complex struct was created
                return;
            }

            string stTempFile = mappedParameter.BaseType;
            try
            {
                _communication.DeleteObject(new V23Object(CoDeSysObjectType.DUT_OBJECT, stTempFile, string.Empty));
            }
            catch{}

            try
            {
                XMLTypesWrapperClass typeXMLWrapper = new XMLTypesWrapperClass(stTempFile, Path.Combine(Path.GetTempPath(), "TmpDut.xml"));
                typeXMLWrapper.XmlCompleted += new XmlCompletedEventHandler(OnTypeXMLCompleted);
                typeXMLWrapper.WriteComponents(stTempFile, mappedParameter);
            }
            finally
            {
                
            }
        }

        private void OnTypeXMLCompleted(object sender, XmlCompletedArgs e)
        {
            try
            {
                string stFileName = e.FileName;
                string stObjectName = e.ObjectName;
                // Import failures are swallowed here, so SendVariablesToV23 can still report
                // success.
                _communication.WriteObjectFile(CoDeSysObjectType.DUT_OBJECT, stObjectName, stFileName);
            }
            catch
            {
                return;
            }
        }

        void OnWrapperClassXmlCompleted(object sender, XmlCompletedArgs e)
        {
            // The generated file is deleted only when WriteObjectFile returns false; on success it
            // is left in the temp folder.
            FileInfo deleteFile = new FileInfo(e.FileName);

            StreamReader stream = deleteFile.OpenText();
            string temp = stream.ReadToEnd();
            stream.Close();

            bool result =  _communication.WriteObjectFile(CoDeSysObjectType.GVL_OBJECT, e.ObjectName, e.FileName);
            
            if (!result) 
                deleteFile.Delete();
        }

        /// <summary>
        /// Exceptions from the communication object become false.
        /// </summary>
        public bool SetTarget(string stDeviceId)
        {
            try
            {
                return _communication.SetTarget(stDeviceId);
            }
            catch { return false; }
        }
    }
}
