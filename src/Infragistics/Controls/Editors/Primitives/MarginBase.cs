using System.Windows.Controls;

namespace Infragistics.Controls.Editors.Primitives
{
	/// <summary>
	/// Base class of the margins shown beside a view's text area (held by <see cref="RichDocumentView.BuiltInMargins"/>); the view's
	/// <see cref="RichDocumentViewPresenter"/> docks each margin on the side given by its <see cref="Placement"/>.
	/// </summary>
	internal abstract class MarginBase : Control
	{
		#region Properties

		#region Placement

		/// <summary>
		/// Returns the side of the text area on which the margin is shown.
		/// </summary>
		internal Dock Placement
		{
			get;
		}

		#endregion //Placement

		#endregion //Properties
	}
}
