/*
 * Verifies that a string set through the customizer overrides the built-in resource for both
 * lookups, that setting it to null restores the resource text, and that unknown or empty names
 * throw.
 */
using System;
using Infragistics.Controls.Editors;
using Xunit;

namespace XamRichTextEditor.Tests
{
	public class ResourcesTests
	{
		[Fact]
		public void CustomizedStringComesBeforeTheResourceAndUnknownNamesThrow()
		{
			string fromResource = Resources.GetString("LE_RichDocumentViewPresenterNotFound", "Margin");
			Assert.Equal("The Margin must be placed within a RichDocumentViewPresenter.", fromResource);

			Resources.Customizer.SetCustomizedString("MI_Cut", "Snip");
			try
			{
				Assert.Equal("Snip", Resources.GetString("MI_Cut"));
				Assert.Equal("Snip", Resources.GetDynamicResourceString("MI_Cut").Value);
			}
			finally
			{
				// Clearing inside finally keeps the override out of later tests that share this
				// static customizer, even when an assertion fails.
				Resources.Customizer.SetCustomizedString("MI_Cut", null);
			}
			Assert.Equal("Cu_t", Resources.GetString("MI_Cut"));

			Assert.Throws<ArgumentException>(() => Resources.GetString("NoSuchString"));
			Assert.Throws<ArgumentException>(() => Resources.GetString(""));
		}
	}
}
