// Stand-in for UndoManager of the maker's library (Infragistics.Undo), written for this project from its callers.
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
using Infragistics.Documents.RichText;
using Infragistics.Documents.RichText.Serialization;
using Infragistics.Shared;
using Infragistics.Windows;
using Infragistics.Windows.Helpers;
using Infragistics.Windows.Ime;
using Infragistics.Windows.Internal;
using Infragistics.Windows.Licensing;
using Infragistics.Windows.Themes;

namespace Infragistics.Undo
{
	public class UndoManager
	{
		public bool CanUndo { get; }
		public bool CanRedo { get; }
		public void Undo(int count) { throw new NotImplementedException(); }
		public void Redo(int count) { throw new NotImplementedException(); }
		public void StartTransaction(UndoTransaction transaction) { throw new NotImplementedException(); }
		public UndoTransaction StartTransaction(object arg1, object arg2) { throw new NotImplementedException(); }
		public UndoTransaction CurrentTransaction { get; }
	}
}
