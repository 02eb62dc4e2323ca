using _3S.CoDeSys.DeviceEditor;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.Core.Components;


namespace GarteDor
{
    /// <summary>
    /// The GUID identifies this factory to CODESYS, so changing it registers it as a different
    /// factory.
    /// </summary>
    [TypeGuid("{22FFE13A-82AE-46d2-AFCC-45CF0CC24BD6}")]
    class ScanFactory : IConnectorEditorFactory
    {
	    #region Public Methods
	    /// <summary>
	    /// Creates the profinet scan GUI control.
	    /// </summary>
	    /// <param name="deviceObject">
	    /// The device object.
	    /// </param>
	    /// <param name="connector">
	    /// Connector used.
	    /// </param>
	    /// <param name="paramFilter">
	    /// The param Filter.
	    /// </param>
	    /// <returns>
	    /// Retruns Profinet scan control.
	    /// </returns>
        public IConnectorEditor Create(IDeviceObject deviceObject, IConnector connector, HideParameterDelegate paramFilter)
        {
            // Only connectors with module type 80 get a scan control; any other connector yields
            // null, so callers must handle a missing editor.
            if (connector.ModuleType == 80) //NETX 100/500 Endpoint-Adapter
            {
                return new ProfinetScanControl(deviceObject, connector);
            }
            
            return null;
        }
	    /// <summary>
        /// Match the profinet module type using connector.
	    /// </summary>
	    /// <param name="deviceObject">
        /// Device object.
	    /// </param>
	    /// <param name="connector">
        /// Connector used.
	    /// </param>
	    /// <returns>
        /// Returns 100(for NETX 100/500 Endpoint-Adapter),if not return -1.
	    /// </returns>
        public int GetMatch(IDeviceObject deviceObject, IConnector connector)
        {
            // Keep this test in step with Create: a match of 100 for a connector Create rejects
            // would select a factory that returns null.
            if (connector.ModuleType == 80)
            {
                return 100;
            }
            else return -1;
        }

	    #endregion
    }

}
