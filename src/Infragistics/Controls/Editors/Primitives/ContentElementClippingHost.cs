using Infragistics.Documents.RichText;

namespace Infragistics.Controls.Editors.Primitives
{
	/// <summary>
	/// Hosts the content of a layout block whose content is clipped to its bounds (for example a table cell). The parent
	/// <see cref="LayoutProvider"/> creates it with a child provider, sizes, clips and positions it.
	/// </summary>
	internal class ContentElementClippingHost : ContentElementHostBase
	{
		#region Member Variables

		private LayoutProvider _layoutProvider;

		#endregion //Member Variables

		#region Constructor

		internal ContentElementClippingHost(ILayoutBlock layoutBlock)
		{
			CoreUtilities.ValidateNotNull(layoutBlock, "layoutBlock");

			this.LayoutBlock = layoutBlock;
		}

		#endregion //Constructor

		#region Properties

		#region LayoutBlock

		/// <summary>
		/// Gets the layout block whose content the host shows.
		/// </summary>
		internal ILayoutBlock LayoutBlock { get; private set; }

		#endregion //LayoutBlock

		#region LayoutPlane

		/// <summary>
		/// Gets the layout plane of the host's layout provider.
		/// </summary>
		public override LayoutPlane LayoutPlane
		{
			get { return this._layoutProvider != null ? this._layoutProvider.LayoutPlane : LayoutPlane.Middle; }
		}

		#endregion //LayoutPlane

		#region LayoutProvider

		/// <summary>
		/// Gets the child layout provider given to <see cref="Initialize"/>.
		/// </summary>
		public override LayoutProvider LayoutProvider
		{
			get { return this._layoutProvider; }
		}

		#endregion //LayoutProvider

		#endregion //Properties

		#region Methods

		#region GetLayoutProviderForMeasure

		/// <summary>
		/// Returns the child layout provider.
		/// </summary>
		protected override LayoutProvider GetLayoutProviderForMeasure()
		{
			return this._layoutProvider;
		}

		#endregion //GetLayoutProviderForMeasure

		#region Initialize

		/// <summary>
		/// Sets the layout provider that creates the host's content.
		/// </summary>
		internal void Initialize(LayoutProvider layoutProvider)
		{
			CoreUtilities.ValidateNotNull(layoutProvider, "layoutProvider");

			this._layoutProvider = layoutProvider;
			this.InvalidateMeasure();
		}

		#endregion //Initialize

		#endregion //Methods
	}
}
