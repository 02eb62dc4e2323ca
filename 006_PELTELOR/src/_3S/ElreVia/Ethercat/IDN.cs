/*
 * Holds EtherCAT configuration data. IDN converts a parameter identifier between a packed 16-bit
 * word (Bin) and a dash- or dot-separated text form (Parse and ToString), so one identifier can be
 * read in either form and written out in the other. ModulePdoGroup and the DistributedClock
 * classes are plain field containers with no logic of their own. A DistributedClockItem owns a
 * list of DistributedClockSm entries, and each of those owns a list of DistributedClockSmPdo
 * entries.
 */
namespace PELTELOR.ElreVia.Ethercat
{
    using System;

    public class IDN
    {
        public ushort uiIDN;
        public bool bPParameter;
        public ushort usParamSet;

        public IDN()
        {
            uiIDN = 0x0000;
            usParamSet = 0x0000;
            bPParameter = false;
        }

        /// <summary>
        /// Packs three fields into one word: bit 15 is the P flag, bits 12–14 are the parameter
        /// set, and bits 0–11 are the number. For example, P, set 2 and number 100 (0x064) gives
        /// 0x8000 | 0x2000 | 0x064 = 0xA064. The setter splits the word back the same way, and the
        /// masks drop any bits outside each field.
        /// </summary>
        public ushort Bin
        {
            get
            {
                ushort val = (ushort)((usParamSet & 7) << 12 | uiIDN & 0x0FFF);
                val |= (ushort)(bPParameter ? 0x8000 : 0x0000);
                return val;
            }
            set
            {
                bPParameter = (value & 0x8000) != 0x00;
                usParamSet = (ushort)((value >> 12) & 7);
                uiIDN = (ushort)(value & 0x0FFF);
            }
        }
        /// <summary>
        /// Accepts '.' and '-' interchangeably, so "S-0-0100", "s.0.100" and "S-0.100" all parse.
        /// Fields are assigned as each part is checked, so an exception part-way leaves the earlier
        /// fields already changed. A null argument throws from Split.
        /// </summary>
        public void Parse(string stValue)
        {
            string[] valueSplit = stValue.Split(new char[] { '.', '-' });

            // Exactly three parts are required: a P or S prefix (case-insensitive), a set from 0
            // to 7, and a number of at most 0x1000.
            if (valueSplit.Length == 3)
            {
                if (valueSplit[0].ToUpperInvariant() == "P")
                {
                    bPParameter = true;
                }
                else if (valueSplit[0].ToUpperInvariant() == "S")
                {
                    bPParameter = false;
                }
                else
                {
                    throw new FormatException();
                }

                if (ushort.TryParse(valueSplit[1], out usParamSet /*Parameter-Set*/))
                {
                    if (usParamSet > 7)
                        throw new FormatException();
                }
                else
                {
                    throw new FormatException();
                }

                if (ushort.TryParse(valueSplit[2], out uiIDN))
                {
                    if (uiIDN > 0x1000)
                        throw new FormatException();
                }
                else
                {
                    throw new FormatException();
                }
            }
            else
            {
                throw new FormatException();
            }

        }

        public override string ToString()
        {
            // Writes the number padded to four digits. For example, P, set 3, number 42 gives
            // "P-3-0042", which Parse reads back.
            return string.Format("{0:S}-{1:D}-{2:D04}", (bPParameter ? "P" : "S"), usParamSet, uiIDN);
        }
    }

    public class ModulePdoGroup
    {
        public uint uiAlignment;
        public ushort usRxPdo;
        public ushort usTxPdo;
        public ModulePdoGroup()
        {
        }
    }

    public class DistributedClockItem
    {
        public string stName = string.Empty;
        public string stDescription = string.Empty;
        public bool bDCEnabled;
        public bool bSync0Enabled;
        public bool bSync1Enabled;

        public int iSync0Factor;
        public int iSync1Factor;

        public bool bSync0FactorSpecified;
        public bool bSync1FactorSpecified;


        /// <summary>
        /// The cycle-time and shift-time factors start at 1, while every other numeric field in
        /// this class starts at 0.
        /// </summary>
        public int iCycleTimeSync0Factor = 1;
        public int iCycleTimeSync1Factor = 1;

        public int iShiftTimeSync0;
        public int iShiftTimeSync1;

        public int iShiftTimeSync0Factor = 1;
        public int iShiftTimeSync1Factor = 1;

        public byte byCyclicUnitControl;

        public bool bShiftTime0FactorSpecified;
        public bool bShiftTime1FactorSpecified;

        public System.Collections.Generic.List<DistributedClockSm> liSm = new System.Collections.Generic.List<DistributedClockSm>();
    }

    public class DistributedClockSm
    {
        public int iNumber = -1;
        public System.Collections.Generic.List<DistributedClockSmPdo> liSmPdo = new System.Collections.Generic.List<DistributedClockSmPdo>();
    }
    public class DistributedClockSmPdo
    {
        public int iPdoOsMax;
        public int iPdoOsMin;
        public int iPdoOsFac = -1;
        public int iPdo = -1;
    }
}
