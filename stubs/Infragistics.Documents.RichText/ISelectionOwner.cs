// Stand-in for ISelectionOwner of the maker's library (Infragistics.Documents.RichText), written for this project from its callers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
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
	public interface ISelectionOwner
	{
		string ClipboardFormats { get; }
		List<SerializationProviderBase> ClipboardSerializationProviders { get; }
		bool IsReadOnlyResolved { get; }
		bool IsUndoEnabled { get; }
		double PreferredCaretOffsetX { get; }
		double CaretOverallOffsetY { get; }
		double VerticalViewOffset { get; }
		void OnClipboardOperationExecuted(RichTextClipboardOperationEventArgs args);
		void OnClipboardOperationExecuting(RichTextClipboardOperationCancelEventArgs args);
		void OnSelectionReplacingText(DocumentSpan documentSpanAffected);
		void OnSelectionReplacedText(string error);
		void OnSelectionModifyingSelectedContent();
		void OnSelectionModifiedSelectedContent(string error, bool preserveSelection);
		void OnSelectionNavigating(int oldDocumentOffset);
		void OnSelectionNavigated(int newDocumentOffset, bool offsetXUpdated, bool navigatedToStartOfLine, bool navigatedToEndOfLine);
		void RefreshCommandsCanExecute();
	}
}
