// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.
using System.Windows.Media;

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// A colour of the document: either a fixed ARGB colour or automatic (resolved from where it is used).
	/// </summary>
	public class ColorInfo
	{
		#region Member Variables

		internal const uint Black = 0xFF000000;
		internal const uint White = 0xFFFFFFFF;
		internal const uint Transparent = 0x00FFFFFF;

		private static readonly ColorInfo s_automatic = new ColorInfo();

		private readonly uint _argb;
		private readonly bool _isAutomatic;

		#endregion //Member Variables

		#region Constructor

		private ColorInfo()
		{
			this._isAutomatic = true;
		}

		internal ColorInfo(uint argb)
		{
			this._argb = argb;
		}

		#endregion //Constructor

		#region Properties

		/// <summary>
		/// Returns the automatic colour.
		/// </summary>
		public static ColorInfo Automatic
		{
			get { return s_automatic; }
		}

		/// <summary>
		/// Returns the fixed colour, or null for the automatic colour.
		/// </summary>
		public Color? Color
		{
			get
			{
				if (this._isAutomatic)
					return null;

				return ToColor(this._argb);
			}
		}

		internal bool IsAutomatic
		{
			get { return this._isAutomatic; }
		}

		internal uint Argb
		{
			get { return this._argb; }
		}

		#endregion //Properties

		#region Methods

		/// <summary>
		/// Returns the colour to draw with: the fixed colour, or the automatic colour resolved for the usage against the given background shading.
		/// </summary>
		/// <param name="rootNode">The root node of the document the colour is used in.</param>
		/// <param name="usage">What the colour is used for.</param>
		/// <param name="backgroundShading">The shading behind the coloured content, if any.</param>
		public Color GetResolvedColor(NodeBase rootNode, AutomaticColorUsageType usage, Shading? backgroundShading)
		{
			return ToColor(this.GetResolvedArgb(rootNode != null ? rootNode.Document : null, usage, backgroundShading));
		}

		/// <summary>
		/// Returns the colour to draw with: the fixed colour, or the automatic colour resolved for the usage on the document background.
		/// </summary>
		public Color GetResolvedColor(RichTextDocument document, AutomaticColorUsageType usage)
		{
			return ToColor(this.GetResolvedArgb(document, usage, null));
		}

		internal uint GetResolvedArgb(RichTextDocument document, AutomaticColorUsageType usage, Shading? backgroundShading)
		{
			if (this._isAutomatic == false)
				return this._argb;

			switch (usage)
			{
				case AutomaticColorUsageType.BackgroundAll:
					return Transparent;

				case AutomaticColorUsageType.Background:
					return GetDocumentBackgroundArgb(document);

				default:
					uint background = backgroundShading != null && backgroundShading.Value.Background.IsAutomatic == false
						? backgroundShading.Value.Background.Argb
						: GetDocumentBackgroundArgb(document);

					return IsDark(background) ? White : Black;
			}
		}

		internal static bool IsDark(uint argb)
		{
			if ((argb >> 24) < 0x80)
				return false;

			double luminance = 0.299 * ((argb >> 16) & 0xFF) + 0.587 * ((argb >> 8) & 0xFF) + 0.114 * (argb & 0xFF);
			return luminance < 128;
		}

		internal static Color ToColor(uint argb)
		{
			return System.Windows.Media.Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
		}

		private static uint GetDocumentBackgroundArgb(RichTextDocument document)
		{
			ColorInfo background = document != null ? document.Background : null;
			return background != null && background._isAutomatic == false ? background._argb : White;
		}

		/// <summary>
		/// Returns true when the object is a colour with the same value.
		/// </summary>
		public override bool Equals(object obj)
		{
			ColorInfo other = obj as ColorInfo;
			return other != null && other._isAutomatic == this._isAutomatic && other._argb == this._argb;
		}

		/// <summary>
		/// Returns a hash code of the colour value.
		/// </summary>
		public override int GetHashCode()
		{
			return this._isAutomatic ? -1 : (int)this._argb;
		}

		#endregion //Methods

		#region Operators

		/// <summary>Returns true when both are null or have the same value.</summary>
		public static bool operator ==(ColorInfo a, ColorInfo b)
		{
			if (ReferenceEquals(a, b))
				return true;

			if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
				return false;

			return a.Equals(b);
		}

		/// <summary>Returns true when the values differ.</summary>
		public static bool operator !=(ColorInfo a, ColorInfo b)
		{
			return !(a == b);
		}

		#endregion //Operators
	}
}
