// Stand-in for the host platform: object factories, embedded objects, unique ids, undo events,
// command categories and external editors, as the legacy PLC node (part 009) calls them.
using System;

namespace _3S.CoDeSys.Core.Objects
{
	public interface IUniqueIdGenerator
	{
	}

	public interface IEmbeddedObject
	{
	}

	public interface IObjectFactory
	{
	}

	public class GenericObject2 : GenericObject
	{
	}

	public class ObjectAddingEventArgs : EventArgs
	{
	}
}

namespace _3S.CoDeSys.Core
{
	public class UndoEventArgs : EventArgs
	{
	}
}

namespace _3S.CoDeSys.Core.Commands
{
	public interface ICommandCategory
	{
	}
}

namespace _3S.CoDeSys.Core.Views
{
	public interface IExternalEditorViewFactory
	{
	}
}

namespace _3S.CoDeSys.DeviceEditor
{
	public interface IDeviceEditorFrame
	{
	}
}
