// Stand-in for the host platform: the CAN EDS files, the CANbus device editor and its extension.
using System;
using System.Collections;
using System.Collections.Generic;

namespace _3S.CoDeSys.EdsFiles
{
	public enum AccessType { ReadOnly, WriteOnly, ReadWrite, Const }

	public class CanEdsFile
	{
	}
}

namespace _3S.CoDeSys.DeviceEditorCANbus
{
	public interface ICanEdsFile
	{
	}

	public interface ICANEdsFactory
	{
	}
}
