using System.Windows.Input;
using Infragistics.Controls.Editors.Primitives;

namespace Infragistics.Controls.Editors
{
	/// <summary>
	/// Hands the mouse input of a view's text area to the view's <see cref="ViewSelectionManager"/>.
	/// </summary>
	/// <remarks>
	/// The presenter activates and focuses the view on the preview of a press, before these handlers run. While the selection
	/// manager holds the mouse capture on the view's presenter (during a drag) the moves and the button release are raised on the
	/// presenter rather than on the text area; the presenter hands those on itself.
	/// </remarks>
	internal class ViewMouseHandler
	{
		#region Member Variables

		private readonly RichDocumentView _documentView;
		private RichDocumentViewTextArea _textArea;

		#endregion //Member Variables

		#region Constructor

		internal ViewMouseHandler(RichDocumentView documentView)
		{
			CoreUtilities.ValidateNotNull(documentView, "documentView");

			this._documentView = documentView;
		}

		#endregion //Constructor

		#region Methods

		#region Attach

		/// <summary>
		/// Starts handing the text area's mouse input to the selection manager (and stops doing so for a previous text area).
		/// </summary>
		internal void Attach(RichDocumentViewTextArea textArea)
		{
			CoreUtilities.ValidateNotNull(textArea, "textArea");

			if (this._textArea == textArea)
				return;

			this.Detach();

			this._textArea = textArea;

			textArea.MouseLeftButtonDown += new MouseButtonEventHandler(this.OnMouseLeftButtonDown);
			textArea.MouseLeftButtonUp += new MouseButtonEventHandler(this.OnMouseLeftButtonUp);
			textArea.MouseMove += new MouseEventHandler(this.OnMouseMove);
			textArea.MouseRightButtonDown += new MouseButtonEventHandler(this.OnMouseRightButtonDown);
			textArea.MouseRightButtonUp += new MouseButtonEventHandler(this.OnMouseRightButtonUp);
			textArea.MouseLeave += new MouseEventHandler(this.OnMouseLeave);
		}

		#endregion //Attach

		#region Detach

		private void Detach()
		{
			RichDocumentViewTextArea textArea = this._textArea;

			if (textArea == null)
				return;

			textArea.MouseLeftButtonDown -= new MouseButtonEventHandler(this.OnMouseLeftButtonDown);
			textArea.MouseLeftButtonUp -= new MouseButtonEventHandler(this.OnMouseLeftButtonUp);
			textArea.MouseMove -= new MouseEventHandler(this.OnMouseMove);
			textArea.MouseRightButtonDown -= new MouseButtonEventHandler(this.OnMouseRightButtonDown);
			textArea.MouseRightButtonUp -= new MouseButtonEventHandler(this.OnMouseRightButtonUp);
			textArea.MouseLeave -= new MouseEventHandler(this.OnMouseLeave);

			this._textArea = null;
		}

		#endregion //Detach

		#endregion //Methods

		#region Event Handlers

		#region OnMouseLeave

		private void OnMouseLeave(object sender, MouseEventArgs e)
		{
			this._documentView.OnMouseLeftControl();
		}

		#endregion //OnMouseLeave

		#region OnMouseLeftButtonDown

		private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			ViewSelectionManager selectionManager = this._documentView.SelectionManager;

			// The second press of a double click selects the word (or table row) instead of starting a new selection.
			if (e.ClickCount == 2)
				selectionManager.OnMouseDoubleClick(e);
			else
				selectionManager.OnMouseLeftButtonDown(e);

			e.Handled = true;
		}

		#endregion //OnMouseLeftButtonDown

		#region OnMouseLeftButtonUp

		private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			this._documentView.SelectionManager.OnMouseLeftButtonUp(e);
			e.Handled = true;
		}

		#endregion //OnMouseLeftButtonUp

		#region OnMouseMove

		private void OnMouseMove(object sender, MouseEventArgs e)
		{
			this._documentView.SelectionManager.OnMouseMove(e);
		}

		#endregion //OnMouseMove

		#region OnMouseRightButtonDown

		private void OnMouseRightButtonDown(object sender, MouseButtonEventArgs e)
		{
			this._documentView.SelectionManager.OnMouseRightButtonDown(e);
		}

		#endregion //OnMouseRightButtonDown

		#region OnMouseRightButtonUp

		private void OnMouseRightButtonUp(object sender, MouseButtonEventArgs e)
		{
			this._documentView.SelectionManager.OnMouseRightButtonUp(e);
		}

		#endregion //OnMouseRightButtonUp

		#endregion //Event Handlers
	}
}
