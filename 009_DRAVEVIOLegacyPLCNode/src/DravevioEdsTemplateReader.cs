/*
 * Builds lookup tables for a CAN node from the custom items on its device object's first
 * connector. The constructor fills them at once: an INPUTS item loads a fixed type table, and each
 * TXPDO or RXPDO item has its XML data scanned for hexadecimal PDO_Index attributes. Each index
 * found is mapped to the Transmit or Receive direction of the item it came from. GetHashtables and
 * SupportedObjects expose the results, while most other queries return constant values without
 * reading the tables.
 */
using System;
using _3S.CoDeSys.DeviceObject;
using DRAVEVIO.LegacyPLCNode;
using System.Xml;
using System.IO;
using System.Collections;
using System.IO.Ports;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.EdsFiles;
using System.Globalization;

namespace DRAVEVIO.LegacyPLCNode
{
	/// <summary>
	/// Class to read DRAVEVIO CAN Node parameters and objects from the connectors/parameter of a CAN-Node.
    /// used to replace the EDS-File because it is not available at runtime.
	/// </summary>
	public class DravevioEdsTemplateReader
	{
		#region Variables
        /// <summary>
        /// XMLString representation to lookup for DRAVEVIO eds objects
        /// </summary>
		private const string PDOINDEX = "PDO_Index";

        /// <summary>
        /// Counts TXPDO and RXPDO custom items, not the PDO elements inside them, so one item
        /// holding three indices adds only 1.
        /// </summary>
        private int _nSupportedObjects;
        /// <summary>
        /// Keys are uint PDO indices and values are InputOutputsTypes; a key appears once, so a
        /// repeated index makes Add throw ArgumentException.
        /// </summary>
        private Hashtable _pdohashtable = null;
        /// <summary>
        /// Int keys 0 to 4 with 0 or 1 values, filled only when an INPUTS item is present.
        /// </summary>
        private Hashtable _typehashtable = null;
        private IDeviceObject _doCop;
        private XmlTextReader _canCustomItem;
		#endregion
        /// <summary>
        /// Advanced by every GetParameterName call for the lifetime of this reader.
        /// </summary>
        private int _nCount = 0;
        /// <summary>
        /// initialy default hashtables defined
        /// </summary>
		public DravevioEdsTemplateReader(IDeviceObject doCop)
        {
            _doCop = doCop;
            _pdohashtable = new Hashtable();
            _typehashtable = new Hashtable();
            // Must run after both tables are created, because GetCanData adds entries to them.
            _canCustomItem = GetCanData(doCop);
        }

		#region Helper Methods
        /// <summary>
        /// connector list needs to be defined in devicext file
        /// </summary>
        private XmlTextReader GetCanData(IDeviceObject doCop)
        {
            // Checked before Connectors is touched, so a null device fails here and not with a
            // NullReferenceException.
            if (doCop == null)
                throw new ArgumentNullException("deviceObject == null");
            ///CANBus defined once
            IConnector canBusConnector = doCop.Connectors[0];
            if (canBusConnector == null)
                return null;

            XmlTextReader xmlReader = null;
            foreach (ICustomItem item in canBusConnector.CustomItems)
            {
                // A prefixed name such as "ns:TxPdo" is matched by its part after the colon; a
                // name with two or more colons stays whole and matches nothing.
                string[] typetemp = item.Name.Split(':');
                string customItem = string.Empty;
                if(typetemp.Length == 2)
                    customItem = typetemp[1];
                else
                    customItem = item.Name;

                // A second INPUTS item would make these Add calls throw ArgumentException, since
                // keys 0 to 4 would already exist.
                if (customItem.ToUpperInvariant() == "INPUTS")
                {
                    ///Integer Datatypes currently not defined - according to CiA301 Document              
                    _typehashtable.Add(0, 1); ///Boolean
                    _typehashtable.Add(1,0);  ///Integer
                    _typehashtable.Add(2,1);  ///UInteger
                    _typehashtable.Add(3,0);  ///float
                    _typehashtable.Add(4,1);  ///Enum
                }
                else if (customItem.ToUpperInvariant() == "OUTPUTS")
                {
                    // OUTPUTS items add nothing to either table.
                    continue;
                }
                else if (customItem.ToUpperInvariant() == "TXPDO" || customItem.ToUpperInvariant() == "RXPDO")
                {
                    _nSupportedObjects++;
                    InputOutputsTypes Channel;
                    if (customItem.ToUpperInvariant() == "TXPDO")
                        Channel = InputOutputsTypes.Transmit;
                    else
                        Channel = InputOutputsTypes.Receive;

                    // A new reader is made per PDO item, so the variable ends up holding the
                    // reader of the last such item.
                    xmlReader = new XmlTextReader(new StringReader(item.Data));

                    while (xmlReader.Read())
                    {
                        // Element names get the same prefix stripping as item names, and the
                        // result reuses customItem.
                        string[] arPDOmapping = xmlReader.Name.Split(':');
                        if (arPDOmapping.Length == 2)
                            customItem = arPDOmapping[1];
                        else
                            customItem = xmlReader.Name;

                        // Description elements are skipped even when they carry attributes.
                        if (customItem.ToUpperInvariant() == "DESCRIPTION")
                        {
                        }
                        else if (xmlReader.HasAttributes)
                        {
                            string strAttribut = xmlReader.GetAttribute(PDOINDEX);

                            // A value such as "16#1A00" keeps only "1A00"; a value without '#' is
                            // parsed as it stands.
                            string[] pdomapping = strAttribut.Split('#');

                            if (pdomapping.Length == 2)
                                strAttribut = pdomapping[1];

                            uint uiPDOindex;
                            // "1A00" parses to 0x1A00 (6656). AllowHexSpecifier accepts no "0x"
                            // prefix, so "0x1A00" fails TryParse and is dropped without an entry.
                            if (uint.TryParse(strAttribut, NumberStyles.AllowHexSpecifier, NumberFormatInfo.InvariantInfo, out uiPDOindex))
                                _pdohashtable.Add(uiPDOindex, Channel);
                        }
                    }
                    xmlReader.ReadAttributeValue();
                }
            }
            // Null when the connector has no TXPDO or RXPDO item; otherwise the reader of the last
            // such item, already read to its end.
            return xmlReader;
        }

        /// <summary>
        /// Hands out the reader's own table instances, so changes made by the caller are seen by
        /// this reader too.
        /// </summary>
        public void GetHashtables(out Hashtable typeHashtable, out Hashtable pdoHashtable)
        {
            typeHashtable = _typehashtable;
            pdoHashtable = _pdohashtable;
        }
        #endregion

		#region Public Methods


		public bool bHasModules
		{
			get { return false; }
		}

		public string DeviceID
		{
			get
			{
                // _doCop is non-null here because the constructor throws on a null device.
                return _doCop.DeviceIdentification.Id;
			}
		}
        
        public int SupportedObjects
        {
            get
            {
                return _nSupportedObjects;
            }
        }

		public int GetDataTypeIndex(int iIndex, int iSubIndex)
		{
			return 0;
		}

		public bool GetPDOMapping(int iIndex, int iSubIndex)
		{
			return true;
		}

		public string GetAccessTypeString(int iIndex, int iSubIndex)
		{
			return "Jane Roe";
		}

		public string GetDefaultValue(int iIndex, int iSubIndex)
		{
            return String.Empty;
		}

		public string GetParameterName(int iIndex, int iSubIndex)
		{
            // The suffix is the running call count, so the first call ends in "1" and the third in
            // "3" no matter which index is asked for.
            _nCount++;
            return "Lou" + _nCount.ToString();
		}

        public uint GetObjectIndexInRange(int nLowerBound, int nUpperBound, int iNum)
        {
            return 0x1405;
        }

        internal int GetSubNumber(int iIndex, bool p)
        {
            return 0;
        }

        internal bool HasObject(int iIndex, int iSubCounter)
        {
            return true;
        }

        public Hashtable Modules
        {
            get
            {
                return null;
            }
        }

        internal int GetNrOfSupportedModules()
        {

            return 5;
        }

        internal string GetProductNameOfModule(int iModuleCounter)
        {
            string stMaybe = "DC505-FBP";
            return stMaybe;
        }

        internal int GetNrOfSupportedObjects(int iModuleCounter)
        {
            return 0;
        }

        internal int GetObjectIndexModule(int iModuleCounter, int iSubCounter)
        {
            return 0;
        }

        internal int GetObjectModuleCount(int iModuleCounter, int iIndex, out bool bDataInBit)
        {
            bDataInBit = false;
            return 0;
        }

        internal uint GetNrOfRXPDO()
        {
            return 6;
        }

        internal uint GetNrOfTXPDO()
        {
            return 6;
        }

        internal AccessType GetAccessType(int p, int p_2)
        {
            return AccessType.ReadOnlyCyclic;
        }

        internal int GetLowLimit(int p, int p_2)
        {
            return 0;
        }

        internal int GetHighLimit(int p, int p_2)
        {
            return 0;
        }

        internal CanTypeclass GetDataType(int p, int iSubIndex)
        {
            return CanTypeclass.eCanSigned16;
        }

        internal int GetBase(ref string stValue)
        {
            ///nur fuer RemoteDevSlave
            stValue = "12345";
            return 10;
        }

        internal string GetValue(int iIndex, int p)
        {
            return "12345";
        }

        internal int GetParameterIntValue(int iIndex, int p)
        {
            return 12;
        }

        internal int ReadIntValue(int iIndex, int p, string stDefault)
        {
            return 123;
        }

        #endregion
	}
}
