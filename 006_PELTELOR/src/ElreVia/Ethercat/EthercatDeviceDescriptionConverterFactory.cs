/*
 * Supplies the EtherCAT device description converter to the device object framework, which
 * identifies the factory by its type GUID. Name and FileFilter are looked up in the resource
 * string table on each access rather than cached. Create returns a new converter on every call, so
 * no converter state is shared through the factory.
 */
namespace PELTELOR.ElreVia.Ethercat
{
	using _3S.CoDeSys.DeviceObject;
	using _3S.CoDeSys.Core;
	using _3S.CoDeSys.Core.Components;
	using System.Resources;

	[TypeGuid("{3992C588-7BDB-4A7C-908D-F444808D8CD2}")]
	public class EthercatDeviceDescriptionConverterFactory : IDeviceDescriptionConverterFactory
	{
		
		#region IDeviceDescriptionConverterFactory Members

		/// <summary>
		/// <see cref="IDeviceDescriptionConverterFactory.Name"/>
		/// </summary>
		public string Name
		{
			get
			{
				return SystemInstances.Engine.ResourceManager.GetString(typeof(Strings), "EthercatDeviceDescriptionConverter_Name");
			}
		}
		
		/// <summary>
		/// <see cref="IDeviceDescriptionConverterFactory.Create"/>
		/// </summary>
		public IDeviceDescriptionConverter Create()
		{
			return new EthercatDeviceDescriptionConverter();
		}
		
		/// <summary>
		/// <see cref="IDeviceDescriptionConverterFactory.FileFilter"/>
		/// </summary>
		public string FileFilter
		{
			get
			{
				return SystemInstances.Engine.ResourceManager.GetString(typeof(Strings), "EthercatDeviceDescriptionConverter_Filter");
			}
		}

		#endregion

	}
}
