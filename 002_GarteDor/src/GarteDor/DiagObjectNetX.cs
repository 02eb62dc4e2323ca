using System;
using System.Collections.Generic;
#if !CODESYS_V2
using _3S.CoDeSys.DeviceObject;
#endif
using System.Diagnostics;
using System.Text;
using System.Threading;
using ErrorLogging;

namespace GarteDor
{
    internal class DiagObjectNetX : DiagObject
    {
        //Max number of slaves is defined as 127. So, the maximum number of slaves we require to
        //read is 127. Same will be assigned to an array.
        private const int MAX_PNET_SLAVES = 127;
        public static SCAN_INDICATION_RESP[] ScanIndications = 
                                              new SCAN_INDICATION_RESP[MAX_PNET_SLAVES];

        //Number of indications received upon the scanCommand being sent. This number
        //should be high enough for the number of slaves
        public static int NumOfIndicationsReceived = 0;

        //SCAN_INDICATION_RESPONSE in an Array of Structure
        public struct SCAN_INDICATION_RESP 
        {
            public UInt32 IPAddress;       //slave's IP address
            public UInt32 NetMask;         //netmask of the network
            public UInt32 GwyAddr;         //gateway address of the network
            public UInt16 NameLen;         //length of the station name
            public UInt16 TypeLen;         //length of the station type
            public UInt16 VendorId;        //vendor id of the station
            public UInt16 DeviceId;        //device id of the station
            public UInt16 DeviceRole;      //slaves role in the network
            public byte[] MACAddr;           //slave's MAC address
            public string NameofStation;   //name of the slave station
            public string TypeofStation;   //type of the slave
        };
       
        private bool initialized = false;
        private UInt32 numberOfTasks;
        //TaskList where the TaskNetX objects are stored.
        List<TaskNetX> taskList;
        public static string DcpName;
        public static byte[] MacAddress;
        public static byte[] IPAddress;
        public static byte[] GWYAddress;
        public static byte[] NetworkMask;
        public static string ErrorString;
        public static string ErrorStringStopPNETCommunication;

        public override void BuildObject()
        {
        }

        public DiagObjectNetX(UInt16 couplerIndex, PlcOnlineConnection con) : base(couplerIndex, con)
        {
            taskList = new List<TaskNetX>();
            if (con == null)
            {
                 ErrorString = "DiagObjectNetX constr called without valid CON";
                 Trace.WriteLine(ErrorString);
            }
            else
            {
                Trace.WriteLine("DiagObjectNetX constr called with valid CON");
                initialized = true;
                OnlineConnection = con;
                OnlineConnection.OnLogout += new EventHandler(OnlineConnection_OnLogout);
            }
        }

        bool CheckMsgForErrors(Byte[] result, ref UInt32 Status)
        {
            if ((result[0] != 0x52) ||      // Service
                (result[22] != 0) || (result[23] != 0))     // Error
            {
                Status = 0;
                Status = (UInt32)(result[22] + (UInt16)(256*result[23])) ;
                return false; // error exists
            }
            if ((result[48] != 0) || (result[49] != 0) ||  // Status1
                (result[50] != 0) || (result[51] != 0))    // Status 2
            {
                Status = 0;
                Status = (UInt32)result[48] +
                         (UInt32)(256 * result[49]) +
                         (UInt32)(65536 * result[50]) +
                         (UInt32)(16777216 * result[51]);
                return false; // error exists
            }
            else return true;
        }

        public List<TaskNetX> TaskList
        {
            get
            {
                 return taskList;
            }
        }

        public UInt32 NumberOfTasks
        {
            get
            {
                return numberOfTasks;
            }

            set
            {
                numberOfTasks = value;
            }
        }

        private void OnlineConnection_OnLogout(object sender, EventArgs e)
        {
            initialized = false;
        }

        private void OnlineConnection_Refresh_start(object sender, EventArgs e)
        {
        }

        public bool SendMinimumConfig()
        {
            UInt32 confirmedStatus = 0;
            Byte[] msg = PlcMessageMinimumConfiguration;
            Byte[] resp = SendAndReceiveMessage(msg, 500, msg.Length);
            System.Threading.Thread.Sleep(1000);
            if (!CheckMsgForErrors(resp, ref confirmedStatus))
            {
                if (confirmedStatus == 0)
                {
                    //LostConnection
                    ErrorString = "lostconnection";
                }
                else
                {
                    ErrorString = confirmedStatus.ToString("X");
                }
                return false;
            }
            return true;
        }

        public bool SendMinimumConfigEnd()
        {
            UInt32 confirmedStatus = 0;
            Byte[] msg = PlcMessageMinimumConfigurationEnd;
            Byte[] resp = SendAndReceiveMessage(msg, 80, msg.Length);
            System.Threading.Thread.Sleep(1000);
            if (!CheckMsgForErrors(resp, ref confirmedStatus))
            {
                if (confirmedStatus == 0)
                {
                    //LostConnection
                    ErrorString = "lostconnection";
                }
                else
                {
                    ErrorString = confirmedStatus.ToString("X");
                }
                return false;
            }
            return true;
        }

        public bool StartPNETCommunication()
        {
            UInt32 confirmedStatus = 0;
            Byte[] msg = PlcMessageStartCommunication;
            Byte[] resp = SendAndReceiveMessage(msg, 80, msg.Length);
            System.Threading.Thread.Sleep(1000);
            if (!CheckMsgForErrors(resp, ref confirmedStatus))
            {
                if (confirmedStatus == 0)
                {
                    //LostConnection
                    ErrorString = "lostconnection";
                }
                else
                {
                    ErrorString = confirmedStatus.ToString("X");
                }
                return false;
            }
            return true;
        }

        public bool StopPNETCommunication()
        {
            UInt32 confirmedStatus = 0;
            Byte[] msg = PlcMessageStopCommunication;
            Byte[] resp = SendAndReceiveMessage(msg, 80, msg.Length);
            System.Threading.Thread.Sleep(1000);
            if (!CheckMsgForErrors(resp, ref confirmedStatus))
            {
                if (confirmedStatus == 0)
                {
                    //LostConnection
                    ErrorStringStopPNETCommunication = "lostconnection";
                }
                else
                {
                    ErrorStringStopPNETCommunication = confirmedStatus.ToString("X");
                }
                return false;
            }
            return true;
        }

        public bool IssueScanCommand()
        {
            //Initialize the number of indications to Zero.
            NumOfIndicationsReceived = 0;
            UInt32 indConfirmedStatus = 0;
            UInt32 confirmedStatus = 0;
            Byte[] msg = PlcMessageScanSlaves;
            //LAN interface
            msg[64] = 0x04;
            Byte[] resp = SendAndReceiveMessage(msg, 74, msg.Length);
            System.Threading.Thread.Sleep(1000);
            if (!CheckMsgForErrors(resp, ref confirmedStatus))
            {
                if (confirmedStatus == 0)
                {
                    //LostConnection
                    ErrorString = "lostconnection";
                }
                else
                {
                    ErrorString = GarteDor.Properties.Resources.ScanNetxErrorStatus + confirmedStatus.ToString("X");
                }
                return false;
            }
            System.Threading.Thread.Sleep(1000);

            while (true)
            {
                Byte[] ind_msg = PlcMessageScanSlavesGetInd;
                Byte[] indresp = SendAndReceiveMessage(ind_msg, 700, ind_msg.Length);
                //Checks for the error in the GET_IND request
                if (!CheckMsgForErrors(indresp, ref confirmedStatus))
                {
                    if (confirmedStatus == 0)
                    {
                        ErrorString = "no indications received";
                    }
                    else
                    {
                        ErrorString = GarteDor.Properties.Resources.GetIndNetxErrorStatus + confirmedStatus.ToString("X");
                    }
                    return false;
                }

                try
                {
                    var rsp = new ArrayResolver(indresp);
                    indConfirmedStatus = rsp.ToUInt32(52); //Command 
                    //Anything other than 0xC24 means that no more indications are received
                    if (indConfirmedStatus != 0xC24)
                    {
                        break;
                    }
                    SCAN_INDICATION_RESP info = new SCAN_INDICATION_RESP();
                    info.IPAddress = rsp.ToUInt32(64);
                    info.NetMask = rsp.ToUInt32(68);
                    info.GwyAddr = rsp.ToUInt32(72);
                    info.NameLen = rsp.ToUInt16(76);
                    info.TypeLen = rsp.ToUInt16(78);
                    info.VendorId = rsp.ToUInt16(80);
                    info.DeviceId = rsp.ToUInt16(82);
                    info.DeviceRole = rsp.ToUInt16(84);
                    info.MACAddr = new Byte[6];
                    Array.Copy(indresp, 86, info.MACAddr, 0, 6);
                    info.NameofStation = rsp.CharArrayToString(92, info.NameLen);
                    info.TypeofStation = rsp.CharArrayToString(92 + info.NameLen, info.TypeLen);
                    //Store the values in array indices until break condition is satisfied. 
                    ScanIndications.SetValue(info, NumOfIndicationsReceived);
                    NumOfIndicationsReceived++;
                }
                catch (Exception exp)
                {
                    //Error in retreiving the Scan Indication Command fromArrayResolver
                    ErrorString = "Error during encoding of ScanIndication";
                    ErrorLogging.ReportExcept.ReportException(exp, ErrorString, false);
                    return false;
                }

                System.Threading.Thread.Sleep(200);
            };
            return true;
        }


        internal void InitializeNetXInformation()
        {
            if (initialized)
            {
                Trace.WriteLine("InitializeNetXInformation -> already INIT");
            }
            Trace.WriteLine("InitializeNetXInformation -> INIT");
            initialized = true;
            OnlineConnection.OnLogout += new EventHandler(OnlineConnection_OnLogout);
        }

        internal void DisposeNetXInformation()
        {
            initialized = false;
        }
        public bool SetDCPName(ProfinetScanControl ScanCtrl)
        {
            DcpName = ScanCtrl.ConfStationName.Text;
            string[] sArray;
            sArray = ScanCtrl.MACAddress.Text.Split(new string[] { "-" }, StringSplitOptions.RemoveEmptyEntries);
            MacAddress = new byte[6];
            int index = 0;
            foreach (string octet in sArray)
            {
                MacAddress[index] = Convert.ToByte(octet, 16);
                index++;
            }

            UInt32 confirmedStatus = 0;
            Byte[] msg = PlcMessageSetDcpName;

            Byte[] resp = SendAndReceiveMessage(msg, msg.Length + 254, msg.Length);
            System.Threading.Thread.Sleep(1000);
            if (!CheckMsgForErrors(resp, ref confirmedStatus))
            {
                if (confirmedStatus == 0)
                {
                    //LostConnection
                    ErrorString = "lostconnection";
                }
                else
                {
                    ErrorString = confirmedStatus.ToString("X");
                    Trace.WriteLine("Error on SetName : " + ErrorString);
                }
                return false;
            }
            return true;
        }

        private bool SplitAdrrString(string IPAddrToCheck, ref byte[] IPAddrArray)
        {
            string[] SourceArray;
            string[] DestinationArray;
            int index;

            SourceArray = new string[] { "." };

            try
            {
                DestinationArray = IPAddrToCheck.Split(SourceArray, StringSplitOptions.RemoveEmptyEntries);
                if (DestinationArray.Length < 4)
                    return false;

                //The Byte Array represents the IP Address in Reverse Order.
                //Hence, the bytes are put in reverse order in the byte array.
                index = DestinationArray.Length - 1;
                foreach (string individualElem in DestinationArray)
                {
                    IPAddrArray[index] = Convert.ToByte(individualElem, 10);
                    index--;
                }
            }
            //Any exceptions occuring during the validation of the IP addrs are currently being handled here.
            catch (Exception )
            {
                return false;
            }
            return true;
        }

        public bool SetLED(ProfinetScanControl ScanCtrl)
        {
            string[] sArray;
            sArray = ScanCtrl.MACAddress.Text.Split(new string[] { "-" }, StringSplitOptions.RemoveEmptyEntries);
            MacAddress = new byte[6];
            int index = 0;
            foreach (string octet in sArray)
            {
                MacAddress[index] = Convert.ToByte(octet, 16);
                index++;
            }

            UInt32 confirmedStatus = 0;
            Byte[] msg = PlcMessageSignalwithLEDStart;

            Byte[] resp = SendAndReceiveMessage(msg, msg.Length, msg.Length);
            System.Threading.Thread.Sleep(1000);
            if (!CheckMsgForErrors(resp, ref confirmedStatus))
            {
                if (confirmedStatus == 0)
                {
                    //LostConnection
                    ErrorString = "lostconnection";
                }
                else
                {
                    ErrorString = GarteDor.Properties.Resources.SetLEDError + confirmedStatus.ToString("X");
                    Trace.WriteLine(ErrorString);
                }
                return false;
            }
            return true;
        }

        public bool ResetLED(ProfinetScanControl ScanCtrl)
        {
            string[] sArray;
            sArray = ScanCtrl.MACAddress.Text.Split(new string[] { "-" }, StringSplitOptions.RemoveEmptyEntries);
            MacAddress = new byte[6];
            int index = 0;
            foreach (string octet in sArray)
            {
                MacAddress[index] = Convert.ToByte(octet, 16);
                index++;
            }

            UInt32 confirmedStatus = 0;
            Byte[] msg = PlcMessageSignalwithLEDStop;

            Byte[] resp = SendAndReceiveMessage(msg, msg.Length, msg.Length);
            System.Threading.Thread.Sleep(1000);
            if (!CheckMsgForErrors(resp, ref confirmedStatus))
            {
                if (confirmedStatus == 0)
                {
                    //LostConnection
                    ErrorString = "lostconnection";
                }
                else
                {
                    ErrorString = GarteDor.Properties.Resources.ResetLEDError + confirmedStatus.ToString("X");
                    Trace.WriteLine(ErrorString);
                }
                return false;
            }
            return true;
        }

        public bool FactoryReset(ProfinetScanControl ScanCtrl)
        {
            string[] sArray;
            sArray = ScanCtrl.MACAddress.Text.Split(new string[] { "-" }, StringSplitOptions.RemoveEmptyEntries);
            MacAddress = new byte[6];
            int index = 0;
            foreach (string octet in sArray)
            {
                MacAddress[index] = Convert.ToByte(octet, 16);
                index++;
            }

            UInt32 confirmedStatus = 0;
            Byte[] msg = PlcMessageSignalFactoryReset;

            Byte[] resp = SendAndReceiveMessage(msg, msg.Length, msg.Length);
            System.Threading.Thread.Sleep(1000);
            if (!CheckMsgForErrors(resp, ref confirmedStatus))
            {
                if (confirmedStatus == 0)
                {
                    //LostConnection
                    ErrorString = "lostconnection";
                }
                else
                {
                    ErrorString = GarteDor.Properties.Resources.FactoryReset + confirmedStatus.ToString("X");
                    Trace.WriteLine(ErrorString);
                }
                return false;
            }
            return true;
        }

        public bool SetIPAddr(ProfinetScanControl ScanCtrl, Boolean bWasZero)
        {
            IPAddress = new byte[4];
            GWYAddress = new byte[4];
            NetworkMask = new byte[4];

            if (!SplitAdrrString(ScanCtrl.IPAddressCombo.Text, ref IPAddress))
            {
                ErrorString = GarteDor.Properties.Resources.InvalidIPAddrSyntax;
                return false;
            }

            if (!SplitAdrrString(ScanCtrl.GatewayAddr.Text, ref GWYAddress))
            {
                ErrorString = GarteDor.Properties.Resources.InvalidGWYAddrSyntax;
                return false;
            }

            if (!SplitAdrrString(ScanCtrl.NetworkMaskOfSlave.Text, ref NetworkMask))
            {
                ErrorString = GarteDor.Properties.Resources.InvalidNetworkMaskSyntax;
                return false;
            }

            string[] sArray;
            sArray = ScanCtrl.MACAddress.Text.Split(new string[] { "-" }, StringSplitOptions.RemoveEmptyEntries);
            MacAddress = new byte[6];
            int index = 0;
            foreach (string octet in sArray)
            {
                MacAddress[index] = Convert.ToByte(octet, 16);
                index++;
            }

            UInt32 confirmedStatus = 0;
            Byte[] msg = PlcMessageSetIPAddres;

            Byte[] resp = SendAndReceiveMessage(msg, msg.Length, msg.Length);
            System.Threading.Thread.Sleep(1000);
            if (!CheckMsgForErrors(resp, ref confirmedStatus))
            {
                if (confirmedStatus == 0)
                {
                    //LostConnection
                    ErrorString = "lostconnection";
                }
                else
                {
                    if (confirmedStatus == 3222536265)
                        ErrorString = GarteDor.Properties.Resources.NetworkmaskInvalid;
                    else if (confirmedStatus == 3222536264)
                        ErrorString = GarteDor.Properties.Resources.IpaddressInvalid;
                    else if (confirmedStatus == 3222536266 || confirmedStatus == 3222405154)
                        ErrorString = GarteDor.Properties.Resources.GwyaddressInvalid;
                    else
                        ErrorString = GarteDor.Properties.Resources.SetIPAddressState + confirmedStatus.ToString("X");
                    Trace.WriteLine(ErrorString);
                }
                return false;
            }                
            return true;
        }



        private Byte[] SendAndReceiveMessage(Byte[] msg, int receiveLength, int sendLength)
        {
            uint writtenBytes = GatewayAccess.GHndClientWrite(OnlineConnection.Channel, msg,
                                                              (uint)sendLength);
            if (writtenBytes == 0)
                Trace.WriteLine("SendAndReceiveMessage -> GHndClientWrite returns " + writtenBytes.ToString());
            if (writtenBytes < msg.Length)
                Trace.WriteLine("SendAndReceiveMessage -> GHndClientWrite returns " + writtenBytes.ToString()
                    + "should be " + msg.Length.ToString());
            System.Threading.Thread.Sleep(100);
            Byte[] resp = new Byte[receiveLength];
            //wait for message.
            int timeoutLoopCount = 0;
            UInt32 readBytes = 0;
            while ((readBytes == 0) && (timeoutLoopCount < 12))
            {
                System.Threading.Thread.Sleep(200);
                readBytes = GatewayAccess.GHndClientRead(OnlineConnection.Channel, resp,
                                                         (uint)resp.Length);
                if (readBytes == 0)
                {

                    Trace.WriteLine("SendAndReceiveMessage -> GHndClientRead returns " + readBytes.ToString());
                    readBytes = 0;
                }
                timeoutLoopCount++;
            }
            return resp;
        }

        private void SendAndReceiveMessage(Byte[] msgSend, ref Byte[] msgReceive, int receiveLength, int sendLength)
        {
            uint writtenBytes = GatewayAccess.GHndClientWrite(OnlineConnection.Channel, msgSend,
                                                              (uint)sendLength);
            if (writtenBytes == 0)
                Trace.WriteLine("SendAndReceiveMessage -> GHndClientWrite returns " + writtenBytes.ToString());
            if (writtenBytes < msgSend.Length)
                Trace.WriteLine("SendAndReceiveMessage -> GHndClientWrite returns " + writtenBytes.ToString()
                    + "should be " + msgSend.Length.ToString());
            System.Threading.Thread.Sleep(100);
            //wait for message.
            int timeoutLoopCount = 0;
            UInt32 readBytes = 0;
            while ((readBytes == 0) && (timeoutLoopCount < 40))
            {
                System.Threading.Thread.Sleep(200);
                readBytes = GatewayAccess.GHndClientRead(OnlineConnection.Channel, msgReceive,
                                                         (uint)receiveLength);
                if (readBytes == 0)
                {

                    Trace.WriteLine("SendAndReceiveMessage -> GHndClientRead returns " + readBytes.ToString());
                    readBytes = 0;
                }
                timeoutLoopCount++;
            }
        }

        private byte[] StringToByteArray(string str)
        {
            ASCIIEncoding encoder = new ASCIIEncoding();
            return encoder.GetBytes(str);
        }

        private string ByteArrayToString(byte[] arr)
        {
            ASCIIEncoding encoder = new ASCIIEncoding();
            return encoder.GetString(arr);
        }

        private byte[] PlcMessageTaskNumbers
        {
            get
            {
                Byte[] header = OnlineDataStructures.StructureToByteArray(GetSyconHeader());
                SYCON_NETX_MSG message = GetMessageBody();
                message.dest = 0x20;
                message.cmd = 0x1E10;
                Byte[] body = OnlineDataStructures.StructureToByteArray(message);
                Byte[] finalMsg = OnlineDataStructures.AppendArrays(header, body);
                return finalMsg;
            }
        }
        private byte[] PlcMessageTaskStatus
        {
            get
            {
                Byte[] header = OnlineDataStructures.StructureToByteArray(GetSyconHeader());
                SYCON_NETX_MSG message = GetMessageBody();
                message.cmd = 0x1E4E;
                message.length = 4;
                Byte[] body = OnlineDataStructures.StructureToByteArray(message);
                Byte[] finalMsg = OnlineDataStructures.AppendArrays(header, body);
                Byte[] tmp = new Byte[4];
                Byte[] finalMsg2 = OnlineDataStructures.AppendArrays(finalMsg, tmp);
                return finalMsg2;
            }
        }

        private byte[] PlcMessageScanSlaves
        {
            get
            {
                Byte[] header = OnlineDataStructures.StructureToByteArray(GetSyconHeader());
                SYCON_NETX_MSG message = GetMessageBody();
                message.dest = 0x1;
                //HIL_SCAN_REQ
                message.cmd = 0x0C10;
                message.length = 4;
                Byte[] body = OnlineDataStructures.StructureToByteArray(message);
                Byte[] finalMsg = OnlineDataStructures.AppendArrays(header, body);
                Byte[] tmp = new Byte[4];
                Byte[] finalMsg2 = OnlineDataStructures.AppendArrays(finalMsg, tmp);
                return finalMsg2;
            }
        }

        private byte[] PlcMessageSignalFactoryReset
        {
            get
            {
                Byte[] header = OnlineDataStructures.StructureToByteArray(GetSyconHeader());
                SYCON_NETX_MSG message = GetMessageBody();
                message.dest = 0x1;
                message.cmd = 0x0C86;
                message.length = 6;
                Byte[] body = OnlineDataStructures.StructureToByteArray(message);
                Byte[] finalMsg = OnlineDataStructures.AppendArrays(header, body);
                Byte[] finalMsg2 = OnlineDataStructures.AppendArrays(finalMsg, MacAddress);
                return finalMsg2;
            }
        }

        private byte[] PlcMessageSignalwithLEDStart
        {
            get
            {
                Byte[] header = OnlineDataStructures.StructureToByteArray(GetSyconHeader());
                SYCON_NETX_MSG message = GetMessageBody();
                message.dest = 0x1;
                message.cmd = 0x0C0E;
                message.length = 10;
                Byte[] body = OnlineDataStructures.StructureToByteArray(message);
                Byte[] finalMsg = OnlineDataStructures.AppendArrays(header, body);
                Byte[] tmp = new Byte[4];
                tmp[0] = 2;
                Byte[] finalMsg2 = OnlineDataStructures.AppendArrays(finalMsg, tmp);//Appended the Bytes.
                Byte[] finalMsg3 = OnlineDataStructures.AppendArrays(finalMsg2, MacAddress);
                return finalMsg3;
            }
        }

        private byte[] PlcMessageSignalwithLEDStop
        {
            get
            {
                Byte[] header = OnlineDataStructures.StructureToByteArray(GetSyconHeader());
                SYCON_NETX_MSG message = GetMessageBody();
                message.dest = 0x1;
                message.cmd = 0x0C0E;
                message.length = 10;
                Byte[] body = OnlineDataStructures.StructureToByteArray(message);
                Byte[] finalMsg = OnlineDataStructures.AppendArrays(header, body);
                Byte[] tmp = new Byte[4];
                tmp[0] = 1;
                Byte[] finalMsg2 = OnlineDataStructures.AppendArrays(finalMsg, tmp);//Appended the Bytes.
                Byte[] finalMsg3 = OnlineDataStructures.AppendArrays(finalMsg2, MacAddress);
                return finalMsg3;
            }
        }

        //Sent 1 as the options consists of the LAN interface 
        //as well as the 2 fibre ports in the TP510
        private byte[] PlcMessageStartCommunication
        {
            get
            {
                Byte[] header = OnlineDataStructures.StructureToByteArray(GetSyconHeader());
                SYCON_NETX_MSG message = GetMessageBody();
                message.dest = 0x1;
                //HIL_START_BUS_COMMUNICATION_REQ
                message.cmd = 0x2F30;
                message.length = 4;
                Byte[] body = OnlineDataStructures.StructureToByteArray(message);
                Byte[] finalMsg = OnlineDataStructures.AppendArrays(header, body);
                Byte[] tmp = new Byte[4];
                tmp[0] = 1;// Options .
                Byte[] finalMsg2 = OnlineDataStructures.AppendArrays(finalMsg, tmp);//Appended the Bytes.
                return finalMsg2;
            }
        }

        private byte[] PlcMessageStopCommunication
        {
            get
            {
                Byte[] header = OnlineDataStructures.StructureToByteArray(GetSyconHeader());
                SYCON_NETX_MSG message = GetMessageBody();
                message.dest = 0x1;
                //HIL_START_BUS_COMMUNICATION_REQ
                message.cmd = 0x2F30;
                message.length = 4;
                Byte[] body = OnlineDataStructures.StructureToByteArray(message);
                Byte[] finalMsg = OnlineDataStructures.AppendArrays(header, body);
                Byte[] tmp = new Byte[4];
                tmp[0] = 2;// Options .
                Byte[] finalMsg2 = OnlineDataStructures.AppendArrays(finalMsg, tmp);//Appended the Bytes.
                return finalMsg2;
            }
        }

        private byte[] PlcMessageMinimumConfiguration
        {
            get
            {
                Byte[] header = OnlineDataStructures.StructureToByteArray(GetSyconHeader());
                SYCON_NETX_MSG message = GetMessageBody();
                //Initialize the dataset1 and dataset2
                PNMDATASET1_NETX_MSG dataset1 = new PNMDATASET1_NETX_MSG();
                PNMDATASET2_NETX_MSG dataset2 = new PNMDATASET2_NETX_MSG();
                string typeOfStation = "SPS";
                string nameOfStation = "controller";
                message.dest = 0x1;
                //MinConfigDataset1Codestart0
                //HIL_INITIALIZE_STACK_REQ
                message.cmd = 0x0C30;
                //544 Bytes - 240(Character array)*2(TypeOfStation and NameOfStation in dataset1) +
                //First 40 bytes of the Dataset1 && since character array is null terminated, added
                //2 bytes
                message.length = 544;
                message.extension = 0;
                Byte[] body = OnlineDataStructures.StructureToByteArray(message);
                Byte[] headerAndBody = OnlineDataStructures.AppendArrays(header, body);
                dataset1.ulTrCntrId = 0x0;
                dataset1.ulTrDevId = 0x0;
                dataset1.ulTrApId = 0x0;
                dataset1.ulTrModId = 0x0;
                dataset1.ulTrSubModId = 0x0;
                dataset1.ulTrIdCnt = 1;
                dataset1.ulTrId = 1;
                dataset1.ulSystemFlags = 0x0; //System Reserved
                dataset1.wlWdgTime = 1000;
                dataset1.usTypeOfStationLen = (ushort)typeOfStation.Length;
                dataset1.usAlign = 0;
                Byte[] dataset1InByteArray = OnlineDataStructures.StructureToByteArray(dataset1);
                Byte[] dataset1AndHeaderAndBody = OnlineDataStructures.AppendArrays(headerAndBody, dataset1InByteArray);
                Byte[] dataset1ArrayForStrings = new Byte[240];
                byte[] tmp1 = StringToByteArray(typeOfStation);
                for (int i = 0; i < tmp1.Length; i++)
                    dataset1ArrayForStrings[i] = tmp1[i];
                Byte[] dataset1AppendedArray = OnlineDataStructures.AppendArrays(dataset1AndHeaderAndBody, dataset1ArrayForStrings);
                //Send the sizeOfNameOfStation,just comprising lsb
                Byte[] dataset1NameOfStationSize = new Byte[2];
                dataset1NameOfStationSize[0] = (byte)nameOfStation.Length;
                Byte[] dataset1NameOfStationLen = OnlineDataStructures.AppendArrays(dataset1AppendedArray, dataset1NameOfStationSize);
                //Zeroes to align the MSB 2 bytes
                Byte[] tmp2 = new Byte[2];
                tmp2[0] = 0;
                Byte[] dataset1NameOfStationAlign = OnlineDataStructures.AppendArrays(dataset1NameOfStationLen, tmp2);
                Byte[] dataset1NameOfStationArray = new Byte[240];
                byte[] tmp3 = StringToByteArray(nameOfStation);
                for (int i = 0; i < tmp3.Length; i++)
                    dataset1NameOfStationArray[i] = tmp3[i];
                Byte[] dataset1AndNameOfStation = OnlineDataStructures.AppendArrays(dataset1NameOfStationAlign, dataset1NameOfStationArray);
                dataset2.usVendorId = 0x0011E;
                dataset2.usDeviceId = 0x0203;
                dataset2.ulIPADDR = 0xC0A80001;
                dataset2.ulNetmask = 0xFFFFFF00;
                dataset2.ulGateway = 0x00000000;
                dataset2.ulIPFlags = 0x00000003; // System Reserved
                Byte[] dataset2InByteArray = OnlineDataStructures.StructureToByteArray(dataset2);
                Byte[] messageFinal = OnlineDataStructures.AppendArrays(dataset1AndNameOfStation, dataset2InByteArray);
                return messageFinal;

            }
        }

        private byte[] PlcMessageMinimumConfigurationEnd
        {
            get
            {
                Byte[] header = OnlineDataStructures.StructureToByteArray(GetSyconHeader());
                SYCON_NETX_MSG message = GetMessageBody();
                message.dest = 0x1;
                //MinConfigDataset2Codeend3.
                message.cmd = 0x0C40;
                message.length = 0;//UsingDefaultLength
                Byte[] body = OnlineDataStructures.StructureToByteArray(message);
                Byte[] finalMsg = OnlineDataStructures.AppendArrays(header, body);
                return finalMsg;
            }
        }

        private byte[] PlcMessageScanSlavesGetInd
        {
            get
            {
                Byte[] header = OnlineDataStructures.StructureToByteArray(GetSyconHeader());
                SYCON_NETX_MSG message = GetMessageBody();
                message.dest = 0x1;
                message.cmd = 0x0C25;
                message.length = 0;
                Byte[] body = OnlineDataStructures.StructureToByteArray(message);
                Byte[] finalMsg = OnlineDataStructures.AppendArrays(header, body);
                return finalMsg;
            }
        }


        private byte[] PlcMessageSetDcpName
        {
            get
            {
                Byte[] header = OnlineDataStructures.StructureToByteArray(GetSyconHeader());
                SYCON_NETX_MSG message = GetMessageBody();
                message.dest = 0x1;
                message.cmd = 0x0C0A;
                message.length = 254;
                Byte[] body = OnlineDataStructures.StructureToByteArray(message);
                Byte[] finalMsg = OnlineDataStructures.AppendArrays(header, body);
                Byte[] IDTmp = new Byte[4];
                IDTmp[0] = (byte)DcpName.Length;
                Byte[] finalMsg2 = OnlineDataStructures.AppendArrays(finalMsg, IDTmp);
                Byte[] BlockInfoTmp = new Byte[4];
                BlockInfoTmp[0] = 0x0004; ;//DCP_TAG_SET_NAME_OF_STATION.
                Byte[] finalMsg3 = OnlineDataStructures.AppendArrays(finalMsg2, BlockInfoTmp);
                Byte[] finalMsg4 = OnlineDataStructures.AppendArrays(finalMsg3, MacAddress);
                Byte[] namestation = new Byte[240];
                byte[] nameBytes = StringToByteArray(DcpName);
                Array.Copy(nameBytes, namestation, Math.Min(nameBytes.Length, namestation.Length));
                Byte[] finalnamestation = OnlineDataStructures.AppendArrays(finalMsg4, namestation);
                return finalnamestation;
            }
        }

        private byte[] PlcMessageSetIPAddres
        {
            get
            {
                Byte[] header = OnlineDataStructures.StructureToByteArray(GetSyconHeader());
                SYCON_NETX_MSG message = GetMessageBody();
                message.dest = 0x1;
                message.cmd = 0x0C0C;
                message.length = 22;
                Byte[] body = OnlineDataStructures.StructureToByteArray(message);
                Byte[] finalMsg = OnlineDataStructures.AppendArrays(header, body);
                //IP
                Byte[] IPtmp = OnlineDataStructures.AppendArrays(finalMsg, IPAddress);
                //Subnet Mask
                Byte[] Masktmp = OnlineDataStructures.AppendArrays(IPtmp, NetworkMask);
                //Standard Gateway
                Byte[] GWYtmp = OnlineDataStructures.AppendArrays(Masktmp, GWYAddress);
                //BlockInfo
                Byte[] BlockInfoTmp = new Byte[4];
                BlockInfoTmp[0] = 0x0004; ;//DCP_TAG_SET_IP_SUITE.
                Byte[] finaltmp = OnlineDataStructures.AppendArrays(GWYtmp, BlockInfoTmp);
                //MAC Address
                Byte[] finalMsg4 = OnlineDataStructures.AppendArrays(finaltmp, MacAddress);
                return finalMsg4;
            }
        }

        private byte[] PlcMessageTaskIdentification
        {
            get
            {
                Byte[] header = OnlineDataStructures.StructureToByteArray(GetSyconHeader());
                SYCON_NETX_MSG message = GetMessageBody();
                message.cmd = 0x1E42;
                message.length = 4;
                Byte[] body = OnlineDataStructures.StructureToByteArray(message);
                Byte[] finalMsg = OnlineDataStructures.AppendArrays(header, body);
                Byte[] tmp = new Byte[4];
                Byte[] finalMsg2 = OnlineDataStructures.AppendArrays(finalMsg, tmp);
                return finalMsg2;
            }
        }

        private byte[] PlcMessageObtainDiagnosticStruct
        {
            get
            {
                Byte[] header = OnlineDataStructures.StructureToByteArray(GetSyconHeader());
                SYCON_NETX_MSG message = GetMessageBody();
                message.cmd = 0x1E52;
                message.length = 8;
                Byte[] body = OnlineDataStructures.StructureToByteArray(message);
                Byte[] finalMsg = OnlineDataStructures.AppendArrays(header, body);
                Byte[] tmp = new Byte[4];
                Byte[] finalMsg2 = OnlineDataStructures.AppendArrays(finalMsg, tmp);
                Byte[] tmp1 = new Byte[4];
                Byte[] finalMsg3 = OnlineDataStructures.AppendArrays(finalMsg2, tmp1);
                return finalMsg3;
            }
        }

        private byte[] PlcMessageObtainDataContent
        {
            get
            {
                Byte[] header = OnlineDataStructures.StructureToByteArray(GetSyconHeader());
                SYCON_NETX_MSG message = GetMessageBody();
                message.cmd = 0x1E46;
                message.length = 8;
                Byte[] body = OnlineDataStructures.StructureToByteArray(message);
                Byte[] finalMsg = OnlineDataStructures.AppendArrays(header, body);
                Byte[] tmp = new Byte[4];
                Byte[] finalMsg2 = OnlineDataStructures.AppendArrays(finalMsg, tmp);
                Byte[] tmp1 = new Byte[4];
                Byte[] finalMsg3 = OnlineDataStructures.AppendArrays(finalMsg2, tmp1);
                return finalMsg3;
            }
        }

        private SYCON_SRV_HEADER_TYPE GetSyconHeader()
        {
            SYCON_SRV_HEADER_TYPE header = new SYCON_SRV_HEADER_TYPE();
            header.byService = 0x52;
            header.dummy = new Byte[3];
            header.dummy[0] = 0x1;
            header.abyGUID_SYCON = new Byte[16] {0x11,0x87,0x8C,0x8f,0xcd,0xbc,0xd5,0x11,
                                                 0x88,0x87,0x00,0x40,0x05,0xA4,0xDB,0xA4};
            header.usError = 0;
            header.usID = CouplerIndex;
            return header;
        }

        private SYCON_NETX_MSG GetMessageBody()
        {
            SYCON_NETX_MSG message = new SYCON_NETX_MSG();
            message.dest = 0x0000;
            message.src = 0x0000;
            message.destId = 0x00000000;
            message.srcId = 0x0000;
            message.length = 0;
            message.id = 0x00000001;
            message.status = 0x00000000;
            message.cmd = 0x0000;
            message.extension = 0x0000;
            message.rout = 0x0000;
            return message;

        }
    }
}
