// Stand-in for the maker's menu library (Infragistics.Controls.Menus), written for this project from its callers.
using System;
using System.Windows;
using System.Windows.Controls;
using WpfPlacementMode = System.Windows.Controls.Primitives.PlacementMode;

namespace Infragistics.Controls.Menus
{
	/// <summary>
	/// A context menu: WPF's <see cref="ContextMenu"/> (items, IsOpen, PlacementTarget, offsets), raising <see cref="Opening"/> when
	/// it opens, <see cref="Closing"/> when it starts closing and <see cref="Closed"/> once it is closed.
	/// </summary>
	public class XamContextMenu : ContextMenu
	{
		#region Constructor

		static XamContextMenu()
		{
			ContextMenu.IsOpenProperty.OverrideMetadata(typeof(XamContextMenu), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnIsOpenChanged)));
		}

		/// <summary>
		/// Creates an empty, closed context menu.
		/// </summary>
		public XamContextMenu()
		{
		}

		#endregion //Constructor

		#region Properties

		#region Placement

		/// <summary>
		/// Gets or sets where the menu opens (see <see cref="PlacementMode"/>).
		/// </summary>
		public new PlacementMode Placement { get; set; }

		#endregion //Placement

		#region PopupParent

		/// <summary>
		/// Gets or sets the panel the menu belongs to; it is the element the menu is placed against when no PlacementTarget is set.
		/// </summary>
		public Panel PopupParent { get; set; }

		#endregion //PopupParent

		#endregion //Properties

		#region Methods

		#region OnClosed

		/// <summary>
		/// Called when the menu has closed: raises WPF's routed Closed event, then <see cref="Closed"/>.
		/// </summary>
		protected override void OnClosed(RoutedEventArgs e)
		{
			base.OnClosed(e);

			EventHandler<EventArgs> handler = this.Closed;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		#endregion //OnClosed

		#region OnIsOpenChanged

		// Runs after ContextMenu's own handling and before the popup follows IsOpen, so Opening comes before the menu shows
		// and Closing before the popup closes (and Closed).
		private static void OnIsOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			XamContextMenu menu = (XamContextMenu)d;

			if ((bool)e.NewValue)
			{
				menu.ApplyPlacement();

				EventHandler<OpeningEventArgs> handler = menu.Opening;
				if (handler != null)
					handler(menu, new OpeningEventArgs());
			}
			else
			{
				EventHandler<CancellableEventArgs> handler = menu.Closing;
				if (handler != null)
					handler(menu, new CancellableEventArgs());
			}
		}

		#endregion //OnIsOpenChanged

		#region ApplyPlacement

		// Maps Placement onto WPF's placement: at (HorizontalOffset, VerticalOffset) relative to the target, else at the mouse.
		private void ApplyPlacement()
		{
			UIElement target = this.PlacementTarget ?? this.PopupParent;

			if (target != null)
			{
				if (this.PlacementTarget == null)
					this.SetCurrentValue(ContextMenu.PlacementTargetProperty, target);

				base.Placement = WpfPlacementMode.Relative;
			}
			else
			{
				base.Placement = WpfPlacementMode.MousePoint;
			}
		}

		#endregion //ApplyPlacement

		#endregion //Methods

		#region Events

		/// <summary>
		/// Occurs once the menu has closed.
		/// </summary>
		public new event EventHandler<EventArgs> Closed;

		/// <summary>
		/// Occurs when the menu starts closing.
		/// </summary>
		public event EventHandler<CancellableEventArgs> Closing;

		/// <summary>
		/// Occurs when the menu opens, before it is shown.
		/// </summary>
		public event EventHandler<OpeningEventArgs> Opening;

		#endregion //Events
	}
}
