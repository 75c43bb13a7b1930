/*
 * Keeps the editor's horizontal and vertical scroll bars and the document view's offsets in step
 * in both directions. UpdateScrollBarRanges sizes each bar from the text area and the view's
 * scroll extents, UpdateScrollBarValues then pushes the view's offsets into the bars, and the
 * bars' ValueChanged handlers write moves back to the view. Two flags break the loop between these
 * directions: one makes OnOffsetChanged ignore offsets that a bar handler is writing, the other
 * keeps programmatic vertical moves from being reported as user scrolling.
 */
using Infragistics.Controls.Editors.Primitives;

using System;
using System.Windows;
using System.Windows.Controls.Primitives;



namespace Infragistics.Controls.Editors
{



    public class ScrollManager
    {


        private ScrollBar _verticalScrollBar;
        private ScrollBar _horizontalScrollBar;

        /// <summary>
        /// Set while a bar handler writes a view offset, so an OnOffsetChanged call made during
        /// that write does not push the offset back into the bars.
        /// </summary>
        private bool _ignoreOffsetChange;
        /// <summary>
        /// Set while UpdateScrollBarValues assigns the vertical bar's Value, so the ValueChanged
        /// raised by that assignment is not treated as user scrolling.
        /// </summary>
        private bool _verticalScrollbarValueChangedInternally;


        internal ScrollManager(RichDocumentView documentView)
        {
            // Both the view and its editor are required; the editor is read once here and cached.
            Infragistics.CoreUtilities.ValidateNotNull(documentView, "documentView");
            Infragistics.CoreUtilities.ValidateNotNull(documentView.RichTextEditor, "documentView.RichTextEditor");

            DocumentView = documentView;
            RichTextEditor = documentView.RichTextEditor;
        }


        internal RichDocumentView DocumentView
        {
            get;
            private set;
        }


        internal ScrollBar HorizontalScrollBar
        {
            get
            {
                return _horizontalScrollBar;
            }
            set
            {
                // Moves the ValueChanged handler from the old bar to the new one; the new value
                // must be non-null, since the handler is attached to it without a check.
                if (_horizontalScrollBar != null)
                {
                    _horizontalScrollBar.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(OnHorizontalScrollBarValueChanged);
                }

                _horizontalScrollBar = value;

                _horizontalScrollBar.ValueChanged += new RoutedPropertyChangedEventHandler<double>(OnHorizontalScrollBarValueChanged);
            }
        }


        internal XamRichTextEditor RichTextEditor
        {
            get;
            private set;
        }


        internal ScrollBar VerticalScrollBar
        {
            get
            {
                return _verticalScrollBar;
            }
            set
            {
                if (_verticalScrollBar != null)
                {
                    _verticalScrollBar.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(OnVerticalScrollBarValueChanged);
                }

                _verticalScrollBar = value;

                _verticalScrollBar.ValueChanged += new RoutedPropertyChangedEventHandler<double>(OnVerticalScrollBarValueChanged);
            }
        }


        /// <summary>
        /// The bar is needed when the computed maximum is positive, that is, when the content is
        /// wider than the viewport; with no bar assigned the answer is false. Passing true reduces
        /// the viewport by the vertical bar's width, for when both bars would show.
        /// </summary>
        internal bool GetIsHorizontalScrollBarNeeded(bool adjustForVerticalScrollBarWidth = false)
        {
            if (_horizontalScrollBar == null)
            {
                return false;
            }

            return ComputeHorizontalScrollBarMaximum(adjustForVerticalScrollBarWidth) > 0;
        }


        /// <summary>
        /// Positive maximum means the content is taller than the viewport, optionally reduced by
        /// the horizontal bar's height.
        /// </summary>
        internal bool GetIsVerticalScrollBarNeeded(bool adjustForHorizontalScrollBarHeight = false)
        {
            if (_verticalScrollBar == null)
            {
                return false;
            }

            return ComputeVerticalScrollBarMaximum(adjustForHorizontalScrollBarHeight) > 0;
        }


        internal void OnOffsetChanged()
        {
            if (_ignoreOffsetChange)
            {
                return;
            }

            UpdateScrollBarValues();
        }


        internal void ScrollDown(int numberOfPixelsToScroll)
        {
            var map = DocumentView;

            // Clamps to the vertical bar's Maximum, the furthest offset that still fills the
            // viewport; the bar must already be assigned.
            map.VerticalViewOffset = Math.Min(
                this.VerticalScrollBar.Maximum,
                map.VerticalViewOffset + numberOfPixelsToScroll);
        }


        internal void ScrollLeft(double pixelsToScroll)
        {
            // Moves the bar rather than the view; the bar's ValueChanged handler then copies the
            // new value into HorizontalViewOffset.
            this.HorizontalScrollBar.Value = Math.Max(0.0,
                this.HorizontalScrollBar.Value -
                pixelsToScroll);
        }


        internal void ScrollPageDown()
        {
            var map = DocumentView;
            
            // LargeChange is the text area height set in UpdateScrollBarRanges, so one page moves
            // by one viewport; nothing moves once the last line is visible.
            if (map.IsLastDocumentLineInView)
            {
                return;
            }

            map.VerticalViewOffset += this.VerticalScrollBar.LargeChange;
        }


        internal void ScrollPageUp()
        {
            var map = DocumentView;

            if (map.IsFirstDocumentLineInView)
            {
                return;
            }

            map.VerticalViewOffset -= this.VerticalScrollBar.LargeChange;
        }


        internal void ScrollRight(double pixelsToScroll)
        {
            var newValue = this.HorizontalScrollBar.Value + pixelsToScroll;
            this.HorizontalScrollBar.Value = Math.Min(newValue, this.HorizontalScrollBar.Maximum);
        }


        internal void ScrollUp(int numberOfPixelsToScroll)
        {
            var map = DocumentView;

            map.VerticalViewOffset = Math.Max(
                0.0,
                map.VerticalViewOffset - numberOfPixelsToScroll);
        }


        internal void UpdateScrollBarRanges()
        {
            var map = DocumentView;
            var textArea = map.Presenter.TextArea;

            // Without a text area or editor there are no sizes to use, so the bars keep their
            // current ranges.
            if (textArea == null)
            {
                return;
            }

            ScrollBar horizontalScrollBar = this.HorizontalScrollBar;
            ScrollBar verticalScrollBar = this.VerticalScrollBar;
            XamRichTextEditor xamRichTextEditor = this.RichTextEditor;

            if (xamRichTextEditor == null)
            {
                return;
            }

            // Update the horizontal scroll bar minimum, maximum, and viewport size
            if (horizontalScrollBar != null)
            {
                horizontalScrollBar.SmallChange = 14.0;
                // A page is 90% of the visible width, for example 720 for an 800 pixel area, and
                // ViewportSize matches the visible width so the thumb reflects the visible
                // fraction.
                horizontalScrollBar.LargeChange = textArea.ActualWidth * .9;
                horizontalScrollBar.Minimum = 0.0;
                horizontalScrollBar.Maximum = this.ComputeHorizontalScrollBarMaximum();
                horizontalScrollBar.ViewportSize = textArea.ActualWidth;
            }

            
            // Update the vertical scroll bar minimum, maximum, and viewport size
            if (this.VerticalScrollBar != null)
            {
                // Vertically a line step is 16 pixels and a page is the full visible height.
                verticalScrollBar.SmallChange = 16.0;
                verticalScrollBar.LargeChange = textArea.ActualHeight;
                verticalScrollBar.Minimum = 0.0;
                verticalScrollBar.Maximum = ComputeVerticalScrollBarMaximum();
                verticalScrollBar.ViewportSize = textArea.ActualHeight;
            }
        }


        internal void UpdateScrollBarValues()
        {
            // Ranges are updated first because a scroll bar coerces Value into its Minimum and
            // Maximum, so an old, smaller Maximum would clip the new offset.
            this.UpdateScrollBarRanges();

            if (this.HorizontalScrollBar != null)
            {
                HorizontalScrollBar.Value = this.DocumentView.HorizontalViewOffset;
            }

            if (this.VerticalScrollBar != null)
            {
                _verticalScrollbarValueChangedInternally = true;
                this.VerticalScrollBar.Value = this.DocumentView.VerticalViewOffset;
                _verticalScrollbarValueChangedInternally = false;
            }
        }


        private double ComputeHorizontalScrollBarMaximum(bool adjustForVerticalScrollBarWidth = false)
        {
            var map = DocumentView;

            double viewportWidth = 0.0;
            var textArea = map.Presenter.TextArea;

            if (textArea != null)
            {
                viewportWidth = textArea.ActualWidth;
            }

            var verticalScrollBarWidthAdjustment = adjustForVerticalScrollBarWidth ? _verticalScrollBar.ActualWidth : 0;
            // Example: extent 1000, viewport 800 and caret width 1 give 201; with the adjustment
            // and a 17 pixel vertical bar the viewport counts as 783, giving 218. With no text
            // area the viewport counts as 0.
            var maximum = map.MaximumHorizontalScrollExtent - (viewportWidth - verticalScrollBarWidthAdjustment)+map.Caret.Width;
            return maximum;
        }


        private double ComputeVerticalScrollBarMaximum(bool adjustForHorizontalScrollBarHeight = false)
        {
            var map = DocumentView;

            double viewportHeight = 0.0;
            var textArea = map.Presenter.TextArea;

            if (textArea != null)
            {
                viewportHeight = textArea.ActualHeight;
            }

            var horizontalScrollBarHeightAdjustment = adjustForHorizontalScrollBarHeight ? _horizontalScrollBar.ActualHeight : 0;
            // Example: extent 1200 and viewport 500 give 700, or 717 when a 17 pixel horizontal
            // bar is taken from the viewport; zero or less means everything fits.
            var maximum = map.MaximumVerticalScrollExtent - (
                viewportHeight - horizontalScrollBarHeightAdjustment);
            return maximum;
        }


        private void OnHorizontalScrollBarValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            var map = DocumentView;

            _ignoreOffsetChange = true;

            // Negative values are clamped to zero before they reach the view.
            map.HorizontalViewOffset = Math.Max(0.0,
                e.NewValue);


            _ignoreOffsetChange = false;
        }


        private void OnVerticalScrollBarValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            var map = DocumentView;

            // Only moves that did not come from UpdateScrollBarValues are reported as user
            // scrolling, and the report happens before the offset is written.
            if (!_verticalScrollbarValueChangedInternally)
            {
                map.OnVerticalViewOffsetChangedByUser();
            }

            _ignoreOffsetChange = true;
            map.VerticalViewOffset = Math.Max(0.0, e.NewValue);
            _ignoreOffsetChange = false;
        }



        
    }


}
