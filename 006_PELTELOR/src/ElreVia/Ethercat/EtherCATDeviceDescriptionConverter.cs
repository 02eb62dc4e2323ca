/*
 * Turns EtherCAT XML description streams into builder objects held in the shared _devdescbuilders
 * list. Import empties that list and hands the stream to ReadEthercatXMLFile. ReadEthercatFile
 * deserializes an EtherCATInfo document and adds one ETCXmlDevice per listed device.
 * ReadEthercatModuleFile adds one ETCModule per module from an EtherCATModule document. Static
 * helpers turn hex or decimal text into hex strings or byte arrays, and BuildIecIdentifier turns
 * names into IEC identifiers.
 */
using System;
using System.IO;
using System.ComponentModel.Design;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.ApplicationObject;
using System.Xml;
using System.Xml.Serialization;
using PELTELOR.ElreVia.Ethercat.EtherCATInfoClass;
using _3S.CoDeSys.Core.LanguageModel;
using PELTELOR.ElreVia.Ethercat.EtherCATModuleClass;

namespace PELTELOR.ElreVia.Ethercat
{
    /// <summary>
    /// Description of EtherCATDeviceDescriptionConverter.
    /// </summary>
    [TypeGuid("{C4AFD144-43DA-4046-8C57-EDD48E9BE8ED}")]
    public partial class EthercatDeviceDescriptionConverter : IDeviceDescriptionConverter
    {
        //================================
        // IDeviceDescriptionConverter Interface
        #region DeviceDescriptionConverter Interface

        public bool Import(Stream stream, String stStreamName)
        {
            // Clearing first means builders from a stream imported earlier are not carried into
            // this import.
            _devdescbuilders.Clear();
            ReadEthercatXMLFile(stream, stStreamName);
            // The result is true whatever was read, so the caller cannot tell an empty import from
            // a full one.
            return true;
        }

        #endregion

        /// <summary>
        /// Upper-casing first lets both "#x" and "#X" be stripped, so "#x1a" gives "1A". Decimal
        /// text is re-formatted, so "16" gives "10". Text that does not parse leaves l at 0 and
        /// gives "0".
        /// </summary>
        internal static string GetStringValueHex(string stValue)
        {
            stValue = stValue.ToUpperInvariant();
            if (stValue.Contains("#X"))
            {
                stValue = stValue.Replace("#X", "");
                return stValue;
            }
            else
            {
                try
                {
                    ulong l;
                    ulong.TryParse(stValue, out l);
                    return l.ToString("X");
                }
                catch
                {
                }
            }
            return "";
        }
        
        /// <summary>
        /// Only '0'-'9' and 'A'-'F' count, in either case: A + 6 is exclusive, so 'G' is rejected.
        /// </summary>
        public static bool IsHexDigit(char c)
        {
            int iDec;
            int A = Convert.ToInt32('A');
            int zero = Convert.ToInt32('0');
 
            c = char.ToUpper(c);
            iDec = Convert.ToInt32(c);
            if (iDec >= A && iDec < A + 6)
            {
                return true;
            }
            if (iDec >= zero && iDec < zero + 10)
            {
                return true;
            }
            return false;
        }
 
        /// <summary>
        /// The input must be 1 or 2 characters. A pair that does not parse as hex leaves newByte at
        /// 0.
        /// </summary>
        private static byte HexToByte(string hex)
        {
            if (hex.Length > 2 || hex.Length <= 0)
            {
                throw new ArgumentException("hex must be 1 or 2 characters in length");
            }
            byte newByte;
            byte.TryParse(hex, System.Globalization.NumberStyles.HexNumber, null, out newByte);
            return newByte;
        }
 
        /// <summary>
        /// discarded counts every character dropped. Example: "0x1A2" drops 'x', leaving "01A2",
        /// giving {0x01, 0xA2} with discarded 1. "ABC" drops the odd trailing 'C', giving {0xAB}.
        /// </summary>
        public static byte[] GetBytes(string hexString, out int discarded)
        {
            discarded = 0;
            string newString = "";
            char c;
            // remove all none A-F, 0-9, characters
            for (int i = 0; i < hexString.Length; i++)
            {
                c = hexString[i];
                if (IsHexDigit(c))
                    newString += c;
                else
                    discarded++;
            }
            // if odd number of characters, discard last character
            if (newString.Length % 2 != 0)
            {
                discarded++;
                newString = newString.Substring(0, newString.Length - 1);
            }
 
            int byteLength = newString.Length / 2;
            byte[] bytes = new byte[byteLength];
            string hex;
            int j = 0;
            for (int i = 0; i < bytes.Length; i++)
            {
                // j steps two characters per output byte, so byte i comes from characters 2i and
                // 2i+1.
                hex = new String(new Char[] { newString[j], newString[j + 1] });
                bytes[i] = HexToByte(hex);
                j = j + 2;
            }
            return bytes;
        }
        
        /// <summary>
        /// stBase must be non-empty because stBase[0] is read unconditionally. Example: "2
        /// Axis-Drive" gets '_' for the leading digit, keeps "2", collapses ' ' and '-' to single
        /// underscores, and gives "_2_Axis_Drive".
        /// </summary>
        public string BuildIecIdentifier(string stBase)
        {
			bool fPrevUnderscore = false;
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			if ("0123456789".IndexOf(stBase[0]) >= 0) {
				sb.Append('_');
				fPrevUnderscore = true;
			}
				
			for (int i = 0; i < stBase.Length; ++i) {
				char ch = stBase[i];
				
				if ((ch >= '0' && ch <= '9') || (ch >= 'a' && ch <= 'z') || (ch >= 'A' && ch <= 'Z')) {
					sb.Append(ch);
					fPrevUnderscore = false;
				}
				else if (!fPrevUnderscore) {
					sb.Append('_');
					fPrevUnderscore = true;
				}
			}
			String sbTempString = sb.ToString();
            
			//Avoid keyword corruptions. Append underscore if any IEC61131 keyword occurs.
			IScanner scanner = SystemInstances.LanguageModelMgr.CreateScanner(sbTempString, false, false, false, false);
			IToken token = null;
			scanner.GetNext(ref token);
			// Only the first token is checked. Anything the scanner does not class as an
			// identifier gets a trailing underscore.
			if (token.Type != TokenType.Identifier) 
			{
				sbTempString += '_';
			}
			return sbTempString;
        }

        /// <summary>
        /// Returns null when the document's root does not match EtherCATModule, rather than
        /// throwing.
        /// </summary>
        private EtherCATModuleClass.EtherCATModule ReadModuleFile(Stream fsSource)
        {
            XmlTextReader r = new XmlTextReader(fsSource);
            // A null resolver keeps the reader from fetching external DTDs or entities named in
            // the XML.
            r.XmlResolver = null;
            EtherCATModuleClass.EtherCATModule res = null;
            if (r != null)
            {
                XmlSerializer ser = new XmlSerializer(typeof(EtherCATModuleClass.EtherCATModule));
                // CanDeserialize tests the root element first, so a stream of another kind is
                // skipped instead of raising an exception.
                if (ser.CanDeserialize(r))
                {
                    object o = ser.Deserialize(r);
                    System.Type t = o.GetType();
                    if (o is EtherCATModuleClass.EtherCATModule)
                        res = (EtherCATModuleClass.EtherCATModule) o;
                }
                r.Close();
            }
            return res;
        }

        private void ReadEthercatModuleFile(Stream fsSource, string fsName)
        {
            EtherCATModuleClass.EtherCATModule eci = ReadModuleFile(fsSource);
            if (eci != null)
            {
                // Every module gets the document's single Vendor and the same source file path.
                foreach (EtherCATModuleClass.ModuleType m in eci.Modules)
                {
                    ETCModule etcm = new ETCModule() {Vendor = eci.Vendor, Module = m};
                    // GetFullPath resolves a relative fsName against the process's current
                    // directory.
                    string fullName = Path.GetFullPath(fsName);
                    etcm.sFileName = fullName;
                    _devdescbuilders.Add(etcm);
                }
            }
        }


        /// <summary>
        /// Devices found here are added to _devdescbuilders alongside any already present; nothing
        /// is cleared.
        /// </summary>
        private void ReadEthercatFile(Stream fsSource, string fsName)
        {
            EtherCATInfoClass.EtherCATInfo eci = null;
            XmlTextReader r = new XmlTextReader(fsSource);
            r.XmlResolver = null;
            if (r != null)
            {
                if (fsSource != null)
                {
                    XmlSerializer ser = new XmlSerializer(typeof(EtherCATInfoClass.EtherCATInfo));
                    if (ser.CanDeserialize(r))
                    {
                        object o = ser.Deserialize(r);
                        Type t = o.GetType();
                        if (o is EtherCATInfoClass.EtherCATInfo)
                        {
                            eci = (EtherCATInfoClass.EtherCATInfo)o;
                            // One ETCXmlDevice is created per device entry, and every one shares
                            // the document's Vendor and full file path.
                            foreach (EtherCATInfoClass.EtherCATInfoDescriptionsDevice etcd in eci.Descriptions.Devices)
                            {
                                ETCXmlDevice builder = new ETCXmlDevice();
                                string fullName = Path.GetFullPath(fsName);
                                builder.sFileName = fullName;
                                builder.Device = etcd;
                                builder.Vendor = eci.Vendor;
                                _devdescbuilders.Add(builder);
                            }
                        }
                    }
                }
                // The reader is closed whether or not the content was recognized.
                r.Close();
            }
        }

    }
}
