namespace PELTELOR.ElreVia.Ethercat
{
	/// <summary>
	/// The system interface under which the EtherCAT notification handler is created.
	/// </summary>
	public interface IETCNotification
	{
	}
}
