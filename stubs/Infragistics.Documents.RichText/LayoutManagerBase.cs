// Stand-in for LayoutManagerBase of the maker's library (Infragistics.Documents.RichText), written for this project from its callers.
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
	public abstract class LayoutManagerBase : INotifyPropertyChanged, IDisposable
	{
		public LayoutManagerProcessStatus Status { get; }
		public double LayoutHeight { get; }
		public double LayoutWidth { get; }
		public IDictionary<NodeBase, LayoutNodeBase> NodeMap { get; }
		public event PropertyChangedEventHandler PropertyChanged;
		public int? GetDocumentOffsetFromLayoutPoint(Point layoutPoint, bool includeListNumbers, bool includeParagraphMarks) { throw new NotImplementedException(); }
		public CaretLayoutInfo? GetCaretLayoutFromDocumentOffset(int documentOffset, CharacterSettings settingsOverride, LayoutManagerBase.CaretContext caretContext) { throw new NotImplementedException(); }
		public ParagraphLayoutNode GetParagraphAtDocumentOffset(int documentOffset) { throw new NotImplementedException(); }
		public RichTextHitTestResult[] HitTest(Point layoutPoint, bool includeAllOverlappingHits) { throw new NotImplementedException(); }
		public IEnumerable<ILayoutBlock> GetBlocksInViewPort(Rect viewPort, LayoutPlane layoutPlane = LayoutPlane.Middle) { throw new NotImplementedException(); }
		public void ValidateStructure() { throw new NotImplementedException(); }
		public void EnsureStatusIsComplete() { throw new NotImplementedException(); }
		public void Dispose() { throw new NotImplementedException(); }
		public enum CaretContext
		{
			Default,
			SelectionEnd
		}
	}
}
