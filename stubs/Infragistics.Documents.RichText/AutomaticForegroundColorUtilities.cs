// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// Finds the background shading against which an automatic foreground colour is resolved.
	/// </summary>
	public static class AutomaticForegroundColorUtilities
	{
		#region Methods

		/// <summary>
		/// Returns the shading behind text: the text's own shading when it has a fill, else the shading of its block.
		/// </summary>
		/// <param name="resolvedBackgroundShading">The shading resolved for the block holding the text.</param>
		/// <param name="characterShading">The shading of the text itself.</param>
		public static Shading? GetBackgroundShading(Shading? resolvedBackgroundShading, Shading? characterShading)
		{
			if (characterShading != null && characterShading.Value.Background.IsAutomatic == false)
				return characterShading;

			return resolvedBackgroundShading;
		}

		/// <summary>
		/// Returns the shading behind the content of a layout block: the nearest fill of the block or of the blocks holding it,
		/// else a shading with the document background.
		/// </summary>
		public static Shading GetBackgroundShading(NodeBase rootNode, ILayoutBlock layoutBlock)
		{
			for (ILayoutBlock block = layoutBlock; block != null; block = block.ParentBlock)
			{
				Shading? shading = block.Shading;

				if (shading != null && shading.Value.Background.IsAutomatic == false)
					return shading.Value;
			}

			RichTextDocument document = rootNode != null ? rootNode.Document : null;
			return new Shading(document != null ? document.BackgroundResolved : ColorInfo.Automatic);
		}

		#endregion //Methods
	}
}
