/*
 * Shows the dashed resize indicators of the rich text document view: a vertical line, a horizontal
 * line and a rectangle. Each is added once to the edit glyphs adornment layer at the origin and
 * kept collapsed until needed. Whenever the view reports a change to one of its six
 * resize-indicator properties, UpdateEditGlyphElements toggles visibility and moves each shape
 * through its TranslateTransform, sizing the lines to the text area. The shapes are added in the
 * constructor if a layer exists, or later in OnTextAreaInitialized, and OnUnloaded detaches the
 * handlers and removes all three.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Infragistics.Documents.RichText;
using System.Windows.Controls;
using Infragistics.Controls.Editors.Primitives;
using Infragistics.Controls.Menus;
using System.ComponentModel;

namespace Infragistics.Controls.Editors
{
    ////////////////////////////////////////////////////////////////
    // EditGlyphsAdornmentGenerator
    internal class EditGlyphsAdornmentGenerator : RichTextAdornmentGeneratorBase
    {
        #region MEMBERS
        /// <summary>
        /// Shapes created in InitializeAdornments; each RenderTransform is a TranslateTransform,
        /// which UpdateEditGlyphElements casts and moves.
        /// </summary>
        private Line _verticalResizeIndicator;
        private Line _horizontalResizeIndicator;
        private Rectangle _rectangleResizeIndicator;

        /// <summary>
        /// Handles returned by AddAdornment, kept to remove the shapes in OnUnloaded.
        /// </summary>
        private AdornmentInfo _verticalResizeIndicatorAdornmentInfo;
        private AdornmentInfo _horizontalResizeIndicatorAdornmentInfo;
        private AdornmentInfo _rectangleResizeIndicatorAdornmentInfo;

        private RichDocumentView _documentView;

        /// <summary>
        /// True between a successful InitializeAdornments and OnUnloaded; UpdateEditGlyphElements
        /// returns early while it is false, because the shapes don't exist yet.
        /// </summary>
        private bool _adornmentsInitialized;

        /// <summary>
        /// Per-thread cache behind TransparentBrush; each thread reads and writes its own copy of a
        /// ThreadStatic field.
        /// </summary>
        [ThreadStatic] private static Brush s_transparentBrush;
        #endregion //MEMBERS			
		
        #region CONSTRUCTORS
        internal EditGlyphsAdornmentGenerator(RichDocumentView documentView) :
            base(documentView, AdornmentLayerInfo.EditGlyphs)
        {
            _documentView = documentView;
            _documentView.LayoutChanged += new EventHandler<RichDocumentViewLayoutChangedEventArgs>(_documentView_LayoutChanged);
            // The view's PropertyChanged carries the resize-indicator updates.
            _documentView.PropertyChanged += new PropertyChangedEventHandler(documentView_PropertyChanged);

            // Adds nothing while AdornmentLayer is null; OnTextAreaInitialized retries.
            InitializeAdornments();
        }
        #endregion //CONSTRUCTORS

        #region PROPERTIES

        #region Private

        #region TransparentBrush
        /// <summary>
        /// Lazily filled per thread from Brushes.Transparent and used as the rectangle's fill.
        /// </summary>
        private static Brush TransparentBrush
        {
            get
            {
                if (s_transparentBrush == null)
                {
                    s_transparentBrush = Brushes.Transparent;
                }

                return s_transparentBrush;
            }
        }
        #endregion //TransparentBrush			
    
        #endregion //Private	
    
        #endregion //PROPERTIES					
    
        #region OVERRIDES

        #region OnRefreshProperties

        protected internal override void OnRefreshAdornments()
        {
        }

        #endregion //OnRefreshProperties

        #region OnTextAreaInitialized
        protected internal override void OnTextAreaInitialized()
        {
            base.OnTextAreaInitialized();

            // Retries adding the shapes now that the text area is initialized; this is a no-op if
            // the constructor already added them.
            this.InitializeAdornments();
        }
        #endregion //OnTextAreaInitialized

        #region OnUnloaded
        protected internal override void OnUnloaded()
        {
            _documentView.PropertyChanged -= new PropertyChangedEventHandler(documentView_PropertyChanged);
            _documentView.LayoutChanged -= new EventHandler<RichDocumentViewLayoutChangedEventArgs>(_documentView_LayoutChanged);
            
            // Remove only what was added; clearing the flag lets InitializeAdornments create a new
            // set.
            if (_adornmentsInitialized)
            {
                this.AdornmentLayer.RemoveAdornment(_verticalResizeIndicatorAdornmentInfo);
                this.AdornmentLayer.RemoveAdornment(_horizontalResizeIndicatorAdornmentInfo);
                this.AdornmentLayer.RemoveAdornment(_rectangleResizeIndicatorAdornmentInfo);
                _verticalResizeIndicatorAdornmentInfo = null;
                _horizontalResizeIndicatorAdornmentInfo = null;
                _rectangleResizeIndicatorAdornmentInfo = null;


                _adornmentsInitialized = false;
            }
        }
        #endregion //OnUnloaded

        #endregion //OVERRIDES

        #region METHODS

        #region Private

        #region documentView_PropertyChanged
        private void documentView_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {

            // A change to any of the six indicator properties refreshes all three shapes at once;
            // other property names are ignored.
            if (e.PropertyName == "HorizontalResizeIndicatorIsVisible" 
                || e.PropertyName == "HorizontalResizeIndicatorYOffset"
                || e.PropertyName == "VerticalResizeIndicatorIsVisible"
                || e.PropertyName == "VerticalResizeIndicatorXOffset"
                || e.PropertyName == "RectangleResizeIndicatorIsVisible"
                || e.PropertyName == "RectangleResizeIndicatorRect")
            {
                this.UpdateEditGlyphElements();
            }
        }
        #endregion //documentView_PropertyChanged


        #region _documentView_LayoutChanged
        private void _documentView_LayoutChanged(object sender, RichDocumentViewLayoutChangedEventArgs e)
        {
        }
        #endregion //_documentView_LayoutChanged	

        #region CreateRectangleResizeIndicatorElement
        /// <summary>
        /// Dashed outline whose transparent fill paints an invisible interior, unlike a null fill.
        /// The stroke is the brush XamRichTextEditor resolves for AutomaticColorUsageType.RunText
        /// in this document.
        /// </summary>
        private Rectangle CreateRectangleResizeIndicatorElement()
        {
            Rectangle element = new Rectangle();
            element.Stroke = XamRichTextEditor.GetBrushFromColorInfo(null, this.DocumentView.Document, AutomaticColorUsageType.RunText, null, null);
            element.StrokeThickness = 1.0;
            element.Fill = TransparentBrush;

            // UpdateEditGlyphElements positions the rectangle by setting this transform's X and Y,
            // so it must stay a TranslateTransform.
            element.RenderTransform = new TranslateTransform();
            element.Visibility = Visibility.Collapsed;

            // Dash lengths are multiples of StrokeThickness. At 1.0 the pattern is dash 1, gap 1,
            // dash 1, gap 1, dash 1, gap 4, repeating every 9 units.
            DoubleCollection dashes = new DoubleCollection();
            dashes.Add(1.0);
            dashes.Add(1.0);
            dashes.Add(1.0);
            dashes.Add(1.0);
            dashes.Add(1.0);
            dashes.Add(4.0);

            element.StrokeDashArray = dashes;

            return element;
        }
        #endregion // CreateRectangleResizeIndicatorElement

        #region CreateResizeIndicatorElement
        /// <summary>
        /// All endpoints of the line start at 0, so it draws nothing until UpdateEditGlyphElements
        /// sets Y2 for the vertical indicator or X2 for the horizontal one. Stroke, transform and
        /// dashes match the rectangle.
        /// </summary>
        private Line CreateResizeIndicatorElement()
        {
            Line element = new Line();
            element.Stroke = XamRichTextEditor.GetBrushFromColorInfo(null, this.DocumentView.Document, AutomaticColorUsageType.RunText, null, null);
            element.StrokeThickness = 1.0;

            element.RenderTransform = new TranslateTransform();
            element.Visibility = Visibility.Collapsed;

            DoubleCollection dashes = new DoubleCollection();
            dashes.Add(1.0);
            dashes.Add(1.0);
            dashes.Add(1.0);
            dashes.Add(1.0);
            dashes.Add(1.0);
            dashes.Add(4.0);

            element.StrokeDashArray = dashes;

            return element;
        }
        #endregion // CreateResizeIndicatorElement

        #region InitializeAdornments
        private void InitializeAdornments()
        {
            if (_adornmentsInitialized || this.AdornmentLayer == null)
                return;

            _verticalResizeIndicator = CreateResizeIndicatorElement();
            _horizontalResizeIndicator = CreateResizeIndicatorElement();
            _rectangleResizeIndicator = CreateRectangleResizeIndicatorElement();
            
            // Every shape is placed at (0, 0) on the layer; their positions come only from their
            // translate transforms.
            _verticalResizeIndicatorAdornmentInfo = this.AdornmentLayer.AddAdornment(_verticalResizeIndicator, new Point(0, 0), null);
            _horizontalResizeIndicatorAdornmentInfo = this.AdornmentLayer.AddAdornment(_horizontalResizeIndicator, new Point(0, 0), null);
            _rectangleResizeIndicatorAdornmentInfo = this.AdornmentLayer.AddAdornment(_rectangleResizeIndicator, new Point(0, 0), null);

            _adornmentsInitialized = true;
        }
        #endregion //InitializeAdornments

        #region UpdateEditGlyphElements
        /// <summary>
        /// Each shape is handled the same way. When hidden it is collapsed; when shown it is made
        /// visible and then sized and moved from the view's current values. Visibility is assigned
        /// only when it actually changes.
        /// </summary>
        private void UpdateEditGlyphElements()
        {
            if (!_adornmentsInitialized)
                return;

            RichDocumentView documentView = _documentView;

            Line verticalLine = _verticalResizeIndicator;
            if (!documentView.VerticalResizeIndicatorIsVisible)
            {
                if (verticalLine.Visibility == Visibility.Visible)
                    verticalLine.Visibility = Visibility.Collapsed;
            }
            else
            {
                if (verticalLine.Visibility != Visibility.Visible)
                    verticalLine.Visibility = Visibility.Visible;

                // Example: a text area height of 400 and an X offset of 120 draw the vertical line
                // from (120, 0) to (120, 400).
                verticalLine.Y2 = documentView.Presenter.TextArea.ActualHeight;
                ((TranslateTransform)verticalLine.RenderTransform).X = documentView.VerticalResizeIndicatorXOffset;
            }

            Line horizontalLine = _horizontalResizeIndicator;
            if (!documentView.HorizontalResizeIndicatorIsVisible)
            {
                if (horizontalLine.Visibility == Visibility.Visible)
                    horizontalLine.Visibility = Visibility.Collapsed;
            }
            else
            {
                if (horizontalLine.Visibility != Visibility.Visible)
                    horizontalLine.Visibility = Visibility.Visible;

                // The line spans the text area's width from x = 0 and is shifted down by the Y
                // offset.
                horizontalLine.X2 = documentView.Presenter.TextArea.ActualWidth;
                ((TranslateTransform)horizontalLine.RenderTransform).Y = documentView.HorizontalResizeIndicatorYOffset;
            }

            Rectangle rectangle = _rectangleResizeIndicator;
            if (!documentView.RectangleResizeIndicatorIsVisible)
            {
                if (rectangle.Visibility == Visibility.Visible)
                    rectangle.Visibility = Visibility.Collapsed;
            }
            else
            {
                if (rectangle.Visibility != Visibility.Visible)
                    rectangle.Visibility = Visibility.Visible;

                // Example: a rect at (50, 30) sized 200 by 100 moves the rectangle's top-left
                // corner to (50, 30) and sizes it 200 by 100.
                Rect indicatorRect = documentView.RectangleResizeIndicatorRect;

                ((TranslateTransform)rectangle.RenderTransform).X = indicatorRect.Left;
                ((TranslateTransform)rectangle.RenderTransform).Y = indicatorRect.Top;
                rectangle.Width = indicatorRect.Width;
                rectangle.Height = indicatorRect.Height;
            }
        }
        #endregion //UpdateEditGlyphElements	
    
        #endregion //Private		
    
        #endregion //METHODS						
    }
}
