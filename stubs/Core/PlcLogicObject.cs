// Stand-in for the host platform: the PLC logic object interface.
using _3S.CoDeSys.Core.Objects;

namespace _3S.CoDeSys.PlcLogicObject
{
	/// <summary>Marks an object that holds the logic (application) of a PLC.</summary>
	public interface IPlcLogicObject : IObject
	{
	}
}
