// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.
using System.Text;

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// An inline image; it covers one offset.
	/// </summary>
	public class ImageNode : NodeBase
	{
		#region Constructor

		internal ImageNode(object imageSource, double width, double height)
			: base(false)
		{
			this.ImageSource = imageSource;
			this.Width = width;
			this.Height = height;
		}

		#endregion //Constructor

		#region Properties

		/// <summary>Returns the image (a WPF ImageSource, kept as object so the model loads without WPF).</summary>
		internal object ImageSource { get; private set; }

		/// <summary>Returns the width of the image in logical pixels.</summary>
		internal double Width { get; private set; }

		/// <summary>Returns the height of the image in logical pixels.</summary>
		internal double Height { get; private set; }

		internal override int ContentOffsetCount
		{
			get { return 1; }
		}

		#endregion //Properties

		#region Methods

		internal override NodeBase CloneNode()
		{
			return new ImageNode(this.ImageSource, this.Width, this.Height);
		}

		internal override void AppendContentText(StringBuilder sb, int start, int length)
		{
			sb.Append(ObjectCharacter);
		}

		#endregion //Methods
	}
}
