// Stand-in for the maker's shared controls library (Infragistics.Controls.Primitives), written for this project from its callers.
using System.Windows;
using System.Windows.Input;

namespace Infragistics.Controls.Primitives
{
	/// <summary>
	/// Shows a cursor over an element: the owner sets <see cref="Cursor"/>, calls <see cref="ShowTemplate"/> when it changed and
	/// <see cref="ProcessMouseMove"/> as the mouse moves, and the element's Cursor follows.
	/// </summary>
	public class CustomCursorHelper
	{
		#region Member variables

		private readonly FrameworkElement _element;
		private readonly bool _forceCursor;

		#endregion //Member variables

		#region Constructor

		/// <summary>
		/// Creates a helper that shows its cursor over the given element.
		/// </summary>
		/// <param name="element">The element over which the cursor is shown.</param>
		/// <param name="forceCursor">True to show the cursor over the element's descendants too, even where they set their own cursor.</param>
		public CustomCursorHelper(FrameworkElement element, bool forceCursor)
		{
			CoreUtilities.ValidateNotNull(element, "element");

			this._element = element;
			this._forceCursor = forceCursor;
		}

		#endregion //Constructor

		#region Properties

		/// <summary>
		/// Gets or sets the cursor to show; null shows the cursor the element would have by default.
		/// </summary>
		public Cursor Cursor { get; set; }

		#endregion //Properties

		#region Methods

		#region ProcessMouseMove

		/// <summary>
		/// Keeps the cursor shown while the mouse is over the element (or captured by it).
		/// </summary>
		/// <param name="e">The mouse event, or null to use the element's mouse-over state.</param>
		public void ProcessMouseMove(MouseEventArgs e)
		{
			if (this._element.Cursor != this.Cursor && this.IsMouseOverElement(e))
				this.ShowTemplate();
		}

		#endregion //ProcessMouseMove

		#region ShowTemplate

		/// <summary>
		/// Applies <see cref="Cursor"/> to the element.
		/// </summary>
		public void ShowTemplate()
		{
			this._element.ForceCursor = this._forceCursor && this.Cursor != null;
			this._element.Cursor = this.Cursor;
		}

		#endregion //ShowTemplate

		#region IsMouseOverElement

		private bool IsMouseOverElement(MouseEventArgs e)
		{
			if (this._element.IsMouseOver || this._element.IsMouseCaptured)
				return true;

			if (e == null)
				return false;

			Point point = e.GetPosition(this._element);

			return point.X >= 0 && point.Y >= 0 && point.X < this._element.ActualWidth && point.Y < this._element.ActualHeight;
		}

		#endregion //IsMouseOverElement

		#endregion //Methods
	}
}
