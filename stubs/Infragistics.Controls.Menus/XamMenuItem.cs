// Stand-in for the maker's menu library (Infragistics.Controls.Menus), written for this project from its callers.
using System;
using System.Windows.Controls;

namespace Infragistics.Controls.Menus
{
	/// <summary>
	/// An item of a <see cref="XamContextMenu"/>: WPF's <see cref="MenuItem"/> (Header, sub-items in Items, IsEnabled), with a
	/// plain <see cref="Click"/> event. When a command source is attached with <see cref="Commanding.CommandProperty"/>, the item
	/// is enabled only while the command can execute.
	/// </summary>
	public class XamMenuItem : MenuItem
	{
		#region Constructor

		/// <summary>
		/// Creates a menu item.
		/// </summary>
		public XamMenuItem()
		{
		}

		#endregion //Constructor

		#region Properties

		/// <summary>
		/// Returns false when the item's command (see <see cref="Commanding.CommandProperty"/>) cannot execute.
		/// </summary>
		protected override bool IsEnabledCore
		{
			get { return base.IsEnabledCore && Commanding.GetCanExecute(this); }
		}

		#endregion //Properties

		#region Methods

		/// <summary>
		/// Called when the item is clicked: raises WPF's routed Click, then <see cref="Click"/>.
		/// </summary>
		protected override void OnClick()
		{
			base.OnClick();

			EventHandler handler = this.Click;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		#endregion //Methods

		#region Events

		/// <summary>
		/// Occurs when the item is clicked (after WPF's routed <see cref="MenuItem.Click"/> event).
		/// </summary>
		public new event EventHandler Click;

		#endregion //Events
	}
}
