/*
 * Plain data holders for a sync manager entry and an FMMU entry. Each class keeps string
 * attributes next to numeric register fields such as start address, length and flag bytes. Nothing
 * in these classes converts between the string and numeric forms.
 */
namespace PELTELOR.ElreVia.Ethercat
{
    public class ETCSM
    {
        public string sMinSize;
        public string sMaxSize;
        public string sDefaultSize;
        public string sStartAddress;
        public string sControlByte;
        public string sEnable;     // Bit 0
        public string sType;

        public short wPhysStartAdr;
        public uint uiLength;
        public byte byFlagTypeDir;
        public byte byFlagEvent;
        public byte byFlagCtrl;
        public byte byreserved;
    }

    public class ETCFMMU
    {
        public string sOpOnly;    // Bit 0
        public string sType;      // Bit 1
        public string sSm;
        public string sSu;

        public uint dwGlobStartAdr;
        public uint uiLength;
        public byte byStartBit;
        public byte byEndBit;

        public uint uiPhysStartAdr;
        public byte byLogicalStartBit;
        public byte byAccess;
        public uint dwFlags;
    }
}
