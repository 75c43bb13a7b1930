using System;
using System.Windows;
using Infragistics.Controls.Editors;
using Infragistics.Documents.RichText;

namespace XamRichTextEditorExample
{
	/// <summary>
	/// The host's part: a window whose content is a XamRichTextEditor showing a document of a few paragraphs.
	/// </summary>
	internal static class Program
	{
		[STAThread]
		private static void Main()
		{
			string message;
			RichTextDocument document = new RichTextDocument();
			document.AppendText("XamRichTextEditor\r\nType, select, cut, copy and paste; Ctrl+Z undoes and Ctrl+Y redoes.\r\nRight-click for the context menu, which inserts tables.\r\n", out message);
			document.InsertHyperlink(document.AggregateOffsetCount - 1, "Ctrl+Click this link", "https://example.com/", out message);

			Window window = new Window
			{
				Title = "XamRichTextEditor",
				Width = 640,
				Height = 480,
				Content = new XamRichTextEditor { Document = document },
			};

			new Application().Run(window);
		}
	}
}
