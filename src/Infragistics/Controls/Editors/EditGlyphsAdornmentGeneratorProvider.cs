/*
 * Factory that gives each RichDocumentView its own EditGlyphsAdornmentGenerator, which subscribes
 * to that view's property and layout events and tries to add its indicator shapes as soon as it is
 * constructed.
 */
namespace Infragistics.Controls.Editors
{
    //////////////////////////////////////////////////////////////////
    // EditGlyphsAdornmentGeneratorProvider
    internal class EditGlyphsAdornmentGeneratorProvider : AdornmentGeneratorProvider
    {
        #region CONSTRUCTOR
        internal EditGlyphsAdornmentGeneratorProvider()
        { }
        #endregion //CONSTRUCTOR

        #region OVERRIDES

        #region CreateAdornmentGenerator
        public override RichTextAdornmentGeneratorBase CreateAdornmentGenerator(RichDocumentView documentView)
        {
            return new EditGlyphsAdornmentGenerator(documentView);
        }
        #endregion //CreateAdornmentGenerator	
												
        #endregion //OVERRIDES		
    }
}
