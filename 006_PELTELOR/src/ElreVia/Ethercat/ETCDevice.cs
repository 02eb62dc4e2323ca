namespace PELTELOR.ElreVia.Ethercat
{
	using System.Collections;
	using System.Collections.Generic;
	using System.Text;
	
    // Datenstruktur Eigenschaften
    public class ETCDevice
    {
		// für CoE und SDO
		public string sInstanceName = string.Empty; 

        public string sID; // Fixe Device-Parameter
        public string sVendorName;
        public string sName;
        public string sfullName;
        public string sdevicePhys;
        public bool bInvisible;

        // Vendor-Specific 
		public string sProductCode; // Fixe Device-Parameter
		public bool bCheckProductCode;
		public string sProductRevision; // Fixe Device-Parameter
		public string sProductRevisionNo; // Fixe Device-Parameter
		public string sSerialNo; // Fixe Device-Parameter
        
        // Sonstige Liste - z.Bsp. EL9800
		public List<string> liInfoReferences = new List<string>();
		
        public string sTcSmClass;
        public string sTcCfgModeSafeOp;

        public ArrayList sm = new ArrayList();    // Sync Manager
        public ArrayList fmmu = new ArrayList();  // Fieldbus Memory Management Unit

        public int nNumberofFMMUs;
        public int nNumberofSYNCMs;

        public ArrayList rxpdo = new ArrayList();	      // von Core nach Slave (wird beschrieben)
        public int nNumberofRxPDOs;

        public ArrayList txpdo = new ArrayList();         // von Slave nach Core (ReadOnly)
        public int nNumberofTxPDOs;

        // Mailbox
        public ArrayList mlbx = new ArrayList();

        // Endwerte in Bytes (jedech Bit wird Byte ergänzt)
        public uint uidefaultOutputBitsize;
        public uint uidefaultInputBitsize;

        // Default-Device
		public string sdefaultOutputDesc;
		public string sOutpType;
		public string sdefaultInputputDesc;
		
	    public string sFileName;

        public bool bhasMailboxState;     // Statemachine
        public uint uiMlbxEntries; // Zeiger auf Eintrag in MailBox-Array

        public bool bHide;

        /// <summary>
        /// EEPROM size and data, taken over by the copy constructor like the start-up timeouts.
        /// </summary>
        public uint uiEepromByteSize;
        public byte[] uiEepromConfigData;
        public byte[] uiEepromBootstrap;

        // Modular = immer Search by Id
        public bool bNoProductCheck;       // Vendor Specific - Devices

        // Watchdogs;
        public ArrayList watchdog = new ArrayList();

        // Timout Preop
        public uint uiPreOpTimeout = 3000;
        // Timout Safeop
        public uint uiSafeOpTimeout = 10000;
        // Timout Mailbox
        public uint uiMailboxTimeout = 1000;

        public uint uiBackToInitTimeout = 5000;
        public uint uiBackToSafeopTimeout = 200;

        // für Modular Devices
        public List<ETCSlot> liSlotInfo = new List<ETCSlot>();
        public List<ETCModulePdoGroup> liModulePdoGroup = new List<ETCModulePdoGroup>();

        public string stDictionaryFile = string.Empty;
        
        // Distributed Clocks
        public ArrayList dc = new ArrayList();

		/// <summary>
		/// Text fields get placeholders so the id and version strings can be built without null
		/// checks.
		/// </summary>
		public ETCDevice()
		{
			sID = "unknown";
			sVendorName = "unknown";
			sName = "unknown";
			sProductCode = "0";
			sProductRevisionNo = "0";
				
		}
		
		/// <summary>
		/// Id is sID, "_", then product code and revision number each left-padded to 8 characters,
		/// e.g. "2_0000000100000002" for code "1" and revision "2".
		/// </summary>
		public string GetDeviceIdString()
		{
			StringBuilder sId = new StringBuilder();
			string stVal = string.Empty;
			
			// ModuleId
			sId.Append(this.sID);
			sId.Append("_");
		
			// Produkt-Code
			stVal = this.sProductCode.PadLeft(8, '0');
			sId.Append(stVal);
			// Revision
			stVal = this.sProductRevisionNo.PadLeft(8, '0');
			sId.Append(stVal);
			
			return sId.ToString();
		}

		/// <summary>
		/// Removes the characters at positions 2 and 3 of the revision number, e.g. "0x00010002"
		/// becomes "0x010002"; strings shorter than 4 characters are returned as they are.
		/// </summary>
		public string GetDeviceVersionString()
		{
			StringBuilder sVersion = new StringBuilder();
			sVersion.Append(this.sProductRevisionNo);
			
			if (sVersion.Length >= 4)
				sVersion.Remove( 2, 2 );
			
			return sVersion.ToString();
		}
		
		
		/// <summary>
		/// This copies only references: the sync manager, FMMU, PDO, mailbox, clock and watchdog
		/// lists are shared with the original, so changing one device's list changes the other's.
		/// </summary>
		public ETCDevice(ETCDevice original)
		{
			sID = original.sID;
			sVendorName = original.sVendorName;
			sName = original.sName;
			sInstanceName = original.sInstanceName;
			sfullName = original.sfullName;
			sdevicePhys = original.sdevicePhys;
			bInvisible = original.bInvisible;
			sm = original.sm;
			fmmu = original.fmmu;
			rxpdo = original.rxpdo;
			txpdo = original.txpdo;	
			mlbx = original.mlbx;		
			// Empty or null lists in the original are not taken over, so the copy keeps its own
			// new empty list.
			if( original.liInfoReferences != null && original.liInfoReferences.Count > 0 )
				liInfoReferences = original.liInfoReferences;
			dc = original.dc;

			sProductCode = original.sProductCode;
			bCheckProductCode = original.bCheckProductCode;
			sProductRevision = original.sProductRevision;
			sProductRevisionNo = original.sProductRevisionNo;
			sSerialNo = original.sSerialNo;

		    sTcSmClass = original.sTcSmClass;
			sTcCfgModeSafeOp = original.sTcCfgModeSafeOp;

			nNumberofFMMUs = original.nNumberofFMMUs;
			nNumberofSYNCMs = original.nNumberofSYNCMs;
			nNumberofRxPDOs = original.nNumberofRxPDOs;
			nNumberofTxPDOs = original.nNumberofTxPDOs;	
			
			uidefaultInputBitsize = original.uidefaultInputBitsize;
			uidefaultOutputBitsize = original.uidefaultOutputBitsize;
				
			sdefaultInputputDesc = original.sdefaultInputputDesc;
			sdefaultOutputDesc = original.sdefaultOutputDesc;
			sOutpType = original.sOutpType;

			sFileName = original.sFileName;

			bhasMailboxState = original.bhasMailboxState;
			uiMlbxEntries	= original.uiMlbxEntries;
			watchdog = original.watchdog;
			
			bHide = original.bHide;
			bNoProductCheck = original.bNoProductCheck;

			if( original.liSlotInfo != null && original.liSlotInfo.Count > 0 )
				liSlotInfo = original.liSlotInfo;
			
			if( original.liModulePdoGroup != null && original.liModulePdoGroup.Count > 0 )
				liModulePdoGroup = original.liModulePdoGroup;
			
			this.stDictionaryFile = original.stDictionaryFile;

			uiEepromByteSize = original.uiEepromByteSize;
			uiEepromConfigData = original.uiEepromConfigData;
			uiEepromBootstrap = original.uiEepromBootstrap;
			uiPreOpTimeout = original.uiPreOpTimeout;
			uiSafeOpTimeout = original.uiSafeOpTimeout;
			uiMailboxTimeout = original.uiMailboxTimeout;
			uiBackToInitTimeout = original.uiBackToInitTimeout;
			uiBackToSafeopTimeout = original.uiBackToSafeopTimeout;
		}
		
		/// <summary>
		/// Erstellt eine Kopie des Device.
		/// </summary>
		/// <returns></returns>
		public ETCDevice Clone()
		{
			ETCDevice clone = new ETCDevice(this);
			return clone;
		}
	}
   
}
