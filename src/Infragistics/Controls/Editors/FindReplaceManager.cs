using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Infragistics.Controls.Editors
{
	/// <summary>
	/// Holds the search matches that a <see cref="XamRichTextEditor"/> highlights in its views.
	/// </summary>
	/// <remarks>
	/// The editor's line elements paint a highlight under every span in <see cref="HighlightMatches"/>; each time the list is replaced
	/// the manager raises <see cref="PropertyChanged"/> with the name "HighlightMatchesCount", upon which the editor rebuilds the
	/// content of its visible lines.
	/// </remarks>
	public class FindReplaceManager : INotifyPropertyChanged
	{
		#region Member Variables

		private List<FindMatch> _highlightMatches = new List<FindMatch>();

		#endregion //Member Variables

		#region Constructor

		/// <summary>
		/// Creates the manager of the specified editor.
		/// </summary>
		/// <param name="richTextEditor">The editor whose views show the highlights.</param>
		internal FindReplaceManager(XamRichTextEditor richTextEditor)
		{
			CoreUtilities.ValidateNotNull(richTextEditor, "richTextEditor");
		}

		#endregion //Constructor

		#region Properties

		#region HighlightMatches

		/// <summary>
		/// Returns the matches to highlight, ordered by the start of their spans (the line elements rely on that order).
		/// </summary>
		internal List<FindMatch> HighlightMatches
		{
			get { return this._highlightMatches; }
		}

		#endregion //HighlightMatches

		#endregion //Properties

		#region Methods

		#region SetHighlightMatches

		/// <summary>
		/// Replaces the matches to highlight and makes the editor repaint its lines.
		/// </summary>
		/// <param name="matches">The new matches, in any order; null clears the highlights.</param>
		public void SetHighlightMatches(IEnumerable<FindMatch> matches)
		{
			List<FindMatch> newMatches = matches == null
				? new List<FindMatch>()
				: matches.Where(m => m != null).OrderBy(m => m.Span.Start).ThenBy(m => m.Span.End).ToList();

			if (newMatches.Count == 0 && this._highlightMatches.Count == 0)
				return;

			this._highlightMatches = newMatches;
			this.RaisePropertyChanged("HighlightMatchesCount");
		}

		#endregion //SetHighlightMatches

		#region RaisePropertyChanged

		private void RaisePropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion //RaisePropertyChanged

		#endregion //Methods

		#region Events

		/// <summary>
		/// Occurs when the set of highlighted matches changes ("HighlightMatchesCount").
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		#endregion //Events
	}
}
