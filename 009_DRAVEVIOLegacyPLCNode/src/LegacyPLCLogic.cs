/*
 * Represents a tree node that sits under a device and carries a stored V2.3 project as bytes,
 * together with project and legacy information, a communication object and a validity flag that
 * are persisted with it. The constructor picks up the legacy helper and the V2.3 communication
 * object from system instances when they are registered. LegacyOutOfDate compares the stored
 * legacy information with a fresh snapshot taken from the V2.3 project's directory.
 * CreateConfiguration reads the parent device, then GetConfiguration walks its I/O module tree
 * depth-first and adds one connector entry per visited module, each with a path built from module
 * names and coupler prefixes. MetaObject must be set before CreateConfiguration or DeviceName can
 * resolve the parent.
 */
using System;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Commands;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Messages;
using _3S.CoDeSys.Core.Objects;
using static _3S.CoDeSys.Core.SystemInstances;
using PELTELOR.ElreVia.GarnoRen;
using _3S.CoDeSys.DeviceObject;
using PELTELOR.ElreVia.LegacyHelper;
using _3S.CoDeSys.PlcLogicObject;

namespace DRAVEVIO.LegacyPLCNode
{
	#region class LegacyPLCLogic

	/// <summary>
	/// Represents a LegacyPLCLogic node in the CoDeSys V3 tree.
	/// </summary>
	[TypeGuid("{A505BC01-33FE-42b0-8D26-8D1BEB4E03D4}")]
	public class LegacyPLCLogic : GenericObject2, ICoDeSysV23CommunicationObject, IPlcLogicObject
	{
		/// <summary>
		/// Kept as a string, not a number, and shared within the assembly.
		/// </summary>
		internal static string DRAVEVIO_VENDORID = "1020";

		/// <summary>
		/// Returned unchanged by Safety, so this node always reports itself as not safety related.
		/// </summary>
		const bool _bSafety = false;

		/// <summary>
		/// Returned unchanged by ShowMessageConfigNotUpToDate.
		/// </summary>
		const bool _bShowMessageConfigNotUpToDate = true;

		#region class CouplerModuleType

		/// <summary>
		/// Module types of the coupler modules.
		/// </summary>
		internal static class CouplerModuleType
		{
			#region constants

			// Coupler Module modulType
			internal const int Internal = 35100;
			/// <summary>
			/// Together with Internal these are the five module types that GetCurrentDeviceName
			/// turns into path prefixes, from 0_ for Internal up to 4_ for External4; any other
			/// type gets no prefix.
			/// </summary>
			internal const int External1 = 35101;
			internal const int External2 = 35102;
			internal const int External3 = 35103;
			internal const int External4 = 35104;

			#endregion
		}

		#endregion

        /// <summary>
        /// Checks if the current configuration in ProjectInfo is the same as the one used during the last Configuration creation.
        /// </summary>
        public bool LegacyOutOfDate
        {
            // A missing stored snapshot counts as out of date; otherwise a new snapshot is
            // refreshed from the folder that holds the V2.3 project and compared with the stored
            // one.
            get
            {
                if (_legacyInfo == null)
                    return true;
                else
                {
                    LegacyInformation legacyInfo = new LegacyInformation();
                    // Only the directory part of V23ProjectPath is used, so the snapshot covers
                    // the project's folder rather than the single file.
                    legacyInfo.Refresh(Path.GetDirectoryName(_projectInfo.V23ProjectPath));
                    return !_legacyInfo.IsEqual(legacyInfo);
                }
            }
        }


        public bool Safety
        {
            get 
            { 
                return _bSafety; 
            }
        }

        public bool ShowMessageConfigNotUpToDate
        {
            get
            {
                return _bShowMessageConfigNotUpToDate;
            }
        }

        /// <summary>
        /// Fixed identifier returned by CreateConfigCommandGuid; the same value is shared by all
        /// instances.
        /// </summary>
        private static Guid _bCreateConfigCommandGuid = new Guid("{A765CF96-ABC1-45b7-BEAC-0C18DFD224AB}"); 
        public Guid CreateConfigCommandGuid
        {
            get { return _bCreateConfigCommandGuid; }
        }

		#region fields

		/// <summary>
		/// Stays null when no legacy helper manager is registered as a system instance.
		/// </summary>
		ILegacyHelper _helper = null;

		/// <summary>
		/// Set from outside through MetaObject; CreateConfiguration and DeviceName use it to locate
		/// the parent device.
		/// </summary>
		IMetaObject _metaObject = null;

        /// <summary>
        /// Replaced by a new empty list at the start of each CreateConfiguration call.
        /// </summary>
        ArrayList _allParameterContainer = new ArrayList();

		/// <summary>
		/// Persisted under the given key; when the object is duplicated it is copied through its
		/// property setter.
		/// </summary>
		[DefaultSerialization("ConfigurationIsValid"), DefaultDuplication(DuplicationMethod.Setter)]
		bool _bConfigurationIsValid = true; 

		/// <summary>
		/// Persisted; duplication uses a memberwise clone of the object.
		/// </summary>
		[DefaultSerialization("CreateConfigLegacyInfo"), DefaultDuplication(DuplicationMethod.MemberwiseClone)]
		LegacyInformation _createConfigLegacyInfo = new LegacyInformation();

		/// <summary>
		/// The stored snapshot that LegacyOutOfDate compares against; a null value makes the node
		/// report out of date.
		/// </summary>
		[DefaultSerialization("LegacyInfo"), DefaultDuplication(DuplicationMethod.MemberwiseClone)]
		LegacyInformation _legacyInfo = new LegacyInformation();

		/// <summary>
		/// Filled by the constructor from the communication manager, or left null if that manager
		/// is not available.
		/// </summary>
		[DefaultSerialization("Communication"), DefaultDuplication(DuplicationMethod.MemberwiseClone)]
		ICoDeSysV23Communication _communication = null;

		[DefaultSerialization("ProjectInfo"), DefaultDuplication(DuplicationMethod.MemberwiseClone)]
		ProjectInformation _projectInfo = new ProjectInformation();

		/// <summary>
		/// Starts as an empty array, not null, so V23Project has a value before any project is
		/// assigned.
		/// </summary>
		[DefaultSerialization("V23Project"), DefaultDuplication(DuplicationMethod.Setter)]
		byte[] _abyV23Project = new byte[0];

		#endregion

		#region construction

        /// <summary>
        /// Creates an empty PlcLogicObject instance.
        /// </summary>
        public LegacyPLCLogic()
        {
            // Each system instance is fetched only after checking that it is available, so a
            // missing component leaves the field null instead of throwing.
            ILegacyHelperManager legacyMgr = null;
            if (ComponentManager.Singleton.InstanceFactory.IsSystemInstanceAvailable(typeof(ILegacyHelperManager).FullName))
                legacyMgr = (ILegacyHelperManager)ComponentManager.Singleton.InstanceFactory.GetSystemInstance(typeof(ILegacyHelperManager).FullName);
            if (legacyMgr != null)
                _helper = legacyMgr.Helper;

            ICoDeSysV23CommunicationManager commMgr = null;
            if (ComponentManager.Singleton.InstanceFactory.IsSystemInstanceAvailable(typeof(ICoDeSysV23CommunicationManager).FullName))
                commMgr = (ICoDeSysV23CommunicationManager)ComponentManager.Singleton.InstanceFactory.GetSystemInstance(typeof(ICoDeSysV23CommunicationManager).FullName);
            if (commMgr != null)
                _communication = commMgr.GetCoDeSysV23Communication();
        }

		#endregion

        #region IPlcLogicObject

        public byte[] V23Project 
        {
            get { return _abyV23Project; } 
            set 
            {
                // value must not be null, because its Length is read before the assignment.
                _abyV23Project = new byte[value.Length];
                _abyV23Project = value;
            }
        }

		#endregion

		#region properties

		public ILegacyHelper Helper
		{
			get { return _helper; }
		}

		public LegacyInformation CreateConfigLegacyInfo
		{
			get { return _createConfigLegacyInfo; }
			set { _createConfigLegacyInfo = value; }
		}

		public LegacyInformation LegacyInfo
		{
			get { return _legacyInfo; }
			set { _legacyInfo = value; }
		}

		public IMetaObject MetaObject
		{
			get { return _metaObject; }
			set { _metaObject = value; }
		}

		#endregion

		#region methods

		#region IObject Members

		/// <summary>
		/// Gets the namespace this object belongs to.
		/// </summary>
		public Guid Namespace
		{
            // Returns Guid.Empty, so the object is not tied to a specific namespace.
            get { return Guid.Empty; }
		}

		/// <summary>
		/// Checks validity of name.
		/// </summary>
		/// <param name="stName">
		/// The name to be checked.
		/// A <see cref="String"/>
		/// </param>
		/// <returns>
		/// Is <c>true</c>, if the specified name is okay, otherwise <c>false</c>
		/// A <see cref="Boolean"/>
		/// </returns>
		public bool CheckName(string stName)
		{
			// Matches any character outside 7-bit ASCII.
			Regex r1 = new Regex(@"[^\0-\u007F]");
			// Matches characters that are reserved in file names.
			Regex r2 = new Regex(@"[\\/:*?""<>|]");
            // Rejects names that are device names such as PRN, CON, COM1 or LPT2 (with or without
            // an extension), names that start with a dot, and names that contain control
            // characters or reserved symbols.
            string stPattern = @"^(?!^(PRN|AUX|CLOCK\$|NUL|CON|COM\d|LPT\d|\..*)(\..+)?$)[^\x00-\x1f\\?*:\"";|/]+$"; 
            // The name is upper-cased first so that, for example, com1.txt is rejected like
            // COM1.TXT; the ASCII and reserved-character checks then run on the original text.
            if (!Regex.IsMatch(stName.ToUpper(), stPattern))
                return false;
            else if (r1.IsMatch(stName) || r2.IsMatch(stName))
                return false;
            else
                return true;            
		}

		#region CanRename

		/// <summary>
		/// Gets the <see cref="CanRename"/> implementation for the <see cref="IObject"/> interface,
		/// always returns <c>false</c>.
		/// </summary>
		public bool CanRename
		{
			get
			{
				// Renaming is never offered, so HandleRenamed has nothing to do.
				return false;
			}
		}

		#endregion

		#region HandleRenamed

		/// <summary>
		/// Handles the renaming, always does nothing.
		/// </summary>
		public void HandleRenamed()
		{
		}

		#endregion

		#endregion

		#region IPositionContent Members

		/// <summary>
		/// Gets the position text of the specified <paramref name="nPosition"/>, Not implemented.
		/// </summary>
		/// <param name="nPosition"></param>
		/// <returns>Empty string</returns>
		public string GetPositionText(long nPosition)
		{
			// Position lookups are not supported and return an empty string.
			return "";
		}

		/// <summary>
		/// Gets the content string at the specified <paramref name="nPosition"/>, Not implemented.
		/// </summary>
		/// <param name="nPosition"></param>
		/// <param name="nLength"></param>
		/// <param name="bWord"></param>
		/// <returns>Empty string</returns>
		public string GetContentString(ref long nPosition, ref int nLength, bool bWord)
		{
			return "";
		}
        #endregion

		#region IGenericObject Members

        /// <summary>
        /// Returns a new empty array on each call, so the node has no embedded objects.
        /// </summary>
        public IEmbeddedObject[] EmbeddedObjects
		{
            get { return new IEmbeddedObject[0]; }
		}

        public IUniqueIdGenerator UniqueIdGenerator
		{
            get { return null; }
		}

        /// <summary>
        /// Allows at most one node of this type, including subclasses, per parent, and only under a
        /// device that lists this type's TypeGuid among its functional child types.
        /// </summary>
        public bool AcceptsParentObject(IObject parentObject)
        {
            IDeviceObject2 parentDevice = parentObject as IDeviceObject2;
            if (parentDevice == null)
                return false;

            // TypeGuidAttribute.FromObject reads the TypeGuid attribute declared on this class.
            int nIndex = Array.IndexOf(parentDevice.FunctionalChildrenTypeGuids, TypeGuidAttribute.FromObject(this).Guid);
            if (nIndex < 0)
                return false;

            // check we don't have another PlcLogic under the parent
            Guid[] childIds = parentObject.MetaObject.SubObjectGuids;
            // Every existing child of the parent is checked through its meta-object stub, without
            // loading the full objects.
            for (int i = 0; i < childIds.Length; ++i)
            {
                Guid childObjectGuid = childIds[i];
                IMetaObjectStub childObject = ObjectMgr.GetMetaObjectStub(parentObject.MetaObject.ProjectHandle, childObjectGuid);
                if (typeof(LegacyPLCLogic).IsAssignableFrom(childObject.ObjectType))
                    return false;
            }

            return true;
        }

		/// <summary>
		/// Nothing can be inserted below this node.
		/// </summary>
		public bool AcceptsChildObject(Type childObjectType)
		{
			return false;
		}

        /// <summary>
        /// Checks the relationship of this object to the given parent object.
        /// </summary>
        /// <param name="parentObject">
        /// The parent object.
        /// </param>
        /// <param name="childObjects">
        /// The child objects.
        /// </param>
        /// <returns>
        /// 0, if the parent object is a device, otherwise -1.
        /// </returns>
        public int CheckRelationships(IObject parentObject, IObject[] childObjects)
        {
            // The child objects are ignored; the result is 0 only when the parent is a device, and
            // -1 for null or any other parent.
            if (parentObject == null)
                return -1;
            else if (!(parentObject is IDeviceObject))
                return -1;
            else
                return 0;
        }
        #endregion
        
        /// <summary>
        /// Returns the name of the parent object, or null when MetaObject is not set or the node
        /// has no parent.
        /// </summary>
        public string DeviceName
		{
			get
			{
                if (_metaObject == null)
                    return null;                
                
                if (_metaObject.ParentObjectGuid == Guid.Empty)
                    return null;

                IMetaObjectStub parentMetaObject = ObjectMgr.GetMetaObjectStub(_metaObject.ProjectHandle, _metaObject.ParentObjectGuid);
                return parentMetaObject.Name;
			}
		}        
        
		/// <summary>
		/// Always returns a configuration; if the parent is not an IDeviceObject3 it holds no
		/// connectors, but SetConnectorOffsets still runs on it.
		/// </summary>
		public Configuration CreateConfiguration()
        {
            _allParameterContainer = new ArrayList();
            // Reads from the primary project, not from the project handle stored in MetaObject.
            int nHandle = Engine.Projects.PrimaryProject.Handle;
            // The parent device's guid is passed to GetConfiguration as the last object, so
            // modules that belong to the device itself do not add its name to the path.
            Guid guidThis = MetaObject.ParentObjectGuid;
            IMetaObject mo = ObjectMgr.GetObjectToRead(nHandle, guidThis);
            IDeviceObject3 idoParent = mo.Object as IDeviceObject3;

            Configuration cfg = new Configuration();

            if (idoParent != null)
            {
			    // The device's own connector is added before the module walk begins.
			    cfg.AddConnector(idoParent);
                IIoModuleIterator iterator = idoParent.CreateModuleIterator();
                GetConfiguration(iterator, cfg, string.Empty, guidThis, null, false);
            }
            // Offsets are computed only after every connector has been added.
            cfg.SetConnectorOffsets();
            
            return cfg;
        }

        /// <summary>
        /// Depth-first walk that starts at the iterator's current module; for every visited module
        /// it adds a connector entry and then recurses into the children and their siblings.
        /// </summary>
        private void GetConfiguration(IIoModuleIterator iterator, Configuration configuration,
                                    string stPath, Guid guidLastObject, IIoModuleReference refParent, bool bIsTopLevelConnector)
        {
            IIoModuleReference refCurrent = null;

            int nHandle = Engine.Projects.PrimaryProject.Handle;
            refCurrent = iterator.Current;
            Guid guidCurrentObject = refCurrent.ObjectGuid;
            IMetaObjectStub mos = ObjectMgr.GetMetaObjectStub(nHandle, guidCurrentObject);
            IConnector5 pConnector = null;
            // Once a connector module has been seen, bIsTopLevelConnector stays true for all of
            // its descendants because the value is passed down.
            if (refCurrent.IsConnector)
            {
                using (IIoModuleEditorHelper helper = refCurrent.CreateEditorHelper())
                {
                    pConnector = helper.GetConnector(false) as IConnector5;
                }
                bIsTopLevelConnector = true;
            }

            string stDeviceName, stDevicePath;
            // The path grows only when the module belongs to a different object than its parent;
            // otherwise the parent's path is kept.
            if (refCurrent.ObjectGuid != guidLastObject)
            {
                // The prefix comes from the parent's coupler type. For example, under parent path
                // Dev, a child named Mod below an External2 coupler gets the path Dev\/2_Mod,
                // while the first named object gets just its own name.
                stDeviceName = GetCurrentDeviceName(refParent);
                stDevicePath = stDeviceName + mos.Name;

                if (stPath == string.Empty)
                    stPath = mos.Name;
                else
                    stPath = stPath + @"\/" + stDevicePath;
            }

            bool bCopy = false;
            IoConfigConnector connector = null;

            // Runs once for every visited module, before that module's connector is read.
            Engine.EditorManager.SaveAllEditors(true);

            // The connector is added with its parent reference before the children are visited, so
            // parents always come before their children in the configuration.
            connector = configuration.AddConfigurationOfConnector(refCurrent, refParent, stPath);
            // Children and siblings all receive this module's path and guid, so each sibling
            // builds its path from the same parent.
            if (iterator.MoveToFirstChild())
            {
                if (!bCopy)
                {
                    GetConfiguration(iterator, configuration, stPath, guidCurrentObject, refCurrent, bIsTopLevelConnector);
                }

                while (iterator.MoveToNextSibling())
                {
                    GetConfiguration(iterator, configuration, stPath, guidCurrentObject, refCurrent, bIsTopLevelConnector);
                }
                // Returns the shared iterator to this level, so the caller's MoveToNextSibling
                // continues among this module's siblings.
                iterator.MoveToParent();
            }
        }

        /// <summary>
        /// special handling for profibus configuration - iterate recursivly through tree
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="iterator"></param>
        private void CreateDravevioProfibusConfig(IoConfigConnector parent, IIoModuleIterator iterator)
        {
            // Walks the subtree below parent depth-first and fetches the IConnector5 of each
            // connector module, using the same child, sibling and parent moves as
            // GetConfiguration.
            if (parent == null)
                throw new ArgumentNullException("parent");

            // When no iterator is given, a new one is created from the parent connector's device.
            if (iterator == null)
                iterator = parent.Connector.CreateModuleIterator();

            IIoModuleReference cur = iterator.Current;
            IConnector5 pConnector = null;

            if(cur.IsConnector)
            {
                using (IIoModuleEditorHelper helper = cur.CreateEditorHelper())
                {
                    pConnector = helper.GetConnector(false) as IConnector5;
                }
            }

            if (iterator.MoveToFirstChild())
            {
                CreateDravevioProfibusConfig(parent, iterator);

                while(iterator.MoveToNextSibling())
                {
                    CreateDravevioProfibusConfig(parent,iterator);
                }
                iterator.MoveToParent();
            }
        }

        /// <summary>
        /// Maps the module type of the parent connector to a prefix from 0_ to 4_, as listed in
        /// CouplerModuleType.
        /// </summary>
        private string GetCurrentDeviceName(IIoModuleReference moduleReference)
        {
            string stDeviceName = string.Empty;
            int moduleType = -1;
            IConnector5 pConnector = null;

            if (moduleReference.IsConnector)
            {
                using (IIoModuleEditorHelper helper = moduleReference.CreateEditorHelper())
                {
                    pConnector = helper.GetConnector(false) as IConnector5;
                }
            }
            // pConnector is null for a module that is not a connector or not an IConnector5; the
            // exception this throws is caught and results in -1, which gives an empty prefix.
            try
            {
                moduleType = pConnector.ModuleType;
            }
            catch
            {
                moduleType = -1;
            }

            switch (moduleType)
            {
                case CouplerModuleType.Internal:
                    stDeviceName = "0_";
                    break;

                case CouplerModuleType.External1:
                    stDeviceName = "1_";
                    break;

                case CouplerModuleType.External2:
                    stDeviceName = "2_";
                    break;

                case CouplerModuleType.External3:
                    stDeviceName = "3_";
                    break;

                case CouplerModuleType.External4:
                    stDeviceName = "4_";
                    break;

                default:
                    stDeviceName = string.Empty;
                    break;
            }

            return stDeviceName;
        }

		/// <summary>
		/// Returns the first connector with the given id, or null if there is none.
		/// </summary>
		private IConnector GetConnector(IDeviceObject device, int nConnectorId)
		{
			foreach (IConnector connector in device.Connectors)
				if (connector.ConnectorId == nConnectorId)
					return connector;

			return null;
		}

        #region ICoDeSysV23CommunicationObject

        /// <summary>
        /// Getter only: the instance is created with the field and can be changed but not replaced
        /// from outside.
        /// </summary>
        public ProjectInformation ProjectInfo
        {
            get { return _projectInfo; }
        }

        public ICoDeSysV23Communication Communication
        {
            get
            {
                return _communication;
            }
            set
            {
                _communication = value;
            }
        }

        /// <summary>
        /// Reads and writes the persisted ConfigurationIsValid flag.
        /// </summary>
        public bool IsConfigurationValid
        {
            get { return _bConfigurationIsValid; }
            set { _bConfigurationIsValid = value; }
        }

        #endregion

		#endregion
	}

	#endregion
}
