// Stand-in for ILayoutBlock of the maker's library (Infragistics.Documents.RichText), written for this project from its callers.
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
	public interface ILayoutBlock
	{
		ILayoutBlock ParentBlock { get; }
		Extent OverallOffsetX { get; }
		Extent OverallOffsetY { get; }
		Extent ContentOverallOffsetX { get; }
		Extent ContentOverallOffsetY { get; }
		Rect? OverallRect { get; }
		Rect? BorderRect { get; }
		Rect? ShadingRect { get; }
		BlockNodeBorders Borders { get; }
		Shading? Shading { get; }
		bool IsContentClipped { get; }
		bool IsDropCap { get; }
		bool HasChildBlocks { get; }
		int LineCount { get; }
		IRichTextLine GetLineAtDocumentOffset(int documentOffset);
		Rect? GetLineBounds(IRichTextLine line, bool includeParagraphMark);
		IEnumerable<IRichTextLine> GetLines(Rect viewPort);
		IEnumerable<ILayoutBlock> GetChildBlocksInViewPort(Rect viewPort);
	}
}
