// Stand-in for CommandBase of the maker's library (Infragistics.Controls), written for this project from its callers.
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
using Infragistics.Controls.Editors;
using Infragistics.Controls.Editors.Primitives;
using Infragistics.Controls.Menus;
using Infragistics.Controls.Primitives;
using Infragistics.Documents.RichText;
using Infragistics.Documents.RichText.Serialization;
using Infragistics.Shared;
using Infragistics.Undo;
using Infragistics.Windows;
using Infragistics.Windows.Helpers;
using Infragistics.Windows.Ime;
using Infragistics.Windows.Internal;
using Infragistics.Windows.Licensing;
using Infragistics.Windows.Themes;

namespace Infragistics.Controls
{
	public abstract class CommandBase : ICommand
	{
		public CommandSource CommandSource { get; }
		public abstract bool CanExecute(object parameter);
		public abstract void Execute(object parameter);
		public event EventHandler CanExecuteChanged;
	}
}
