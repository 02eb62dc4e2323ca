using System;
using System.Collections;
using _3S.CoDeSys.Core.LanguageModel;
using _3S.CoDeSys.DeviceObject;

namespace DRAVEVIO.LegacyPLCNode
{
	/// <summary>
	/// Address arithmetic shared by the hierarchic (slot.byte.bit) and the flat (byte.bit) helper.
	/// Normalized components always hold all levels with the byte component in bytes; native
	/// components, as an IDirectVariable holds them, count the byte component in units of the
	/// variable size and keep the bit only for bit addresses, e.g. %IW2.3 is native {2, 3, 0} and
	/// normalized {2, 6, 0}.
	/// </summary>
	internal abstract class IecComponentStrategyHelper : AbstractStrategyHelper
	{
		private int _nComponents;

		protected IecComponentStrategyHelper(int nComponents)
		{
			_nComponents = nComponents;
		}

		private int ByteIndex
		{
			get { return _nComponents - 2; }
		}

		private int BitIndex
		{
			get { return _nComponents - 1; }
		}

		/// <summary>
		/// Places the channels one after another from the provider's base address: bits share
		/// bytes, every other channel starts on a boundary of its own size. The offset within the
		/// provider is handed to ResolveAddress in the bit component, so that the AdditionalBytes
		/// and Hierachy items are applied there.
		/// </summary>
		public override void Update(IIoProvider ioProvider, IList paramList,
						DirectVariableLocation location, int nByteOffset)
		{
			HierarchicAdressAssignmentStrategy strategy = new HierarchicAdressAssignmentStrategy();
			int nBitOffset = 0;
			foreach (IDataElement param in paramList)
			{
				DirectVariableSize size = DirectVariableSize.DVSIZE_BYTE;
				try
				{
					size = GetSize(param.BaseType);
				}
				catch
				{
					// structures have no base type
				}
				int nBits = (size == DirectVariableSize.DVSIZE_BIT) ? 1 : GetByteSize(size) * 8;
				if (param.HasSubElements && param is IParameter6)
					nBits = Math.Max(nBits, (int)((IParameter6)param).GetBitSize());
				if (size != DirectVariableSize.DVSIZE_BIT && nBitOffset % (GetByteSize(size) * 8) != 0)
					nBitOffset += GetByteSize(size) * 8 - nBitOffset % (GetByteSize(size) * 8);

				HierarchicRelativeIecAddress relative = new HierarchicRelativeIecAddress(_nComponents);
				relative.Location = location;
				relative.Size = size;
				relative.Components = new int[_nComponents];
				relative.Components[BitIndex] = nBitOffset;

				IDirectVariable addr = strategy.ResolveAddress(relative, ioProvider);
				if (addr != null)
					param.IoMapping.IecAddress = addr.ToString();
				nBitOffset += nBits;
			}
		}

		public override int[] GetComponentsNative(DirectVariableSize size, int[] original)
		{
			int[] native = new int[_nComponents];
			Array.Copy(original, native, Math.Min(original.Length, _nComponents));
			if (size != DirectVariableSize.DVSIZE_BIT && GetByteSize(size) > 0)
			{
				native[ByteIndex] /= GetByteSize(size);
				native[BitIndex] = 0;
			}
			return native;
		}

		/// <summary>
		/// Missing trailing components count as 0, so %IB4 given as {4} is {4, 0} flat.
		/// </summary>
		public override int[] GetComponentsNormalized(IDirectVariable addr)
		{
			int[] normalized = new int[_nComponents];
			Array.Copy(addr.Components, normalized, Math.Min(addr.Components.Length, _nComponents));
			if (addr.Size != DirectVariableSize.DVSIZE_BIT && GetByteSize(addr.Size) > 0)
				normalized[ByteIndex] *= GetByteSize(addr.Size);
			return normalized;
		}

		/// <summary>
		/// Rounds a started byte up to the next one and the byte up to a multiple of the
		/// granularity in bytes, e.g. byte 5 bit 3 with granularity 2 gives byte 6 bit 0.
		/// </summary>
		public override int[] AlignComponents(int nGranularity, int[] offset)
		{
			int[] aligned = (int[])offset.Clone();
			aligned[ByteIndex] += (aligned[BitIndex] + 7) / 8;
			aligned[BitIndex] = 0;
			if (nGranularity > 1 && aligned[ByteIndex] % nGranularity != 0)
				aligned[ByteIndex] += nGranularity - aligned[ByteIndex] % nGranularity;
			return aligned;
		}

		/// <summary>
		/// Reads an address with all levels, e.g. %QX2.1.4 or %IW2.3 hierarchic, %QX1.4 or %IW3
		/// flat; anything else, also an empty text, gives null.
		/// </summary>
		public override HierarchicFixedIecAddress ParseIecAddress(string st)
		{
			if (st == null || st.Length < 4 || st[0] != '%')
				return null;
			HierarchicFixedIecAddress addr = new HierarchicFixedIecAddress(_nComponents);
			switch (char.ToUpperInvariant(st[1]))
			{
				case 'I':
					addr.Location = DirectVariableLocation.DVLOC_INPUT;
					break;
				case 'Q':
					addr.Location = DirectVariableLocation.DVLOC_OUTPUT;
					break;
				case 'M':
					addr.Location = DirectVariableLocation.DVLOC_MARKER;
					break;
				default:
					return null;
			}
			switch (char.ToUpperInvariant(st[2]))
			{
				case 'X':
					addr.Size = DirectVariableSize.DVSIZE_BIT;
					break;
				case 'B':
					addr.Size = DirectVariableSize.DVSIZE_BYTE;
					break;
				case 'W':
					addr.Size = DirectVariableSize.DVSIZE_WORD;
					break;
				case 'D':
					addr.Size = DirectVariableSize.DVSIZE_DWORD;
					break;
				case 'L':
					addr.Size = DirectVariableSize.DVSIZE_LWORD;
					break;
				default:
					return null;
			}
			string[] parts = st.Substring(3).Split('.');
			if (parts.Length != (addr.Size == DirectVariableSize.DVSIZE_BIT ? _nComponents : _nComponents - 1))
				return null;
			addr.Components = new int[_nComponents];
			for (int i = 0; i < parts.Length; i++)
			{
				if (!int.TryParse(parts[i], out addr.Components[i]))
					return null;
			}
			return addr;
		}

		/// <summary>
		/// The provider addressed just before this one: the last node below the previous sibling,
		/// or the parent for a first child.
		/// </summary>
		public override IIoProvider GetPredecessor(IIoProvider ioProvider)
		{
			IIoProvider parent = ioProvider.Parent;
			if (parent == null)
				return null;
			IIoProvider[] siblings = parent.Children;
			int nIndex = GetIndexOfIoProvider(siblings, ioProvider);
			if (nIndex > 0)
				return GetLastNodeOfSubtree(siblings[nIndex - 1]);
			return parent;
		}

		public override int[] GetNextOffsetAfter(IDirectVariable addr)
		{
			int[] next = GetComponentsNormalized(addr);
			if (addr.Size == DirectVariableSize.DVSIZE_BIT)
			{
				next[BitIndex]++;
				next[ByteIndex] += next[BitIndex] / 8;
				next[BitIndex] %= 8;
			}
			else
			{
				next[ByteIndex] += GetByteSize(addr.Size);
				next[BitIndex] = 0;
			}
			return next;
		}
	}

	/// <summary>
	/// Three-level addresses: slot, byte and bit.
	/// </summary>
	internal class HierarchicStrategyHelper : IecComponentStrategyHelper
	{
		/// <summary>
		/// The AdditionalBytes offset is applied by HierarchicAdressAssignmentStrategy.ResolveAddress.
		/// </summary>
		public HierarchicStrategyHelper(int nByteOffset) : base(3)
		{
		}
	}

	/// <summary>
	/// Two-level addresses: byte and bit.
	/// </summary>
	internal class FlatStrategyHelper : IecComponentStrategyHelper
	{
		public FlatStrategyHelper() : base(2)
		{
		}
	}
}
