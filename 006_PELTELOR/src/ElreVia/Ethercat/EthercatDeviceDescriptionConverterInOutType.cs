/*
 * Maps data type names from device descriptions onto IEC standard type names and creates builder
 * value types for them. ConvertTypes compares without regard to case and folds aliases, for
 * example "uint16" to UINT and "float" to REAL. CreateInOutType prefixes the converted name with
 * PREFIX_STD and a colon, asks the builder for that type, and returns the full name through the
 * out parameter.
 */
namespace PELTELOR.ElreVia.Ethercat
{
	using System;

	using _3S.CoDeSys.DeviceObject;
	using _3S.CoDeSys.DeviceObject.DeviceDescriptionBuilder;
	
	  public partial class EthercatDeviceDescriptionConverter : IDeviceDescriptionConverter
    {
        public class InOutType
        {

            public static string ConvertTypes( string stype )
            {
                string rettype = String.Empty;

                switch( stype.ToUpperInvariant() )
				{
					case "BIT":
					case "BOOL":
						rettype = "BIT"; break;

					// Bytetypen
					case "BYTE":
						rettype = "BYTE"; break;

					// 16-bit Datentypen
					case "INT":
					case "INT16":
						rettype = "INT"; break;

					case "UINT":
					case "UINT16":
						rettype = "UINT"; break;

					// 8-bit Datentypen
					case "USINT":
					case "UINT8":
						rettype = "USINT"; break;

					case "SINT":
					case "INT8":
						rettype = "SINT"; break;

					// 32-bit Datentypen
					case "DINT":
					case "INT32":
						rettype = "DINT"; break;

					case "UDINT":
					case "UINT32":
						rettype = "UDINT"; break;

					case "DWORD":
						rettype = "DWORD"; break;

					case "WORD":
						rettype = "WORD"; break;

					case "REAL32":
					case "REAL":
					case "FLOAT":
						rettype = "REAL"; break;

					// 64-bit Datentypen
					case "REAL64":
					case "LREAL":
						rettype = "LREAL"; break;

					case "LWORD":
						rettype = "LWORD"; break;

					case "LINT":
						rettype = "LINT"; break;

					case "ULINT":
						rettype = "ULINT"; break;

					// Unknown names that start with BIT, such as "BIT3", become BIT, and every
					// other unknown name falls back to BYTE. A non-null input therefore never
					// yields an empty string.
					default:
						// Bit1 - Bit8
						if( stype.ToUpperInvariant().StartsWith( "BIT" ) == true )
						{
							rettype = "BIT";
						}
						else
						{
							rettype = "BYTE";
						}
						break;
				}

                return rettype;
            }


            // Datenstrukturverwaltung
            public static IBuilderValueType CreateInOutType(  string stype,
																IBuilder builder, out string svalueType )
			{
				svalueType = PREFIX_STD + ":" + ConvertTypes( stype );
					
				return builder.CreateValueType( svalueType );
			}
		}
	}

}
