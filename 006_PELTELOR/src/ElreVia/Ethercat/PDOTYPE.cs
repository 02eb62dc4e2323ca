namespace PELTELOR.ElreVia.Ethercat
{
	/// <summary>
	/// Direction of a PDO: RX is received by the slave (outputs), TX is sent by it (inputs).
	/// </summary>
	public enum PDOTYPE
	{
		RX,
		TX
	}
}
