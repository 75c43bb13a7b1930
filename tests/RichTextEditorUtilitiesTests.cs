using System.Reflection;
using Infragistics.Controls.Editors;
using Infragistics.Documents.RichText;
using Xunit;

namespace XamRichTextEditor.Tests
{
	// RichTextEditorUtilities is internal; it is reached through reflection because Mono aborts when it reads the library's
	// InternalsVisibleTo among attributes that name WPF's PresentationFramework (ThemeInfo).
	public class RichTextEditorUtilitiesTests
	{
		private static int Call(string methodName, params object[] args)
		{
			MethodInfo method = typeof(Resources).Assembly.GetType("Infragistics.Controls.Editors.RichTextEditorUtilities")
				.GetMethod(methodName, BindingFlags.Static | BindingFlags.NonPublic);

			return (int)method.Invoke(null, args);
		}

		private static RichTextDocument CreateDocument(string text)
		{
			string message;
			RichTextDocument document = new RichTextDocument();
			document.AppendText(text, out message);
			return document;
		}

		[Fact]
		public void CaretOffsetsAreKeptInsideTheDocumentAndBeforeAPrecedingParagraphMark()
		{
			// "First" and its mark take offsets 0 to 5, "Second" and its mark 6 to 12.
			RichTextDocument document = CreateDocument("First\r\nSecond");

			// Out-of-range offsets are clamped: 50 becomes 12, the last offset, and -3 becomes 0;
			// 7 is already inside "Second" and stays.
			Assert.Equal(12, Call("EnsureOffsetIsValid", 50, document));
			Assert.Equal(0, Call("EnsureOffsetIsValid", -3, document));
			Assert.Equal(7, Call("EnsureOffsetIsValid", 7, document));

			// Offset 6 starts "Second" right after the mark at 5, so it moves back to 5; 3 and 0
			// follow no mark and stay.
			Assert.Equal(5, Call("AdjustDocumentOffsetForParagraphMark", 6, document));
			Assert.Equal(3, Call("AdjustDocumentOffsetForParagraphMark", 3, document));
			Assert.Equal(0, Call("AdjustDocumentOffsetForParagraphMark", 0, document));
		}
	}
}
