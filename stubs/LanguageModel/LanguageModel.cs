// Stand-in for the host platform: the language model's conversion of IEC literals.
using System;
using System.Globalization;
using _3S.CoDeSys.Core.Components;

namespace _3S.CoDeSys.Core.LanguageModel
{
	public enum TypeClass { None, Any, Bit, Bool, Byte, Word, DWord, LWord, SInt, USInt, Int, UInt, DInt, UDInt, LInt, ULInt, Real, LReal, String, WString, Time, LTime, Date, DateAndTime, TimeOfDay, Pointer, Array }

	public enum DisplayMode { Decimal, Hexadecimal }

	/// <summary>Writes values as IEC literals.</summary>
	public interface IConverterToIEC
	{
		/// <summary>The integer as a literal of the converter's display mode: 192 or 16#C0.</summary>
		string GetInteger(object value, TypeClass type);
	}

	/// <summary>Reads IEC literals.</summary>
	public interface IConverterFromIEC
	{
		/// <summary>Reads 192, 16#C0, 2#1100_0000, 8#300, with or without a type prefix (BYTE#16#C0).</summary>
		void GetInteger(string stLiteral, ref object value, ref TypeClass type);
	}

	public interface ILanguageModelManager
	{
		/// <summary>The two flags are taken as given; the stand-in writes untyped literals.</summary>
		IConverterToIEC GetConverterToIEC(bool bFlag1, bool bFlag2, DisplayMode mode);
		IConverterFromIEC GetConverterFromIEC();
	}
}

namespace _3S.CoDeSys.Core
{
	public static partial class SystemInstances
	{
		public static LanguageModel.ILanguageModelManager LanguageModelMgr => (LanguageModel.ILanguageModelManager)ComponentManager.Singleton.InstanceFactory.GetSystemInstance(typeof(LanguageModel.ILanguageModelManager).FullName);
	}
}

namespace _3S.CoDeSys.Host
{
	using _3S.CoDeSys.Core.LanguageModel;

	[SystemInterface("_3S.CoDeSys.Core.LanguageModel.ILanguageModelManager")]
	[TypeGuid("{6C1F0F5E-2D39-4C4B-9E55-3A51C1B0E101}")]
	public class LanguageModelManager : ILanguageModelManager
	{
		public IConverterToIEC GetConverterToIEC(bool bFlag1, bool bFlag2, DisplayMode mode) { return new IecConverter(mode); }

		public IConverterFromIEC GetConverterFromIEC() { return new IecConverter(DisplayMode.Decimal); }
	}

	internal class IecConverter : IConverterToIEC, IConverterFromIEC
	{
		private readonly DisplayMode _mode;

		internal IecConverter(DisplayMode mode) { _mode = mode; }

		private static int ByteSize(TypeClass type)
		{
			switch (type)
			{
				case TypeClass.Byte: case TypeClass.SInt: case TypeClass.USInt: return 1;
				case TypeClass.Word: case TypeClass.Int: case TypeClass.UInt: return 2;
				case TypeClass.DWord: case TypeClass.DInt: case TypeClass.UDInt: return 4;
				default: return 8;
			}
		}

		public string GetInteger(object value, TypeClass type)
		{
			long lValue = Convert.ToInt64(value, CultureInfo.InvariantCulture);
			if (_mode == DisplayMode.Decimal) return lValue.ToString(CultureInfo.InvariantCulture);
			int nBits = ByteSize(type) * 8;
			ulong uValue = nBits == 64 ? unchecked((ulong)lValue) : (ulong)lValue & ((1UL << nBits) - 1);
			return "16#" + uValue.ToString("X");
		}

		public void GetInteger(string stLiteral, ref object value, ref TypeClass type)
		{
			string st = stLiteral.Trim().Replace("_", "");
			int nHash = st.IndexOf('#');
			type = TypeClass.DInt;
			if (nHash > 0 && !char.IsDigit(st[0]))
			{
				TypeClass prefix;
				if (!Enum.TryParse(st.Substring(0, nHash), true, out prefix)) throw new FormatException("Not an IEC integer: " + stLiteral);
				type = prefix;
				st = st.Substring(nHash + 1);
				nHash = st.IndexOf('#');
			}
			bool bNegative = st.StartsWith("-");
			if (bNegative) st = st.Substring(1);
			int nBase = nHash > 0 ? int.Parse(st.Substring(0, nHash), CultureInfo.InvariantCulture) : 10;
			ulong uValue = Convert.ToUInt64(nHash > 0 ? st.Substring(nHash + 1) : st, nBase);
			value = bNegative ? -(long)uValue : (object)uValue;
		}
	}
}
