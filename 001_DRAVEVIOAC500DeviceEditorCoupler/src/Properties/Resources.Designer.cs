namespace DRAVEVIO.AC500.DeviceEditor_Couplers.Properties
{
    /// <summary>
    /// The page names and tool tips of the coupler editors (Properties/Resources.resx).
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("DRAVEVIO.AC500.DeviceEditor_Couplers.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static string PageName_CANbus => ResourceManager.GetString("PageName_CANbus");

        internal static string PageName_CANSlave => ResourceManager.GetString("PageName_CANSlave");

        internal static string PageName_PB_Master => ResourceManager.GetString("PageName_PB_Master");

        internal static string PageName_PB_Slave => ResourceManager.GetString("PageName_PB_Slave");

        internal static string PageName_PNIO_Master => ResourceManager.GetString("PageName_PNIO_Master");

        internal static string PageName_PNIO_Slave => ResourceManager.GetString("PageName_PNIO_Slave");

        internal static string Tooltip_AcceptanceCode => ResourceManager.GetString("Tooltip_AcceptanceCode");

        internal static string Tooltip_AcceptanceMask => ResourceManager.GetString("Tooltip_AcceptanceMask");

        internal static string Tooltip_CAN_Baudrate => ResourceManager.GetString("Tooltip_CAN_Baudrate");

        internal static string Tooltip_CheckNode => ResourceManager.GetString("Tooltip_CheckNode");

        internal static string Tooltip_ConfigDownload => ResourceManager.GetString("Tooltip_ConfigDownload");

        internal static string Tooltip_ConfigEmcy => ResourceManager.GetString("Tooltip_ConfigEmcy");

        internal static string Tooltip_ConfigGuard => ResourceManager.GetString("Tooltip_ConfigGuard");

        internal static string Tooltip_ConfigSync => ResourceManager.GetString("Tooltip_ConfigSync");

        internal static string Tooltip_Enable29Bit => ResourceManager.GetString("Tooltip_Enable29Bit");

        internal static string Tooltip_InitiatePDO => ResourceManager.GetString("Tooltip_InitiatePDO");

        internal static string Tooltip_NodeReset => ResourceManager.GetString("Tooltip_NodeReset");

        internal static string Tooltip_SendStartNode => ResourceManager.GetString("Tooltip_SendStartNode");

        internal static string Tooltip_StartNode => ResourceManager.GetString("Tooltip_StartNode");

        internal static string Tooltip_StopInError => ResourceManager.GetString("Tooltip_StopInError");
    }
}
