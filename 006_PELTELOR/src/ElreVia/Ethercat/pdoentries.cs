using System;

namespace PELTELOR.ElreVia.Ethercat
{
	/// <summary>
	/// Eine PDO-Einheit im Mapping Editor (ein Eintrag muss nur die PDO-Einträge enthalten)   
	/// </summary>
    public class PDOITEMENTRY
    {
        public uint uiIndex;
        public ushort usSubIndex;
        public uint uiSize;
        public uint uiOffs;

		public string sName = String.Empty;
		public string sDataType = String.Empty;
        public string stMappingVariable = String.Empty;

        /// <summary>
        /// klont einen PDO-Eintrag aus einem anderem
        /// </summary>
        public void Clone(PDOITEMENTRY original)
        {
            // Copies every field by assignment; the strings are shared with the original, which is
            // fine because strings are immutable, so later edits to either entry stay separate.
            this.uiIndex = original.uiIndex;
            this.usSubIndex = original.usSubIndex;
            this.uiSize = original.uiSize;
            this.uiOffs = original.uiOffs;
            this.sName = original.sName;
            this.sDataType = original.sDataType;
            this.stMappingVariable = original.stMappingVariable;
        }
    }

   
	/// <summary>
	/// Einen PDO-Block im Mapping Editor, d.h. ein Block von Einträgen mit gleichen Indicies und verschiedenen SubIndices  
	/// </summary>
    public class PDOITEM
    {
		public System.Collections.ArrayList Exclude = new System.Collections.ArrayList();
		public System.Collections.ArrayList Entry = new System.Collections.ArrayList();
        public int iPdoEntryCount = 0;
        public PDOTYPE Type;
        public uint uiIndex;
        public string sName;
        public int iSm = -1;
        public int iConfigIndex = -1;
        public bool bFixed, bMandatory, bVirtual;
		public int iSu;
        public bool bNoChannels, bMarkForDelete;

        /// <summary>
        /// Klont eine PDO-Einheit aus einem anderem Eintrag
        /// </summary>
        public void Clone(PDOITEM original)
        {
            // Copies the stored count as is; it is not recomputed from Entry, so it only matches
            // the cloned list if it matched in the original.
            this.iPdoEntryCount = original.iPdoEntryCount;
            this.Type = original.Type;
            this.uiIndex = original.uiIndex;
            this.sName = original.sName;
            // Clears first so cloning into a reused block replaces its lists instead of appending
            // to them. A null list in the original leaves this one empty.
            this.Exclude.Clear();
            if (original.Exclude != null)
            {
                // The excluded PDO indices are kept as they are (the loader stores them as uint).
                foreach (object exc in original.Exclude)
                    this.Exclude.Add(exc);
            }
            this.Entry.Clear();
            if (original.Entry != null)
            {
                // Each entry is deep-copied into a new PDOITEMENTRY, so editing the clone's
                // entries never changes the original block.
                foreach (PDOITEMENTRY entry in original.Entry)
                {
                    PDOITEMENTRY peer = new PDOITEMENTRY();
                    peer.Clone(entry);
                    this.Entry.Add(peer);
                }
            }
            this.bFixed = original.bFixed;
            this.bMandatory = original.bMandatory;
            this.bVirtual = original.bVirtual;
            this.iSm = original.iSm;
            this.iSu = original.iSu;
            this.iConfigIndex = original.iConfigIndex;
            this.bNoChannels = original.bNoChannels;
            this.bMarkForDelete = original.bMarkForDelete;
        }
    }
}
