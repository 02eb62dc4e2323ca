using System;
using System.IO;

using System.Collections;
using PELTELOR.ElreVia.LegacyHelper;
using System.Diagnostics;

namespace DRAVEVIO.LegacyPLCNode
{
    /// <summary>
    /// File layout: a 24-byte header, then 20-byte connector records indexed by ConnectorIndex,
    /// then 16-byte parameter records, then the data area holding pointer values.
    /// </summary>
    public class WriteConfiguration
    {
        private Header _header;
        private Configuration _configuration;
        /// <summary>
        /// Konstruktor of class write Configuration
        /// a instance of Configuration
        /// </summary>
        /// <param name="configuration"></param>
        public WriteConfiguration(Configuration configuration)
        {
            _configuration = configuration;
            _header = new Header(10000);
        }
        
        /// <summary>
        /// is called by class DeviceNode. Creates the file and calls methods to write the binary
        /// information to file.
        /// </summary>
        /// <param name="stFileName"></param>
        public void Write(string stFileName)
        {
            FileInfo configurationInfo;
            FileStream stream = null;
            ArrayList paramAL = new ArrayList();      /// array list for all pointer in file 
           /// path  + name 
            try
            {
                configurationInfo = new FileInfo(stFileName);

                string dir = Path.GetDirectoryName(stFileName);
                DirectoryInfo exist = new DirectoryInfo(dir);
                if (!exist.Exists)
                    exist.Create();

                stream = configurationInfo.Create();    /// create file
                Debug.Assert(stream != null);

                // The first 24 bytes are reserved for the header. It is written last, once the
                // total length is known.
                stream.Position = (long)24;

                /// offset 24 = end of header in file
                /// 20 = length of a connector data
                foreach (IIoConfigConnector curConnector in _configuration.Connectors)
                {
                    // The position comes from the connector index and not from the iteration
                    // order. Index 3, for example, lands at 24 + 3*20 = 84. Two connectors with
                    // the same index overwrite each other.
                    int connectorPosition = 24 + curConnector.ConnectorIndex * 20;
                    WriteConnector(stream, curConnector, connectorPosition);

                    int nParamCount = 0;
                    /// if a connector has parameter write them down to the file
                    if (curConnector.Parameters.Count > 0)
                    {
                        // Parameters start at the offset supplied by the connector and are then
                        // packed back to back, 16 bytes each.
                        int nParamPosition = curConnector.OffsetToParameterList;
                        /// calculate the first position of the parameters

                        foreach (IIoConfigParameter ioCurParameter in curConnector.GetParameterSorted())
                        {

                            // The record position is stored so that WriteOffsetToParameter can
                            // patch the pointer field later.
                            ioCurParameter.FilePosition = nParamPosition;  /// actually written position will
                                                                        /// be stored into the parameter
                            /// write the parameter
                            WriteParameters(stream, ioCurParameter, nParamPosition);
                            /// next parameter should be written after the existing parameter
                            nParamPosition = (int)stream.Position;

                            // Only pointer parameters that are not channels are collected here.
                            // They get their value data written in the data area after all records
                            // are in place.
                            if (ioCurParameter.IsPointer && !ioCurParameter.IsChannel)          /// safe only pointer in ParamAL
                            {                                     /// channel parameters are stored with other parameters
                                paramAL.Insert(nParamCount, ioCurParameter);
                                nParamCount++;
                            }
                        }
                    }
                }
                /// after all connector and parameters are written, the position where the additional data is written 
                /// is equal to the length of the stream.

                /// write pointer to file

                _header.OffsetDataArea = (int)stream.Length;

                // The data area begins at the current end of the file. ioPV.Write advances
                // dataPosition past each value it writes.
                int dataPosition = (int)stream.Length;

                IoConfigParameterValue ioPV;
                foreach (IoConfigParameter param in paramAL)
                {
                    ioPV = null;
                    /// Profibus or EtherCAT help class for serialisation
                    if (param is IoConfigParameterEtherCat)
                    {
                        // Only EtherCAT parameter 1 receives a pointer and a value. Parameter 2 is
                        // collected but neither patched nor written here.
                        if (param.ID == 1)
                        {
                            ioPV = new IoEtherCATParameterValue(param as IoConfigParameterEtherCat);
                            /// Parameter itself can not written yet, because of EtherCATNode.Refresh
                            WriteOffsetToParameter(param, dataPosition, stream);    /// stream stays at old position
                        }
                    }
                    else
                    {
                        // Patches the pointer before the value is written, so the pointer holds
                        // the start of this parameter's data.
                        WriteOffsetToParameter(param, dataPosition, stream);    /// stream stays at old position
                       
                        if (param is IoConfigParameterUserDefined)
                            ioPV = new IoDravevioProfibusParameterValue(param as IoConfigParameterUserDefined);
                        else
                        {
                            if (param is IoConfigParameterProfiNet) 
                                ioPV = new IoDravevioProfiNetParameterValue(param as IoConfigParameterProfiNet);
                            else
                            {
                                /// DevDesc Parameter
                                if (param is IoConfigParameterDevDesc)
                                    ioPV = new IoDevDescParameterValue(param as IoConfigParameterDevDesc);
                                else
                                    ioPV = new IoConfigParameterValue(param);
                            }
                        }
                    }
                    if (ioPV != null)
                        ioPV.Write(stream, ref dataPosition);   /// stream is positioned at the end of parameters, param value is written

                }
                // Assumes connector indices are dense from 0 to ConnectorCount-1. With 3
                // connectors this gives 24 + 60 = 84.
                _header.OffsetIoConfigParameterList = 24 + 20 * _configuration.ConnectorCount;

                /// now write the header in our configuration-file, because we need the complete length of the configuration-file
                /// why ? because EtherCAT-Device writes a additional data to configuration-file
                _header.TotalSize = (int)stream.Length;
                _header.WriteToStream(stream);
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }
        }

        /// <summary>
        /// Jeder Parameter braucht einen Offset auf die Parameterdaten.
        /// Die Parameterdaten muessen von jedem einzelnen Parameter   auf die Groessen geprueft werden.
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="nValuePosition"></param>
        /// <param name="stream"></param>
        private void WriteOffsetToParameter(IIoConfigParameter parameter, int nValuePosition, System.IO.FileStream stream)
        {
           
            // The pointer field sits at bytes 4 to 7 of the parameter record, directly after the
            // 4-byte ID.
            stream.Position = (long)(parameter.FilePosition + 4);
            parameter.ValueOrPointer = nValuePosition;
            byte[] arBytes = BitConverter.GetBytes(parameter.ValueOrPointer);
            Array.Reverse(arBytes);
            stream.Write(arBytes, 0, arBytes.Length);
        }
        /// <summary>
        /// writes a parameter at the given position to stream
        /// </summary>
        /// <param name="stream"></param>
        private void  WriteParameters(System.IO.FileStream configurationStream, IIoConfigParameter parameter, int nParameterPosition)
        {
            // Record layout, assuming each field is 4 bytes: ID, value or pointer, data type,
            // length in bits, flag, each big-endian, 20 bytes in total. The buffer holds only 16,
            // so wider fields overflow the Array.Copy.
            byte[] parameterData = new byte[16];
            int iPos = 0;

            byte[] arBytes = BitConverter.GetBytes(parameter.ID);
            Array.Reverse(arBytes);

            byte[] arBytesVal = BitConverter.GetBytes(parameter.ValueOrPointer);
            Array.Reverse(arBytesVal);

            byte[] arBytesType = BitConverter.GetBytes(parameter.DataType);
            Array.Reverse(arBytesType);

            byte[] arBytesLength = BitConverter.GetBytes(parameter.LengthInBits);
            Array.Reverse(arBytesLength);

            byte[] arBytesFlag = BitConverter.GetBytes((int)parameter.Flag);
            Array.Reverse(arBytesFlag);

            Array.Copy(arBytes, 0, parameterData, iPos, arBytes.Length);
            iPos += arBytes.Length;

            Array.Copy(arBytesVal, 0, parameterData, iPos, arBytesVal.Length);
            iPos += arBytesVal.Length;

            Array.Copy(arBytesType, 0, parameterData, iPos, arBytesType.Length);
            iPos += arBytesType.Length;

            Array.Copy(arBytesLength, 0, parameterData, iPos, arBytesLength.Length);
            iPos += arBytesLength.Length;

            Array.Copy(arBytesFlag, 0, parameterData, iPos, arBytesFlag.Length);
            iPos += arBytesFlag.Length;

            configurationStream.Position = nParameterPosition;
            configurationStream.Write(parameterData, 0, parameterData.Length); /// at the moment 16 Byte per Parameter
        }
        /// <summary>
        /// writes a connector at the given position into the configurationStream
        /// 20 byte per connector written
        /// </summary>
        /// <param name="configurationStream"></param>
        private void WriteConnector(System.IO.FileStream configurationStream, IIoConfigConnector connector, int nConnectorPosition)
        {
            // The five fields are assumed to total exactly 20 bytes, for example five 4-byte ints.
            // Any larger total throws during the copy.
            byte[] connectorData = new byte[20];
            int iPos = 0;

            byte[] arBytesType = BitConverter.GetBytes(connector.ConnectorModuleType);
            Array.Reverse(arBytesType);

            byte[] arBytesFlag = BitConverter.GetBytes(connector.DiagnosticFlag);
            Array.Reverse(arBytesFlag);

            byte[] arBytesNrOfParam = BitConverter.GetBytes(connector.NumberOfParameters);
            Array.Reverse(arBytesNrOfParam);

            byte[] arBytesOffsetParam = BitConverter.GetBytes(connector.OffsetToParameterList);
            Array.Reverse(arBytesOffsetParam);

            byte[] arBytesOffFatherNode = BitConverter.GetBytes(connector.OffsetToFatherNode);
            Array.Reverse(arBytesOffFatherNode);

            Array.Copy(arBytesType, 0, connectorData, iPos, arBytesType.Length);
            iPos += arBytesType.Length;

            Array.Copy(arBytesFlag, 0, connectorData, iPos, arBytesFlag.Length);
            iPos += arBytesFlag.Length;

            Array.Copy(arBytesNrOfParam, 0, connectorData, iPos, arBytesNrOfParam.Length);
            iPos += arBytesNrOfParam.Length;

            Array.Copy(arBytesOffsetParam, 0, connectorData, iPos, arBytesOffsetParam.Length);
            iPos += arBytesOffsetParam.Length;

            Array.Copy(arBytesOffFatherNode, 0, connectorData, iPos, arBytesOffFatherNode.Length);
            iPos += arBytesOffFatherNode.Length;

            configurationStream.Position = nConnectorPosition;
            configurationStream.Write(connectorData, 0, connectorData.Length); /// 20 byte per connector
        }

    }
}
