/*
 * Describes one object-dictionary entry with plain public fields. These include its address (index
 * and subindex), its size, its name, data type, value, default, flags and comment as text, its
 * error-handling choices, its bit range, its access flags and a table of enumeration texts.
 */
namespace PELTELOR.ElreVia.Ethercat
{
    public class SDOITEM
    {
        /// <summary>
        /// Hashtable keys and values are untyped objects, so readers must cast whatever they take
        /// out.
        /// </summary>
        public System.Collections.Hashtable htEnumTexts = new System.Collections.Hashtable();

        public uint uiLine;
        public uint uiIndex;
        public ushort usSubIndex;
        public uint uiSize;
        public string sName;
        public string sDataType;
        public string sValue;
        public string sDefault;
        public string sFlags;
        public string sComment;

        public bool bAbortWhenError;
        public bool bJumpLineWhenError;
        public uint uiJumpLine;

        public bool bReadOnly;

        public uint uiStartBit;
        public uint uiEndBit;

        public bool bIsMappable;
        public bool bIsWritable;
        public string sTransition;

        public bool bCompleteAccess;

        public bool bIsSercos3;
        public int iSercosChannel;


        public SDOITEM()
        {
            uiLine = 0;
            uiIndex = 0;
            usSubIndex = 0;
            uiSize = 0;
            sName = "";
            sDataType = "";
            sValue = "";
            sDefault = "";
            sFlags = "";
            sComment = "";
            bAbortWhenError = false;
            bJumpLineWhenError = false;
            uiJumpLine = 0;
            bReadOnly = false;
            uiStartBit = 0;
            uiEndBit = 0;
            bIsMappable = false;
            bIsWritable = false;
            // sTransition is the only field given a non-empty default; every other string starts
            // empty and every number starts at zero.
            sTransition = "PS";
            bCompleteAccess = false;
            bIsSercos3 = false;
            iSercosChannel = 0;
        }
    }
}
