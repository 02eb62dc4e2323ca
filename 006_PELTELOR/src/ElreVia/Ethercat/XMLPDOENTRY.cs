/*
 * Data holders for PDO, mailbox, distributed-clock and watchdog settings, mostly kept as raw
 * strings. RXTXPDO groups PDO entries with an exclude list. Its Clone copies another PDO into this
 * instance, building new entry objects and a new exclude array, so later edits to the copied
 * entries do not touch the source. The SoE and CoE init command classes default their transition
 * to "PS".
 */
namespace PELTELOR.ElreVia.Ethercat
{
    using System;
    public class XMLPDOENTRY
    {
        // Datenelemente
        public string sIndex;
        public string sSubIndex;
        public string sSize;
        public string sOffs;
        public string sName;
        public string sDataType;
        public string sDefault;
        public string sComment;

		/// <summary>
		/// Copies every field from original into this entry; all fields are strings, which are
		/// immutable, so the copy stays independent.
		/// </summary>
		public void Clone(XMLPDOENTRY original)
		{
			sIndex = original.sIndex;
			sSubIndex = original.sSubIndex;
			sSize = original.sSize;
			sOffs = original.sOffs;
			sName = original.sName;
			sDataType = original.sDataType;
			sDefault = original.sDefault;
			sComment = original.sComment;
		}
    }

    public class RXTXPDO
    {
        public int iPdoCount;
        public int iPdoEntryCount;
        public int iExcludeCount;
        /// <summary>
        /// Starts at -1, so a value never set is distinct from index 0.
        /// </summary>
        public int iSm = -1;
		public int iSu;

        // aus PDO-FIXED
        public bool bFixed;
        public bool bMandatory;

        public bool bVirtual;    // alias TxPDO
        public PDOTYPE Type;

        public uint uiIndex;
        public string sName;
        public string[] Exclude;
        public XMLPDOENTRY[] Entry;


		/// <summary>
		/// Overwrites this instance in place rather than returning a new object. When original has
		/// no entries or no excludes, this instance's existing arrays are left as they were, not
		/// cleared.
		/// </summary>
		public void Clone(RXTXPDO original)
		{
			iPdoCount = original.iPdoCount;
			iPdoEntryCount = original.iPdoEntryCount;
			iExcludeCount = original.iExcludeCount;
			Type = original.Type;

			uiIndex = original.uiIndex;
			sName = original.sName;

			// Copies each entry into a fresh XMLPDOENTRY, so the two PDOs share no entry objects;
			// a source with 3 entries yields a new 3-element array.
			if( original.Entry != null )
			{
				Entry = new XMLPDOENTRY[original.Entry.Length];

				for( int i = 0; i < original.Entry.Length; i++ )
				{
					Entry[i] = new XMLPDOENTRY();
					Entry[i].Clone( original.Entry[i] );
				}
			}

			if( original.Exclude != null )
			{
				Exclude = new string[original.Exclude.Length];

				for( int i = 0; i < original.Exclude.Length; i++ )
				{
					Exclude[i] = original.Exclude[i];
				}
			}

			bFixed = original.bFixed;
			bMandatory = original.bMandatory;
			bVirtual = original.bVirtual;
			iSm = original.iSm;
			iSu = original.iSu;

		}
	}

    /// <summary>
    /// Collects mailbox settings; the three init command arrays stay null until they are assigned.
    /// </summary>
    public class MLBX
    {
        // Variablen
        public string sDS402Channels;
        public string sSdoInfo;
        public string sPdoAssign;
        public string sPdoConfig;

        public XMLCOEINITCMDS[] CoeInitcomand;
        public SOEINITCMDS[] SoeInitcomand;
        public EOEINITCMDS[] EoeInitcomand;
        public bool bIsSoE;
        public string stEDSFile;
        public string sCompleteAccess;
    }

    /// <summary>
    /// Numeric form of a CoE init command, with index, subindex and offset held as numbers rather
    /// than the strings used in XMLCOEINITCMDS, and with no complete-access flag.
    /// </summary>
    public class COEINITCMDS
    {
        public string sTransition;
        public uint uiIndex;
        public ushort usSubIndex;
        public uint uiOffs;
        public string sData;
        public string sComment;
    }

    public class XMLCOEINITCMDS
    {
        public string sTransition = "PS";  // PS|PI|IP
        public string sIndex;
        public string sSubIndex;
        public string sOffs;
        public string sData;
        public string sComment;
        public bool bCompleteAccess;
    }

    public class SOEINITCMDS
    {
        public string sTransition = "PS";   // Only Master PS|PI|IP
        public string sIDN;
        public string sData;
        public string sComment;
        public int iChn;			// Only Master
    }

    public class EOEINITCMDS
    {
        public string sTransition;
        public string sData;
        public string sComment;
    }

    // Distributed Clocks
    public class DCOPMODE
    {
        public string sName;
        public string sDesc;

        public string sAssignActivate; // hex value, byte contains 8bit/ bit mask
        public string sCycleTSync0;    // "in ns"
        public string sShiftTSync0;    // "in ns"
        public string sCycleTSync1;    // "in ns"
        public string sShiftTSync1;    // "in ns"
    }

    public class WATCHDOG
    {
        public string stReg0400;	// Reserve hex z.Bsp. 0x4d35
        public string stReg0410;	// Reserve hex z.Bsp. 0x1388
        public string stReg0420;	// Reserve hex z.Bsp. 0x1388
    }
}
