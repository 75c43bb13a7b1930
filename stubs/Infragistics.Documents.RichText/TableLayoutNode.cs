// Stand-in for TableLayoutNode of the maker's library (Infragistics.Documents.RichText), written for this project from its callers.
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
	public class TableLayoutNode : LayoutNodeBase, ILayoutBlock
	{
		public Extent OverallOffsetX { get; }
		public Extent OverallOffsetY { get; }
		public Rect? OverallRect { get; }
		public int ColumnCount { get; }
		public LayoutNodeBase GetRowAtIndex(int index) { throw new NotImplementedException(); }
		public Extent GetTableMinWidth() { throw new NotImplementedException(); }
		public Extent GetTableMinHeight() { throw new NotImplementedException(); }
		public Extent? GetColumnMinWidth(int column, int columnSpan) { throw new NotImplementedException(); }
		public Extent? GetColumnMaxWidth(int column, int columnSpan) { throw new NotImplementedException(); }
		public Extent? GetRowMinHeight(int row) { throw new NotImplementedException(); }
		public void ResizeColumn(int column, int columnSpan, Extent delta, bool arg4) { throw new NotImplementedException(); }
		public void ResizeRow(int row, Extent delta) { throw new NotImplementedException(); }
		public void ResizeTable(Extent widthDelta, Extent heightDelta) { throw new NotImplementedException(); }
		ILayoutBlock ILayoutBlock.ParentBlock { get { throw new NotImplementedException(); } }
		Extent ILayoutBlock.ContentOverallOffsetX { get { throw new NotImplementedException(); } }
		Extent ILayoutBlock.ContentOverallOffsetY { get { throw new NotImplementedException(); } }
		Rect? ILayoutBlock.BorderRect { get { throw new NotImplementedException(); } }
		Rect? ILayoutBlock.ShadingRect { get { throw new NotImplementedException(); } }
		BlockNodeBorders ILayoutBlock.Borders { get { throw new NotImplementedException(); } }
		Shading? ILayoutBlock.Shading { get { throw new NotImplementedException(); } }
		bool ILayoutBlock.IsContentClipped { get { throw new NotImplementedException(); } }
		bool ILayoutBlock.IsDropCap { get { throw new NotImplementedException(); } }
		bool ILayoutBlock.HasChildBlocks { get { throw new NotImplementedException(); } }
		int ILayoutBlock.LineCount { get { throw new NotImplementedException(); } }
		IRichTextLine ILayoutBlock.GetLineAtDocumentOffset(int documentOffset) { throw new NotImplementedException(); }
		Rect? ILayoutBlock.GetLineBounds(IRichTextLine line, bool includeParagraphMark) { throw new NotImplementedException(); }
		IEnumerable<IRichTextLine> ILayoutBlock.GetLines(Rect viewPort) { throw new NotImplementedException(); }
		IEnumerable<ILayoutBlock> ILayoutBlock.GetChildBlocksInViewPort(Rect viewPort) { throw new NotImplementedException(); }
	}
}
