// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// A hyperlink: runs of text that link to an address.
	/// </summary>
	public class HyperlinkNode : NodeBase
	{
		#region Constructor

		internal HyperlinkNode(string uri, string tooltip)
			: base(true)
		{
			this.Uri = uri;
			this.Tooltip = tooltip;
		}

		#endregion //Constructor

		#region Properties

		/// <summary>Returns the address the hyperlink goes to.</summary>
		public string Uri { get; internal set; }

		/// <summary>Returns the tool tip of the hyperlink, or null.</summary>
		public string Tooltip { get; internal set; }

		/// <summary>Returns the tool tip, or the address when there is none.</summary>
		public string TooltipResolved
		{
			get { return this.Tooltip ?? this.Uri; }
		}

		#endregion //Properties

		#region Methods

		internal override NodeBase CloneNode()
		{
			HyperlinkNode clone = new HyperlinkNode(this.Uri, this.Tooltip);
			this.CloneChildrenTo(clone);
			return clone;
		}

		#endregion //Methods
	}
}
