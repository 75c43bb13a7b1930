// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.
using System.Windows;

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// The layout engine's view of the editor that hosts a layout.
	/// </summary>
	public interface IRichTextEditor
	{
		/// <summary>
		/// Returns the visible area (in layout coordinates) of each view of the editor.
		/// </summary>
		Rect[] ViewPorts { get; }
	}
}
