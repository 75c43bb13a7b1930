/*
 * Factory that gives each RichDocumentView its own CaretAdornmentGenerator, which wires itself to
 * that view's caret, layout, document and selection events as it is constructed.
 */
namespace Infragistics.Controls.Editors
{
    //////////////////////////////////////////////////////////////////
    // CaretAdornmentGeneratorProvider
    internal class CaretAdornmentGeneratorProvider : AdornmentGeneratorProvider
    {
        #region CONSTRUCTOR
        internal CaretAdornmentGeneratorProvider()
        { }
        #endregion //CONSTRUCTOR

        #region OVERRIDES

        #region CreateAdornmentGenerator
        public override RichTextAdornmentGeneratorBase CreateAdornmentGenerator(RichDocumentView documentView)
        {
            return new CaretAdornmentGenerator(documentView);
        }
        #endregion //CreateAdornmentGenerator	
												
        #endregion //OVERRIDES		
    }
}
