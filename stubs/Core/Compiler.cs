// Stand-in for the host platform: the compiler's events, the language-model providers a part
// puts in before a compile, variable references, POUs and direct (%I/%Q/%M) addresses, and Build.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace _3S.CoDeSys.Core.Compiler
{
	public class CompileEventArgs : EventArgs
	{
		public CompileEventArgs(Guid applicationGuid) { ApplicationGuid = applicationGuid; }
		public Guid ApplicationGuid { get; }
	}

	public delegate void CompileEventHandler(object sender, CompileEventArgs e);
}

namespace _3S.CoDeSys.Core.LanguageModel
{
	public enum ByteOrder { Intel, Motorola }

	public static class CompileAttributes
	{
		public const string ATTRIBUTE_SIGNATURE_FLAG = "signatureflag";
	}

	/// <summary>What a scanner can be asked to match.</summary>
	public static class LanguageModelAdapter
	{
		public const int DirectVariable = 1;
	}

	/// <summary>A plug-in's declarations, given to the language model before a compile.</summary>
	public interface ILanguageModelProvider
	{
		string GetLanguageModel();
	}

	public interface ICodeGenerator
	{
		bool MotorolaByteOrder { get; }
	}

	public interface ICompileContext
	{
		ICodeGenerator Codegenerator { get; }
	}

	/// <summary>A variable of an application, by its path.</summary>
	public interface IVarRef
	{
		Guid ApplicationGuid { get; }
		string Expression { get; }
	}

	public interface IPouObject
	{
		string Name { get; }
		string Comment { get; set; }
	}

	internal class VarRef : IVarRef
	{
		internal VarRef(Guid applicationGuid, string stExpression) { ApplicationGuid = applicationGuid; Expression = stExpression; }
		public Guid ApplicationGuid { get; }
		public string Expression { get; }
	}

	internal static class DirectAddress
	{
		internal static readonly Regex Pattern = new Regex(@"^\s*%([IQM])([XBWDL]?)(\d+(?:\.\d+)*)\s*$", RegexOptions.IgnoreCase);

		/// <summary>%IX2.5: input, bit, {2, 5}; %QW3: output, word, {3}.</summary>
		internal static void Parse(string stText, out DirectVariableLocation location, out DirectVariableSize size, out int[] address, out bool bIllegal)
		{
			Match m = Pattern.Match(stText);
			bIllegal = !m.Success;
			location = DirectVariableLocation.DVLOC_INPUT; size = DirectVariableSize.DVSIZE_BIT; address = new int[0];
			if (bIllegal) return;
			location = (DirectVariableLocation)"IQM".IndexOf(char.ToUpperInvariant(m.Groups[1].Value[0]));
			string stSize = m.Groups[2].Value.ToUpperInvariant();
			size = (DirectVariableSize)(stSize.Length == 0 ? 0 : "XBWDL".IndexOf(stSize[0]));
			address = Array.ConvertAll(m.Groups[3].Value.Split('.'), int.Parse);
		}
	}
}

namespace _3S.CoDeSys.Host
{
	using _3S.CoDeSys.Core;
	using _3S.CoDeSys.Core.LanguageModel;

	/// <summary>Project > Build: raises the compile events for the application, then reads the global constant
	/// lists of the language models put in (&lt;global-interface name=".."&gt;&lt;interface&gt;VAR_GLOBAL CONSTANT ..).</summary>
	public static class Compiler
	{
		/// <summary>The global constant lists of the last build: list name, then each constant's name and value.</summary>
		public static readonly Dictionary<string, Dictionary<string, string>> GlobalConstants = new Dictionary<string, Dictionary<string, string>>();

		public static void Build(Guid applicationGuid)
		{
			LanguageModelManager languageModelMgr = (LanguageModelManager)SystemInstances.LanguageModelMgr;
			languageModelMgr.LanguageModels.Clear();
			GlobalConstants.Clear();
			if (applicationGuid == Guid.Empty) return; // no project or no application: nothing to build
			languageModelMgr.RaiseBeforeCompile(applicationGuid);
			foreach (string stModel in languageModelMgr.LanguageModels.Values.Where(s => s.Length > 0))
				foreach (XElement list in XElement.Parse(stModel).Elements("global-interface"))
					GlobalConstants[(string)list.Attribute("name")] = Regex.Matches((string)list.Element("interface"), @"(\w+)\s*:\s*\w+\s*:=\s*([^;]+);")
						.Cast<Match>().ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value.Trim());
		}
	}
}
