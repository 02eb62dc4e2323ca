using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace GarteDor
{
    /// <summary>
    /// Parameters passed to the gateway dialog
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct GHDialogParameters
    {
        /// <summary>
        /// Incoming gateway parameters
        /// </summary>
        public GHGatewayParameters gpIn;
        /// <summary>
        /// Outgoing gateway parameters
        /// </summary>
        public GHGatewayParameters gpOut;
        /// <summary>
        /// User data handle
        /// </summary>
        public IntPtr hdtUser;
        /// <summary>
        /// Current data handle
        /// </summary>
        public IntPtr hddCurrent;
        /// <summary>
        /// Pointer to the caption string
        /// </summary>
        public IntPtr pszCaption;
    }

    /// <summary>
    /// Gateway parameters
    /// </summary>
    public struct GHGatewayParameters
    {
        /// <summary>
        /// Type
        /// </summary>
        public uint ulType;
        /// <summary>
        /// Size of the data
        /// </summary>
        public uint ulDataSize;
        /// <summary>
        /// Pointer to the data
        /// </summary>
        public IntPtr pData;
        /// <summary>
        /// Pointer to the password string
        /// </summary>
        public IntPtr pszPassword;
    }

    /// <summary>
    /// Interface for all diagnostic categories
    /// </summary>
    public interface IDiagCategory
    {
        /// <summary>
        /// Event raised when diagnostic data is updated
        /// </summary>
        event EventHandler DiagnosticDataUpdated;

        /// <summary>
        /// Refresh  all pending message.
        /// </summary>
        void RefreshStart();

        /// <summary>
        /// Refresh message received.
        /// </summary>
        void RefreshEnd();


        /// <summary>
        /// Decode the diagnostic data
        /// </summary>
        void Decode();


        /// <summary>
        /// Updates the result byte array returned from a PLC with diagnostic data in a human-readable format
        /// </summary>
        /// <param name="result"></param>
        void UpdatedDiagnosticData(byte[] result);

        /// <summary>
        /// Client interface for saving the diagnostic data
        /// </summary>
        /// <param name="result"></param>
        void SaveDiagnosticData(byte[] result);
        /// <summary>
        /// A list of all properties which have been read out from the coupler.
        /// </summary>
        /// <remarks>
        /// Each property is represented by an instance of class DiagProperty.
        /// DiagProperty has a key, a display name, a value, and a SpecifiedLocation attribute. 
        /// The latter is the result of a string specifying the position where the value should appear 
        /// in the parent tree node
        /// </remarks>
        IList<DiagProperty> Properties { get; set; }

        /// <summary>
        /// Array representing message sent to the PLC
        /// </summary>
        byte[] PlcMessage { get; }

        /// <summary>
        /// Number(int) representing message length(size) sent to the PLC
        /// </summary>
        int ReceiveMessageLength { get; }

        /// <summary>
        /// Number(int) representing header data length of the received message(size) 
        /// from the  PLC
        /// </summary>
        int ReceiveMessageLengthHeaderData { get; }
        

        /// <summary>
        /// Name of this diagnostic category, which will be used to display it in the treeview
        /// </summary>
        string Name { get; }
    
        /// <summary>
        /// Message received from the PLC
        /// </summary>
        byte[] ResultMessage { get; set; }

        /// <summary>
        /// Indicates coupler type and decodes the message received with this information.
        /// </summary>
        string CouplerType { get; }

        /// <summary>
        /// Reference to this diagnostic category's parent, a type of DiagTop. Used by a child diagnostic's menu 
        /// class to get access to communication functions etc.
        /// </summary>
        DiagObject Parent { get; }

        /// <summary>
        /// Flag used to determine if the Message has been received
        /// </summary>
        bool IsMessageReceived { get; set; }
    }


}
