using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Infragistics.Documents.RichText;

namespace Infragistics.Controls.Editors.Primitives
{
	/// <summary>
	/// An element that hosts the rendered content (line visuals, images, borders, shading) of one <see cref="LayoutProvider"/>.
	/// </summary>
	internal interface IContentElementHost
	{
		/// <summary>
		/// Gets the layout plane whose content the host shows.
		/// </summary>
		LayoutPlane LayoutPlane { get; }

		/// <summary>
		/// Gets the layout provider that creates the host's content, or null while it has none.
		/// </summary>
		LayoutProvider LayoutProvider { get; }

		/// <summary>
		/// Adds a visual above the existing content.
		/// </summary>
		void AddChild(Visual child);

		/// <summary>
		/// Inserts a visual at the given position of the content (0 is the bottom).
		/// </summary>
		void InsertChild(int index, Visual child);

		/// <summary>
		/// Removes a visual added with <see cref="AddChild"/> or <see cref="InsertChild"/>; does nothing for other objects.
		/// </summary>
		void RemoveChild(DependencyObject child);

		/// <summary>
		/// Removes all content.
		/// </summary>
		void ClearChildren();

		/// <summary>
		/// Returns the visuals the host shows, bottom to top.
		/// </summary>
		IEnumerable<Visual> GetLineVisuals();
	}
}
