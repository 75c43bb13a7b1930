// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// The shading (background fill) of text or of a block.
	/// </summary>
	public struct Shading
	{
		#region Member Variables

		private readonly ColorInfo _background;

		#endregion //Member Variables

		#region Constructor

		internal Shading(ColorInfo background)
		{
			this._background = background;
		}

		#endregion //Constructor

		#region Properties

		/// <summary>
		/// Returns the fill colour (automatic when none was given).
		/// </summary>
		public ColorInfo Background
		{
			get { return this._background ?? ColorInfo.Automatic; }
		}

		#endregion //Properties

		#region Methods

		/// <summary>
		/// Returns true when the object is a shading with the same fill.
		/// </summary>
		public override bool Equals(object obj)
		{
			return obj is Shading && ((Shading)obj).Background == this.Background;
		}

		/// <summary>
		/// Returns a hash code of the fill.
		/// </summary>
		public override int GetHashCode()
		{
			return this.Background.GetHashCode();
		}

		#endregion //Methods

		#region Operators

		/// <summary>Returns true when both have the same fill.</summary>
		public static bool operator ==(Shading a, Shading b)
		{
			return a.Background == b.Background;
		}

		/// <summary>Returns true when the fills differ.</summary>
		public static bool operator !=(Shading a, Shading b)
		{
			return a.Background != b.Background;
		}

		#endregion //Operators
	}
}
