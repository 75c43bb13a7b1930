using System.Collections.ObjectModel;
using Infragistics.Collections;

namespace Infragistics.Controls.Editors
{
	/// <summary>
	/// A read-only, observable view of the lines a <see cref="LayoutProvider"/> currently shows; it follows the provider's own
	/// line collection and raises its change notifications.
	/// </summary>
	internal class VisibleLineCollection : ReadOnlyObservableCollection<LineElementProxy>
	{
		#region Constructor

		/// <summary>
		/// Creates a read-only view over the specified lines.
		/// </summary>
		/// <param name="lines">The collection of visible lines that the layout provider maintains.</param>
		internal VisibleLineCollection(ObservableCollectionExtended<LineElementProxy> lines)
			: base(lines)
		{
		}

		#endregion //Constructor
	}
}
