// Stand-in for TableNode of the maker's library (Infragistics.Documents.RichText), written for this project from its callers.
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
	public class TableNode : NodeBase
	{
		public RichTextDocument Document { get; }
		public TableRowNode GetRow(int index) { throw new NotImplementedException(); }
		public IEnumerable<TableCellNode> GetCellsInColumns(int startColumn, int columnCount, bool arg3) { throw new NotImplementedException(); }
		public IEnumerable<TableCellNode> GetCellsInRows(int startRow, int rowCount, bool arg3) { throw new NotImplementedException(); }
	}
}
