/*
 * Serializes parameter values into the binary configuration file. Callers use Write, which
 * delegates to the virtual ImplWrite and passes the position where the value starts. Each override
 * moves the stream there, writes, and hands back the position after the value through the ref
 * argument. The base class turns value text into bytes by parsing the type declaration and
 * scanning the text with the language model, writing numbers with their bytes reversed from
 * BitConverter order. Derived classes write a recursive device-description value, an EtherCAT data
 * file plus its size, a Profibus array, or a prebuilt PROFINET byte array.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;

using PELTELOR.ElreVia.LegacyHelper;
using _3S.CoDeSys.Core.LanguageModel;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.DeviceEditorCANbus;
using IEC = _3S.CoDeSys.Core.LanguageModel;
using _3S.CoDeSys;


namespace DRAVEVIO.LegacyPLCNode
{
	internal class IoConfigParameterValue
	{
		/// <summary>
		/// Shared by every override; ImplWrite implementations read flags, connector, base type and
		/// value from it.
		/// </summary>
		protected IoConfigParameter _parameter = null;
		
		internal IoConfigParameterValue(IoConfigParameter parameter)
		{
			if (parameter == null)
				throw new ArgumentNullException("parameter");
			
			_parameter = parameter;
		}
		
		/// <summary>
		/// Entry point for all value kinds; the base ImplWrite writes nothing and leaves
		/// nParameterValuePosition as it was.
		/// </summary>
		public void Write(System.IO.FileStream configurationStream, ref int nParameterValuePosition)
		{
			ImplWrite(configurationStream, ref nParameterValuePosition);
		}
		
		protected virtual void ImplWrite(System.IO.FileStream configurationStream, ref int nParameterValuePosition)
		{
		}

        /// <summary>
        /// write value to stream
        /// </summary>
        /// <param name="configurationStream">stream</param>
        /// <param name="value">value</param>
        /// <param name="nLength">value length</param>
        private void WriteValue(System.IO.FileStream configurationStream, object value, int nLength)
        {
            byte[] bData = null;
            String stTEst = value.GetType().ToString();
            
            // The boxed type picks the width: byte 1, Int16 2, Int32 4, Int64 8, Single 4 and
            // Double 8 bytes. A literal int such as 0 is boxed as Int32 and writes four bytes.
            if (value is byte)
            {
                bData = new byte[1];
                bData[0] = (byte)value;
            }
            else if (value is Int16)
                bData = BitConverter.GetBytes((Int16)value);
            else if (value is Int32)
                bData = BitConverter.GetBytes((Int32)value);
            else if (value is Int64)
                bData = BitConverter.GetBytes((Int64)value);
            else if (value is Single)
                bData = BitConverter.GetBytes((float)value);
            else if (value is Double)
                bData = BitConverter.GetBytes((double)value);
            

            // Reverses the BitConverter bytes, so on a little-endian host values go out
            // big-endian: Int16 300 is written as 01 2C.
            Array.Reverse(bData);
            configurationStream.Write(bData, 0, bData.Length);
        }

        /// <summary>
        /// write a primitive type to stream
        /// </summary>
        protected void WriteDataTypeToStream(int nBitLength, string stType, string stValue, System.IO.FileStream configurationStream)
        {
            // get datatype information
            ICompiledType type = GetDatatype(stType);
            // Dispatch is on the parsed type class; nBitLength only chooses the integer width and
            // the string length.
            TypeClass typeClass = type.Class;
            // The value text gets its own scanner; each branch asks it for one token of the
            // expected kind and falls back to zero or a default when none matches.
            IScanner scanner = SystemInstances.LanguageModelMgr.CreateScanner(stValue, false, false, false, false);
            IToken token = null;
            ulong td = 0;
            bool isSigend = false;
            bool isNegativ = false;
            IEC.Operator op = IEC.Operator.None;

            switch (typeClass)
            {
                case TypeClass.Array:
                    this.WriteArrayValues(stType, stValue, configurationStream);
                    break;

                case TypeClass.SInt:
                case TypeClass.Int:
                case TypeClass.DInt:
                case TypeClass.LInt:
                case TypeClass.USInt:
                case TypeClass.UInt:
                case TypeClass.UDInt:
                case TypeClass.ULInt:
                case TypeClass.Byte:
                case TypeClass.Word:
                case TypeClass.DWord:
                case TypeClass.LWord:

                    object objValue = null;
                    
                    // convert to int
                    if (scanner.Match(TokenType.Integer, true, out token) > 0)
                    {
                        Debug.Assert(!(token == null));
                        scanner.GetInteger(token, out td, out isSigend, out op, out isNegativ);
                        // The scanner gives the magnitude; a negative value is written in two's complement.
                        if (isNegativ)
                            td = (ulong)(-(long)td);
                    }
                    

                    // Width comes from nBitLength in whole bytes, e.g. 16 bits selects Int16; text
                    // that is not an integer token leaves td at 0 and writes a zero of that width.
                    switch (nBitLength / 8)
                    {
                        case 1:
                            objValue = (byte)td;
                            break;
                        case 2:
                            objValue = (Int16)td;
                            break;
                        case 4:
                            objValue = (Int32)td;
                            break;
                        case 8:
                            objValue = (Int64)td;
                            break;
                        case 3:
                            break;
                    }

                    WriteValue(configurationStream, objValue, nBitLength);
                    break;

                case TypeClass.Date:
                case TypeClass.TimeOfDay:
                case TypeClass.DateAndTime:

                    // The default DateTime remains when no date token matches. Its seconds offset
                    // is far below the Int32 range, so Convert.ToInt32 throws and the catch writes
                    // four zero bytes.
                    DateTime dt = new DateTime();

                    try
                    {
                        if (scanner.Match(TokenType.Date, false, out token) > 0)
                        {
                            Debug.Assert(!(token == null));
                            scanner.GetDateAndTime(token, out dt, out isNegativ);
                        }

                        WriteDateValue(dt, configurationStream);
                    }
                    catch (System.Exception)
                    {
                        // The int literal writes four zero bytes, the same width WriteDateValue
                        // uses, whatever nBitLength is.
                        WriteValue(configurationStream, 0, nBitLength);
                    }
                    break;

                case TypeClass.Bool:
                case TypeClass.Bit:
                    // Lower-casing lets TRUE and True count as true.
                    string stValueBit = stValue.ToLower();
                    WriteBoolValue(stValueBit, configurationStream);
                    break;

                case TypeClass.Real:
                case TypeClass.LReal:
                    double dNumber = 0;
                    // When no real token matches, dNumber stays 0 and zero is written.
                    if (scanner.Match(TokenType.Real, true, out token) > 0)
                    {
                        Debug.Assert(!(token == null));
                        scanner.GetReal(token, out dNumber, out op, out isNegativ);
                    }
                    // REAL is written as a 4-byte float, LREAL as an 8-byte double.
                    WriteValue(configurationStream, typeClass == TypeClass.Real ? (object)(float)dNumber : dNumber, nBitLength);
                    break;

                
                
                case TypeClass.String:
                case TypeClass.WString:
                    // nBitLength fixes the byte count; WriteStringValue pads or cuts the text to
                    // it.
                    WriteStringValue(stValue, configurationStream, (short)nBitLength);
                    break;
                    
            }
        }

        /// <summary>
        /// write array values to stream in a right order
        /// </summary>
        protected void WriteArrayValues(string stType, string stValue, System.IO.FileStream configurationStream)
        {
            // parse stType
            int nDimension;
            string stBaseType;
            
            this.ParseArrayString(stType, out nDimension, out stBaseType);
            
            // {5,30,0,10,.....}
            string[] values = null;

            if (stValue != string.Empty)
            {
                // Drops the first and last character, meant to be the braces: "{5,30}" becomes
                // "5,30" and then the values 5 and 30.
                stValue = stValue.Substring(1, stValue.Length - 2);
                
                values = stValue.Split(',');
            }

            
            // Runs nDimension + 1 times, so ARRAY [0..3] OF BYTE always writes four elements. With
            // "{5,30}" the bytes are 05 1E 00 00, because missing elements get empty text, which
            // writes zero; surplus values are ignored.
            for (int i = 0; i <= nDimension; i++)
            {
                string stElemValue = String.Empty;

                if (values != null && i < values.Length)
                    stElemValue = values[i];

                // Each element is written with the size of the base type, e.g. 2 bytes for WORD.
                WriteDataTypeToStream(GetDatatype(stBaseType).Size(null) * 8, stBaseType, stElemValue, configurationStream);
            }
        }

        /// <summary>
        /// parse a ARRAY string
        /// </summary>
        private void ParseArrayString(string stType, out int nDimension, out string stBaseType)
        {
            //ARRAY [0..3] OF BYTE
            //Position of ARRAY [    and    ] 01..3
            int nIndexStart = stType.IndexOf('[') + 1;
            int nIndexEnd = stType.IndexOf(']') - nIndexStart;

            // For ARRAY [0..3] OF BYTE the start is just after '[' and the length runs up to ']',
            // giving "0..3".
            string stDim = stType.Substring(nIndexStart, nIndexEnd);
            
            // The upper bound less the lower one, so "0..3" and "1..4" both give 3; a range that
            // does not parse falls back to 0.
            try
            {
                string[] stBounds = stDim.Split(new string[] { ".." }, StringSplitOptions.None);
                nDimension = int.Parse(stBounds[1]) - int.Parse(stBounds[0]);
            }
            catch (System.Exception)
            {
                nDimension = 0;
            }
            
            // position of OF
            int nOfIndex = stType.LastIndexOf("OF");
            // The base type is the single word after the last upper-case OF; "OF BYTE" gives BYTE,
            // while any other word count, such as from two spaces, falls back to "Byte".
            string stBase = stType.Substring(nOfIndex).Trim();

            string[] stParts = stBase.Split(' ');
            if (stParts.Length == 2)
                stBaseType = stParts[1];
            else
                stBaseType = "Byte";
        }

        /// <summary>
        /// write a boolean value to stream
        /// </summary>
        private void WriteBoolValue(string stValue, System.IO.FileStream stream)
        {
            byte bData;
            // The caller has already lower-cased the text; only "true" gives 1, so "1" writes 0,
            // unlike BitfieldCalculator.
            if (stValue == "true")
            {
                bData = (byte)1;
            }
            else
                bData = (byte)0;

            stream.WriteByte(bData);
        }

        /// <summary>
        /// write a date value
        /// </summary>
        private void WriteDateValue(DateTime dateAndTime, System.IO.FileStream stream)
        {
            DateTime datetimeStart =  new DateTime(1970,1,1);
            TimeSpan timeSpan = dateAndTime.Subtract(datetimeStart);
            
            // Whole seconds from the reference time above, rounded to the nearest second; values
            // outside the Int32 range throw OverflowException before anything is written,
            // otherwise four bytes are written.
            int nSecond = Convert.ToInt32(timeSpan.TotalSeconds);
            WriteValue(stream, nSecond, 16);
        }

        /// <summary>
        /// write a string to stream
        /// </summary>
        /// <returns>position in stream</returns>
        private int WriteStringValue(string stValue, System.IO.FileStream configurationStream, short sLengthInBits)
        {
            char[] chars = stValue.ToCharArray();
            int nLength = 0;

            // The byte count is the bit length divided by 8; a length that is not a whole number
            // of bytes uses 80 bytes.
            if (sLengthInBits % 8 == 0)
                nLength = sLengthInBits / 8;
            else
                nLength = 80;

            byte[] arrayChars = new byte[nLength];
            // Text shorter than the count is padded with zero bytes and longer text is cut: "AB"
            // with 32 bits writes the two character bytes followed by two zeros.
            for (int i = 0; i < nLength; i++)
            {
                byte[] read;
                // Each char takes one byte, the low byte of the two that GetBytes gives.
                if (i < chars.Length)
                    read = BitConverter.GetBytes(chars[i]);
                else
                    read = new byte[1];
                arrayChars[i] = read[0];
            }

            configurationStream.Write(arrayChars, 0, nLength);

            return (int)configurationStream.Position;
        }

        /// <summary>
        /// extract the datatype from datatype string
        /// </summary>
        internal static ICompiledType GetDatatype(string stDataType)
        {
            // scanner zerlegt datatype in eine tokenfolge
            IScanner scanner = SystemInstances.LanguageModelMgr.CreateScanner(stDataType, false, false, false, false);
            IParser parser = SystemInstances.LanguageModelMgr.CreateParser(scanner);

            // Static so derived classes can resolve a type's class and size without an instance;
            // callers below wrap it in try blocks and treat a failure as TypeClass.Pointer.
            ICompiledType type = parser.ParseTypeDeclaration();
            return type;
        }

        protected class BitfieldCalculator
        {
            /// <summary>
            /// Packs the sub-elements of a bitfield into a number: sub-element i sets bit i when
            /// its value is "true" or "1" in any case. For an 8-bit field with values true, false,
            /// 1 the result is 1 + 4 = 5. Bits without a sub-element stay 0, and sub-elements past
            /// the bit size are ignored.
            /// </summary>
            internal static long CalculateValue( IDataElement parameter)
            {
                Debug.Assert(parameter.HasSubElements);
                Debug.Assert(!(parameter.BaseType == null));
                long nValue = 0;
                
                // get bitsize of bitfield
                int nBitSize =  (int)parameter.GetBitSize();

                for (int i = 0; i < nBitSize; i++)
                {
                    // get subelement and value
                    IDataElement element = null;

                    string stValue = String.Empty;

                    if (parameter.SubElements.Count > i)
                    {
                        element = parameter.SubElements[i];
                        stValue = element.Value.ToLower();
                    }

                    if (stValue.Equals("true") || stValue.Equals("1"))
                    {
                        nValue = nValue + (long)Math.Pow(2, i);
                    }
                }

                return nValue;
            }
        }
	}
  
    internal class IoDevDescParameterValue : IoConfigParameterValue
	{
        /// <summary>
        /// The device-description parameter behind the wrapper, holding the data-element tree that
        /// is written.
        /// </summary>
        IParameter6 _para;
		
		internal IoDevDescParameterValue(IoConfigParameterDevDesc para)
            : base(para)
		{
			_para = para.Parameter;
		}
        

        /// <summary>
        /// write a parameter value to stream
        /// </summary>
        /// <param name="element"> parameter/ concrete</param>
        /// <param name="configurationStream">filestream</param>
        private void WriteParaValue(IDataElement2 element, System.IO.FileStream configurationStream, IEC.TypeClass type)
        {
            if (element == null)
                throw new ArgumentNullException("element");

            if (configurationStream == null)
                throw new ArgumentNullException("confiugrationStream");

            try
            {
                // get datatype and value
                string stValue = string.Empty;
                // An element is treated as a bitfield when it has sub-elements and the caller
                // resolved a type class other than Pointer; Pointer marks elements without a
                // usable simple type, such as structures.
                int nLength = 0;
                string stDataType = string.Empty;
                
                // bitfield detected
                if (element.HasSubElements && type != TypeClass.Pointer)
                {
                    
                    // parse bitfield into a byte value
                    stValue = BitfieldCalculator.CalculateValue(element).ToString();
                    
                    
                    // Length and base type come from the bitfield element itself, which may be
                    // nested in a structured parameter.
                    nLength = (int)element.GetBitSize();
                    stDataType = element.BaseType;
                    
                    // write to file
                    this.WriteDataTypeToStream(nLength, stDataType, stValue, configurationStream);

                    
                }
                else
                {
                    // standard value
                    if (!element.HasBaseType) // Wurzelelement
                    {
                        // call write parameter for each subelement
                        foreach (IDataElement2 c in element.SubElements)
                        {
                            ICompiledType ct = null;
                            // Pointer is the fallback class: a child without a base type, or whose
                            // type does not parse, is passed on as Pointer so the recursive call
                            // does not treat it as a bitfield.
                            TypeClass tc = TypeClass.Pointer;
                            
                            try
                            {
                                // is subelement determined by a string
                                if (c.HasBaseType)
                                {
                                    stDataType = c.BaseType;
                                    ct = IoConfigParameterValue.GetDatatype(stDataType);
                                    tc = ct.Class;

                                    // retrieve value,length and datatype
                                    stValue = c.Value;
                                    nLength = (int)c.GetBitSize();
                                }
                                else
                                    tc = TypeClass.Pointer; // only to fire the 'catch' mechanism, if the element ist not a simple type
                            }
                            catch
                            {
                                tc = TypeClass.Pointer;
                            }

                            // write to file
                            this.WriteParaValue(c, configurationStream, tc);
                        }
                    }
                    else
                    {
                        // retrieve value,length and datatype
                        stValue = element.Value;
                        stDataType = element.BaseType;
                        // A leaf with zero bit size or no base type writes nothing, leaving the
                        // stream position unchanged.
                        nLength = (int)element.GetBitSize();
                        
                        // sondfall
                        if (nLength != 0 && stDataType != string.Empty)
                            this.WriteDataTypeToStream(nLength, stDataType, stValue, configurationStream);
                    }
                }
            }

            catch (Exception)
            {
                // A value without sub-elements that cannot be written is reported, not skipped.
                if (!element.HasSubElements)
                    throw;
                // reiterate throug poiner parameter
                foreach (IDataElement2 c in element.SubElements)
                {
                    // Fallback path: each sub-element is written on its own, with its type class
                    // resolved from its base type or set to Pointer when that fails.
                    ICompiledType ct = null;
                    TypeClass tc = TypeClass.Pointer;
                    string stDataType = string.Empty;

                    
                    try
                    {
                        // collect information
                        stDataType = c.BaseType;
                        ct = IoConfigParameterValue.GetDatatype(stDataType);
                        tc = ct.Class;
                    }
                    catch
                    {
                        tc = TypeClass.Pointer;
                    }
                    
                    this.WriteParaValue(c, configurationStream, tc);
                }
            }
        }
		
		protected override void ImplWrite(System.IO.FileStream configurationStream, ref int nParameterValuePosition)
		{
			Debug.Assert(!(_parameter == null));

			// move cursor to begin of parameter position
            configurationStream.Position = nParameterValuePosition;
            
			// Only parameters with the Pointer flag get a value from the element tree; for others
			// nothing is written and the returned position equals the start.
			if (_parameter.IsPointer)
			{
                // retrieve datatype information of parameter
                ICompiledType ct = null;
                TypeClass tc = TypeClass.Pointer;
                string stDataType = string.Empty;
                try
                {
                    // Without a base type, or when it fails to parse, the class stays Pointer,
                    // which sends structured parameters down the sub-element loop.
                    IDataElement2 el2 = _para as IDataElement2;
                    if (el2 != null && el2.HasBaseType)
                    {
                        stDataType = _para.BaseType;
                        ct = IoConfigParameterValue.GetDatatype(stDataType);
                        tc = ct.Class;
                    }
                    else
                    {
                        // drop into catch clause
                        tc = TypeClass.Pointer;  
                    }
                }
                catch
                {
                    tc = TypeClass.Pointer;  
                }
                
                // Structures are written child by child; a parameter with a simple type, including
                // a bitfield, goes to WriteParaValue as a whole.
                if (_para.HasSubElements && tc == TypeClass.Pointer) //  iteration through subelements neccessary
                {
                    foreach (IDataElement2 element in _para.SubElements)
                    {
                        this.WriteParaValue(element, configurationStream, tc);
                    }
                }
                else
                {
                    if (_para is IDataElement2)
                        this.WriteParaValue((IDataElement2)_para, configurationStream, tc);
                }
			}
			
			// The position after everything written is handed back, so the next parameter starts
			// there.
			nParameterValuePosition = (int)configurationStream.Position;
		}
	}
	
	/// <summary>
	/// Copies the EtherCAT data stream supplied by the connector into the configuration file, then
	/// records how many bytes were read in a separate size parameter.
	/// </summary>
	class IoEtherCATParameterValue : IoConfigParameterValue
	{
		public IoEtherCATParameterValue(IoConfigParameterEtherCat parameter)
			: base(parameter)
		{
		}
		
		
		protected override void ImplWrite(System.IO.FileStream configurationStream, ref int nParameterValuePosition)
		{
			System.IO.FileStream dataStream = null;
			
			// Errors from the connector or the copy are swallowed; if one occurs before the copy
			// completes, nParameterValuePosition is left unchanged.
			try
			{
				IoEtherCatConnector etherCatConnector = _parameter.Connector as IoEtherCatConnector;
				
				configurationStream.Position = nParameterValuePosition;
				
				// Without an EtherCAT connector nothing is written.
				if (etherCatConnector != null)
				{
					// This method owns the stream from here on: the finally block closes it and
					// deletes its file.
					dataStream = etherCatConnector.GetEtherCATStream();
					
					byte[] data = new byte[dataStream.Length];
					// count is what Read returned and is what the size field records; all of data,
					// sized from the stream length, is copied to the file.
					int count = dataStream.Read(data, 0, (int)dataStream.Length);

					foreach (byte b in data)
                    {
                        configurationStream.WriteByte(b);
                    }
					
					// Set before the size is patched, because patching moves the stream position
					// elsewhere; callers must rely on nParameterValuePosition, not on the stream's
					// position.
					nParameterValuePosition = (int)configurationStream.Position;

					try
					{
						// write size of the EtherCAT XML-obj into memory place reserved for it
						IoConfigParameterEtherCat parameter = etherCatConnector.GetFileSizeParameter();
						int nFilePosition = parameter.FilePosition;
						// The size goes four bytes past the size parameter's own file position.
						nFilePosition += 4;
						// write as big endian
						byte[] bytes = System.BitConverter.GetBytes(count); 
						// Reversed like in WriteValue, giving big-endian bytes on a little-endian
						// host.
						Array.Reverse(bytes);
						
						configurationStream.Position = nFilePosition;
						configurationStream.Write(bytes, 0, 4);
					}
					catch
					{
						//also continue in the case of an error
					}
				}
			}
			catch
			{
				//also continue in the case of an error
			}
			finally
			{
				// delete temporary file after use
				if (dataStream != null)
				{
					// FileInfo is created before Close so the name is still available, and the
					// file is deleted only after Close releases it.
					System.IO.FileInfo fileInfo = new System.IO.FileInfo(dataStream.Name);
					dataStream.Close();
					if (fileInfo.Exists)
						fileInfo.Delete();
				}
			}
		}
	}
	
	/// <summary>
	/// Writes a user-defined parameter as an array: its base type text is parsed as an ARRAY
	/// declaration and its value as a braced, comma-separated list.
	/// </summary>
	class IoDravevioProfibusParameterValue : IoConfigParameterValue
	{
		internal IoDravevioProfibusParameterValue(IoConfigParameterUserDefined parameter)
		    : base(parameter)
		{
		}
		
		
		protected override void ImplWrite(System.IO.FileStream configurationStream, ref int nParameterValuePosition)
		{
			configurationStream.Position = nParameterValuePosition;
			//write string to config file
			WriteArrayValues(_parameter.BaseType, _parameter.Value, configurationStream);
			
			nParameterValuePosition = (int)configurationStream.Position;
		}
	}
	
	class IoDravevioProfiNetParameterValue : IoConfigParameterValue
	{
		/// <summary>
		/// Typed reference to the same object as _parameter, needed to reach the PROFINET byte
		/// array.
		/// </summary>
		IoConfigParameterProfiNet _parameterProfiNet = null;
		
		internal IoDravevioProfiNetParameterValue(IoConfigParameterProfiNet parameter)
		    : base(parameter)
		{
			_parameterProfiNet = parameter;
		}
		
		
		protected override void ImplWrite(System.IO.FileStream configurationStream, ref int nParameterValuePosition)
		{
			configurationStream.Position = nParameterValuePosition;
			//write string to config file
			if (_parameterProfiNet != null)
			{
				// The bytes are written as returned, with no reversal or padding.
				byte[] paraBytes = _parameterProfiNet.GetProfiNetParameterByteStream();
				// write assembled config byte array to stream
				configurationStream.Write(paraBytes, 0, paraBytes.Length);
			}
			nParameterValuePosition = (int)configurationStream.Position;
		}
	}
}
