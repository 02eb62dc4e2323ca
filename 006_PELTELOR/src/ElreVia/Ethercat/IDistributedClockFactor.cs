using System;

namespace PELTELOR.ElreVia.Ethercat
{
	/// <summary>
	/// A cycle factor of a sync unit as listed in the distributed clock combo boxes: a positive
	/// factor multiplies the cycle time, a negative one divides it.
	/// </summary>
	public class IDistributedClockFactor : IComparable
	{
		private int _iFactor;
		private string _stText;

		public IDistributedClockFactor(int iFactor, string stText)
		{
			_iFactor = iFactor;
			_stText = stText;
		}

		// Sorted by the ratio they give: "/ 16" first, "x 16" last.
		private double Ratio
		{
			get { return _iFactor < 0 ? -1.0 / _iFactor : _iFactor; }
		}

		public int CompareTo(object obj)
		{
			return Ratio.CompareTo(((IDistributedClockFactor)obj).Ratio);
		}

		public override bool Equals(object obj)
		{
			IDistributedClockFactor other = obj as IDistributedClockFactor;
			return other != null && other._iFactor == _iFactor;
		}

		public override int GetHashCode()
		{
			return _iFactor;
		}

		public override string ToString()
		{
			return _stText;
		}
	}
}
