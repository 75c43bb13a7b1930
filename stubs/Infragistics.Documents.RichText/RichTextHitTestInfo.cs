// Stand-in for RichTextHitTestInfo of the maker's library (Infragistics.Documents.RichText), written for this project from its callers.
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
	public class RichTextHitTestInfo
	{
		public RichTextHitTestInfo(LayoutManagerBase layoutManager) { throw new NotImplementedException(); }
		public void Update(Point layoutPoint, double verticalViewOffset, bool arg3) { throw new NotImplementedException(); }
		public void Update(Point layoutPoint, Point textAreaPoint, bool arg3) { throw new NotImplementedException(); }
		public void Update(int documentOffset, double verticalViewOffset, bool arg3) { throw new NotImplementedException(); }
		public RichTextHitTestInfo Clone() { throw new NotImplementedException(); }
		public int GetDocumentOffset() { throw new NotImplementedException(); }
		public RichTextHitTestResultArea HitTestArea { get; }
		public RichTextHitTestResult[] Hits { get; }
		public bool HasHits { get; }
		public bool IsInTable { get; }
		public Point TextAreaPoint { get; }
		public ParagraphLayoutNode ParagraphLayoutNode { get; }
		public TableLayoutNode TableLayoutNode { get; }
		public TableRowLayoutNode TableRowLayoutNode { get; }
		public TableCellLayoutNode TableCellLayoutNode { get; }
		public TableNode TableNode { get; }
		public TableRowNode TableRowNode { get; }
		public TableCellNode TableCellNode { get; }
	}
}
