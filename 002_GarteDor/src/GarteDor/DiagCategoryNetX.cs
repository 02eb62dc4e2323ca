/*
 * Base for one netX diagnostic category of a device. Subclasses supply the command id, the task
 * and structure numbers, the expected payload length and the decoding, while this class builds the
 * request and keeps the reply. The constructor calls the subclass's BuildObject and then
 * BuildPlcMessage, so NetXCommandId and Parent must already answer during construction. PlcMessage
 * serializes the prepared header followed by the message body into one byte array. A reply comes
 * back through UpdatedDiagnosticData, which stores it in ResultMessage and raises
 * DiagnosticDataUpdated, or calls RefreshEnd when no handler is attached.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;


namespace GarteDor
{
	public abstract class DiagCategoryNetX : IDiagCategory
	{
        public abstract uint NetXCommandId {get;}
		public abstract void SaveDiagnosticData(byte[] result);
        public abstract string Name { get; }
        protected abstract byte TaskNumber { get; }
        protected abstract byte StructureNumber { get; }
        public abstract int CategoryReceiveMessageLength { get; }
        public abstract void Decode();

        private IList<DiagProperty> properties = new List<DiagProperty>();

        public event System.EventHandler DiagnosticDataUpdated;

        private DiagObject parent;
        private SYCON_SRV_HEADER_TYPE syconHeader;
        private byte[] resultArray;
        private bool msgReceived;
        protected SYCON_NETX_MSG msgBody;

        protected abstract void BuildObject();

        public DiagCategoryNetX(DiagObject parent)
		{
            this.parent = parent;
            // Runs before the subclass constructor body, so BuildObject can rely only on the
            // parent and on state set by field initializers.
            BuildObject();         // use abstract method to be overwritten from Childs 
            BuildPlcMessage();     // default send messages for complete Category
		}

		/// <summary>
		/// Stores the raw reply first, so handlers of DiagnosticDataUpdated can read it through
		/// ResultMessage. With no handler attached, RefreshEnd runs here, and it throws if the
		/// parent has no online connection.
		/// </summary>
		public void UpdatedDiagnosticData(byte[] result)
		{
            resultArray = result;
            // send event asynchron
            if (DiagnosticDataUpdated != null)
                DiagnosticDataUpdated(this, EventArgs.Empty);
            else
                // no one update data, so refresh must be ended here
                RefreshEnd();
		}

        public IList<DiagProperty> Properties
		{
			get {return (properties);}
			set {properties = (IList<DiagProperty>)value;}
		}

		/// <summary>
		/// Total reply size: the fixed 64 bytes ahead of the category data plus the category's own
		/// payload. For example, a category payload of 20 bytes gives 84.
		/// </summary>
		public int ReceiveMessageLength
		{
			get 
			{
				return 64 + CategoryReceiveMessageLength;
			}
		}

		public int ReceiveMessageLengthHeaderData
		{
			get {return (0);}
        }

        public string CouplerType
        {
            get {return ("NETX");}
        }

        /// <summary>
        /// Serialized anew on each read, so changes a subclass makes to msgBody after construction
        /// are included in what is sent.
        /// </summary>
        public byte[] PlcMessage
        {
            get
            {
                byte[] HeaderArray = OnlineDataStructures.StructureToByteArray(syconHeader);
                byte[] BodyArray = OnlineDataStructures.StructureToByteArray(msgBody);
                byte[] byteMessage = OnlineDataStructures.AppendArrays(HeaderArray, BodyArray);
                return(byteMessage);
            }
        }

        public byte[] ResultMessage
		{
            get {return (resultArray);}
            set {resultArray = value;}
        }

        public DiagObject Parent
        {
            get {return (parent);}
        }

        public bool IsMessageReceived
        {
            get {return (msgReceived);}
            set {msgReceived = value;}
        }

        /// <summary>
        /// Only checks that the parent has a connection object and throws if it does not. The
        /// connection is not required to be online.
        /// </summary>
        public void RefreshStart()
        {
            if (Parent.OnlineConnection == null)
                    throw new Exception("Online connection for device not established!");
        }

        public void RefreshEnd()
        {
            if (Parent.OnlineConnection == null)
                    throw new Exception("Online connection for device not established!");
        }

        /// <summary>
        /// Decodes again and again as long as a handler is attached to DiagnosticDataUpdated. It
        /// leaves the loop the first time no handler is found after a refresh.
        /// </summary>
        private void AsyncRefreshMethod()
        {
            while(true)			
            {
                Refresh();
                if(DiagnosticDataUpdated != null)
                    DiagnosticDataUpdated(this, EventArgs.Empty);
                else
                    break;

            }

        }

        /// <summary>
        /// Fills the fixed service header and the netX message body. usID takes the parent's
        /// coupler index, cmd takes the subclass's NetXCommandId, and length starts at 0.
        /// </summary>
        private void BuildPlcMessage()
        {
            // simulate handshake by preparing Result array and IM Request
            syconHeader = new SYCON_SRV_HEADER_TYPE();
            syconHeader.byService = 0x52;
            syconHeader.dummy  = new byte[3];
            syconHeader.dummy[0] = 0x01;
            syconHeader.abyGUID_SYCON = new byte[16]{0x11, 0x87, 0x8c, 0x8f, 0xcd, 0xbc, 0xd5, 0x11, 0x88, 0x87, 0x00, 0x40, 0x05, 0xa4, 0xdb, 0xA4};
            syconHeader.usError = 0;
            syconHeader.usID = (ushort)(Parent.CouplerIndex);

            msgBody = new SYCON_NETX_MSG();
            msgBody.dest = 0;
            msgBody.src = 1;
            msgBody.destId = 0;
            msgBody.srcId = 1; 
            msgBody.length = 0;
            msgBody.id = 13;
            msgBody.status = 0;
            msgBody.cmd = NetXCommandId;
            msgBody.extension = 0;
            msgBody.rout = 0;
        }

        /// <summary>
        /// Decoding is skipped without any error when there is no connection or when it is not
        /// online.
        /// </summary>
        private void Refresh()
        {
            if (Parent.OnlineConnection != null)
            {
                if (Parent.OnlineConnection.IsOnline)
                    Decode();
            }
        }
    }
}
