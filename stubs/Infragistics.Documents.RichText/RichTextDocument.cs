// Stand-in for RichTextDocument of the maker's library (Infragistics.Documents.RichText), written for this project from its callers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.Windows.Automation.Peers;
using Infragistics.AutomationPeers;
using Infragistics.Collections;
using Infragistics.Controls;
using Infragistics.Controls.Editors;
using Infragistics.Controls.Editors.Primitives;
using Infragistics.Controls.Menus;
using Infragistics.Controls.Primitives;
using Infragistics.Documents.RichText.Serialization;
using Infragistics.Shared;
using Infragistics.Undo;
using Infragistics.Windows;
using Infragistics.Windows.Helpers;
using Infragistics.Windows.Ime;
using Infragistics.Windows.Internal;
using Infragistics.Windows.Licensing;
using Infragistics.Windows.Themes;

namespace Infragistics.Documents.RichText
{
	public class RichTextDocument : INotifyPropertyChanged
	{
		public RichTextDocument() { throw new NotImplementedException(); }
		public UndoManager UndoManager { get; }
		public NodeBase RootNode { get; }
		public int AggregateOffsetCount { get; }
		public RichTextDocumentVersion CurrentVersion { get; }
		public bool IsReadOnly { get; }
		public ColorInfo BackgroundResolved { get; }
		public event EventHandler<DocumentContentChangedEventArgs> ContentChanged;
		public event PropertyChangedEventHandler PropertyChanged;
		public void StartUndoLogging() { throw new NotImplementedException(); }
		public void StopUndoLogging() { throw new NotImplementedException(); }
		public void OnEditorLostFocus() { throw new NotImplementedException(); }
		public string GetTextInSpan(DocumentSpan span) { throw new NotImplementedException(); }
		public IEnumerable<ParagraphNode> GetParagraphs(DocumentSpan span) { throw new NotImplementedException(); }
		public IEnumerable<ParagraphNode> GetParagraphsInListAtOffset(int documentOffset) { throw new NotImplementedException(); }
		public IEnumerable<RunNode> GetRuns(DocumentSpan span, bool arg2) { throw new NotImplementedException(); }
		public NodeBase GetNodeAtDocumentOffset(int documentOffset) { throw new NotImplementedException(); }
		public T GetNodeAtDocumentOffset<T>(int documentOffset) where T : NodeBase { throw new NotImplementedException(); }
		public bool GetIsDocumentOffsetListNumber(int documentOffset) { throw new NotImplementedException(); }
		public CharacterSettings GetCommonCharacterSettings(DocumentSpan span, bool arg2) { throw new NotImplementedException(); }
		public ParagraphSettings GetCommonParagraphSettings(DocumentSpan span) { throw new NotImplementedException(); }
		public void ApplyParagraphSettings(DocumentSpan span, ParagraphSettings settings, out string cancelMessage) { throw new NotImplementedException(); }
		public bool OutdentParagraphs(DocumentSpan span) { throw new NotImplementedException(); }
		public int AdjustDocumentOffsetForInput(int documentOffset) { throw new NotImplementedException(); }
		public void InsertParagraph(int documentOffset, out string cancelMessage) { throw new NotImplementedException(); }
		public void InsertText(int documentOffset, string text, out string cancelMessage, CharacterSettings characterSettings, string runStyleId, bool arg6) { throw new NotImplementedException(); }
		public void AppendText(string text, out string textInserted) { throw new NotImplementedException(); }
		public void ReplaceContents(DocumentSpan span, string text, out string cancelMessage, bool arg4, bool arg5) { throw new NotImplementedException(); }
		public TableNode InsertTable(int documentOffset, int columnCount, int rowCount, out string cancelMessage, TableExtentBehavior tableExtentBehavior, object arg6, Extent? columnWidth) { throw new NotImplementedException(); }
		public TableRowNode InsertTableRow(int documentOffset, bool arg2, out string cancelMessage) { throw new NotImplementedException(); }
		public void Save(SerializationProviderBase provider, Stream stream) { throw new NotImplementedException(); }
	}
}
