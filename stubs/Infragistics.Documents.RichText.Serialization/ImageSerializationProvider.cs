// Stand-in for the maker's rich text engine serialization (Infragistics.Documents.RichText.Serialization), written for this project from its callers.
using System.IO;
using System.Windows.Media.Imaging;

namespace Infragistics.Documents.RichText.Serialization
{
	/// <summary>
	/// Images on the clipboard as bitmaps: an image of a fragment is written as a bitmap, and a bitmap is read as a document
	/// holding one image.
	/// </summary>
	public class ImageSerializationProvider : SerializationProviderBase
	{
		#region Member Variables

		private static readonly ImageSerializationProvider s_instance = new ImageSerializationProvider();

		#endregion //Member Variables

		#region Constructor

		private ImageSerializationProvider()
		{
		}

		#endregion //Constructor

		#region Properties

		/// <summary>Returns the provider.</summary>
		public static ImageSerializationProvider Instance
		{
			get { return s_instance; }
		}

		internal override string ClipboardFormat
		{
			get { return "Bitmap"; }
		}

		#endregion //Properties

		#region Methods

		// Nothing saves images to a stream (the editor's pre-JIT skips this provider): the clipboard takes the bitmap itself.
		internal override void Save(RichTextDocument fragment, Stream stream)
		{
		}

		internal override object CreateClipboardValue(RichTextDocument fragment)
		{
			return FindBitmap(fragment.RootNode);
		}

		internal override RichTextDocument CreateDocumentFromClipboardValue(object value)
		{
			BitmapSource bitmap = value as BitmapSource;
			return bitmap != null ? CreateDocument(bitmap) : null;
		}

		private static RichTextDocument CreateDocument(BitmapSource bitmap)
		{
			if (bitmap.CanFreeze && bitmap.IsFrozen == false)
				bitmap.Freeze();

			RichTextDocument document = new RichTextDocument();
			string cancelMessage;
			document.StopUndoLogging();
			document.InsertImage(0, bitmap, bitmap.Width, bitmap.Height, out cancelMessage);
			return document;
		}

		private static BitmapSource FindBitmap(NodeBase node)
		{
			ImageNode image = node as ImageNode;

			if (image != null)
				return image.ImageSource as BitmapSource;

			foreach (NodeBase child in node.ChildNodes)
			{
				BitmapSource bitmap = FindBitmap(child);

				if (bitmap != null)
					return bitmap;
			}

			return null;
		}

		#endregion //Methods
	}
}
