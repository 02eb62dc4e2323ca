// Stand-in for the host platform: object factories, embedded objects, unique ids, adding events,
// undo, prompts, editors, structured views, command categories and external editors, as the
// legacy PLC node (part 009) calls them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core.Views;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.DeviceObject;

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

	/// <summary>Raised before an object is added; a handler refuses it by Cancel.</summary>
	public class ObjectAddingEventArgs : EventArgs
	{
		internal ObjectAddingEventArgs(int nProjectHandle, Guid parentGuid, IObject obj, string stName) { ProjectHandle = nProjectHandle; ParentObjectGuid = parentGuid; Object = obj; Name = stName; }
		public int ProjectHandle { get; }
		public Guid ParentObjectGuid { get; }
		public IObject Object { get; }
		public string Name { get; }
		internal Exception CancelException { get; private set; }
		public void Cancel(Exception reason) { CancelException = reason; }
	}

	public delegate void ObjectAddingEventHandler(object sender, ObjectAddingEventArgs e);

	public interface IStructuredView
	{
		ISVNode GetNode(Guid objectGuid);
	}

	public partial interface ISVNode
	{
		ISVNode Parent { get; }
	}

	public partial interface IObjectManager
	{
		event ObjectAddingEventHandler ObjectAdding;
		IStructuredView GetStructuredView(int nProjectHandle, Guid viewGuid);
	}

	public interface IObjectManager2 : IObjectManager
	{
	}

	public partial class ObjectManager : IObjectManager2, IStructuredView
	{
		public event ObjectAddingEventHandler ObjectAdding;

		/// <summary>Asks the object whether it takes the parent and its name, then the adding handlers; a refusal throws its reason.</summary>
		internal void RaiseAdding(int nProjectHandle, Guid parentGuid, IObject obj, string stName)
		{
			IObject parent = parentGuid == Guid.Empty ? null : GetObjectToRead(nProjectHandle, parentGuid)?.Object;
			if (!Ask(obj, "CheckName", typeof(string), stName)) throw new ArgumentException("Invalid name: " + stName);
			if (parent != null && !Ask(obj, "AcceptsParentObject", typeof(IObject), parent)) throw new InvalidOperationException(stName + " cannot be added below " + parent.MetaObject.Name);
			ObjectAddingEventArgs adding = new ObjectAddingEventArgs(nProjectHandle, parentGuid, obj, stName);
			ObjectAdding?.Invoke(this, adding);
			if (adding.CancelException != null) throw adding.CancelException;
		}

		/// <summary>The object's answer where it has the check (the objects' IObject members), else yes.</summary>
		private static bool Ask(IObject obj, string stCheck, Type argumentType, object argument)
		{
			System.Reflection.MethodInfo check = obj.GetType().GetMethod(stCheck, new[] { argumentType });
			return check == null || (bool)check.Invoke(obj, new[] { argument });
		}

		public IStructuredView GetStructuredView(int nProjectHandle, Guid viewGuid) { return this; }
		public ISVNode GetNode(Guid objectGuid) { return new SVNode(Engine.Projects.PrimaryProject.Handle, objectGuid); }
		private static IEngine Engine => Core.SystemInstances.Engine;
	}
}

namespace _3S.CoDeSys.Core
{
	public partial interface IMessageService
	{
		PromptResult Prompt(string stMessage, PromptChoice choice, PromptResult defaultResult);
	}

	public partial interface IProject
	{
		void SelectSVNode(ISVNode node, bool bAdd);
		void DeselectSVNode(ISVNode node);
	}

	internal partial class SVNode
	{
		public ISVNode Parent
		{
			get
			{
				IMetaObjectStub stub = SystemInstances.ObjectMgr.GetMetaObjectStub(ProjectHandle, ObjectGuid);
				return stub == null || stub.ParentObjectGuid == Guid.Empty ? null : new SVNode(ProjectHandle, stub.ParentObjectGuid);
			}
		}
	}

	internal partial class Project
	{
		public void SelectSVNode(ISVNode node, bool bAdd) { if (!bAdd) Selection.Clear(); Selection.Add(((SVNode)node).ObjectGuid); }
		public void DeselectSVNode(ISVNode node) { if (node != null) Selection.Remove(((SVNode)node).ObjectGuid); }
	}

	public partial class MessageService
	{
		/// <summary>The answer a test gives in place of the user; else a message box asks.</summary>
		public static PromptResult? Answer { get; set; }

		public PromptResult Prompt(string stMessage, PromptChoice choice, PromptResult defaultResult)
		{
			Console.Error.WriteLine("Prompt: " + stMessage);
			if (Answer.HasValue) return Answer.Value;
			MessageBoxButtons buttons = choice == PromptChoice.YesNoCancel ? MessageBoxButtons.YesNoCancel : choice == PromptChoice.YesNo ? MessageBoxButtons.YesNo : choice == PromptChoice.OKCancel ? MessageBoxButtons.OKCancel : MessageBoxButtons.OK;
			return (PromptResult)Enum.Parse(typeof(PromptResult), MessageBox.Show(SystemInstances.FrameForm, stMessage, string.Empty, buttons).ToString());
		}
	}
}

namespace _3S.CoDeSys.Core.Views
{
	/// <summary>An editor outside the main window for the objects of the types it accepts.</summary>
	public interface IExternalEditorViewFactory
	{
		bool AcceptsObjectType(Type objectType, Type[] embeddedObjectTypes);
		void Create(IMetaObjectStub mos);
	}

	public partial class MainFrame
	{
		/// <summary>Opens the object in the external editor of the first factory of the active profile that accepts its type.</summary>
		public static bool OpenExternal(int nProjectHandle, Guid objectGuid)
		{
			IMetaObjectStub stub = SystemInstances.ObjectMgr.GetMetaObjectStub(nProjectHandle, objectGuid);
			ComponentManager componentMgr = ComponentManager.Singleton;
			foreach (KeyValuePair<Guid, PlugInInformation> type in componentMgr.PlugInCache.Types)
			{
				if (!typeof(IExternalEditorViewFactory).IsAssignableFrom(type.Value.Type) || componentMgr.ActiveProfile.GetVersionConstraint(type.Key) == null) continue;
				IExternalEditorViewFactory factory = (IExternalEditorViewFactory)componentMgr.CreateInstance(type.Key);
				if (!factory.AcceptsObjectType(stub.ObjectType, new Type[0])) continue;
				factory.Create(stub);
				return true;
			}
			return false;
		}
	}
}

namespace _3S.CoDeSys.Host
{
	public partial class Engine
	{
	}
}

namespace _3S.CoDeSys.Core.Commands
{
	public interface ICommandCategory
	{
	}
}

namespace _3S.CoDeSys.Core.Components
{
	public partial class TypeGuidAttribute
	{
		public static TypeGuidAttribute FromObject(object obj) { return (TypeGuidAttribute)GetCustomAttribute(obj.GetType(), typeof(TypeGuidAttribute)); }
	}
}

namespace _3S.CoDeSys.Core.LanguageModel
{
	public partial interface IScanner
	{
		/// <summary>Reads the next token; it is returned (result 1) when it is of the type asked for.</summary>
		int Match(TokenType type, bool bSigned, out IToken token);
		void GetDateAndTime(IToken token, out DateTime dt, out bool bNegative);
	}

	public partial interface IParser
	{
		ICompiledType ParseTypeDeclaration();
	}

	public partial interface ICompiledType
	{
		/// <summary>The size in bytes.</summary>
		int Size(object scope);
	}

	internal partial class Scanner
	{
		public int Match(TokenType type, bool bSigned, out IToken token)
		{
			token = null;
			GetNext(ref token);
			return token.Type == type ? 1 : 0;
		}

		public void GetDateAndTime(IToken token, out DateTime dt, out bool bNegative)
		{
			string stText = ((Token)token).Text;
			dt = DateTime.Parse(stText.Substring(stText.IndexOf('#') + 1).Replace("-", " ").Trim(), System.Globalization.CultureInfo.InvariantCulture);
			bNegative = false;
		}
	}

	internal partial class CompiledType
	{
		public int Size(object scope) { return (int)(DeviceObject.Parameter.BitSizeOf(ToString()) + 7) / 8; }
	}
}

namespace _3S.CoDeSys.DeviceEditor
{
	public interface IDeviceEditorFrame
	{
		IEditor Editor { get; }
		IDeviceObject GetDeviceObject(bool bToModify);
	}
}
