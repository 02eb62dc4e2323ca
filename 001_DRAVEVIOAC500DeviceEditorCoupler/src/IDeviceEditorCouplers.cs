namespace DRAVEVIO.AC500.DeviceEditor_Couplers
{
	/// <summary>
	/// The coupler service's system interface; the host creates DeviceEditorCouplers by this name.
	/// </summary>
	public interface IDeviceEditorCouplers
	{
		bool DeviceEditorCouplers();
	}
}
