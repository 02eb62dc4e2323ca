/*
 * Models an EtherCAT connector that owns two user-defined parameters, with IDs 1 and 2.
 * GetEtherCATStream selects this connector's device in a structured view and runs a command that
 * writes a temporary XML file. It then opens that file for reading and deselects the node, whether
 * or not the command succeeded. GetFileSizeParameter looks up parameter 2, and GetParameterSorted
 * orders the shared parameter list by ID.
 */
using System;
using System.Collections.Generic;
using System.IO;

using _3S.CoDeSys.Core;
using PELTELOR.ElreVia.LegacyHelper;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.Core.Commands;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;
using static _3S.CoDeSys.Core.SystemInstances;

namespace DRAVEVIO.LegacyPLCNode
{
    public class IoEtherCatConnector : IoConfigConnector
    {
        /// <summary>
        /// The base constructor gets an empty string, and UpdateParameters below does nothing, so
        /// these two parameters stay as built here.
        /// </summary>
        public IoEtherCatConnector(IConnector5 connector, int nConnectorIndex, IConnector parent) : base(connector, nConnectorIndex ,parent, string.Empty)
        {

            //create first parameter
            IoConfigParameterEtherCat param1 = new IoConfigParameterEtherCat(this, 1);
            param1.Flag = Flags.eCg_IoPm_UserDefined;
            //second parameter
            IoConfigParameterEtherCat param2 = new IoConfigParameterEtherCat(this, 2);
            param2.Flag = Flags.eCg_IoPm_UserDefined;

            // Added in ID order 1 then 2, which GetParameterSorted would also produce.
            _parameters.AddRange(new IoConfigParameterEtherCat[] { param1, param2 });
        }
        public FileStream GetEtherCATStream()
        {
            Guid guidCommand = new Guid("4F4611EE-4A7F-4d83-B59B-AD0469B2E32B");
            Guid cedView = new Guid("{D9B2B2CC-EA99-4c3b-AA42-1E5C49E65B84}");

            FileInfo fiEtherCAT = null;
            ISVNode svnOldSelection = null;
            FileStream stream = null;

            try
            {
                // The device's GUID is the key used to find its node in the view.
                Guid devGuid = ((IConnector)_connector).GetDeviceObject().MetaObject.ObjectGuid;

                //First select the device object in cedview
                int iProjectHandle = SystemInstances.Engine.Projects.PrimaryProject.Handle;
                IStructuredView structView = ObjectMgr.GetStructuredView(iProjectHandle, cedView);
                System.Diagnostics.Debug.Assert(structView != null);
                svnOldSelection = structView.GetNode(devGuid);
                SystemInstances.Engine.Projects.PrimaryProject.SelectSVNode(svnOldSelection, false);
                
                //Now execute your command
                IStandardCommand commandForXmlFile = (IStandardCommand)ComponentManager.Singleton.CreateInstance(guidCommand);
                // If the component manager yields null, no command runs and the method returns
                // null.
                if (commandForXmlFile != null)
                {
                    string[] args = new string[1];
                    args[0] = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "EtherCatTmp.xml");
                    // The temp path is the command's only argument, and the file is opened only
                    // after the command returns; OpenRead throws FileNotFoundException if no file
                    // was written.
                    commandForXmlFile.ExecuteBatch(args);
                    fiEtherCAT = new FileInfo(args[0]);
                    stream = fiEtherCAT.OpenRead();
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                //Deselect device object in cedview
                SystemInstances.Engine.Projects.PrimaryProject.DeselectSVNode(svnOldSelection);
            }
            

            // The open FileStream goes to the caller, who must close it.
            return stream;
        }

        public IoConfigParameterEtherCat GetFileSizeParameter()
        {
            foreach (IoConfigParameterEtherCat param in _parameters)
            {
                // Returns the first parameter whose ID is 2, or null when none is in the list.
                if (param.ID == 2)
                    return param;
            }
            return null;
        }

        public override void UpdateParameters(IConnector5 connector, string stPath)
        {
        }

        public override System.Collections.Generic.List<IIoConfigParameter> GetParameterSorted()
        {
            ParameterSort paramSort = new ParameterSort();
            // Sorts _parameters in place and returns that same list, so later readers of
            // _parameters also see the sorted order; List.Sort is unstable, so equal IDs may swap.
            _parameters.Sort(paramSort);
            return _parameters;

        }
        private class ParameterSort : IComparer<IIoConfigParameter>
        {
            public int Compare(IIoConfigParameter x, IIoConfigParameter y)
            {
                // Orders ascending by ID; for example, IDs 2 and 1 give 1 here, which puts 1
                // first.
                if (x.ID < y.ID)
                    return -1;
                if (x.ID > y.ID)
                    return 1;
                return 0;
            }
        }
    }
}
