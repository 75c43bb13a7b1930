using Infragistics.Documents.RichText;

namespace Infragistics.Controls.Editors
{
	/// <summary>
	/// A span of the document that matches a search; the editor highlights the spans in <see cref="FindReplaceManager.HighlightMatches"/>.
	/// </summary>
	public class FindMatch
	{
		#region Constructor

		/// <summary>
		/// Creates a match for the specified span of the document.
		/// </summary>
		/// <param name="span">The span of the document that matched.</param>
		public FindMatch(DocumentSpan span)
		{
			this.Span = span;
		}

		#endregion //Constructor

		#region Properties

		/// <summary>
		/// Returns the span of the document that matched.
		/// </summary>
		public DocumentSpan Span { get; private set; }

		#endregion //Properties
	}
}
