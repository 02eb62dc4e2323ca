// Stand-in for the host platform: the language model's IEC literal scanner, the parser of type
// declarations (elementary types and ARRAY [a..b] OF type) and the conversion from IEC literals.
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using _3S.CoDeSys.Core.Components;

namespace _3S.CoDeSys.Core.LanguageModel
{
	public enum TokenType { Integer, Real, Bool, String, WString, Time, LTime, Date_and_Time, Time_Of_Day, Identifier, Operator, Error, EndOfCode, Date, Comma }

	public enum TypeClass { Bool, Bit, Byte, Word, DWord, LWord, SInt, Int, DInt, LInt, USInt, UInt, UDInt, ULInt, Real, LReal, String, WString, Time, LTime, DateAndTime, TimeOfDay, Array, Date, Pointer, None, Any }

	public enum Operator { None, Plus, Minus }

	public enum DisplayMode { Decimal, Hexadecimal, Iec, Translated, LegacySyntax }

	public interface IToken
	{
		TokenType Type { get; }
	}

	public partial interface IScanner
	{
		void Initialize(string stCode);
		void GetNext(ref IToken token);
		void GetInteger(IToken token, out ulong ulValue, out bool bBase, out Operator op, out bool bNegative);
		void GetReal(IToken token, out double dValue, out Operator op, out bool bNegative);
		void GetDuration(IToken token, out uint uMilliseconds, out bool bNegative);
		void GetLDuration(IToken token, out ulong ulNanoseconds, out bool bNegative);
		/// <summary>Reads the next token if it is what is asked for (LanguageModelAdapter); 1 for a match, else 0.</summary>
		int Match(int nWhat, bool bSkipWhitespace, out IToken token);
		void GetDirectVariable(IToken token, out DirectVariableLocation location, out DirectVariableSize size, out int[] address, out bool bIllegal);
	}

	public partial interface ICompiledType
	{
		TypeClass Class { get; }
		/// <summary>The element type of an array.</summary>
		ICompiledType BaseType { get; }
	}

	public partial interface IParser
	{
	}

	public interface IParser2 : IParser
	{
		ICompiledType ParseTypeDeclaration();
	}

	public interface IConverterFromIEC
	{
		bool GetBoolean(string stLiteral);
		string GetSingleByteString(string stLiteral);
		string GetDoubleByteString(string stLiteral);
		void GetReal(string stLiteral, out object value, out TypeClass typeClass);
		DateTime GetDateAndTime(string stLiteral);
		TimeSpan GetTimeOfDay(string stLiteral);
		/// <summary>Reads 192, 16#C0, 2#1100_0000 or 8#300, with or without a type prefix (BYTE#16#C0).</summary>
		void GetInteger(string stLiteral, ref object value, ref TypeClass typeClass);
		/// <summary>Reads an integer, real, boolean or string literal.</summary>
		void GetLiteralValue(string stLiteral, out object value, out TypeClass typeClass);
	}

	public interface IConverterToIEC
	{
		/// <summary>The integer as a literal of the converter's display mode: 192 or 16#C0.</summary>
		string GetInteger(object value, TypeClass typeClass);
	}

	public interface ILanguageModelManager
	{
		IConverterFromIEC GetConverterFromIEC();
		/// <summary>The two flags are taken as given: the stand-in writes untyped literals.</summary>
		IConverterToIEC GetConverterToIEC(bool b1, bool b2, DisplayMode mode);
		IScanner CreateScanner(string stCode, bool b1, bool b2, bool b3, bool b4);
		IParser CreateParser(IScanner scanner);
		IScanner CreateScanner(string stCode);
		IConverterToIEC GetConverterToIEC(bool b1, bool b2);
		event Compiler.CompileEventHandler BeforeCompile;
		void PutLanguageModel(ILanguageModelProvider provider, bool bReplace);
		ICompileContext GetCompileContext(Guid applicationGuid);
		IVarRef GetVarReference(Guid applicationGuid, string stExpression);
		/// <summary>The value as the bytes of its type (integers and arrays of them), in the given byte order.</summary>
		byte[] ConvertToRaw(object value, ICompiledType type, Guid applicationGuid, ByteOrder byteOrder);
	}

	internal class Token : IToken
	{
		internal Token(TokenType type, string stText) { Type = type; Text = stText; }
		public TokenType Type { get; }
		internal string Text { get; }
	}

	internal partial class CompiledType : ICompiledType
	{
		internal CompiledType(TypeClass typeClass, ICompiledType baseType) { Class = typeClass; BaseType = baseType; }
		public TypeClass Class { get; }
		public ICompiledType BaseType { get; }
		public override string ToString() { return Class.ToString().ToUpperInvariant(); }
	}

	internal partial class Scanner : IScanner, IParser2
	{
		private static readonly Regex s_token = new Regex(
			@"\G\s*(?:(?<time>(?:L?TIME|L?T)#-?[0-9dhms_.]+)|(?<dt>(?:DT|DATE_AND_TIME)#[0-9:-]+)|(?<tod>(?:TOD|TIME_OF_DAY)#[0-9:.]+)" +
			@"|(?<bool>(?:BOOL#)?(?:TRUE|FALSE))|(?<real>(?:\w+#)?-?[0-9]+\.[0-9]+(?:E[+-]?[0-9]+)?)|(?<int>(?:[A-Z]+#)?-?(?:(?:2|8|16)#[0-9A-F_]+|[0-9][0-9_]*))" +
			@"|(?<str>'[^']*')|(?<wstr>""[^""]*"")|(?<id>[A-Z_][A-Z0-9_:]*)|(?<op>\.\.|[\[\],;()+\-]))", RegexOptions.IgnoreCase);
		private string _stCode = string.Empty;
		private int _nPosition;

		internal Scanner(string stCode) { Initialize(stCode); }

		public void Initialize(string stCode) { _stCode = stCode; _nPosition = 0; }

		public void GetNext(ref IToken token)
		{
			Match m = s_token.Match(_stCode, _nPosition);
			if (_stCode.Substring(_nPosition).Trim().Length == 0) { token = new Token(TokenType.EndOfCode, string.Empty); return; }
			if (!m.Success) { token = new Token(TokenType.Error, _stCode.Substring(_nPosition)); _nPosition = _stCode.Length; return; }
			_nPosition += m.Length;
			string[] groups = { "time", "dt", "tod", "bool", "real", "int", "str", "wstr", "id", "op" };
			TokenType[] types = { TokenType.Time, TokenType.Date_and_Time, TokenType.Time_Of_Day, TokenType.Bool, TokenType.Real, TokenType.Integer, TokenType.String, TokenType.WString, TokenType.Identifier, TokenType.Operator };
			for (int i = 0; i < groups.Length; i++)
				if (m.Groups[groups[i]].Success)
				{
					string stText = m.Groups[groups[i]].Value;
					if (stText == ",") { token = new Token(TokenType.Comma, stText); return; }
					TokenType type = types[i] == TokenType.Time && stText.StartsWith("L", StringComparison.OrdinalIgnoreCase) ? TokenType.LTime : types[i];
					token = new Token(type == TokenType.Integer && !IntegerInRange(stText) ? TokenType.Error : type, stText);
					return;
				}
		}

		private static readonly string[] s_typed = { "BYTE", "WORD", "DWORD", "LWORD", "SINT", "INT", "DINT", "LINT", "USINT", "UINT", "UDINT", "ULINT" };
		private static readonly decimal[] s_min = { 0, 0, 0, 0, sbyte.MinValue, short.MinValue, int.MinValue, long.MinValue, 0, 0, 0, 0 };
		private static readonly decimal[] s_max = { byte.MaxValue, ushort.MaxValue, uint.MaxValue, ulong.MaxValue, sbyte.MaxValue, short.MaxValue, int.MaxValue, long.MaxValue, byte.MaxValue, ushort.MaxValue, uint.MaxValue, ulong.MaxValue };

		/// <summary>A typed literal such as BYTE#300 is out of its type's range.</summary>
		private static bool IntegerInRange(string stText)
		{
			ulong ulValue; bool bNegative;
			if (!ParseInteger(stText, out ulValue, out bNegative)) return false;
			int nHash = stText.IndexOf('#');
			int nType = nHash < 0 ? -1 : Array.IndexOf(s_typed, stText.Substring(0, nHash).ToUpperInvariant());
			decimal value = bNegative ? -(decimal)ulValue : ulValue;
			return nType < 0 || (value >= s_min[nType] && value <= s_max[nType]);
		}

		private static bool ParseInteger(string stText, out ulong ulValue, out bool bNegative)
		{
			string[] parts = stText.Replace("_", "").Split('#');
			string stDigits = parts[parts.Length - 1];
			bNegative = stDigits.StartsWith("-");
			stDigits = stDigits.TrimStart('-');
			int nBase = parts.Length > 1 && (parts[parts.Length - 2] == "2" || parts[parts.Length - 2] == "8" || parts[parts.Length - 2] == "16") ? int.Parse(parts[parts.Length - 2]) : 10;
			ulValue = 0;
			try { ulValue = Convert.ToUInt64(stDigits, nBase); return true; }
			catch { return false; }
		}

		public void GetInteger(IToken token, out ulong ulValue, out bool bBase, out Operator op, out bool bNegative)
		{
			ParseInteger(((Token)token).Text, out ulValue, out bNegative);
			bBase = ((Token)token).Text.Contains("#");
			op = Operator.None;
		}

		public void GetReal(IToken token, out double dValue, out Operator op, out bool bNegative)
		{
			string stText = ((Token)token).Text;
			dValue = double.Parse(stText.Substring(stText.IndexOf('#') + 1), CultureInfo.InvariantCulture);
			bNegative = dValue < 0;
			op = Operator.None;
		}

		private static double Milliseconds(string stText, out bool bNegative)
		{
			string stValue = stText.Substring(stText.IndexOf('#') + 1).Replace("_", "");
			bNegative = stValue.StartsWith("-");
			double dMs = 0;
			foreach (Match m in Regex.Matches(stValue, @"([0-9.]+)(ms|d|h|m|s)", RegexOptions.IgnoreCase))
			{
				double d = double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
				switch (m.Groups[2].Value.ToLowerInvariant()) { case "d": d *= 86400000; break; case "h": d *= 3600000; break; case "m": d *= 60000; break; case "s": d *= 1000; break; }
				dMs += d;
			}
			return dMs;
		}

		public void GetDuration(IToken token, out uint uMilliseconds, out bool bNegative) { uMilliseconds = (uint)Milliseconds(((Token)token).Text, out bNegative); }
		public void GetLDuration(IToken token, out ulong ulNanoseconds, out bool bNegative) { ulNanoseconds = (ulong)(Milliseconds(((Token)token).Text, out bNegative) * 1000000); }

		/// <summary>Parses the code given at creation as a type: an elementary type or ARRAY [a..b] OF type.</summary>
		public int Match(int nWhat, bool bSkipWhitespace, out IToken token)
		{
			// This stub ignores nWhat and bSkipWhitespace. It takes the whole rest of the code
			// from the current position as one token and matches only when that text fits
			// DirectAddress.Pattern. It moves to the end of the code only on a match.
			token = new Token(TokenType.Identifier, _stCode.Substring(_nPosition));
			bool bMatch = DirectAddress.Pattern.IsMatch(((Token)token).Text);
			if (bMatch) _nPosition = _stCode.Length;
			return bMatch ? 1 : 0;
		}

		public void GetDirectVariable(IToken token, out DirectVariableLocation location, out DirectVariableSize size, out int[] address, out bool bIllegal)
		{
			DirectAddress.Parse(((Token)token).Text, out location, out size, out address, out bIllegal);
		}

		public ICompiledType ParseTypeDeclaration()
		{
			Match array = Regex.Match(_stCode, @"^\s*ARRAY\s*\[[^\]]*\]\s*OF\s+(.+)$", RegexOptions.IgnoreCase);
			if (array.Success)
			{
				ICompiledType element = new Scanner(array.Groups[1].Value).ParseTypeDeclaration();
				return element == null ? null : new CompiledType(TypeClass.Array, element);
			}
			string stName = _stCode.Substring(_stCode.LastIndexOf(':') + 1).Trim().Replace("_", "");
			TypeClass typeClass;
			return Enum.TryParse(stName, true, out typeClass) && typeClass != TypeClass.Array ? new CompiledType(typeClass, null) : null;
		}
	}

	internal class ConverterFromIEC : IConverterFromIEC
	{
		private static string Value(string stLiteral) { return stLiteral.Substring(stLiteral.IndexOf('#') + 1); }
		public bool GetBoolean(string stLiteral) { string stValue = Value(stLiteral); return stValue == "1" || bool.Parse(stValue); }
		public string GetSingleByteString(string stLiteral) { return stLiteral.Trim('\''); }
		public string GetDoubleByteString(string stLiteral) { return stLiteral.Trim('"'); }
		public void GetReal(string stLiteral, out object value, out TypeClass typeClass) { value = double.Parse(Value(stLiteral), CultureInfo.InvariantCulture); typeClass = TypeClass.LReal; }
		public DateTime GetDateAndTime(string stLiteral) { return DateTime.ParseExact(Value(stLiteral), "yyyy-MM-dd-HH:mm:ss", CultureInfo.InvariantCulture); }
		public TimeSpan GetTimeOfDay(string stLiteral) { return TimeSpan.Parse(Value(stLiteral), CultureInfo.InvariantCulture); }

		public void GetLiteralValue(string stLiteral, out object value, out TypeClass typeClass)
		{
			value = null; typeClass = TypeClass.Any;
			string stTrimmed = stLiteral.Trim();
			if (stTrimmed.StartsWith("'")) { value = GetSingleByteString(stTrimmed); typeClass = TypeClass.String; }
			else if (Regex.IsMatch(stTrimmed, @"^(BOOL#)?(TRUE|FALSE)$", RegexOptions.IgnoreCase)) { value = GetBoolean(stTrimmed); typeClass = TypeClass.Bool; }
			else if (Regex.IsMatch(stTrimmed, @"^(\w+#)?-?[0-9]+\.[0-9]+(E[+-]?[0-9]+)?$", RegexOptions.IgnoreCase)) GetReal(stTrimmed, out value, out typeClass);
			else GetInteger(stTrimmed, ref value, ref typeClass);
		}

		public void GetInteger(string stLiteral, ref object value, ref TypeClass typeClass)
		{
			string[] parts = stLiteral.Trim().Replace("_", "").Split('#');
			typeClass = TypeClass.DInt;
			if (parts.Length == 3 || (parts.Length == 2 && !char.IsDigit(parts[0][0])))
				typeClass = (TypeClass)Enum.Parse(typeof(TypeClass), parts[0], true);
			string stDigits = parts[parts.Length - 1];
			bool bNegative = stDigits.StartsWith("-");
			int nBase = parts.Length > 1 && char.IsDigit(parts[parts.Length - 2][0]) ? int.Parse(parts[parts.Length - 2]) : 10;
			ulong ulValue = Convert.ToUInt64(stDigits.TrimStart('-'), nBase);
			value = bNegative ? -(long)ulValue : (object)ulValue;
		}
	}

	internal class ConverterToIEC : IConverterToIEC
	{
		private readonly DisplayMode _mode;
		internal ConverterToIEC(DisplayMode mode) { _mode = mode; }

		public string GetInteger(object value, TypeClass typeClass)
		{
			if (_mode != DisplayMode.Hexadecimal && _mode != DisplayMode.LegacySyntax) return Convert.ToString(value, CultureInfo.InvariantCulture); // the legacy syntax writes 16#..
			int nBits = typeClass == TypeClass.Byte || typeClass == TypeClass.SInt || typeClass == TypeClass.USInt ? 8 : typeClass == TypeClass.Word || typeClass == TypeClass.Int || typeClass == TypeClass.UInt ? 16 : 64;
			ulong ulValue = unchecked((ulong)Convert.ToInt64(value, CultureInfo.InvariantCulture));
			return "16#" + (nBits == 64 ? ulValue : ulValue & ((1UL << nBits) - 1)).ToString("X");
		}
	}

	[TypeGuid("{6C1F0F5E-2D39-4C4B-9E55-3A51C1B0E005}")]
	[SystemInterface("_3S.CoDeSys.Core.LanguageModel.ILanguageModelManager")]
	public class LanguageModelManager : ILanguageModelManager
	{
		public IConverterFromIEC GetConverterFromIEC() { return new ConverterFromIEC(); }
		/// <summary>
		/// Both flags are ignored in this stub; only the display mode reaches the converter. Iec
		/// and Translated therefore write plain decimal, as Decimal does.
		/// </summary>
		public IConverterToIEC GetConverterToIEC(bool b1, bool b2, DisplayMode mode) { return new ConverterToIEC(mode); }
		/// <summary>
		/// The four flags are ignored in this stub, so every scanner it creates is the same
		/// regex-based Scanner over stCode.
		/// </summary>
		public IScanner CreateScanner(string stCode, bool b1, bool b2, bool b3, bool b4) { return new Scanner(stCode); }
		/// <summary>
		/// In this stub the parser is the scanner itself, so the scanner must be one this manager
		/// created. Any other IScanner fails the cast.
		/// </summary>
		public IParser CreateParser(IScanner scanner) { return (Scanner)scanner; }
		public IScanner CreateScanner(string stCode) { return new Scanner(stCode); }
		/// <summary>
		/// This overload always gives a converter fixed to DisplayMode.Decimal in this stub,
		/// whatever the flags are.
		/// </summary>
		public IConverterToIEC GetConverterToIEC(bool b1, bool b2) { return new ConverterToIEC(DisplayMode.Decimal); }
		public event Compiler.CompileEventHandler BeforeCompile;
		internal void RaiseBeforeCompile(Guid applicationGuid) { BeforeCompile?.Invoke(this, new Compiler.CompileEventArgs(applicationGuid)); }
		/// <summary>The declarations put in last, by provider type.</summary>
		public readonly System.Collections.Generic.Dictionary<Type, string> LanguageModels = new System.Collections.Generic.Dictionary<Type, string>();
		/// <summary>
		/// bReplace is ignored in this stub. The provider's declarations always overwrite any
		/// earlier ones stored under the same provider type, and nothing is compiled from them.
		/// </summary>
		public void PutLanguageModel(ILanguageModelProvider provider, bool bReplace) { LanguageModels[provider.GetType()] = provider.GetLanguageModel(); }
		/// <summary>
		/// GetCompileContext always returns null in this stub, for any application Guid.
		/// </summary>
		public ICompileContext GetCompileContext(Guid applicationGuid) { return null; }
		public IVarRef GetVarReference(Guid applicationGuid, string stExpression) { return new VarRef(applicationGuid, stExpression); }

		public byte[] ConvertToRaw(object value, ICompiledType type, Guid applicationGuid, ByteOrder byteOrder)
		{
			if (value is Array)
			{
				System.Collections.Generic.List<byte> bytes = new System.Collections.Generic.List<byte>();
				foreach (object item in (Array)value) bytes.AddRange(ConvertToRaw(item, type.BaseType, applicationGuid, byteOrder));
				return bytes.ToArray();
			}
			TypeClass c = type.Class;
			int nBytes = c == TypeClass.Bool || c == TypeClass.Byte || c == TypeClass.SInt || c == TypeClass.USInt ? 1 : c == TypeClass.Word || c == TypeClass.Int || c == TypeClass.UInt ? 2
				: c == TypeClass.DWord || c == TypeClass.DInt || c == TypeClass.UDInt ? 4 : 8;
			ulong ulValue = value is bool ? ((bool)value ? 1UL : 0UL) : unchecked((ulong)Convert.ToInt64(value, CultureInfo.InvariantCulture));
			byte[] raw = new byte[nBytes];
			for (int i = 0; i < nBytes; i++) raw[byteOrder == ByteOrder.Motorola ? nBytes - 1 - i : i] = (byte)(ulValue >> (8 * i));
			return raw;
		}
	}
}
