using System.Windows.Media;

namespace Infragistics.Controls.Editors.Primitives
{
	/// <summary>
	/// The visual that renders one line of the document; its <see cref="LineElementProxy"/> draws into it and positions it.
	/// </summary>
	internal class DocumentViewLineVisual : DrawingVisual
	{
		#region Constructor

		internal DocumentViewLineVisual(LineElementProxy lineElementProxy)
		{
			CoreUtilities.ValidateNotNull(lineElementProxy, "lineElementProxy");

			this.LineElementProxy = lineElementProxy;
		}

		#endregion //Constructor

		#region Properties

		/// <summary>
		/// Gets the line that this visual renders.
		/// </summary>
		internal LineElementProxy LineElementProxy { get; private set; }

		#endregion //Properties
	}
}
