// Stand-in for the host platform: commands, the command manager (which runs a command through the
// ICustomizedStandardCommand plug-in that wraps it, if any) and the standard Save and Save As.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using _3S.CoDeSys.Core.Components;

namespace _3S.CoDeSys.Core.Commands
{
	public interface ICommand
	{
		Guid Category { get; }
		string Name { get; }
		string Description { get; }
		string ToolTipText { get; }
		Icon SmallIcon { get; }
		Icon LargeIcon { get; }
		bool Enabled { get; }
		string[] BatchCommand { get; }
		void AddedToUI();
		void RemovedFromUI();
		bool IsVisible(bool bContextMenu);
		void ExecuteBatch(string[] arguments);
	}

	public interface IStandardCommand : ICommand
	{
		/// <summary>Asks the user for the arguments; null cancels the command.</summary>
		string[] CreateBatchArguments();
	}

	public interface ICustomizedCommand
	{
		void AddedToUI(ICommand originalCommand);
		void RemovedFromUI(ICommand originalCommand);
		Guid GetCategory(ICommand originalCommand);
		string GetName(ICommand originalCommand);
		string GetDescription(ICommand originalCommand);
		string GetToolTipText(ICommand originalCommand);
		Icon GetSmallIcon(ICommand originalCommand);
		Icon GetLargeIcon(ICommand originalCommand);
		bool GetEnabled(ICommand originalCommand);
		bool IsVisible(bool bContextMenu, ICommand originalCommand);
		string[] GetBatchCommand(ICommand originalCommand);
		void ExecuteBatch(string[] arguments, ICommand originalCommand);
	}

	/// <summary>Wraps the standard command whose type guid is OriginalCommandGuid.</summary>
	public interface ICustomizedStandardCommand : ICustomizedCommand
	{
		Guid OriginalCommandGuid { get; }
		string[] CreateBatchArguments(bool bInvokedByContextMenu, IStandardCommand originalCommand);
	}

	public class CommandExecutingEventArgs : EventArgs
	{
		public CommandExecutingEventArgs(ICommand command, ICustomizedCommand customizedCommand, string[] batchArguments) { Command = command; CustomizedCommand = customizedCommand; BatchArguments = batchArguments; }
		public ICommand Command { get; }
		public ICustomizedCommand CustomizedCommand { get; }
		public string[] BatchArguments { get; }
	}

	public class CommandExecutedEventArgs : CommandExecutingEventArgs
	{
		public CommandExecutedEventArgs(ICommand command, ICustomizedCommand customizedCommand, string[] batchArguments, Exception exception) : base(command, customizedCommand, batchArguments) { Exception = exception; }
		public Exception Exception { get; }
	}

	public delegate void CommandExecutingEventHandler(object sender, CommandExecutingEventArgs e);
	public delegate void CommandExecutedEventHandler(object sender, CommandExecutedEventArgs e);

	public interface ICommandManager
	{
		ICommand GetCommand(Guid commandGuid);
		event CommandExecutingEventHandler CommandExecuting;
		event CommandExecutedEventHandler CommandExecuted;
	}

	public interface ICommandManager2 : ICommandManager
	{
		/// <summary>Runs the command; with null arguments they are asked from the user first.</summary>
		void ExecuteCommand(Guid commandGuid, string[] arguments);
	}

	[TypeGuid("{6C1F0F5E-2D39-4C4B-9E55-3A51C1B0E004}")]
	[SystemInterface("_3S.CoDeSys.Core.Commands.ICommandManager")]
	public class CommandManager : ICommandManager2
	{
		private readonly Dictionary<Guid, ICommand> _commands = new Dictionary<Guid, ICommand>();

		public event CommandExecutingEventHandler CommandExecuting;
		public event CommandExecutedEventHandler CommandExecuted;

		private static IEnumerable<Guid> PlugIns<T>() { return ComponentManager.Singleton.PlugInCache.Types.Where(t => typeof(T).IsAssignableFrom(t.Value.Type)).Select(t => t.Key); }

		public ICommand GetCommand(Guid commandGuid)
		{
			ICommand command;
			if (!_commands.TryGetValue(commandGuid, out command) && PlugIns<ICommand>().Contains(commandGuid))
				_commands[commandGuid] = command = (ICommand)ComponentManager.Singleton.CreateInstance(commandGuid);
			return command;
		}

		private static ICustomizedStandardCommand GetCustomization(Guid commandGuid)
		{
			return PlugIns<ICustomizedStandardCommand>().Select(g => (ICustomizedStandardCommand)ComponentManager.Singleton.CreateInstance(g)).FirstOrDefault(c => c.OriginalCommandGuid == commandGuid);
		}

		public void ExecuteCommand(Guid commandGuid, string[] arguments)
		{
			ICommand command = GetCommand(commandGuid);
			ICustomizedStandardCommand customized = GetCustomization(commandGuid);
			if (arguments == null && command is IStandardCommand)
				arguments = customized != null ? customized.CreateBatchArguments(false, (IStandardCommand)command) : ((IStandardCommand)command).CreateBatchArguments();
			if (arguments == null) return;
			CommandExecuting?.Invoke(this, new CommandExecutingEventArgs(command, customized, arguments));
			Exception exception = null;
			try
			{
				if (customized != null) customized.ExecuteBatch(arguments, command);
				else command.ExecuteBatch(arguments);
			}
			catch (Exception exc)
			{
				exception = exc;
			}
			CommandExecuted?.Invoke(this, new CommandExecutedEventArgs(command, customized, arguments, exception));
			if (exception != null) SystemInstances.Engine.MessageService.Error(exception.Message);
		}
	}

	/// <summary>Base of the standard File commands.</summary>
	public abstract class FileCommand : IStandardCommand
	{
		public Guid Category => Guid.Empty;
		public abstract string Name { get; }
		public string Description => Name;
		public string ToolTipText => Name;
		public Icon SmallIcon => null;
		public Icon LargeIcon => null;
		public bool Enabled => SystemInstances.Engine.Projects.PrimaryProject != null;
		public string[] BatchCommand => new[] { "file", Name.ToLowerInvariant() };
		public void AddedToUI() { }
		public void RemovedFromUI() { }
		public bool IsVisible(bool bContextMenu) { return !bContextMenu; }
		public abstract string[] CreateBatchArguments();
		public abstract void ExecuteBatch(string[] arguments);
	}

	[TypeGuid("{0E1415D3-E28C-46ec-93B1-10A1D470F9DF}")]
	public class SaveCommand : FileCommand
	{
		public override string Name => "Save";
		public override string[] CreateBatchArguments() { return new string[0]; }
		public override void ExecuteBatch(string[] arguments)
		{
			IProject project = SystemInstances.Engine.Projects.PrimaryProject;
			foreach (IEditor editor in SystemInstances.Engine.EditorManager.GetEditors().Where(e => e.ProjectHandle == project.Handle)) editor.Save(true); // the open editors first
			project.Save();
		}
	}

	/// <summary>Asks for a new path (argument 0) and saves the primary project there.</summary>
	[TypeGuid("{6D0D9CC5-67A2-46fd-9D29-FDFA326321E5}")]
	public class SaveAsCommand : FileCommand
	{
		public override string Name => "Save As";

		public override string[] CreateBatchArguments()
		{
			using (SaveFileDialog dlg = new SaveFileDialog { Filter = "Project (*.project)|*.project" })
				return dlg.ShowDialog(SystemInstances.FrameForm) == DialogResult.OK ? new[] { dlg.FileName } : null;
		}

		public override void ExecuteBatch(string[] arguments) { SystemInstances.Engine.Projects.PrimaryProject.SaveAs(arguments[0]); }
	}
}
