/*
 * Holds one module PDO group: its alignment and its receive and transmit PDO strings.
 */
namespace PELTELOR.ElreVia.Ethercat
{
	public class ETCModulePdoGroup
	{
		public string stAlignment;
		public string stRxPdo;
		public string stTxPdo;
	}
}
