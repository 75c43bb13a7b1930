using Infragistics.Documents.RichText;

namespace Infragistics.Controls.Editors
{
    /// <summary>
    /// Provides access to <see cref="SelectionAdornmentGenerator"/>s for a <see cref="RichDocumentView"/>.
    /// </summary>
    internal class SelectionAdornmentGeneratorProvider : AdornmentGeneratorProvider
    {
        #region Constructor

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        internal SelectionAdornmentGeneratorProvider()
        {
        }

        #endregion //Constructor

        #region Base Overrides

        /// <summary>
        /// Returns a fresh generator on every call, tied to the given document view; the provider
        /// itself keeps no reference to it.
        /// </summary>
        public override RichTextAdornmentGeneratorBase CreateAdornmentGenerator(RichDocumentView documentView)
        {
            return new SelectionAdornmentGenerator(documentView);
        }

        #endregion // Base Overrides
    }
}
