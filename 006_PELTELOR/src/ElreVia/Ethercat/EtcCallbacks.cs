using _3S.CoDeSys.Core.Online;

namespace PELTELOR.ElreVia.Ethercat
{
	/// <summary>Writes the request of an EtherCAT online service.</summary>
	public delegate void EtcWriterCallback(IDataNodeWriter writer, ETCOnlineService etcService);

	/// <summary>Reads the answer of an EtherCAT online service; true when the service is complete.</summary>
	public delegate bool EtcReaderCallback(IServiceTagReader reader, ETCOnlineService etcService);
}
