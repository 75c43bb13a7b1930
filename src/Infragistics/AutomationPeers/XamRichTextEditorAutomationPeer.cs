using System.Windows.Automation.Peers;
using Infragistics.Controls.Editors;

namespace Infragistics.AutomationPeers
{
	/// <summary>
	/// Exposes a <see cref="XamRichTextEditor"/> to UI Automation as a document.
	/// </summary>
	internal class XamRichTextEditorAutomationPeer : FrameworkElementAutomationPeer
	{
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the XamRichTextEditorAutomationPeer class for the given editor.
		/// </summary>
		public XamRichTextEditorAutomationPeer(XamRichTextEditor owner)
			: base(owner)
		{
		}

		#endregion //Constructor

		#region Base Class Overrides

		/// <summary>
		/// Returns the control type of the editor: a document.
		/// </summary>
		protected override AutomationControlType GetAutomationControlTypeCore()
		{
			return AutomationControlType.Document;
		}

		/// <summary>
		/// Returns the class name of the editor.
		/// </summary>
		protected override string GetClassNameCore()
		{
			return typeof(XamRichTextEditor).Name;
		}

		#endregion //Base Class Overrides
	}
}
