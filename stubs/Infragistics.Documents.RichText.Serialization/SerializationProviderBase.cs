// Stand-in for the maker's rich text engine serialization (Infragistics.Documents.RichText.Serialization), written for this project from its callers.
using System.IO;
using System.Windows;

namespace Infragistics.Documents.RichText.Serialization
{
	/// <summary>
	/// Reads and writes documents (or fragments of them) in one format, to streams and to the clipboard.
	/// </summary>
	public abstract class SerializationProviderBase
	{
		#region Properties

		/// <summary>Returns the clipboard format name (a DataFormats name) the provider reads and writes.</summary>
		internal abstract string ClipboardFormat { get; }

		#endregion //Properties

		#region Methods

		/// <summary>Writes the document or fragment to the stream.</summary>
		internal abstract void Save(RichTextDocument fragment, Stream stream);

		/// <summary>Returns the value put on the clipboard for the fragment, or null when the fragment holds nothing of this format.</summary>
		internal abstract object CreateClipboardValue(RichTextDocument fragment);

		/// <summary>Returns a document made from a clipboard value of this format, or null.</summary>
		internal abstract RichTextDocument CreateDocumentFromClipboardValue(object value);

		/// <summary>Puts the fragment on the data object in the provider's format (nothing when it holds nothing of this format).</summary>
		internal void SetClipboardData(RichTextDocument fragment, DataObject data)
		{
			object value = this.CreateClipboardValue(fragment);

			if (value != null)
				data.SetData(this.ClipboardFormat, value);
		}

		/// <summary>Returns a document made from the data in the provider's format, or null when the data holds none.</summary>
		internal RichTextDocument GetClipboardData(IDataObject data)
		{
			if (data == null || data.GetDataPresent(this.ClipboardFormat, true) == false)
				return null;

			return this.CreateDocumentFromClipboardValue(data.GetData(this.ClipboardFormat, true));
		}

		#endregion //Methods
	}
}
