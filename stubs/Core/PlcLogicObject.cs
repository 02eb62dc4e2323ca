// Stand-in for the host platform: the PLC logic object interface, and the plain PLC logic object that
// holds a PLC's application (created below a PLC whose description lists it as a functional child).
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;

namespace _3S.CoDeSys.PlcLogicObject
{
	/// <summary>Marks an object that holds the logic (application) of a PLC.</summary>
	public interface IPlcLogicObject : IObject
	{
	}

	[TypeGuid("{6C1F0F5E-2D39-4C4B-9E55-3A51C1B0E3C3}")]
	public class PlcLogicObject : GenericObject, IPlcLogicObject { }
}
