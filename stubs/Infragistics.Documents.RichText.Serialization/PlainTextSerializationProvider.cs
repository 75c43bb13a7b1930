// Stand-in for the maker's rich text engine serialization (Infragistics.Documents.RichText.Serialization), written for this project from its callers.
using System.IO;
using System.Text;

namespace Infragistics.Documents.RichText.Serialization
{
	/// <summary>
	/// Plain text both ways. Saving writes paragraph and line ends as "\r\n", cells separated by tabs and rows ended by "\r\n", and
	/// drops images and list prefixes; loading makes a paragraph of each line (lines end at "\r\n", '\r' or '\n').
	/// </summary>
	public class PlainTextSerializationProvider : SerializationProviderBase
	{
		#region Member Variables

		private static readonly PlainTextSerializationProvider s_instance = new PlainTextSerializationProvider();

		#endregion //Member Variables

		#region Constructor

		private PlainTextSerializationProvider()
		{
		}

		#endregion //Constructor

		#region Properties

		/// <summary>Returns the provider.</summary>
		public static PlainTextSerializationProvider Instance
		{
			get { return s_instance; }
		}

		internal override string ClipboardFormat
		{
			get { return "UnicodeText"; }
		}

		#endregion //Properties

		#region Methods

		internal override void Save(RichTextDocument fragment, Stream stream)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(GetText(fragment));
			stream.Write(bytes, 0, bytes.Length);
		}

		internal override object CreateClipboardValue(RichTextDocument fragment)
		{
			// An empty text would hide the other formats of the fragment (an image) from a paste.
			string text = GetText(fragment);
			return text.Length > 0 ? text : null;
		}

		internal override RichTextDocument CreateDocumentFromClipboardValue(object value)
		{
			string text = value as string;
			return string.IsNullOrEmpty(text) ? null : CreateDocument(text);
		}

		/// <summary>
		/// Returns the plain text of a document (its final paragraph mark left out).
		/// </summary>
		internal static string GetText(RichTextDocument document)
		{
			StringBuilder sb = new StringBuilder();
			AppendBlocks(document.RootNode, sb);

			// The final paragraph mark of a document is not content.
			if (sb.Length >= 2)
				sb.Length -= 2;

			return sb.ToString();
		}

		/// <summary>
		/// Returns a document with a paragraph for each line of the text.
		/// </summary>
		internal static RichTextDocument CreateDocument(string text)
		{
			RichTextDocument document = new RichTextDocument();
			string cancelMessage;
			document.StopUndoLogging();
			document.InsertText(0, text.Replace("\r\n", "\r").Replace('\n', '\r'), out cancelMessage, null, null, false);
			return document;
		}

		private static void AppendBlocks(NodeBase container, StringBuilder sb)
		{
			foreach (NodeBase block in container.ChildNodes)
			{
				if (block is TableNode)
				{
					foreach (NodeBase row in block.ChildNodes)
					{
						for (int i = 0; i < row.ChildCount; i++)
						{
							StringBuilder cellText = new StringBuilder();
							AppendBlocks(row.GetChild(i), cellText);
							cellText.Length -= 2;
							sb.Append(cellText).Append(i < row.ChildCount - 1 ? "\t" : "\r\n");
						}
					}
				}
				else
				{
					AppendInlines(block, sb);
					sb.Append("\r\n");
				}
			}
		}

		private static void AppendInlines(NodeBase container, StringBuilder sb)
		{
			foreach (NodeBase inline in container.ChildNodes)
			{
				RunNode run = inline as RunNode;

				if (run != null)
					sb.Append(run.Text.Replace("\n", "\r\n"));
				else if (inline is HyperlinkNode)
					AppendInlines(inline, sb);
			}
		}

		#endregion //Methods
	}
}
