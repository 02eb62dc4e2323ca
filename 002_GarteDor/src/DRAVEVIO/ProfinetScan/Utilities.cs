/*
 * Works on the primary project's device tree: it finds the selected device, climbs from any object
 * to its top-level ancestor, and stores or reads byte arrays as custom items on that top-level
 * device. SaveCustomItem and LoadCustomItem form a pair. Save removes items with the given name
 * and adds one holding the bytes as Base64 inside an element of that name. Load decodes the first
 * item found under the name. IsV23ProjectRunning inspects the children of the first selected node,
 * and GetChildConnector picks a device's child-role connector. No state is kept between calls;
 * everything is read from the project each time.
 */
using System;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.Core.Objects;
using static _3S.CoDeSys.Core.SystemInstances;
using _3S.CoDeSys.Core;
using PELTELOR.ElreVia.GarnoRen;
using System.Xml;

namespace DRAVEVIO.ProfinetScan
{
    class Utilities
    {

        /// <summary>
        /// Read the currently selected object.
        /// If no proper device is selected null is returned.
        /// </summary>
        public static IMetaObject GetCurrentDevice()
        {
            // Only the first selected node is checked, so a selection whose first node is not a
            // device object gives null even when later nodes are devices.
            if (Engine.Projects.PrimaryProject != null && Engine.Projects.PrimaryProject.SelectedSVNodes != null)
            {
                ISVNode[] sel = Engine.Projects.PrimaryProject.SelectedSVNodes;
                if (sel.Length > 0)
                {
                    ISVNode sv = sel[0];
                    if (sv != null)
                    {
                        IMetaObject dev = sv.GetObjectToRead();
                        if (dev.Object is IDeviceObject)
                            return dev;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Climbs ParentObjectGuid links until one is Guid.Empty and returns that top-level object;
        /// for a module under a coupler under a PLC this takes two parent reads. Returns null when
        /// no primary project is open.
        /// </summary>
        public static IMetaObject GetPlcObjectFromGuid(Guid deviceGuid)
        {
            if (Engine.Projects.PrimaryProject == null)
                return null;
            // get the device object for this proxy
            IMetaObject mo = ObjectMgr.GetObjectToRead(Engine.Projects.PrimaryProject.Handle, deviceGuid);
            while (mo.ParentObjectGuid != System.Guid.Empty)
            {
                mo = ObjectMgr.GetObjectToRead(Engine.Projects.PrimaryProject.Handle, mo.ParentObjectGuid);
            }
            
            return mo;
        }

        /// <summary>
        /// Saves the specified byte-array as a custom item of the PLC device of the specified object.
        /// </summary>
        public static void SaveCustomItem(string element, byte[] byteArray, Guid g)
        {
            // target of storage of wizard has to be device object, not the root, tree-extensions are forbidden
            IMetaObject ei = ObjectMgr.GetObjectToModify(GetPlcObjectFromGuid(g));

            ICustomItemList2 list = (ei.Object as IDeviceObject).CustomItems as ICustomItemList2;
            if (list != null)
            {
                // delete older items
                int[] found = list.FindCustomItems(element);
                // Removing from the end of found first means that, when found is ascending, the
                // earlier indexes still point at the same items after each removal.
                for (int i = found.Length - 1; i >= 0; --i)
                    list.RemoveAt(found[i]);

                // add new item
                string customItemXmlString = "<" + element + ">" + Convert.ToBase64String(byteArray) + "</" + element + ">";
                list.Add(customItemXmlString, 0);
            }
            // save symbol-configuration (even if no custom-item was saved)
            ObjectMgr.SetObject(ei, true, ei);
        }

        /// <summary>
        /// Loads the array of bytes from the configuration data located in the device of the specified device object.
        /// </summary>
        public static byte[] LoadCustomItem(string element, Guid g)
        {
            IMetaObject ei = GetPlcObjectFromGuid(g);

            IMetaObject meta = ObjectMgr.GetObjectToRead(Engine.Projects.PrimaryProject.Handle, ei.ObjectGuid);
            
            ICustomItemList2 list = (meta.Object as IDeviceObject).CustomItems as ICustomItemList2;

            byte[] byteArray = null;
            // byteArray stays null when the device has no ICustomItemList2 or no item carries the
            // element name.
            if (list != null)
            {
                int[] found = list.FindCustomItems(element);
                if (found.Length > 0)
                {
                    // first found one will be read
                    ICustomItem item = list[found[0]];
                    System.IO.StringReader sr = new System.IO.StringReader(item.Data);
                    System.Xml.XmlTextReader reader = new XmlTextReader(sr);
                    // DTD content is ignored and no resolver is set, so reading the item does not
                    // fetch external resources.
                    reader.DtdProcessing = DtdProcessing.Ignore;
                    reader.XmlResolver = null;
                    // ReadElementString throws XmlException when the item's root element is not
                    // named element, and FromBase64String throws FormatException on invalid text;
                    // neither is caught here.
                    string customItemBase64String = reader.ReadElementString(element);
                    byteArray = Convert.FromBase64String(customItemBase64String);
                }
            }
            return byteArray;
        }

        public static bool IsV23ProjectRunning()
        {
            int handle = Engine.Projects.PrimaryProject.Handle;
            // Uses the first selected node, so at least one node must be selected; returns false
            // when that node has no children.
            ISVNode[] childs = Engine.Projects.PrimaryProject.SelectedSVNodes[0].Children;
            if (childs == null)
                return false;

            foreach (ISVNode child in childs)
            {
                IMetaObjectStub metaStub = child.GetMetaObjectStub();
                ICoDeSysV23CommunicationObject v23Object = null;
                IMetaObject metaObj = null;
                // The stub's ObjectType is checked first so only children implementing
                // ICoDeSysV23CommunicationObject are fully loaded.
                if (typeof(ICoDeSysV23CommunicationObject).IsAssignableFrom(metaStub.ObjectType))
                {
                    metaObj = child.GetObjectToRead();
                    v23Object = metaObj.Object as ICoDeSysV23CommunicationObject;
                    // Returns true at the first child whose communication reports V2.3 running
                    // with that child's own project path.
                    if (v23Object.Communication.IsCoDeSysV23RunningWithProject(v23Object.ProjectInfo.V23ProjectPath))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first connector whose role is Child, or null when the device has none.
        /// </summary>
        internal static IConnector GetChildConnector(IDeviceObject device)
        {

            foreach (IConnector connector in device.Connectors)
            {
                if (connector.ConnectorRole == ConnectorRole.Child)
                {
                    return connector;
                }
            }

            return null;
        }
    }
}
