// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.
using System;

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// The inclusive run of indexes between two values given in any order (e.g. the rows or columns between an anchor cell and the current cell).
	/// </summary>
	public struct NormalizedStartEnd
	{
		#region Member Variables

		private readonly int _start;
		private readonly int _count;

		#endregion //Member Variables

		#region Constructor

		/// <summary>
		/// Creates the run of indexes from the smaller to the larger of the two values, both included.
		/// </summary>
		/// <param name="value1">One end of the run.</param>
		/// <param name="value2">The other end of the run.</param>
		public NormalizedStartEnd(int value1, int value2)
		{
			this._start = Math.Min(value1, value2);
			this._count = Math.Abs(value1 - value2) + 1;
		}

		#endregion //Constructor

		#region Properties

		/// <summary>
		/// Returns the smaller value.
		/// </summary>
		public int Start
		{
			get { return this._start; }
		}

		/// <summary>
		/// Returns the number of indexes from the smaller to the larger value, both included.
		/// </summary>
		public int Count
		{
			get { return this._count; }
		}

		#endregion //Properties
	}
}
