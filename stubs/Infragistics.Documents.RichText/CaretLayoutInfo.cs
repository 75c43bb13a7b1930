// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.
using System.Windows;

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// Where and how tall the caret is drawn for a document offset.
	/// </summary>
	public struct CaretLayoutInfo
	{
		#region Member Variables

		private readonly Point _overallTopLeftCaretPoint;
		private readonly double _caretHeight;
		private readonly double _contentHeight;

		#endregion //Member Variables

		#region Constructor

		internal CaretLayoutInfo(Point overallTopLeftCaretPoint, double caretHeight, double contentHeight)
		{
			this._overallTopLeftCaretPoint = overallTopLeftCaretPoint;
			this._caretHeight = caretHeight;
			this._contentHeight = contentHeight;
		}

		#endregion //Constructor

		#region Properties

		/// <summary>
		/// Returns the top left point of the caret in layout coordinates.
		/// </summary>
		public Point OverallTopLeftCaretPoint
		{
			get { return this._overallTopLeftCaretPoint; }
		}

		/// <summary>
		/// Returns the height of the caret.
		/// </summary>
		public double CaretHeight
		{
			get { return this._caretHeight; }
		}

		/// <summary>
		/// Returns the distance from the top of the caret's line to the bottom of the caret.
		/// </summary>
		public double ContentHeight
		{
			get { return this._contentHeight; }
		}

		#endregion //Properties
	}
}
