// Stand-in for the host platform: I/O providers (connectors and devices with their addresses),
// direct variables, address strategies, parameter sections and string tables of the device model.
using System;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core.LanguageModel;

namespace _3S.CoDeSys.Core.LanguageModel
{
	public enum DirectVariableLocation { DVLOC_NONE, DVLOC_INPUT, DVLOC_OUTPUT, DVLOC_MARKER }

	public enum DirectVariableSize { DVSIZE_NONE, DVSIZE_BIT, DVSIZE_BYTE, DVSIZE_WORD, DVSIZE_DWORD, DVSIZE_LWORD }

	public interface IDirectVariable
	{
		DirectVariableSize Size { get; set; }
		DirectVariableLocation Location { get; set; }
		int[] Components { get; set; }
		bool Incomplete { get; }
	}
}

namespace _3S.CoDeSys.DeviceObject
{
	public interface IIoProvider
	{
	}

	public interface IAddressAssignmentStrategy
	{
	}

	public interface IIoMapping
	{
	}

	public interface IStringTable
	{
	}

	public interface IParameterSection2
	{
	}

	public interface IParameterSet2 : IParameterSet
	{
	}

	public interface IDataElement2 : IDataElement
	{
	}

	public interface IDeviceObject6 : IDeviceObject3
	{
	}
}
